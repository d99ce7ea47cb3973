using System;

namespace FreeGo;

/// <summary>
/// A rudimentary class to act as the interface to the others.
/// </summary>
public class FreeGoGame
{
    private const long maxBoardSize = 65536L; // 2^16 - the theoretical maximum width of the board
    private const long boardSizeInStones = 9L; // The size of board in stones to fit comfortably on a given screen.

    private const long maxStoneDiameter = 7281L;
    /// <summary>
    /// This is 9 * 7281, so nine touching stones fit across the board.
    /// </summary>
    public const long boardSize = 65529L; // The size of the Board in map coordinates

    /// <summary>
    /// 2 * 3640 + 1 = 7281, which matches stoneDiameter.
    /// </summary>
    public const long stoneRadius = 3640L;
    public const long stoneDiameter = 7281L;

    /*<summary>14560L = 2*7280L, where 7280^2 = Zreal2</summary>*/
    public const long stoneDiameter1 = 14560L;

    public const long R2 = stoneRadius * stoneRadius;

    /// <summary>
    /// Touching distances between centres are allowed to fall in (7279, 7281]. That allows for
    /// whole-number coordinates near the ideal 7280.
    /// </summary>
    private const long maximumZ = 7281L;            //< The furthest one stone can be above the board
    private const long minimumZ = 7279L;            //< The closest one stone could be to the board (though with stone size fixed ghosts can coincide with it)
    private const double optimumZ = 7280L;          //< Where I'd *like* a ghost to be
    // When I say "above" I mean towards the user's face.

    public const long Zmin2 = minimumZ * minimumZ;
    public const long Zmax2 = maximumZ * maximumZ;

    /*<summary>The optimum Z^2 expressed as a double</summary>**/
    public const double Zreal2 = optimumZ * optimumZ;


    public Edge left;           ///< An imaginary object on the edge of the board
    public Edge top;            ///< An imaginary object on the edge of the board
    public Edge right;          ///< An imaginary object on the edge of the board
    public Edge bottom;         ///< An imaginary object on the edge of the board

    public RealStoneList realStoneList = new();  ///< List of all the real stones
    public GhostStoneList ghostStoneList = new();        ///< List of all the ghost stones
    public StoneList stoneList = new();                  ///< List of all the stones (ghost and real)
    public EdgeList edgeList = new EdgeList();             ///< List of the edges of the board

    private RealStone ko;                                ///*< The position which is protected by ko - holds the stone that died there.
    private RealStone.RealStoneType nextStone = RealStone.RealStoneType.Black;   ///*< Who is going to play next?

    public const double belOverlapThreshold = 2.000;
    public const double angularOverlapThreshold = 0.03148119753466062;

    private ItemList itemList = new();

    /// <summary> The function which handles overlaps to create all the objects</summary>
    public FreeGoGame()
    {
        // Create the imaginary objects at the edge of the board
        AddEdge(left = new Edge((Ordinate)(-1L), null));
        AddEdge(top = new Edge(null, (Ordinate)(-1L)));
        AddEdge(right = new Edge((Ordinate)boardSize, null));
        AddEdge(bottom = new Edge(null, (Ordinate)boardSize));
    }

    protected void AddRealStone(RealStone st)
    {
        // Find which stones this one overlaps with
        foreach (RealStone ast in realStoneList)
        {
            // Two stones count as neighbours when their centres are closer than two diameters,
            // since 4*d*d is (2d)^2. With d = 7281 that is any centre distance under 14562, so
            // every stone that could touch or share liberty space is linked in both directions.
            if (st.DistanceTo(ast).GetZ2() < 4*maxStoneDiameter*maxStoneDiameter)
            {
                st.AddNeighbour(ast);
                ast.AddNeighbour(st);
            }
        }
        // Real stones go to the front of the lists, while ghosts and edges are appended. Because
        // of this, scans over itemList meet the newest real stones first.
        realStoneList.Insert(0, st);
        stoneList.Insert(0, st);
        itemList.Insert(0, st);
    }

    protected void AddGhostStone(GhostStone st)
    {
        ghostStoneList.Add(st);
        stoneList.Add(st);
        itemList.Add(st);
    }

    protected void AddEdge(Edge ed)
    {
        edgeList.Add(ed);
        itemList.Add(ed);
    }

    protected void RemoveRealStone(RealStone st)
    {
        realStoneList.Remove(st);
        stoneList.Remove(st);
        itemList.Remove(st);
        // Links are dropped on both sides, so no stone keeps the removed one as a neighbour.
        foreach (RealStone ast in realStoneList)
        {
            if (ast.HasNeighbour(st))
            {
                ast.RemoveNeightbour(st);
                st.RemoveNeightbour(ast);
            }
        }
    }

    protected void RemoveGhostStone(GhostStone st)
    {
        ghostStoneList.Remove(st);
        stoneList.Remove(st);
        itemList.Remove(st);
    }

    public void RemoveStone(Stone st, StoneList list)
    {
        // The removed stone is appended to list so the caller can undo or redraw it. Any other
        // type is treated as a bug.
        if (st is RealStone stone)
        {
            RemoveRealStone(stone);
            list.Add(st);
        }
        else if (st is GhostStone ghostStone)
        {
            RemoveGhostStone(ghostStone);
            list.Add(st);
        }
        else
            throw new BugException("Attempt to remove stone of unknown type.");
    }

