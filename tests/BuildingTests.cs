/*
 * Checks what each building does to items: a test places buildings on grid cells through
 * BuildingManager, unlocks upgrades and clicks Simulate (Build), then spawns items with
 * FruitSpawner and plays a wait (Drop) before asserting an item's type, position or velocity, or a
 * building's own state. Drops in one test run one after another in the same scene, so later drops
 * meet what earlier ones left, as when the mixer fills up or an upgrade unlocked mid-test changes
 * the next result. Checks for x below -600 pick out items left near the drop column at x -700.
 */
using System.Linq;
using Fruitomation.Example;
using Fruitomation.Game;
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;
using Xunit;

namespace Fruitomation.Tests
{
    /// <summary>
    /// Buildings placed through BuildingManager as the cursor does, away from the spawner's column, in Simulation.
    /// </summary>
    public class BuildingTests : GameTest
    {
        /// <summary>
        /// Looked up again on every read, so it reflects items spawned, converted or destroyed
        /// since the last one.
        /// </summary>
        private static ItemBehaviour[] Items => Object.FindObjectsOfType<ItemBehaviour>();

        /// <summary>
        /// Places the buildings (name, cell x, cell y; "Fan flipped" for a flipped fan) before Simulate, with the
        /// given upgrades owned.
        /// </summary>
        private void Build(BasicUpgrade[] upgrades, params (string Name, int X, int Y)[] buildings)
        {
            // Buildings and upgrades are all set before the one-frame wait and the Simulate click.
            StartInGame();
            var manager = Find<BuildingManager>();
            var registry = (BuildingRegistry)Scenes.Get(manager, "Registry");
            foreach (var (name, x, y) in buildings)
            {
                // A second word, as in "Fan flipped", passes true as the last argument while the
                // first word picks the building; cells are shifted by (-48, -24), so cell (30, 10)
                // goes to (-18, -14).
                var words = name.Split(' ');
                Assert.True(manager.AddBuildingAt(new Vector2Int(x - 48, y - 24), registry.GetBuildings().First(b => b.Name == words[0]), words.Length > 1));
            }
            foreach (var upgrade in upgrades)
            {
                UpgradeManager.Unlock(upgrade);
            }
            Play("wait 1", "click Simulate");
        }

        /// <summary>
        /// Drops an item into the building on cell (30, 10) and answers what it became and where it is.
        /// </summary>
        private ItemBehaviour Drop(ItemType type, int frames = 40, float x = -700, float y = -420)
        {
            // The default point (-700, -420) is the drop column; with 0 frames a test spawns
            // several items that a later Drop's wait then plays together. The returned item can
            // compare equal to null afterwards if it was destroyed.
            var item = FruitSpawner.SpawnItem(type, new Vector3(x, y, 0));
            Play($"wait {frames}");
            return item;
        }

        [Fact]
        public void FanPushesItemsAwayOnlyInSimulation()
        {
            // The fan at cell (31, 0) goes to (-17, -24); after 120 frames the apple, spawned at y
            // -780, must have an x velocity below -100 and be past x -800.
            Build(new BasicUpgrade[0], ("Fan", 31, 0));
            var fan = Find<FanBuilding>().GetComponent<Animator>();
            var apple = Drop(ItemType.Apple, 120, y: -780);

            Assert.True(apple.Body2D.linearVelocity.x < -100);
            Assert.True(apple.transform.position.x < -800);
            Assert.Equal(1, fan.speed);
            // 600 more frames must see the apple gone and at least 1 money earned; clicking Build
            // then stops the fan's animator.
            Play("wait 600");
            Assert.True(apple == null);
            Assert.True(MoneyController.Current >= 1);

            Play("click Build", "wait 1");
            Assert.Equal(0, fan.speed);
        }

        [Fact]
        public void FanIsBlockedByABuildingBetweenAndFlipsItsDirection()
        {
            // The slicer at cell 30 stands in the left-pushing fan's way at x -700, and the
            // flipped fan at 59 pushes the opposite way.
            Build(new BasicUpgrade[0], ("Slicer", 30, 0), ("Fan", 31, 0), ("Fan flipped", 59, 0));
            var blocked = Drop(ItemType.KiwiSeeds, 0, y: -860);
            var pushed = Drop(ItemType.KiwiSeeds, 60, x: 540, y: -860);

            // Seeds at x -700 must stay there to one decimal, while seeds dropped at x 540 must be
            // pushed right past 600 within 60 frames.
            Assert.Equal(-700, blocked.transform.position.x, 1);
            Assert.True(pushed.transform.position.x > 600);
        }

