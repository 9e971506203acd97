using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using JSONParse;
using UnityEngine;

namespace XMLParse
{

	/*
	 * Provides Serialisation for an XML tag object.
	 */
	public class TinyXmlReader
	{
		/// <summary>
		/// After a successful Read this points at the current tag's '&gt;'. It becomes -1 once no
		/// further '&lt;' exists.
		/// </summary>
		private int idx;

		public bool isOpeningTag;
		public bool isShortTag;

		private string xmlString = string.Empty;

		public string tagName = string.Empty;
		public string content = string.Empty;

		public List<XMLAttribute> attributes = new List<XMLAttribute>();

		public TinyXmlReader (string newXmlString)
		{
			xmlString = newXmlString;
			idx = 0;
		}

		/// <summary>
		/// Always true in this class, so &lt;? and &lt;! tags are always skipped.
		/// </summary>
		private bool ignoreComment = true; // ignore comments
		private static readonly char[] whiteSpace = { ' ', '\t', '\r', '\n' }; // what ends a tag's name

		private int IndexOf (char _c, int _i)
		{
			return xmlString.IndexOf(_c, _i);
		}

		/// <summary>
		/// Processes the attributes found in the xml tag.
		/// </summary>
		/// <returns><c>true</c> if the tag is a short tag, <c>false</c> otherwise.</returns>
		/// <param name="s">The string of attributes followed by potentially a '/', without the tag name or brackets or '/'.</param>
		public bool processAttributes (string s)
		{
			// Trimmed text that is empty means no attributes and not a short tag.
			s = s.Trim();
			if (string.IsNullOrEmpty(s)) return false;

			bool shortTag = false;
			int j = 0;

			// A token is a run of quoted pieces or non-space characters, so a="x y" stays one
			// token. The quotes remain part of the value.
			MatchCollection attrs = Regex.Matches(s, "(?:\"[^\"]*\"|'[^']*'|\\S)+"); // split at white space outside quoted values

			for (int i = 0; i < attrs.Count; i++)
			{
				string xAt = attrs[i].Value;
				// A lone '/' marks a short tag only when it is the last token.
				if (xAt == "/")
					shortTag = i == attrs.Count - 1;
				else
				{
					// '=' takes precedence and ':' is used only when there is no '='. "a:b" gives
					// name a and value b, but "a:b=c" gives name "a:b".
					j = xAt.IndexOf('=');
					if (j < 0) j = xAt.IndexOf(':');
					if (j < 0) // if it's a short empty bool attribute, for example "show"
						attributes.Add(new XMLAttribute(xAt));
					else // if it has an attribute value: show="true"
						attributes.Add (new XMLAttribute(xAt.Substring(0, j), xAt.Substring(j + 1)));
				}
			}

			return shortTag;
		}

		/// <summary>
		/// Returns false when no '&lt;' remains, or when a tag or an opening tag's content has no
		/// terminator.
		/// </summary>
		public bool Read ()
		{
			// Once idx is -1 it stays -1, so every later Read returns false.
			if (idx > -1) idx = IndexOf('<', idx);
			if (idx == -1) return false;
			
			idx++; // skip the <
			
			if (ignoreComment)
			{
				// Declarations and comments are skipped by recursing, which adds one stack frame
				// per consecutive skipped tag.
				if (xmlString[idx] == '?' || xmlString[idx] == '!')
					return Read ();
			}
			
			int tagEnd = IndexOf('>', idx);
			// endAtt sits on the '/' of "/>" so attribute text excludes it. The tagEnd > idx test
			// keeps a missing '>' (-1) from reading xmlString[-2].
			int endAtt = tagEnd > idx && xmlString[tagEnd - 1] == '/' ? tagEnd - 1 : tagEnd; // a short tag's "/>"
			int spacePos = xmlString.IndexOfAny (whiteSpace, idx);

			// The name ends at the first whitespace or at endAtt, whichever comes first. "<br/>"
			// gives "br".
			if (spacePos == -1 || endAtt < spacePos)
				spacePos = endAtt;

			isShortTag = endAtt < tagEnd;
			
			attributes = new List<XMLAttribute>();

			// With tagEnd -1 this difference is negative, so no attributes are read before the
			// return below.
			if (endAtt - spacePos > 1) // if there is more than one character inside the brackets
				isShortTag = processAttributes(xmlString.Substring (spacePos + 1, endAtt - spacePos - 1)) || isShortTag;

			if (tagEnd == -1) return false;
			
			tagName = xmlString.Substring(idx, spacePos - idx);
			
			// Leaving idx on '>' makes the next search for '<' start after this tag.
			idx = tagEnd;
			if (tagName.StartsWith("/"))
			{
				isOpeningTag = false;
				tagName = tagName.Remove(0, 1);
			}
			else
			{
				if (isShortTag)
					isOpeningTag = false;
				else
				{
					isOpeningTag = true;
					
					// Content is the trimmed text up to the next '<'. <a>x<b/>y</a> yields "x";
					// the "y" is not captured.
					int nextTag = IndexOf('<', idx);
					if (nextTag == -1) return false;
					
					content = xmlString.Substring(idx + 1, nextTag - idx - 1);
					content = content.Trim(); // cut off spaces
				}
			}

			return true;
		}