    /// <summary>
    /// Removes the dead stones after a new stone has been placed.
    /// </summary>
    public void RemoveDeadStones(RealStoneList removed, RealStone add)
    {
        var reallyRemoved = new RealStoneList();

        // Only the opponent of the stone just placed is analysed. AnalyseLifeAndDeath marks every
        // other stone CertainlyAlive, so only opposing stones can end up in reallyRemoved.
        AnalyseLifeAndDeath(RealStone.Opposite(add.Type));
        foreach (RealStone st in realStoneList)
        {
            if (!st.CertainlyAlive)
            {
                reallyRemoved.Add(st);
            }
        }
        // Removal happens in a second pass because RemoveRealStone changes realStoneList, which
        // the loop above is still walking.
        foreach (RealStone st in reallyRemoved)
        {
            RemoveRealStone(st);
            removed.Add(st);
        }
    }

    /// <summary>
    /// Tests whether there is an enemy dead stone but declares it ko.
    /// </summary>
    public bool ExistsEnemyDeadStoneNotKo(RealStone newStone, ref string message)
    {
        var ko = false;
        AnalyseLifeAndDeath(RealStone.Opposite(newStone.Type));
        foreach (RealStone st in newStone.Neighbours)
        {
            if (st.Type != newStone.Type && !st.CertainlyAlive)
            {
                // A dead neighbour that is the ko stone doesn't make the move legal, but the other
                // dead neighbours are still checked. One capturable non-ko neighbour is enough.
                if (st == this.ko)
                {
                    ko = true;
                }
                else
                {
                    return true;
                }
            }
        }
        if (ko)
        {
            message = "There is a ko stopping you from capturing there.";
        }
        else
        {
            message = "A stone would die if placed there.";
        }
        return false;
    }

    /// <summary>
    /// Switches the next player
    /// </summary>
    protected void AlternatePlay()
    {
        if (nextStone == RealStone.RealStoneType.Black)
        {
            nextStone = RealStone.RealStoneType.White;
            FreeGoMain.parentWindow.SetStatusBarText("White to move");
        }
        else
        {
            nextStone = RealStone.RealStoneType.Black;
            FreeGoMain.parentWindow.SetStatusBarText("Black to move");
        }
    }

    /// <summary>
    /// The next player passes.
    /// </summary>
    public void Pass()
    {
        AlternatePlay();
        // Passing clears ko, so the previously barred recapture becomes possible again.
        ko = null;
    }
    /// <summary>
    /// Places a new stone on the board according to the type and position given.
    /// </summary>
    /// <returns>The new Stone (null if attempt to place stone over an object)</returns>
    public Stone PlaceNewStone(FreePoint position, Stone.AllStoneTypes type, StoneList removed)
    {
        // Overlapping ghosts are removed, and reported in removed, even when the placement is
        // refused below.
        foreach (GhostStone st in ghostStoneList)
        {
            if (st.OverlapsStone(position))
                removed.Add(st);
        }
        foreach (GhostStone st in removed)
            RemoveGhostStone(st);

        // Any remaining overlap with a stone or an edge refuses the placement. Callers get null
        // and the turn doesn't change.
        foreach (FreeGoItem item in itemList)
        {
            if (item.OverlapsStone(position))
                return null;
        }
        // Ghost stones don't change turn, captures or ko.
        if (type == Stone.AllStoneTypes.None)
        {
            GhostStone gst = new GhostStone(position);
            AddGhostStone(gst);
            return gst;
        }

        var rst = new RealStone(position, RealStone.AllToReal(type));
        AddRealStone(rst);
        // The turn passes before captures are worked out, so the next player is already set
        // whatever RemoveDeadStones finds.
        AlternatePlay();
        var rstoneList = new RealStoneList();
        RemoveDeadStones(rstoneList, rst);
        // Ko is recorded only when exactly one stone was captured. It holds the capturing stone,
        // and ExistsEnemyDeadStoneNotKo later compares a dead neighbour against it, so a single
        // stone can't be recaptured straight away.
        if (rstoneList.Count == 1)
            ko = rst;
        else
            ko = null;
        foreach (Stone st in rstoneList)
            removed.Add(st);
        return(rst);
    }

    /// <summary>
    /// Returns the stone (if any) covering a point.
    /// </summary>
    public Stone StoneOverPoint(FreePoint position)
    {
        foreach (RealStone st in realStoneList)
            if (st.Contains(position))
                return(st);
        foreach (GhostStone st in ghostStoneList)
            if (st.Contains(position))
                return(st);
        return(null);
    }

    /// <summary>
    /// Returns the edge the point is outside, or null.
    /// </summary>
    public Edge PointOutsideBoard(FreePoint position)
    {
        // Points are compared against the edge lines at -1 and boardSize. Top and left are tested
        // first, so a corner point reports top.
        if ((long)position.Y <= (long)top.Y)
            return(top);
        if ((long)position.X <= (long)left.X)
            return(left);
        if ((long)position.Y >= (long)bottom.Y)
            return(bottom);
        if ((long)position.X >= (long)right.X)
            return(right);
        return null;
    }
    /// <summary>
    /// Gets a selection list from the current selection on the gameBoard
    /// </summary>
    public SelectionList GetSelectionList()
    {
        SelectionList d = new SelectionList() ;
        foreach (FreeGoItem item in itemList)
            if (item.IsSelected())
            {
                // Stones go before edges, the order BestTouchingStoneAndEdge takes them in; ghost
                // stones stand after the edges in itemList.
                if (item is Stone)
                    d.list.Insert(d.stones++, item);
                else
                {
                    d.list.Add(item);
                    d.edges++;
                }
            }
        return(d);
    }

