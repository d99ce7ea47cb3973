using System;
using System.Collections;
using System.Drawing;

namespace FreeGo
{
	/// <summary>
	/// Stone is a FreePoint that can have a position on the board.
	/// </summary>
	[System.Serializable]
	public class Stone : FreePoint
	{
		/// <summary>Initialises a new Stone with the given coordinates</summary>
		public Stone(long centerX, long centerY) : base((Ordinate) centerX, (Ordinate) centerY)
		{
		}
		/// <summary>Initialises a new Stone at the given position ('s x and y are truncated to make the Stone's ones)</summary>
		public Stone(FreePoint pt) : this((long) pt.X, (long) pt.Y)
		{
		}

		/// <summary>Creates a new Stone of a given type (or GhostStone) from two coordinates and a type.</summary>
		public static Stone CreateFromType(long centerX, long centerY, AllStoneTypes type)
		{
			// A None type yields a preview stone with no colour; any other type becomes a coloured
			// RealStone.
			if(type == AllStoneTypes.None) return new GhostStone(centerX, centerY);
			return new RealStone(centerX, centerY, RealStone.AllToReal(type));
		}
		/// <summary>Creates a new Stone of a particular type (or GhostStone) from a position and a type.</summary>
		public static Stone CreateFromType(FreePoint pt, AllStoneTypes type)
		{
			// The point's coordinates are cast to long, so any fractional part is truncated before
			// the stone is built.
			return CreateFromType((long) pt.X, (long) pt.Y, type);
		}

		/// <summary>
		/// Determines whether this stone overlaps the other. NB: This is nothing to do
		/// with Stones' dynamic properties or validity of moves. Stones are treated as
		/// circles of a fixed overlap radius.
		/// </summary>
		public override bool OverlapsStone(FreePoint other)
		{
			// The squared distance is compared directly, which avoids a square root and keeps the
			// test in exact integer arithmetic.
			long dist2sqr = this.DistanceTo(other).GetZ2();
			// The limit is a squared distance, so touching at exactly this distance still counts
			// as an overlap.
			return dist2sqr <= 52983841L;
		}

		/// <summary>
		/// Checks if the stone contains the given point.
		/// </summary>
		public bool Contains(FreePoint fp)
		{
			long dist2sqr = this.DistanceTo(fp).GetZ2();
			// This squared limit is a quarter of the overlap limit, so the containment radius is
			// about half the overlap distance.
			return dist2sqr <= 13249600L;
		}

		/// <summary>
		/// Checks whether the two stones touch; returns true if they lie within a small band just outside overlapping distance.
		/// </summary>
		/// <param name="other">The other Stone.</param>
		public bool Touches(Stone other)
		{
			long dist2sqr = this.DistanceTo(other).GetZ2();
			// The lower bound is exclusive and matches the overlap limit, so a pair of stones is
			// never both overlapping and touching.
			return 52983841L < dist2sqr
				&& dist2sqr <= 53012961L;
		}

		/// <summary>
		/// Returns the Colours that would normally be used to draw this Stone.
		/// </summary>
		public virtual Color GetDrawingColour()
		{
			// Only RealStone and GhostStone supply a colour; calling this on a plain Stone is
			// treated as a bug.
			throw new BugException("Generic stones should never be drawn.");
		}

		/// <summary>Enumeration that can be used to store the type of a Stone (or lack thereof).</summary>
		public enum AllStoneTypes
		{
			/// <summary>
			/// None is zero, so a default-initialised value means no stone.
			/// </summary>
			None = 0, Black = 1, White = 2
		}
	}

	public class RealStone : Stone
	{
		// Internal State:
		RealStoneType type;
		/// <summary>
		/// Neighbour links are one-directional here; adding a neighbour does not add this stone to
		/// the other's list.
		/// </summary>
		RealStoneList neighbours = new RealStoneList();
		bool certainlyAlive = false;

