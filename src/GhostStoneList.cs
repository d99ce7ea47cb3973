/*
 * Typed list of GhostStone objects over CollectionBase, with no extra behaviour on insert, remove
 * or set.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Collection class of GhostStones.
	/// </summary>
	public class GhostStoneList : CollectionBase
	{
		public GhostStone this[int index]
		{
			get{return ((GhostStone)List[index]);}
			set{List[index]=value;}
		}
		public int Add(GhostStone val)
		{return(List.Add(val));}
		public int IndexOf(GhostStone val)
		{return(List.IndexOf(val));}
		public void Insert(int index,GhostStone val)
		{List.Insert(index,val);}
		/// <summary>
		/// Removing an item that is not in the list throws ArgumentException from CollectionBase.
		/// </summary>
		public void Remove(GhostStone val){List.Remove(val);}
		public bool Contains(GhostStone val){return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// Checked on each Add, Insert, Remove and indexer set; null and any other type throw
			// ArgumentException before the list changes.
			if(! (val is GhostStone))
				throw new ArgumentException("value must be of type GhostStone.","value");
		}
	}
}