		/// <summary>
		/// Reads until the tag, and stops until it finds the ending tag.
		/// </summary>
		public bool Read (string endingTag)
		{
			// Returns false on the closing tag named endingTag, which ends parseTag's loop. Nested
			// tags of the same name consume their own closing tag first.
			return Read () && !(tagName == endingTag && !isOpeningTag);
		}
	}


	/// <summary>
	/// XML tag. Designed to be easily serialised and written for unity.
	/// </summary>
	public class XMLTag : System.IComparable
	{
		/// <summary>
		/// The name of the tag.
		/// </summary>
		public string name;

		/// <summary>
		/// The content (value) stored within the tag.
		/// </summary>
		public string content = string.Empty; // by default

		/// <summary>
		/// Only insert sets this. Tags placed straight into insideTags keep a null parent.
		/// </summary>
		public XMLTag parent;

		public List<XMLAttribute> attributes = new List<XMLAttribute>();

		public List<XMLTag> insideTags = new List<XMLTag>();


		/// <summary>
		/// When true, insideTags is kept ordered by name; the BinarySearch calls in insert, IndexOf
		/// and allInside depend on that order.
		/// </summary>
		protected bool sorted;
		/// <summary>
		/// Is the tag sorted with other tags at the same level?
		/// i.e. will inner tags be sorted too.
		/// </summary>
		public bool isSorted
		{
			get { return sorted; }
			// Setting true sorts once. Setting false only stops ordered inserts and does not
			// restore the old order.
			set
			{
				if (value && !sorted) // only sort it, if it's true and it's not already sorted.
					insideTags.Sort();
				sorted = value;
			}
		}

		
		/// <summary>
		/// The default constructor.
		/// </summary>
		public XMLTag () { }

		/// <summary>
		/// The list is still empty here, so assigning the field without sorting loses nothing.
		/// </summary>
		public XMLTag (bool sortInside)
		{
			sorted = sortInside;
		}

		public XMLTag (string tagName)
		{
			name = tagName;
		}
		
		public XMLTag (string tagName, bool sortInside)
		{
			name = tagName;
			isSorted = sortInside;
		}
		
		public XMLTag (string tagName, string insideContent) : this(tagName)
		{
			content = insideContent;
		}
		
		public XMLTag (string tagName, string insideContent, bool sortInside) : this (tagName, sortInside)
		{
			content = insideContent;
		}

		public XMLTag (string tagName, string insideContent, XMLAttribute att) : this(tagName, insideContent)
		{
			attributes.Add(att);
		}
		
		public XMLTag (string tagName, string insideContent, XMLAttribute att, bool sortInside) : this(tagName, insideContent, sortInside)
		{
			attributes.Add(att);
		}

		public XMLTag (string tagName, string insideContent, List<XMLAttribute> atts) : this(tagName, insideContent)
		{
			attributes = atts;
		}
		
		public XMLTag (string tagName, string insideContent, List<XMLAttribute> atts, bool sortInside) : this(tagName, insideContent, sortInside)
		{
			attributes = atts;
		}
		

		/// <summary>
		/// Parses with the invariant culture, so "1.5" reads the same in every locale. Non-numeric
		/// content throws FormatException.
		/// </summary>
		public float contentToFloat { get { return float.Parse(content, System.Globalization.CultureInfo.InvariantCulture); } }


		public bool IsEmpty { get { return string.IsNullOrEmpty (name); } }
		
		/// <summary>
		/// A parent with an empty name counts as no parent, for example the nameless placeholder
		/// from parseXmlString.
		/// </summary>
		public bool IsParentEmpty { get { return parent == null || parent.IsEmpty; } }
		
