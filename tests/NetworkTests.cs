/*
 * Tests that play two boards against each other over a real TCP connection on the loopback host,
 * or against a bare socket that plays the partner. The connecting side goes through the Connect
 * button and the connection dialog. The waiting side either calls Server on a second thread or,
 * for the bare partner, uses the dialog's server option. Each test checks which message boxes
 * appear, whether the games agree on stones and turn, and that the connection ends when the
 * partner leaves or sends something wrong.
 */
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FreeGo.Tests
{
    public class NetworkTests : WindowTest
    {
        /// <summary>
        /// Both strings must match the game's message boxes exactly, line break included.
        /// </summary>
        private const string partnerLeft = "Your partner has disconnected.\nThe connection has been closed.";
        private const string badStone = "Your partner sent a stone that doesn't fit on the board.\nThe connection has been closed.";

        /// <summary>
        /// The dialog's controls are looked up by name: the chosen radio button and the host text
        /// box are set, and then OK is clicked.
        /// </summary>
        private static void Choose(ConnectionDialog dialog, string radioButton, string hostName)
        {
            ((RadioButton)dialog.Controls[radioButton]).Checked = true;
            dialog.Controls["IPAddressBox"].Text = hostName;
            ((Button)dialog.Controls["okayButton"]).PerformClick();
        }

        /// <summary>
        /// The black game waits for a connection on a thread of its own, while a new game
        /// presses the given buttons and connects to it with the Connect button.
        /// </summary>
        private FreeGoDoc NewGameConnectedTo(FreeGoDoc black, params string[] pressFirst)
        {
            FreeGoDoc white = NewGame();
            foreach (string button in pressFirst)
                Press(button);
            bool served = false;
            var waiting = new Thread(() => served = black.Server());
            waiting.Start();
            // The pause gives the waiting side time to start listening; a client connect made
            // before that would fail and show "No connection was made.".
            Thread.Sleep(500);
            // A count of 0 means connecting must not raise any message box.
            Assert.Empty(Answering(() => Press("btnConnect"), 0, dialog => Choose(dialog, "clientButton", "localhost")));
            waiting.Join();
            Assert.True(served);
            Assert.True(white.IsConnected());
            return white;
        }

        /// <summary>
        /// The Connect button waits for a connection, and a plain socket connects, sends the
        /// given lines and closes.
        /// </summary>
        private void PartnerSends(params string[] lines)
        {
            var partner = new Thread(() =>
            {
                // The game's listener may not be up yet, and a refused connection throws
                // SocketException. The partner therefore retries up to 100 times, 50 ms apart.
                for (int tries = 0; tries < 100; tries++)
                    try
                    {
                        using (var socket = new TcpClient("localhost", Comms.port))
                        using (var writer = new StreamWriter(socket.GetStream()))
                        {
                            foreach (string line in lines)
                                writer.WriteLine(line);
                            writer.Flush();
                            Thread.Sleep(500);
                        }
                        return;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(50);
                    }
            });
            partner.Start();
            // Choosing the server option makes this game wait on Comms.port for the partner thread
            // to connect.
            Assert.Empty(Answering(() => Press("btnConnect"), 0, dialog => Choose(dialog, "serverButton", "")));
            partner.Join();
        }

        [Fact]
        public void ANetworkGameSendsTheBoardAndEveryMoveAndKeepsToTurns()
        {
            FreeGoDoc black = NewGame();
            FreeGoView blackView = ActiveView;
            Click(blackView, MouseButtons.Left, centre, centre);
            FreeGoDoc white = NewGameConnectedTo(black);
            FreeGoView whiteView = ActiveView;
            // The stone black placed before connecting reaches white, so the connecting board
            // receives what is already on the other one.
            Pump(() => white.Game.realStoneList.Count == 1);

            Assert.Equal(new[] { "It is not your turn." }, Answering(() => Click(blackView, MouseButtons.Left, 9000, 9000)));
            Click(whiteView, MouseButtons.Left, 9000, 9000);
            Pump(() => black.Game.realStoneList.Count == 2);
            // With the mode unchanged, black's right click deletes its own stone, and white sees
            // the removal.
            Click(blackView, MouseButtons.Right, centre, centre);
            Pump(() => white.Game.realStoneList.Count == 1);
            blackView.Activate();
            // Black's pass gives white the move on white's board too, so a second pass from black
            // is refused.
            Press("btnPass");
            Pump(() => white.Game.NextStone == RealStone.RealStoneType.White);
            Assert.Equal(new[] { "It is not your turn." }, Answering(() => Press("btnPass")));

            whiteView.Activate();
            Press("btnDisconnect");
            // White's Disconnect sends "d", and black reports it in a message box and drops the
            // connection.
            Assert.Equal(new[] { partnerLeft }, Answering(() => { }, 1));
            Assert.False(black.IsConnected());
        }

        [Fact]
        public void AfterConnectingBothGamesAgreeOnTheTurnWhateverTheirBoardsWentThrough()
        {
            // The waiting game took a stone back: one stone and Black to move.
            FreeGoDoc black = NewGame();
            FreeGoView blackView = ActiveView;
            Click(blackView, MouseButtons.Left, centre, centre);
            Click(blackView, MouseButtons.Left, 9000, 9000);
            // Deleting the second stone leaves one stone and Black to move, unlike a board that
            // has seen one move.
            Click(blackView, MouseButtons.Right, 9000, 9000);
            FreeGoDoc white = NewGameConnectedTo(black);
            BothMoveInTurn(black, blackView, white, ActiveView);
            // Disconnecting makes the partner show one message box, which is dismissed here.
            Answering(() => Press("btnDisconnect"), 1);

            // The connecting game passed on its empty board.
            black = NewGame();
            blackView = ActiveView;
            // Here the connecting board's turn has moved on, because of the pass, while the
            // waiting board is still fresh.
            white = NewGameConnectedTo(black, "btnPass");
            BothMoveInTurn(black, blackView, white, ActiveView);
        }

        private static void BothMoveInTurn(FreeGoDoc black, FreeGoView blackView, FreeGoDoc white, FreeGoView whiteView)
        {
            int stones = black.Game.realStoneList.Count;
            // Both boards must show the same stone count and the same player to move before either
            // one plays.
            Pump(() => white.Game.realStoneList.Count == stones && white.Game.NextStone == black.Game.NextStone);
            Assert.Empty(Answering(() => Click(blackView, MouseButtons.Left, 9000, 9000)));
            Pump(() => white.Game.realStoneList.Count == stones + 1);
            Assert.Empty(Answering(() => Click(whiteView, MouseButtons.Left, 9000, 50000)));
            Pump(() => black.Game.realStoneList.Count == stones + 2);
        }

        [Fact]
        public void ConnectingNeedsAHostNameAndAnEmptyBoard()
        {
            NewGame();
            // An empty host name makes Comms.Connect give up at once, so the Connect handler shows
            // its failure box.
            Assert.Equal(new[] { "No connection was made." },
                Answering(() => Press("btnConnect"), 1, dialog => Choose(dialog, "clientButton", "")));

            Click(ActiveView, MouseButtons.Left, centre, centre);
            // With a stone on the board, connecting is refused. The test expects two boxes and
            // checks only the first.
            var shown = Answering(() => Press("btnConnect"), 2, dialog => Choose(dialog, "clientButton", "localhost"));
            Assert.StartsWith("You can't connect to someone else unless your board is empty.", shown[0]);
        }

        [Fact]
        public void ChatTextReachesThePartnerAndTheSendersLog()
        {
            FreeGoDoc black = NewGame();
            // Without a connection, Send shows one box and sends nothing.
            Assert.Single(Answering(() => Press("btnSend")));
            NewGameConnectedTo(black);

            ActiveView.tbChatInput.Text = "hello there";
            var shown = Answering(() => Press("btnSend"), 1);

            // The partner shows the received text, while the sender's view appends it to its own
            // log and clears the input box.
            Assert.Equal("Your opponent has sent you a text message:\n\nhello there", Assert.Single(shown));
            Assert.Equal("hello there", ActiveView.tbLog.Lines[0]);
            Assert.Equal("", ActiveView.tbChatInput.Text);
        }

        [Fact]
        public void ClosingTheLastViewOfAConnectedGameTellsThePartner()
        {
            FreeGoDoc black = NewGame();
            NewGameConnectedTo(black);

            // Closing the last view sends the disconnection, and the partner reports it.
            Assert.Equal(new[] { partnerLeft }, Answering(() => ActiveView.Close(), 1));
            Assert.False(black.IsConnected());
        }

        [Fact]
        public void APartnersStoneThatDoesNotFitClosesTheConnection()
        {
            FreeGoDoc doc = NewGame();

            // "hello" is no known command and is ignored; the black stone and the pass are
            // applied. The white stone 100 units from the black one cannot fit, so the connection
            // is closed. That leaves one stone and Black to move.
            PartnerSends("hello", "+b 9000 9000", "p", "+w 9000 9100");
            Assert.Equal(new[] { badStone }, Answering(() => { }, 1));
            Assert.False(doc.IsConnected());
            Assert.Single(doc.Game.realStoneList);
            Assert.Equal(RealStone.RealStoneType.Black, doc.Game.NextStone);

            // A coordinate that is not a number still yields a placed-stone message, with no
            // point, and the game rejects it like a stone that doesn't fit.
            PartnerSends("+w 9000 x");
            Assert.Equal(new[] { badStone }, Answering(() => { }, 1));
            Assert.Single(doc.Game.realStoneList);
        }

        [Fact]
        public void APartnerWhoGoesWithoutSayingSoIsSeenToDisconnect()
        {
            FreeGoDoc doc = NewGame();
            // The partner closes its socket without sending "d". The reading thread still queues a
            // disconnection, so the partner is reported gone after its stone has been placed.
            PartnerSends("+b 9000 9000");

            Assert.Equal(new[] { partnerLeft }, Answering(() => { }, 1));
            Assert.False(doc.IsConnected());
            Assert.Single(doc.Game.realStoneList);
        }
    }
}
