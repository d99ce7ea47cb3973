namespace FreeGo
{
	/// <summary>
	/// Precomputed integer offsets (x,y) in an outward spiral,
	/// ordered by increasing x^2+y^2.
	/// </summary>
	public class Spiral
	{
		/// <summary>
		/// Horizontal offsets of the spiral points.
		/// </summary>
		static public long[] spiralX=
		{
			0,1,0,-1,0,1,1,-1,-1,
			2,0,-2,0,2,1,-1,-2,-2,-1,1,2,2,
			-2,-2,2,3,
			0,-3,0,3,1,-1,-3,-3,-1,1,3,3,
			2,-2,-3,-3,-2,2,3
		};
		/// <summary>
		/// Vertical offsets of the spiral points.
		/// </summary>
		static public long[] spiralY=
		{
			0,0,1,0,-1,-1,1,1,-1,
			0,2,0,-2,
			1,2,2,1,-1,-2,-2,-1,2,2,
			-2,-2,
			0,3,0,-3,1,3,3,1,-1,-3,-3,-1,2,3,3,
			2,-2,-3,-3,-2
		};
		/// <summary>
		/// Index of the last spiral point.
		/// </summary>
		static public int spiralMax=44;
		/// <summary>
		/// Returns the index of the last spiral point whose squared
		/// distance from the origin does not exceed x^2+y^2.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		static public int UpToIncluding(long x,long y)
		{
			// Index 0 is the origin and is always counted. Since the table is sorted by x²+y², the
			// first larger entry ends the search; (1,1) gives 8, the last entry at distance 2.
			int i;
			long z1,z2;
			z2=x*x+y*y;
			for(i=1;i<=spiralMax;i++)
			{
				z1=spiralX[i]*spiralX[i]+spiralY[i]*spiralY[i];
				if(z1>z2)
					return i-1;
			}
			// Points at or beyond the outermost ring give the last index.
			return spiralMax;
		}
	}
}
