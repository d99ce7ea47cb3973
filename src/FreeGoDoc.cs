/*
 * Keeps one Go game together with its network link and the views that draw it, and sends every
 * board change through to both. Edits from the views call PlaceNewStone, RemoveStone, Pass and
 * ToggleSelection, which change the game, redraw all views and, when asked, tell the partner.
 * Messages from the partner come back in through CheckComms, which replays them with notify off so
 * they are not echoed back. CascadedPlacement and AttemptStonePlacement turn a click plus the
 * current selection into a legal point. ownedColour is None when unconnected, Black after Server
 * and White after Client, and it gates whose turn it is.
 */
using System;
using System.Collections;

namespace FreeGo
{

public class FreeGoDoc
{
    private FreeGoGame          game = new FreeGoGame();
    private Comms               comms = new Comms();
    /// <summary>
    /// Set by ResetCheckCommsAttention and cleared by CheckComms, so the message queue is only
    /// drained after a signal.
    /// </summary>
    private bool                attention = false;

    private bool                deleteOnRightClick = true;
    private ArrayList           viewList = new ArrayList();

    private bool                placingGhostStones;
    /// <summary>
    /// None means no network colour is held, so either side may move locally.
    /// </summary>
    private Stone.AllStoneTypes ownedColour;

    private int                 docID;

    //--------------------------------------------------//

    public FreeGoDoc(FreeGoMain mainWin)
    {
        placingGhostStones = false;
        deleteOnRightClick = true;

        ownedColour = Stone.AllStoneTypes.None;

        // The ID is one more than FreeGoMain's document count at construction time.
        docID = FreeGoMain.documentCount + 1;

        // Each document starts with exactly one view, which registers itself here and is shown at
        // once.
        FreeGoView view = new FreeGoView(this, mainWin);
		viewList.Add(view);
        view.Show();
    }

    //--------------------------------------------------//

    public int GetViewCount()
    {
        return viewList.Count;
    }

    public int GetID()
    {
        return docID;
    }

    public void AddView(FreeGoView newView)
    {
        viewList.Add(newView);
    }

    public void RemoveView(FreeGoView oldView)
    {
        viewList.Remove(oldView);
        // Closing the last view ends any live connection, since nothing is left to show the
        // partner's moves.
        if(viewList.Count == 0 && comms.Connected)
            comms.Disconnect();
    }

    public SelectionList GetSelectionList()
    {
        return game.GetSelectionList();
    }

    public Stone StoneOverPoint(FreePoint fp)
    {
        return game.StoneOverPoint(fp);
    }

    public Edge PointOutsideBoard(FreePoint fp)
    {
        return game.PointOutsideBoard(fp);
    }

    public void ToggleSelection(Stone stone)
    {
        stone.ToggleSelection();

        // Every view is redrawn, not only the one clicked, so selection highlights stay in step.
        foreach(FreeGoView view in viewList)
            view.InvalidateFromStone(stone);
    }

    public void ToggleSelection(Edge edge)
    {
        edge.ToggleSelection();

        foreach(FreeGoView view in viewList)
            view.InvalidateFromEdge(edge);
    }

    public void Pass(bool notify)
    {
        game.Pass();

        if(notify)
            comms.SendPassMessage();
    }

    public void PlaceNewStone(FreePoint position, bool notify)
    {
        // In ghost mode NextStone is None, so this places a ghost stone rather than a real one.
        Stone.AllStoneTypes type = NextStone;
        PlaceNewStone(position, type, notify);
    }