        [Fact]
        public void SpringSendsItemsUp()
        {
            Build(new BasicUpgrade[0], ("Spring", 30, 10));
            // The seeds fall from y 0 and their velocity is recorded each frame until y turns
            // positive, so falling holds the last velocity before the bounce.
            var body = Drop(ItemType.KiwiSeeds, 0, y: 0).Body2D;
            var falling = body.linearVelocity;
            while (body.linearVelocity.y <= 0)
            {
                falling = body.linearVelocity;
                Play("wait 1");
            }
            // The constant adds -9.81 × 40 / 60 ≈ -6.54 to y, one frame of gravity as Step applies
            // it for a gravity scale of 40 and a 1/60 step; the bounce must then leave at 0.8
            // times that entry speed, so an entry speed of 20 gives 16 upward.
            var entering = falling + new Vector2(0, -9.81f * 40 / 60);
            Assert.Equal(0.8f * entering.magnitude, body.linearVelocity.y, 1);

            // Seeds spawned at y -460 must be moving up at 20, to one decimal, after a single
            // frame.
            body = Drop(ItemType.KiwiSeeds, 1, y: -460).Body2D;
            Assert.Equal(20, body.linearVelocity.y, 1);
        }

        [Fact]
        public void SlicerSlicesWhatItsUpgradeAllows()
        {
            Build(new[] { BasicUpgrade.AppleSlices, BasicUpgrade.DurianSlices }, ("Slicer", 30, 10));
            // Apple and durian slice because their upgrades are unlocked; banana's is not, so it
            // comes out unchanged.
            Assert.Equal(ItemType.AppleSlices, Drop(ItemType.Apple).CurrentType);
            Assert.Equal(ItemType.DurianSlices, Drop(ItemType.Durian).CurrentType);
            Assert.Equal(ItemType.Banana, Drop(ItemType.Banana).CurrentType);
        }

        [Fact]
        public void HeatExchangerConvertsInPlaceByItsTable()
        {
            // Only Raisins and BananaIceCream are unlocked, yet apple and banana slices still
            // convert, to their rehydrated forms, and mushed pitaya freezes where it is, at x
            // -700.
            Build(new[] { BasicUpgrade.Raisins, BasicUpgrade.BananaIceCream }, ("HeatExchanger", 30, 10));
            Assert.Equal(ItemType.Raisins, Drop(ItemType.Grape).CurrentType);
            Assert.Equal(ItemType.RehydratedApple, Drop(ItemType.AppleSlices).CurrentType);
            Assert.Equal(ItemType.RehydratedBanana, Drop(ItemType.BananaSlices).CurrentType);
            Assert.Equal(ItemType.BananaIceCream, Drop(ItemType.MushedBanana).CurrentType);
            var pitaya = Drop(ItemType.MushedPitaya);
            Assert.Equal(ItemType.FrozenMushedPitaya, pitaya.CurrentType);
            Assert.Equal(-700, pitaya.transform.position.x, 1);

            // Unlocking mid-test turns the next apple slices into DriedAppleSlices instead of
            // RehydratedApple.
            UpgradeManager.Unlock(BasicUpgrade.DriedAppleSlices);
            Assert.Equal(ItemType.DriedAppleSlices, Drop(ItemType.AppleSlices).CurrentType);
        }

        [Fact]
        public void GrinderConvertsAndSendsItemsToItsOutput()
        {
            Build(new[] { BasicUpgrade.DurianPowder }, ("Grinder", 30, 10));
            // After 10 frames the durian is powder at (-700, -500, 0), 80 below its spawn point,
            // and its first child stays inactive until 30 more frames have passed.
            var durian = Drop(ItemType.Durian, 10);
            Assert.Equal(ItemType.DurainPowder, durian.CurrentType);
            Assert.Equal(new Vector3(-700, -500, 0), durian.transform.position);
            Assert.False(durian.transform.GetChild(0).gameObject.activeSelf);
            Play("wait 30");
            Assert.True(durian.transform.GetChild(0).gameObject.activeSelf);

            // Kiwi seeds give GroundKiwiSeeds until KiwiSeedOil is unlocked, after which the next
            // seeds give oil.
            Assert.Equal(ItemType.GroundKiwiSeeds, Drop(ItemType.KiwiSeeds).CurrentType);
            UpgradeManager.Unlock(BasicUpgrade.KiwiSeedOil);
            Assert.Equal(ItemType.KiwiSeedOil, Drop(ItemType.KiwiSeeds).CurrentType);
        }

