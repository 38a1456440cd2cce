/*
 * Shows the building menu panel only while the game is in the building-menu state. It fills the
 * menu grid once, at Start, with an entry for each registered building whose required upgrade is
 * unlocked at that moment. Clicking an entry switches to building mode and hands the chosen
 * building to the cursor for placement.
 */
using Fruitomation.Game;
using Fruitomation.Global;
using Fruitomation.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    public class BuildingMenu : MonoBehaviour
    {
        #region References

        [Header("References")]
        [SerializeField]
        private GameCursor Cursor;
        [SerializeField]
        private GameObject Menu;
        [SerializeField]
        private GameObject MenuGrid;
        [SerializeField]
        private GameObject MenuItemPrefab;

        [SerializeField]
        private BuildingRegistry BuildingPrefabs;

        #endregion

        void Update()
        {
            // The panel is toggled every frame, so any code that changes the game state opens or
            // closes it.
            Menu.SetActive(GameStateController.Is(GameState.BuildingMenu));
        }

        void Start()
        {
            var buildings = BuildingPrefabs.GetBuildings();
            for (int index = 0; index < buildings.Length; index++ )
            {
                BuildingRegistry.BuildingInfo info = buildings[index];

                // The check happens only once. A building unlocked later does not appear until
                // this component starts again.
                if (UpgradeManager.Is(info.Requirement))
                {
                    var item = Instantiate(MenuItemPrefab, MenuGrid.transform);
                    item.GetComponentInChildren<Text>().text = info.Name;

                    // Info is declared inside the loop, so each entry's handler captures its own
                    // building rather than the last one.
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        GameStateController.State = GameState.Building;
                        Cursor.SetSelectedBuildingToBuild(info);
                    });
                }
            }
        }
    }
}