		public int depth { get { return IsParentEmpty ? 0 : parent.depth + 1; } }

		
		
		public void insert (XMLTag xtag)
		{
			xtag.parent = this;
			
			if (sorted)
			{
				// BinarySearch returns a match index or the complement of the insertion point; -3
				// becomes 2. Tags with the same name therefore end up adjacent.
				int i = insideTags.BinarySearch(xtag);
				insideTags.Insert(i < 0? ~i : i, xtag);
			}
			else
				insideTags.Add (xtag);
		}

		public bool removeInnerTag (XMLTag x) { return insideTags.Remove (x); }

		public void removeInnerTag (int index) { insideTags.RemoveAt (index); }
		
		public void addAttribute (XMLAttribute xa) { attributes.Add (xa); }

		public bool removeAttribute (XMLAttribute xa) { return attributes.Remove (xa); }
		
		public void removeAttribute (int position) { attributes.RemoveAt (position); }

		public int IndexOf (string tagName)
		{
			// Any one of several equal names may be found. A miss returns a negative complement
			// rather than -1, and inside() tests i < 0.
			if (sorted)
				return insideTags.BinarySearch (new XMLTag (tagName)); // if sorted, use array search, otherwise iterate through all

			for (int i = 0; i < insideTags.Count; i++)
				if (tagName == insideTags[i].name)
					return i;

			return -1;
		}

		
		public XMLTag inside(string tagName)
		{
			int i = IndexOf (tagName);
			return i < 0 ? null : insideTags [i];
		}
		
		/// <summary>
		/// Depth-first and pre-order: the first match in document order wins, and sorting is not
		/// used.
		/// </summary>
		public XMLTag inside(string tagName, bool recursive)
		{
			if (insideTags.Count == 0) return null;
			if (!recursive) return inside (tagName);
			
			XMLTag found;
			foreach (XMLTag t in insideTags)
			{
				if (t.name == tagName) return t;
				
				found = t.inside (tagName, recursive);
				if (found != null) return found;
			}
			
			return null;
		}

		/// Get all the tags with a certain name, and place them into a List.
		public List<XMLTag> allInside(string tagName)
		{
			List<XMLTag> xts = new List<XMLTag>();

			if (sorted)
			{
				int i = insideTags.BinarySearch (new XMLTag(tagName));
				if (i >= 0) // if it is in there, take it and do a linear search to get the other ones - they're guaranteed to be adjacent to it.
				{
					xts.Add (insideTags[i]);
					int k = i;
					// The pre-decrement inside the index walks left. The result holds the hit,
					// then earlier matches in reverse, then later ones.
					while (k > 0 && insideTags[k=k-1].name == tagName)
						xts.Add( insideTags[k] );
					k = i;
					while (k < insideTags.Count - 1 && insideTags[k=k+1].name == tagName)
						xts.Add (insideTags[k]);
				}
			}
			else
			{
				foreach (XMLTag xt in insideTags)
					if (xt.name == tagName)
						xts.Add (xt);
			}

			return xts;
		}

		/// Get all the tags with a certain name, and place them into a List.
		/// Additionally, recurse through inner tags to get all those too.
		public List<XMLTag> allInside(string tagName, bool recursive)
		{
			// This path walks every child whether sorted or not. It also collects matches nested
			// beneath other matches.
			if (!recursive) return allInside (tagName);
			
			List<XMLTag> xts = new List<XMLTag>();
			
			foreach (XMLTag xt in insideTags)
			{
				if (xt.name == tagName)
					xts.Add (xt);
				
				xts.AddRange (xt.allInside (tagName, true));
			}
			
			return xts;
		}

		
		/// Get the value of a particular attribute.
		public string attributeValue(string name, bool caseInsensitive)
		{
			// The first matching attribute wins. The result is null both when the attribute is
			// absent and when it has no value.
			foreach (XMLAttribute xa in attributes)
				if (System.String.Equals (xa.name, name, caseInsensitive ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal))
					return xa.value;
			
			return null;
		}

		/// Get the value of a particular attribute.
		public string attributeValue(string name)
		{
			return attributeValue(name, true);
		}

		/// <summary>
		/// Always case-insensitive, like attributeValue(name).
		/// </summary>
		public int attributeIndex(string name)
		{
			for (int i = 0; i < attributes.Count; i++)
				if (System.String.Equals (attributes[i].name, name, System.StringComparison.OrdinalIgnoreCase))
					return i;

			return -1;
		}