    /// <summary>
    /// Normalises the chosen objects and anchor.
    /// </summary>
    public static void Normalise(FreePoint normalisation, ItemList objects, FreePoint anchor)
    {
        foreach (FreeGoItem item in objects)
            {
                // Edges carry a null ordinate on their free axis, and that axis is left unchanged.
                if (item.X != null)
                    item.X = (Ordinate) ((long)item.X - (long)normalisation.X);
                if (item.Y != null)
                    item.Y = (Ordinate) ((long)item.Y - (long)normalisation.Y);
            }
        if (anchor != null)
        {
            anchor.X = (Ordinate) ((long)anchor.X - (long)normalisation.X);
            anchor.Y = (Ordinate) ((long)anchor.Y - (long)normalisation.Y);
        }
    }

    /// <summary>
    /// Denormalises the objects given about the FreePoint normalisation
    /// </summary>
    public static void DeNormalise(FreePoint normalisation, ItemList objects, FreePoint anchor)
    {
        // Normalising by the negated offset undoes an earlier Normalise with the same offset.
        Normalise(new FreePoint((Ordinate) (-(long)normalisation.X), (Ordinate) (-(long)normalisation.Y)), objects, anchor);
    }

    /// <summary>
    /// Returns the top and bottom of the two circles (with Z=7280L) of two stones.
    /// </summary>
    public static bool NormalisedTwoStonesTopBottom(Stone other, out double topX, out double topY, out double bottomX, out double bottomY)
    {
        // The simultaneous equations are too horrible to do algebraically.
        // The trick is to convert to polar coordinates and then one of the
        // equations can be solved for just theta!
        double otherX = (long) other.X;
        double otherY = (long) other.Y;
        double otherR2 = otherX*otherX + otherY*otherY;
        // In polar form this equals 1/sin^2 minus a quarter. It is negative when the squared
        // centre distance is more than 4*Zreal2, i.e. the stones are more than 14560 apart, and
        // then the circles of radius 7280 don't meet. Example: a distance of exactly 14560 gives
        // 0.
        double sinm2 = Zreal2/otherR2 - 0.25;
        if (sinm2 < 0)
        {
            topX = 0;
            topY = 0;
            bottomX = 0;
            bottomY = 0;
            return false;
        }
        double cosm2 = otherX * Math.Sqrt(sinm2); // Fortunately we don't know the sign of cos
        double sin0 = otherY/2 - cosm2;			//	theta0 = first[0]
        double sin1 = otherY/2 + cosm2;			//	theta1 = first[1]
        double cos0 = Math.Sqrt(Zreal2-sin0*sin0);	//
        double cos1 = Math.Sqrt(Zreal2-sin1*sin1);	//	positive meaning the correct solution
        FreePoint first0 = new FreePoint((Ordinate) (-(long)cos0), (Ordinate)(long)sin0);	//
        FreePoint second0 = new FreePoint((Ordinate)(long)cos0, (Ordinate)(long)sin0);	//		both
        FreePoint first1 = new FreePoint((Ordinate)(-(long)cos1), (Ordinate)(long)sin1);	//	four forced to integral values
        FreePoint second1 = new FreePoint((Ordinate)(long)cos1, (Ordinate)(long)sin1);	//
        topY = sin0;
        bottomY = sin1;
        // Now a little work to determine which of the solutions is intended
        double firstDistance0 = (double) Math.Sqrt(other.DistanceTo(first0).GetZ2());
        double secondDistance0 = (double) Math.Sqrt(other.DistanceTo(second0).GetZ2());
        double firstDistance1 = (double) Math.Sqrt(other.DistanceTo(first1).GetZ2());
        double secondDistance1 = (double) Math.Sqrt(other.DistanceTo(second1).GetZ2());
        // Each y solution has two possible x signs. The one chosen is the one whose distance to
        // other comes nearest 7280.
        if (Math.Abs(firstDistance0-Math.Sqrt(Zreal2)) < Math.Abs(secondDistance0 - Math.Sqrt(Zreal2)))
            topX = -cos0;
        else
            topX = cos0;
        if (Math.Abs(secondDistance1-Math.Sqrt(Zreal2)) < Math.Abs(firstDistance1 - Math.Sqrt(Zreal2)))
            bottomX = cos1;
        else
            bottomX = -cos1;
        return true;
    }

    public static FreePoint NormalisedFurthestTouchingOverlappingStone(double x, double y, FreePoint other)
    {
        // A direct casting method
        FreePoint furthest = null;
        // This scans a 7x7 window of whole points around the real-valued solution. If none passes,
        // the tolerance was too narrow and a BugException is thrown.
        for (long i=(long)(Math.Floor(x)-3L); i<=(long)(Math.Ceiling(x)+3L); i++)
        for (long j=(long)(Math.Floor(y)-3L); j<=(long)(Math.Ceiling(y)+3L); j++)
        {
            FreePoint cand = new FreePoint((Ordinate) i, (Ordinate) j);
            long candZ2 = cand.GetZ2();
            long distZ2 = cand.DistanceTo(other).GetZ2();
            // A candidate must lie on the ring just touching the origin stone, more than 7279 and
            // at most 7281 from it, and must also not be farther than 7279 from other.
            if (candZ2 > Zmin2 && candZ2 <= Zmax2)
            {
                if (distZ2 <= Zmin2)
                {
                    if (furthest == null ||
                        other.DistanceTo(cand).GetZ2() >
                        other.DistanceTo(furthest).GetZ2())
                        furthest = cand;
                }
            }
        }
        if (furthest == null)
            throw new BugException("NormalisedFurthestTouchingOverlappingStone couldn't find a solution.\n" +
                                   "It mustn't have been forgiving enough.");
        return furthest;
    }

