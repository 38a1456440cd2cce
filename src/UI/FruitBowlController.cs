/*
 * Wires the in-game toolbar buttons to game state changes. Each handler sets the system cursor's
 * visibility and the new state. The upgrades and pause buttons also start loading another scene,
 * after setting the state. Only simulation hides the system cursor, since the game cursor draws
 * its own image in that state.
 */
using Fruitomation.Game;
using Fruitomation.Global;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    public class FruitBowlController : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField]
        private Button UpgradesButton;
        [SerializeField]
        private Button SimulateButton;
        [SerializeField]
        private Button BuildButton;
        [SerializeField]
        private Button PauseButton;
        [SerializeField]
        private Button EditButton;

        private void Awake()
        {
            UpgradesButton.onClick.AddListener(() =>
            {
                // The state is set before the scene load starts, so anything reading it during the
                // load already sees the upgrade-menu state.
                Cursor.visible = true;
                GameStateController.State = GameState.UpgradeMenu;
                SceneController.StartLoadOf("UpgradesScene");
            });

            SimulateButton.onClick.AddListener(() =>
            {
                // The system pointer is hidden because the game cursor shows its own image while
                // simulating.
                Cursor.visible = false;
                GameStateController.State = GameState.Simulation;
            });

            BuildButton.onClick.AddListener(() =>
            {
                Cursor.visible = true;
                // This state opens the building menu, which is toggled by the menu's own Update.
                GameStateController.State = GameState.BuildingMenu;
            });

            PauseButton.onClick.AddListener(() =>
            {
                Cursor.visible = true;
                GameStateController.State = GameState.MainMenu;
                // The state is set to main menu before the main menu scene starts loading.
                SceneController.StartLoadOf("MainMenu");
            });

            EditButton.onClick.AddListener(() =>
            {
                Cursor.visible = true;
                GameStateController.State = GameState.Editing;
            });
        }
    }
}
