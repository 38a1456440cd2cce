/*
 * Covers the main menu and the scene wipe: what a fresh start shows, how unknown input is
 * reported, timing of the wipe into GameScene, Reset, the Return button, and upgrades surviving a
 * restart. Tests drive the game with Play and "show", and read the SceneControllerTransition for
 * wipe progress.
 */
using System.IO;
using System.Linq;
using Fruitomation.Game;
using Fruitomation.Global;
using UnityEngine;
using Xunit;

namespace Fruitomation.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void StartShowsTheMainMenuBehindTheOpeningWipe()
        {
            Start();
            var wipe = Find<SceneControllerTransition>();

            // A fresh start lists exactly these six lines, the buttons last.
            Assert.Equal(new[] { "scene MainMenu", "state Default", "money 0.0", "cursor shown", "text Play: Play", "text Reset: Reset" }, Show());
            Assert.Equal(1, wipe.LerpValue);
            Assert.NotNull(Find<GameStateController>());
            Assert.NotNull(Find<MoneyController>());
            Play("wait 149");
            // The opening wipe stays fully closed for 149 waits and is open by 169.
            Assert.Equal(1, wipe.LerpValue);
            Play("wait 20");
            Assert.Equal(0, wipe.LerpValue);
        }

        [Fact]
        public void UnknownCommandsAndLabelsSaySoAndDoNothing()
        {
            Start();
            // Each bad command yields one message and no action; "click Play 2" is reported as a
            // missing button, not as a click on Play.
            Assert.Equal(new[] { "unknown command: jump", "no button: Options", "no button: Play" }, Play("jump", "click Options", "click Play 2"));
            Assert.Contains("scene MainMenu", Play("wait 60", "show"));
        }

        [Fact]
        public void PlayWipesIntoTheGameScene()
        {
            Start();
            // 170 waits let the opening wipe finish before Play is clicked.
            Play("wait 170", "click Play", "wait 10");
            var wipe = Find<SceneControllerTransition>();

            Assert.Contains("scene MainMenu", Show());
            Assert.Equal(0, Time.timeScale);
            // Ten waits in, the scene is still MainMenu with time stopped and the wipe past half.
            Assert.True(wipe.LerpValue > 0.5f);
            Play("wait 10");
            Assert.Contains("scene GameScene", Show());
            // The new scene loads while the wipe is fully closed and opens over the next 40 waits,
            // restoring time.
            Assert.Equal(1, wipe.LerpValue);
            Play("wait 40");
            Assert.Equal(0, wipe.LerpValue);
            Assert.Equal(1, Time.timeScale);
            Assert.Same(wipe, Find<SceneControllerTransition>());
            // The same wipe object carries into GameScene, and no second GameStateController
            // appears.
            Assert.Single(Object.FindObjectsOfType<GameStateController>());
        }

        [Fact]
        public void ResetEmptiesTheLayoutAndKeepsOnlyApple()
        {
            StartInGame();
            Play("click Build", "wait 1", "click Spring", "mouse 20 100", "wait 1", "down", "wait 2", "up", "click Pause", "wait 60");
            UpgradeManager.Unlock(BasicUpgrade.Grapes);
            Assert.NotEqual("", File.ReadAllText(BuildingsFile));

            Play("click Reset");

            // Reset leaves buildings.json as an empty string and the upgrades back to Apple alone.
            Assert.Equal("", File.ReadAllText(BuildingsFile));
            Assert.True(UpgradeManager.Is(BasicUpgrade.Apple));
            Assert.False(UpgradeManager.Is(BasicUpgrade.Grapes));
        }

        [Fact]
        public void ReturnLeadsBackToTheGame()
        {
            StartInGame();
            Play("click Upgrades", "wait 60");
            Assert.Contains("scene UpgradesScene", Show());

            Play("click Return", "wait 60");

            Assert.Contains("scene GameScene", Show());
        }

        [Fact]
        public void UpgradesAreKeptAcrossStarts()
        {
            Start();
            UpgradeManager.Unlock(BasicUpgrade.Grapes);
            UpgradeManager.Unlock(BuildingUnlock.Floor);
            // Start clears the in-memory upgrades, so after quitting anything unlocked can only
            // come back from the file.
            Play("quit");

            Start();

            Assert.True(UpgradeManager.Is(BasicUpgrade.Grapes));
            Assert.True(UpgradeManager.Is(BuildingUnlock.Floor));
            Assert.True(UpgradeManager.Is(BasicUpgrade.Apple));
            // Bananas was never unlocked, so it stays locked.
            Assert.False(UpgradeManager.Is(BasicUpgrade.Bananas));
        }
    }
}