    public static FreePoint NormalisedFurthestTouchingOverlappingEdge(double x, double y, Edge other, FreePoint mid)
    {
        // A direct casting method
        FreePoint furthest = null;
        for (long i=(long)(Math.Floor(x)-2L); i<=(long)(Math.Ceiling(x)+2L); i++)
            for (long j=(long)(Math.Floor(y)-2L); j<=(long)(Math.Ceiling(y)+2L); j++)
            {
                FreePoint cand = new FreePoint((Ordinate) i, (Ordinate) j);
                long candZ2 = cand.GetZ2();
                long distToOtherZ2 = other.DistanceTo(cand).GetZ2();
                if (candZ2 > Zmin2 && candZ2 <= Zmax2)
                {
                    // The candidate must lie within one radius (3640) of the edge line. Among
                    // those, it keeps the one farthest from mid.
                    if (distToOtherZ2 <= R2)
                    {
                        if (furthest == null || mid.DistanceTo(cand).GetZ2() > mid.DistanceTo(furthest).GetZ2())
                            furthest = cand;
                    }
                }
            }
        if (furthest == null)
            throw new BugException("NormalisedFurthestTouchingOverlappingEdge couldn't find a solution.\n" +
                                   "It mustn't have been forgiving enough.");
        return(furthest);
    }

    /// <summary>
    /// Returns the most "integral" (closest integral) of the two points at which the two circles (Z=7280L) intersect.
    /// </summary>
    public static bool NormalisedTwoStonesIntersection(Stone other, out FreePoint first, out FreePoint second)
    {
        double tx;
        double ty;
        double bx;
        double by;
        if(!NormalisedTwoStonesTopBottom(other, out tx, out ty, out bx, out by))
        {
            first = null;
            second = null;
            return false;
        }
        first = new FreePoint((Ordinate)(long)tx, (Ordinate)(long)ty);
        second = new FreePoint((Ordinate)(long)bx, (Ordinate)(long)by);
        return true;
    }

    /// <summary>
    /// Returns the "integral" points at which an edge and circle (Z=7280) intersect.
    /// </summary>
    public static bool NormalisedStoneAndEdgeIntersection(Edge other, out FreePoint first, out FreePoint second)
    {
        // Mathematical proof that this works:
        // Consider the set of three equations
        //	x = k (constant)
        //	x^2 + y^2 = a^2 + b^2
        //	(x-k)^2 + y^2 = r^2
        // Substituting the first in the second we can find y (if k^2 < r^2)
        // Then we can use the two values of y to find the two points of intersection

        // 'other' is the one which must have a non-null X xor Y
        first = null;
        second = null;
        // Only a single straight edge, with exactly one of X and Y set, has an intersection here.
        if (other.X != null && other.Y != null)
            return false;
        if (other.X == null && other.Y == null)
            return false;
        double tx;
        double ty;
        double bx;
        double by;
        if (other.X != null)
        {
            // The circle reaches the top and bottom of the other at the following points:
            if ((long)other.X > 0)
                tx = bx = (long)other.X - stoneRadius-1L;
            else
                tx = bx = (long)other.X + stoneRadius+1L;
            double y2 = Zreal2 - tx*tx;
            if (y2 < 0)
                return false;
            ty = Math.Sqrt(y2);
            by = -ty;
            // The signs are flipped so that first and second come out in a consistent order around
            // the origin for each side of the board.
            if ((long)other.X > 0)
            {
                ty *= -1;
                by *= -1;
            }
        }
        else
        {
            if ((long)other.Y > 0)
                ty = by = (long)other.Y - stoneRadius-1L;
            else
                ty = by = (long)other.Y + stoneRadius+1L;
            double x2 = Zreal2 - ty*ty;
            if (x2 < 0)
                return false;
            tx = Math.Sqrt(x2);
            bx = -tx;
            if ((long)other.Y < 0)
            {
                tx *= -1;
                bx *= -1;
            }
        }
        // mid is the point on the edge line halfway between the two raw solutions. It is used as
        // the reference for choosing the farthest candidate.
        FreePoint mid = new FreePoint((Ordinate) (other.X == null ? (long) ((tx+bx)/2) : (long) other.X),
            (Ordinate) (other.Y == null ? (long) ((ty+by)/2) : (long) other.Y));
        first = NormalisedFurthestTouchingOverlappingEdge(tx, ty, other, mid);
        second = NormalisedFurthestTouchingOverlappingEdge(bx, by, other, mid);
        return(true);
    }