		public List<string> allAttributeValues()
		{
			List<string> atVals = new List<string>();
			foreach (XMLAttribute xa in attributes) atVals.Add(xa.value);
			return atVals;
		}

		
		
		/// <summary>
		/// Any non-XMLTag compares as -2.
		/// </summary>
		public int CompareTo(object o)
		{
			if (o is XMLTag)
				return CompareTo((XMLTag)o);
			else
				return -2;
		}

		public int CompareTo(XMLTag other)
		{
			// Culture-sensitive comparison on names; a null name here throws.
			return this.name.CompareTo(other.name);
		}

		/// <summary>
		/// Order-sensitive for both attributes and children, and parent is ignored. Every name and
		/// content compared must be non-null.
		/// </summary>
		public bool perfectlyEquals(XMLTag other)
		{
			if (!this.name.Equals(other.name)) return false;
			if (!this.content.Equals(other.content)) return false;
			
			if (attributes.Count != other.attributes.Count) return false;
			if (insideTags.Count != other.insideTags.Count) return false;
			
			for (int i = 0; i < attributes.Count; i++)
				if (!attributes[i].Equals(other.attributes[i])) return false;
			
			for (int i =0; i < insideTags.Count; i++)
				if (!insideTags[i].perfectlyEquals(other.insideTags[i])) return false;
			
			return true;
		}
		
		public override string ToString ()
		{
			return ToString (0);
		}

		/// <summary>
		/// Each tag ends with CRLF and children are indented one more tab. Short tags are written
		/// as an open and close pair.
		/// </summary>
		protected string ToString (int tabs)
		{
			StringBuilder sb = new StringBuilder();

			string indent = tabsFromInt (tabs);
			sb.Append(indent);
			
			sb.Append('<');
			sb.Append (name);
			foreach (XMLAttribute xa in attributes)
			{
				sb.Append (' ');
				sb.Append (xa.ToString());
			}
			sb.Append ('>');
			sb.Append (content);
			
			
			if (insideTags.Count > 0)
			{
				sb.Append ("\r\n");
				foreach (XMLTag xtx in insideTags)
					sb.Append ( xtx.ToString(tabs + 1));

				sb.Append(indent);
			}
			
			sb.Append ('<');
			sb.Append ('/');
			sb.Append (name);
			sb.Append ('>');
			sb.Append ("\r\n");
			
			return sb.ToString ();
		}

		protected string tabsFromInt(int t)
		{
			return new string ('\t', t);
		}


		/// Returns a copy of the XML Tag.
		public XMLTag copy()
		{
			// The copy shares the parent reference but is not added to the parent's insideTags.
			// Children go through insert, so their parent is the copy and sorted order is kept.
			XMLTag t2 = new XMLTag (this.name, this.content, isSorted);
			t2.content = this.content;
			if (!this.IsParentEmpty)
				t2.parent = this.parent;

			t2.isSorted = this.isSorted;
				
			foreach (XMLAttribute xa in this.attributes)
				t2.attributes.Add(xa.copy());

			foreach (XMLTag t3 in this.insideTags)
				t2.insert(t3.copy());
			
			return t2;
		}
	}



	/// <summary>
	/// Parses XML strings and resources into XMLTag trees.
	/// </summary>
	public static class XML
	{
		/// <summary>
		/// Serialises the string as XML, returns an XMLTag with the root.
		/// </summary>
		/// <param name="sortInside">If set to <c>true</c> the inner tags are sorted.</param>
		public static XMLTag parseAsXML(this string x, bool sortInside)
		{
			// A single top-level tag is returned as is. Several, or none, are wrapped in a
			// "string" tag whose children keep a null parent.
			List<XMLTag> tags = parseXmlList (x, sortInside);
			if (tags == null) return null;
			if (tags.Count == 1) return tags[0];
			else return new XMLTag("string") { insideTags = tags };
		}

		public static XMLTag parseAsXML(this string x)
		{
			return parseAsXML(x, false);
		}