        [Fact]
        public void FermenterConvertsJuicesToItsOutput()
        {
            Build(new[] { BasicUpgrade.KiwiVinegar }, ("Fermenter", 30, 10));
            // Grape juice becomes GrapeVinegar with only KiwiVinegar unlocked and moves to (-700,
            // -500, 0); unlocking Wine changes grape juice's result for the next drop.
            var juice = Drop(ItemType.GrapeJuice, 10);
            Assert.Equal(ItemType.GrapeVinegar, juice.CurrentType);
            Assert.Equal(new Vector3(-700, -500, 0), juice.transform.position);
            Assert.Equal(ItemType.KiwiVinegar, Drop(ItemType.KiwiJuice).CurrentType);

            UpgradeManager.Unlock(BasicUpgrade.Wine);
            Assert.Equal(ItemType.Wine, Drop(ItemType.GrapeJuice).CurrentType);
        }

        [Fact]
        public void KiwiJuiceWithoutTheVinegarUpgradeBecomesSludge()
        {
            Build(new BasicUpgrade[0], ("Fermenter", 30, 10));
            Assert.Equal(ItemType.KiwiGreenSludge, Drop(ItemType.KiwiJuice).CurrentType);
        }

        [Fact]
        public void PeelerSplitsBananaIntoMushAndSkin()
        {
            Build(new[] { BasicUpgrade.BananaPeeler }, ("Peeler", 30, 10));
            // The banana becomes mush at (-700, -500, 0) and a single new BananaSkin item appears
            // at that same point.
            var banana = Drop(ItemType.Banana, 10);
            var skin = Items.Single(i => i.CurrentType == ItemType.BananaSkin);

            Assert.Equal(ItemType.MushedBanana, banana.CurrentType);
            Assert.Equal(new Vector3(-700, -500, 0), banana.transform.position);
            Assert.Equal(banana.transform.position, skin.transform.position);

            // A pitaya also reaches (-700, -500, 0) but stays a pitaya.
            var pitaya = Drop(ItemType.Pitaya, 10);
            Assert.Equal(ItemType.Pitaya, pitaya.CurrentType);
            Assert.Equal(new Vector3(-700, -500, 0), pitaya.transform.position);
        }

        [Fact]
        public void PresserOpensClosesAndPressesInTurn()
        {
            Build(new[] { BasicUpgrade.KiwiPresser }, ("Presser", 30, 10));
            var presser = Find<PresserBuilding>();
            var top = (Collider2D)Scenes.Get(presser, "TopCollider");
            var bottom = (Collider2D)Scenes.Get(presser, "BottomCollider");

            // A body that is no item, in the press before the fruit, is passed over.
            var plain = new GameObject("Plain");
            // The collider sits on a child object, so Collider2D.Body reaches this body through
            // the parent chain; two frames let it fall before any fruit is spawned.
            plain.AddComponent<Rigidbody2D>().gravityScale = 40;
            var look = new GameObject("Look");
            look.transform.SetParent(plain.transform);
            look.AddComponent<CircleCollider2D>().radius = 20;
            plain.transform.position = new Vector3(-680, -340, 0);
            Play("wait 2");

            // The kiwi gets 28 frames to fall before the apple is spawned at the same point with
            // no wait.
            var kiwi = Drop(ItemType.Kiwi, 28, -680, -340);
            var apple = Drop(ItemType.Apple, 0, -680, -340);

            // Counting from the apple's spawn: top collider off, on by frame 90 with the kiwi
            // whole and asleep, juice by 150 with exactly one KiwiSeeds item and the apple
            // unchanged, bottom collider off at 210 and on again at 270, when the kiwi must be
            // below y -500.
            Assert.False(top.enabled);
            Play("wait 90");
            Assert.True(top.enabled);
            Assert.Equal(ItemType.Kiwi, kiwi.CurrentType);
            // Sleeping is internal, so it is read by name through Scenes.Get.
            Assert.True((bool)Scenes.Get(kiwi.Body2D, "<Sleeping>k__BackingField"));
            Play("wait 60");
            Assert.Equal(ItemType.KiwiJuice, kiwi.CurrentType);
            Assert.Equal(ItemType.Apple, apple.CurrentType);
            Assert.Single(Items, i => i.CurrentType == ItemType.KiwiSeeds);
            Assert.True(bottom.enabled);
            Play("wait 60");
            Assert.False(bottom.enabled);
            Play("wait 60");
            Assert.True(bottom.enabled);
            Assert.True(kiwi.transform.position.y < -500);
        }

