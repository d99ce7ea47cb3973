using System;

namespace FreeGo
{
	/// <summary>
	/// Base class of all selectable things on the board, located
	/// by an X and a Y ordinate.
	/// </summary>
	[Serializable]
	public abstract class FreeGoItem
	{
	    private Ordinate x;
	    private Ordinate y;
	    private bool selected;

	    public abstract bool OverlapsStone(FreePoint other);

		protected FreeGoItem(Ordinate initX,Ordinate initY)
		{
			x=initX;
			y=initY;
			selected=false;
		}
		
		public void ToggleSelection()
		{
			selected=!selected;
		}
		
		public bool IsSelected()
		{
			return selected;
		}

		public Ordinate X
		{
			get
			{
				return x;
			}
			set
			{
				x=value;
			}
		}

		public Ordinate Y
		{
			get
			{
				return y;
			}
			set
			{
				y=value;
			}
		}
	}

	/// <summary>
	/// An edge of the board; the ordinate that does not apply is null.
	/// </summary>
	[Serializable]
	public class Edge : FreeGoItem
	{
		public Edge(Ordinate X,Ordinate Y) : base(X,Y) {}

		public override bool OverlapsStone(FreePoint other)
		{
			// other is a stone.
			if(X!=null)
			{
				long dx=Math.Abs(other.X-X);
				// 3640 is one stone radius, so a stone whose centre lies that close to this edge
				// line overlaps it.
				if(dx>=3640)
					return false;
			}
			if(Y!=null)
			{
				long dy=Math.Abs(other.Y-Y);
				if(dy>=3640)
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns the absolute distance from the given point along each
		/// ordinate; an ordinate that does not apply gives zero.
		/// </summary>
		public FreePoint DistanceTo(FreePoint other)
		{
			// 'other' is a point.

			Ordinate x_ret=null;
			Ordinate y_ret=null;

			if(X==null)
				x_ret=0;
			else if(X>other.X)
				x_ret=X-other.X;
			else
				x_ret=other.X-X;

			if(Y==null)
				y_ret=0;
			else if(Y>other.Y)
				y_ret=Y-other.Y;
			else
				y_ret=other.Y-Y;

			return new FreePoint(x_ret,y_ret);
		}

		/// <summary>
		/// Returns a new Edge shifted by the given point; an ordinate
		/// that does not apply stays null.
		/// </summary>
		public Edge Subtract(FreePoint other)
		{
			// 'other' is a point.

			Ordinate x_ret;
			
			if(X==null)
				x_ret=null;
			else
				x_ret=X-other.X;

			Ordinate y_ret;
			
			if(Y==null)
				y_ret=null;
			else
				y_ret=Y-other.Y;

			return new Edge(x_ret,y_ret);

		}
	}

	/// <summary>
	/// A FreePoint is a point in the compuational co-ordinate system in which the FreeGoDoc holds
	/// the locations of various things
	/// </summary>
	[Serializable]
	public class FreePoint : FreeGoItem, ICloneable
	{
		/// <summary>
		/// Constructs a new FreePoint.
		/// </summary>
		public FreePoint(Ordinate initX,Ordinate initY) :
		base(initX,initY)
		{
			// Allowing initX or initY to be null would
			// create some more unpleasant confusion downstream.

			if(initX==null || initY==null)
			{
			    // Null ordinates belong to Edge only; arithmetic on FreePoints relies on both
			    // being set.
			    throw new BugException(
				    "FreePoints and derived classes can not be created with null x or y co-ordinates.");
			}
		}

		/// <summary>
		/// returns distance
		/// </summary>
		public FreePoint DistanceTo(FreePoint other)
		{
			// 'other' is a point.

			Ordinate x_ret=X<other.X ? other.X-X : X-other.X;

			Ordinate y_ret=Y<other.Y ? other.Y-Y : Y-other.Y;

			return new FreePoint(x_ret,y_ret);
		}

		/// <summary>
		/// returns difference
		/// </summary>
		public FreePoint Subtract(FreePoint other)
		{
			return new FreePoint(X-other.X,Y-other.Y);
		}

		/// <summary>
		/// This stone overlaps stone if the two are closer than
		/// one diameter ("Crude test"). No provision for any
		/// stone between them.
		/// </summary>
		public override bool OverlapsStone(FreePoint stone)
		{
			long dist2=stone.DistanceTo(this).GetZ2();
			// Compares squared distances to avoid a root; 7279² is 52983841, the largest square
			// below one diameter (2 × 3640) squared, the limit Stone.OverlapsStone uses.
			return dist2<=52983841L;
		}

		/// <summary>
		/// Computational Z^2 for a FreePoint means the square of the
		/// absolute distance from its absolute centre.
		/// </summary>
		public long GetZ2()
		{
			// Overflows a long only when a coordinate is above about 3e9, far beyond the
			// 65529-unit board.
			return X*X+Y*Y;
		}

		/// <summary>
		/// ICloneable.Clone
		/// </summary>
		public object Clone()
		{
			return new FreePoint(X,Y);
		}
	}

}