		/// <summary>
		/// Serialises an XML string (as it appears in the Unity resources folder), and returns a single XMLTag.
		/// If there are multiple tags in the string, the first will be taken and the others discarded.
		/// Use parseXmlList instead to get a list with the tags.
		/// </summary>
		public static XMLTag parseXmlString (string x, bool sortInside)
		{
			// If the first tag read is not an opening tag, the nameless placeholder is returned.
			TinyXmlReader txr = new TinyXmlReader (x);

			XMLTag firstTag = new XMLTag(sortInside);
			
			if (txr.Read())
				if (txr.isOpeningTag)
					firstTag = parseTag (ref txr, sortInside);

			return firstTag;
		}
		
		public static XMLTag parseXmlString (string x) { return parseXmlString (x, false); }
		
		
		/// <summary>
		/// Serialises an xml string as it appears in the Unity resources folder. For parsing ".xml" files, other methods are provided.
		/// Serialises the whole string, and stores in a list, with tags nested appropriately.
		/// </summary>
		public static List<XMLTag> parseXmlList (string x, bool sortInside)
		{
			TinyXmlReader txr = new TinyXmlReader(x);
			List <XMLTag> firstTags = new List<XMLTag>();
			
			while(txr.Read())
			{
				// Closing tags met at top level are skipped.
				if (txr.isOpeningTag || txr.isShortTag)
				{
					var xtg = txr.isShortTag ? parseShortTag(ref txr, sortInside) : parseTag (ref txr, sortInside);
					if (sortInside)
					{
						int r = firstTags.BinarySearch(xtg);
						firstTags.Insert(r < 0? ~r : r, xtg);
					}
					else firstTags.Add(xtg);
				}
			}

			return firstTags;
		}

		public static List<XMLTag> parseXmlList (string x) { return parseXmlList (x, false); }
		

		/// <summary>
		/// Gets the XML from a resource file - use "Prefabs/XXXX", where *.asset is the name of the XML file in the Resources folder.
		/// </summary>
		public static List<XMLTag> parseXmlResource (string filePath) { return parseXmlResource (filePath, false); }
		
		/// <summary>
		/// Gets the XML from a resource file - use "Prefabs/XXXX", where *.asset is the name of the XML file in the Resources folder.
		/// </summary>
		public static List<XMLTag> parseXmlResource (string filePath, bool sortInside)
		{
			TextAsset textAsset = Resources.Load (filePath, typeof(TextAsset)) as TextAsset;
			return textAsset == null ? null : parseXmlList (textAsset.text, sortInside);
		}
		
		/// <summary>
		/// Gets an XML tag from a resource file - use "Prefabs/XXXX", where *.asset is the name of the XML file in the Resources folder.
		/// If there are multiple tags in the string, they will be stored in the insideTags list of the root.
		/// Use parseXmlResource instead to get a list with the tags.
		/// </summary>
		public static XMLTag parseXmlResourceTag (string filePath, bool sortInside)
		{
			var tags = parseXmlResource (filePath, sortInside);
			if (tags == null) return null;
			if (tags.Count == 1) return tags[0];
			// The root takes the last path segment as its name, so "Prefabs/levels" gives
			// "levels". isSorted is set while the list is still empty; tags is already ordered by
			// parseXmlList when sortInside is true.
			return new XMLTag(filePath.Substring(filePath.LastIndexOf('/')+1)){ isSorted = sortInside, insideTags = tags };
		}
		
		public static XMLTag parseXmlResourceTag (string filePath) { return parseXmlResourceTag (filePath, false); }


		/// <summary>
		/// Take an XML reader at its current position, and use it to build an XML tag.
		/// </summary>
		private static XMLTag parseTag (ref TinyXmlReader reader)
		{
			return parseTag (ref reader, false);
		}

		private static XMLTag parseTag (ref TinyXmlReader reader, bool sortInside)
		{
			// Read replaces reader.attributes with a new list each time, so this tag keeps its own
			// list.
			XMLTag tag = new XMLTag(reader.tagName, reader.content, reader.attributes, sortInside);
			
			string endingTag = reader.tagName;
			// The reader is shared across the recursion, so every nested parseTag advances the
			// same position.
			while (reader.Read(endingTag))
			{
				if (reader.isOpeningTag)
					tag.insert( parseTag (ref reader, sortInside) );
				else if (reader.isShortTag)
					tag.insert( parseShortTag(ref reader, sortInside) );
			}
			
			return tag;
		}

		private static XMLTag parseShortTag(ref TinyXmlReader reader, bool sortInside)
		{
			return new XMLTag (reader.tagName, string.Empty, reader.attributes, sortInside);
		}
	}
}