    public void PlaceNewStone(FreePoint position, Stone.AllStoneTypes type,
                                                        bool notify)
    {
        StoneList removed = new StoneList();
        Stone placed = game.PlaceNewStone(position, type, removed);

		// Callers are expected to have checked the point first; a null result here is treated as a
		// bug, and ProcessPlacedMessage relies on this exception to reject bad network moves.
		if(placed == null)
			throw new BugException("An attempt was just made to place a stone" +
									" somewhere it wouldn't fit.");

        SelectionList selected = GetSelectionList();

        // The selection is cleared after any placement by toggling each selected stone or edge
        // back off.
        foreach(FreeGoItem item in selected.list)
           if(item is Stone)
                ToggleSelection((Stone)item);
            else if(item is Edge)
                ToggleSelection((Edge)item);

        for(int i = 0; i < viewList.Count; i++)
        {
            FreeGoView view = (FreeGoView)viewList[i];
            // Both the new stone and any stones the game took off as a result are invalidated in
            // every view before any view repaints.
            view.InvalidateFromStone(placed);
            foreach(Stone stone in removed)
                view.InvalidateFromStone(stone);
        }

        foreach(FreeGoView view in viewList)
            view.Update();

        if(notify)
        {
            // Only real stones go to the partner; ghost stones are just written to the log with
            // "+g".
            if(placed is RealStone)
                comms.SendPlacedMessage((RealStone)placed);
            else
                comms.AddCmdAndPointToLog("+g", placed);
        }
    }

    public void RemoveStone(Stone stone, bool notify)
    {
        StoneList removed = new StoneList();
        game.RemoveStone(stone, removed);

        for(int i = 0; i < viewList.Count; i++)
        {
            FreeGoView view = (FreeGoView)viewList[i];
            foreach(Stone stoneRemoved in removed)
                view.InvalidateFromStone(stoneRemoved);
            view.Update();
        }

        if(notify)
        {
            if(stone is RealStone)
                comms.SendRemovedMessage((RealStone)stone);
            else
                comms.AddCmdAndPointToLog("-g", stone);
        }
    }

