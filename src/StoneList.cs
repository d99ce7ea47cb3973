/*
 * Typed list of Stone objects over CollectionBase; Add returns the new item's index, as IList.Add
 * does.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Collection class of stones.
	/// </summary>
	public class StoneList : CollectionBase
	{
		public Stone this[int index]
		{
			get{return ((Stone)List[index]);}
			set{List[index]=value;}
		}
		public int Add(Stone val)
		{return(List.Add(val));}
		public int IndexOf(Stone val)
		{return(List.IndexOf(val));}
		public void Insert(int index,Stone val)
		{List.Insert(index,val);}
		public void Remove(Stone val){List.Remove(val);}
		public bool Contains(Stone val){return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// Null and non-Stone objects throw ArgumentException here, so the indexer's cast to
			// Stone never meets a foreign type.
			if(! (val is Stone))
				throw new ArgumentException("value must be of type Stone.","value");
		}
	}
}
