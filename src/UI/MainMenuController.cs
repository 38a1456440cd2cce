/*
 * Wires the main menu buttons. Play starts loading the game scene. Reset empties the building save
 * file by writing an empty string to it, and then resets the upgrades.
 */
using Fruitomation.Game;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    public class MainMenuController : MonoBehaviour
    {
        #region References

        [Header("References")]
        [SerializeField]
        private Button ResetButton;
        [SerializeField]
        private Button PlayButton;

        #endregion

        private void Awake()
        {
            PlayButton.onClick.AddListener(() =>
            {
                SceneController.StartLoadOf("GameScene");
            });

            ResetButton.onClick.AddListener(() =>
            {
                File.WriteAllText(BuildingManager.Filepath, "");
                UpgradeManager.ResetUpgrades();
            });
        }
    }
}
