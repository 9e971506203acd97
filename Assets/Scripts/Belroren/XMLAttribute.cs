/*
 * Holds one attribute of a tag as a name and value pair, where the value may be null. Ordering
 * compares the name first and then the value, and Equals, == and the hash code all build on that,
 * so two attributes with the same name and value count as equal.
 */
using System;

namespace XMLParse
{

	/**
     * 
     * A class for an attribute stored in a tag.
     * 
     * 
     */
	public class XMLAttribute : IComparable
	{
		
		public string name, value;
		
		public XMLAttribute () { }
		public XMLAttribute(string n){
			name = n;
			value = null;
		}
		
		public XMLAttribute(string n, string v){
			name = n;
			value = v;
		}
		
		/// <summary>
		/// The value is stored as the object's string form, so passing 3 stores "3". v must not be
		/// null.
		/// </summary>
		public XMLAttribute(string n, object v){
			name = n;
			value = v.ToString();
		}
		
		public int CompareTo (object other)
		{
			if (other is XMLAttribute)
				return CompareTo((XMLAttribute)other);
			else
				throw new ArgumentException("object is not an Attribute");
		}
		
		public int CompareTo (XMLAttribute other)
		{
			// string.Compare puts a null value before any string, so ("a", null) sorts before
			// ("a", "1").
			int result = name.CompareTo(other.name);
			return result == 0? string.Compare(value, other.value) : result;
		}
		
		public override bool Equals (object obj)
		{
			return obj is XMLAttribute && CompareTo(obj)==0;
		}
		
		public bool Equals(XMLAttribute other)
		{
			return !ReferenceEquals(other, null) && CompareTo(other) == 0;
		}
		
		public static bool operator == (XMLAttribute a, XMLAttribute b)
		{
			// Checks for null on the left first, so null == null is true and null == x is false.
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}
		
		public static bool operator != (XMLAttribute a, XMLAttribute b)
		{
			return !(a == b);
		}
		
		
		public override string ToString ()
		{
			// The value is written without quotes, so show="true" with value true comes out as
			// show=true.
			return name + "=" + value;
		}
		
		public override int GetHashCode ()
		{
			return name.GetHashCode() ^ (value == null ? 0 : value.GetHashCode());
		}
		
		public XMLAttribute copy()
		{
			XMLAttribute x = new XMLAttribute();
			
			if (this.name != null)
				x.name = this.name;
			
			if (this.value != null)
				x.value = this.value;
			
			return x;
		}
	}
}
