/*
 * Runs one level of a colour grid puzzle whose clues are run lengths. It reads the level matrix,
 * builds a grid of Cell objects with clue digits above each column and to the left of each row,
 * and turns straight mouse drags into lines of cells that are filled with the current colour or
 * marked. Each frame, Update calls OnUpdate, which is normally OnAction: it maps the pointer to a
 * cell, moves the crosshair markers and then handles button-down, button-up and the line preview,
 * in that order. A released line is opened cell by cell; each opened cell may pay out a pre-rolled
 * reward, and the column and row through it are rechecked so that finished clues get struck. When
 * every clue of the current colour is struck the colour panel advances, and after the last colour
 * a summary window scores stars from the mistakes. Buffs open cells through the same completion
 * checks, and much of the state lives in the static Reg and in singleton Self fields shared with
 * other screens.
 */
using System.Collections;
using System.Collections.Generic;
using Evberio.Painting;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Screen for a single level built on ScreenGame; Start and AfterShow finish by calling the base
/// versions, and the static Self lets buffs, cells and windows reach the live instance.
/// </summary>
public class ScreenMosaics : ScreenGame
{
	/// <summary>
	/// Used only when Reg.ScenePrev is null at Start, that is, when this scene runs with no
	/// previous scene; otherwise Reg.LevelCurrent is kept as it is.
	/// </summary>
	[SerializeField]
	private int LevelNum = 1;											//	Номер запускаемого уровня
	[SerializeField]
	private CellsField Field;
	[SerializeField]
	private Cell originalCell;											//	Шаблон ячейки матрицы
	[SerializeField]
	private TextMesh coinsLabel;
	[SerializeField]
	private FlyingTokenTrail TokenTrail;
	[SerializeField]
	private Mate Scales;
	[SerializeField]
	private SpriteButtonBuff[] Buffs;
	[SerializeField]
	private SpriteRenderer[] Markers;
	/// <summary>
	/// Only element zero needs to be set in the inspector: LevelCreate fills elements one to
	/// ChainMax-1 with copies of it, so the serialized array must hold at least ChainMax slots.
	/// </summary>
	[SerializeField]
	private Digit[] chain;												//	Гирлянда оценки выделения клеток
	/// <summary>
	/// Indexed by number. A clue with run length n shows element n, the preview digit for the i-th
	/// cell of a line shows element i+1, and element 21 is used for the question digit.
	/// </summary>
	[SerializeField]
	private Sprite[] chainDigit;										//	Спрайты цифр для гирлянды оценки выделения клеток
	public Sprite[] IconsBonuses;
	[HideInInspector]
	public Sprite[] imagesCells;
	/// <summary>
	/// Distance in world units between neighbouring cell centres. Cell positions, the mouse-to-cell
	/// mapping, the frame and the markers are all scaled from it.
	/// </summary>
	public static float CellSize = 0.4f;
	/// <summary>
	/// Coins added per coin token; AddCoins also animates the label from the old total to the new
	/// one by this amount.
	/// </summary>
	public static int CoinsInc = 10;
	private List<SpriteRenderer> ColorBacks;

	private SpriteRenderer[] FrameParts;

	/// <summary>
	/// Filled and sorted by LevelDataRead; AfterShow makes the first entry the active colour.
	/// </summary>
	private List<int> SceneColors = new List<int> ();					//	Список активных цветов
	private Renderer[] ShowMosaicsGroup;

	private Cell[,] Cells;												//	Двумерный массив игровой матрицы
	private Digit[][] DigitsCols;										//	Двумерный массив оценки по заданным столбцам
	private Digit[][] DigitsRows;										//	Двумерный массив оценки по заданным строкам

	private int CurrentColor = 0;										//	Текущий выбранный цвет

	/// <summary>
	/// Filled by SetColor with the digits that slide in or out on a colour switch, then read by the
	/// tween callbacks. Both lists are replaced on every switch.
	/// </summary>
	private List<Digit> Digits2Show;
	private List<Digit> Digits2Hide;
	/// <summary>
	/// Id of the running colour-switch tween, kept so that a quick second switch can cancel it
	/// before starting its own.
	/// </summary>
	private int IdColorActions;
	/// <summary>
	/// Gates OnAction and OpenSummary. It is false while AfterShow builds the level and again once
	/// a summary has opened, so the summary opens at most once.
	/// </summary>
	private bool Interactive = false;
	private bool HiddenCellsField = false;

	/// <summary>
	/// Set by OpenSummary; Close uses it to keep Reg.LevelCurrent as CalcResult left it.
	/// </summary>
	private bool IsFin = false;

	/// <summary>
	/// Set when a targeted buff is armed. RunBuffCalls fires the armed buff on the next left
	/// release and ClearBuffCalls disarms it.
	/// </summary>
	private bool BonusLight = false;
	private bool BonusHammer = false;
	private bool BonusArea = false;

	private GameObject Popup;

	/// <summary>
	/// Scratch list of candidate grid points, rebuilt by each buff that picks cells.
	/// </summary>
	private List<Point> Points;
	private MistakeCounter Mistakes;
	/// <summary>
	/// One reward code per cell of the matrix, consumed in opening order through CounterCells, so
	/// the n-th opened cell gets Rewards[n] wherever it lies.
	/// </summary>
	private int[] Rewards;
	private int CounterCells;
	/// <summary>
	/// Counters reported to the summary and achievements; Restart and AfterShow reset them to zero.
	/// </summary>
	private int CounterCoins;
	private int CounterHints;
	private int CounterMists;
	private int CounterSkip;

	/// <summary>
	/// True in the normal mode, where the left button fills and the right button marks. MouseSwitch
	/// toggles it; in the other mode the right button is ignored and a left line is opened as
	/// non-left.
	/// </summary>
	private bool MouseNormal;
	private bool LeftMousePressed = false;
	private bool RightMousePressed = false;
	private Point MousePoint;										//	Координаты указателя мыши
	/// <summary>
	/// Starts outside the grid so that the first processed frame counts as a pointer move and
	/// places the markers.
	/// </summary>
	private Point MousePointPrev = new Point(-7,-7);					//	Координаты указателя мыши на прошлом кадре
	private Transform[] MarkersTransform;
	private bool IsMarkersActive = true;
	private bool Cheater = false;

	private Cell ChainFirst;											//	Первая ячейка выделения линией
	private Cell ChainLast;												//	Последняя ячейка выделения линией
	private int ChainLength = 0;										//	Длина линии для выделения ячеек
	private int ChainMax = 20;											//	Максимальная длина линии для выделения ячеек
	/// <summary>
	/// -1 differs from every real length, so the first ShowChain call always redraws the preview.
	/// </summary>
	private int ChainLengthPrev = -1;
	/// <summary>
	/// World position of the centre of cell (0,0). Columns grow to the right by CellSize and rows
	/// grow downward.
	/// </summary>
	public float CellsOffX;											//	Смещение матрицы по X
	public float CellsOffY;											//	Смещение матрицы по Y
	/// <summary>
	/// Unit step of the current drag line: one of dx and dy is plus or minus one and the other is
	/// zero, or both are zero after BreakChain.
	/// </summary>
	private int dx;
	private int dy;
	private List<BuffDog> Dogs;
	private List<RocketTrail> Rockets;
	private BuffLight LightSpot;
	private DigitAttn DAttn;

	[HideInInspector]
	public static ScreenMosaics Self;
	/// <summary>
	/// Pool of token trail objects; FlyTokenTrail takes from it and adds a copy of the template
	/// when it is empty.
	/// </summary>
	public static Queue<FlyingTokenTrail> TokenTrails;						//	Список всплывающей оценки количества собранных бонусов

	/// <summary>
	/// Offset used for the widest layout, four 5-cell segments across and three down; AfterShow
	/// shifts it by one unit for each missing segment.
	/// </summary>
	private float CellsStartX = -3.97f;									//	Стартовое смещение матрицы по X
	private float CellsStartY = 2.12f;	

	/// <summary>
	/// Tints for the hammer strikes, picked by strike index, so a strike count of up to three has
	/// its own colour.
	/// </summary>
	private Color[] ColorsFlash = new Color[] {
		new Color(0f,0.7f,1f),
		new Color(1f,0,0.7f),
		new Color(0.2f,1f,0.2f),
	};
		
	private static System.Action cc;
	private static System.Action cd;

	/// <summary>
	/// Called by Update every frame. It starts as an empty action so that an Update before Start
	/// does nothing, and Start replaces it with OnAction plus, for the special player name,
	/// OnCheater.
	/// </summary>
	[HideInInspector]
	public System.Action OnUpdate = () => {};
	
	/// <summary>
	/// Neighbour offsets ordered by distance: the first five form a plus shape, the first nine a
	/// 3x3 block, and all thirteen add the cells two steps away along the axes. Buffs take a prefix
	/// of this list.
	/// </summary>
	private Point[] PointsAdd = {
		new Point (0, 0),
		new Point (0, 1),
		new Point (0, -1),
		new Point (1, 0),
		new Point (-1, 0),
		new Point (1, 1),
		new Point (1, -1),
		new Point (-1, 1),
		new Point (-1, -1),
		new Point (0, 2),
		new Point (0, -2),
		new Point (2, 0),
		new Point (-2, 0),
	};


