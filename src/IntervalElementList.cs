/*
 * Typed list of IntervalElement values over CollectionBase; every typed member casts or forwards
 * to the untyped List, whose hooks run OnValidate.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// IntervalElementList is only a thin CollectionBase wrapping over
	/// IntervalElement values.
	/// </summary>
	public class IntervalElementList : CollectionBase
	{
		public IntervalElement this[int index]
		{
			get{return ((IntervalElement)List[index]);}
			set{List[index]=value;}
		}
		public int Add(IntervalElement val)
		{return(List.Add(val));}
		public int IndexOf(IntervalElement val)
		{return(List.IndexOf(val));}
		public void Insert(int index,IntervalElement val)
		{List.Insert(index,val);}
		public void Remove(IntervalElement val){List.Remove(val);}
		public bool Contains(IntervalElement val)
		{return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// This is the only hook with behaviour: any value that is not an IntervalElement
			// throws ArgumentException, so the cast in the indexer getter cannot fail for items
			// added through either interface.
			if(! (val is IntervalElement))
				throw new ArgumentException(
					"value must be of type IntervalElement.","value");
		}
	}
}