    /// <summary>
    /// The FreePoint that is the best point to place a new stone in after normalising chosenStone.
    /// Returns null if no such position is found.
    /// </summary>
    public static FreePoint NormalisedBestTouchingStone(FreePoint anchor)
    {
        double big = (long) anchor.X;
        double small = (long) anchor.Y; // normally <= big
        // THEORY: Consider the vector from (0,0) to (a,b).
        // Scale this vector so that its length is ZReal.
        // The following line embodies this theory
        if (big == 0 && small == 0)
            big = 1;
        // This scales the vector (big, small) to length 7280. Example: an anchor of (3,4) gives
        // cand1 = sqrt(9/25)*7280 = 4368 and cand2 = 5824.
        double cand1 = (double) Math.Sqrt(big*big*Zreal2/(big*big+small*small));
        // The sign of cand1 must be the sign of anchor.X strictly
        if (big < 0)
            cand1 = -cand1;
        double cand2 = (double)Math.Sqrt(Zreal2-cand1*cand1); // sign = sign of small
        if (small < 0)
            cand2 = -cand2;
        // Spiral offsets around the rounded point are tried in order, and the first whole point on
        // the touching ring (7279, 7281] wins.
        for(int i = 0; i <= Spiral.UpToIncluding(0,2); i++)
        {
            FreePoint cand = new FreePoint((Ordinate)((long)Math.Round(cand1) + Spiral.spiralX[i]),
                (Ordinate) ((long)Math.Round(cand2) + Spiral.spiralY[i]));
            long candZ2 = cand.GetZ2();
            if ((candZ2 > Zmin2) && (candZ2 <= Zmax2))
                return(cand);
        }
        return(null);
    }

    public static FreePoint NormalisedBestTouchingTwoStones(Stone other, FreePoint anchor)
    {
        double tx, ty, bx, by;
        if(!NormalisedTwoStonesTopBottom(other, out tx, out ty, out bx, out by))
            return(null);

        // Now determine which of top and bottom is nearer anchor
        double startx;
        double starty;
        // The intersection nearer the anchor is tried first, so the stone lands on the side the
        // user pointed at.
        if (new FreePoint((Ordinate)(long)bx, (Ordinate)(long)by).DistanceTo(anchor).GetZ2() <
            new FreePoint((Ordinate)(long)tx, (Ordinate)(long)ty).DistanceTo(anchor).GetZ2())
        {
            startx = bx;
            starty = by;
        }
        else
        {
            startx = tx;
            starty = ty;
        }
        for(int i = 0; i <= Spiral.UpToIncluding(0,2); i++)
        {
            FreePoint cand = new FreePoint((Ordinate)((long)Math.Round(startx) + Spiral.spiralX[i]),
                (Ordinate) ((long)Math.Round(starty) + Spiral.spiralY[i]));
            long candZ2 = cand.GetZ2();
            long candDistancetoOther = cand.DistanceTo(other).GetZ2();
            if (candZ2 > Zmin2 && candZ2 <= Zmax2)
                if (candDistancetoOther > Zmin2 && candDistancetoOther <= Zmax2)
                    return cand;
        }
        return null;
    }

    public static FreePoint NormalisedBestTouchingStoneAndEdge(Edge other, FreePoint anchor)
    {
        // Mathematical proof that this works:
        // Consider the set of three equations
        //	x = k (constant)
        //	x^2 + y^2 = a^2 + b^2
        //	(x-k)^2 + y^2 = r^2
        // Substituting the first in the second we can find y (if k^2 < r^2)
        // Then we can use the two values of y to find the two points of intersection
        if ((other.X != null) && (other.Y != null))
            return(null);
        // An edge with neither ordinate set adds no limit, so the result falls back to touching
        // the stone alone.
        if ((other.X == null) && (other.Y == null))
            return NormalisedBestTouchingStone(anchor);
        // am safe in assuming (XMap==null XOR YMap==null) here.
        double cand1;
        double cand2;
        if (other.X != null)
        {
            // The x coordinate is an integral multiple of stoneDiameter
            //	unless is it within stoneRadius of (0,0) in which case
            //		is it integral *plus* stoneRadius [This case isn't valid]
            if ((long)other.X > 0)
                cand1 = (long) other.X - stoneRadius-1L;
            else
                cand1 = (long)other.X + stoneRadius+1L;
            double temp = Zreal2-cand1*cand1;
            if (temp < 0)
                return(null);
            // The anchor's side of the axis picks which of the two intersections is used.
            if ((long)anchor.Y >= 0)				// otherMaximalSep.Y
                cand2 = Math.Sqrt(temp);
            else
                cand2 = -Math.Sqrt(temp);
        }
        else
        {
            // The y coordinate is an integral multiple of 1*stoneDiameter
            //	unless is it within stoneRadius of (0,0) in which case
            //		is it integral *plus* stoneRadius [This case isn't valid]
            if ((long)other.Y > 0)
                cand2 = (long)other.Y - stoneRadius-1L;
            else
                cand2 = (long)other.Y + stoneRadius+1L;
            double temp = Zreal2-cand2*cand2;
            if (temp < 0)
                return(null);
            // IndependentAnchor is on the left (x<0)
            if ((long)anchor.X >= 0)				// otherMaximalSepindependentAnchor.X
                cand1 = Math.Sqrt(temp);
            else
                cand1 = -Math.Sqrt(temp);
        }
        for(int i = 0; i <= Spiral.UpToIncluding(0,2); i++)
        {
            FreePoint cand = new FreePoint((Ordinate)((long)Math.Round(cand1) + Spiral.spiralX[i]),
                (Ordinate) ((long)Math.Round(cand2) + Spiral.spiralY[i]));
            long candZ2 = cand.GetZ2();
            if (candZ2 > Zmin2 && candZ2 <= Zmax2)
                return cand;
        }
        return null;
    }

    /// <summary>
    /// Seeks a position not overlapping with any other on the gameBoard
    /// or on the edges of the gameBoard.
    /// Normalisation is irrelevant.
    /// </summary>
    public static FreePoint BestTouchingNothing(SelectionList empty, FreePoint anchor)
    {
        // This accepts only an empty selection and returns the anchor itself.
        if (empty.list.Count != 0 || empty.stones != 0 || empty.edges != 0)
            throw new InvalidArgumentException("BestTouchingNothing needs no items");
        return(anchor);
    }

