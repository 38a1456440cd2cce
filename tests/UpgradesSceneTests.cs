/*
 * Exercises UpgradesScene: upgrade buttons showing locked, priced or unlocked state and charging
 * money, lines drawn from each button to what it requires, and building unlocks reaching the
 * GameScene menu. StartInUpgrades enters the scene through GameScene, and money is added directly
 * through MoneyController before clicking.
 */
using System.Linq;
using Fruitomation.Game;
using Fruitomation.Global;
using Fruitomation.UI;
using UnityEngine;
using Xunit;

namespace Fruitomation.Tests
{
    public class UpgradesSceneTests : GameTest
    {
        private void StartInUpgrades()
        {
            StartInGame();
            Play("click Upgrades", "wait 60");
        }

        [Fact]
        public void BasicUpgradeButtonsShowTheirStateAndSell()
        {
            StartInUpgrades();
            Assert.Contains("text Apple: Apple | Unlocked", Show());
            Assert.Contains("text Grapes: Grapes | 10.0", Show());
            Assert.Contains("text Bananas: Bananas", Show());
            // Apple is owned and Grapes shows its price of 10; Bananas shows only its name and
            // Kiwi is hidden.
            Assert.Contains("text Kiwi: ???", Show());

            MoneyController.Add(15);
            Play("click Grapes", "wait 1");

            Assert.True(UpgradeManager.Is(BasicUpgrade.Grapes));
            // Buying Grapes with 15 leaves 5, prices Bananas at 20 and reveals the Kiwi name.
            Assert.Equal(5, MoneyController.Current);
            Assert.Contains("text Grapes: Grapes | Unlocked", Show());
            Assert.Contains("text Bananas: Bananas | 20.0", Show());
            Assert.Contains("text Kiwi: Kiwi", Show());
        }

        [Fact]
        public void AnUpgradeCostingAllTheMoneyCanBeBought()
        {
            StartInUpgrades();
            MoneyController.Add(10);
            Play("click Grapes");
            Assert.True(UpgradeManager.Is(BasicUpgrade.Grapes));
            // Money equal to the cost is enough, leaving 0.
            Assert.Equal(0, MoneyController.Current);
        }

        [Fact]
        public void NotEnoughMoneyOrNoCostRefusesTheUpgrade()
        {
            StartInUpgrades();
            MoneyController.Add(9);
            Play("click Grapes");
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
            // 9 is below the cost of 10, so nothing changes.
            Assert.Equal(9, MoneyController.Current);

            var grapes = Object.FindObjectsOfType<BasicUpgradeButton>().First(b => b.name == "Grapes");
            // Cost is private, so it is set to 0 by reflection; a zero cost shows UNAVAILABLE and
            // the click is refused.
            typeof(BasicUpgradeButton).GetField("Cost", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(grapes, 0.0);
            Play("wait 1", "click Grapes");
            Assert.Contains("text Grapes: Grapes | UNAVAILABLE", Show());
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
            Assert.Equal(9, MoneyController.Current);
        }

        [Fact]
        public void UpgradeButtonsDrawLinesToWhatTheyRequire()
        {
            StartInUpgrades();
            var grapes = Named("Grapes").transform;
            var line = grapes.gameObject.GetComponentInChildren<LineRenderer>();

            Assert.Equal(2, line.positionCount);
            Assert.Equal(grapes.position, line.GetPosition(0));
            // The Grapes line runs from Grapes to Apple.
            Assert.Equal(Named("Apple").transform.position, line.GetPosition(1));
        }

        [Fact]
        public void BuildingUnlockButtonsSellBuildingsForTheMenu()
        {
            StartInUpgrades();
            Assert.Contains("text HeatExchanger: Heat Exchanger | 200.0", Show());
            MoneyController.Add(210);

            Play("click Heat Exchanger", "click Floor", "wait 1");

            // 210 buys Heat Exchanger for 200; the 10 left cannot pay the 50 for Floor.
            Assert.Equal(10, MoneyController.Current);
            Assert.Contains("text HeatExchanger: Heat Exchanger | Unlocked", Show());
            Assert.Contains("text Floor: Floor | 50.0", Show());
            Play("click Return", "wait 60", "click Build", "wait 1");
            // The bought building appears as a label in the GameScene build menu.
            Assert.Contains("text Label: HeatExchanger", Show());
        }

        [Fact]
        public void LinesFollowTheirPoints()
        {
            StartInUpgrades();
            var line = Find<LineDrawer>().gameObject.GetComponentInChildren<LineRenderer>();
            var points = new[] { "Grapes", "Bananas", "Kiwi" }.Select(n => Named(n).transform).ToArray();
            Assert.Equal(3, line.positionCount);
            Assert.Equal(points[2].position, line.GetPosition(2));

            points[1].position = new Vector3(5, 6, 0);
            Play("wait 1");

            // Moving a point updates its line position one wait later, and the others stay in
            // place.
            Assert.Equal(new Vector3(5, 6, 0), line.GetPosition(1));
            Assert.Equal(points[0].position, line.GetPosition(0));
        }
    }
}
