// The XML/JSON parser library (Assets/Scripts/Belroren): XMLParse, JSONParse, ExperimentalXML.
using System.Globalization;
using System.Text.Json;
using ExperimentalXML;
using JSONParse;
using UnityEngine;
using XMLParse;
using Xunit;

namespace Tests {
    public class XmlTests {
        /// <summary>
        /// ToString lays tags out over lines with CRLF and tabs; stripping both gives one line to
        /// compare.
        /// </summary>
        static string Line(XMLTag _t) { return _t.ToString().Replace("\r\n", "").Replace("\t", ""); }

        [Fact]
        public void ParsesTextIntoTagsToQuery() {
            XMLTag t = "<level num=3 name=\"forest\"><size w=10 h=8 /><colors><c>red</c><c>blue</c></colors></level>".parseAsXML();
            Assert.Equal("level", t.name);
            // Names match whatever their case by default, and a quoted value keeps its quotes;
            // with false as the second argument NAME no longer finds name.
            Assert.Equal("\"forest\"", t.attributeValue("NAME"));
            Assert.Null(t.attributeValue("NAME", false));
            Assert.Equal("8", t.inside("size").attributeValue("h"));
            // inside looks only at direct children; the c tags sit under colors.
            Assert.Null(t.inside("c"));
            Assert.Equal("blue", t.inside("colors").allInside("c")[1].content);
            Assert.True(t.copy().perfectlyEquals(t));
            Assert.False(t.perfectlyEquals(t.inside("colors")));
            // A short tag comes back as an opening and a closing tag.
            Assert.Equal("<level num=3 name=\"forest\"><size w=10 h=8></size><colors><c>red</c><c>blue</c></colors></level>", Line(t));
            // Parsing the printed form prints the same again.
            Assert.Equal(Line(t), Line(Line(t).parseAsXML()));
        }

        [Fact]
        public void ConvertsTagsToJsonAndBack() {
            XMLTag t = "<level num=3>forest<size w=10 /></level>".parseAsXML();
            JSONObject j = JSONObject.fromXMLTag(t);
            // Text goes under #text and attributes under @-prefixed keys, all values as strings.
            Assert.Equal("{\"level\":{\"#text\":\"forest\",\"@num\":\"3\",\"size\":{\"@w\":\"10\"}}}", j.ToString(true));
            Assert.True(j.toXMLTag().perfectlyEquals(t));
        }

        [Fact]
        public void JsonEscapesQuotesBackslashesAndNewlines() {
            XMLTag t = "<a k=\"v\">say \\ \"hi\"\nnow<b show /></a>".parseAsXML();
            JSONObject j = JSONObject.fromXMLTag(t);
            JsonElement a = JsonDocument.Parse(j.ToString(true)).RootElement.GetProperty("a");
            // Parsed back with System.Text.Json, the escaped text keeps its backslash, quotes and
            // newline.
            Assert.Equal("say \\ \"hi\"\nnow", a.GetProperty("#text").GetString());
            Assert.Equal("\"v\"", a.GetProperty("@k").GetString());
            Assert.True(j.toXMLTag().perfectlyEquals(t)); // a value-less attribute stays one
        }

        [Fact]
        public void EvaluatesTemplates() {
            // Each button tag is replaced by the template's children and the template is dropped;
            // the copy for the top-level button ends up after row, not where the button stood.
            XMLTag t = "<ui><template name=button><img src=b.png /><text>OK</text></template><button /><row><button /></row></ui>".parseWithEvaluation();
            Assert.Equal("<ui><row><img src=b.png></img><text>OK</text></row><img src=b.png></img><text>OK</text></ui>", Line(t));
        }

        [Fact]
        public void ShortTagsAndAttributesWithoutValues() {
            // a short tag ends in "/>", with or without a space before it
            XMLTag t = "<a><d show /><b k=v /><e>x</e></a>".parseAsXML();
            // insideTags keeps document order.
            Assert.Equal(new[] { "d", "b", "e" }, t.insideTags.ConvertAll(x => x.name).ToArray());
            Assert.Equal("show", t.inside("d").attributes[0].name);
            // An attribute with no value has a null value.
            Assert.Null(t.inside("d").attributeValue("show"));
            Assert.Equal("v", t.inside("b").attributeValue("k"));
            Assert.Equal("x", t.inside("e").content);
        }

        [Fact]
        public void SlashRightAfterTheNameOrLastValueEndsAShortTag() {
            Assert.Equal("<a><b></b><c k=\"v\"></c><e>x</e></a>", Line("<a><b/><c k=\"v\"/><e>x</e></a>".parseAsXML()));
        }

        [Fact]
        public void QuotedValuesKeepTheirSpacesAndAnyWhiteSpaceSeparates() {
            // A tab after the name and a newline before k separate like spaces.
            XMLTag t = "<a\tt=\"big forest\"\n   k=v />".parseAsXML();
            Assert.Equal("a", t.name);
            Assert.Equal(new[] { "t=\"big forest\"", "k=v" }, t.attributes.ConvertAll(x => x.ToString()).ToArray());
        }

        [Fact]
        public void AttributesCompareWithNull() {
            XMLAttribute a = new XMLAttribute("k", "v"), n = null;
            // == and != take null on either side, and two attributes with the same name and value
            // are equal.
            Assert.True(n == null && a != null && n != a && !(a == n) && a == new XMLAttribute("k", "v"));
        }