    public FreePoint CascadedPlacement(SelectionList selected,
                                        FreePoint anchor, ref string message)
    {
        try
        {
            // The function is chosen by the mix of selected items: with one stone selected it is
            // BestTouchingStone, and with one stone and one edge it is BestTouchingStoneAndEdge.
            BestPositionFunction func;

            if(selected.stones == 0 && selected.edges == 0)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingNothing);
            else if(selected.stones == 1 && selected.edges == 0)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingStone);
            else if(selected.stones == 2 && selected.edges == 0)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingTwoStones);
            else if(selected.stones == 0 && selected.edges == 1)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingEdge);
            else if(selected.stones == 0 && selected.edges == 2)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingTwoEdges);
            else if(selected.stones == 1 && selected.edges == 1)
                func = new BestPositionFunction(
                                            FreeGoGame.BestTouchingStoneAndEdge);
            else
                throw new BugException("More than two items were selected.");

            // The first flag is true in ghost mode, and the second is true when two items are
            // selected.
            FreeGoItem ret = game.BestTouching(
                                func,
                                selected, anchor,
                                NextStone == Stone.AllStoneTypes.None,
                                selected.list.Count == 2);

            if(ret == null)
            {
                message = "It's not possible to place a stone touching all of" +
                            " those items.";
                return null;
            }

            // This is an exact type check, so a subclass of FreePoint is not returned here and
            // falls to the Stone and Edge tests.
            if(ret.GetType() == typeof(FreePoint))
                return (FreePoint)ret;
            else if(ret is Stone)
            {
                // A ghost stone may only block a ghost placement; blocking a real placement is
                // treated as a bug.
                if(ret is GhostStone && NextStone != Stone.AllStoneTypes.None)
                    throw new BugException("A ghost stone should not be able" +
                        " to get in the way of stone placement.");

                // The blocking stone is added to the selection passed in, and the search is
                // retried so the stone must touch it as well. For example, one selected stone plus
                // one blocker gives two stones and retries with BestTouchingTwoStones. A further
                // blocker makes three items and ends with the message below.
                selected.list.Insert(0, ret);
                selected.stones++;
                if(selected.list.Count <= 2)
                    return CascadedPlacement(selected, anchor, ref message);
                else
                {
                    message = "There are things in the way, stopping a stone" +
                                " from being able to be placed there.";
                    return null;
                }
            }
            else if(ret is Edge)
            {
                // A blocking edge is appended, and the search is retried as for a stone; each
                // retry adds one item, so the recursion ends once more than two items are held.
                selected.list.Add(ret);
                selected.edges++;
                if(selected.list.Count <= 2)
                    return CascadedPlacement(selected, anchor, ref message);
                else
                {
                    message = "There are things in the way, stopping a stone" +
                                " from being able to be placed there.";
                    return null;
                }
            }
            else
                throw new BugException("BestTouching returned an unknown type.");
        }
        catch(NotImplementedException e)
        {
            // A placement case the game does not implement is reported as a bug.
            throw new BugException(e.Message);
        }
    }

    public FreePoint AttemptStonePlacement(FreePoint fp, ref string message)
    {
        FreePoint pos = CascadedPlacement(GetSelectionList(), fp, ref message);

        if(pos == null)
            return null;

        // A reachable point can still fail the game's rules, and then LegalMove's message is
        // passed back to the caller.
        if(game.LegalMove(pos, NextStone, ref message))
            return pos;
        else
            return null;
    }

    //--------------------------------------------------//

    public bool IsConnected()
    {
        return comms.Connected;
    }

    public bool Server()
    {
        if(!(comms.Accept()))
            return false;

        // The partner is sent the whole current board one real stone at a time; if any send fails,
        // the link is dropped.
        foreach(RealStone stone in game.realStoneList)
            if(!(comms.SendPlacedMessage(stone)))
            {
                Disconnect();
                return false;
            }

        // The partner's turn starts at Black and each stone sent turns it; a pass makes it this board's turn
        if((game.realStoneList.Count % 2 == 1) == (game.NextStone == RealStone.RealStoneType.Black))
            comms.SendPassMessage();

        // Server always plays black
        ownedColour = Stone.AllStoneTypes.Black;
        return true;
    }

    public bool Client(string hostname)
    {
        // The server's stones are replayed onto this board, so a client must start empty.
        if(game.realStoneList.Count != 0)
        {
            FreeGoMain.ShowMessageBox("You can't connect to someone else unless" +
                                    " your board is empty.");
            return false;
        }

        if(comms.Connect(hostname))
        {
            // The server's stones and pass set the turn counting from Black
            if(game.NextStone != RealStone.RealStoneType.Black)
                Pass(false);

            // Client always plays white
            ownedColour = Stone.AllStoneTypes.White;
            return true;
        }

        return false;
    }

    public void Disconnect()
    {
        // Clearing the colour lets this board be played locally again.
        ownedColour = Stone.AllStoneTypes.None;
        comms.Disconnect();
    }

    public void ResetCheckCommsAttention()
    {
		attention = true;
    }

    private void ProcessPlacedMessage(Comms.PlacedMessage msg)
    {
        // A move with no position or off the board is refused before the game is touched.
        if(msg.Position == null || game.PointOutsideBoard(msg.Position) != null)
        {
            RejectPlacedMessage();
            return;
        }

        try
        {
            // notify is false so the move is not sent back to the partner; a BugException from a
            // stone that does not fit is caught below.
            PlaceNewStone(msg.Position, RealStone.RealToAll(msg.Type), false);
        }
        catch(BugException)
        {
            RejectPlacedMessage();
        }
    }

    private void RejectPlacedMessage()
    {
        FreeGoMain.ShowMessageBox("Your partner sent a stone that doesn't fit" +
                                " on the board.\nThe connection has been closed.");
        // A rejected move always closes the connection rather than leaving the boards out of step.
        Disconnect();
    }

    private void ProcessRemovedMessage(Comms.RemovedMessage msg)
    {
        Stone stone = game.StoneOverPoint(msg.Position);
        // If no stone is at the given point, the message is ignored.
        if(stone != null)
            RemoveStone(stone, false);
    }

    private void ProcessPassMessage(Comms.PassMessage msg)
    {
        Pass(false);
    }

    private void ProcessTextMessage(Comms.TextMessage msg)
    {
        FreeGoMain.ShowMessageBox("Your opponent has sent you a text" +
                                            " message:\n\n" + msg.Text);
    }

    private void ProcessDisconnectMessage(Comms.DisconnectMessage msg)
    {
        FreeGoMain.ShowMessageBox("Your partner has disconnected.\n" +
                                        "The connection has been closed.");
        ownedColour = Stone.AllStoneTypes.None;
        // The colour is cleared here as in Disconnect, but comms.Disconnect is called with false.
        comms.Disconnect(false);
    }

    public void CheckComms()
    {
        if(!attention)
            return;
        // The flag is cleared before draining, so a signal that comes in while the loop runs sets
        // it again for the next call.
        attention = false;

        // All waiting messages are handled in the order they are retrieved; any other message type
        // is skipped.
        Comms.Message msg = comms.RetrieveMessage();
        while(msg != null)
        {
            if(msg is Comms.PlacedMessage)
                ProcessPlacedMessage((Comms.PlacedMessage)msg);
            else if(msg is Comms.RemovedMessage)
                ProcessRemovedMessage((Comms.RemovedMessage)msg);
            else if(msg is Comms.PassMessage)
                ProcessPassMessage((Comms.PassMessage)msg);
            else if(msg is Comms.TextMessage)
                ProcessTextMessage((Comms.TextMessage)msg);
            else if(msg is Comms.DisconnectMessage)
                ProcessDisconnectMessage((Comms.DisconnectMessage)msg);

            msg = comms.RetrieveMessage();
        }
    }

    public bool SendTextMessage(string message)
    {
        return comms.SendTextMessage(message);
    }

    //--------------------------------------------------//

    public bool PlacingGhostStones
    {
        get
        {
            return placingGhostStones;
        }

        set
        {
            placingGhostStones = value;
        }
    }

    public bool DeleteOnRightClick
    {
        get
        {
            return deleteOnRightClick;
        }

        set
        {
            deleteOnRightClick = value;

            // The button shows the mode that a click would switch to, while the status bar shows
            // the current right-click action.
            FreeGoMain.parentWindow.btnDeleteMode.Text =
                    deleteOnRightClick ? "Sel. on r.c." : "Del. on r.c.";

            FreeGoMain.parentWindow.SetStatusBarText("Right click: " +
                                (deleteOnRightClick ? "Delete" : "Select"));
        }
    }

    public Stone.AllStoneTypes NextStone
    {
        get
        {
            // Ghost mode reports None whatever colour the game has next.
            if(placingGhostStones)
                return Stone.AllStoneTypes.None;

            return RealStone.RealToAll(game.NextStone);
        }
    }

    public bool IsAllowedToPlace()
    {
        // Ghost stones may be placed at any time, even on the partner's turn.
        if(placingGhostStones)
            return true;

        // With no network colour held, either colour may be played from this board.
        if(ownedColour == Stone.AllStoneTypes.None)
            return true;

        if(ownedColour == RealStone.RealToAll(game.NextStone))
            return true;

        return false;
    }

    /// <summary>
    /// Unlike placement, ghost mode gives no exemption, so when connected only the side to move may
    /// pass.
    /// </summary>
    public bool IsAllowedToPass()
    {
        if(ownedColour == Stone.AllStoneTypes.None)
            return true;

        if(ownedColour == RealStone.RealToAll(game.NextStone))
            return true;

        return false;
    }

    public FreeGoGame Game
    {
        get
        {
            return game;
        }
    }
}

/// <summary>
/// Signature shared by the FreeGoGame best-position functions that CascadedPlacement picks by
/// selection shape and passes to BestTouching.
/// </summary>
public delegate FreePoint BestPositionFunction
                                (SelectionList touching, FreePoint anchor);

}
