using System.Collections.Generic;
using XMLParse;


namespace ExperimentalXML
{
	public static class Experimental
	{
		static string templateName = "template";
		static string repeatingTemplate = "template-repeat";
		static System.Comparison<XMLTag> dx;

		/// <summary>
		/// Evaluate all the templates in the XMLTag.
		/// </summary>
		public static void evaluate( this XMLTag xt )
		{
			// Templates run first, so repeat tags brought in by templates are expanded as well.
			evaluateTemplates( xt );
			evaluateRepeatingTags( xt );
		}


		/// Evaluate the repeating tags
		public static void evaluateRepeatingTags( this XMLTag xt )
		{
			List<XMLTag> rts = xt.allInside( repeatingTemplate, true ); // get all the repeating tags

			rts.sortByDepth();// sort them by the depth (descending), so we don't have to re-evaluate new templates twice unnecessarily.

			foreach (XMLTag t in rts) // iterate through
			{
				int c = 0;
				if (int.TryParse( t.attributeValue("repeat"), out c ))
				{
					string rVal = t.attributeValue("repeat-value");
					bool replace = !string.IsNullOrEmpty(rVal);
					bool noParent = t.IsParentEmpty;
					// Runs c times with countText counting down to 0. repeat="3" inserts copies
					// numbered 2, 1, 0.
					while (c-- > 0)
					{
						// repeat the tag by <repeat-count> times, using parent = null, (since it's value may be used for evaluations)
						string countText = c.ToString();
						foreach (XMLTag t2 in t.insideTags)
						{
							XMLTag cp = t2.copy();
							if (replace)
							{
								List<string> atVals = cp.allAttributeValues();
								for (int i = 0; i < atVals.Count; i++)
								{
									// atVals[i] lines up with attributes[i] because both come from
									// the same list in the same order.
									if (atVals[i] != null && atVals[i].IndexOf( rVal ) >= 0)
										cp.attributes[i].value = cp.attributes[i].value.Replace( rVal, countText );
								}
							}
							if (noParent)
								cp.parent = null;
							else
								t.parent.insert( cp );
						}
					}
					// The repeat tag is removed only when it had a parent; otherwise it stays in
					// place.
					if (!noParent)
						t.parent.insideTags.Remove(t); // destroy the <template-repeat> tag, we have no need for it anymore unless it has no parent.
				}
			}
		}


		/// Evaluate the <template> tags
		public static void evaluateTemplates( this XMLTag xt )
		{
			List<XMLTag> templates = xt.allInside(templateName, true); // get a list of all 'template' tags.
			foreach (XMLTag template in templates) // grab each one in turn.
			{
				string name = template.attributeValue("name"); // get the name of the template - must be attribute because the name could be templateName.
				if (name != null)
				{
					// Instances are looked up across the whole tree. The template's children go to
					// each instance's parent at the end or at the sorted position, not where the
					// instance stood.
					List<XMLTag> instances = xt.allInside(name, true);
					foreach (XMLTag instance in instances) // for all instances of that inner tag (i.e. the original xt)
					{
						if (!instance.IsParentEmpty)
						{
							foreach (XMLTag inner in template.insideTags)
								instance.parent.insert( inner.copy() ); // copy all the inner tags of the template and place them inside the original xt parent.
							instance.parent.insideTags.Remove( instance );
						}
					}

					// A template with no parent stays in the tree.
					if (!template.IsParentEmpty) // only do it for templates that have a parent
						template.parent.insideTags.Remove( template ); // destroy the template tag.
				}
			}
		}


		/// <summary>
		/// Parses the string as xml, and evaluates all of the xml inner tags.
		/// </summary>
		public static XMLTag parseWithEvaluation( this string s, bool sortInside )
		{
			XMLTag xt = XML.parseAsXML(s, sortInside);
			xt.evaluate();
			return xt;
		}

		public static XMLTag parseWithEvaluation( this string s )
		{
			return parseWithEvaluation(s, false);
		}


		/// <summary>
		/// Sort the tags depending on how deep they are, descending, for evaluation.
		/// </summary>
		public static void sortByDepth( this List<XMLTag> tags )
		{
			// Negating the comparison gives descending depth, so the deepest tags come first.
			tags.Sort( (x,y)=> -x.depth.CompareTo(y.depth) );
		}
	}
}