        [Fact]
        public void PresserMakesSeedsOnlyFromTheKiwiItPresses()
        {
            // Without the KiwiPresser upgrade, 170 frames leave the kiwi whole and no seeds
            // anywhere.
            Build(new BasicUpgrade[0], ("Presser", 30, 10));
            var kiwi = Drop(ItemType.Kiwi, 170, -680, -340);

            Assert.Equal(ItemType.Kiwi, kiwi.CurrentType);
            Assert.DoesNotContain(Items, i => i.CurrentType == ItemType.KiwiSeeds);
        }

        [Fact]
        public void MixerMakesAnUnlockedRecipeFromStoredIngredients()
        {
            Build(new[] { BasicUpgrade.DriedFruitSelection }, ("Mixer", 30, 10));
            // The first two ingredients spawn with no wait and fall with the juice; all three must
            // be taken in, leaving nothing beside the mixer.
            Drop(ItemType.DriedAppleSlices, 0);
            Drop(ItemType.Raisins, 0);
            Drop(ItemType.AppleJuice);
            Assert.DoesNotContain(Items, i => i.transform.position.x < -600);

            // The fourth ingredient completes the recipe: it is gone after 10 frames and the only
            // item beside the mixer is a DriedFruitSelection.
            var last = Drop(ItemType.DriedBananaSlices, 10);

            Assert.True(last == null);
            Assert.Equal(ItemType.DriedFruitSelection, Items.Single(i => i.transform.position.x < -600).CurrentType);
        }

        [Fact]
        public void MixerStoresFiveAKindAndFiftyInAll()
        {
            Build(new BasicUpgrade[0], ("Mixer", 30, 10));
            // Eleven consecutive types from AppleSlices, five each, plus one extra AppleSlices in
            // front, 56 items: five AppleSlices are stored and the sixth refused, the next nine
            // kinds add 45 to reach 50, and all five of the eleventh kind, BananaBacon, are
            // refused.
            var kinds = Enumerable.Range((int)ItemType.AppleSlices, 11).SelectMany(t => Enumerable.Repeat((ItemType)t, 5));
            foreach (var type in kinds.Prepend(ItemType.AppleSlices))
            {
                FruitSpawner.SpawnItem(type, new Vector3(-700, -460, 0));
            }
            Play("wait 2");

            Assert.Equal(50, (int)Scenes.Get(Find<MixerBuilding>(), "StoredItemCount"));
            Assert.Equal("AppleSlices BananaBacon BananaBacon BananaBacon BananaBacon BananaBacon",
                string.Join(" ", Items.Where(i => i.transform.position.x < -600).Select(i => i.CurrentType).OrderBy(t => t)));
        }

        [Fact]
        public void MixerMakesTheEarlierRecipeFirst()
        {
            // Both spiced ice creams are unlocked and both ice creams plus powder are dropped;
            // exactly one item ends beside the mixer and it must be SpicedBananaIceCream.
            Build(new[] { BasicUpgrade.SpicedBananaIceCream, BasicUpgrade.SpicedPitayaIceCream }, ("Mixer", 30, 10));
            Drop(ItemType.PitayaIceCream, 0);
            Drop(ItemType.BananaIceCream, 0);
            Drop(ItemType.DurainPowder);

            Assert.Equal(ItemType.SpicedBananaIceCream, Items.Single(i => i.transform.position.x < -600).CurrentType);
        }
    }
}