		/// <summary>Constructs a new RealStone with the given coordinates and type.</summary>
		public RealStone(long x, long y, RealStoneType t) : base(x, y)
		{
			this.type = t;
		}
		/// <summary>Constructs a new RealStone with the given coordinates and type.</summary>
		public RealStone(FreePoint pt, RealStoneType t) : this((long) pt.X, (long) pt.Y, t)
		{
		}

		/// <summary>Converts a real stone type into its equivalent all stone type.</summary>
		public static AllStoneTypes RealToAll(RealStone.RealStoneType s)
		{
			switch (s)
			{
				case (RealStoneType.Black):
					return AllStoneTypes.Black;
				case (RealStoneType.White):
					return AllStoneTypes.White;
				default:
					// Reached only if RealStoneType gains a value that is not handled here.
					throw new BugException("There are more than two real stone types.");
			}

		}
		/// <summary>Converts an all stone type into its equivalent real stone type.</summary>
		public static RealStoneType AllToReal(AllStoneTypes s)
		{
			switch (s)
			{
				// first test in this statement should never happen for now
				case (AllStoneTypes.None):
					// A ghost stone has no colour, so it cannot be converted to a real type.
					throw new BugException("A ghost stone was passed to RealStone.AllToReal()");
				case (AllStoneTypes.Black):
					return RealStoneType.Black;
				case (AllStoneTypes.White):
					return RealStoneType.White;
				default:
					throw new BugException("There are more than three stone types.");
			}
		}
		/// <summary>Returns the opposite colour of the one passed in.</summary>
		public static RealStoneType Opposite(RealStoneType s)
		{
			switch (s)
			{
				case (RealStoneType.Black):
					return RealStoneType.White;
				case (RealStoneType.White):
					return RealStoneType.Black;
				default:
					throw new BugException("There are more than two real stone types.");
			}
		}
		/// <summary>
		/// Returns the Colours that would normally be used to draw this RealStone.
		/// </summary>
		public override Color GetDrawingColour()
		{
			// Any type other than Black is drawn white.
			if(type == RealStoneType.Black)
				return System.Drawing.Color.Black;
			else
				return System.Drawing.Color.White;
		}

		// Flag is set when an end-of-game algorithm has determined
		// that this RealStone is alive, so we can display it as such:
		public bool CertainlyAlive
		{
			get { return certainlyAlive; }
			set { certainlyAlive = value; }
		}

		/// <summary>Returns the stone's type (i.e. black or white).</summary>
		public RealStoneType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Adds neighbour to this stone's list of neighbours.
		/// </summary>
		public void AddNeighbour(RealStone neighbour)
		{
			neighbours.Add(neighbour);
		}

		/// <summary>
		/// Removes neighbour from this stone's list of neighbours.
		/// </summary>
		public void RemoveNeightbour(RealStone neighbour)
		{
			neighbours.Remove(neighbour);
		}

		/// <summary>
		/// Tests whether this stone is joined with other.
		/// </summary>
		public bool HasNeighbour(RealStone other)
		{
			return neighbours.Contains(other);
		}

		/// <summary>Returns an IEnumerable containing actual RealStone references.</summary>
		public IEnumerable Neighbours
		{
			// The list itself is returned as IEnumerable, so callers can enumerate the live
			// neighbours.
			get { return (IEnumerable) this.neighbours; }
		}

		/// <summary>Enumeration of the types a RealStone can be.</summary>
		public enum RealStoneType {Black = 0, White = 1}
	}

	public class GhostStone : Stone
	{
		// Constructs a ghoststone with the given position
		public GhostStone(long x, long y) : base(x, y)
		{
		}
		// Constructs a ghoststone at the given point
		public GhostStone(FreePoint pt) : this((long) pt.X, (long) pt.Y)
		{
		}

		/// <summary>
		/// Returns the Colours that would normally be used to draw this GhostStone.
		/// </summary>
		public override Color GetDrawingColour()
		{
			// Preview stones use a distinct colour so they are not mistaken for either player's
			// stones.
			return System.Drawing.Color.LightGreen;
		}
	}

}
