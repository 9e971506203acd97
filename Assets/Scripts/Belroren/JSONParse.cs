using System.Collections.Generic;
using System.Text;
using XMLParse;

namespace JSONParse
{
	/// <summary>
	/// Named JSON array whose elements live in inside. It serialises as "name":[...], or as a bare
	/// [...] when the name is null or empty.
	/// </summary>
	public class JOA
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public JOA () { }

		/// <summary>
		/// Initializes a new instance of the <see cref="JOA"/> class, with a specific title.
		/// </summary>
		public JOA (string n)
		{
			name = n;
		}
		public string name;
		public List<JOA> inside = new List<JOA>();

		public override string ToString ()
		{
			return ToString(false);
		}

		/// <summary>
		/// An empty or null inside list is written as [null], not []. For example, name "a" with no
		/// elements gives "a":[null].
		/// </summary>
		public virtual string ToString (bool surroundingTags)
		{
			StringBuilder sb = new StringBuilder();

			if (surroundingTags)
				sb.Append('{');
			
			if (string.IsNullOrEmpty(name))
				sb.Append('[');
			else
			{
				sb.Append('"');
				sb.Append(name);
				sb.Append("\":[");
			}


			if (inside != null && inside.Count > 0)
				for (int i = 0; i < inside.Count; i++)
				{
					if (i > 0) sb.Append(',');

					// JSONObject elements are written without their names, because array elements
					// are plain values. Other JOA elements go through ToString, which writes their
					// own name if they have one.
					if (inside[i] is JSONObject)
						sb.Append((inside[i] as JSONObject).ToStringWithoutName());
					else
						sb.Append(inside[i].ToString());
				}
			else
				sb.Append("null");
			
			sb.Append(']');
			
			if (surroundingTags)
				sb.Append('}');
			
			return sb.ToString();
		}

		public virtual XMLTag toXMLTag ()
		{
			XMLTag t = new XMLTag("JSONArray");

			t.insideTags = toXMLTags();

			return t;
		}

		/// <summary>
		/// Each element becomes its own tag named after this array. An array "item" holding two
		/// objects gives two &lt;item&gt; tags.
		/// </summary>
		public List<XMLTag> toXMLTags ()
		{
			List<XMLTag> tags = new List<XMLTag>();
			
			foreach (JOA j in inside)
			{
				var tag = new XMLTag( name );

				// JSONObjects and single-element arrays are wrapped inside the tag. The tags of
				// longer nested arrays are spliced in directly.
				if (j is JSONObject || j.inside.Count == 1)
					tag.insideTags.Add( j.toXMLTag() );
				else
					tag.insideTags.AddRange( j.toXMLTags() );
				
				tags.Add(tag);
			}
			
			return tags;
		}
	}

	/// <summary>
	/// JSON value with optional text content and child members in inside. Members whose names start
	/// with '@' stand for XML attributes.
	/// </summary>
	public class JSONObject : JOA
	{
		/// <summary>
		/// The value content of the JSONObject
		/// </summary>
		public string content;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public JSONObject () { }

		/// <summary>
		/// Constructor with the name and content of the object
		/// </summary>
		public JSONObject (string n, string c)
		{
			name = n;
			content = c;
		}

		/// <summary>
		/// Constructor with the name of the JSONObject
		/// </summary>
		public JSONObject (string n) { name = n; }

		/// <summary>
		/// Serialise the JSONObject as a string value.
		/// </summary>
		public override string ToString () { return ToString(false); }

		/// <summary>
		/// Serialise the JSONObject as a string value, while wrapping it with ligature parentheses.
		/// </summary>
		public override string ToString (bool outerTag)
		{
			StringBuilder sb = new StringBuilder();
			
			if (outerTag)
				sb.Append ('{');
			
			if (string.IsNullOrEmpty (name))
				sb.Append ("null");
			else
			{
				sb.Append ('"');
				sb.Append (name);
				sb.Append ('"');
				sb.Append (':');
			}
			
			sb.Append (ToStringWithoutName ());
			
			if (outerTag)
				sb.Append ('}');
			
			return sb.ToString ();
		}

		/// <summary>
		/// Serialises the JSONObject into a string excluding the name of the object itself.
		/// </summary>
		public string ToStringWithoutName ()
		{
			StringBuilder sb = new StringBuilder();

			// When there are children, content goes first under the key "#text". Content "hi" with
			// child "a":"1" gives {"#text":"hi","a":"1"}.
			if (inside != null && inside.Count > 0)
			{
				sb.Append('{');
				
				if (!string.IsNullOrEmpty(content))
				{
					sb.Append ("\"#text\":");
					sb.Append ('"');
					sb.Append (escape (content));
					sb.Append ('"');
					sb.Append (',');
				}

				for (int i = 0; i < inside.Count; i++)
				{
					if (i > 0) sb.Append(',');
					sb.Append (inside[i].ToString ());
				}
				
				sb.Append('}');
			}
			else
			{
				// No children and no content serialise as null.
				if (string.IsNullOrEmpty(content))
					sb.Append ("null");
				else
				{
					sb.Append('"');
					sb.Append (escape (content));
					sb.Append('"');
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Escapes the quotes, backslashes and control characters of a JSON string value.
		/// </summary>
		static string escape (string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			return sb.ToString();
		}


		/// <summary>
		/// Converts a tag into a JSON object.
		/// </summary>
		public static JSONObject fromXMLTag (XMLTag t)
		{
			// Each attribute becomes a member named with an '@' prefix, so id becomes "@id".
			JSONObject j = new JSONObject(t.name, t.content);

			foreach (XMLAttribute attr in t.attributes)
				j.inside.Add(new JSONObject ("@"+attr.name, attr.value));

			int maxIdx = t.insideTags.Count - 1;
			for (int i = 0; i < t.insideTags.Count; i++)
			{
				// Only adjacent same-named tags are folded into one JOA. Siblings a, a, b, a give
				// an array a of two, then b, then a lone a.
				if (i < maxIdx && t.insideTags[i].name == t.insideTags[i+1].name)
				{
					JOA array = new JOA (t.insideTags[i].name);
					array.inside.Add ( fromXMLTag( t.insideTags[i] ) );
					array.inside.Add ( fromXMLTag( t.insideTags[i+1] ) );
					
					int j2 = 1;
					// j2 counts the tags already taken into the array. After the loop, i += j2
					// plus the for-increment steps past the whole run. Three in a row leave j2 at
					// 2, so i advances by 3.
					while (i+j2 < maxIdx && t.insideTags[i].name == t.insideTags[i+j2+1].name)
					{
						array.inside.Add ( fromXMLTag( t.insideTags[i+j2+1] ) );
						j2++;
					}
					
					j.inside.Add(array);
					i+=j2;
				}
				else
					j.inside.Add ( fromXMLTag( t.insideTags[i]) );
			}
			
			return j;
		}

		public override XMLTag toXMLTag ()
		{
			XMLTag x = new XMLTag(name);
			if (!string.IsNullOrEmpty(content))
				x.content = content;

			foreach (var ja in inside)
			{
				if (ja is JSONObject)
				{
					// An '@' member turns back into an attribute with the prefix removed, which
					// reverses fromXMLTag.
					if (ja.name[0] == '@')
						x.attributes.Add (new XMLAttribute(ja.name.Substring(1), (ja as JSONObject).content));
					else
						x.insideTags.Add (ja.toXMLTag());
				}
				else // if it's a json array
					foreach (var ja2 in ja.inside)
					{
						x.insideTags.Add(ja2.toXMLTag());
					}
			}
			
			return x;
		}
	}
}
