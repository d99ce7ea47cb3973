namespace FreeGo
{
	/// <summary>
	/// An IntervalElement is a point on a circle that either represents the
	/// start or the end of a section that we need to ignore, together with
	/// a Cause - reference to the item that caused this IntervalElement.
	/// </summary>
	public class IntervalElement
	{
		/// <summary>Initialises a new IntervalElement.</summary>
		public IntervalElement(double a, bool isStartOfInterval, FreeGoItem cause)
		{
			// Angles are expected in degrees within [0, 360), as IntervalSet produces them.
			angle = a;
			start = isStartOfInterval;
			source = cause;
		}

		protected double angle;
		protected bool start;
		protected FreeGoItem source;

		/// <summary>Returns angle.</summary>
		public double Angle
		{
			get { return this.angle; }
		}

		/// <summary>Returns start.</summary>
		public bool Start
		{
			get { return this.start; }
		}

		/// <summary>Returns !start.</summary>
		public bool Finish
		{
			// Always the inverse of Start, so every element is exactly one of the two.
			get { return !this.start; }
		}

		/// <summary>Returns source.</summary>
		public FreeGoItem Cause
		{
			get { return this.source; }
		}
	}
}