        [Fact]
        public void ContentToFloatReadsAPointInAnyCulture() {
            CultureInfo c = CultureInfo.CurrentCulture;
            try {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // contentToFloat reads 2.5 even where the culture's decimal sign is a comma.
                Assert.Equal(2.5f, "<s>2.5</s>".parseAsXML().contentToFloat);
            } finally { CultureInfo.CurrentCulture = c; }
        }

        [Fact]
        public void CommentsAndDeclarationsAreSkipped() {
            XMLTag t = "<?xml version=\"1.0\"?>\n<!-- the level -->\n<a>\n  <!-- a note -->\n  <b>1</b>\n</a>".parseAsXML();
            Assert.Equal("<a><b>1</b></a>", Line(t));
            // several tags at the top go into a tag "string"
            Assert.Equal("<string><a></a><b></b></string>", Line("<!-- x --><a /><b />".parseAsXML()));
        }

        [Fact]
        public void NestedTagsAreFoundRecursivelyOnlyWhenAsked() {
            XMLTag t = "<a><b><c n=1 /><d><c n=2 /></d></b><c n=3 /></a>".parseAsXML();
            // Without the flag only direct children count, so the c found is n=3; with true the
            // search goes depth-first and n=1 comes first.
            Assert.Equal("3", t.inside("c").attributeValue("n"));
            Assert.Equal("1", t.inside("c", true).attributeValue("n"));
            Assert.Single(t.allInside("c"));
            // The recursive list is in document order, 1, 2, 3.
            Assert.Equal(new[] { "1", "2", "3" }, t.allInside("c", true).ConvertAll(x => x.attributeValue("n")).ToArray());
            XMLTag deep = t.inside("d", true).inside("c");
            // depth counts from the root a: a, b, d, c gives 3.
            Assert.Equal(3, deep.depth);
            Assert.Equal("b", deep.parent.parent.name);
        }

        [Fact]
        public void SortedListsKeepTagsInNameOrder() {
            // With true the list is sorted by name; without it the order is as written.
            Assert.Equal(new[] { "a", "b", "z" }, XML.parseXmlList("<z /><b>1</b><a>2</a>", true).ConvertAll(x => x.name).ToArray());
            Assert.Equal(new[] { "z", "b", "a" }, XML.parseXmlList("<z /><b>1</b><a>2</a>").ConvertAll(x => x.name).ToArray());
            XMLTag t = XML.parseXmlString("<r><z /><b n=1 /><a /><b n=2 /><y /></r><q />", true);
            // The children of r are sorted, and the two b tags both stay.
            Assert.Equal(new[] { "a", "b", "b", "y", "z" }, t.insideTags.ConvertAll(x => x.name).ToArray());
            Assert.Equal(2, t.allInside("b").Count);
            Assert.NotNull(t.inside("y"));
            Assert.Null(t.inside("c"));
        }

        [Fact]
        public void ResourcesServeTheirText() {
            Resources.Register("Xml/one", new TextAsset("<a><c /><b /></a>"));
            Resources.Register("Xml/two", new TextAsset("<c /><b />"));
            // A resource with one top tag is that tag, its children sorted; one with several is
            // wrapped in a tag named after the path's last part, two.
            Assert.Equal("<a><b></b><c></c></a>", Line(XML.parseXmlResourceTag("Xml/one", true)));
            Assert.Equal(new[] { "c", "b" }, XML.parseXmlResource("Xml/two").ConvertAll(x => x.name).ToArray());
            Assert.Equal("<two><b></b><c></c></two>", Line(XML.parseXmlResourceTag("Xml/two", true)));
            // An unregistered path gives null.
            Assert.Null(XML.parseXmlResource("Xml/none"));
        }

        [Fact]
        public void RepeatedTagsMakeJsonArrays() {
            XMLTag t = "<a><b>1</b><b>2</b><b>3</b><c>x</c><d /><d /></a>".parseAsXML();
            JSONObject j = JSONObject.fromXMLTag(t);
            // Repeated names become arrays, and a tag with no content and no attributes becomes
            // null.
            Assert.Equal("{\"a\":{\"b\":[\"1\",\"2\",\"3\"],\"c\":\"x\",\"d\":[null,null]}}", j.ToString(true));
            Assert.True(j.toXMLTag().perfectlyEquals(t));
        }

        [Fact]
        public void TemplateRepeatCopiesWithTheCountAsValue() {
            // repeat=3 makes three copies with # replaced by the count, written in the order 2, 1,
            // 0.
            Assert.Equal("<grid><cell id=c2 x=2></cell><cell id=c1 x=1></cell><cell id=c0 x=0></cell></grid>",
                Line("<grid><template-repeat repeat=3 repeat-value=#><cell id=c# x=# /></template-repeat></grid>".parseWithEvaluation()));
            // Without repeat-value the # stays as it is.
            Assert.Equal("<grid><cell id=#></cell><cell id=#></cell></grid>",
                Line("<grid><template-repeat repeat=2><cell id=# /></template-repeat></grid>".parseWithEvaluation()));
            // at the top, with no tag to copy into, it stays as it is
            Assert.Equal("<template-repeat repeat=2><cell></cell></template-repeat>",
                Line("<template-repeat repeat=2><cell /></template-repeat>".parseWithEvaluation()));
            // A value-less attribute comes out of the copy printed as show=.
            Assert.Equal("<g><c show= n=1></c><c show= n=0></c></g>",
                Line("<g><template-repeat repeat=2 repeat-value=#><c show n=# /></template-repeat></g>".parseWithEvaluation()));
        }
    }
}
