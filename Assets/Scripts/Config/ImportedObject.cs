/// <summary>
/// Object read from the xml/tmx configs: map points and tiles, cards, comics strips
/// </summary>
public struct ImportedObject {
	public int id, type, count;
	public int x, y, width, height, angle;
	public string name, path, parent;
}
