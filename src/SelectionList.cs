namespace FreeGo
{
	/// <summary>
	/// This class is used mostly by human interface stuff
	/// to handle collections of geometric objects.
	/// It is used to keep track of transaction lists
	/// and simplifies changes to games that are already in progress.
	/// </summary>
	public class SelectionList
	{
		/// <summary>How many stones in this SelectionList.</summary>
		public int stones = 0;
		/// <summary>How many edges in this SelectionList.</summary>
		public int edges = 0;
		/// <summary>The list containing the items themselves.</summary>
		public ItemList list = new ItemList();

		/// <summary>Creates an empty new SelectionList.</summary>
		public SelectionList()
		{
		}
	}
}