    public static FreePoint BestTouchingStone(SelectionList singleStone, FreePoint anchor)
    {
        if (singleStone.list.Count != 1 || singleStone.stones != 1 || singleStone.edges != 0 ||
            singleStone.list[0] is not Stone)
            throw new InvalidArgumentException("First argument should be a list containing a single Stone");
        Stone chosenStone = (Stone) singleStone.list[0];
        FreePoint sepOrigin = new FreePoint(chosenStone.X, chosenStone.Y);
        // Normalise changes the listed items and the anchor in place. The same list has to be
        // denormalised afterwards, or the chosen stone stays moved. The candidate is shifted back
        // on its own, using an empty list.
        Normalise(sepOrigin, singleStone.list, anchor);
        FreePoint candidate = NormalisedBestTouchingStone(anchor);
        // This runs whether or not a candidate was found, so the inputs always end up back where
        // they started.
        DeNormalise(sepOrigin, singleStone.list, anchor);
        if (candidate != null)
            DeNormalise(sepOrigin, new ItemList(), candidate);
        return candidate;
    }

    public static FreePoint BestTouchingTwoStones(SelectionList twoStones, FreePoint anchor)
    {
        if (twoStones.stones != 2 || twoStones.edges != 0 ||
            twoStones.list.Count != 2 || twoStones.list[0] is not Stone ||
            twoStones.list[1] is not Stone)
            throw new InvalidArgumentException("First argument should be a list containing exactly two Stones");
        Stone first = (Stone) twoStones.list[0];
        Stone chosenStone = (Stone) twoStones.list[1];
        FreePoint sepOrigin = new FreePoint(first.X, first.Y);
        Normalise(sepOrigin, twoStones.list, anchor);
        FreePoint candidate = NormalisedBestTouchingTwoStones(chosenStone, anchor);
        DeNormalise(sepOrigin, twoStones.list, anchor);
        if (candidate != null)
            DeNormalise(sepOrigin, new ItemList(), candidate);
        return(candidate);
    }

    public static FreePoint BestTouchingEdge(SelectionList singleEdge, FreePoint anchor)
    {
        if (singleEdge.list.Count != 1 || singleEdge.stones != 0 || singleEdge.edges != 1 ||
            singleEdge.list[0] is not Edge)
            throw new InvalidArgumentException("First argument should be a list containing a single Edge");
        Edge chosenEdge = (Edge) singleEdge.list[0];
        FreePoint candidate = new FreePoint((Ordinate)0L, (Ordinate)0L);
        if (chosenEdge.X != null)
        {
            // The candidate goes on the anchor's side of the edge, 3641 away from it. Example: the
            // left edge at X = -1 with the anchor to its right gives X = 3640.
            if ((long)anchor.X > (long)chosenEdge.X)
                candidate.X = (Ordinate) ((long)chosenEdge.X + stoneRadius+1L);
            else
                candidate.X = (Ordinate) ((long)chosenEdge.X - stoneRadius-1L);
        }
        else
            candidate.X = anchor.X;
        if (chosenEdge.Y != null)
        {
            if ((long)anchor.Y > (long)chosenEdge.Y)
                candidate.Y = (Ordinate) ((long)chosenEdge.Y + stoneRadius+1L);
            else
                candidate.Y = (Ordinate) ((long)chosenEdge.Y - stoneRadius-1L);
        }
        else
            candidate.Y = anchor.Y;
        return(candidate);
    }

    public static FreePoint BestTouchingTwoEdges(SelectionList twoEdges, FreePoint anchor)
    {
        if ((twoEdges.stones != 0) || (twoEdges.edges != 2) ||
            (twoEdges.list.Count != 2) || twoEdges.list[0] is not Edge ||
            twoEdges.list[1] is not Edge)
            throw new InvalidArgumentException("First argument should be a list containing two Edges");
        Edge first = (Edge) twoEdges.list[0];
        Edge chosenEdge = (Edge) twoEdges.list[1];
        // Two parallel edges have no shared corner, so the result is null.
        if (first.X != null && chosenEdge.X != null)
            return null;
        if (first.Y != null && chosenEdge.Y != null)
            return null;
        Ordinate orX;
        if (first.X != null)
            orX = first.X;
        else
            orX = chosenEdge.X;
        Ordinate orY;
        if (first.Y != null)
            orY = first.Y;
        else
            orY = chosenEdge.Y;
        // The two edges combine into one item with both ordinates set, standing for the corner.
        // BestTouchingEdge then offsets in both axes.
        Edge or = new Edge(orX, orY);
        SelectionList ja = new SelectionList();
        ja.list.Add(or);
        ja.edges = 1;
        ja.stones = 0;
        return BestTouchingEdge(ja, anchor);
    }

    public static FreePoint BestTouchingStoneAndEdge(SelectionList stoneAndEdge, FreePoint anchor)
    {
        if ((stoneAndEdge.stones != 1) || (stoneAndEdge.edges != 1) ||
            (stoneAndEdge.list.Count != 2) || stoneAndEdge.list[0] is not Stone ||
            stoneAndEdge.list[1] is not Edge)
            throw new InvalidArgumentException("First argument should be a list with one Stone and one Edge");
        Stone first = (Stone) stoneAndEdge.list[0];
        Edge chosenEdge = (Edge) stoneAndEdge.list[1];
        FreePoint sepOrigin = new FreePoint(first.X, first.Y);
        Normalise(sepOrigin, stoneAndEdge.list, anchor);
        FreePoint candidate = NormalisedBestTouchingStoneAndEdge(chosenEdge, anchor);
        DeNormalise(sepOrigin, stoneAndEdge.list, anchor);
        if (candidate != null)
            DeNormalise(sepOrigin, new ItemList(), candidate);
        return(candidate);
    }