	// *************** events ***************

	protected override void Start ()
	{
		// Set first so that objects created during this scene's setup can already reach the
		// instance.
		Self = this;

        Reg.PreCaching("ScreenMosaics");

		BackImage = GameObject.Find ("Back").GetComponent<SpriteRenderer> ();

		// With no previous scene the inspector level is used; when arriving from another scene the
		// background image is hidden.
		if (Reg.ScenePrev == null) {
			Reg.LevelCurrent = LevelNum;
		} else {
			BackImage.gameObject.SetActive (false);
		}

		// Must run before AfterShow, which sizes the frame, markers, cells and rewards from
		// Reg.Matrix_X and Reg.Matrix_Y set here.
		LevelDataRead (Reg.LevelCurrent);

		InitPanel ();

		// The queue is static, so it is recreated here to drop trails that belonged to an earlier
		// instance of the scene; the inspector trail is its first member.
		TokenTrails = new Queue<FlyingTokenTrail> ();
		TokenTrails.Enqueue (TokenTrail);

		FMessages.Enqueue (MessageFlying);

		OnUpdate = OnAction;

		if(Reg.PlayerName=="Cheater"){
			OnUpdate += OnCheater;
		}

		// Slides the buff panel in from x 6.82 to 4.82 over one second.
		var PanelBuffs = GameObject.Find ("PanelBuffs");
		PanelBuffs.transform.position = new Vector3(6.82f,-0.2f);
		Tween.move (PanelBuffs, new Vector3 (4.82f, -0.2f), 1f, 0, LeanTweenType.easeInOutSine);

		base.Start ();
	}

	/// <summary>
	/// Builds the whole level. Interactive stays false until every step has run, so OnAction
	/// ignores input in the meantime.
	/// </summary>
	protected override void AfterShow ()
	{
		Interactive = false;
		// Integer division, so the frame counts whole 5-cell segments; for example a 15x10 matrix
		// gives three segments across and two down.
		int segs_h = Reg.Matrix_X / 5;
		int segs_v = Reg.Matrix_Y / 5;
		for (int i = 0; i < 2; i++) {
			Markers[i].color = Color.clear;
		}
		Popup = GameObject.Find ("Popup");

		ChainFirst = ChainLast = null;
		ChainLength = 0;

		CounterCells 
		= CounterCoins 
		= CounterHints 
		= CounterMists 
		= CounterSkip 
		= 0;

		// Centres smaller fields: CellSize*2.5 is one unit, half the width of a 5-cell segment.
		// With three segments across, CellsOffX = -3.97 + 1 = -2.97; with two segments down,
		// CellsOffY = 2.12 - 1 = 1.12.
		CellsOffX = CellsStartX + CellSize * 2.5f * (4 - segs_h);
		CellsOffY = CellsStartY - CellSize * 2.5f * (3 - segs_v);

		Scales.transform.position = new Vector3 (CellsOffX - 0.93f, CellsOffY + 0.89f);

		CreateFrame (
			CellsOffX - CellSize / 2,
			CellsOffY + CellSize / 2,
			segs_h,
			segs_v
		);
			
		CreateMarkers ();

		// Runs while Cells is still null, so it only loads sprites and sets the cell sprite
		// indices; there are no cells to refresh yet.
		SetTiles ();		//	Устанавливаем внешний вид ячеек из внешнего пакета

		LevelCreate ();				//	Генерируем уровень

		// Rolled after the cells exist because its length is the cell count.
		CreateRewards ();

		// Sets the first sorted scene colour with _instant set; the tween in StartColorActions
		// places the clue digits for it.
		SetColor (SceneColors [0], true);

		ShowMosaics ();

		// Levels one and two open help pages zero and one after 0.75 seconds; higher levels show
		// none.
		var helpPage = Reg.LevelCurrent < 3 ? Reg.LevelCurrent - 1 : -1;
		if (helpPage >= 0)
			StartCoroutine (ShowHelp (helpPage, 0.75f));

		Interactive = true;

		base.AfterShow ();
	}

	/// <summary>
	/// Renders the camera named CameraZoom into the background sprite's texture and then shows the
	/// background in place of that camera; it returns without doing anything if no such camera
	/// exists.
	/// </summary>
	public void TakeScreenshot(){
		
		Camera screenCam = null;

		foreach (var cam in Camera.allCameras) {
			if (cam.name == "CameraZoom")
				screenCam = cam;
		}

		if (screenCam == null)
			return;

		int screenWidth = BackImage.sprite.texture.width;
		int screenHeight = BackImage.sprite.texture.height;

		// The capture keeps the UI camera's aspect at the texture's full height and is centred
		// horizontally. For example, a 2048x1024 texture with aspect 1.5 gives w = 1536 and start
		// = 256.
		int w = (int)(CameraUI.aspect * screenHeight);
		int start = (screenWidth - w)/2;

		RenderTexture screenTexture = new RenderTexture(w,screenHeight, 24);

		screenCam.targetTexture = screenTexture;
		// ReadPixels reads from RenderTexture.active, so the render target must be set active
		// before the read and released afterwards.
		RenderTexture.active = screenTexture;

		screenCam.Render();
		BackImage.sprite.texture.ReadPixels(new Rect(0, 0, w, screenHeight), start, 0);
		BackImage.sprite.texture.Apply();

		screenCam.targetTexture = null;
		RenderTexture.active = null;
		Object.Destroy (screenTexture);

		BackImage.gameObject.SetActive (true);
		screenCam.gameObject.SetActive (false);
	}

	/// <summary>
	/// Lays out the frame around the field from the child renderers of the Frame object. FrameParts
	/// is indexed by the order of the hierarchy, so reordering the children of Frame changes which
	/// piece each index moves.
	/// </summary>
	private void CreateFrame(float _off_x, float _off_y, float _segs_h, float _segs_v){
		ColorBacks = new List<SpriteRenderer> ();
		GameObject frame = GameObject.Find("Frame");
		FrameParts = frame.GetComponentsInChildren<SpriteRenderer>();

		frame.transform.position = new Vector3(_off_x, _off_y, 0.1f);
		FrameParts[8].transform.localScale = new Vector3(_segs_h, 1f, 1 );
		FrameParts[9].transform.localScale = new Vector3(_segs_h, 1f, 1 );
		FrameParts[10].transform.localScale = new Vector3(1,_segs_v);
		FrameParts[11].transform.localScale = new Vector3(1,_segs_v);

		// Moves the copies of the edge and corner pieces to the bottom and right edges, five cells
		// per segment away from the top-left corner.
		FrameParts[9].transform.localPosition = new Vector3(0, -_segs_v * CellSize * 5);
		FrameParts[11].transform.localPosition = new Vector3(_segs_h * CellSize * 5, 0);
		FrameParts[13].transform.localPosition = new Vector3(_segs_h * CellSize * 5, 0);
		FrameParts[14].transform.localPosition = new Vector3(0, -_segs_v * CellSize * 5);
		FrameParts[15].transform.localPosition = new Vector3(_segs_h * CellSize * 5, -_segs_v * CellSize * 5);

		FrameParts[0].transform.localScale = new Vector3(_segs_h * 5, 1f, 1);
		FrameParts[1].transform.localScale = new Vector3(_segs_v * 5, 1f, 1);

		// Only these two pieces are tinted toward the panel colour on each colour switch.
		ColorBacks.Add (FrameParts [0]);
		ColorBacks.Add (FrameParts [1]);

		// One tick per segment at every five cells, for example at 2, 4 and 6 units for three
		// segments. Grid lines and separators go only between segments, and the first line reuses
		// the template piece instead of a copy.
		for (int i = 0; i < _segs_h; i++) {
			SpriteRenderer tick = Instantiate(FrameParts[6], FrameParts[6].transform.parent);
			tick.transform.localPosition = new Vector2((i+1) * 5 * CellSize,0);
			if (i != _segs_h-1) {
				SpriteRenderer line = i == 0 ? FrameParts [4] : Instantiate (FrameParts [4], FrameParts [4].transform.parent);
				line.transform.localPosition = tick.transform.localPosition;
				line.transform.localScale = new Vector3 (_segs_v * 5, 1f);
				SpriteRenderer separator = Instantiate (FrameParts [2], FrameParts [0].transform.parent);
				separator.transform.localPosition = tick.transform.localPosition;
			}
		}

		for (int j = 0; j < _segs_v; j++) {
			SpriteRenderer tick = Instantiate (FrameParts [7], FrameParts [7].transform.parent);
			tick.transform.localPosition = new Vector2(0, -(j+1) *CellSize*5);
			if (j != _segs_v-1) {
				SpriteRenderer line = j == 0 ? FrameParts [5] : Instantiate (FrameParts [5], FrameParts [5].transform.parent);
				line.transform.localPosition = tick.transform.localPosition;
				line.transform.localScale = new Vector3 (_segs_h*5, 1f);
				SpriteRenderer separator = Instantiate (FrameParts [3], FrameParts [3].transform.parent);
				// The row separator is placed two units below its tick.
				separator.transform.localPosition = tick.transform.localPosition - new Vector3(0,2);
			}
		}
	}

