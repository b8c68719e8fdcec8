using System.Linq;
using Core;
using Life.Unity.Application;
using Life.Unity.Utility;
using Nodes;
using UnityEngine;
using Xunit;
using static Tests.RunningGame;

namespace Tests
{
    /// <summary>The player's jobs on the map, in the running game: the build shop, placing,
    /// moving and placing from the inventory, demolishing and unlocking land. The HUD's buttons are pressed as the player presses
    /// them; where a view the repository lacks would raise an event, the test sends what that
    /// view's handler sends. Objects are put on the map as tasks place them (PlaceManyRequest).</summary>
    public class JobMapTests
    {
        private const uint Coins = 6357u;
        private const uint BuyWheat = 21015u;
        private const uint BuyBench = 21011u;
        private const uint BuyBarn = 21017u;
        private const uint Bench = 21001u;
        private const uint LandNorth = 21002u;
        private const uint Storage = 9120u;

        private static ObjectContext State
        {
            get { return ((Configuration.TrackerBase)Hub.Services().Resolve<App.Actions.ContactPresenter>()).Context(); }
        }

        private static MapItem[] OnTheMap(uint block)
        {
            return Map.Describe().OfType<MapItem>().Where(item => item.GetFootprint().Id == block).ToArray();
        }

        /// <summary>A finger put down where the main camera shows the point, moved 120 pixels to the
        /// right in two steps and lifted: a drag of the view held there.</summary>
        private static void DragRightFrom(Vector3 point)
        {
            Vector3 finger = Camera.main.WorldToScreenPoint(point);
            Engine.Finger(finger);
            Engine.Finger(finger + new Vector3(60f, 0f, 0f));
            Engine.Finger(finger + new Vector3(120f, 0f, 0f));
            Engine.Lift();
            RunningGame.Frames(6);
        }

        /// <summary>Build shop (job 2): the HUD's shop button opens the shop at its buildings
        /// category, whose rows are its offers; a row's buy button charges the offer's coins and
        /// closes the shop.</summary>
        [Fact]
        public void TheHudShopButtonOpensTheBuildShopWhereBuyingChargesCoins()
        {
            long coins = State.Pages().Store(Coins);
            Buy(BuyWheat);
            Assert.Equal(coins - 15, State.Pages().Store(Coins));
            Assert.Null(GameObject.Find("ShopClose"));
        }

        /// <summary>Demolition (job 10): a barn held by the move tool shows the placement HUD's
        /// Tz button (its rules, PatrolNodeSet, allow it), which opens its trade menu; the menu's
        /// action starts the demolition countdown (an ErrorEvent: basicPolicy's ShortPipeline), at
        /// whose end (Captured) its rules delete it, and it leaves the map with its view.</summary>
        [Fact]
        public void ABarnDemolishedFromTheMoveToolLeavesTheMap()
        {
            MapItem barn = Place(BuyBarn);
            Tap("MoveTool");
            TapOn(barn);
            Tap("demolish");
            Tap("TradeConfirm");

            Assert.True(RunningGame.RunUntil(() => !Map.Describe().Contains(barn), 10));
            Assert.DoesNotContain(Object.FindObjectsOfType(typeof(TileObjectDisplayObject)), view => ((TileObjectDisplayObject)view).GetModel() == barn);
            Tap("MoveToolClose");
        }

        /// <summary>Land (job 11): a tap on the north land (a finger on its tile (0, 21), where
        /// the main camera shows it, and lifted) selects its marker, which sits beside the
        /// player's land, and asks for the region's offer; the land's purchase prompt shows, and
        /// its buy button pays for the region and adds it.</summary>
        [Fact]
        public void UnlockingARegionPaysForItAndAddsItToTheMap()
        {
            Assert.DoesNotContain(State.Queues(), placement => placement.GetNode().Id == LandNorth);

            Vector3 land = UnityConversionHelper.CommonToUnity(UnityConfig.IsometricTransform.InverseTransform(UnityConversionHelper.TileToCommon(new Game2.GridCoord(0, 0, 21))));
            Engine.Finger(Camera.main.WorldToScreenPoint(land));
            Engine.Lift();
            Assert.True(RunningGame.RunUntil(() => GameObject.Find("LandConfirm") != null, 10));
            long coins = State.Pages().Store(Coins);
            Tap("LandConfirm");

            Assert.Contains(State.Queues(), placement => placement.GetNode().Id == LandNorth);
            Assert.Equal(coins - 40, State.Pages().Store(Coins));
        }

