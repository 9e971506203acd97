/// <summary>
/// Task of the map: the levels from start to stop
/// </summary>
public struct ImportedTask {
	public int id, type;
	public int back, comix;
	public int start, stop;
}