	/// <summary>
	/// Places every marker at the top-left corner of the field. The first two get the fixed length
	/// _h, the next two span the full matrix height and width, and OnAction moves them to the
	/// hovered column and row.
	/// </summary>
	private void CreateMarkers(){
		float _h = 3.45f;
		MarkersTransform = new Transform[Markers.Length];
		for (int i = 0; i < Markers.Length; i++) {
			MarkersTransform [i] = Markers [i].transform;
			MarkersTransform[i].position = new Vector3(CellsOffX - CellSize/2, CellsOffY + CellSize/2, 1);
		}
		MarkersTransform [0].localScale = new Vector3 (1, _h,1);
		MarkersTransform[1].localScale = new Vector3(_h, 1,1);
		MarkersTransform[2].localScale = new Vector3(1, Reg.Matrix_Y, 1);
		MarkersTransform[3].localScale = new Vector3(Reg.Matrix_X, 1, 1);
	}

	/// <summary>
	/// Pre-rolls the reward of each opening step. Each reward type has its own interval and starts
	/// half an interval in; at every index only the first due type in the fixed priority order
	/// pays, and any other due type waits for a later index.
	/// </summary>
	private void CreateRewards(){
		int[] intervals = new int[6]
		{
			19,5,16,22,28,34
		};

		int[] nextAt = new int[6];
		for (int i = 0; i < nextAt.Length; i++)
			nextAt [i] = intervals [i] / 2;

		Rewards = new int[Reg.Matrix_X * Reg.Matrix_Y];
		for (int i = 0; i < Rewards.Length; i++) {
			Rewards [i] = 0;
			// Rewards of type 5 repeat every five steps and win every tie. Tracing from nextAt =
			// {9,2,8,11,14,17}: index 2 gets 5, index 7 gets 5, index 8 gets 4, index 9 gets 6,
			// index 11 gets 3, index 12 gets 5, index 14 gets 2, index 17 gets 5, and the type 1
			// due at 17 slips to 18.
			if (i >= nextAt [1]) {
				nextAt [1] = intervals [1] + i;
				Rewards [i] = 5;
				continue;
			}
			if (i >= nextAt [5]) {
				// MyRandom(2) adds zero or one step of jitter to the next due index of this type.
				nextAt [5] = intervals [5] + MyRandom (2) + i;
				Rewards [i] = 1;
				continue;
			}
			if (i >= nextAt [4]) {
				nextAt [4] = intervals [4] + MyRandom (2) + i;
				Rewards [i] = 2;
				continue;
			}
			if (i >= nextAt [3]) {
				nextAt [3] = intervals [3] + MyRandom (2) + i;
				Rewards [i] = 3;
				continue;
			}
			if (i >= nextAt [2]) {
				nextAt [2] = intervals [2] + i;
				Rewards [i] = 4;
				continue;
			}
			if (i >= nextAt [0]) {
				nextAt [0] = intervals [0] + MyRandom (2) + i;
				Rewards [i] = 6;
				continue;
			}
		}
	}

	private void InitPanel()
	{
		MouseNormal = true;
		ButtonColorPanel.Self.Init ();

		Mistakes = GetComponentInChildren<MistakeCounter> ();
		// The number passed grows with the fourth upgrade level, starting at four.
		Mistakes.Init (Reg.Upgrades[3]+4);

		SetCoins (CounterCoins);

		// Every buff starts in the state set by Go, and in expert mode each then also gets
		// Recharge.
		foreach (var buff in Buffs) {
			buff.Go ();
			if (Reg.ExpertMode)
				buff.Recharge ();
		}

		GameTimer.Start ();
	}

	/// <summary>
	/// Fades in every renderer under the field. Element zero is left out of the zero alpha call and
	/// the tween runs from zero to one.
	/// </summary>
	private void ShowMosaics()
	{
		ShowMosaicsGroup = Field.GetComponentsInChildren<Renderer> ();

		SetAlphaEx(0, 1);
		Tween.value (0, 1, 0.75f, LeanTweenType.easeInOutSine, (float alpha) => SetAlphaEx(alpha, 0));
	}

	private void HideCellsField(){
		if (HiddenCellsField)
			return;
	}

	/// <summary>
	/// Scales alpha by each renderer's AlphaBase value when one is present, so parts with a lower
	/// base alpha keep that ratio during the fade; otherwise sprites and text meshes get the plain
	/// value.
	/// </summary>
	private void SetAlphaEx(float _alpha, int _first){
		for (int i = _first; i < ShowMosaicsGroup.Length; i++) {
			var rend = ShowMosaicsGroup [i];
			if (rend.GetComponent<AlphaBase> () != null) {
				Tween.SetAlpha (rend.gameObject, _alpha * rend.GetComponent<AlphaBase> ().alpha);
				continue;
			} else if (rend.GetComponent<SpriteRenderer> () != null) {
				Tween.SetAlpha (rend.gameObject, _alpha);
				continue;
			} else if (rend.GetComponent<TextMesh> () != null) {
				Tween.SetAlphaText (rend.gameObject, _alpha);
				continue;
			}
		}
	}
		
	/// <summary>
	/// Pressing the second button while the first is held cancels the line. The right button is
	/// disarmed buffs first and only starts a line in the normal mode.
	/// </summary>
	private void CheckMouseDown(){
		if (Input.GetMouseButtonDown (0)) {
			if (RightMousePressed) {
				BreakChain ();
			} else {
				LeftMousePressed = true;
				ChainFirst = Cells [MousePoint.x, MousePoint.y];
			}
		}
		if (Input.GetMouseButtonDown (1)) {
			ClearBuffCalls ();
			if (LeftMousePressed) {
				BreakChain ();
			} else if (MouseNormal) {
				RightMousePressed = true;
				ChainFirst = Cells [MousePoint.x, MousePoint.y];
			}
		}
	}

	private void CheckMouseUp(){
		// The && short-circuits, so RunBuffCalls runs only on a left release. An armed buff then
		// fires at the cursor instead of opening the line, and otherwise the buff state is
		// cleared.
		if (Input.GetMouseButtonUp (0) && !RunBuffCalls ()) {
			if (LeftMousePressed) {
				if (ChainLength == 0)
					Reg.PlaySound ("snd_click");
				// A click without dragging has ChainLength 0 and still opens the pressed cell,
				// since OpenChain covers indexes zero through the length.
				StartCoroutine (OpenChain (ChainFirst.x, ChainFirst.y, dx, dy, ChainLength, (LeftMousePressed && MouseNormal)));
				HideChain ();
			}
			LeftMousePressed = false;
		}
		if (Input.GetMouseButtonUp (1)  && MouseNormal) {
			if (RightMousePressed) {
				if (ChainLength == 0)
					Reg.PlaySound ("snd_click");
				// In this branch LeftMousePressed is false, because pressing left while right is
				// held breaks the chain, so the line is opened as non-left.
				StartCoroutine (OpenChain (ChainFirst.x, ChainFirst.y, dx, dy, ChainLength, LeftMousePressed));
				HideChain ();
			}
			RightMousePressed = false;
		}
	}

	// *************** init ***************

	private void LevelDataRead(int _num){
		// Config reads the level file into Config.Matrix and Config.SceneColors, which are copied
		// into shared state here.
		Config.ReadLevelTmx (_num);

		Reg.Matrix = Config.Matrix;
		SceneColors = Config.SceneColors;

		// GetUpperBound gives the last index, so one is added to get the size of each dimension;
		// dimension 0 is columns and dimension 1 is rows.
		Reg.Matrix_X = Reg.Matrix.GetUpperBound(0)+1;
		Reg.Matrix_Y = Reg.Matrix.GetUpperBound(1)+1;

		SceneColors.Sort();
	}

