/*
 * Moves the in-game cursor with the mouse and maps its position to a cell of a 96 by 49 grid. It
 * acts according to the game state. In simulation, holding the mouse button grows a circle whose
 * radius is set on release, and every item inside it is destroyed. In building mode, it shows a
 * preview of the selected building and places it while the mouse is held over the grid.
 * SetSelectedBuildingToBuild must be called before entering building mode, because the preview
 * reads the selected building's size and sprite.
 */
using Fruitomation.Game;
using Fruitomation.Game.Items;
using Fruitomation.Global;
using PashaBibko.Pacore.Attributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    public class GameCursor : MonoBehaviour
    {
        #region Settings

        [Header("Settings")]
        [SerializeField]
        private float MinStrength = 0.5f;
        [SerializeField]
        private float MaxStrength = 1.5f;
        [SerializeField]
        private int Radius = 30;

        #endregion

        #region References

        [Header("References")]
        [SerializeField]
        private Camera ActiveCamera;
        [SerializeField]
        private CircleCollider2D CursorCollider;
        [SerializeField]
        private RectTransform RectTransform;
        [SerializeField]
        private Image BuildingPreview;
        [SerializeField]
        private Image CursorImage;
        [SerializeField]
        private BuildingManager BuildingManager;

        #endregion

        #region Caching Variables

        private readonly List<Collider2D> Colliders = new();
        private readonly ContactFilter2D ContactFilter = new();
        private Building SelectedBuildingsBuildingBase;

        #endregion

        #region Read Only

        [Header("Read Only")]
        [SerializeField, InspectorReadOnly]
        private float CurrentMouseClickStrength;
        [SerializeField, InspectorReadOnly]
        private Vector2Int GridPosition;

        [SerializeField, InspectorReadOnly]
        private BuildingRegistry.BuildingInfo SelectedBuildingToBuild;
        [SerializeField, InspectorReadOnly]
        private bool FlipCurrentBuilding;

        #endregion

        #region Public Methods

        public void SetSelectedBuildingToBuild(BuildingRegistry.BuildingInfo building)
        {
            // The Building component is cached so the preview can read its size and sprite each
            // frame without looking it up again. Choosing a building also resets any flip.
            SelectedBuildingsBuildingBase = building.Prefab.GetComponent<Building>();

            SelectedBuildingToBuild = building;
            FlipCurrentBuilding = false;
        }

        #endregion

        private void UpdatePosition()
        {
            var ray = ActiveCamera.ScreenPointToRay(Input.mousePosition);

            // This finds where the mouse ray meets the z = 0 plane. For example, an origin at z
            // -10 with direction z 1 gives a depth of 10.
            var zDepth = -ray.origin.z / ray.direction.z;
            var position = (Vector2)(ray.origin + zDepth * ray.direction);

            this.transform.position = position;
        }

        private float StartOfMouseClick;

        private void CalculateGridPosition()
        {
            // Implemention for converting anchorPosition to gridPosition

            var rawGridPos = Vector2Int.FloorToInt((RectTransform.anchoredPosition - new Vector2(0, 100)) / 40 + new Vector2(48, 24));
            GridPosition = new(Math.Clamp(rawGridPos.x, 0, 95), Math.Clamp(rawGridPos.y, 0, 48));

            // The mouse is on the grid only if clamping changed nothing, so placement is blocked
            // outside columns 0 to 95 and rows 0 to 48.
            MouseOnGrid = GridPosition == rawGridPos;
        }

        bool MouseOnGrid;

        private void Update()
        {
            UpdatePosition();

            // Both images and the strength are reset every frame, so only the mode handler that
            // runs turns its image back on.
            CursorImage.enabled = false;
            BuildingPreview.enabled = false;

            CurrentMouseClickStrength = MinStrength;

            switch (GameStateController.State)
            {
                case GameState.Simulation:
                    UpdateMouseStateSimulation();
                    break;
                case GameState.Building:
                    UpdateMouseStateBuilding();
                    break;
                default:
                    break;
            }

            // The strength is clamped here because the simulation handler stores the unclamped
            // hold time while the button is held.
            CurrentMouseClickStrength = Mathf.Clamp(CurrentMouseClickStrength, MinStrength, MaxStrength);

            // The grid is recalculated after the mode handlers run, so building mode uses the cell
            // from the previous frame.
            CalculateGridPosition();

            RectTransform.localScale = new Vector3(CurrentMouseClickStrength, CurrentMouseClickStrength, 1f);
        }

        private void UpdateMouseStateSimulation()
        {
            CursorImage.enabled = true;

            if (Input.GetMouseButtonUp(0))
            {
                // The hold time in seconds sets the radius. For example, holding for 1 second
                // gives a strength of 1 and a radius of 30 with the defaults, and very short
                // clicks still get a strength of 0.5.
                CurrentMouseClickStrength = Mathf.Clamp(Time.time - StartOfMouseClick, MinStrength, MaxStrength);
                CursorCollider.radius = CurrentMouseClickStrength * Radius;

                // The reused list is filled with every collider overlapping the cursor circle,
                // using an empty contact filter.
                Physics2D.OverlapCollider(CursorCollider, ContactFilter, Colliders);

                foreach (var collider in Colliders)
                {
                    // Only colliders whose parent has an item component are destroyed. Other
                    // overlaps are skipped.
                    if (collider.transform.parent.TryGetComponent<ItemBehaviour>(out var behaviour))
                    {
                        behaviour.TriggerDestruction(true);
                    }
                }
            }

            if (Input.GetMouseButton(0))
            {
                // On the frame the press starts, the time is recorded. The next frames grow the
                // strength from that time.
                if (Input.GetMouseButtonDown(0))
                {
                    StartOfMouseClick = Time.time;
                    CurrentMouseClickStrength = MinStrength;
                }
                else
                {
                    CurrentMouseClickStrength = Time.time - StartOfMouseClick;
                }
            }
            else
            {
                CurrentMouseClickStrength = MinStrength;
            }
        }

        private void UpdateMouseStateBuilding()
        {
            BuildingPreview.enabled = true;

            if (Input.GetKeyDown(KeyCode.R))
            {
                FlipCurrentBuilding = !FlipCurrentBuilding;
            }

            BuildingPreview.transform.localScale = new Vector3(FlipCurrentBuilding ? -1f : 1f, 1f, 1f);
            // The preview size is the building's size in cells times 40 units.
            BuildingPreview.rectTransform.sizeDelta = SelectedBuildingsBuildingBase.SizeOnGrid * 40;
            BuildingPreview.sprite = SelectedBuildingsBuildingBase.Sprite;

            // The anchor cell is clamped so the whole building fits. For example, a 2 by 2
            // building can start at column 94 at most.
            var boundIndex = new Vector2Int(Math.Clamp(GridPosition.x, 0, 96 - SelectedBuildingsBuildingBase.SizeOnGrid.x), Math.Clamp(GridPosition.y, 0, 49 - SelectedBuildingsBuildingBase.SizeOnGrid.y));
            // For example, cell (48, 24) gives linear (0, 0), which gives position (20, 100), the
            // centre of that cell.
            var linearCoord = boundIndex - new Vector2Int(48, 24);

            var truePos = linearCoord * 40 + new Vector2Int(20, 100);

            // Larger buildings are shifted by half a cell for each extra cell. For example, a size
            // of (2, 2) adds (20, 20), so the preview covers its cells instead of centring on the
            // first one.
            var offset = ((Vector2)SelectedBuildingsBuildingBase.SizeOnGrid - Vector2.one) * 20f;
            var total = (Vector2)truePos + offset;

            BuildingPreview.rectTransform.anchoredPosition = total;

            // AddBuildingAt is called on every frame that the button is held over the grid, not
            // only on the first click.
            if (Input.GetMouseButton(0) && MouseOnGrid)
            {
                BuildingManager.AddBuildingAt(linearCoord, SelectedBuildingToBuild, FlipCurrentBuilding);
            }
        }
    }
}
