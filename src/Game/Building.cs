/*
 * Keeps the placement of one building and lets a click remove it. BuildingManager calls Init after
 * spawning and later reads these values back to save the building or free its cells; in the
 * editing state a click hands the building back to the manager before its GameObject is destroyed.
 */
using Fruitomation.Game.Items;
using JetBrains.Annotations;
using PashaBibko.Pacore.Attributes;
using UnityEngine;
using UnityEngine.Scripting;

namespace Fruitomation.Game
{
    [RequireComponent(typeof(RectTransform))]
    public class Building : MonoBehaviour
    {
        [Header("Building Properties")]
        [SerializeField] private Sprite BuildingSprite;

        [field: SerializeField] public Vector2Int SizeOnGrid { get; private set; }
        public Vector2Int GridPosition { get; private set; }
        public Vector2Int Position { get; private set; }
        public bool IsFlipped { get; private set; }

        private BuildingManager Manager;

        public void Init(BuildingManager manager, Vector2Int gridPosition, Vector2Int position, bool isFlipped)
        {
            GridPosition = gridPosition;
            IsFlipped = isFlipped;
            Position = position;
            Manager = manager;
        }

        [UsedImplicitly, Preserve, InspectorCallable("Click Building")]
        public void OnBuildingClicked()
        {
            if (Global.GameStateController.Is(Global.GameState.Editing))
            {
                // Manager is set only by Init, so Init must run before any click in the editing
                // state.
                Manager.RemoveBuilding(this);
                Destroy(gameObject);
            }
        }

        public Sprite Sprite => BuildingSprite;
    }
}
