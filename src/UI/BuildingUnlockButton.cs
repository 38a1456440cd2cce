/*
 * Shows one building unlock with its cost or an "Unlocked" label, and buys it on click. Each frame
 * it rebuilds the text from the unlock's name, separated into words, and keeps the button
 * clickable until the unlock is owned. Payment and the unlock go through the money and upgrade
 * controllers.
 */
using Fruitomation.Global;
using System;
using Fruitomation.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Fruitomation.UI
{
    public class BuildingUnlockButton : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private BuildingUnlock Building;
        [SerializeField]
        private double Cost;

        [Header("References")]
        [SerializeField]
        private Button AttachedButton;
        [SerializeField]
        private Text AttachedText;

        private void Awake()
        {
            // Update static text

            var bareText = System.Text.RegularExpressions.Regex.Replace(Building.ToString(), "[A-Z]", " $0");
            // The regex puts a space before each capital letter. This slice then drops the leading
            // space in front of the first one.
            var cleanedText = bareText[1..];

            AttachedText.text = cleanedText;

            // Initialise button

            AttachedButton.onClick.AddListener(OnButtonClicked);
        }

        private void Update()
        {
            var bareText = System.Text.RegularExpressions.Regex.Replace(Building.ToString(), "[A-Z]", " $0");
            var cleanedText = bareText[1..];

            // The text is rebuilt every frame, so it switches to "Unlocked" as soon as the upgrade
            // manager reports the unlock.
            var isUnlocked = UpgradeManager.Is(Building);
            var cost = Cost == 0 ? "UNAVAILABLE" : $"{Cost:F1}";

            AttachedText.text = isUnlocked
                ? cleanedText + '\n' + "Unlocked"
                : cleanedText + '\n' + cost;

            // The button stays clickable whether or not the player can afford the unlock. CanBuy
            // decides on click and leaves money unchanged if it fails.
            AttachedButton.interactable = !isUnlocked;
        }

        private void OnButtonClicked()
        {
            // A cost of zero stands for "not set", so the click does nothing apart from the
            // warning.
            if (Cost == 0)
            {
                Debug.LogWarning("Upgrade Cost has not been set");
                return;
            }

            if (MoneyController.CanBuy(Cost))
            {
                UpgradeManager.Unlock(Building);
            }
        }
    }
}
