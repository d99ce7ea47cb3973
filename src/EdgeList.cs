/*
 * Typed list of Edge references over CollectionBase; lookups and Remove use Equals, which Edge
 * does not override, so they only match the same instance.
 */
namespace FreeGo
{
	using System;
	using System.Collections;
	
	/// <summary>
	/// Collection class of Edges.
	/// </summary>
	public class EdgeList : CollectionBase
	{
		public Edge this[int index]
		{
			get{return ((Edge)List[index]);}
			set{List[index]=value;}
		}
		public int Add(Edge val)
		{return(List.Add(val));}
		public int IndexOf(Edge val)
		{return(List.IndexOf(val));}
		public void Insert(int index,Edge val)
		{List.Insert(index,val);}
		public void Remove(Edge val){List.Remove(val);}
		public bool Contains(Edge val){return(List.Contains(val));}
		protected override void OnInsert(int index,Object val){}
		protected override void OnRemove(int index,Object val){}
		protected override void OnSet(int index,Object oldValue,Object newValue){}
		protected override void OnValidate(Object val)
		{
			// A null reference fails the is test, so nulls are rejected along with other types.
			if(! (val is Edge))
				throw new ArgumentException("value must be of type Edge.","value");
		}
	}
}
