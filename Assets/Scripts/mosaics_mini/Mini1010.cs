/*
 * Runs a tile-fitting mini game. Each nonzero colour id in the level matrix becomes one draggable
 * block per colour, and the same cells become a grid of empty nests. Open builds everything on
 * first use. After that, Mini1010Cell mouse events drive TakeActiveBlock, Drag and PutActiveBlock
 * through the static Self. A drop is accepted only when every cell of the block snaps by the same
 * shift to a free nest. Once every nest holds a block, the panel hides and OnComplete runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class Mini1010 : MonoBehaviour {
	[HideInInspector]
	public static Action OnClose;
	[HideInInspector]
	public static Action OnComplete;
	[HideInInspector]
	public static Mini1010 Self;

	[SerializeField]
	private Mini1010Cell	originalCell;
	[SerializeField]
	private GameObject	nestCell;
	[SerializeField]
	private GameObject	nest;
	[SerializeField]
	private GameObject	root;


	/// <summary>
	/// Blocks currently sitting in the grid; cells check it to decide how hovering behaves.
	/// </summary>
	[HideInInspector]
	public List<GameObject>	blocksNested;
	[HideInInspector]
	public GameObject	blockActive;


	/// <summary>
	/// blocksList, colorList and TweenId share indices, one entry per colour id. blocksPosList
	/// takes the same indices and holds each block's tray position.
	/// </summary>
	private List<GameObject>	blocksList;
	private List<Vector3>		blocksPosList;
	private List<int>			colorList;
	private List<int>			TweenId;

	
	private Vector2 offset;
	/// <summary>
	/// Bounding box of occupied matrix indices. The start values let any occupied index below 100
	/// replace them.
	/// </summary>
	private Vector2 max = new Vector2(0,0);
	private Vector2 min = new Vector2(100,100);

	private float BlockScaleMin = 0.5f;
	private float BlockScaleNorm = 0.7f;
	private float BlockScaleMax = 1.0f;

	private Vector3 offActive;

	private float TimeOpen = 0.4f;

	private Vector3 startPos;
	private Vector3 MousePos;


	/// <summary>
	/// Sorting orders: Top lifts a hovered or dragged block above the rest, and Bottom puts it
	/// back.
	/// </summary>
	private int Bottom = 53;
	private int Top = 55;

	private int[,] matrix;


	public void StartEx() {
		Self = this;

		blocksNested = new List<GameObject>();

		blocksList = new List<GameObject>();
		blocksPosList = new List<Vector3>();
		colorList = new List<int>();
		TweenId = new List<int>();

		originalCell.gameObject.SetActive(false);

		TextMesh[] tm = GetComponentsInChildren<TextMesh>();
		tm[0].text = Loc.GetString("MINI_GAME");
		tm[1].text = Loc.GetString("SKIP");

		// The matrix is read as [i, j], with i mapped to x and j to downward y.
		Config.ReadLevelMini(Reg.LevelCurrent, out matrix);

		for (int i = 0; i<matrix.GetLength(0); ++i) {
			for (int j = 0; j<matrix.GetLength(1); ++j) {
				if (matrix[i,j]==0)
					continue;
				if (i<min.x)
					min.x = i;
				if (i>max.x)
					max.x = i;
				if (j<min.y)
					min.y = j;
				if (j>max.y)
					max.y = j;
			}
		}

		// Centres the occupied area. If i spans 1..3, offset.x is 2 * CellSize, so column 2 lands
		// at x = 0.
		offset.x = (max.x + min.x) * ScreenMosaics.CellSize * 0.5f;
		offset.y = (max.y + min.y) * ScreenMosaics.CellSize * 0.5f;

		for (int i = 0; i<matrix.GetLength(0); ++i) {
			for (int j = 0; j<matrix.GetLength(1); ++j) {
				if (matrix[i,j]==0)
					continue;

				// The 0.7 lifts the grid above the tray row at y = -1.45.
				Vector2 v = new Vector2(ScreenMosaics.CellSize * i - offset.x, -ScreenMosaics.CellSize * j + offset.y + 0.7f);

				// The first cell of a new colour id creates that colour's block parent, named
				// after the id.
				if (colorList.IndexOf(matrix[i,j]) ==-1) {
					GameObject go = new GameObject(matrix[i,j].ToString()) ;
					go.transform.parent = root.transform;
					blocksList.Add(go);
					colorList.Add(matrix[i,j]);
					TweenId.Add(0);
				}

				Mini1010Cell cell = Instantiate(originalCell, transform);
				cell.gameObject.SetActive(true);
				cell.SetSprite(matrix[i,j]);
				cell.transform.localPosition = new Vector3(v.x, v.y, -0.05f);
				// Setting transform.parent keeps the world position, so each cell stays over its
				// matching nest while the block parent carries it.
				cell.transform.parent = blocksList[ colorList.IndexOf(matrix[i,j])].transform;
				cell.name = "Cell " +v.x +" " +v.y;

				// Every coloured cell gets a nest at the same x and y, so the finished picture
				// fills every nest exactly.
				GameObject n = Instantiate(nestCell, transform);
				n.SetActive(true);
				n.GetComponent<SpriteRenderer>().sprite = ScreenMosaics.Self.imagesCells[0];
				n.transform.localPosition = new Vector3(v.x, v.y, -0.01f);
				n.transform.parent = nest.transform;
				n.name = "Nest " +v.x +" " +v.y;
			}
		}

		for (int i = 0; i<blocksList.Count; ++i) {
			// Recentring first makes the block's position its middle. Tray slots then spread over
			// 5 units: with three blocks they fall at about -1.67, 0 and 1.67.
			BlockCentering(blocksList[i]);
			blocksPosList.Add(new Vector3(((-(blocksList.Count-1) * 0.5f) + i) * 5f/blocksList.Count, -1.45f, 0));
			blocksList[i].transform.localPosition = blocksPosList[i];

			BlockScale(blocksList[i], BlockScaleMin, 0);
			BlockLight(blocksList[i], false);
		}

		StartCoroutine(ScreenMosaics.Self.ShowHelp(2, 0.5f));
	}
	public void Open(Vector3 _start_pos = default(Vector3), Action _onClose = null, Action _onComplete = null) {
		// The board is built lazily, once, on the first Open.
		if (blocksList==null)
			StartEx();

		root.SetActive(true);

		startPos = _start_pos;
		OnClose = _onClose;
		OnComplete = _onComplete;

		// Grows root from zero scale at _start_pos up to full size at (0,0.2) while fading in.
		Tween.alphaBrute(gameObject, 0, 1, TimeOpen,0, LeanTweenType.easeInOutSine,LeanTweenType.once);
		root.transform.localScale = new Vector3(0,0,1);
		root.transform.position = startPos;
		Tween.scale(root, new Vector3(1,1,1), TimeOpen,0, LeanTweenType.easeOutBack,LeanTweenType.once);
		Tween.move(root,new Vector3(0, 0.2f), TimeOpen, 0f, LeanTweenType.easeOutBack);
	}
	private void Hide() {
		// Reverses Open, shrinking back to startPos, and deactivates the object only when the
		// scale tween ends.
		Tween.alphaBrute(gameObject, 1,0, TimeOpen,0, LeanTweenType.easeInOutSine,LeanTweenType.once);
		Tween.scale(root, new Vector3(0,0,1), TimeOpen,0, LeanTweenType.easeInOutSine,LeanTweenType.once, null, ()=> {
			gameObject.SetActive(false);
		});
		Tween.move(root, startPos, TimeOpen, 0f, LeanTweenType.easeInOutSine);
	}
	private void Close() {
		// The callback runs right away, while the hide animation is still playing.
		Hide();

		if (OnClose!=null)
			OnClose();
	}
	private void Complete() {
		Hide();

		if (OnComplete!=null)
			OnComplete();
	}

	private void Skip() {
		// Tells ScreenMosaics the game was skipped, then finishes as if completed.
		ScreenMosaics.Self.SetSkip();
		Complete();
	}

	/// <summary>
	/// Subtracts the centre of the cells' bounding box from each cell, so cells at x 1 and 3 end up
	/// at -1 and 1.
	/// </summary>
	private void BlockCentering(GameObject _block) {
		Mini1010Cell[] cells = _block.GetComponentsInChildren<Mini1010Cell>(true);

		Vector3 max = new Vector2(-100, -100);
		Vector3 min = new Vector2(100, 100);
		Vector3 v;

		for (int i = 0; i<cells.Length; ++i) {
			v = cells[i].transform.localPosition;
			if (v.x < min.x)
				min.x = v.x;
			if (v.x > max.x)
				max.x = v.x;
			if (v.y < min.y)
				min.y = v.y;
			if (v.y > max.y)
				max.y = v.y;
		}
		v = new Vector3((min.x+max.x)*0.5f, (min.y+max.y)*0.5f);
		for (int i = 0; i<cells.Length; ++i) {
			cells[i].transform.localPosition -= v;
		}
	}

	public void BlockScale(GameObject _block, float _scale, float _time) {
		int i = blocksList.IndexOf(_block);

		// TweenId keeps each block's last scale tween, so a new scale cancels the old one instead
		// of fighting it.
		Tween.cancel(TweenId[i]);
		TweenId[i] = Tween.scale(_block,new Vector3(_scale,_scale,1), _time).id ;
	}
	public void BlockLight(GameObject _block, bool _light) {
		Mini1010Cell[] cells = _block.GetComponentsInChildren<Mini1010Cell>(true);

		for (int i = 0; i<cells.Length; ++i) {
			cells[i].SetLight(_light);
		}
	}
	public void BlockSortingOrder(GameObject _block, int _order) {
		SpriteRenderer[] spr = _block.GetComponentsInChildren<SpriteRenderer>(true);

		for (int i = 0; i<spr.Length; ++i) {
			spr[i].sortingOrder = _order;
		}
	}
	/// <summary>
	/// Hover feedback: entering lifts, lights and enlarges the block to 0.7; leaving drops it back
	/// to 0.5 unlit.
	/// </summary>
	public void BlockEnter(GameObject _block, bool _enter) {
		if (_enter) {
			BlockSortingOrder(_block, Top);
			BlockLight(_block, true);
			BlockScale(_block, BlockScaleNorm, 0.075f);
		}
		else {
			BlockSortingOrder(_block, Bottom);
			BlockLight(_block, false);
			BlockScale(_block, BlockScaleMin, 0.075f);
		}

	}

	/// <summary>
	/// Frees every nest whose Block refers to this block, so it can be picked up from the grid.
	/// </summary>
	private void ClearNest(GameObject _block) {
		Mini1010Nest[] nests = nest.GetComponentsInChildren<Mini1010Nest>(true);

		foreach (Mini1010Nest n in nests) {
			if (n.Block==_block)
				n.Block = null;
		}
	}

	public void TakeActiveBlock(GameObject _block, Vector3 _pos) {
		blocksNested.Remove(_block);

		MousePos = Reg.Camera.ScreenToWorldPoint(Input.mousePosition);
	
		blockActive = _block;
		// The grab offset keeps the block under the same point of the cursor while dragging.
		offActive = MousePos - _pos;

		ClearNest(blockActive);
		BlockScale(blockActive, BlockScaleMax, 0.025f);
		BlockSortingOrder(blockActive, Top);
	}
	public void PutActiveBlock() {
		GameObject _block = blockActive;
		Mini1010Cell[] cells = _block.GetComponentsInChildren<Mini1010Cell>(true);

		// (123,456) is the value CheckOverlaps returns when no free nest is in reach. Every cell
		// must report the identical shift, so the block fits only when all its cells align with
		// free nests at once.
		Vector3 shift = cells[0].CheckOverlaps();
		bool good = shift != new Vector3(123,456);

		if (good) {
			for (int i = 1; i<cells.Length; ++i) {
				if (shift != cells[i].CheckOverlaps())
					good=false;
			}
		}

		if (good) {
			blocksNested.Add(_block);

			// The snap takes 0.5 seconds per unit of shift, and the nests are marked only after
			// the block lands.
			Tween.move(_block, _block.transform.position+shift,0.5f*Vector3.Distance(Vector3.zero, shift), 0f, LeanTweenType.easeInOutSine, null, ()=> {
				LandingInNest(_block);
			});
		}
		else {
			BlockScale(_block, BlockScaleNorm, 0.075f);
			// A rejected block slides back to its tray slot at 0.1 seconds per unit, and drops in
			// sorting order only when it arrives.
			Tween.moveLocal(_block, blocksPosList[blocksList.IndexOf(_block)],0.1f*Vector3.Distance(_block.transform.position, blocksPosList[blocksList.IndexOf(_block)]), 0f, LeanTweenType.linear, LeanTweenType.once, null, ()=> {
				BlockSortingOrder(_block, Bottom);
			});
		}

		// Clearing blockActive lets hover effects work on the other blocks again.
		blockActive = null;
	}
	public void Drag() {
		MousePos = Reg.Camera.ScreenToWorldPoint(Input.mousePosition);
		// The dragged block's z is set to 0.
		blockActive.transform.position = new Vector3(MousePos.x-offActive.x , MousePos.y-offActive.y);
	}

	/// <summary>
	/// Each cell marks the nests it overlaps. Completion is checked only after a landing.
	/// </summary>
	private void LandingInNest(GameObject _block) {
		Mini1010Cell[] cells = _block.GetComponentsInChildren<Mini1010Cell>(true);

		for (int i = 0; i<cells.Length; ++i) {
			cells[i].SetNest(_block);
		}

		BlockSortingOrder(_block, Bottom);

		if (IsFull())
			Complete();
	}

	/// <summary>
	/// True once no nest is empty; with no nests at all it is also true.
	/// </summary>
	private bool IsFull() {
		Mini1010Nest[] nests = nest.GetComponentsInChildren<Mini1010Nest>(true);

		foreach (Mini1010Nest n in nests) {
			if (n.Block==null)
				return false;
		}
		return true;
	}
}