    /// <summary>
    /// Places chosenStone as closely as possible to anchor with its centre represented easily on the screen,
    /// avoiding global overlaps and allowing exceptions for objects in goAround.
    /// </summary>
    /// <param name="funct">Determines how to place chosenStone (one or two stoneS) </param>
    /// <param name="list">The SelectionList of things to go around (preserved)</param>
    /// <param name="anchor">The position to anchor to (preserved)</param>
    /// <param name="checkGhosts">Whether to consider ghost stones when determining whethe there is an overlap</param>

    public FreeGoItem BestTouching(BestPositionFunction funct, SelectionList list, FreePoint anchor, bool checkGhosts, bool lastChance)
    {
        // We start off in the best position for the chosenStone
        FreePoint chosenLocation = funct.EndInvoke(funct.BeginInvoke(list, anchor, null, null));
        if (chosenLocation == null)
            // Stone was 1:1 over the requested position (so no anchors are free other than centre).
            return(null);
        // Real stones are checked first, then ghosts if asked for, then edges. The first
        // overlapping item decides the result.
        foreach (RealStone culprit in realStoneList)
            if (culprit.OverlapsStone(chosenLocation))
            {
                // Unless this is the last chance, the blocking item is returned so that the caller
                // can retry with it included.
                if (!lastChance)
                    return culprit;
                FreePoint point = SearchNear(chosenLocation, culprit, list.list, checkGhosts);
                return(point ?? culprit);
            }
        if (checkGhosts)
            foreach (GhostStone culprit in ghostStoneList)
                if (culprit.OverlapsStone(chosenLocation))
                {
                    if (!lastChance)
                        return culprit;
                    FreePoint point = SearchNear(chosenLocation, culprit, list.list, checkGhosts);
                    return(point ?? culprit);
                }
        foreach (Edge culprit in edgeList)
            if (culprit.OverlapsStone(chosenLocation))
            {
                if (!lastChance)
                    return culprit;
                FreePoint point = SearchNear(chosenLocation, culprit, list.list, checkGhosts);
                // The cast makes both branches share the FreeGoItem type.
                return((FreeGoItem) point ?? culprit);
            }
        return(chosenLocation);
    }

    public FreePoint SearchNear(FreePoint calc, FreeGoItem culprit, ItemList list, bool checkGhosts)
    {
        // Index 0 is skipped and the search starts at index 1.
        for(int i = 1; i <= Spiral.UpToIncluding(0,3); i++)
        {
            FreePoint cand = new FreePoint(
                (Ordinate) ((long)calc.X + Spiral.spiralX[i]),
                (Ordinate) ((long)calc.Y + Spiral.spiralY[i]));
            if (!culprit.OverlapsStone(cand))
            {
                bool candidateOk = false;
                // A candidate is accepted only if it overlaps none of the items in list, nor any
                // other item on the board.
                foreach (FreeGoItem other in list)
                    if (other.OverlapsStone(cand))
                    {
                        candidateOk = true;
                        break;
                    }
                if (!candidateOk)
                {
                    foreach (FreeGoItem other in itemList)
                        if ((checkGhosts || other is not GhostStone) && other.OverlapsStone(cand))
                        {
                            candidateOk = true;
                            break;
                        }
                    if (!candidateOk)
                        return(cand);
                }
            }
        }
        return(null);
    }

    // THE FUNCTIONS THAT DETERMINE LIFE
    /// <summary>
    /// Determines the angles at which two stones intersect (depending on how close
    /// they are)
    /// </summary>
    public static bool TwoStonesIntersection(Stone first, Stone other, out double angle1, out double angle2)
    {
        Stone normalized = new Stone(other.Subtract(first));
        angle1 = 0;
        angle2 = 0;
        if (!NormalisedTwoStonesIntersection(normalized, out FreePoint p1, out FreePoint p2))
            return false;
        angle1 = IntervalSet.Theta(p1);
        angle2 = IntervalSet.Theta(p2);
        // If the arc from angle1 to angle2 is over 180, the ends are swapped so the blocked arc is
        // the short one.
        if (IntervalSet.IntervalAngle(angle1, angle2) > 180)
        {
            double swap = angle1;
            angle1 = angle2;
            angle2 = swap;
        }
        return true;
    }

    public static bool StoneAndEdgeIntersection(Stone first, Edge other, out double angle1, out double angle2)
    {
        Edge normalized = other.Subtract(first);
        angle1 = 0;
        angle2 = 0;
        if (!NormalisedStoneAndEdgeIntersection(normalized, out FreePoint p1, out FreePoint p2))
            return false;
        angle1 = IntervalSet.Theta(p1);
        angle2 = IntervalSet.Theta(p2);
        return true;
    }

