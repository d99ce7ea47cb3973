using System;

namespace FreeGo
{
	/// <summary>An abstract base class for all Moves.</summary>
	[System.Serializable]
	public abstract class Move
	{
		/// <summary>
		/// Protected so that only subclasses can create moves.
		/// </summary>
		protected Move()
		{
		}
	}

	/// <summary>A pass Move.</summary>
	[System.Serializable]
	public class PassMove : Move
	{
		public PassMove()
		{
		}
	}

	/// <summary>A place Move.</summary>
	[System.Serializable]
	public class PlaceMove : Move
	{
		// Position of PlaceMove:
		FreePoint position;
		/// <summary>
		/// A placement always carries a real colour, so a preview stone cannot be placed.
		/// </summary>
		RealStone.RealStoneType type;

		/// <summary>Creates a new PlaceMove to place a type of stone at a position.</summary>
		public PlaceMove(FreePoint pt, RealStone.RealStoneType t) : base()
		{
			this.position = pt;
			this.type = t;
		}

		/// <summary>Returns the position that this Move is placing a Stone at.</summary>
		public FreePoint Position
		{
			get { return position; }
		}

		/// <summary>Returns the type of Stone that this Move is placing.</summary>
		public RealStone.RealStoneType Type
		{
			get { return type; }
		}
	}
}