        /// <summary>Placing a new object (job 3): an object bought in the build shop is held in
        /// placement mode; the placement HUD's cancel drops it unpaid. Its rotate turns it, a drag
        /// of its view moves it, and its confirm places it where it was dragged, as turned, and
        /// pays for it.</summary>
        [Fact]
        public void ANewObjectIsPlacedOnlyWhenConfirmedWhereItWasDraggedAndAsItWasTurned()
        {
            MapItem[] benches = OnTheMap(Bench);
            Buy(BuyBench);
            long coins = State.Pages().Store(Coins);
            Tap("cancel");
            Assert.Equal(benches, OnTheMap(Bench));
            Assert.Equal(coins, State.Pages().Store(Coins));

            Buy(BuyBench);
            Tap("rotate");
            Component held = Object.FindObjectsOfType(typeof(TileObjectDisplayObject)).Cast<TileObjectDisplayObject>().Single(view => view.GetModel() != null && !Map.Describe().Contains(view.GetModel()));
            Vector3 from = held.transform.position;
            DragRightFrom(from);
            Vector3 to = held.transform.position;
            Tap("confirm");

            MapItem bench = Assert.Single(OnTheMap(Bench).Except(benches));
            Assert.NotEqual(from.x, to.x);
            Assert.Equal(to.x, View(bench).transform.position.x);
            Assert.Equal(to.y, View(bench).transform.position.y);
            Assert.Equal(1, bench.GetLevel());
            Assert.Equal(coins - 15, State.Pages().Store(Coins));
        }

        /// <summary>Placed objects' views (job 3) load through TileLoader; two objects of one kind
        /// in one request are both built, and the callback gets the tile under its asset's key.</summary>
        [Fact]
        public void TwoObjectsOfOneKindLoadTheirViewsInOneRequest()
        {
            MapItem first = Place(BuyBarn);
            MapItem second = Place(BuyBarn);
            View(first);
            View(second);
            Object[] shown = Object.FindObjectsOfType(typeof(TileObjectDisplayObject));
            System.Collections.Generic.Dictionary<string, GameObject> built = null;
            Game2.TileLoader.Load(new[] { first, second }, (tiles, state) => built = tiles, null, Hub.Services().Resolve<App.Actions.ContactPresenter>().Store());

            Assert.True(RunningGame.RunUntil(() => built != null, 10));
            Assert.Single(built);
            // The two views built here lie nowhere on the map; they go, so that no later tap meets them.
            foreach (Object view in Object.FindObjectsOfType(typeof(TileObjectDisplayObject)).Except(shown))
                Object.Destroy(((Component)view).gameObject);
        }

        /// <summary>Moving a placed object (job 4): the move tool's HUD button (In) opens the tool;
        /// a tap on a barn (a Building, whose timer rule takes the PauseEvent) holds it in move
        /// mode under the placement HUD, a drag of its view carries it, and the HUD's confirm
        /// moves it to the tile it was dragged to; the tool's close (IO) leaves the tool.</summary>
        [Fact]
        public void TheMoveToolMovesAPlacedBarnWhereItIsDragged()
        {
            MapItem barn = Place(BuyBarn);
            int x = barn.GetX(), y = barn.GetY();
            Tap("MoveTool");
            TapOn(barn);
            Assert.True(RunningGame.RunUntil(() => barn.GetContainer() == Mode.Placement, 10));
            DragRightFrom(View(barn).transform.position);
            Tap("confirm");

            Assert.True(barn.GetX() != x || barn.GetY() != y);
            Assert.Contains(barn, Map.Describe());
            Assert.Equal(Mode.Primary, barn.GetContainer());
            Tap("MoveToolClose");
            Assert.Null(GameObject.Find("MoveToolClose"));
            // The moved barn, idle again, has its panel up; it is closed for the tests after this.
            Tap("PanelClose");
        }

        /// <summary>The inventory (job 5): a bench the player has but never placed, in storage
        /// (moved there by the SetItemCommand the inventory sends for unplaced items), shows as a
        /// tile in the inventory that the HUD's Inventory button opens; picking the tile holds the
        /// bench in placement mode, and the placement HUD's confirm puts it on the map and out of
        /// storage.</summary>
        [Fact]
        public void AnItemPickedInTheInventoryIsPlacedOnTheMap()
        {
            NodeGroup2 storage = State.Ranks().First(group => group.GetNode().Id == Storage);
            MapItem bench = null;
            Hub.A().A(new Commands.ItemQueryRequest { Item = Offer(BuyBench), Callback = (taken, items) => bench = (MapItem)items[0] });
            Hub.A().A(new Commands.SetItemCommand { Item = bench, Value = storage, AutoRelease = true });
            RunningGame.Frames(5);
            Assert.DoesNotContain(bench, Map.Describe());

            Tap("Inventory");
            GameObject items = null;
            Assert.True(RunningGame.RunUntil(() => (items = GameObject.Find("InventoryItems")) != null, 10));
            items.GetComponentsInChildren<ButtonCustomEvent>().Single(tile => tile.ObjectParameter == bench).gameObject.SendMessage("OnClick");
            RunningGame.Frames(5);
            Tap("confirm");

            Assert.Contains(bench, OnTheMap(Bench));
            Assert.DoesNotContain(bench, storage.Describe());
        }
    }
}