	/// <summary>
	/// Builds the cell grid, the clue digits for every column and row, and the pool of line preview
	/// digits, then marks one random clue as the question.
	/// </summary>
	private void LevelCreate()
	{
		Cells = new Cell[Reg.Matrix_X, Reg.Matrix_Y];

		DigitsCols = new Digit[Reg.Matrix_X][];
		DigitsRows = new Digit[Reg.Matrix_Y][];

		for (int i = 0; i < Reg.Matrix_X; i++)
		{
			for (int j = 0; j < Reg.Matrix_Y; j++)
			{
				Cell cell = Instantiate(originalCell, originalCell.transform.parent);

				cell.SetCell (i, j, Reg.Matrix[i, j]);

				float offsetX = CellSize * i + CellsOffX;
				float offsetY = -CellSize * j + CellsOffY;
				// Both the transform and the cell's own position field are set; later code reads
				// cell.position for effects and tokens.
				cell.transform.position = cell.position = new Vector2 (offsetX, offsetY);

				Cells[i, j] = cell;
			}
		}

		// *** Digits ***

		for (int i = 0; i < DigitsCols.Length; i++) {
			List<Vector2> Digits = GetDigitsCol (i);
			DigitsCols[i] = new Digit[Digits.Count];
			for (int j = 0; j < Digits.Count; j++) {
				DigitsCols[i][j] = Instantiate(chain[0], chain[0].transform.parent);
				DigitsCols[i][j].SetPos (CellsOffX + i * CellSize, CellsOffY + CellSize);
				DigitsCols[i][j].SetColor ((int)Digits[j].x);
				DigitsCols[i][j].SetAlpha (0);
				// The sprite index is the run length, so chainDigit must hold an entry for the
				// longest run in any line.
				DigitsCols[i][j].SetSprite (chainDigit [(int)Digits [j].y]);
				DigitsCols[i][j].SetActive(false);
			}
		}

		for (int i = 0; i < DigitsRows.Length; i++) {
			List<Vector2> Digits = GetDigitsRow (i);
			DigitsRows[i] = new Digit[Digits.Count];
			for (int j = 0; j < Digits.Count; j++) {
				DigitsRows[i][j] = Instantiate(chain[0], chain[0].transform.parent);
				DigitsRows[i][j].SetPos (CellsOffX - CellSize, CellsOffY - i * CellSize);
				DigitsRows[i][j].SetColor ((int)Digits[j].x);
				DigitsRows[i][j].SetAlpha (0);
				DigitsRows[i][j].SetSprite (chainDigit [(int)Digits [j].y]);
				DigitsRows[i][j].SetActive(false);
			}
		}

		// Digits

		for (int i = 1; i < ChainMax; i++) {
			chain [i] = Instantiate(chain[0], chain[0].transform.parent);
		}
			
		// Picks columns or rows at random, then a random line and clue. The pick repeats until it
		// lands on a line that has at least one clue.
		bool inCols = Reg.Rand (2) == 0;
		bool retry = true;
		while (retry) {
			retry = false;
			if (inCols) {
				int line = Reg.Rand (DigitsCols.Length);
				int digitIndex = Reg.Rand (GetDigitsCol(line).Count);
				if (DigitsCols [line].Length == 0 || DigitsCols [line] [digitIndex] == null) {
					retry = true;
				} else {
					SetQuestion (DigitsCols [line] [digitIndex]);
				}
					
			} else {
				int line = Reg.Rand (DigitsRows.Length);
				int digitIndex = Reg.Rand (GetDigitsRow(line).Count);
				if (DigitsRows [line].Length == 0 || DigitsRows [line] [digitIndex] == null) {
					retry = true;
				} else {
					SetQuestion (DigitsRows [line] [digitIndex]);
				}
			}
		}
	}

	/// <summary>
	/// Moves the single DigitAttn object under the chosen digit, so only one question can be shown
	/// at a time.
	/// </summary>
	public void SetQuestion(Digit _digit){
		DAttn = GetComponentInChildren<DigitAttn> (true);
		DAttn.transform.parent = _digit.transform;
		DAttn.transform.localPosition = Vector3.zero;
		_digit.SetQuestion (chainDigit [21], DAttn);
	}

	/// <summary>
	/// Uses the digit DAttn is attached to, so SetQuestion must have run first.
	/// </summary>
	public void RemoveQuestion(){
		ParticlesSplash (DAttn.transform.position);
		ParticlesFireRing (DAttn.transform.position);

		var _parent = DAttn.transform.parent.gameObject;
		Tween.scale (_parent, new Vector3 (1.4f, 1.4f), 0.5f).setOnComplete (() => {
			Tween.scale (_parent, new Vector3 (1, 1), 1.25f).setEaseOutElastic ();
		});

		DAttn.Disable ();
		Reg.PlaySound ("snd_token");
	}

	/// <summary>
	/// Lists the runs of one column from the bottom row upward as (colour, length) pairs, leaving
	/// out colour 0. For bottom-to-top values 2,2,0,3,3 it returns (2,2) and (3,2).
	/// </summary>
	private List<Vector2> GetDigitsCol(int _x){
		var digits = new List<Vector2> ();
		int count = 0;
		int currColor = 0;
		for (int y = Reg.Matrix_Y - 1; y >= 0; y--) {
			count++;
			// The count is reset on the first cell of a run, and that cell is only counted on the
			// next step, so each reported count still equals the run length; the final run gets
			// its missing one through ++count.
			if (currColor != Reg.Matrix [_x, y]) {
				if (currColor != 0) {
					digits.Add (new Vector2 (currColor, count));
				}
				currColor = Reg.Matrix [_x, y];
				count = 0;
			}
		}
		if (currColor != 0) {
			digits.Add (new Vector2 (currColor, ++count));
		}
		return digits;
	}

	/// <summary>
	/// Does the same for one row, scanning from the rightmost column leftward, so the first pair
	/// belongs to the rightmost run.
	/// </summary>
	private List<Vector2> GetDigitsRow(int _y){
		var digits = new List<Vector2> ();
		int count = 0;
		int currColor = 0;
		for (int x = Reg.Matrix_X - 1; x >= 0; x--) {
			count++;
			if (currColor != Reg.Matrix [x, _y]) {
				if (currColor != 0) {
					digits.Add (new Vector2 (currColor, count));
				}
				currColor = Reg.Matrix [x, _y];
				count = 0;
			}
		}
		if (currColor != 0) {
			digits.Add (new Vector2 (currColor, ++count));
		}
		return digits;
	}

	// *************** actions ***************

	private bool IsCursorOut(){
		if (MousePoint.x < 0 || MousePoint.y < 0 || MousePoint.x >= Reg.Matrix_X || MousePoint.y >= Reg.Matrix_Y) {
			return true;
		}
		return false;
	}

	// ******************************
	// 	ShowChain

