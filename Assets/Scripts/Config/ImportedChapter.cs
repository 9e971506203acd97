/// <summary>
/// Level of xml/map/chapters.xml with its chapter, item, task and dialog
/// </summary>
public struct ImportedChapter {
	public int id, level, chapter;
	public int additem, addtask, endtask;
	public int dialog;
}
