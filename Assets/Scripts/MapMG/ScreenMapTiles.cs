using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// map of the mosaic levels ("ScreenMap" scene)
public class ScreenMapTiles : ScreenBase {
	public static ScreenMapTiles Self;

	public bool Cheater = false;

	[SerializeField]
	private SpriteButtonFrameMap Frame;		// the first level's frame, copied for the others
	[SerializeField]
	private ButtonMapPoint Point;			// the first level's point, copied for the others
	[SerializeField]
	private ItemCase Item;					// the item that flies to the case

	private List<SpriteButtonFrameMap> Frames = new List<SpriteButtonFrameMap>();
	private List<ButtonMapPoint> Points = new List<ButtonMapPoint>();

	protected override void Start () {
		Self = this;

		Reg.PreCaching("ScreenMap");
		Reg.IsFree = false;

		Config.ReadMapConfig();
		Config.ReadChapter();
		// The sprites are loaded once and kept in Reg, so coming back to the map skips the loading
		// and reuses them.
		if (Reg.CachedMap == null) {
			Config.ReadMapTmx();
			// each tileset's tiles, then each object's picture: a gid less the first one is the place of its image
			List<Sprite> map = new List<Sprite>();
			foreach (ImportedObject img in Config.MapImages)
				map.AddRange(img.count > 1 ? Resources.LoadAll<Sprite>(img.path) : new[] { Resources.Load<Sprite>(img.path) });
			Reg.CachedMap = map.ToArray();
			Reg.CachedMapNames = map.ConvertAll(s => s.name);
			Reg.CachedIcons = Resources.LoadAll<Sprite>("map_icons");
		}

		// the tiles: ground and roads by their cell, objects by their place (x, bottom y)
		for (int l = 0; l < 2; l++) {
			// MapImages[0] is the ground set and [1] the road set; a tile's gid is its set's first
			// id plus its type.
			ImportedObject set = Config.MapImages[l];
			foreach (ImportedObject t in l == 0 ? Config.Grounds : Config.Roads)
				AddTile(set.id + t.type, (t.x + 0.5f) * set.width, (t.y + 0.5f) * set.height);
		}
		foreach (ImportedObject o in Config.MapObjects)
			AddTile(o.id, o.x + o.width / 2f, o.y - o.height / 2f);

		// each level's point on the road and its frame above it
		for (int i = 0; i < Config.Points.Length; i++) {
			Vector3 pos = Reg.UnityPos(Config.Points[i].x, Config.Points[i].y);
			// Index i stays the same in Config.Points, Points and Frames; level 1 reuses the
			// scene's own point and frame.
			Points.Add(i == 0 ? Point : Instantiate(Point, transform));
			Points[i].transform.position = pos;
			Points[i].Num = i + 1;
			Frames.Add(i == 0 ? Frame : Instantiate(Frame, transform));
			Frames[i].transform.position = pos + new Vector3(0, 1.2f);
		}
		SetLevels();

		base.Start();
	}

	void AddTile (int _gid, float _x, float _y) {
		// Any gid minus the first set's id indexes CachedMap, so every set's sprites must stay in
		// MapImages order.
		int i = _gid - Config.MapImages[0].id;
		SpriteRenderer tile = new GameObject(Reg.CachedMapNames[i], typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		tile.sprite = Reg.CachedMap[i];
		tile.transform.SetParent(transform);
		tile.transform.position = Reg.UnityPos(_x, _y);
	}

	// frames, points and chapters as the records stand: finished, next or locked
	void SetLevels () {
		for (int i = 0; i < Frames.Count; i++) {
			Frames[i].Set(i);
			Points[i].SetStars(Achievement.GetLevelData(i).stars);
		}
		ButtonPoint[] chapters = GetComponentsInChildren<ButtonPoint>();
		for (int i = 0; i < chapters.Length; i++)
			chapters[i].StartEx(i + 1, FirstLevel(i + 1) > Reg.LevelMax);
	}

	int FirstLevel (int _chapter) {
		return Config.Chapters.Find(c => c.chapter == _chapter).level;
	}

	// back from the level: a level won for the first time gives its chapter's item (to the case) and dialog
	public void AfterLevel () {
		Reg.Camera = GetComponentInChildren<Camera>();
		Activate(false);
		FadeCamera(false, 0, 1);
		SetLevels();
		if (Reg.LevelCurrent < Reg.LevelMax) {
			// The chapter is the one whose level equals the level just played.
			ImportedChapter chapter = Config.Chapters.Find(c => c.level == Reg.LevelCurrent);
			if (chapter.additem != 0) {
				Reg.Items.Add(chapter.additem);
				Item.StartEx(chapter.additem);
			}
			OpenDialog(chapter, chapter.dialog != 0);
		}
	}

	// the view to the chapter's first level
	public void MoveCamera (int _chapter) {
		// Only x follows the level's point; y stays 0 and z -10. Levels count from 1, so the point
		// is level - 1.
		Tween.move(Reg.Camera.gameObject, new Vector3(Reg.UnityX(Config.Points[FirstLevel(_chapter) - 1].x), 0, -10), 1f, 0, LeanTweenType.easeInOutSine);
	}

	public void OpenLockedChapter (int _num) {
		OpenInfo("MAP_LOCKED_CHAPTER");
	}

	// the level (Reg.LevelCurrent) over the map, which waits beneath it for ScreenMosaics.Close
	public void OpenLevel () {
		// Colliders go off before the fade, so no second click starts another load; the map hides
		// only when the fade ends.
		SetColliders(false);
		FadeCamera(true, 1, 0, () => {
			SceneManager.LoadSceneAsync("ScreenMosaics", LoadSceneMode.Additive);
			gameObject.SetActive(false);
		});
	}

	// sent by a level's point
	public void OpenLevelNum (int _num) {
		// _num counts from 1, as the point's Num does.
		if (Cheater || !Frames[_num - 1].Locked)
			Frames[_num - 1].OpenLevel();
		else
			OpenLockedLevel();
	}

	public void OpenLockedLevel () {
		OpenInfo("MAP_LOCKED_LEVEL");
	}

	// the chapter's dialog (DIALOG_n_k lines) over the map
	public void OpenDialog (ImportedChapter _chapter, bool _show) {
		if (_show) {
			WDialog w = Instantiate(Resources.Load<WDialog>("WindowDialog"));
			w.ParentScene = this;
			w.StartEx(_chapter.dialog);
		}
	}

	// the case button: the items found
	public void OpenCase () {
		Instantiate(Resources.Load<WCase>("WindowCase")).ParentScene = this;
	}

	void OpenInfo (string _id) {
		WInfo w = Instantiate(Resources.Load<WInfo>("WindowInfo"));
		w.ParentScene = this;
		w.Text = Loc.GetString(_id);
	}

	void Update () {
		// developer mode, as in the mosaic game: the player "Cheater" opens locked levels after Shift+Ctrl+F1
		if (Reg.PlayerName == "Cheater" && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F1))
			Cheater = !Cheater;
	}
}
