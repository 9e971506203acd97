/*
 * Loads a level from a color image, an id image and an area list, and keeps a per-pixel map of
 * numbered areas that the player colors in. Load decodes both images, then InitAreas either reads
 * area records from XML and writes their ids into DataIds, or flood-fills the color image to find
 * areas itself. Working colors live in Pixels and reach the sprite texture through FillAreaBlock,
 * StampAreaBlock, HilightAreas or WriteTexture. DataIds values are the Areas index plus one, with
 * 0 meaning no area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

namespace Evberio.Painting {
	public class PaintCanvas : MonoBehaviour {
		protected SpriteRenderer Sprite;
		
		public static Texture2D TColors;
		private Texture2D TData;
		private Texture2D TCanvas;
		private Texture2D TStamp;
		/// <summary>
		/// Working canvas colors, indexed y * Xmax + x; starts as a copy of PixelsColor and is what
		/// painting changes.
		/// </summary>
		private Color[] Pixels;
		/// <summary>
		/// Original colors, kept unchanged so CanPixQuick can still find black or clear outline
		/// pixels after Pixels has been painted over.
		/// </summary>
		private Color[] PixelsColor;
		private Color[] PixelsStampTmp;
		/// <summary>
		/// Set to 1 once a stamp has colored a pixel; FillAreaBlock then keeps the area's own color
		/// there instead of the requested one.
		/// </summary>
		private int[] PixelsSet;
		/// <summary>
		/// Stamped pixel count per Areas index, compared with AreaData.pixels to give
		/// StampAreaBlock's progress fraction.
		/// </summary>
		private int[] PixelsCount;
		private Color32[] PixelsData;

		protected int[] DataIds;

		[HideInInspector]
		public List<AreaData> Areas;
		[HideInInspector]
		public List<AreaData> AreasForHint;
		[HideInInspector]
		public List<AreaData> AreasManual;
		[HideInInspector]
		public List<Color> ColorList;
		[HideInInspector]
		public int[] ColorsCounters;
		[HideInInspector]
		public int[] ColorsComplete;
		[HideInInspector]
		public Color CurrentColor = Color.white;
		[HideInInspector]
		public int Xmax, Ymax, Xmin, Ymin;
		[HideInInspector]
		public Vector3 StartPos;

		
		private Color HilightColor;

		private string path2levels = "painter/levels/";

		private byte[] DData;
		private byte[] DColor;

		[SerializeField]
		private Sprite Stamp;

		public static PaintCanvas Self;

		private List<Point> AreaPoints;
		private List<Point> EdgePoints;

		private Point[] neighbours = {
			new Point (-1, 0),
			new Point (1, 0),
			new Point (0, -1),
			new Point (0, 1)
		};
		
		void Awake () {
			Sprite = GetComponent<SpriteRenderer> ();
		}

		void OnDestroy () {
			Clear ();
			Destroy (TCanvas, 1);
			Destroy (Sprite, 1);
			Destroy (Self);
		}

		public void Clear () {
			DData = null;
			DColor = null;
			
			Destroy (TColors);
			Destroy (TData);
			Destroy (TStamp);
			
			PixelsSet = null;
			PixelsCount = null;
			
			Pixels = null;
			PixelsStampTmp = null;
			PixelsColor = null;
			PixelsData = null;

			DataIds = null;

			ColorsCounters = null;
			ColorsComplete = null;

			if (Areas != null) Areas.Clear ();
			if (AreasForHint != null) AreasForHint.Clear ();
			ColorList.Clear ();

			Areas = null;
			AreasForHint = null;
			ColorList = null;
		}

		void Start () {
			Self = this;

			StartPos = transform.position;
		}

		public void Load (int _num, Action _on_success) {
			HilightColor = new Color (0.5f, 0.525f, 0.55f);

			// Assigned here as well as in Start, so it refers to this canvas once a level has
			// loaded, whether or not Start has run.
			Self = this;

			string path_data = Path.Combine (Application.streamingAssetsPath, path2levels + (_num + 1).ToString () + "_0.png");
			string path_color = Path.Combine (Application.streamingAssetsPath, path2levels + (_num + 1).ToString () + "_1.png");
			
			// A missing file yields an empty byte array instead of an exception.
			DData = File.Exists (path_data) ? File.ReadAllBytes (path_data) : new byte[0];
			DColor = File.Exists (path_color) ? File.ReadAllBytes (path_color) : new byte[0];

			TColors = new Texture2D (0, 0);
			TData = new Texture2D (0, 0);
			TColors.LoadImage (DColor);
			TData.LoadImage (DData);
			
			// Canvas size comes from the color image, and the id image is indexed with the same
			// width, so both images must have the same dimensions.
			Xmax = TColors.width;
			Ymax = TColors.height;
			
			DataIds = new int[Xmax * Ymax];
			PixelsSet = new int[Xmax * Ymax];
			
			PixelsColor = TColors.GetPixels ();
			PixelsData = TData.GetPixels32 ();
			
			TStamp = Instantiate (Stamp.texture);
			
			Pixels = (Color[])PixelsColor.Clone ();
			TCanvas = new Texture2D (Xmax, Ymax, TextureFormat.ARGB32, false);

			Sprite = GetComponent<SpriteRenderer> ();
			Sprite.sprite = UnityEngine.Sprite.Create (TCanvas, new Rect (0, 0, Xmax, Ymax), new Vector2 (0.5f, 0.5f), 100);
			Sprite.color = Color.white;

			BoxCollider2D box_collider = Sprite.gameObject.GetComponent<BoxCollider2D> ();
			// An existing collider is resized to the new sprite's bounds; a newly added one keeps
			// the size AddComponent gives it.
			if (box_collider == null) Sprite.gameObject.AddComponent<BoxCollider2D> ();
			else {
				box_collider.size = Sprite.sprite.bounds.size;
				box_collider.offset = Sprite.sprite.bounds.center;
			}
			
			InitAreas (_num);
			
			if (_on_success != null) _on_success ();
		}

		/// <summary>
		/// Recounts per-color totals from Areas and reports, by reference, the filled and total
		/// counts for CurrentColor and for all areas. Every area color and CurrentColor must
		/// already be in ColorList, or IndexOf returns -1 and the array index throws. For example,
		/// three red areas with one filled and CurrentColor red give _cur_count 1 and _cur_max 3.
		/// </summary>
		public void FillColorsCounters (ref int _cur_count, ref int _cur_max, ref int _all_count, ref int _all_max) {
			ColorsCounters = new int[ColorList.Count];
			ColorsComplete = new int[ColorList.Count];
			_all_count = 0;
			foreach (AreaData a in Areas) {
				int c = ColorList.IndexOf (a.color);
				ColorsCounters[c]++;
				if (a.filled) {
					ColorsComplete[c]++;
					_all_count++;
				}
			}
			_cur_count = ColorsComplete[ColorList.IndexOf (CurrentColor)];
			_cur_max = ColorsCounters[ColorList.IndexOf (CurrentColor)];
			_all_max = Areas.Count;
		}

		public void SetCurrentColor (Color _c, Color _number_color, Color _number_color_hi) {
			CurrentColor = _c;
			HilightAreas (CurrentColor, _number_color, _number_color_hi);
		}

		/// <summary>
		/// Manual mode: recolors the area under the point with CurrentColor if its color differs,
		/// and returns its Areas index, or -1 where there is no area. Coordinates are not
		/// range-checked.
		/// </summary>
		public int GetAreaClickedManual (int _x, int _y) {
			int _current_area_id = GetAreaId (_x, _y) - 1;
			if (_current_area_id >= 0) {
				AreaData a = Areas[_current_area_id];
				if (a.color != CurrentColor) {
					FillAreaBlock (a.id, a.x, a.y, a.width, a.height, CurrentColor);
					a.color = CurrentColor;
					Reg.PlaySound ("snd_click_area");
				}
			}

			return _current_area_id;
		}

		public Color GetAreaClickedColor (int _x, int _y) {
			int _current_area_id = GetAreaId (_x, _y) - 1;
			if (_current_area_id >= 0) {
				return Areas[_current_area_id].color;
			}

			return Color.clear;
		}

		/// <summary>
		/// Runs the same test as GetAreaClicked without filling or marking anything.
		/// </summary>
		public int GetAreaToFill (int _x, int _y) {
			int _current_area_id = -1;
			if (CanFillArea (_x, _y)) {
				_current_area_id = GetAreaId (_x, _y) - 1;
			}
			return _current_area_id;
		}

		/// <summary>
		/// Accepts only an unfilled area whose color equals CurrentColor; that area is marked
		/// filled, painted and applied. Returns its Areas index, or -1 if refused.
		/// </summary>
		public int GetAreaClicked (int _x, int _y) {
			int _current_area_id = -1;
			if (CanFillArea (_x, _y)) {
				_current_area_id = GetAreaId (_x, _y) - 1;
				Areas[_current_area_id].filled = true;
				AreaData a = Areas[_current_area_id];
				FillAreaBlock (a.id, a.x, a.y, a.width, a.height, CurrentColor);
				Reg.PlaySound ("snd_click_area");
			}

			return _current_area_id;
		}

		private bool CanFillArea (int _x, int _y) {
			// The bounds-checked lookup turns off-canvas taps into id 0, index -1, so they are
			// refused before Areas is indexed.
			int _current_area_id = GetAreaIdAccurate (_x, _y) - 1;
			return _current_area_id >= 0 && !Areas[_current_area_id].filled && CurrentColor == Areas[_current_area_id].color;
		}

		private void InitAreas (int _num_level) {
			Areas = new List<AreaData> ();
			AreasManual = new List<AreaData> ();
			ColorList = new List<Color> ();
			// Sized 100 here, so the XML path supports at most 100 distinct colors until
			// FillColorsCounters resizes these arrays.
			ColorsCounters = new int[100];
			ColorsComplete = new int[100];
			CurrentColor = Color.white;
			string path_areas = Path.Combine (Application.streamingAssetsPath, path2levels + (_num_level + 1).ToString () + ".xml");
			
			if (!PaintManager.IsPaintByNumbers) {
				string path_manual = Path.Combine (Application.persistentDataPath, Reg.GetFolderPath () + @"\" + (_num_level + 1).ToString () + ".xml");
				if (File.Exists (path_manual)) {
					AreasManual = Config.ReadPaintData (path_manual);
				}
			}
			
			if (File.Exists (path_areas) && PaintManager.Self != null) {
				Areas = Config.ReadPaintData (path_areas);
				
				PixelsCount = new int[Areas.Count];
				
				for (int i = 0; i < Areas.Count; i++) {
					AreaData a = Areas[i];
					if (Reg.MasterEdit) {
						if (a.width < 2 || a.height < 2) {
							print ("Tiny Area: " + a);
						}
					}
					if (PaintManager.IsPaintByNumbers) {
						if (ColorList.IndexOf (a.color) == -1) {
							ColorList.Add (a.color);
						}
						int c = ColorList.IndexOf (a.color);
						ColorsCounters[c]++;
						PaintManager.Self.PlaceNumber (a);
						// Areas whose ids are in the level's saved filled list start filled and in
						// their own color; the rest start white.
						if (PaintManager.FilledAreas[_num_level].List.IndexOf (a.id) == -1) {
							FillAreaBrute (i + 1, a.x, a.y, a.width, a.height, Color.white);
						} else {
							a.filled = true;
							ColorsComplete[c]++;
							FillAreaBrute (i + 1, a.x, a.y, a.width, a.height, a.color);
						}
					} else {
						// Saved colors are used only when the saved list has exactly as many areas
						// as the level; otherwise every area starts white.
						a.color = (AreasManual.Count == Areas.Count) ? AreasManual[i].color : Color.white;
						FillAreaBrute (i + 1, a.x, a.y, a.width, a.height, a.color);
					}
				}
				
				if (Reg.MasterEdit) {
					Debug.LogFormat ("{0}: Areas Loaded: {1}\nColors: {2}", _num_level, Areas.Count, ColorList.Count);
				}
			}
			else {
				// Each pixel that is still fillable starts a flood fill that becomes a new area
				// with the next id. Filled pixels take CurrentColor, white at this point, so the
				// rest of that region is skipped by later iterations.
				for (int i = 0; i < Xmax; i++) {
					for (int j = 0; j < Ymax; j++) {
						if (CanPixQuick (i, j)) {
							AreaData _area = GenerateAreaData (i, j, Areas.Count + 1);
							if (_area.width < 2 || _area.height < 2) {
								print ("Tiny Area: " + _area);
								SetPix (_area.x, _area.y, Color.black);
							}
							Areas.Add (_area);
							if (ColorList.IndexOf (_area.color) == -1) {
								ColorList.Add (_area.color);
							}
							if (PaintManager.Self != null) {
								PaintManager.Self.PlaceNumber (_area);
							}
						}
					}
				}
				
				if (Reg.MasterEdit) {
					Debug.LogFormat ("{0}: Areas Created: {1}\nColors: {2}", _num_level, Areas.Count, ColorList.Count);
				}
			}
		}

		/// <summary>
		/// Paints every pixel in the inclusive bounding box whose id-image value equals id, records
		/// the id in DataIds, and stores the pixel count on the area. The id is red + green * 255,
		/// so red 10 and green 1 give 265.
		/// </summary>
		private void FillAreaBrute (int id, int x, int y, int w, int h, Color col) {
			int _pixels = 0;
			for (int dx = x; dx <= x + w; dx++) {
				for (int dy = y; dy <= y + h; dy++) {
					int _i = dy * Xmax + dx;
					Color32 p = PixelsData[_i];
					int pixelId = p.r + p.g * 255;
					if (id == pixelId) {
						Pixels[_i] = col;
						DataIds[_i] = id;
						_pixels++;
					}
				}
			}

			Areas[id - 1].pixels = _pixels;
		}

		/// <summary>
		/// Width and height are stored as max minus min, so both are incremented to get inclusive
		/// sizes; a width of 9 covers 10 columns. Pixels of other areas inside the box are copied
		/// unchanged. set_pixels_only writes without Apply, which lets a caller apply once after
		/// several areas. set writes and applies. With both false, only Pixels changes.
		/// </summary>
		public void FillAreaBlock (int id, int x, int y, int w, int h, Color col, bool set = true, bool set_pixels_only = false) {
			w++;
			h++;
			Color[] area_pixels = new Color[w * h];
			for (int dx = x; dx < x + w; dx++) {
				for (int dy = y; dy < y + h; dy++) {
					int _i = dy * Xmax + dx;

					int cx = dx - x;
					int cy = dy - y;
					int c_id = cy * w + cx;
					
					if (id == DataIds[_i]) {
						// Stamped pixels keep the area's color, so highlighting or resetting an
						// area doesn't erase them.
						if (PixelsSet[_i] == 1) {
							Pixels[_i] = Areas[DataIds[_i] - 1].color;
						}
						else {
							Pixels[_i] = col;
						}
					}
					area_pixels[c_id] = Pixels[_i];
				}
			}

			if (set_pixels_only) {
				Sprite.sprite.texture.SetPixels (x, y, w, h, area_pixels);	
			}
			else if (set) {
				Sprite.sprite.texture.SetPixels (x, y, w, h, area_pixels);
				Sprite.sprite.texture.Apply ();
			}
		}

		/// <summary>
		/// Takes an Areas index, not an area id.
		/// </summary>
		public void FillArea (int id) {
			FillAreaBlock (Areas[id].id, Areas[id].x, Areas[id].y, Areas[id].width, Areas[id].height, Areas[id].color);
			Areas[id].filled = true;
			Reg.PlaySound ("snd_click_area");
		}

		/// <summary>
		/// Centers the stamp on (_x, _y) and colors pixels of area _id (an Areas index) where the
		/// stamp pixel is exactly white and the pixel hasn't been stamped yet. Returns the stamped
		/// share of the area; 150 of 600 pixels gives 0.25.
		/// </summary>
		public float StampAreaBlock (int _id, int _x, int _y) {
			int sw = Stamp.texture.width;
			int sh = Stamp.texture.height;
			int x = _x - sw/2;
			int y = _y - sh/2;
			Color col = Areas[_id].color;
			
			PixelsStampTmp = Stamp.texture.GetPixels ();
			
			for (int dx = 0; dx < sw; dx++) {
				for (int dy = 0; dy < sh; dy++) {
					int _x0 = dx + x;
					int _y0 = dy + y;
					if (_x0 >= 0 && _x0 < Xmax && _y0 >= 0 && _y0 < Ymax) {
						int _i = _y0 * Xmax + _x0;
						int _i0 = dy * sw + dx;
						if (_id + 1 == DataIds[_i] && PixelsStampTmp[_i0] == Color.white && PixelsSet[_i] == 0) {
							Pixels[_i] = col;
							PixelsSet[_i] = 1;
							PixelsCount[_id]++;
						}
						// The stamp buffer is reused to hold the canvas colors under the stamp,
						// which are what get written back.
						PixelsStampTmp[_i0] = Pixels[_i];
					}
				}
			}
			
			if (x >= 0 && y >= 0 && x + sw < Xmax && y + sh < Ymax) {
				Sprite.sprite.texture.SetPixels (x, y, sw, sh, PixelsStampTmp);	
			}
			else {
				// Clips to the canvas and reads the matching sub-block from TStamp. A 32-wide
				// stamp centered at x 5 starts at -11, so 11 columns are skipped and 21 are
				// written from column 0.
				int _x_off = 0;
				int _y_off = 0;
				
				if (x < 0) {
					_x_off = -x;
					sw += x;
					x = 0;
				}
				else if (x + sw >= Xmax) {
					sw = Xmax - x;
				}
				
				if (y < 0) {
					_y_off = -y;
					sh += y;
					y = 0;
				}
				else if (y + sh >= Ymax) {
					sh = Ymax - y;
				}
				
				TStamp.SetPixels (PixelsStampTmp);
				Sprite.sprite.texture.SetPixels (x, y, sw, sh, TStamp.GetPixels (_x_off, _y_off, sw, sh));
			}
			
			Sprite.sprite.texture.Apply ();

			return (float)PixelsCount[_id] / Areas[_id].pixels;
		}
		
		/// <summary>
		/// lt collects the smallest x and largest y, and rb collects the largest x and smallest y;
		/// each is seeded with the opposite extreme so the first run replaces it. The area origin
		/// is the lowest-left corner.
		/// </summary>
		private AreaData GenerateAreaData (int _x, int _y, int _id) {
			Point lt = new Point (Xmax, Ymin);
			Point rb = new Point (Xmin, Ymax);
			AreaData a = new AreaData ();
			Color col = Color.clear;
			
			FillAreaGetData (_id, _x, _y, ref lt, ref rb, ref col);
			
			a.id = _id;
			a.x = lt.x;
			a.y = rb.y;
			a.width = rb.x - lt.x;
			a.height = lt.y - rb.y;
			a.color = col;
			Vector3 _point = GetNumberPointQuick (a.id, new Point (lt.x, rb.y), new Point (rb.x - lt.x, lt.y - rb.y));
			a.px = (int)_point.x;
			a.py = (int)_point.y;
			a.scale = _point.z;
			
			return a;
		}
		
		/// <summary>
		/// Scanline flood fill: extends a run left and right over fillable pixels, giving them
		/// CurrentColor and the id, widens the box, then recurses above and below the run. Filled
		/// pixels equal CurrentColor, so CanPixQuick rejects them and none is visited twice. Each
		/// call overwrites color, so the area keeps the color of the last run visited.
		/// </summary>
		private void FillAreaGetData (int id, int x, int y, ref Point lt, ref Point rb, ref Color color) {
			int lx = x;
			int rx = x;
			
			if (y > Ymax || y < Ymin) {
				return;
			}
			
			if (x > Xmax || x < Xmin) {
				return;
			}
			
			while (lx >= Xmin && CanPixQuick (lx, y)) {
				SetPixAndId (lx--, y, id);
			}
			
			rx++;
			while (rx < Xmax && CanPixQuick (rx, y)) {
				SetPixAndId (rx++, y, id);
			}
			
			// lx ends one left of the run and rx one right of it, hence the -1 here and the +1
			// below.
			color = GetPixColorQuick (rx - 1, y);
			
			if (lx + 1 < lt.x) {
				lt.x = lx + 1;
			}
			
			if (rx - 1 > rb.x) {
				rb.x = rx - 1;
			}
			
			if (y > lt.y) {
				lt.y = y;
			}
			
			if (y < rb.y) {
				rb.y = y;
			}
			
			for (int dy = y - 1; dy <= y + 1; dy += 2) {
				for (x = lx + 1; x < rx && x < Xmax; x++) {
					if (InArea (x, dy) && CanPixQuick (x, dy)) {
						FillAreaGetData (id, x, dy, ref lt, ref rb, ref color);
					}
				}
			}
		}

		/// <summary>
		/// Unfilled areas of _color are tinted, and their numbers are recolored and scaled to 1.25
		/// times the z scale, so repeated calls don't compound. Active areas of other colors return
		/// to white. The block writes skip Apply, and one Apply at the end uploads them.
		/// </summary>
		private void HilightAreas (Color _color, Color _number_color, Color _number_color_hi) {
			if (AreasForHint != null) AreasForHint.Clear ();
			AreasForHint = new List<AreaData> ();
			for (int i = 0; i < Areas.Count; i++) {
				AreaData a = Areas[i];
				if (!a.filled) {
					if (a.color == _color) {
						FillAreaBlock (a.id, a.x, a.y, a.width, a.height, HilightColor, false, true);
						a.active = true;
						AreasForHint.Add (a);
						a.number.color = _number_color_hi;
						float z = a.number.transform.localScale.z * 1.25f;
						a.number.transform.localScale = new Vector3 (z, z, a.number.transform.localScale.z);
					}
					else if (a.active) {
						FillAreaBlock (a.id, a.x, a.y, a.width, a.height, Color.white, false, true);
						a.active = false;
						a.number.color = _number_color;
						float z = a.number.transform.localScale.z;
						a.number.transform.localScale = new Vector3 (z, z, a.number.transform.localScale.z);
					}
				}
			}
			Sprite.sprite.texture.Apply ();
		}

		/// <summary>
		/// Picks randomly among the last highlighted areas that are still unfilled.
		/// </summary>
		public AreaData GetAreaForHint () {
			List<AreaData> _hint_areas = new List<AreaData> ();
			foreach (AreaData ad in AreasForHint) {
				if (!ad.filled) _hint_areas.Add (ad);
			}

			return _hint_areas[Reg.Rand (_hint_areas.Count)];
		}
		
		/// <summary>
		/// Working color must differ from CurrentColor, and the original color must be neither
		/// black nor clear, so those outlines bound every region.
		/// </summary>
		private bool CanPixQuick (int _x, int _y) {
			int _i = _y * Xmax + _x;
			return (Pixels[_i] != CurrentColor) && 
						 (PixelsColor[_i] != Color.black && 
						  PixelsColor[_i] != Color.clear);
		}
		
		private bool CanPix (int _x, int _y) {
			return (GetPixQuick (_x, _y) != CurrentColor) && 
						 (GetPixColorQuick (_x, _y) == CurrentColor);
		}
		
		private void SetPix (int _x, int _y) {
			Pixels[_y * Xmax + _x] = CurrentColor;
		}
		
		private void SetPix (int _x, int _y, Color _color) {
			Pixels[_y * Xmax + _x] = _color;
		}
		
		public Color GetPixQuick (int _x, int _y) {
			return Pixels[_y * Xmax + _x];
		}
		
		public Color GetPixColorQuick (int _x, int _y) {
			return PixelsColor[_y * Xmax + _x];
		}
		
		private void SetAreaId (int _x, int _y, int _id) {
			DataIds[_y * Xmax + _x] = _id;
		}
		
		public int GetAreaId (int _x, int _y) {
			return DataIds[_y * Xmax + _x];
		}

		public int GetAreaIdAccurate (int _x, int _y) {
			return (InAreaXY (_x, _y)) ? DataIds[_y * Xmax + _x] : 0;
		}

		public AreaData GetAreaData (int _x, int _y) {
			return Areas[DataIds[_y * Xmax + _x] - 1];
		}
		
		private void SetPixAndId (int _x, int _y, int _id) {
			int _i = _y * Xmax + _x;
			Pixels[_i] = CurrentColor;
			DataIds[_i] = _id;
		}
		
		/// <summary>
		/// Checks rows only; the callers keep x in range themselves.
		/// </summary>
		private bool InArea (int _x, int _y) {
			return _y >= 0 && _y < Ymax;
		}
		
		private bool InAreaXY (int _x, int _y) {
			return _x >= 0 && _x < Xmax && _y >= 0 && _y < Ymax;
		}
		
		public void WriteTexture () {
			Sprite.sprite.texture.SetPixels (Pixels);
			Sprite.sprite.texture.Apply ();
		}
		
		void AddBorder (int x, int y) {
			EdgePoints.Add (new Point (x, y));
		}

		/// <summary>
		/// Returns the area pixel farthest from any edge, where an edge is a neighbouring pixel of
		/// another area or an area pixel at the canvas border, with that distance as z. The edge
		/// scan for a point stops once that point is already nearer than the best so far. A nearest
		/// edge 3 pixels away scores 9 and gives z 3.
		/// </summary>
		public Vector3 GetNumberPointSlow (int _num) {
			AreaData a = Areas[_num];
			
			EdgePoints = new List<Point> ();
			AreaPoints = new List<Point> ();
			
			for (int _x = a.x; _x <= a.x + a.width; _x++) {
				for (int _y = a.y; _y <= a.y + a.height; _y++) {
					if (InAreaXY (_x, _y)) {
						if (GetAreaId (_x, _y) == a.id) {
							AreaPoints.Add (new Point (_x, _y));
							foreach (Point p in neighbours) {
								if (InAreaXY (_x + p.x, _y + p.y)) {
									if (GetAreaId (_x + p.x, _y + p.y) != a.id) {
										AddBorder (_x + p.x, _y + p.y);
									}
								}
								else {
									AddBorder (_x, _y);
								}
							}
						}
					}
				}
			}
			
			int max_distance = 0;
			int min_distance;
			int distance;
			
			Point ret = Point.zero;
			Point _near = Point.zero;
			foreach (Point p2 in AreaPoints) {
				min_distance = 10000;
				foreach (Point b in EdgePoints) {
					if (p2 != b) {
						distance = Point.DistanceSquared (p2, b);
						if (distance < min_distance) {
							min_distance = distance;
							_near = p2;
						}
						if (min_distance < max_distance)
							break;
					}
				}
				if (min_distance > max_distance) {
					ret = _near;
					max_distance = min_distance;
				}
			}
			
			return new Vector3 (ret.x, ret.y, Mathf.Sqrt (max_distance));
		}
		
		/// <summary>
		/// A column matching _num grows by one and any other resets to 0; ids 5, 5, 3 in successive
		/// rows give heights 1, 2, 0 for _num 5.
		/// </summary>
		public int[] updateCache (int[] cache, int[] matrixRow, int MaxX, int _num){
			for (int j = 0; j < MaxX; j++){
				if (matrixRow[j] == _num){
					cache[j]++;
				} else {
					cache[j] = 0;
				}
			}
			return cache;
		}
		
		public int[] GetMatrixRow (int _row) {
			int[] a = new int[Xmax];
			Array.Copy (DataIds, _row * Xmax, a, 0, Xmax);
			return a;
		}
		
		/// <summary>
		/// Finds, with a histogram stack row by row, the rectangle of id _num whose shorter side is
		/// longest, with ties going to the later one. Returns its center and half that side;
		/// columns 10 to 16 and rows 20 to 23 give (13, 21) and z 2.
		/// </summary>
		public Vector3 GetNumberPointQuick (int _num, Point _p, Point _dim){
			Point _normalPoint = new Point (0, 0);
			Point p2 = new Point (-1, -1);
			int max = 0;
			int max_dx = 0;
			int max_dy = 0;
			int xa = _p.x + _dim.x + 1;
			int ya = _p.y + _dim.y + 1;
			Stack<Point> FStack = new Stack<Point> ();
			
			// updateCache fills only columns below xa, so cache[xa] stays 0 and flushes the stack
			// at the end of each row.
			int[] cache = new int[xa + 1];
			//cache our results
			for (int e = _p.x; e != xa + 1; e++) {
				cache[e] = 0;
			}
			
			for (int j = _p.y; j != ya; j++) {
				int lastW = 0;
				cache = updateCache (cache, GetMatrixRow (j), xa, _num);
				for (int i = _p.x; i != xa + 1; i++) {
					//line changed
					if (cache[i] > lastW) {
						// An entry holds a bar's start column and the height it rose from.
						FStack.Push (new Point (i, lastW));
						lastW = cache [i];
					} else if (cache[i] < lastW) {
						int S;
						Point pair;
						do {
							pair = FStack.Pop ();
							S = (lastW > i - pair.x ? i - pair.x : lastW);
							if (S >= max) {
								max = S;
								_normalPoint.x = pair.x;
								_normalPoint.y = j;
								p2.x = i - 1;
								p2.y = j - lastW + 1;
								max_dx = i - pair.x;
								max_dy = lastW;
							}
							lastW = pair.y;
						} while (cache[i] < lastW);
						// The lower bar still reaches back to the popped start column, so that
						// entry is pushed again while the height is nonzero.
						lastW = cache[i];
						if (lastW != 0) {
							FStack.Push (pair);
						}
					}
				}
			}
			
			int centerX = (_normalPoint.x + p2.x) / 2;
			int centerY = (_normalPoint.y + p2.y) / 2;
			int minDim = (max_dx > max_dy) ? max_dy : max_dx;
			return new Vector3 (centerX, centerY, minDim / 2);
		}
	}
}