	private void ShowChain(){
		// Only draws while a line is in progress.
		if (!LeftMousePressed && !RightMousePressed)
			return;

		dx = 0;
		dy = 0;

		// The caller only reaches this with the cursor inside the grid, so the index is valid.
		ChainLast = Cells[MousePoint.x, MousePoint.y];

		if (ChainFirst != null && ChainLast != null) {
			// The same cell counts as vertical with length 0. A cursor that leaves both the row
			// and the column of the start cell cancels the line.
			if (ChainFirst.x == ChainLast.x) {
				ChainLength = ChainLast.y - ChainFirst.y;
				if(ChainLength>0){
					dy = 1;
				}else{
					dy = -1;
				}
			} else if (ChainFirst.y == ChainLast.y) {
				ChainLength = ChainLast.x - ChainFirst.x;
				if(ChainLength>0){
					dx = 1;
				}else{
					dx = -1;
				}
			} else {
				BreakChain ();
			}
		}

		ChainLength = Mathf.Abs (ChainLength);

		// Redraws only when the length changes. The digit for step i shows i+1, so a line over
		// three cells reads 1, 2, 3.
		if (ChainLengthPrev != ChainLength) {
			ChainLengthPrev = ChainLength;
			if (ChainLength == 0) {
				chain [0].SetActive (false);
				chain [1].SetActive (false);
			} else {
				Reg.PlaySound ("snd_click_cell");
				for (int i = 0; i < chain.Length; i++) {
					if (i <= ChainLength) {
						SetChainPos (i, ChainFirst.x + i * dx, ChainFirst.y + i * dy);
						// Colour 0 is used when the line marks instead of filling.
						chain[i].SetColor ((LeftMousePressed && MouseNormal) ? CurrentColor : 0);
						chain [i].SetActive (true);
					} else {
						chain [i].SetActive (false);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Resets all line state, including both pressed flags, so the release that follows opens
	/// nothing.
	/// </summary>
	private void BreakChain(){
		ChainFirst = ChainLast = null;
		ChainLength = dx = dy = 0;

		LeftMousePressed = false;
		RightMousePressed = false;

		HideChain ();
	}

	private void HideChain(int length=0){
		for (int i = 0; i < chain.Length; i++) {
			chain [i].SetActive (false);
		}
	}

	// 	Управление выделением линией
	// ******************************

	// ******************************
	// 	OpenChain

	private IEnumerator OpenChain(int _x, int _y, int _dx, int _dy, int _length, bool _is_left){

		// Opens one cell every 0.015 seconds, checking the column and row through each cell as it
		// goes; the colour completion check runs once, after the whole line.
		for (int i = 0; i <= _length; i++) {
			int col = _x + i * _dx;
			int row = _y + i * _dy;

			CheckClick (col, row, _is_left, false);
			CheckCompleteCross (col, row);

			if (i <= _length) {
				yield return new WaitForSeconds (0.015f);
			}
		}
		if (IsColorComplete ()){
			SetNextColor ();
		}
	}

	// 	Управление заливкой при выделении линией
	// ******************************

	private void CheckClick(int _col, int _row, bool _is_left, bool _play_sound){
		// Cells[_col,_row].OpenCell decides the outcome. Only a positive result consumes the next
		// pre-rolled reward, and CounterCells stops at the cell count, so rewards never run past
		// the array.
		int cell_state = Cells[_col, _row].OpenCell (CurrentColor, _is_left);
		if (cell_state > 0 && CounterCells < Rewards.Length) {
			// Reward codes map to tokens as follows: 1 to 4 give tokens 3 to 0 for buffs, 5 gives
			// a coin only on a left action and is used up either way, and 6 shows one of the
			// CATCH1 to CATCH10 messages.
			switch (Rewards [CounterCells++]) {
			case 1:
				AddToken (Cells[_col, _row].position, 3);
				break;
			case 2:
				AddToken (Cells[_col, _row].position, 2);
				break;
			case 3:
				AddToken (Cells[_col, _row].position,1);
				break;
			case 4:
				AddToken (Cells[_col, _row].position, 0);
				break;
			case 5:
				if(_is_left)
					AddToken(Cells[_col, _row].position, 4);
				break;
			case 6:
				Message (Cells[_col, _row].position.x, Cells[_col, _row].position.y+0.2f, Loc.GetString ("CATCH" + (1+MyRandom(10))), false, FlyingMessage.Size.Nrm);
				break;
			}
		}
	}

	/// <summary>
	/// Applies the current colour sprite with the flag set to every unopened cell of a finished
	/// column; the row version does the same across a row.
	/// </summary>
	private void FillCompletedCol(int _col){
		for (int i = 0; i < Reg.Matrix_Y; i++) {
			var cell = Cells [_col, i];
			if (!cell.IsOpened) {
				cell.SetSpriteByColorId (CurrentColor, true);
			}
		}
	}

	private void FillCompletedRow(int _row){
		for (int i = 0; i < Reg.Matrix_X; i++) {
			var cell = Cells [i, _row];
			if (!cell.IsOpened) {
				cell.SetSpriteByColorId (CurrentColor, true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the column's runs from the live cells as (colour, length, opened count), from the
	/// bottom upward in the same order as GetDigitsCol, so index i matches DigitsCols[_col][i]. The
	/// column is complete when every run of the current colour is fully opened.
	/// </summary>
	private bool StrikeDigitsAndCheckCompleteCol(int _col){
		var countsRight = new List<Vector3> ();
		int currCount = 0;
		int opened = 0;
		bool completed = true;
		for (int y = Reg.Matrix_Y - 1; y > 0; y--) {
			currCount++;
			if (Cells [_col, y].IsOpened) {
				opened++;
			}
			// A run ends at cell y when the cell above it differs. Cell 0 has nothing above it and
			// is closed separately after the loop.
			if (Cells [_col, y].ColorId != Cells [_col, y - 1].ColorId) {
				if (Cells [_col, y].ColorId != 0) {
					countsRight.Add (new Vector3 (Cells [_col, y].ColorId, currCount, opened));
				}
				currCount = opened = 0;
			}
		}
		if (Cells [_col, 0].ColorId != 0) {
			currCount++;
			if (Cells [_col, 0].IsOpened) {
				opened++;
			}
			countsRight.Add (new Vector3 (Cells [_col, 0].ColorId, currCount, opened));
		}

		for (int i = 0; i < countsRight.Count; i++) {
			var _currCountRight = countsRight [i];
			if (_currCountRight.x == CurrentColor) {
				// Normal mode strikes each finished run of the current colour as soon as it is
				// done; expert mode strikes them only when all of them are done.
				if (_currCountRight.y == _currCountRight.z) {
					if (!Reg.ExpertMode)
						DigitsCols [_col] [i].SetStrike (true);
				} else {
					completed = false;
				}
			}
		}
		if (completed && Reg.ExpertMode) {
			for (int i = 0; i < countsRight.Count; i++) {
				if (countsRight [i].x == CurrentColor)
					DigitsCols [_col] [i].SetStrike (true);
			}
		}
		return completed;
	}

	/// <summary>
	/// Does the same for a row, scanning from the right so that index i matches
	/// DigitsRows[_row][i].
	/// </summary>
	private bool StrikeDigitsAndCheckCompleteRow(int _row){
		var countsRight = new List<Vector3> ();
		int currCount = 0;
		int opened = 0;
		bool completed = true;
		for (int x = Reg.Matrix_X - 1; x > 0; x--) {
			currCount++;
			if (Cells [x, _row].IsOpened) {
				opened++;
			}
			if (Cells [x, _row].ColorId != Cells [x - 1, _row].ColorId) {
				if (Cells [x, _row].ColorId != 0) {
					countsRight.Add (new Vector3 (Cells [x, _row].ColorId, currCount, opened));
				}
				currCount = opened = 0;
			}
		}
		if (Cells [0, _row].ColorId != 0) {
			currCount++;
			if (Cells [0, _row].IsOpened) {
				opened++;
			}
			countsRight.Add (new Vector3 (Cells [0, _row].ColorId, currCount, opened));
		}

		for (int i = 0; i < countsRight.Count; i++) {
			var _currCountRight = countsRight [i];
			if (_currCountRight.x == CurrentColor) {
				if (_currCountRight.y == _currCountRight.z) {
					if (!Reg.ExpertMode)
						DigitsRows [_row] [i].SetStrike (true);
				} else {
					completed = false;
				}
			}
		}
		if (completed && Reg.ExpertMode) {
			for (int i = 0; i < countsRight.Count; i++) {
				if (countsRight [i].x == CurrentColor) 
					DigitsRows [_row] [i].SetStrike (true);
			}
		}
		return completed;
	}

	private void SetMarkersActive(bool _act){
		IsMarkersActive = _act;
		for (int i = 0; i < 5; i++) {
			Markers [i].gameObject.SetActive (_act);
		}
	}

	/// <summary>
	/// Both checks run before either fill, so every strike is based on the opened state before the
	/// fills.
	/// </summary>
	private void CheckCompleteCross(int _col, int _row){
		bool is_col_complete = StrikeDigitsAndCheckCompleteCol (_col);
		bool is_row_complete = StrikeDigitsAndCheckCompleteRow (_row);
		if (is_col_complete) {
			FillCompletedCol (_col);
		}
		if (is_row_complete) {
			FillCompletedRow (_row);
		}
	}

	/// <summary>
	/// True when no clue of the current colour is left unstruck, including the case where no line
	/// has that colour.
	/// </summary>
	private bool IsColorComplete(){
		foreach (var cols in DigitsCols) {
			foreach (var digit in cols) {
				if (digit.ColorIndex == CurrentColor && !digit.IsStriked) {
					return false;
				}						
			}
		}
		foreach (var rows in DigitsRows) {
			foreach (var digit in rows) {
				if (digit.ColorIndex == CurrentColor && !digit.IsStriked) {
					return false;
				}						
			}
		}
		return true;
	}

	/// <summary>
	/// Places preview digit _id over grid cell (_x,_y) and shows the number _id+1.
	/// </summary>
	private void SetChainPos(int _id, float _x, float _y){
		chain[_id].GetComponent<SpriteRenderer>().sprite = chainDigit[_id+1];
		chain [_id].transform.position = new Vector3 (CellsOffX + CellSize * _x, CellsOffY - CellSize * _y, 1);
	}

	public int ColorsCount{
		get{ return SceneColors.Count; }
	}

	/// <summary>
	/// Switches the active colour unless it is already active; _restart forces the switch. Digits
	/// of the new colour are stacked beside their line, visible digits of other colours slide back
	/// to the edge of the field, and unopened cells are resprited.
	/// </summary>
	public void SetColor(int _color, bool _instant=false, bool _restart=false){
		if (CurrentColor == _color && !_restart)
			return;

		List<int> ColsNull = new List<int> ();
		List<int> RowsNull = new List<int> ();
		Digits2Show = new List<Digit>();
		Digits2Hide = new List<Digit>();

		CurrentColor = _color;

		int found = 0;
		for (int i = 0; i < DigitsCols.Length; i++) {
			foreach (var digit in DigitsCols[i]) {
				if (digit.ColorIndex == CurrentColor) {
					found++;
					digit.StartPos = digit.transform.position;
					// Column clues stack upward from the field in list order, so the bottom run
					// sits nearest to the field. The first is at CellsOffY+0.43 and the second at
					// CellsOffY+0.69.
					digit.NextPos = new Vector3(digit.BaseX, CellsOffY+found*0.26f+0.17f);
					Digits2Show.Add (digit);
				}else if(digit.gameObject.activeSelf){
					digit.StartPos = digit.transform.position;
					digit.NextPos = new Vector3(digit.BaseX, CellsOffY + CellSize);
					Digits2Hide.Add (digit);
				}
			}
			// Columns and rows with no clue of this colour are collected so that their unopened
			// cells get the same flagged sprite as a finished line.
			if (found == 0)
				ColsNull.Add (i);
			found = 0;
		}
		for (int i = 0; i < DigitsRows.Length; i++) {
			foreach (var digit in DigitsRows[i]) {
				if (digit.ColorIndex == CurrentColor) {
					found++;
					digit.StartPos = digit.transform.position;
					// Row clues stack leftward, 0.42 left of the field for the first and 0.21
					// further for each one after it.
					digit.NextPos = new Vector3(CellsOffX-found*0.21f-0.21f, digit.BaseY);
					Digits2Show.Add (digit);
				}else if(digit.gameObject.activeSelf){
					digit.StartPos = digit.transform.position;
					digit.NextPos = new Vector3(CellsOffX - CellSize, digit.BaseY);
					Digits2Hide.Add (digit);
				}
			}
			if (found == 0)
				RowsNull.Add (i);
			found = 0;
		}

		foreach (Cell cell in Cells) {
			if(!cell.IsOpened)
				cell.SetSpriteByColorId (CurrentColor, ColsNull.IndexOf(cell.x) != -1 || RowsNull.IndexOf(cell.y) != -1);
		}

		StartColorActions ();
	}

	/// <summary>
	/// Makes incoming digits visible before the tween so they can fade in; outgoing ones are
	/// deactivated only when the tween ends. Cancelling the earlier tween stops two switches from
	/// moving the same digits at once.
	/// </summary>
	private void StartColorActions () {
		float t = Reg.WheelDuration * 0.1f;
		foreach (Digit digit in Digits2Show) {
			digit.SetActive (true);
			digit.SetActiveGlow (true);
		}

		Tween.cancel (IdColorActions);
		IdColorActions = Tween.value(0, 1, t, LeanTweenType.linear, SetColorActions, EndColorActions).id;

		foreach (Digit digit in Digits2Hide) {
			digit.SetActiveGlow (false);
		}
	}

	private void EndColorActions () {
		foreach (Digit digit in Digits2Hide) {
			digit.SetActive (false);
		}
	}

	/// <summary>
	/// Digits move linearly from StartPos to NextPos. The markers and the frame backs are instead
	/// moved by a share of their remaining gap to the colour's tint, a share that grows with the
	/// progress to one half, so they ease toward the tint over the callbacks.
	/// </summary>
	private void SetColorActions (float _value) {
		float t = _value * 0.5f;
		foreach (Digit digit in Digits2Show) {
			digit.SetAlpha (_value);
			digit.transform.position = digit.StartPos + (digit.NextPos - digit.StartPos) * _value;
		}
		foreach (Digit digit in Digits2Hide) {
			digit.SetAlpha (1 - _value);
			digit.transform.position = digit.StartPos + (digit.NextPos - digit.StartPos) * _value;
		}
		for (int i = 0; i < 2; i++) {
			Markers [i].color += ((Var.ColorAlpha(Var.ColorsD[CurrentColor], 255)) - Markers[i].color) * t;
		}
		for (int i = 0; i < ColorBacks.Count; i++) {
			ColorBacks[i].color += (Var.ColorAlpha(Var.ColorsPanel [CurrentColor], 255) - ColorBacks[i].color) * t;
		}
		Markers [4].color += ((Var.ColorAlpha(Var.Colors [CurrentColor], 255)) - Markers [4].color) * t;
	}
		
	/// <summary>
	/// PressedNextButton reports whether the colour panel moved on. If it did not, this was the
	/// last colour and the level ends, scored with cheat mode if Cheater is set.
	/// </summary>
	private void SetNextColor(){
		if (ButtonColorPanel.Self.PressedNextButton (CurrentColor)) {
			Message (0, 0, Loc.GetString ("COMPLETE_COLOR"), false, FlyingMessage.Size.Big);
			Reg.PlaySound ("snd_token");
		} else {
			Message (0, 0, Loc.GetString ("COMPLETE_LEVEL"), false, FlyingMessage.Size.Big);
			OpenSummary (Cheater);
		}
	}

	private void FlyTokenTrail(Vector2 _src, GameObject _dest, int _sprite_id, System.Action _action){
		if (TokenTrails == null || TokenTrails.Count == 0)
			TokenTrails.Enqueue (Instantiate (TokenTrail, TokenTrail.transform.parent));
		TokenTrails.Dequeue ().Go (_src, _dest, _sprite_id, _action);
	}

	/// <summary>
	/// Token types 0 to 3 fly to the matching buff button and charge it when they arrive. Type 4
	/// flies to the coin label and adds coins, and type 5 flies there with no action.
	/// </summary>
	private void AddToken(Vector2 _pos, int _type){
		System.Action[] actions = new System.Action[] {
			() => Buffs[0].ChargeBoost (),
			() => Buffs[1].ChargeBoost (),
			() => Buffs[2].ChargeBoost (),
			() => Buffs[3].ChargeBoost (),
			() => AddCoins (),
			() => {}
		};
		if (_type < 4)
			FlyTokenTrail (_pos, Buffs [_type].gameObject, _type, actions [_type]);
		else if (_type == 4)
			FlyTokenTrail (_pos, coinsLabel.gameObject, 4, actions [_type]);
		else
			FlyTokenTrail (_pos, coinsLabel.gameObject, 4, actions [_type]);
	}

	private void AddCoins(){
		CounterCoins += CoinsInc;
		// Counts the label up from the old total to the new one over half a second through
		// SetCoins.
		LeanTween.value (gameObject, CounterCoins - CoinsInc, CounterCoins, 0.5f).setEaseInOutSine ().setOnUpdate (SetCoins);

		Tween.scale (coinsLabel.gameObject, new Vector3 (1.5f, 1.5f), 0.25f).setOnComplete (() => {
			Tween.scale (coinsLabel.gameObject, new Vector3 (1, 1), 1.1f).setEaseOutElastic ();
		});

		Mate.Self.AddCoin();
	}

	private void AddCoins(Vector2 _src){
		CounterCoins += CoinsInc;
		LeanTween.value (gameObject, CounterCoins - CoinsInc, CounterCoins, 0.5f).setEaseInOutSine ().setOnUpdate (SetCoins);
		Message (_src.x, _src.y + 0.2f, CoinsInc.ToString (), true, FlyingMessage.Size.Nrm);
	}

	/// <summary>
	/// Receives tweened float values and truncates them, so the label only shows whole numbers.
	/// </summary>
	private void SetCoins(float _value){
		coinsLabel.text = ((int)_value).ToString ();
	}

	// *************** buffs ***************

	private void BuffDog(){
		if(Dogs==null){
			Dogs = new List<BuffDog>();
			Dogs.Add (GetComponentInChildren<BuffDog>(true));
		}
		CounterHints = 1;
		Reg.PlaySound ("snd_bonus_1");

		var cells = new List<Cell> ();

		float max_x = -100;

		Points = new List<Point>();
		foreach (var cell in Cells) {
			if (cell.ColorId == CurrentColor && !cell.IsOpened) {
				Points.Add (new Point (cell.x, cell.y));
			}
		}
		// Each pick is removed from Points, so no cell is chosen twice.
		for (int i = 0; i < Reg.Upgrades[0]+1; i++) {
			if (Points.Count == 0)
				break;
			var _point = Points [Random.Range (0, Points.Count)];
			Points.Remove (_point);
			cells.Add (Cells[_point.x, _point.y]);
			if (Cells[_point.x,_point.y].position.x > max_x){
				max_x = Cells [_point.x, _point.y].position.x;
			}
		}

		// Every dog starts 8 units left of the rightmost target, shifted by the same amount, so
		// the dogs keep their relative spacing.
		max_x += 8;

		for (int i = 0; i < cells.Count; i++) {
			var cell = cells [i];
			// Dogs are pooled: more copies of the first dog are added only when a cast needs more
			// than exist.
			if (i >= Dogs.Count) {
				Dogs.Add (Instantiate (Dogs [0], Dogs [0].transform.parent));
			}

			Dogs [i].transform.position = new Vector3 (cell.position.x - max_x, cell.position.y + 0.5f);
			Dogs [i].StartEx (cell.position + new Vector3 (-0.5f, 0.5f), () => {
				OpenCellByBuff (cell, CurrentColor);
				ParticlesSplash (cell.position);
				Reg.PlaySound ("snd_dog");
			});
		}

		Buffs [0].Recharge ();
	}

	/// <summary>
	/// Strikes the hovered cell first and then random neighbours from the 3x3 block clipped to the
	/// grid, one more strike than the fourth upgrade level. Each flash falls from y 3 onto its cell
	/// in 0.2 seconds and then opens it.
	/// </summary>
	private void BuffHammer(){
		CounterHints = 1;
		Reg.PlaySound ("snd_bonus_2");
		ClearBuffCalls ();

		var _x = MousePoint.x;
		var _y = MousePoint.y;
		Points = new List<Point>();
		for (int i = 0; i < 9; i++) {
			var point = new Point (_x + PointsAdd [i].x, _y + PointsAdd [i].y);
			if (point.x >= 0 && point.x < Reg.Matrix_X && point.y >= 0 && point.y < Reg.Matrix_Y) {
				Points.Add (new Point (point.x, point.y));
			}
		}

		print(Reg.Upgrades[3]+1);
		for (int i = 0; i < Reg.Upgrades[3]+1; i++) {
			// Index 0 is the cursor cell, which is always in the grid here because clicks are only
			// handled with the cursor inside it.
			int index = i == 0 ? 0 : Random.Range (0, Points.Count);
			// point is declared inside the loop, so each completion lambda keeps its own cell.
			var point = Points [index];
			Points.RemoveAt(index);
			Animator anim = Instantiate(Resources.Load <Animator> ("AnimFlash"), transform);
			anim.GetComponent<SpriteRenderer> ().color = ColorsFlash [i];
			anim.transform.position = new Vector2 (Cells[point.x, point.y].position.x, 3);

			LeanTween.move (anim.gameObject, Cells [point.x, point.y].position, 0.2f)
				.setEaseInExpo ().setOnComplete (() => {
					ParticlesSplash (Cells [point.x, point.y].position);
					OpenCellByBuff (Cells [point.x, point.y], CurrentColor);
				});
			Destroy (anim.gameObject, 0.55f);
		}
		Buffs [3].Recharge ();
	}

	private void BuffHammerSelect(){
		BonusHammer = true;
		Reg.SetCursor (Reg.SystemCursor, (int)Reg.CursorTypes.Hammer);
		ShowPopup (Loc.GetString ("BONUS_HAMMER"));
	}

	private void BuffLightSpot(){
		CounterHints = 1;
		ClearBuffCalls ();
		var _x = MousePoint.x;
		var _y = MousePoint.y;

		Points = new List<Point>();
		// The second upgrade level sets the area: 5 cells for a plus shape at level 0, 9 for a 3x3
		// block at level 1, and 13 for that block plus the cells two steps away along the axes
		// above level 1.
		for (int i = 0, j = (Reg.Upgrades[1] > 1 ? 13 : Reg.Upgrades[1] > 0 ? 9 : 5); i < j; i++) {
			Points.Add (new Point (_x + PointsAdd [i].x, _y + PointsAdd [i].y));
		}

		Reg.PlaySound ("snd_bonus_3");
		ParticlesFireRing (Cells [_x, _y].transform.position);
		Points.ForEach ((Point p) => {
			// Offsets that fall outside the grid are skipped. The colour completion check runs
			// once, after every cell has opened.
			if (p.x >= 0 && p.x < Reg.Matrix_X && p.y >= 0 && p.y < Reg.Matrix_Y) {
				Cells [p.x, p.y].OpenCell (CurrentColor, true, true);
				CheckCompleteCross (p.x, p.y);
				ParticlesSplash (Cells [p.x, p.y].transform.position);
			}
		});

		if (IsColorComplete ()){
			SetNextColor ();
		}
		Buffs [1].Recharge ();

		BuffLight.Self.Stop ();
	}

	private void BuffLightSelect(){
		BonusLight = true;
		Reg.SetCursor (Reg.SystemCursor, (int)Reg.CursorTypes.Area);
		ShowPopup (Loc.GetString ("BONUS_AREA"));
		BuffLight.Self.StartEx ();
	}

	/// <summary>
	/// Picks three more cells than the third upgrade level and, after a 0.8 second delay for the
	/// launch, sends one pooled trail from (0,3) to each cell, which opens it when it arrives.
	/// </summary>
	private void BuffRocket(){
		var rocket = GetComponentInChildren<BuffRocket>(true);
		var tmp_cells = new List<Cell> ();

		Points = new List<Point>();
		Reg.PlaySound ("snd_firework");

		foreach (var cell in Cells) {
			if (cell.ColorId == CurrentColor && !cell.IsOpened) {
				Points.Add (new Point (cell.x, cell.y));
			}
		}
		for (int i = 0; i < Reg.Upgrades[2]+3; i++) {
			if (Points.Count == 0)
				break;
			var _point = Points [Random.Range (0, Points.Count)];
			Points.Remove (_point);
			tmp_cells.Add (Cells[_point.x, _point.y]);
		}

		rocket.gameObject.SetActive (true);
		rocket.StartEx ();

		if (Rockets == null) {
			Rockets = new List<RocketTrail> ();
			Rockets.Add (GetComponentInChildren<RocketTrail>(true));
		}

		Tween.delay (0.8f, () => {
			for (int i = 0; i <  tmp_cells.Count; i++) {
				var cell = tmp_cells [i];
				if (i >= Rockets.Count) {
					Rockets.Add (Instantiate (Rockets [0], Rockets [0].transform.parent));
				}

				Rockets [i].GoParticle (new Vector3 (0, 3), cell.position, null, () => {
					OpenCellByBuff (cell, CurrentColor);
					ParticlesSplash (cell.position);
				});
			}
		});
		Buffs [2].Recharge ();
	}

	/// <summary>
	/// Buff openings go through the same column, row and colour checks as a drag line, so a buff
	/// can finish a colour or the level.
	/// </summary>
	private void OpenCellByBuff(Cell _cell, int _color){
		_cell.OpenCell (_color, true, true);
		CheckCompleteCross (_cell.x, _cell.y);
		if (IsColorComplete ()){
			SetNextColor ();
		}
	}

	/// <summary>
	/// The sound always plays; in cheat mode the mistake is not counted.
	/// </summary>
	public void AddMistake(){
		Reg.PlaySound ("snd_bottle");

		if (Cheater)
			return;
		
		++CounterMists;
		Mistakes.AddMistake ();
	}

	public void TooManyMistakes(){
		OpenSummary (false);
	}

	/// <summary>
	/// Slides the popup down to local y 3.3, cancelling any running popup tween first so a hide in
	/// progress cannot deactivate it afterwards.
	/// </summary>
	public void ShowPopup(string _text){
		Popup.GetComponentInChildren<TextMesh> (true).text = _text;
		Popup.SetActive (true);
		LeanTween.cancel (Popup);
		LeanTween.moveLocalY (Popup, 3.3f, 0.4f).setEaseOutBack ();
	}

	private void HidePopup(){
		if (Popup.activeSelf) {
			LeanTween.cancel (Popup);
			LeanTween.moveLocalY (Popup, 4.4f, 0.4f).setEaseInBack ().setOnComplete(() => {Popup.SetActive(false);});
		}
	}

	/// <summary>
	/// Fires the armed buff at the cursor after cancelling any line and returns true so the release
	/// does nothing else; with no buff armed it resets the buff state and returns false.
	/// </summary>
	private bool RunBuffCalls(){
		if (BonusLight) {
			BreakChain ();
			BuffLightSpot ();
			return true;
		} else if (BonusHammer) {
			BreakChain ();
			BuffHammer ();
			return true;
		}
		ClearBuffCalls ();
		return false;
	}

	private void ClearBuffCalls(){
		HidePopup ();
		BuffLight.Self.Stop ();
		BonusHammer = BonusLight = false;
		// Restores the cursor for the current mouse mode after disarming.
		Reg.SetCursor (Reg.SystemCursor, MouseNormal ? (int)Reg.CursorTypes.Normal : (int)Reg.CursorTypes.Cross);
	}

	public void MouseSwitch(){
		MouseNormal = !MouseNormal;
		Reg.SetCursor (Reg.SystemCursor, MouseNormal ? (int)Reg.CursorTypes.Normal : (int)Reg.CursorTypes.Cross);
	}
		
	/// <summary>
	/// Resets the level in place without reading it again. CounterCells goes back to zero, so the
	/// same pre-rolled rewards pay out again in the same order.
	/// </summary>
	public override void Restart ()
	{
		Reg.PlaySound ("snd_bonus_1");

		CounterCells = 
		CounterCoins = 
		CounterHints = 
		CounterMists = 
		0;
		SetCoins (CounterCoins);

		foreach (var cell in Cells) {
			cell.Restart(CurrentColor);
		}

		foreach (var cols in DigitsCols) {
			foreach (var digit in cols) {
				digit.SetStrike(false);
			}
		}

		foreach (var rows in DigitsRows) {
			foreach (var digit in rows) {
				digit.SetStrike(false);
			}
		}

		foreach (var buff in Buffs) {
			if (Reg.ExpertMode)
				buff.Recharge ();
			else
				buff.Ready ();
		}
		
		Mistakes.Restart ();
		Message (0, 0, Loc.GetString ("RESTART_INGAME"), false, FlyingMessage.Size.Big);
		GameTimer.Start ();
		Mate.Self.ClearCoins ();

		// Setting CurrentColor to 0 first keeps the panel's SetColor(0) from being ignored as a
		// repeat of the active colour.
		CurrentColor = 0;
		ButtonColorPanel.Self.Init ();
		ButtonColorPanel.Self.SetColor(0);
	}

	/// <summary>
	/// Cancels every LeanTween, not only this screen's, before leaving. Unless the level has
	/// finished or free play is on, Reg.LevelCurrent is put back to Reg.LevelMax.
	/// </summary>
	public void Close(){
		Interactive = false;
		LeanTween.cancelAll();

		Reg.SetCursor (Reg.SystemCursor, (int)Reg.CursorTypes.Normal);

		if(!IsFin && !Reg.IsFree)
			Reg.LevelCurrent = Reg.LevelMax;

		CloseScene();
		if (Reg.IsFree) {
			ScreenOffice.Self.AfterLevel ();
		} else {
			if (ScreenMapTiles.Self != null) {
				ScreenMapTiles.Self.gameObject.SetActive (true);
				ScreenMapTiles.Self.AfterLevel ();
			} else {
				BackToScene ("ScreenMap");
			}
		}
	}

	public override void OpenIngame(){
		Instantiate(Resources.Load<WIngame>("WindowIngame")).ParentScene = this;
	}

	public void SetSkip(){
		CounterSkip = 1;
	}
		
	/// <summary>
	/// The first component of Reg.Tileset chooses the sprite sheet, and the second chooses which
	/// two sprite indices Cell uses for its O and X sprites.
	/// </summary>
	public override void SetTiles ()
	{
		imagesCells = Resources.LoadAll<Sprite> ("cells_" + (int)Reg.Tileset.x);
		if ((int)Reg.Tileset.y == 1) {
			Cell.CellO = 50;
			Cell.CellX = 51;
		} else {
			Cell.CellO = 48;
			Cell.CellX = 49;
		}

		if (Cells != null) {
			foreach (var cell in Cells) {
				cell.SetSpriteByColorId (CurrentColor);
			}
		}
	}

	/// <summary>
	/// In campaign play a level with at least one star unlocks the next one if it was the furthest
	/// reached. Replaying an earlier level, or failing, puts LevelCurrent back to LevelMax; for
	/// example, with LevelMax 5, winning level 5 makes LevelMax 6.
	/// </summary>
	private void CalcResult(int _stars){
		if (Reg.IsFree)
			return;

		if (_stars > 0) {
			if (Reg.LevelMax <= Reg.LevelCurrent) {
				Reg.LevelMax = Reg.LevelCurrent + 1;
			} else {
				Reg.LevelCurrent = Reg.LevelMax;
			}
		} else {
			Reg.LevelCurrent = Reg.LevelMax;
		}
	}

	/// <summary>
	/// Mistake counts of 0 or 1 give 3 stars, 2 gives 2, and 3 or more give 1. A game over gives 0
	/// and a cheat always gives 3.
	/// </summary>
	private int CalcStars(bool _is_cheat){
		int s = 3 - (Mistakes.GetMistakeCount() > 1 ? 1 : 0) - (Mistakes.GetMistakeCount() > 2 ? 1 : 0);
		return _is_cheat ? 3 : (Mistakes.GameOver ? 0 : s);
	}

	private void OpenSummary(bool _is_cheat){
		if (!Interactive)
			return;

		Interactive = false;
		IsFin = true;

		int _stars = CalcStars (_is_cheat);
		WSummary w = Instantiate(Resources.Load<WSummary>("WindowSummary"));
		w.ParentScene = this;
		w.Stars = _stars;

		if (!Reg.IsFree) {
			// Recorded with the level index before CalcResult can change LevelCurrent, so the data
			// belongs to the level that was just played.
			Achievement.SetLevelData (Reg.LevelCurrent-1, _stars, CounterHints, CounterSkip, 0, 0, 0);
			// Credits the collected coins only when at least one star was earned; a cheat finish
			// is credited with the level's configured amount.
			Reg.Coins.x += w.Coins = _is_cheat ? Config.CoinsOnLevel (Reg.LevelCurrent) : _stars > 0 ? CounterCoins : 0;

			CalcResult(_stars);
		}

		HideCellsField ();
		Reg.SetCursor (Reg.SystemCursor, (int)Reg.CursorTypes.Normal);
		Reg.SaveGame ();
	}

	private void ParticlesSplash(Vector3 _position){
		var ps = Resources.Load<ParticleSystem> ("ParticlesSplash");
		var p = Instantiate (ps, _position, new Quaternion (), transform);
		// Lives ten times the system's duration before it is destroyed.
		Destroy (p.gameObject, p.main.duration *10);
	}

	private void ParticlesFireRing(Vector3 _position){
		var ps = Resources.Load<ParticleSystem> ("ParticlesRing");
		var p = Instantiate (ps, _position, new Quaternion (), transform);
		Destroy (p.gameObject, p.main.duration *10);
	}

	/// <summary>
	/// Random.Range with int arguments leaves out the upper bound, so MyRandom(2) yields 0 or 1.
	/// </summary>
	private int MyRandom(int _max){
		return Random.Range (0, _max);
	}

	/// <summary>
	/// Debug keys, active only for the player name Cheater while Shift and Ctrl are held: F1
	/// toggles cheat mode, F2 ends the level as a cheat, Space opens every cell and strikes every
	/// clue, and Delete clears the cells and makes the remaining field renderers transparent.
	/// </summary>
	private void OnCheater(){
		if (Reg.PlayerName == "Cheater") {
			if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
				if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
					if (Input.GetKeyDown (KeyCode.F1)) {
						Cheater = !Cheater;
						Message (0, 0, "Cheat Mode " + (Cheater ? "On" : "Off"), false, FlyingMessage.Size.Big);
					} else if (Input.GetKeyDown (KeyCode.F2)) {
						OpenSummary (true);
					} else if (Input.GetKeyDown (KeyCode.Space)) {
						coinsLabel.text = Config.CoinsOnLevel(Reg.LevelCurrent).ToString();
						foreach (var cell in Cells) {
							cell.OpenCheat();
						}
						foreach (var cols in DigitsCols) {
							foreach (var digit in cols) {
								digit.SetStrike(true);
							}
						}

						foreach (var rows in DigitsRows) {
							foreach (var digit in rows) {
								digit.SetStrike(true);
							}
						}
					} else if (Input.GetKeyDown (KeyCode.Delete)) {
						foreach (var cell in Cells) {
							cell.OpenDel();
						}

						GameObject.Find("PanelBuffs").SetActive(false);
						GameObject.Find("ParticlesSparkle").SetActive(false);
						for (int i = 0; i < ShowMosaicsGroup.Length; i++) {
							Renderer rend = ShowMosaicsGroup [i];
							// Renderers whose names contain Fore keep their alpha.
							if (!rend.name.Contains ("Fore") && rend.material.HasProperty ("_Color")) {
								rend.material.SetColor ("_Color", new Color (rend.material.color.r, rend.material.color.g, rend.material.color.b, 0));
							}
						}
					}
				}
			}
		}
	}

	public void OnAction(){
		// Input is ignored while not interactive, during fades and while the pointer is over a UI
		// element.
		if (Interactive && FadeCount == 0 && !EventSystem.current.IsPointerOverGameObject ()) {
			Reg.MousePos = Reg.Camera.ScreenToWorldPoint (Input.mousePosition);

			// Ceil of the offset from the cell's left edge maps the whole width of cell i to i.
			// For example, with CellsOffX -3.97, a pointer at x -3.0 gives ceil(1.925) = 2, and
			// cell 2 spans -3.37 to -2.97.
			MousePoint.x = Mathf.CeilToInt ((Reg.MousePos.x - CellsOffX - CellSize * 0.5f) / CellSize);
			MousePoint.y = Mathf.CeilToInt (-(Reg.MousePos.y - CellsOffY + CellSize * 0.5f) / CellSize);

			// Buttons are handled only once the pointer has stayed on the same cell for a pass; a
			// move first updates the markers and then runs this method again.
			if (MousePoint.x == MousePointPrev.x && MousePoint.y == MousePointPrev.y) {
				if (IsCursorOut ()) {
					// Outside the grid any line being dragged is cancelled, and a click there
					// disarms buffs.
					if (ChainLength != 0 || Input.GetMouseButtonUp (0) || Input.GetMouseButtonUp (1))
						BreakChain ();
					if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1)) {
						ClearBuffCalls ();
					}
				} else {
					CheckMouseDown ();
					CheckMouseUp ();
					ShowChain ();
				}
			} else {
				if (IsCursorOut ()) {
					if (IsMarkersActive) {
						SetMarkersActive (false);
					}
				} else {
					if (!IsMarkersActive) {
						SetMarkersActive (true);
					}
					// Columns are marked at the cell's left edge and rows at its top edge; marker
					// 4 is placed at the hovered cell's bottom-left corner.
					var pos = new Vector3 (CellsOffX + CellSize * (MousePoint.x - 0.5f), CellsOffY + 0.5f * CellSize, 1f);
					MarkersTransform[2].position = pos;
					MarkersTransform[0].position = pos;

					pos = new Vector3 (
						CellsOffX - 0.5f * CellSize,
						CellsOffY - CellSize * (MousePoint.y - 0.5f), 1f
					);
					MarkersTransform[3].position = pos;
					MarkersTransform[1].position = pos;
					MarkersTransform [4].position = new Vector3 (
						CellsOffX + CellSize * (MousePoint.x-0.5f),
						CellsOffY - CellSize * (MousePoint.y+0.5f), 1f
					);
				}
					
				MousePointPrev = MousePoint;
				OnAction ();	//	the buttons of this frame, at the new cell
			}
		}
	}

	public void Update ()
	{
		OnUpdate();
	}
}
