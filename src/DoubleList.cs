/*
 * Typed list of doubles over CollectionBase; values are stored boxed, and IndexOf, Contains and
 * Remove match them by value.
 */
namespace FreeGo
{
	using System;
	using System.Collections;

	/// <summary>
	/// DoubleList is only a thin wrapping over a CollectionBase holding
	/// a set of doubles.
	/// </summary>
	public class DoubleList : CollectionBase
	{
		public double this[int index]
		{
			get{return ((double)List[index]);}
			set{List[index]=value;}
		}
		public int Add(double val)
		{return(List.Add(val));}
		public int IndexOf(double val)
		{return(List.IndexOf(val));}
		public void Insert(int index,double val)
		{List.Insert(index,val);}
		public void Remove(double val){List.Remove(val);}
		public bool Contains(double val){return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// Runs on every add, insert, remove and set; a boxed int such as 3 passed through the
			// untyped IList is not a double and is rejected, while the typed Add converts it
			// first.
			if(! (val is double))
				throw new ArgumentException("value must be of type SpecificAngle.","value");
		}
	}
}
