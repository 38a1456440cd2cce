/*
 * Places buildings on a fixed occupancy grid, restores them at start and writes them out when
 * destroyed. Start reads buildings.json from the persistent data folder, spawns each saved prefab
 * by name through the registry and marks its cells. AddBuildingAt spawns a new building, converts
 * the placement position to pixels and grid cells, and keeps it only if every cell it covers is
 * free. RemoveBuilding unmarks cells when a building is clicked away. The Buildings list and the
 * InhabitedCells grid change together, since saving reads the list and placement checks read the
 * grid.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game
{
    public class BuildingManager : MonoBehaviour
    {
        private class BuildingInfo
        {
            public BuildingInfo(Building b, RectTransform rt)
            {
                Building = b;
                Rect = rt;
            }

            public Building Building { get; }
            public RectTransform Rect { get; }
        }

        /// <summary>
        /// PrefabName is filled from the GameObject name, which is set to the registry name when
        /// spawning, so the same prefab can be found again on load.
        /// </summary>
        [Serializable]
        private class SerializedBuilding
        {
            [SerializeField, Preserve, UsedImplicitly] public Vector2Int GridPosition;
            [SerializeField, Preserve, UsedImplicitly] public Vector2Int Position;
            [SerializeField, Preserve, UsedImplicitly] public string PrefabName;
            [SerializeField, Preserve, UsedImplicitly] public bool IsFlipped;

            public SerializedBuilding(Vector2Int gridPosition, Vector2Int pos, string name, bool flipped)
            {
                GridPosition = gridPosition;
                IsFlipped = flipped;
                PrefabName = name;

                Position = pos;
            }
        }

        /// <summary>
        /// Wrapper class, since JsonUtility serializes an object rather than a bare array at top
        /// level.
        /// </summary>
        [Serializable]
        private class SerializedBuildings
        {
            [SerializeField, Preserve, UsedImplicitly] private SerializedBuilding[] Buildings;
            public SerializedBuilding[] Get() => Buildings;

            public SerializedBuildings(List<SerializedBuilding> buildings)
            {
                Buildings = buildings.ToArray();
            }
        }

        [SerializeField] private BuildingRegistry Registry;

        /// <summary>
        /// One flag per cell, indexed [x, y] by grid position; every covered cell must fall within
        /// 0 to 95 on x and 0 to 48 on y.
        /// </summary>
        private bool[,] InhabitedCells { get; } = new bool[96, 49];
        private List<Building> Buildings { get; } = new();

        public static string Filepath
            => Path.Combine(Application.persistentDataPath, "buildings.json");

        private void Start()
        {
            if (!File.Exists(Filepath))
            {
                return;
            }

            string contents = File.ReadAllText(Filepath);
            if (contents == "")
            {
                return;
            }
            
            foreach (SerializedBuilding sb in JsonUtility.FromJson<SerializedBuildings>(contents).Get())
            {
                GameObject spawned = Instantiate(Registry.GetBuildingOf(sb.PrefabName), transform);

                BuildingInfo building = new(
                    spawned.GetComponent<Building>(),
                    spawned.GetComponent<RectTransform>()
                );

                building.Rect.transform.localScale = new(sb.IsFlipped ? -1 : 1, 1, 1);
                // Each grid cell is 40 pixels, so a 2x3 building gets a size of 80x120.
                building.Rect.sizeDelta = building.Building.SizeOnGrid * 40;
                // The saved Position already includes the size offset added in AddBuildingAt, so
                // it is applied unchanged.
                building.Rect.anchoredPosition = sb.Position;

                spawned.name = sb.PrefabName ?? "";

                building.Building.Init(
                    this,
                    sb.GridPosition,
                    sb.Position,
                    sb.IsFlipped
                );

                Buildings.Add(building.Building);
                // Loaded buildings mark their cells without the overlap check that AddBuildingAt
                // makes.
                for (int x = sb.GridPosition.x; x < sb.GridPosition.x + building.Building.SizeOnGrid.x; ++x)
                {
                    for (int y = sb.GridPosition.y; y < sb.GridPosition.y + building.Building.SizeOnGrid.y; ++y)
                    {
                        InhabitedCells[x, y] = true;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            Debug.Log($"Buildings: [{Buildings.Count}]");
            // Removed buildings are no longer in the list, so they drop out of the saved file.
            string json = JsonUtility.ToJson(new SerializedBuildings(
                Buildings.Select(building => new SerializedBuilding(
                    building.GridPosition,
                    building.Position,
                    building.name,
                    building.IsFlipped
                )).ToList()
            ), true);

            File.WriteAllText(Filepath, json);
        }

        /// <summary>
        /// Only forgets the building and frees its cells; Building.OnBuildingClicked destroys the
        /// object itself.
        /// </summary>
        public void RemoveBuilding(Building building)
        {
            Buildings.Remove(building);

            for (int x = building.GridPosition.x; x < building.GridPosition.x + building.SizeOnGrid.x; x++)
            {
                for (int y = building.GridPosition.y; y < building.GridPosition.y + building.SizeOnGrid.y; y++)
                {
                    InhabitedCells[x, y] = false;
                }
            }
        }

        public bool AddBuildingAt(Vector2Int position, BuildingRegistry.BuildingInfo building, bool isFlipped)
        {
            //Corrected position (20x20 isometric position)
            GameObject spawned = Instantiate(building.Prefab, transform);
            BuildingInfo info = new(
                spawned.GetComponent<Building>(),
                spawned.GetComponent<RectTransform>()
            );

            spawned.name = building.Name ?? "";

            // Position (0, 0) gives pixel (20, 100) and grid cell (48, 24).
            Vector2Int correctedPosition = (position * 40) + new Vector2Int(20, 100);
            Vector2Int gridPosition = position + new Vector2Int(48, 24);

            //Isometry artifact
            Vector2Int artifact = (info.Building.SizeOnGrid - Vector2Int.one) * 20;
            // Each extra cell of size moves the building by half a cell: a 2x2 building at
            // position (0, 0) ends at (40, 120).
            Vector2Int finalPosition = correctedPosition + artifact;

            //Actually set pos.
            info.Rect.sizeDelta = info.Building.SizeOnGrid * 40;
            info.Rect.anchoredPosition = finalPosition;
            info.Rect.transform.localScale = new(isFlipped ? -1 : 1, 1, 1);

            // All cells are checked before any is marked, so a rejected placement leaves the grid
            // untouched and the spawned object is removed at once.
            for (int x = gridPosition.x; x < gridPosition.x + info.Building.SizeOnGrid.x; x++)
            {
                for (int y = gridPosition.y; y < gridPosition.y + info.Building.SizeOnGrid.y; y++)
                {
                    if (InhabitedCells[x, y])
                    {
                        DestroyImmediate(spawned);
                        return false;
                    }
                }
            }

            for (int x = gridPosition.x; x < gridPosition.x + info.Building.SizeOnGrid.x; x++)
            {
                for (int y = gridPosition.y; y < gridPosition.y + info.Building.SizeOnGrid.y; y++)
                {
                    InhabitedCells[x, y] = true;
                }
            }

            info.Building.Init(this, gridPosition, finalPosition, isFlipped);
            Buildings.Add(info.Building);
            return true;
        }
    }
}
