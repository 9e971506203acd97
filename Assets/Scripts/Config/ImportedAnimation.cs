/// <summary>
/// Step of a comics animation; a missing number is float.PositiveInfinity
/// </summary>
public struct ImportedAnimation {
	/// <summary>
	/// A missing value is float.PositiveInfinity, not zero, so compare against it before use.
	/// </summary>
	public string id, from, type, loop;
	public float start_time, duration;
	public float x, y, angle, alpha, scale;
}
