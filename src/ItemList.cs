/*
 * Typed list of board items over CollectionBase, so one list can hold mixed FreeGoItem subclasses
 * such as Edge and FreePoint.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Collection class of FreeGoItems.
	/// </summary>
	public class ItemList : CollectionBase
	{
		public FreeGoItem this[int index]
		{
			get{return ((FreeGoItem)List[index]);}
			set{List[index]=value;}
		}
		public int Add(FreeGoItem val)
		{return(List.Add(val));}
		public int IndexOf(FreeGoItem val)
		{return(List.IndexOf(val));}
		public void Insert(int index,FreeGoItem val)
		{List.Insert(index,val);}
		public void Remove(FreeGoItem val){List.Remove(val);}
		public bool Contains(FreeGoItem val)
		{return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// Subclasses pass this test, so callers reading items back must check the concrete
			// type; null is rejected.
			if(! (val is FreeGoItem))
				throw new ArgumentException("value must be of type FreeGoItem.","value");
		}
	}
}
