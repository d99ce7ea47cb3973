/*
 * Tests that drive one or more boards through the main window with simulated clicks and button
 * presses, reading the results back from the game, the status bar and the buttons. NewGame opens a
 * board, Click and Press act on the active view and on toolbar buttons, Pump lets the window
 * handle pending work, and Answering runs an action while collecting the message boxes it raises.
 * Grid places stones on a square lattice whose spacing is such that neighbouring points hold
 * touching stones.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FreeGo.Tests
{
    public class JobTests : WindowTest
    {
        private const long step = 7280;     // centres of touching stones, along an axis

        /// <summary>
        /// Grid(2, 1), for example, is (20000 + 2 * 7280, 20000 + 7280) = (34560, 27280).
        /// </summary>
        private static FreePoint Grid(long column, long row) => new FreePoint(20000 + column * step, 20000 + row * step);

        [Fact]
        public void StartOpensTheMainWindowAndNewGameABoard()
        {
            // Before any game exists, the status bar still shows its initial text, and Pass is off
            // because the main window's constructor disables every button but New game.
            Assert.True(main.IsMdiContainer);
            Assert.Equal("Black to move", StatusText);
            Assert.False(Button("btnPass").Enabled);

            FreeGoDoc doc = NewGame();

            Assert.Single(main.MdiChildren);
            Assert.Equal(1, doc.GetViewCount());
            Assert.True(Button("btnPass").Enabled);
        }

        [Fact]
        public void ClicksPlaceStonesInTurnAndMoveThemOffABlocker()
        {
            FreeGoDoc doc = NewGame();

            // The second click lands on the black stone at the centre, yet it still adds a white
            // stone, placed so that it touches the black one. The click in the edge strip adds
            // nothing, which leaves two stones.
            Click(ActiveView, MouseButtons.Left, centre, centre);
            Assert.Equal("White to move", StatusText);
            Click(ActiveView, MouseButtons.Left, centre, centre);
            Assert.Equal("Black to move", StatusText);
            Click(ActiveView, MouseButtons.Left, new System.Drawing.Point(FreeGoView.edgeSize / 2, 100));

            var stones = doc.Game.realStoneList.Cast<RealStone>().ToList();
            Assert.Equal(2, stones.Count);
            Assert.Equal(RealStone.RealStoneType.White, stones[0].Type);
            Assert.True(stones[0].Touches(stones[1]));
        }

        [Fact]
        public void SuicideIsRefusedCaptureTakesOffAndKoStopsTheRetakeUntilAPass()
        {
            FreeGoDoc doc = NewGame();
            string message = "";
            // White around the point (2,1), and the white stone (1,1) inside black's future net.
            foreach (FreePoint point in new[] { Grid(2, 0), Grid(3, 1), Grid(2, 2), Grid(1, 1) })
                doc.PlaceNewStone(point, Stone.AllStoneTypes.White, false);
            Assert.Null(doc.AttemptStonePlacement(Grid(2, 1), ref message));
            Assert.Equal("A stone would die if placed there.", message);

            // Black now surrounds the white stone at (1,1) on three sides; the fourth side is
            // (2,1).
            foreach (FreePoint point in new[] { Grid(1, 0), Grid(0, 1), Grid(1, 2) })
                doc.PlaceNewStone(point, Stone.AllStoneTypes.Black, false);
            doc.Pass(false);
            // Black at (2,1) takes the last liberty of white (1,1), so this time the move captures
            // instead of being suicide.
            doc.PlaceNewStone(doc.AttemptStonePlacement(Grid(2, 1), ref message), false);
            Assert.Null(doc.StoneOverPoint(Grid(1, 1)));

            // Retaking at (1,1) would capture the stone that has just captured, so it is refused
            // as ko. One pass from each side lifts the ko.
            Assert.Null(doc.AttemptStonePlacement(Grid(1, 1), ref message));
            Assert.Equal("There is a ko stopping you from capturing there.", message);
            Press("btnPass");
            Press("btnPass");
            Assert.NotNull(doc.AttemptStonePlacement(Grid(1, 1), ref message));
        }

        [Fact]
        public void RightClicksSelectAStoneAndAnEdgeRefuseAThirdAndTheNextStoneTouchesBoth()
        {
            FreeGoDoc doc = NewGame();
            var edge = new System.Drawing.Point(FreeGoView.edgeSize / 2, 100);
            Click(ActiveView, MouseButtons.Left, centre, centre);
            Click(ActiveView, MouseButtons.Left, 9000, 20000);
            // Pressing this button switches right clicks from deleting to selecting.
            Press("btnDeleteMode");

            Click(ActiveView, MouseButtons.Right, 9000, 20000);
            Click(ActiveView, MouseButtons.Right, edge);
            // The third right click is refused because a stone and the edge are already selected.
            var refused = Answering(() => Click(ActiveView, MouseButtons.Right, centre, centre));
            Assert.StartsWith("You can not select more than two items.", refused.Single());
            // The new stone is pushed to touch both selected items, so its centre sits one stone
            // radius in from x = 0. The selection is emptied afterwards.
            Click(ActiveView, MouseButtons.Left, 5000, 30000);

            var placed = (RealStone)doc.Game.realStoneList[0];
            Assert.True(placed.Touches((Stone)doc.StoneOverPoint(new FreePoint(9000, 20000))));
            Assert.Equal(FreeGoGame.stoneRadius, (long)placed.X);
            Assert.Empty(doc.GetSelectionList().list);
        }

        [Fact]
        public void TheDeleteModeButtonSwitchesWhatARightClickDoes()
        {
            FreeGoDoc doc = NewGame();
            Click(ActiveView, MouseButtons.Left, centre, centre);
            // The button names the mode that the next press switches to, while the status bar
            // names the mode now in force.
            Assert.Equal("Sel. on r.c.", Button("btnDeleteMode").Text);

            Press("btnDeleteMode");
            Assert.Equal("Del. on r.c.", Button("btnDeleteMode").Text);
            Assert.Equal("Right click: Select", StatusText);
            Click(ActiveView, MouseButtons.Right, centre, centre);
            Assert.Single(doc.GetSelectionList().list);

            Press("btnDeleteMode");
            Assert.Equal("Right click: Delete", StatusText);
            Click(ActiveView, MouseButtons.Right, centre, centre);
            Assert.Empty(doc.Game.stoneList);
        }

        [Fact]
        public void GhostStonesKeepTheTurnAreLoggedAndGoUnderARealStone()
        {
            FreeGoDoc doc = NewGame();
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured because each placed or removed stone writes a "cmd X Y"
            // line there. It is restored in the finally block so that later tests write to the
            // real console.
            Console.SetOut(log);
            try
            {
                Press("btnGhosts");
                Click(ActiveView, MouseButtons.Left, 20000, 20000);
                Click(ActiveView, MouseButtons.Right, 20000, 20000);
                Click(ActiveView, MouseButtons.Left, centre, centre);
                // Ghost stones leave the turn alone, so Black is still to move after two ghost
                // placements.
                Assert.Equal(RealStone.RealStoneType.Black, doc.Game.NextStone);
                Press("btnGhosts");
                Click(ActiveView, MouseButtons.Left, centre, centre);
            }
            finally
            {
                Console.SetOut(console);
            }

            string[] lines = log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "+g", "-g", "+g", "+b" }, lines.Select(line => line.Split(' ')[0]));
            // Substring(3) skips the "+g " or "-g " prefix, so the removed ghost is shown to have
            // the coordinates of the placed one.
            Assert.Equal(lines[0].Substring(3), lines[1].Substring(3));
            // The real black stone placed on the second ghost's point leaves no ghost behind.
            Assert.Empty(doc.Game.ghostStoneList);
            Assert.Single(doc.Game.realStoneList);
        }

        [Fact]
        public void PassChangesTheTurn()
        {
            NewGame();
            Press("btnPass");
            Assert.Equal("White to move", StatusText);
        }

        [Fact]
        public void NewViewOpensASecondWindowOnTheSameGame()
        {
            FreeGoDoc doc = NewGame();
            FreeGoView first = ActiveView;

            Press("btnNewView");
            Pump();

            Assert.NotSame(first, ActiveView);
            Assert.Same(doc, ActiveView.GetDocument());
            // The second view of a game gets ":1" after the game's id in its title.
            Assert.Equal("FreeGo" + doc.GetID() + ":1", ActiveView.Text);
            Click(ActiveView, MouseButtons.Left, centre, centre);
            // A stone placed through the new view is the same object that the first view's game
            // finds at that point.
            Assert.Same(doc.Game.realStoneList[0], first.GetDocument().StoneOverPoint(new FreePoint(centre, centre)));
        }

        [Fact]
        public void ClosingTheLastViewDisablesTheButtonsButNewGame()
        {
            NewGame();
            Press("btnNewView");
            Pump();

            ActiveView.Close();
            Pump();
            // One view is still open, so the buttons stay on; only closing the last view turns
            // them off.
            Assert.True(Button("btnPass").Enabled);
            ActiveView.Close();
            Pump();

            Assert.Empty(main.MdiChildren);
            Assert.False(Button("btnPass").Enabled);
            Assert.False(Button("btnSend").Enabled);
            Assert.True(Button("btnNewGame").Enabled);
        }
    }
}
