/*
 * Drives one node of the upgrade tree. Each frame it redraws lines to other nodes and works out
 * whether its upgrade is hidden, viewable, unlockable or unlocked. It then sets the button text
 * and clickability to match. The state depends on the required buttons: it is viewable once any of
 * them can be unlocked, and unlockable once all of them are unlocked. Clicking spends the cost
 * through the money controller and unlocks the upgrade through the upgrade manager.
 */
using Fruitomation.Global;
using PashaBibko.Pacore.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Fruitomation.Game;

namespace Fruitomation.UI
{
    /// <summary>
    /// Upgrade button for basic items.
    /// </summary>
    public class BasicUpgradeButton : MonoBehaviour
    {
        #region Settings

        [Header("Settings")]
        [SerializeField]
        private BasicUpgrade Upgrade;

        [SerializeField]
        private bool DrawDefaultLines;

        [SerializeField]
        private double Cost;

        [SerializeField]
        private bool BigText;

        #endregion

        #region References

        [Header("References")]
        [SerializeField]
        private BasicUpgradeButton[] RequiredUpgrades;

        [Serializable]
        private class LineInfo
        {
            public RectTransform[] LinePoints;
        }

        [SerializeField]
        private Material LineMaterial;

        [Header("Lines")]
        [SerializeField]
        private LineInfo[] Lines;

        [SerializeField, InspectorReadOnly]
        private Button AttachedButton;

        (LineRenderer, BasicUpgradeButton, LineInfo) [] UpgradeLines;

        [SerializeField, InspectorReadOnly]
        private Text AttachedText;

        #endregion

        #region Read Only

        [Header("Read Only")]
        [SerializeField, InspectorReadOnly]
        private UpgradeState State = UpgradeState.Hidden;

        #endregion

        #region Initialisation

        private void Awake()
        {
            // Initialise text
            AttachedText = gameObject.GetComponentInChildren<Text>();

            // The text is shrunk to a fifth of its size and given a large font size, so it renders
            // sharply at the final size.
            AttachedText.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
            AttachedText.fontSize = BigText ? 250 : 175;

            // Initialise button
            AttachedButton = GetComponent<Button>();
            AttachedButton.onClick.AddListener(OnButtonClicked);

            // An unset array is replaced with an empty one, so the Length checks and Linq calls
            // below never see null.
            if (RequiredUpgrades == null)
            {
                RequiredUpgrades = Array.Empty<BasicUpgradeButton>();
            }

            var upgradeLines = new List<(LineRenderer, BasicUpgradeButton, LineInfo)>();
            // Default lines draw one straight line per required button. Otherwise, each configured
            // LineInfo becomes its own line, and the required buttons get no lines.
            if (DrawDefaultLines)
            {
                foreach (var required in RequiredUpgrades)
                {
                    // Initialise line
                    var childObject = new GameObject("LineRenderer(Script Spawned)");
                    childObject.transform.SetParent(transform);
                    childObject.AddComponent<RectTransform>().anchoredPosition = new();

                    var lineRenderer = childObject.AddComponent<LineRenderer>();
                    lineRenderer.material = LineMaterial;
                    lineRenderer.widthMultiplier = 0.1f;
                    // Each default line has two points, this button and the required one, filled
                    // in every frame by Update.
                    lineRenderer.positionCount = 2;

                    upgradeLines.Add((lineRenderer, required, null));
                }
            }
            else
            {
                foreach (var line in Lines)
                {
                    // Initialise line
                    var childObject = new GameObject("LineRenderer(Script Spawned)");
                    childObject.transform.SetParent(transform);
                    childObject.AddComponent<RectTransform>().anchoredPosition = new();

                    var lineRenderer = childObject.AddComponent<LineRenderer>();
                    lineRenderer.material = LineMaterial;
                    // The point count is not set here, because Update sets it from the LineInfo
                    // each frame.
                    lineRenderer.widthMultiplier = 0.1f;

                    upgradeLines.Add((lineRenderer, null, line));
                }
            }
            UpgradeLines = upgradeLines.ToArray();
        }

        #endregion

        private void OnButtonClicked()
        {
            // A cost of zero stands for "not set", so the click does nothing apart from the
            // warning.
            if (Cost == 0)
            {
                Debug.LogWarning("Upgrade Cost has not been set");
                return;
            }

            // CanBuy deducts the money itself when it succeeds, so the unlock only happens after
            // payment.
            if (MoneyController.CanBuy(Cost))
            {
                UpgradeManager.Unlock(Upgrade);
            }
        }

        #region Properties

        /// <summary>
        /// With no requirements, the node is always unlockable. Otherwise every required button
        /// must already show Unlocked.
        /// </summary>
        private bool IsUnlockable => RequiredUpgrades.Length == 0 || RequiredUpgrades.All(required => required.IsUnlocked);

        /// <summary>
        /// One required button being unlockable is enough to show this node's name, so the tree
        /// reveals one step ahead of what can be bought.
        /// </summary>
        private bool IsViewable => RequiredUpgrades.Length == 0 || RequiredUpgrades.Any(required => required.IsUnlockable);

        #endregion

        private void Update()
        {
            // Update lines
            foreach ((LineRenderer lineRenderer, BasicUpgradeButton required, LineInfo lineInfo) in UpgradeLines)
            {
                // Positions are written every frame, so the lines follow the buttons if they move.
                if (DrawDefaultLines)
                {
                    // Update line
                    lineRenderer.SetPosition(0, transform.position);
                    lineRenderer.SetPosition(1, required.transform.position);
                }
                else
                {
                    // The line has as many points as the LineInfo lists. For example, three points
                    // draw two segments.
                    lineRenderer.positionCount = lineInfo.LinePoints.Length;

                    int index = 0;
                    foreach (var point in lineInfo.LinePoints)
                    {
                        lineRenderer.SetPosition(index++, point.position);
                    }
                }

            }

            // Update state
            if (UpgradeManager.Is(Upgrade))
            {
                // The states are checked in order, so an owned upgrade shows Unlocked even if its
                // requirements would now fail.
                State = UpgradeState.Unlocked;
            }
            else if (IsUnlockable)
            {
                State = UpgradeState.Unlockable;
            }
            else if (IsViewable)
            {
                State = UpgradeState.Viewable;
            }
            else
            {
                State = UpgradeState.Hidden;
            }

            // Only an unlockable node can be clicked, so viewable and hidden nodes cannot be
            // bought.
            AttachedButton.interactable = State == UpgradeState.Unlockable;

            // Update text
            var cost = Cost == 0 ? "UNAVAILABLE" : $"{Cost:F1}";
            // Puts a space before each capital letter. For example, KiwiVinegar becomes " Kiwi
            // Vinegar", and the slice below drops the leading space to give "Kiwi Vinegar".
            var bareText = System.Text.RegularExpressions.Regex.Replace(Upgrade.ToString(), "[A-Z]", " $0");
            var cleanedText = bareText[1..];

            // Hidden nodes show only "???", viewable nodes show the name, and only unlockable ones
            // show the cost.
            AttachedText.text = State switch
            {
                UpgradeState.Hidden => "???",
                UpgradeState.Viewable => cleanedText,
                UpgradeState.Unlockable => cleanedText + '\n' + cost,
                UpgradeState.Unlocked => cleanedText + '\n' + "Unlocked",
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// This reads the State stored by this button's own last Update. When other buttons check
        /// it, they may see a value one frame old.
        /// </summary>
        private bool IsUnlocked => State == UpgradeState.Unlocked;
    }
}
