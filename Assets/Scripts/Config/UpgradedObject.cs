/// <summary>
/// Upgrade of xml/buffs/buffs.xml: a bonus or an item of decor with its prices
/// </summary>
public struct UpgradedObject {
	public int id;
	public string name;
	public int[] price;
	/// <summary>
	/// -1 means this upgrade has no prerequisite.
	/// </summary>
	public int prev;		// upgrade needed before this one, -1 if none
}
