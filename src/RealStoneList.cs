/*
 * Typed list of RealStone objects over CollectionBase; the empty OnInsert, OnRemove and OnSet
 * overrides leave the base behaviour unchanged.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Collection class of RealStones.
	/// </summary>
	public class RealStoneList : CollectionBase
	{
		public RealStone this[int index]
		{
			get{return ((RealStone)List[index]);}
			set{List[index]=value;}
		}
		public int Add(RealStone val)
		{return(List.Add(val));}
		public int IndexOf(RealStone val)
		{return(List.IndexOf(val));}
		public void Insert(int index,RealStone val)
		{List.Insert(index,val);}
		public void Remove(RealStone val){List.Remove(val);}
		public bool Contains(RealStone val){return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// Rejects null and any object that is not a RealStone on every add, insert, remove and
			// set.
			if(! (val is RealStone))
				throw new ArgumentException("value must be of type RealStone.","value");
		}
	}
}
