/*
 * Asset listing the placeable buildings, each with a name, an unlock requirement and a prefab.
 * GetBuildingOf returns the prefab of the first entry whose Name matches exactly, or null if none
 * does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fruitomation.Game
{
    [CreateAssetMenu]
    public class BuildingRegistry : ScriptableObject
    {
        [Serializable]
        public class BuildingInfo
        {
            public string Name;
            public BuildingUnlock Requirement;
            public GameObject Prefab;
        }

        [SerializeField] private List<BuildingInfo> Buildings;

        public BuildingInfo[] GetBuildings()
            => Buildings.ToArray();

        public GameObject GetBuildingOf(string building) => Buildings
            .Where(info => info.Name == building)
            .Select(info => info.Prefab)
            .FirstOrDefault();
    }
}