    /// <summary>
    /// Determines whether the stone given in the given position is protected from capture
    /// (except by ko)
    /// </summary>
    public bool StoneHasLiberty(RealStone stone)
    {
        IntervalSet interval = new IntervalSet();
        // No need to subtract both of a pair
        foreach (RealStone st in stone.Neighbours)
        {
            // "Ghosts" means all stones known not to have a liberty
            if ((st.Type != stone.Type || !st.CertainlyAlive) &&
                (TwoStonesIntersection(stone, st, out double start, out double finish)))
                SubtractInterval(interval, stone, start, finish, st);
        }
        foreach (Edge st in edgeList)
            if (st.DistanceTo(stone).GetZ2() <= 119279162.25)
                if (StoneAndEdgeIntersection(stone, st, out double start, out double finish))
                    SubtractInterval(interval, stone, start, finish, st);
        // The stone has no liberty only when every arc around it is blocked and no single leftover
        // angle yields a free touching point.
        if (interval.completelyUnavailable && !TestAngles(stone, interval.SpecificAngles))
            return false;
        return true;
    }

    public void SubtractInterval(IntervalSet result, Stone stone, double start, double finish, FreeGoItem cause)
    {
        result.GetIntermediates(start, finish, out double make1, out double make2, out FreeGoItem next1, out FreeGoItem next2);
        // A zero-width interval subtracts nothing, but its neighbouring specific angles are still
        // recorded.
        if (start != finish)
            result.SubtractInterval(start, finish, cause);
        if (next1 != null)
            result.AddSpecificAngle(make1);
        if (next2 != null)
            result.AddSpecificAngle(make2);
    }

    public bool TestAngles(RealStone stone, DoubleList list)
    {
        foreach (double angle in list)
            if (TestAngle(stone, angle))
                return(true);
        return(false);
    }

    public bool TestAngle(RealStone stone, double angle)
    {
        // The angles are in degrees. The trial point sits optimumZ (7280) from the stone centre in
        // that direction, and then nearby spiral offsets are tried.
        long retry_x = (long) Math.Round((long)stone.X + optimumZ * Math.Cos(angle * 3.141592653589793 / 180));
        long retry_y = (long) Math.Round((long)stone.Y + optimumZ * Math.Sin(angle * 3.141592653589793 / 180));
        for (int j = 0; j <= Spiral.UpToIncluding(0,3); j++)
        {
            Stone ghosta = new GhostStone(retry_x + Spiral.spiralX[j], retry_y + Spiral.spiralY[j]);
            // A point counts only if a stone there would touch this stone and would not overlap
            // any blocker that TestPoint checks.
            if (stone.Touches(ghosta))
                if (TestPoint(stone.Type, ghosta))
                    return(true);
        }
        return(false);
    }

    public bool TestPoint(RealStone.RealStoneType type, FreePoint position)
    {
        // Living friendly stones never block a test point, because a stone placed there would join
        // their group.
        foreach (RealStone ast in realStoneList)
            if (ast.Type != type || !ast.CertainlyAlive)
                if (ast.OverlapsStone(position))
                    return (false);
        foreach (Edge ed in edgeList)
            if (ed.OverlapsStone(position))
                return(false);
        return(true);
    }

    /// <summary>
    /// Invokes StoneHasLiberty(st) for all real stones st on the board
    /// </summary>
    public void AnalyseLifeAndDeath(RealStone.RealStoneType type)
    {
        RealStoneList toCheck = new RealStoneList();
        foreach (RealStone st in realStoneList)
        {
            if (st.Type == type)
            {
                // Stones of the other type are treated as alive for this pass, so they always
                // block arcs, never count as dead and are never removed.
                st.CertainlyAlive = false;
                toCheck.Add(st);
            }
            else
                st.CertainlyAlive = true;
        }
        // This is a worklist flood. A stone with a liberty is marked alive and its unsettled
        // neighbours move to the front to be rechecked, because an alive same-coloured neighbour
        // no longer blocks their arcs in StoneHasLiberty. Stones never reached stay CertainlyAlive
        // == false, which means dead.
        while (toCheck.Count > 0)
        {
            RealStone current = toCheck[0];
            toCheck.Remove(current);
            if (StoneHasLiberty(current))
            {
                current.CertainlyAlive = true;
                foreach(RealStone st in current.Neighbours)
                {
                    if (!st.CertainlyAlive)
                    {
                        // The stone is taken out before being reinserted at the front, so it never
                        // appears twice in toCheck.
                        if (toCheck.Contains(st))
                            toCheck.Remove(st);
                        toCheck.Insert(0, st);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Determines whether a stone with the type of 'position' in 'position' would be legal
    /// in at least one respect:
    /// 1: It would have at least one liberty
    /// 2: It would capture at least one stone, who otherwise would have had a liberty
    ///
    /// It is certain that all stones' liberties will remain the same after this is called
    /// on them. It is not certain that the stones themselves will remain the same (because
    /// they could be added then removed if they have no liberty).
    /// </summary>
    public bool LegalMove(FreePoint fp, Stone.AllStoneTypes type, ref string message)
    {
        if (type == Stone.AllStoneTypes.None)
            return true;
        bool legal = false;
        var realStone = new RealStone(fp, RealStone.AllToReal(type));
        AddRealStone(realStone);
        AnalyseLifeAndDeath(realStone.Type);
        // A move is legal if the new stone lives, or if it kills an enemy neighbour that isn't the
        // ko stone.
        if (realStone.CertainlyAlive)
            legal = true;
        else if (ExistsEnemyDeadStoneNotKo(realStone, ref message))
            legal = true;
        else
            legal = false;
        // The trial stone is always taken out again, but the CertainlyAlive flags set by the
        // analysis stay on the remaining stones.
        RemoveRealStone(realStone);
        return(legal);
    }

    public RealStone.RealStoneType NextStone => nextStone;
}
