// map of the mosaic levels ("ScreenMap" scene)
public class ScreenMapTiles : ScreenBase {
	public static ScreenMapTiles Self;

	public bool Cheater = false;

	// back from the level
	public void AfterLevel () {
	}

	public void MoveCamera (int _chapter) {
	}

	public void OpenLockedChapter (int _num) {
	}

	public void OpenLevel () {
	}

	public void OpenLockedLevel () {
	}

	public void OpenDialog (ImportedChapter _chapter, bool _show) {
	}
}
