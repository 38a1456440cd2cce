/*
 * Checks UpgradeManager and UnlockedUpgrades: unlocking, the default Apple, the special None
 * value, reset, reading the save file at start, and the JSON form of the save. Most tests go
 * through Start and the static manager, while the last two build an UnlockedUpgrades directly and
 * round it through JsonUtility.
 */
using System;
using System.IO;
using Fruitomation.Game;
using UnityEngine;
using Xunit;

namespace Fruitomation.Tests
{
    public class UpgradeManagerTests : GameTest
    {
        [Fact]
        public void UnlockIsCountedOnlyForWhatWasUnlocked()
        {
            Start();
            UpgradeManager.Unlock(BasicUpgrade.Wine);
            UpgradeManager.Unlock(BuildingUnlock.Fan);

            Assert.True(UpgradeManager.Is(BasicUpgrade.Wine));
            // Unlocking one upgrade or building leaves the others locked.
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
            Assert.True(UpgradeManager.Is(BuildingUnlock.Fan));
            Assert.False(UpgradeManager.Is(BuildingUnlock.Floor));
        }

        [Fact]
        public void ANewGameHasApple()
        {
            Start();
            Assert.True(UpgradeManager.Is(BasicUpgrade.Apple));
        }

        [Fact]
        public void NoneIsAlwaysUnlockedAndCannotBeUnlocked()
        {
            Start();
            Assert.True(UpgradeManager.Is(BuildingUnlock.None));
            // BuildingUnlock.None counts as unlocked but passing it to Unlock throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => UpgradeManager.Unlock(BuildingUnlock.None));
        }

        [Fact]
        public void ResetKeepsOnlyApple()
        {
            Start();
            UpgradeManager.Unlock(BasicUpgrade.Grapes);
            UpgradeManager.Unlock(BuildingUnlock.Mixer);

            UpgradeManager.ResetUpgrades();

            Assert.True(UpgradeManager.Is(BasicUpgrade.Apple));
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
            Assert.False(UpgradeManager.Is(BuildingUnlock.Mixer));
        }

        [Fact]
        public void SavedUpgradesAreReadBackAtStart()
        {
            var saved = new UnlockedUpgrades();
            saved.Unlock(BasicUpgrade.Kiwi);
            saved.Unlock(BuildingUnlock.Grinder);
            Directory.CreateDirectory(DataPath);
            // The file is written before Start, so Start must read it.
            File.WriteAllText(UpgradesFile, JsonUtility.ToJson(UnlockedUpgrades.Serialized.Serialize(saved), true));

            Start();

            Assert.True(UpgradeManager.Is(BasicUpgrade.Kiwi));
            Assert.True(UpgradeManager.Is(BuildingUnlock.Grinder));
            // Apple is not in the saved set yet is unlocked after Start.
            Assert.True(UpgradeManager.Is(BasicUpgrade.Apple));
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
        }

        [Fact]
        public void SaveFormatKeepsEnumsAsNumbers()
        {
            var upgrades = new UnlockedUpgrades();
            upgrades.Unlock(BasicUpgrade.Wine);
            upgrades.Unlock(BuildingUnlock.Peeler);

            var json = JsonUtility.ToJson(UnlockedUpgrades.Serialized.Serialize(upgrades), false);
            var read = JsonUtility.FromJson<UnlockedUpgrades.Serialized>(json).Unserialize();

            // Both enums are stored as their numeric values in two arrays.
            Assert.Equal("{\"BuildingUnlocks\":[8],\"BasicUpgrades\":[11]}", json);
            Assert.True(read.IsUnlocked(BasicUpgrade.Wine));
            Assert.True(read.IsUnlocked(BuildingUnlock.Peeler));
            // An empty object unserializes with nothing unlocked, not even Apple, so Apple is
            // added at start rather than by UnlockedUpgrades.
            Assert.False(JsonUtility.FromJson<UnlockedUpgrades.Serialized>("{}").Unserialize().IsUnlocked(BasicUpgrade.Apple));
        }
    }
}
