/*
 * Parses XML and Tiled TMX files under the streaming assets folder into static fields that other
 * code reads once the matching Read method has run. ReadMapConfig, ReadMapTmx and ReadChapter fill
 * the map-wide lists. ReadLevelTmx and ReadLevelMatch replace Matrix and SceneColors on every
 * call, so the last level read wins. The comic, card and upgrade loaders fill their own arrays.
 * Small helpers supply defaults for absent attributes. ReadMapConfig, ReadUpgradesConfig,
 * ReadComixConfig and ReadCardsConfig print exceptions instead of throwing; the other loaders let
 * them propagate.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Evberio.Painting;


public class Config : MonoBehaviour {

	// points
	public static ImportedObject[] Points;

	// cards
	public static ImportedObject[] Cards;

	// decor
	public static ImportedObject[][] Decorations;

	// upgraded
	public static UpgradedObject[] Upgrades;

	// strips
	public static ImportedObject[][] Strips;

	// animations
	public static ImportedAnimation[][] Animations;

	/// <summary>
	/// Grid of the last level read by ReadLevelTmx or ReadLevelMatch, indexed [column, row],
	/// holding each tile gid minus one, so an empty cell (gid 0) is -1.
	/// </summary>
	public static int[,] Matrix;

	/// <summary>
	/// Distinct Matrix values other than 0, in first-seen order; filled only by ReadLevelTmx, while
	/// ReadLevelMatch resets it to an empty list.
	/// </summary>
	public static List<int> SceneColors;

	/// <summary>
	/// Assigned by both ReadMapConfig (from tasks.xml) and ReadChapter (from chapters.xml);
	/// whichever runs later replaces the list.
	/// </summary>
	public static List<ImportedTask> Tasks;

	public static List<ImportedObject> MapImages;
	public static List<ImportedObject> MapObjects;
	public static List<ImportedChapter> Chapters;

	public static List<ImportedObject> Grounds;
	public static List<ImportedObject> Roads;

	/// <summary>
	/// Loads points and tasks, returning at once when both are already set; read or parse errors
	/// are printed and swallowed, so the fields can stay null or partly filled.
	/// </summary>
	public static void ReadMapConfig() {
		try {

			if (Points != null && Tasks != null)
				return;

			string xmlData = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"xml/map/points.tmx"));
			var xmlToLoad = new XmlDocument();
			xmlToLoad.XmlResolver = null;
			xmlToLoad.LoadXml(xmlData);
			XmlNodeList nodes = xmlToLoad.GetElementsByTagName("object");
			Points = new ImportedObject[nodes.Count];					
			for (int i = 0; i < nodes.Count; ++i) {
				var node = nodes[i];
				// Coordinates are taken by attribute position (fourth and fifth), not by name, so
				// attribute order in points.tmx matters; e.g. "120.75" parses with invariant
				// culture and truncates to 120.
				Points[i].x = (int)float.Parse(node.Attributes[3].InnerText, System.Globalization.CultureInfo.InvariantCulture);
				Points[i].y = (int)float.Parse(node.Attributes[4].InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}	

			xmlData = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"xml/map/tasks.xml"));
			xmlToLoad = new XmlDocument();
			xmlToLoad.XmlResolver = null;
			xmlToLoad.LoadXml(xmlData);
			nodes = xmlToLoad.GetElementsByTagName("level");
			Tasks = new List<ImportedTask>();	
			for (int i = 0; i < nodes.Count; ++i) {
				var node = nodes[i];
				ImportedTask task = new ImportedTask();
				// A missing id falls back to the level's position in the file, and missing type,
				// backimage and comix default to 0; present but non-numeric values throw.
				task.id = node.Attributes.GetNamedItem("id")==null ? i : int.Parse(node.Attributes.GetNamedItem("id").InnerText);
				task.type = node.Attributes.GetNamedItem("type") == null ? 0 : int.Parse(node.Attributes.GetNamedItem("type").InnerText);
				task.back = node.Attributes.GetNamedItem("backimage")==null ? 0 : int.Parse(node.Attributes.GetNamedItem("backimage").InnerText);
				task.comix = node.Attributes.GetNamedItem("comix")==null ? 0 : int.Parse(node.Attributes.GetNamedItem("comix").InnerText);
				Tasks.Add(task);
			}
		}
		catch (System.Exception ex) {
			print(ex.ToString());
		}
	}

	/// <summary>
	/// Rebuilds the tileset, ground, road and map-object lists from map.tmx on each call; there is
	/// no try/catch, so a missing file or required attribute throws to the caller.
	/// </summary>
	public static void ReadMapTmx() {
		MapImages = new List<ImportedObject>();
		MapObjects = new List<ImportedObject>();

		Grounds = new List<ImportedObject>();
		Roads = new List<ImportedObject>();
		ImportedObject tileInfo = new ImportedObject();

		StreamReader sr = File.OpenText(Application.streamingAssetsPath+"/xml/map/map.tmx");
		string xmlData = sr.ReadToEnd();
		sr.Close();
		XmlDocument xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("map");

		// Map-wide tile size, used as the size of the single-image tilesets below.
		int tilewidth = int.Parse(nodes[0].Attributes.GetNamedItem("tilewidth").InnerText);
		int tileheight = int.Parse(nodes[0].Attributes.GetNamedItem("tileheight").InnerText);


		nodes = xmlToLoad.GetElementsByTagName("tileset");
		foreach (XmlNode node in nodes) {
			ImportedObject tileSet = new ImportedObject();
			// The columns attribute is kept in type: 1 and 6 are read as single-image sheets, 0 as
			// a collection with one image per tile, and other values add nothing.
			tileSet.type = int.Parse(node.Attributes.GetNamedItem("columns").InnerText);
			if (tileSet.type == 1) {

				var img = node.SelectNodes("image")[0];
				// Keeps the last two path segments and cuts at the first dot, e.g.
				// "../tiles/ground.png" becomes "tiles/ground".
				var  pathSource = img.Attributes.GetNamedItem("source").InnerText.Split(new string[]{"/"}, System.StringSplitOptions.RemoveEmptyEntries);
				tileSet.path = pathSource[pathSource.Length - 2] + "/" + pathSource[pathSource.Length - 1];
				tileSet.path = tileSet.path.Split('.')[0];
				tileSet.width = tilewidth;
				tileSet.height = tileheight;
				tileSet.id = int.Parse(node.Attributes.GetNamedItem("firstgid").InnerText);
				tileSet.count =  int.Parse(node.Attributes.GetNamedItem("tilecount").InnerText);
				MapImages.Add(tileSet);

			} else
			if (tileSet.type == 6) {
				var img = node.SelectNodes("image")[0];
				var  pathSource = img.Attributes.GetNamedItem("source").InnerText.Split(new string[]{"/"}, System.StringSplitOptions.RemoveEmptyEntries);
				tileSet.path = pathSource[pathSource.Length - 2] + "/" + pathSource[pathSource.Length - 1];
				tileSet.path = tileSet.path.Split('.')[0];
				tileSet.width = tilewidth;
				tileSet.height = tileheight;
				tileSet.id = int.Parse(node.Attributes.GetNamedItem("firstgid").InnerText);
				tileSet.count =  int.Parse(node.Attributes.GetNamedItem("tilecount").InnerText);
				MapImages.Add(tileSet);
			}
			else
			if (tileSet.type == 0) {
				// Each child tile becomes its own entry with its own image size and count 1; its
				// id is firstgid plus the tile id, e.g. 40 + 3 = 43.
				foreach (XmlNode child in node.ChildNodes) {

					var img = child.SelectNodes("image")[0];
					var  pathSource = img.Attributes.GetNamedItem("source").InnerText.Split(new string[]{"/"}, System.StringSplitOptions.RemoveEmptyEntries);
					tileSet.path = pathSource[pathSource.Length - 2] + "/" + pathSource[pathSource.Length - 1];
					tileSet.path = tileSet.path.Split('.')[0];
					tileSet.width = int.Parse(img.Attributes.GetNamedItem("width").InnerText);
					tileSet.height =  int.Parse(img.Attributes.GetNamedItem("height").InnerText);
					tileSet.id = int.Parse(node.Attributes.GetNamedItem("firstgid").InnerText) + int.Parse(child.Attributes.GetNamedItem("id").InnerText);
					tileSet.count = 1;
					MapImages.Add(tileSet);
				}
			}
		}
		// The first data element is read as the ground layer and the second as the road layer,
		// both as comma-separated rows.
		nodes = xmlToLoad.GetElementsByTagName("data");
		// Removing empty entries drops blank lines and the empty item after each row's trailing
		// comma.
		string[] rows = nodes[0].InnerText.Split(new string[]{"\r\n","\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < rows.Length; i++) {					
			string[] cells = rows[i].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int j = 0; j < cells.Length; j++) {					
				int value;
				// Gid 0 means no tile; cells that fail to parse are skipped too.
				if (!int.TryParse(cells[j], out value) || value == 0)
					continue;
				tileInfo.x = j;
				tileInfo.y = i;
				// Stores the index local to the first MapImages entry, e.g. gid 5 with firstgid 1
				// gives type 4; x and y are the cell's column and row.
				tileInfo.type = value - MapImages[0].id;
				Grounds.Add(tileInfo);
			}
		}

		rows = nodes[1].InnerText.Split(new string[]{"\r\n","\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < rows.Length; i++) {					
			string[] cells = rows[i].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			for (int j = 0; j < cells.Length; j++) {					
				int value;
				if (!int.TryParse(cells[j], out value) || value == 0)
					continue;
				tileInfo.x = j;
				tileInfo.y = i;
				// Road gids are made local to the second MapImages entry instead.
				tileInfo.type = value - MapImages[1].id;
				Roads.Add(tileInfo);
			}
		}

		// Takes every object element in the document; name and type fall back to "0" when absent,
		// while width, height, gid, x and y must be present.
		nodes = xmlToLoad.GetElementsByTagName("object");
		foreach (XmlNode node in nodes) {			
			tileInfo.name = GetXmlNodeAttribute(node,"name");
			tileInfo.type = int.Parse(GetXmlNodeAttribute(node,"type"));
			tileInfo.width = int.Parse(node.Attributes.GetNamedItem("width").InnerText);
			tileInfo.height = int.Parse(node.Attributes.GetNamedItem("height").InnerText);
			tileInfo.id = int.Parse(node.Attributes.GetNamedItem("gid").InnerText);
			tileInfo.x = (int)float.Parse(node.Attributes.GetNamedItem("x").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			tileInfo.y = (int)float.Parse(node.Attributes.GetNamedItem("y").InnerText, System.Globalization.CultureInfo.InvariantCulture);
			MapObjects.Add(tileInfo);

		}

	}

	/// <summary>
	/// Builds Chapters from every level element and replaces Tasks with tasks derived from them;
	/// absent or non-numeric attributes read as 0, and errors are not caught.
	/// </summary>
	public static void ReadChapter() {
		StreamReader sr = File.OpenText(Application.streamingAssetsPath+"/xml/map/chapters.xml");
		string xmlData = sr.ReadToEnd();
		sr.Close();
		var xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("level");
		Chapters = new List<ImportedChapter>();	
		Tasks = new List<ImportedTask>();	

		foreach (XmlNode node in nodes) {
			ImportedChapter cp = new ImportedChapter();
			ImportedTask tsk = new ImportedTask();
			cp.id = GetXmlNodeAttrInt(node,"id");
			cp.level = GetXmlNodeAttrInt(node,"level");
			cp.chapter = GetXmlNodeAttrInt(node,"chapter");
			cp.additem = GetXmlNodeAttrInt(node,"additem");
			cp.addtask = GetXmlNodeAttrInt(node,"addtask");
			cp.endtask = GetXmlNodeAttrInt(node,"endtask");
			cp.dialog = GetXmlNodeAttrInt(node,"dialog");
			// A task is made only when addtask is non-zero and endtask exceeds it, e.g. id 3,
			// addtask 2, endtask 5 gives task 2 running from chapter 3 to 5; the chapter is added
			// either way.
			if (cp.addtask != 0 && cp.endtask > cp.addtask) {
				tsk.id = cp.addtask;
				tsk.start = cp.id;
				tsk.stop = cp.endtask;
				Tasks.Add(tsk);
			}
			Chapters.Add(cp);

		}

	}

	/// <summary>
	/// Reads areas from the given path as is, not relative to streaming assets; integer attributes
	/// default to 0.
	/// </summary>
	public static List<AreaData> ReadPaintData(string _file) {

		List<AreaData> areas = new List<AreaData>();

		string xmlData = File.ReadAllText(_file);
		var xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("area");

		foreach (XmlNode node in nodes) {
			AreaData area = new AreaData();
			area.id = GetXmlNodeAttrInt(node,"id");
			area.x = GetXmlNodeAttrInt(node,"x");
			area.y = GetXmlNodeAttrInt(node,"y");
			area.width = GetXmlNodeAttrInt(node,"width");
			area.height = GetXmlNodeAttrInt(node,"height");
			
			area.px = GetXmlNodeAttrInt(node,"px");
			area.py = GetXmlNodeAttrInt(node,"py");
			// An absent scale reads as "0" and gives 0; non-numeric text throws.
			area.scale = float.Parse(GetXmlNodeAttribute(node,"scale"), System.Globalization.CultureInfo.InvariantCulture);
			Color c;
			// Colors are stored as hex without '#', which is added here, e.g. "FF8800" becomes
			// "#FF8800".
			ColorUtility.TryParseHtmlString("#" + GetXmlNodeAttribute(node,"color"), out c);
			area.color = c;
			areas.Add(area);
		}
		return areas;
	}

	/// <summary>
	/// Returns "0" for an absent attribute, so callers parsing numbers get zero.
	/// </summary>
	static string GetXmlNodeAttribute(XmlNode _node, string _attr_name) {
		return _node.Attributes.GetNamedItem(_attr_name)!=null ? _node.Attributes.GetNamedItem(_attr_name).InnerText : "0";
	}

	/// <summary>
	/// Yields 0 both for an absent attribute and for text that is not a valid int, since TryParse
	/// sets val to 0 on failure.
	/// </summary>
	static int GetXmlNodeAttrInt(XmlNode _node, string _attr_name) {
		int val;
		int.TryParse(_node.Attributes.GetNamedItem(_attr_name)!=null ? _node.Attributes.GetNamedItem(_attr_name).InnerText : "0", out val);
		return val;
	}

	/// <summary>
	/// Reads each buff element into Upgrades; id, name and the price attributes are required, while
	/// prev is optional and -1 when absent.
	/// </summary>
	public static void ReadUpgradesConfig() {
		try {
			// Count of price attributes per buff, read as price1, price2 and price3.
			int num_price = 3;

			string xmlData = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"xml/buffs/buffs.xml"));
			var xmlToLoad = new XmlDocument();
			xmlToLoad.XmlResolver = null;
			xmlToLoad.LoadXml(xmlData);
			XmlNodeList nodes = xmlToLoad.GetElementsByTagName("buff");
			Upgrades = new UpgradedObject[nodes.Count];	
			for (int i = 0; i < nodes.Count; ++i) {
				Upgrades[i].id = int.Parse(nodes[i].Attributes.GetNamedItem("id").InnerText);
				Upgrades[i].name = nodes[i].Attributes.GetNamedItem("name").InnerText;
				Upgrades[i].price = new int[num_price];
				for (int j = 0; j < num_price; ++j) {
					Upgrades[i].price[j] = int.Parse(nodes[i].Attributes.GetNamedItem("price"+(1+j)).InnerText);
				}
				Upgrades[i].prev = nodes[i].Attributes.GetNamedItem("prev")==null ? -1 : int.Parse(nodes[i].Attributes.GetNamedItem("prev").InnerText);
			}	
		}
		catch (System.Exception ex) {
			print(ex.ToString());
		}
	}

	public static void ReadLevelTmx(int _num) {
		// Pads to two digits, so 7 reads 07.tmx and 12 reads 12.tmx; only values below 10 get the
		// zero.
		string prefix = _num<10 ? "0" + _num.ToString() : _num.ToString();
		StreamReader sr = File.OpenText(Application.streamingAssetsPath+"/xml/levels/mosaics/"+ prefix+".tmx");
		string xmlData = sr.ReadToEnd();
		sr.Close();
		XmlDocument xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("data");
		
		// Only the first data layer is read; dropping blank lines makes rows[0] the first real
		// row.
		string[] rows = nodes[0].InnerText.Split(new string[]{"\r\n","\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		// Width is the first row's cell count and height the row count; a later row with more
		// cells than the first throws IndexOutOfRangeException.
		Matrix = new int[rows[0].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries).Length,rows.Length];
		SceneColors = new List<int>();
		for (int i = 0; i < rows.Length; i++) {		
			
			string[] cells = rows[i].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			
			for (int j = 0; j < cells.Length; j++) {
				
				int value;
				// Unparsable cells keep the array default 0; the rest store gid minus one, e.g.
				// gid 1 becomes 0 and gid 0 becomes -1.
				if (int.TryParse(cells[j], out value)) {
					Matrix[j,i] = value-1;
					// Any value other than 0 is collected once, -1 from empty cells included, in
					// row-by-row scan order.
					if (Matrix[j,i] != 0 && SceneColors.IndexOf(Matrix[j,i]) == -1)
						SceneColors.Add(Matrix[j,i]);
				}
			}
		}
	}

	/// <summary>
	/// Same grid parse as ReadLevelTmx from the match folder, but SceneColors is only reset to an
	/// empty list.
	/// </summary>
	public static void ReadLevelMatch(int _num) {
		string prefix = _num<10 ? "0" + _num.ToString() : _num.ToString();
		StreamReader sr = File.OpenText(Application.streamingAssetsPath+"/xml/levels/match/"+ prefix+".tmx");
		string xmlData = sr.ReadToEnd();
		sr.Close();
		XmlDocument xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("data");
		
		string[] rows = nodes[0].InnerText.Split(new string[]{"\r\n","\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		Matrix = new int[rows[0].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries).Length,rows.Length];
		SceneColors = new List<int>();
		for (int i = 0; i < rows.Length; i++) {		
			
			string[] cells = rows[i].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			
			for (int j = 0; j < cells.Length; j++) {
				
				int value;
				if (int.TryParse(cells[j], out value)) {
					Matrix[j,i] = value-1;
				}
			}
		}
	}

	/// <summary>
	/// Same grid parse from the mini folder, returned through _matrix; Matrix and SceneColors are
	/// left untouched.
	/// </summary>
	public static void ReadLevelMini(int _num, out int[,] _matrix) {
		string prefix = _num<10 ? "0" + _num.ToString() : _num.ToString();
		StreamReader sr = File.OpenText(Application.streamingAssetsPath+"/xml/levels/mini/"+ prefix+".tmx");
		string xmlData = sr.ReadToEnd();
		sr.Close();
		XmlDocument xmlToLoad = new XmlDocument();
		xmlToLoad.XmlResolver = null;
		xmlToLoad.LoadXml(xmlData);
		XmlNodeList nodes = xmlToLoad.GetElementsByTagName("data");
		
		string[] rows = nodes[0].InnerText.Split(new string[]{"\r\n","\n","\r"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		_matrix = new int[rows[0].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries).Length,rows.Length];
		for (int i = 0; i < rows.Length; i++) {		
			
			string[] cells = rows[i].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
			
			for (int j = 0; j < cells.Length; j++) {
				
				int value;
				if (int.TryParse(cells[j], out value)) {
					_matrix[j,i] = value-1;
				}
			}
		}
	}


	/// <summary>
	/// Loads comics&lt;N&gt;.xml with no zero padding, e.g. 3 reads comics3.xml; Strips[k] and
	/// Animations[k] hold the element children of the k-th strip and k-th animation element in
	/// document order.
	/// </summary>
	public static void ReadComixConfig(int _num) {
		try {

			string xmlData = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"xml/comics/comics"+_num+".xml"));
			var xmlToLoad = new XmlDocument();
			xmlToLoad.XmlResolver = null;
			xmlToLoad.LoadXml(xmlData);
			XmlNodeList strips = xmlToLoad.GetElementsByTagName("strip");
			Strips = new ImportedObject[strips.Count][];	
			for (int stripNum = 0; stripNum < strips.Count; ++stripNum) {
				XmlNodeList nodes = strips[stripNum].ChildNodes;
				List<ImportedObject> res = new List<ImportedObject>();
				for (int i = 0; i < nodes.Count; ++i) {
					// Whitespace, comments and other non-element children are skipped, so only
					// elements become entries.
					if (nodes[i].NodeType != XmlNodeType.Element) continue;
					ImportedObject item;
					item = new ImportedObject();
					item.x = int.Parse(nodes[i].Attributes.GetNamedItem("x").InnerText);
					item.y = int.Parse(nodes[i].Attributes.GetNamedItem("y").InnerText);
					item.name = nodes[i].Attributes.GetNamedItem("id").InnerText;				
					item.path = nodes[i].Attributes.GetNamedItem("path").InnerText;				
					// x, y, id and path must be present; parent is optional and null when absent.
					item.parent = nodes[i].Attributes.GetNamedItem("parent")==null ? null : nodes[i].Attributes.GetNamedItem("parent").InnerText;				
					res.Add(item);
				}
				Strips[stripNum] = res.ToArray();
			}

			XmlNodeList animations = xmlToLoad.GetElementsByTagName("animation");
			Animations = new ImportedAnimation[animations.Count][];	
			for (int animNum = 0; animNum < animations.Count; ++animNum) {
				XmlNodeList nodes = animations[animNum].ChildNodes;
				List<ImportedAnimation> res = new List<ImportedAnimation>();
				for (int i = 0; i < nodes.Count; ++i) {
					if (nodes[i].NodeType != XmlNodeType.Element) continue;
					ImportedAnimation anim;
					anim = new ImportedAnimation();
					// Absent string attributes become null, and absent or NaN float attributes
					// become positive infinity.
					anim.id = NormalizeStringAttr(nodes[i].Attributes.GetNamedItem("id"));
					anim.from = NormalizeStringAttr(nodes[i].Attributes.GetNamedItem("from"));
					anim.type = NormalizeStringAttr(nodes[i].Attributes.GetNamedItem("type"));
					anim.start_time = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("start_time"));
					anim.duration = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("duration"));
					anim.x = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("x"));
					anim.y = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("y"));
					anim.angle = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("angle"));
					anim.alpha = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("alpha"));
					anim.scale = NormalizeFloatAttr(nodes[i].Attributes.GetNamedItem("scale"));
					anim.loop = NormalizeStringAttr(nodes[i].Attributes.GetNamedItem("loop"));
					res.Add(anim);
				}
				Animations[animNum] = res.ToArray();
			}


		}
		catch (System.Exception ex) {
			print(ex.ToString());
		}
	}

	/// <summary>
	/// Cards has one slot per object element, but only objects with a gid are filled; the other
	/// slots are left unassigned.
	/// </summary>
	public static void ReadCardsConfig(int _num) {
		try {
			string prefix =_num<10 ? "0" + _num.ToString() : _num.ToString();
			string xmlData = Reg.FileReader.ReadFile(Path.Combine(Application.streamingAssetsPath,"xml/levels/cards/"+prefix+".tmx"));
			var xmlToLoad = new XmlDocument();
			xmlToLoad.XmlResolver = null;
			xmlToLoad.LoadXml(xmlData);
			XmlNodeList nodes = xmlToLoad.GetElementsByTagName("object");
			Cards = new ImportedObject[nodes.Count];	
			for (int i = 0; i < nodes.Count; ++i) {
				var node = nodes[i];
				var gidnode = node.Attributes.GetNamedItem("gid");
				var xnode = node.Attributes.GetNamedItem("x");
				var ynode = node.Attributes.GetNamedItem("y");
				var rotnode = node.Attributes.GetNamedItem("rotation");
				if (gidnode != null) {
					Cards[i].x = (int)float.Parse(xnode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					Cards[i].y = (int)float.Parse(ynode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
					Cards[i].type = int.Parse(gidnode.InnerText);
					// Rotation defaults to 0; x, y and rotation are parsed as invariant-culture
					// floats and truncated.
					Cards[i].angle = rotnode == null ? 0 : (int)float.Parse(rotnode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
				}
			}	
		}
		catch (System.Exception ex) {
			print(ex.ToString());
		}
	}

	private static string NormalizeStringAttr(XmlNode _node) {
		return _node == null ? null : _node.InnerText;
	}

	/// <summary>
	/// Text that is not a number throws FormatException here, which ReadComixConfig catches.
	/// </summary>
	private static float NormalizeFloatAttr(XmlNode _node) {
		return _node == null || float.IsNaN(float.Parse(_node.InnerText, System.Globalization.CultureInfo.InvariantCulture)) ? float.PositiveInfinity : float.Parse(_node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Each level is loaded through ReadLevelTmx, so afterwards Matrix and SceneColors hold level
	/// 120.
	/// </summary>
	public static void CoinsMax() {
		int sum = 0;
		for (int i = 0; i < 120; ++i) {
			sum += CoinsOnLevel(i+1);
		}
		print (sum);
	}

	/// <summary>
	/// Loads the level into Matrix and awards ScreenMosaics.CoinsInc to every fifth painted cell,
	/// starting with the third.
	/// </summary>
	public static int CoinsOnLevel(int _num_level) {
		int spaces = 5;
		int offset = spaces/2;
		int coins = 0;
		int c = 0;
		ReadLevelTmx(_num_level);
		int width = Matrix.GetUpperBound(0) + 1;
		int height = Matrix.GetUpperBound(1) + 1;
		// Marks slots 2, 7, 12 and so on, since offset starts at 5/2 = 2 and moves on by 5; a
		// length of 12 marks slots 2 and 7.
		int[] hasCoin = new int[width*height];
		for (int j = 0; j < hasCoin.Length; ++j) {
			int b = 0;
			if (j == offset) {
				offset = j + spaces;
				b = 1;
			}
			hasCoin[j] = b;
		}
		// foreach walks Matrix with the row index changing fastest, so column by column; c counts
		// only cells above 0, e.g. 12 painted cells earn coins at their 3rd and 8th, giving 2 ×
		// CoinsInc, and c never passes hasCoin's length.
		foreach (int color in Matrix) {
			if (color > 0) {
				
				if (hasCoin[c++] == 1)
					coins += ScreenMosaics.CoinsInc;
			}
		}
		return coins;
	}

}
