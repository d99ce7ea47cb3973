/*
 * Tests where the next stone goes when a click is made with items selected. The helpers place
 * stones and select the given items only while AttemptStonePlacement runs, and that call returns
 * the chosen point, or null with a message. The first test covers touching two stones, two edges
 * at a corner, and a ghost stone with an edge. The second covers items that cannot all be touched,
 * opposite edges, and a blocked spot.
 */
using System.Linq;
using Xunit;

namespace FreeGo.Tests
{
    public class RuleTests : WindowTest
    {
        /// <summary>
        /// The refusal text expected when no single stone can touch every selected item.
        /// </summary>
        private const string cannotTouch = "It's not possible to place a stone touching all of those items.";

        private static Stone Stone(FreeGoDoc doc, long x, long y, Stone.AllStoneTypes type = FreeGo.Stone.AllStoneTypes.Black)
        {
            doc.PlaceNewStone(new FreePoint(x, y), type, false);
            // Reads back the stone found over the point just used, so callers get the placed stone
            // and not only its position.
            return doc.StoneOverPoint(new FreePoint(x, y));
        }

        /// <summary>Where the next stone goes for a click at the anchor, with the items selected.</summary>
        private static FreePoint Touching(FreeGoDoc doc, long x, long y, out string message, params FreeGoItem[] selected)
        {
            message = "";
            // Each item is toggled once before the attempt and once after it, so the selection
            // lasts only for that call.
            foreach (FreeGoItem item in selected)
                item.ToggleSelection();
            FreePoint placed = doc.AttemptStonePlacement(new FreePoint(x, y), ref message);
            foreach (FreeGoItem item in selected)
                item.ToggleSelection();
            return placed;
        }

        [Fact]
        public void TheNextStoneTouchesTwoStonesACornerOrAGhostAndAnEdge()
        {
            FreeGoDoc doc = NewGame();
            Stone a = Stone(doc, 20000, 20000), b = Stone(doc, 30000, 20000);

            // a and b lie 10000 apart on one row; with the anchor below them, the stone must go
            // below the row.
            var stone = new Stone(Touching(doc, 25000, 40000, out _, a, b));
            Assert.True(stone.Touches(a) && stone.Touches(b) && (long)stone.Y > 20000);

            FreePoint corner = Touching(doc, 100, 100, out _, doc.Game.left, doc.Game.top);
            Assert.Equal(new[] { 3640L, 3640L }, new[] { (long)corner.X, (long)corner.Y });
            // A stone just overlapping the corner spot and one just overlapping the spot below it:
            // the stone goes to a nearby spot that overlaps neither.
            Stone(doc, 3640 + 7279, 3640);
            Stone(doc, 3640, 3641 + 7279);
            FreePoint squeezed = Touching(doc, 100, 100, out _, doc.Game.left, doc.Game.top);
            Assert.DoesNotContain(doc.Game.realStoneList.Cast<Stone>(), st => st.OverlapsStone(squeezed));

            // A stone of type None serves as the ghost item.
            Stone ghost = Stone(doc, 9000, 40000, FreeGo.Stone.AllStoneTypes.None);
            var nearEdge = new Stone(Touching(doc, 5000, 50000, out _, ghost, doc.Game.left));
            Assert.True(nearEdge.Touches(ghost));
            Assert.Equal(FreeGoGame.stoneRadius, (long)nearEdge.X);
        }

        [Fact]
        public void ANextStoneThatCanNotTouchEverythingSelectedIsRefusedWithTheReason()
        {
            FreeGoDoc doc = NewGame();
            Stone a = Stone(doc, 20000, 20000), b = Stone(doc, 30000, 20000), far = Stone(doc, 50000, 20000);
            string message;

            // b and far are 20000 apart, so one stone cannot touch both.
            Assert.Null(Touching(doc, 40000, 40000, out message, b, far));
            Assert.Equal(cannotTouch, message);
            Assert.Null(Touching(doc, 100, 100, out message, doc.Game.left, doc.Game.right));
            Assert.Equal(cannotTouch, message);

            // This stone sits above the gap between a and b, in the way of a placement near the
            // anchor above them.
            Stone(doc, 25000, 10000);
            Assert.Null(Touching(doc, 25000, 5000, out message, a, b));
            Assert.Equal("There are things in the way, stopping a stone from being able to be placed there.", message);
        }
    }
}
