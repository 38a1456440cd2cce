/*
 * Drives GameScene through text commands and checks what the player would see: state changes from
 * the bowl buttons, fruit spawning and payment, mouse harvesting, the money label, and placing,
 * refusing, removing and saving buildings. Each test starts a fresh game through StartInGame, or
 * through Start and a Play click when an unlock must be in place first. It then feeds commands to
 * Play and reads the result either from the "show" lines or from live components found in the
 * scene. Where a command alone cannot set up a case, UpgradeManager, MoneyController and
 * FruitSpawner are called directly.
 */
using System.IO;
using System.Linq;
using Fruitomation.Example;
using Fruitomation.Game;
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fruitomation.Tests
{
    public class GameSceneTests : GameTest
    {
        /// <summary>
        /// Queried anew on every access, so items destroyed in an earlier frame no longer appear in
        /// the array.
        /// </summary>
        private static ItemBehaviour[] Items => Object.FindObjectsOfType<ItemBehaviour>();

        /// <summary>
        /// Joins the text of every Text object with this name by commas; with no match the result
        /// is an empty string, which the building-menu test relies on.
        /// </summary>
        private static string Texts(string name) => string.Join(",", Object.FindObjectsOfType<Text>().Where(t => t.name == name).Select(t => t.text));

        [Fact]
        public void FruitBowlButtonsSetTheState()
        {
            StartInGame();

            // Simulate hides the cursor, and Build and Edit show it again; Edit and Upgrades are
            // reached only after a fresh Simulate click.
            Play("click Simulate");
            Assert.Equal(GameState.Simulation, GameStateController.State);
            Assert.False(Cursor.visible);
            Play("click Build");
            Assert.Equal(GameState.BuildingMenu, GameStateController.State);
            Assert.True(Cursor.visible);
            Play("click Simulate", "click Edit");
            Assert.Equal(GameState.Editing, GameStateController.State);
            Assert.True(Cursor.visible);
            Play("click Simulate", "click Upgrades", "wait 60");
            // The first four "show" lines are always scene, state, money and cursor, so Take(4)
            // compares just those.
            Assert.Equal(new[] { "scene UpgradesScene", "state UpgradeMenu", "money 0.0", "cursor shown" }, Show().Take(4));
            // Pause from Simulate leads out to the main menu, after the same 60 waits a scene
            // change takes.
            Play("click Return", "wait 60", "click Simulate", "click Pause", "wait 60");
            Assert.Equal(new[] { "scene MainMenu", "state MainMenu", "money 0.0", "cursor shown" }, Show().Take(4));
        }

        [Fact]
        public void FruitSpawnsOnlyInSimulationAndOfUnlockedKinds()
        {
            StartInGame();
            // Outside Simulation, 120 waits spawn nothing.
            Play("wait 120");
            Assert.Empty(Items);

            Play("click Simulate", "wait 1");
            // The first fruit appears one wait after Simulate, at x 20 and y 1000.
            Assert.Equal(new Vector3(20, 1000, 0), Items.Single().transform.position);
            Play("wait 299");
            // After 300 waits in all the count is checked only as a range of 3 to 6, and with only
            // Apple unlocked every item is an apple.
            Assert.InRange(Items.Length, 3, 6);
            Assert.All(Items, i => Assert.Equal(ItemType.Apple, i.CurrentType));

            UpgradeManager.Unlock(BasicUpgrade.Grapes);
            // Unlocked mid-run, grapes show up within the next 1800 waits without a restart.
            Play("wait 1800");
            Assert.Contains(Items, i => i.CurrentType == ItemType.Grape);
        }

        [Fact]
        public void SpawnerStopsAtMaxSpawned()
        {
            StartInGame();
            // 2700 waits would allow more than 20 spawns, so exactly 20 items shows the cap
            // holding.
            Play("click Simulate", "wait 2700");
            Assert.Equal(20, Items.Length);
        }

        [Fact]
        public void ItemsTakeTheirTypeAndValueAndPayWhenTheyLeaveSideways()
        {
            StartInGame();
            Play("click Simulate");
            var banana = FruitSpawner.SpawnItem(ItemType.Banana, new Vector3(0, 0, 0));
            // InternalItemValue is private, so Scenes.Get reads it; a fresh banana is worth 10.
            Assert.Equal(10.0, Scenes.Get(banana, "InternalItemValue"));

            banana.CurrentType = ItemType.BananaSlices;
            Play("wait 1");
            // Changing the type swaps the single child model to the slices one on the next frame.
            Assert.Equal("BananaSlices(Clone)", banana.transform.GetChild(0).name);
            Assert.Equal(1, banana.transform.childCount);
            // Slicing raises the value to 10^1.1, about 12.589, matching the later payment.
            Assert.Equal(Mathf.Pow(10, 1.1f), (double)Scenes.Get(banana, "InternalItemValue"), 5);

            // At x 1910 the item has gone out sideways; one wait later it is destroyed and its
            // 10^1.1 is added to the money.
            banana.transform.position = new Vector3(1910, 0, 0);
            Play("wait 1");
            Assert.True(banana == null);
            Assert.Equal(Mathf.Pow(10, 1.1f), MoneyController.Current, 5);

            var apple = FruitSpawner.SpawnItem(ItemType.Apple, new Vector3(0, 0, 0));
            // Leaving Simulation for the building menu destroys the apple, but the money is
            // unchanged, so only a sideways exit pays.
            Play("click Build", "wait 1");
            Assert.True(apple == null);
            Assert.Equal(Mathf.Pow(10, 1.1f), MoneyController.Current, 5);
        }

        [Fact]
        public void ReleasingTheMouseHarvestsTheItemsUnderIt()
        {
            StartInGame();
            Play("click Simulate");
            // The two apples are 10 units apart and both lie under a cursor at x -700.
            var apples = new[] { FruitSpawner.SpawnItem(ItemType.Apple, new Vector3(-700, -860, 0)), FruitSpawner.SpawnItem(ItemType.Apple, new Vector3(-690, -860, 0)) };
            Play("mouse -700 -860", "wait 1", "down", "wait 30");
            // Holding the button pays nothing; payment comes on release.
            Assert.Equal(0, MoneyController.Current);

            Play("up", "wait 2");

            // Both apples are paid, 1 each, giving 2, and both are destroyed.
            Assert.Equal(2, MoneyController.Current);
            Assert.All(apples, a => Assert.True(a == null));

            // A hold of 1.5 s widens the circle to three times its width; an item sliced in the frame of the
            // release is paid once.
            var far = FruitSpawner.SpawnItem(ItemType.Apple, new Vector3(-640, -860, 0));
            // far is 60 units from the cursor, beyond the first circle but inside the widened one.
            var sliced = FruitSpawner.SpawnItem(ItemType.Apple, new Vector3(-700, -860, 0));
            Play("down", "wait 90");
            sliced.CurrentType = ItemType.AppleSlices;
            var slicedValue = (double)Scenes.Get(sliced, "InternalItemValue");
            Play("up", "wait 2");

            Assert.True(far == null);
            // Money goes from 2, plus 1 for far, plus the sliced value counted once.
            Assert.Equal(3 + slicedValue, MoneyController.Current, 5);
        }

        [Fact]
        public void MoneyDisplayFollowsTheMoney()
        {
            StartInGame();
            MoneyController.Add(3.46);
            Play("wait 1");
            // 3.46 is shown rounded to one decimal as 3.5.
            Assert.Contains("text Money: Current Money: 3.5", Show());
        }

        [Fact]
        public void BuildingMenuListsUnlockedBuildingsAndSelectsOne()
        {
            Start();
            UpgradeManager.Unlock(BuildingUnlock.Floor);
            Play("click Play", "wait 60");
            // In GameScene before Build no building labels exist.
            Assert.DoesNotContain(Show(), l => l.StartsWith("text Label"));

            Play("click Build", "wait 1");
            // With Floor unlocked the menu lists Floor followed by Spring, Slicer and Presser.
            Assert.Equal("Floor,Spring,Slicer,Presser", Texts("Label"));

            Play("click Spring", "wait 1");
            Assert.Equal(GameState.Building, GameStateController.State);
            // Choosing Spring enters the Building state and removes the menu labels.
            Assert.Equal("", Texts("Label"));
        }

        [Fact]
        public void PlacingPutsTheBuildingOnTheCellUnderTheCursor()
        {
            Start();
            UpgradeManager.Unlock(BuildingUnlock.Floor);
            Play("click Play", "wait 60", "click Build", "wait 1", "click Floor", "mouse 900 -460", "wait 1");
            var preview = Named("Preview").GetComponent<Image>();
            Assert.True(preview.enabled);
            // The preview turns on under the cursor with the floor size of 80 by 40.
            Assert.Equal(new Vector2(80, 40), preview.rectTransform.sizeDelta);

            // Key R flips the next building; the click at x 3000 places nothing, and a second
            // floor goes down at x 1900.
            Play("down", "wait 3", "up", "key R", "mouse 3000 0", "wait 1", "down", "wait 2", "up", "mouse 1900 0", "wait 1", "down", "wait 2", "up");

            var floors = Object.FindObjectsOfType<Building>();
            // Only two buildings exist, the second one flipped by the earlier R.
            Assert.Equal(new[] { "building Floor 70,10", "building Floor 94,21 flipped" }, Show().Where(l => l.StartsWith("building")));
            Assert.Equal(new Vector2(80, 40), floors[0].GetComponent<RectTransform>().sizeDelta);
            Assert.Same(floors[0].Sprite, preview.sprite);
            // A cursor at 900,-460 places the floor at 920,-460, so the position snaps to the cell
            // rather than following the cursor exactly.
            Assert.Equal(new Vector2(920, -460), floors[0].GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(new Vector2(1880, -20), floors[1].GetComponent<RectTransform>().anchoredPosition);
        }

        [Fact]
        public void OccupiedCellsRefuseABuilding()
        {
            StartInGame();
            Play("click Build", "wait 1", "click Presser", "mouse 20 100", "wait 1", "down", "wait 2", "up", "mouse 60 140", "wait 1", "down", "wait 2", "up", "mouse 100 140", "wait 1", "down", "wait 2", "up");
            // The click at 60,140 overlaps the first presser and is refused, while the one at
            // 100,140 lands on cell 50,25.
            Assert.Equal(new[] { "building Presser 48,24", "building Presser 50,25" }, Show().Where(l => l.StartsWith("building")));
        }

        [Fact]
        public void EditingClickRemovesABuildingAndFreesItsCells()
        {
            StartInGame();
            // Clicking the building during Simulation leaves it standing.
            Play("click Build", "wait 1", "click Spring", "mouse 20 100", "wait 1", "down", "wait 2", "up", "click Simulate", "click Spring", "wait 1");
            Assert.Contains("building Spring 48,24", Show());

            // In Editing the same click removes it.
            Play("click Edit", "click Spring", "wait 1");
            Assert.DoesNotContain(Show(), l => l.StartsWith("building"));

            // The cell is free again, so a slicer fits where the spring stood.
            Play("click Build", "wait 1", "click Slicer", "mouse 20 100", "wait 1", "down", "wait 2", "up");
            Assert.Contains("building Slicer 48,24", Show());
        }

        [Fact]
        public void LayoutIsKeptAcrossScenesAndStarts()
        {
            StartInGame();
            // Pause returns to the main menu and writes the layout, including the prefab name, to
            // buildings.json.
            Play("click Build", "wait 1", "click Slicer", "key R", "mouse 20 100", "wait 1", "down", "wait 2", "up", "click Pause", "wait 60");
            Assert.Contains("\"PrefabName\": \"Slicer\"", File.ReadAllText(BuildingsFile));
            Play("click Play", "wait 60");
            Assert.Contains("building Slicer 48,24 flipped", Show());
            // Quitting and starting again with the same DataPath loads the saved layout.
            Play("quit");

            StartInGame();

            var slicer = Find<Building>();
            Assert.Contains("building Slicer 48,24 flipped", Show());
            // The restored slicer keeps its position and its flip, a negative x scale.
            Assert.Equal(new Vector2(20, 100), slicer.GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(-1, slicer.transform.localScale.x);
            Play("click Build", "wait 1", "click Spring", "mouse 20 100", "wait 1", "down", "wait 2", "up");
            // The loaded slicer still occupies its cell, so a spring on the same spot is refused.
            Assert.Single(Object.FindObjectsOfType<Building>());
        }

        [Fact]
        public void GridShowsTheTiledTextureWhilePlacingOrEditing()
        {
            StartInGame();
            var grid = Named("Grid").GetComponent<Image>();
            // The grid texture is 1536 by 784 with point filtering, and it is hidden in plain
            // GameScene.
            Assert.Equal(1536, grid.sprite.texture.width);
            Assert.Equal(784, grid.sprite.texture.height);
            Assert.Equal(FilterMode.Point, grid.sprite.texture.filterMode);
            Assert.False(grid.enabled);

            Play("click Edit", "wait 1");
            Assert.True(grid.enabled);
            Play("click Build", "wait 1");
            // Hidden in the building menu and shown again once a building is being placed.
            Assert.False(grid.enabled);
            Play("click Slicer", "wait 1");
            Assert.True(grid.enabled);
        }
    }
}
