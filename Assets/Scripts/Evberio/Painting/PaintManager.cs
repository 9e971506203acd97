/*
 * Runs one painting level in two modes: paint by numbers, and free manual painting with a colour
 * picker and a dropper. Start fixes the mode, builds the static per-level lists of filled areas
 * and asks Canvas to load the level. The load callback sets up zoom limits, the mode's UI and the
 * game timer, then writes the canvas texture. Every frame Update runs the OnUpdate delegate that
 * Start composed. That delegate raycasts at the cursor and hands the hits in Ray to the panning,
 * zooming and clicking methods, plus optional editor and cheat key handlers. Finishing a colour or
 * the whole picture updates the progress bars, moves the selection on, opens the summary window
 * and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Evberio.Painting {

    /// <summary>
    /// The scale of this object's own transform is the zoom level. Zoom writes
    /// transform.localScale, and XinSprite/YinSprite divide world offsets by ZoomCurrent to turn
    /// them back into sprite pixels.
    /// </summary>
    public class PaintManager : MonoBehaviour {
        
        /// <summary>
        /// Background sprite; both SetBackColor overloads tint it and copy a grey value into
        /// Reg.Tileset.y.
        /// </summary>
        [SerializeField]
        private SpriteRenderer Back;
        /// <summary>
        /// Holds the areas, palette and pixel data. Every area index in this class indexes
        /// Canvas.Areas.
        /// </summary>
        [SerializeField]
        private PaintCanvas Canvas;
        /// <summary>
        /// Template button, cloned once per palette colour by InitUIPaintByNumber.
        /// </summary>
        [SerializeField]
        private PaintButtonColor ColorButton;
        [SerializeField]
        private TextMesh ANumber;
        /// <summary>
        /// Serves two roles: the template cloned for each area number in PlaceNumber, and the
        /// single popup digit that PopupAreaNumber shows near the cursor.
        /// </summary>
        [SerializeField]
        private SpriteRenderer ANumSprite;
        /// <summary>
        /// First entry in the Tokens pool; FlyTokenTrail clones it when the queue is empty.
        /// </summary>
        [SerializeField]
        private FlyingTokenTrail TokenTrail;
        /// <summary>
        /// Indexed by a colour's position in Canvas.ColorList, so it needs at least as many sprites
        /// as the palette has colours.
        /// </summary>
        public List<Sprite> Digits;

        /// <summary>
        /// Upper bound on a number's local scale. Any area scale above 25 (25 / 50 = 0.5) gets this
        /// same size.
        /// </summary>
        private float MaxNumSize = 0.5f;
        /// <summary>
        /// Converts an area's stored scale into a local scale, and ExportData multiplies it back.
        /// For example, area scale 10 gives 10 / 50 = 0.2.
        /// </summary>
        private float NumDivider = 50f;
        /// <summary>
        /// Start copies this into Reg.LevelCurrent only when Reg.ScenePrev is null.
        /// </summary>
        [SerializeField]
        private int LevelCurrent;

        /// <summary>
        /// Parallel to Canvas.Areas: entry i is the number sprite of area i. ResetNumbers, Zoom,
        /// PopupAreaNumber and AddAreaToFilled all rely on this ordering.
        /// </summary>
        private List<SpriteRenderer> AreaNumbers;
        [HideInInspector]
        public List<PaintButtonColor> ColorButtons;

        /// <summary>
        /// World cursor position with z set to 0, refreshed at the start of every CheckAll* call.
        /// </summary>
        private Vector3 MousePos;
        /// <summary>
        /// Cursor-to-canvas offset taken when a drag starts, so the grabbed point stays under the
        /// cursor.
        /// </summary>
        private Vector3 DragOffset;
        /// <summary>
        /// IsDrag tracks the right mouse button and IsDragWheel the middle one.
        /// </summary>
        private bool IsDrag, IsDragWheel;
		/// <summary>
		/// While set, the next manual stroke samples a colour instead of painting, and then clears
		/// the flag.
		/// </summary>
		private bool IsDropper;
		/// <summary>
		/// Colour held while the left button is down. Color.clear means no stroke is in progress.
		/// </summary>
		private Color Paintbrush;
        /// <summary>
        /// Static, so the chosen mode survives scene reloads. Start reads it once to pick the input
        /// handler.
        /// </summary>
        public static bool IsPaintByNumbers = true;

        /// <summary>
        /// Computed in InitUI from the canvas height. Zoom clamps ZoomCurrent between ZoomMin and
        /// ZoomMax.
        /// </summary>
        [HideInInspector]
        public float ZoomMin, ZoomMax, ZoomMid, ZoomBase, ZoomCurrent;

        /// <summary>
        /// Entry 0 is the normal number colour. Entries 1 and 2 are the highlight choices, selected
        /// by Reg.Tileset.z.
        /// </summary>
        private Color[] NumberColors;
        /// <summary>
        /// Every 2D collider under the cursor this frame, shared by the click, scroll and popup
        /// methods.
        /// </summary>
        RaycastHit2D[] Ray; 

        /// <summary>
        /// Pool of token trails used by FlyTokenTrail.
        /// </summary>
        public Queue<FlyingTokenTrail> Tokens;

       
        /// <summary>
        /// Starts as an empty lambda, so Update can invoke it before Start appends the real
        /// handlers.
        /// </summary>
        private Action OnUpdate = new Action(() => { });
        
        /// <summary>
        /// OnDestroy instead OnDisable or OnApplicationQuit
        /// This function is called every time a SCENE is reloaded
        /// </summary>
        void OnDestroy() {
			//Save if painted leved by manual
			if (!IsPaintByNumbers) {
				// Only manual painting writes its state to disk on teardown; paint-by-numbers
				// progress is kept through FilledAreas and Reg.SaveGame instead.
				ExportDataManual ();
			}
			//Destroy Canvas inside sprite renderer!
			Destroy(Canvas);
			//NULL all
			Tokens.Clear();
			// ColorButtons is null in manual mode, and both lists are null for a moment during
			// Restart, so they are checked before clearing.
			if (AreaNumbers != null) {
				AreaNumbers.Clear();
			}
			if (ColorButtons != null) {
				ColorButtons.Clear();
			}
			Tokens = null;
			AreaNumbers = null;
			ColorButtons = null;
			Ray = null;
			Destroy(Self);
        }

        void Start() {
			//Init Static
			Self = this;   
			// Static, so it would otherwise carry the brush setting over from the previous scene.
			IsBrushPainting = false;
			if (Reg.ScenePrev == null ) {
				Reg.LevelCurrent = LevelCurrent;  // set start level in debug //only if it don't came from PackNavigator
			}
            Reg.PreCaching("PaintManager"); // Precache this scene!

            
			// Dark grey normal colour plus two highlight options, one light and one near black.
			NumberColors = new[] {
				new Color(0.125f, 0.125f, 0.125f, 1f), 
				new Color(0.95f, 0.95f, 0.95f, 1f), 
				new Color(0.05f, 0.05f, 0.05f, 1f)
			};
            //Playtime!
            InitFilledAreas();
            // Canvas.Load reports completion through a callback, so UI and timer setup in
            // AfterLoad may run after this line.
            LoadLevel();
            Tokens = new Queue<FlyingTokenTrail>();
            Tokens.Enqueue(TokenTrail);
            // The handler is chosen once here. Changing IsPaintByNumbers later has no effect until
            // Start runs again.
            if (IsPaintByNumbers) {
                OnUpdate += new Action(CheckAllNumbers);
            } else {
                OnUpdate += new Action(CheckAllManual);
            }
            // Editor keys: Q recomputes number positions and exports, S exports as they stand, and
            // P fills every area through ScreenShot.
            if (Reg.MasterEdit) {
                OnUpdate += () => {
					if (Input.GetKeyDown(KeyCode.Q)) {
                        if (IsPaintByNumbers) {
				            ResetNumbers();
                            ExportData ();
                        } else {
                            ExportDataManual();
                        }
					}
					if (Input.GetKeyDown(KeyCode.S)) {
						if (IsPaintByNumbers) {
                            ExportData();
                        } else {
                            ExportDataManual();
                        }
					}
					if (Input.GetKeyDown(KeyCode.P)) {
						ScreenShot();
					}
				};
            }
            // Needs Reg.MasterCheat, the player name "Cheater", and Shift plus Ctrl held; then F11
            // finishes the current colour and F12 the whole level.
            if (Reg.MasterCheat) {
                OnUpdate += () => {
					if (Reg.PlayerName == "Cheater") {
						if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) { 
							if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
								if (Input.GetKeyDown(KeyCode.F11)) {
									CompleteColor();
								} else if (Input.GetKeyDown(KeyCode.F12)) {
									CompleteLevel();
								} 
							}
						}
					}
				};
            }

        }
        /// <summary>
        /// Creates one empty ListInt per level, only the first time, because FilledAreas is static.
        /// Later calls do nothing. Lists are indexed by Reg.LevelCurrent and hold 1-based area
        /// numbers.
        /// </summary>
        private void InitFilledAreas() {
			if (FilledAreas == null) {
				FilledAreas = new List<ListInt>();
				for (int i = 0; i < Reg.LevelsTotal; i++) {
					ListInt li = new ListInt();
					li.List = new List<int>();
                    FilledAreas.Add(li);
				}
			}
        }
        private void LoadLevel() {
			// Raises LevelMax to the level being opened. For example, LevelMax 3 with current
			// level 5 becomes 5, while current level 2 leaves it at 3.
			Reg.LevelMax = (Reg.LevelCurrent >= Reg.LevelMax) ? Reg.LevelCurrent : Reg.LevelMax;
            // A fresh list each load; PlaceNumber appends to it in area order.
            AreaNumbers = new List<SpriteRenderer>();
			Canvas.Load(Reg.LevelCurrent, () => { 
				AfterLoad();
			});
        }

        public static List<ListInt> FilledAreas;
        public static List<ListInt> FilledAreasMini;
        public static bool IsBrushPainting;

        private void AfterLoad() {
            if (IsPaintByNumbers) {
                InitUI();
    			// A negative level stops here, before Reg.Times is indexed with it.
    			if (Reg.LevelCurrent < 0) {
    				return;
    			}
                // If every button is already complete, the level was finished earlier. The timer
                // restarts from the saved time and is paused at once, progress is filled in, and
                // the summary opens after 0.5 s through Invoke by name.
                if (!SelectColorButtonNext()) {
                    GameTimer.Start(Reg.Times[Reg.LevelCurrent]);
                    GameTimer.GetTime(true); // pausing timer!
                    SetProgressOnStart();
                    Invoke("OpenSummary", 0.5f);
                } else {
                    GameTimer.Start(Reg.Times[Reg.LevelCurrent]);
                }
            } else {
                InitUI();
            }
            // Runs last in both modes, after the UI exists.
            Canvas.WriteTexture();
        }
        /// <summary>
        /// Creates the number sprite hidden; Zoom decides later whether it shows and how faded it
        /// is.
        /// </summary>
        public void PlaceNumber(AreaData _area) {
            SpriteRenderer sr = Instantiate<SpriteRenderer>(ANumSprite, Canvas.transform);
            sr.gameObject.SetActive(false);
            sr.name = _area.id.ToString();
            float scale = _area.scale / NumDivider;
            if (scale > MaxNumSize) {
                scale = MaxNumSize;
            }
            // Same value as NumberColors[0].
            sr.color = new Color(0.125f, 0.125f, 0.125f, 1f);
            sr.transform.localScale = new Vector3(scale, scale, scale);
            // Picks the digit by the area colour's index in the palette.
            sr.sprite = Digits[Canvas.ColorList.IndexOf(_area.color)];
            sr.transform.localPosition = new Vector3(XUnity(_area.px), YUnity(_area.py), 0f);
            _area.number = sr;
            AreaNumbers.Add(sr);
            // In edit mode, numbers smaller than 0.07 (area scale under 3.5) turn red. Zoom skips
            // red numbers, so they keep their colour and alpha.
            if (Reg.MasterEdit && scale < 0.07f) {
				print("Red Area " + _area);
                sr.color = UnityEngine.Color.red;
            }
        }
        /// <summary>
        /// Recomputes every number's pixel position and scale through GetNumberPointSlow, which
        /// returns x and y in pixels and the scale in z. The results are written back to both the
        /// AreaData and its sprite, and the run is timed with Reg.DiagStart/DiagStop.
        /// </summary>
        private void ResetNumbers() {
            Reg.DiagStart();
			for (int i = 0; i < Canvas.Areas.Count; i++) {
				AreaData ad = Canvas.Areas[i];
				SpriteRenderer sr = AreaNumbers[i];
				Vector3 data = Canvas.GetNumberPointSlow(i);
				ad.px = (int)data.x;
				ad.py = (int)data.y;
				ad.scale = data.z;
				float scale = ad.scale / NumDivider;
                if (scale > MaxNumSize) {
                    scale = MaxNumSize;
                }
                sr.transform.localScale = new Vector3(scale, scale, 1f);
				sr.sprite = Digits[Canvas.ColorList.IndexOf(ad.color)];
				sr.transform.localPosition = new Vector3(XUnity(ad.px), YUnity(ad.py), 0f);
			}
			Reg.DiagStop("Recalculate positions.");
		}
        /// <summary>
        /// Paint-by-numbers UI: hint button on; picker, dropper and background controls off; then
        /// one colour button per palette entry.
        /// </summary>
        private void InitUIPaintByNumber() {
            PaintUI.Self.SetPicker(false);
            PaintUI.Self.SetHint(true);
            PaintUI.Self.SetDropper(false);
            PaintUI.Self.SetBacks(false);
            //Inicialization of Color Buttons!
            ColorButtons = new List<PaintButtonColor>();
            PaintButtonColor pb;
            float size = PaintButtonColor.size;
            float startPosX = -0.84f;
            float startPosY = 1.4f;
            int numberOfColumns = 4;
            for (int i = 0; i < Canvas.ColorList.Count; i++) {
                pb = Instantiate<PaintButtonColor>(ColorButton, ColorButton.transform.parent);
                pb.gameObject.SetActive(true);
                pb.SetColor(Canvas.ColorList[i], i);
                // The grid has four columns. Because i / numberOfColumns is integer division, Ceil
                // changes nothing and the row is floor(i / 4). For example, i = 5 lands in column
                // 1, row 1, at (-0.84 + size, 1.4 - size).
                pb.transform.localPosition = new Vector3(startPosX + size * (i % numberOfColumns), startPosY - size * Mathf.Ceil(i / numberOfColumns), -0.1f);
                ColorButtons.Add(pb);
                // Colours already finished on load start with their button marked complete. This
                // needs ColorsCounters and ColorsComplete to be as long as ColorList.
                if (Canvas.ColorsCounters[i] == Canvas.ColorsComplete[i]) {
                    pb.SetComplete(true);
                }
            }
        }
		/// <summary>
		/// Manual UI: picker, dropper and background controls on, hint off, and the progress bars
		/// fixed full with no text.
		/// </summary>
		private void InitUIManualPainting() {
			PaintUI.Self.SetPicker(true);
			PaintUI.Self.SetHint(false);
			PaintUI.Self.SetDropper(true);
			PaintUI.Self.SetBacks(true);
            PaintUI.Self.SetManualToggler(false);
			// Existing listeners are removed first, so repeated inits after Restart or NextLevel
			// don't stack handlers.
			PaintUI.Self.Picker.onValueChanged.RemoveAllListeners();
			// Each picker change becomes the canvas colour and tints the current-colour bar.
			PaintUI.Self.Picker.onValueChanged.AddListener((Color color) => {
                PaintCanvas.Self.CurrentColor = color;
				PaintUI.Self.ProgressCurrent.SetColor(PaintCanvas.Self.CurrentColor);
				PaintUI.Self.ProgressCurrent.CurrentValue = 1f;
            });
			// Starts the picker on the first area's colour, so Canvas.Areas must not be empty
			// here.
			PaintUI.Self.Picker.CurrentColor = Canvas.Areas[0].color;
			PaintUI.Self.ProgressAll.CurrentValue = 1f;
            PaintUI.Self.ProgressAll.displayText.enabled = false;
			PaintUI.Self.ProgressCurrent.displayText.enabled = false;
		}
        /// <summary>
        /// Zoom limits come from the canvas height. With Ymax 768: ZoomBase = 0.99 * 768 / 768 / 8
        /// = 0.12375, ZoomMin = 0.37125, then ZoomBase = 0.99. With Ymax 1536: ZoomMin = 0.185625
        /// and ZoomBase = 0.495.
        /// </summary>
        private void InitUI() {
            ZoomMid = 0.99f;
            ZoomMax = 8f;
            ZoomBase = ZoomMid * 768f / Canvas.Ymax / ZoomMax;
            ZoomMin = ZoomBase * 3f;
            ZoomBase = ZoomBase * ZoomMax;
            // A zero scroll takes Zoom's absolute branch, which sets the scale immediately and
            // updates number visibility.
            Zoom(0f, ZoomBase);
            PaintUI.Self.SetZoomOutside(ZoomCurrent);
            PaintUI.Self.SetBackColor();
            //Inic different puzzle UI
            if (IsPaintByNumbers) {
                InitUIPaintByNumber();
            } else {
                InitUIManualPainting();
            }
        }
        public void SelectColorButton(PaintButtonColor _button) {
            // Reg.Tileset.z picks the highlight colour. Values outside 1..2 fall back to 1, so z =
            // 0 or z = 5 gives 1, and z = 2 gives 2.
            int mode = (int)Reg.Tileset.z;
            if (mode < 1 || mode >= NumberColors.Length) {
                mode = 1;
            }
            Color numberColor = NumberColors[0];
            Color numberColorHi = NumberColors[mode];
            foreach (PaintButtonColor pb in ColorButtons) {
                if (pb == _button) {
                    pb.Select(true);
                    Canvas.SetCurrentColor(pb.GetColor(), numberColor, numberColorHi);
                } else {
                    pb.Select(false);
                }
            }
            // CheckComplete may call SelectColorButtonNext, which returns here. So a colour that
            // turns out already finished moves the selection on to the next incomplete button.
            CheckComplete();
        }
        /// <summary>
        /// Selects the first incomplete button in palette order and scrolls the button strip to it.
        /// It returns false only when every button is complete, which AfterLoad treats as a
        /// finished level.
        /// </summary>
        private bool SelectColorButtonNext() {
            foreach (PaintButtonColor pb in ColorButtons) {
                if (!pb.IsComplete()) {
                    SelectColorButton(pb);
                    if (PaintScrollButtons.Self != null) {
                        PaintScrollButtons.Self.ScrollByButton(ColorButtons.IndexOf(pb));
                    }
                    return true;
                }
            }
            return false;
        }
        private void SetPaintbrush(Color _col) {
			Paintbrush = _col;
        }
        /// <summary>
        /// Brush mode stamps a block under the cursor and fills the area once more than 97.5 % of
        /// it is painted. Tap mode fills a touched area only when its colour matches the colour
        /// held since the press. Either way, the filled area is recorded and progress is rechecked.
        /// </summary>
        private void CanvasClickNumbers() {
            //click and get color, mouse down!
			if (Input.GetMouseButtonDown(0)) {
				SetPaintbrush(Canvas.CurrentColor);
			}
			if (IsBrushPainting) {
				if (Input.GetMouseButton(0)) {
					if (Ray.Length > 0) {
						if (Ray[0].collider.tag == "Painter") {
							Vector3 localpos = MousePos - Ray[0].collider.gameObject.transform.position;
							int spX = XinSprite(localpos.x);
							int spY = YinSprite(localpos.y);
							int area = Canvas.GetAreaToFill(spX, spY);
							// GetAreaToFill returns -1 for no area, and otherwise a 0-based index.
							// AddAreaToFilled expects 1-based numbers, hence area + 1.
							if (area != -1) {
								float paintedShare = Canvas.StampAreaBlock(area, spX, spY);
								if (paintedShare > 0.975f) {
									Canvas.FillArea(area);
									AddAreaToFilled(area + 1);
									CheckComplete();
								}
							}
						}
					}
				}
			} else {
				// Paintbrush is non-clear only between press and release, so dragging across
				// several same-coloured areas fills each one.
				if (Paintbrush != UnityEngine.Color.clear) {
					if (Ray.Length > 0) {
						if (Ray[0].collider.tag == "Painter") {
							Vector3 localpos = MousePos - Ray[0].collider.gameObject.transform.position;
							int spX = XinSprite(localpos.x);
							int spY = YinSprite(localpos.y);
							int area = Canvas.GetAreaClicked(spX, spY);
							// Compares against the colour taken at press time. CheckComplete may
							// swap it for the next colour mid-drag.
							if (area != -1 && Canvas.Areas[area].color == Paintbrush) {
	                            AddAreaToFilled(area + 1);
	                            CheckComplete();
							}
						}
					}
				}

			}
			//click mouse up!
			if (Input.GetMouseButtonUp(0)) {
                SetPaintbrush(UnityEngine.Color.clear);
            }
        }
        /// <summary>
        /// Unlike numbers mode, this needs exactly one collider hit and the cursor inside the
        /// canvas rectangle. Clicks over overlapping colliders are ignored.
        /// </summary>
        private void CanvasClickManual() {
            //click and get color, mouse down!
            if (Input.GetMouseButtonDown(0)) {
				if (Ray.Length == 1) {
					if (Ray[0].collider.tag == "Painter") {
                        SetPaintbrush(Canvas.CurrentColor);
                    }
				}
			}
			if (Paintbrush != Color.clear) {
				if (CursorInCanvasArea()) {
					if (Ray.Length == 1) {
						if (Ray[0].collider.tag == "Painter") {
							Vector3 localpos = MousePos - Ray[0].collider.gameObject.transform.position;
							// The dropper fires once: it switches itself off, the sampled colour
							// goes into the picker, and Paintbrush takes that colour. A clear
							// sample therefore ends the stroke.
							if (IsDropper) {
								Dropper(false); //Dropper was done, reset it
								Color clicked = Canvas.GetAreaClickedColor(XinSprite(localpos.x), YinSprite(localpos.y));
								if (clicked != Color.clear) {
									PaintUI.Self.Picker.CurrentColor = clicked;
								}
								Paintbrush = clicked;
							} else {
								// Runs every frame while the button is held, so a drag keeps
								// painting.
								Canvas.GetAreaClickedManual(XinSprite(localpos.x), YinSprite(localpos.y));
							}
						}
					}
				}
			}

            //click mouse up!
            if (Input.GetMouseButtonUp(0)) {
                SetPaintbrush(UnityEngine.Color.clear);
            }
        }

        /// <summary>
        /// Each arrow press moves the canvas one unit the opposite way of the arrow. The right or
        /// middle button drags it with the cursor.
        /// </summary>
        private void CanvasDrag() {
            //right-click drag or wheel-click drag
            if (Input.GetKeyDown(KeyCode.LeftArrow)) {
                Canvas.transform.position += new Vector3(1f, 0f);
            } else if (Input.GetKeyDown(KeyCode.RightArrow)) {
                Canvas.transform.position += new Vector3(-1f, 0f);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow)) {
                Canvas.transform.position += new Vector3(0f, 1f);
            } else if (Input.GetKeyDown(KeyCode.UpArrow)) {
                Canvas.transform.position += new Vector3(0f, -1f);
            }
            if (Input.GetMouseButtonDown(1)) {
                DragOffset = MousePos - Canvas.transform.position;
                IsDrag = true;
            } else if (Input.GetMouseButtonDown(2)) {
                DragOffset = MousePos - Canvas.transform.position;
                IsDragWheel = true;
            }
            if (Input.GetMouseButtonUp(1)) {
                IsDrag = false;
            } else if (Input.GetMouseButtonUp(2)) {
                IsDragWheel = false;
            }
            //check drag
            if (IsDrag || IsDragWheel) {
                Canvas.transform.position = new Vector3(MousePos.x - DragOffset.x, MousePos.y - DragOffset.y);
            }
        }
        /// <summary>
        /// Inside the canvas rectangle the wheel zooms by 1.5 times the axis value. Elsewhere each
        /// hit collider named "Buttons" scrolls the button strip by 6, with the opposite sign to
        /// the wheel.
        /// </summary>
        private void CanvasScroll() {
            float ws = Input.GetAxis("Mouse ScrollWheel");
            if (ws != 0) {
                if (CursorInCanvasArea()) {
                    Zoom(Input.GetAxis("Mouse ScrollWheel") * 1.5f, 0);
                } else {
                    foreach (var item in Ray) {
                        if (Ray.Length > 0 && item.collider.name == "Buttons") {
                            PaintScrollButtons.Self.Scroll((ws < 0) ? 6 : -6);
                        }
                    }
                }
            }
        }
        private bool CursorInCanvasArea() {
            // Fixed world rectangle; the lower bounds are inclusive and the upper bounds
            // exclusive.
            return (MousePos.x >= -6.83f && MousePos.x < 4.43f && MousePos.y >= -3.84f && MousePos.y < 3.84f);
        }
        /// <summary>
        /// Restores the base zoom, updates the zoom display, and moves the canvas back to
        /// Canvas.StartPos.
        /// </summary>
        public void ZoomCenter() {
            Zoom(0f, ZoomBase);
            PaintUI.Self.SetZoomOutside(ZoomCurrent);
            Canvas.transform.position = Canvas.StartPos;
        }
        /// <summary>
        /// Does nothing when both arguments are 0. A scroll is relative to the current scale: scale
        /// 1.0 with a scroll of 0.15 gives 1.15. It tweens to 1.15 * 1.005 over 0.07 s, then
        /// settles over 0.14 s. A non-zero _zoom is absolute and applied without tweening.
        /// </summary>
        public void Zoom(float _scroll = 0f, float _zoom = 0f) {
            if (_scroll == 0f && _zoom == 0f) {
                return;
            }
            //SetZoom
            if (_scroll != 0f) {
                float overshoot = (_scroll > 0f) ? 1.005f : ((_scroll < 0f) ? 0.995f : 1f);
                ZoomCurrent = transform.localScale.x * (1f + _scroll);
                Tween.cancel(gameObject);
                // The completion lambda reads ZoomCurrent when the first tween ends, so the settle
                // step uses the clamped value set just below.
                Tween.scale(gameObject, new Vector3(ZoomCurrent * overshoot, ZoomCurrent * overshoot, 1f), 0.07f, 0f, LeanTweenType.linear, LeanTweenType.once, null, null).setEaseInOutSine().setOnComplete(() => {
                    Tween.scale(gameObject, new Vector3(ZoomCurrent, ZoomCurrent, 1f), 0.14f, 0f, LeanTweenType.linear, LeanTweenType.once, null, null).setEaseInOutSine();
                });
                if (ZoomCurrent < ZoomMin) {
                    ZoomCurrent = ZoomMin;
                } else if (ZoomCurrent > ZoomMax) {
                    ZoomCurrent = ZoomMax;
                }
                PaintUI.Self.SetZoomOutside(ZoomCurrent);
            } else if (_zoom != 0f) {
                ZoomCurrent = _zoom;
                if (ZoomCurrent < ZoomMin) {
                    ZoomCurrent = ZoomMin;
                } else if (ZoomCurrent > ZoomMax) {
                    ZoomCurrent = ZoomMax;
                }
                transform.localScale = new Vector3(ZoomCurrent, ZoomCurrent, 1f);
            }
            //Show/Hide numbers
            for (int i = 0; i < AreaNumbers.Count; i++) {
                if (AreaNumbers[i].color == UnityEngine.Color.red) continue;
                float fade = ZoomCurrent * AreaNumbers[i].transform.localScale.x;
                float fade2 = 1f;
                fade = (fade - 0.08f) * 10f;
                if (fade > 1f) {
                    fade = 1f;
                }
                if (ZoomCurrent > 0.8f * ZoomBase && ZoomCurrent < ZoomBase) {
                    fade2 = (ZoomCurrent - 0.8f * ZoomBase) / (0.2f * ZoomBase); //that mul is about the span where numbers appears
                }
                if (fade2 < fade) {
                    fade = fade2;
                }
                AreaNumbers[i].gameObject.SetActive(!Canvas.Areas[i].filled && ZoomCurrent > 0.8f * ZoomBase && fade > 0.25f);
                AreaNumbers[i].color = new Color(AreaNumbers[i].color.r, AreaNumbers[i].color.g, AreaNumbers[i].color.b, fade);
            }
        }
        /// <summary>
        /// Recolours unfilled numbers of the current colour with the chosen highlight, keeping
        /// their alpha so Zoom's fade stays.
        /// </summary>
        public void SetAreaNumberColors( ) {
            int mode = (int)Reg.Tileset.z;
            if (mode < 1 || mode >= NumberColors.Length) {
                mode = 1;
            }
            Color nc = NumberColors[mode];
            foreach (AreaData ad in Canvas.Areas) {
                if (ad.color == Canvas.CurrentColor && !ad.filled) {
                    ad.number.color = new Color(nc.r, nc.g, nc.b, ad.number.color.a);
                }
            }
        }
        private void PopupAreaNumber() {
            if (Ray.Length > 0 && Ray[0].collider.tag == "Painter") {
                Vector3 localpos = MousePos - Ray[0].collider.gameObject.transform.position;
                int spX = XinSprite(localpos.x);
                int spY = YinSprite(localpos.y);
                // GetAreaIdAccurate is treated as 1-based with 0 for none, so subtracting 1 gives
                // an index or -1.
                int area = Canvas.GetAreaIdAccurate(spX, spY) - 1;
				if (area != -1 && !Canvas.Areas[area].filled) {
					// The popup appears only when the area's own number is drawn smaller than 0.4
					// on screen. It fades in over 0.2 s only when it becomes active, then follows
					// the cursor 40 pixels higher on screen.
					if (AreaNumbers[area].transform.localScale.x * ZoomCurrent < 0.4f ) {
                        if (!ANumSprite.gameObject.activeSelf) {
                            ANumSprite.color = new Color(1f, 1f, 1f, 0f);
                            ANumSprite.sortingOrder = 3;
                            ANumSprite.gameObject.SetActive(true);
                            ANumSprite.sprite = Digits[Digits.IndexOf(AreaNumbers[area].sprite)];
                            Tween.cancel(ANumSprite.gameObject);
                            Tween.alphaBrute(ANumSprite.gameObject, 0f, 1f, 0.2f, 0f, LeanTweenType.linear, LeanTweenType.once, null);
                        }
                        // Different Z axis, so we must set position like that: 
                        ANumSprite.transform.position = (Vector2)Reg.Camera.ScreenToWorldPoint(Input.mousePosition + new Vector3(0f, 40f));
                    } else {
                        ANumSprite.gameObject.SetActive(false);
                    }
                } else {
                    ANumSprite.gameObject.SetActive(false);
                }
            } else {
                ANumSprite.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Sets a current colour first so FillColorsCounters has one to count. This runs only when
        /// the level is already finished on load.
        /// </summary>
        private void SetProgressOnStart() {
            int colorDone = 0, colorAll = 0, pictureDone = 0, pictureAll = 0;
            Canvas.CurrentColor = Canvas.ColorList[0]; //quick Set for Progress
            Canvas.FillColorsCounters(ref colorDone, ref colorAll, ref pictureDone, ref pictureAll);
            PaintUI.Self.SetProgress(colorDone, colorAll, pictureDone, pictureAll);
        }
        /// <summary>
        /// When the hinted area's number lies outside the view bounds, the canvas shifts by the
        /// number's offset from this object in x and by its full y. A token then flies from the
        /// hint button to the number.
        /// </summary>
        public void Hint() {
            AreaData ad = Canvas.GetAreaForHint();
            Vector3 numPos = ad.number.transform.position;
            if (numPos.x < -6.83f || numPos.x > 4.43f || numPos.y < -3.94f || numPos.y > 3.94f) {
                Canvas.transform.position -= new Vector3(numPos.x - transform.position.x, numPos.y);//adjust canvas to see hint!
            }
            FlyTokenTrail(PaintUI.Self.BHint.transform.position, ad.number.gameObject, 0, () => { });
        }
        /// <summary>
        /// Swaps the cursor image; CanvasClickManual reads IsDropper on the next stroke.
        /// </summary>
        public void Dropper(bool _active) {
            IsDropper = _active;
            if (IsDropper) {
                Reg.SetCursorPainter(Reg.SystemCursor, 1, new Vector2(0, 1));
            } else {
				Reg.SetCursorPainter(Reg.SystemCursor, 0, Vector2.zero);
            }
        }
        public void SetBrushPainting(bool value) {
            IsBrushPainting = value;
        }
        /// <summary>
        /// Recounts progress for the current colour and the whole picture. When the colour is done,
        /// its button is marked complete, the next colour is selected and a sound plays. Paintbrush
        /// is re-armed with the new colour, so a held stroke carries on. A finished picture opens
        /// the summary.
        /// </summary>
        private void CheckComplete() {
            int colorDone = 0, colorAll = 0, pictureDone = 0, pictureAll = 0;
            Canvas.FillColorsCounters(ref colorDone, ref colorAll, ref pictureDone, ref pictureAll);
            PaintUI.Self.SetProgress(colorDone, colorAll, pictureDone, pictureAll);
            if (colorDone == colorAll) {
                int id = Canvas.ColorList.IndexOf(Canvas.CurrentColor);
                if (id != -1) {
                    ColorButtons[id].SetComplete(true);
                }
                SetPaintbrush(Color.clear);
                SelectColorButtonNext();
				SetPaintbrush(Canvas.CurrentColor);
                Reg.PlaySound("snd_color_complete");
            }
            if (pictureDone == pictureAll) {
                OpenSummary(false, true);
            }

        }
        /// <summary>
        /// Takes a 1-based area number, ignores numbers already recorded, and hides the matching
        /// sprite. Area index 4 is stored as 5 and hides AreaNumbers[4].
        /// </summary>
        private void AddAreaToFilled(int _area_num) {
            if (FilledAreas[Reg.LevelCurrent].List.IndexOf(_area_num) == -1) {
                FilledAreas[Reg.LevelCurrent].List.Add(_area_num);
                AreaNumbers[_area_num - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Parameterless overload so Invoke("OpenSummary", ...) in AfterLoad can find it by name.
        /// </summary>
        private void OpenSummary() {
            OpenSummary(false, false);
        }
        private void OpenSummary(bool _cheat, bool _time) {
            if (IsPaintByNumbers) {
                // Stores the elapsed time for the level, passing _time through as GetTime's flag.
                Reg.Times[Reg.LevelCurrent] = GameTimer.GetTime(_time);
            }
            
            // Levels are grouped in pages of 8 with integer division. Level 5 gives 0 == 0, true,
            // while level 7 gives 0 vs 1, false.
            bool rewindPage = Mathf.FloorToInt(Reg.LevelCurrent / 8) == Mathf.FloorToInt((Reg.LevelCurrent + 1) / 8);
            // Unlocks the next level but never beyond the last. With LevelsTotal 20 and current
            // level 19, LevelMax becomes 20 and is capped to 19.
            Reg.LevelMax = (Reg.LevelCurrent >= Reg.LevelMax) ? Reg.LevelCurrent + 1 : Reg.LevelMax;
            if (Reg.LevelMax >= Reg.LevelsTotal) {
                Reg.LevelMax = Reg.LevelsTotal - 1;
            }
            Achievement.SetLevelData(Reg.LevelCurrent, 1, 0, 0, 0, 0, 0);
            ANumSprite.gameObject.SetActive(false);
            // Loaded from Resources and parented beside this object. UI colliders stay off while
            // the window is open.
            WSummary ws = Instantiate<WSummary>(Resources.Load<WSummary>("WindowSummary"), transform.parent);
            ws.ParentScene = GetComponent<ScreenGame>();
			ws.OnOpen = () => { ScreenGame.Self.SetUIColliders(false); };
			ws.OnClose = () => { ScreenGame.Self.SetUIColliders(true); };
            ws.Init(rewindPage || (Reg.LevelMax != Reg.LevelsTotal - 1 && !(InSceneFree.PointsOnPage(Mathf.FloorToInt(Reg.LevelCurrent / 8), 8).x < 8 ))); //Force to scroll if the page is completed and it is not the last one
            Reg.SaveGame();
        }
  
        private void HideAreaNumbers(int _num) {
            foreach (SpriteRenderer sr in AreaNumbers) {
                if (sr.name == _num.ToString()) {
                    sr.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Keeps the red channel in Reg.Tileset.y, the same slot the grey overload writes.
        /// </summary>
        public void SetBackColor(Color _color) {
            Back.color = _color;
            Reg.Tileset.y = Back.color.r;
        }
        public void SetBackColor(float _gradient) {
            Back.color = new Color(_gradient, _gradient, _gradient, 1f);
            Reg.Tileset.y = _gradient;
        }
		/// <summary>
		/// Writes three files to persistentDataPath, named after the 1-based level: the area XML,
		/// an image of area ids (_0.png) and an image of black line pixels (_lines.png).
		/// </summary>
		private void ExportData() {
			string nameOfData = (Reg.LevelCurrent+1).ToString() + ".xml";
			string nameOfDataLines = (Reg.LevelCurrent+1).ToString() + "_lines.png";
			string nameOfDataAreas = (Reg.LevelCurrent+1).ToString() + "_0.png";
			string xmlPath = Path.Combine(Application.persistentDataPath, nameOfData);
			string pngPathLines = Path.Combine(Application.persistentDataPath, nameOfDataLines);
			string pngPath0 = Path.Combine(Application.persistentDataPath, nameOfDataAreas);
			string values = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n" + "<data width=\"" + Canvas.Xmax + "\" height=\"" + Canvas.Ymax + "\">\n";
			int ex, ey;
			for (int i = 0; i < Canvas.Areas.Count; i++) {
				AreaData ad = Canvas.Areas[i];
				ex = XExport (AreaNumbers [i].transform.localPosition.x);
				ey = YExport (AreaNumbers [i].transform.localPosition.y);
				// Keeps the stored pixel position when the sprite is within 1 pixel of it, so
				// float round-trips don't drift. Otherwise it takes the sprite's position: px 300
				// with ex 301 stays 300, while ex 310 becomes 310.
				ad.px = (Mathf.Abs (ad.px -  ex) <= 1) ? ad.px : ex;
				ad.py = ( Mathf.Abs(ad.py - ey) <= 1) ? ad.py : ey;
				ad.scale = ad.number.transform.localScale.x * NumDivider;
				// Each area is written through AreaData's string form, one per line.
				values += "\t" + ad + "\n";
			}
			values += "</data>";
			File.WriteAllText(xmlPath, values);
			Texture2D t = new Texture2D (Canvas.Xmax, Canvas.Ymax, TextureFormat.RGBA32, false);
			for (int x = 0; x < Canvas.Xmax; x++) {
				for (int y = 0; y < Canvas.Ymax; y++) {	
					int id = Canvas.GetAreaId (x, y);
					Color32 col = ConvertIdToColor2 (id);
					t.SetPixel (x, y, col);
				}
			}
			byte[] bytes;
			bytes = t.EncodeToPNG ();
			File.WriteAllBytes (pngPath0, bytes);
			// Textures created in code are destroyed explicitly to free them.
			Destroy (t);
			t = new Texture2D (Canvas.Xmax, Canvas.Ymax, TextureFormat.RGBA32, false);
			for (int x = 0; x < Canvas.Xmax; x++) {
				for (int y = 0; y < Canvas.Ymax; y++) {	
					Color col = Canvas.GetPixQuick (x, y);
					// Only exact black pixels are kept; everything else becomes transparent.
					if (col == UnityEngine.Color.black) {
						t.SetPixel (x, y, col);
					} else {
						t.SetPixel (x, y, UnityEngine.Color.clear);
					}
				}
			}
			bytes = t.EncodeToPNG ();
			File.WriteAllBytes (pngPathLines, bytes);
			Destroy (t);
			Debug.Log (bytes.Length / 1024 + "Kb was saved as: " + nameOfData);
			print ("Exporting done.");
		}
		private void ExportDataManual() {
			// The path is built from Reg.GetFolderPath, a backslash, and the 1-based level, then
			// combined with persistentDataPath. Only the area list is written, with no images.
			string nameOfData = Reg.GetFolderPath() + "\\" + (Reg.LevelCurrent+1).ToString() + ".xml";
			string xmlPath = Path.Combine (Application.persistentDataPath, nameOfData);
			string values = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n" + "<data width=\"" + Canvas.Xmax + "\" height=\"" + Canvas.Ymax + "\">\n";
			for (int i = 0; i < Canvas.Areas.Count; i++) {
				AreaData ad = Canvas.Areas[i];
				values += "\t" + ad + "\n";
			}
			values += "</data>"; 
			File.WriteAllText(xmlPath, values);
		}
		/// <summary>
		/// Id 0 becomes fully transparent. Other ids become r = id % 255 and g = id / 255 with full
		/// alpha, so id 300 gives r 45, g 1.
		/// </summary>
		private Color32 ConvertIdToColor2(int id) {
			int r = id % 255;
			int g = Mathf.FloorToInt(id / 255); 
			if (id == 0) return new Color32(0, 0, 0, 0);
            return new Color32((byte)r, (byte)g, 0, 255);
		}
        private Color32 ConvertIdToColor(int id) {
            int r = id % 10;
            int g = Mathf.FloorToInt(id % 100 / 10);
            int b = Mathf.FloorToInt(id % 1000 / 100);
            int a = Mathf.FloorToInt(id % 10000 / 1000);
            return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
        }
        /// <summary>
        /// Unfills every area, destroys number and button objects, clears this level's filled list
        /// and resets its time to 0. It then reloads the same level and recentres the view.
        /// </summary>
        public void Restart() {
            foreach (AreaData ad in Canvas.Areas) {
                ad.filled = false;
            }
            foreach (SpriteRenderer sr in AreaNumbers) {
                Destroy(sr.gameObject);
                Destroy(sr);
            }
            if (ColorButtons != null) foreach (PaintButtonColor pb in ColorButtons) {
                Destroy(pb.gameObject);
                Destroy(pb);
            }
            AreaNumbers.Clear();
            if (ColorButtons != null) ColorButtons.Clear();
            AreaNumbers = null;
            ColorButtons = null;
            FilledAreas[Reg.LevelCurrent].List.Clear();
            FilledAreas[Reg.LevelCurrent].List = new List<int>();
            if (IsPaintByNumbers) {
                Reg.Times[Reg.LevelCurrent] = 0;
                GameTimer.Start(Reg.Times[Reg.LevelCurrent]);
            }
            
            LoadLevel();
            ZoomCenter();
        }
        /// <summary>
        /// Clears the canvas and destroys this level's numbers and buttons, then loads the
        /// following level. InitFilledAreas does nothing once the lists exist.
        /// </summary>
        public void NextLevel() {
            Canvas.Clear();
            foreach (SpriteRenderer sr in AreaNumbers) {
                Destroy(sr.gameObject);
                Destroy(sr);
            }
            foreach (PaintButtonColor pb in ColorButtons) {
                Destroy(pb.gameObject);
                Destroy(pb);
            }
            AreaNumbers.Clear();
            ColorButtons.Clear();

            Reg.LevelCurrent++;

            InitFilledAreas();
            LoadLevel();
            ZoomCenter();
        }
        
        /// <summary>
        /// Per-frame order: the cursor position, then one RaycastAll at that point with zero
        /// direction, then popup, drag, scroll and click, all sharing Ray.
        /// </summary>
        private void CheckAllNumbers() {
            MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            MousePos = new Vector2(MousePos.x, MousePos.y);
            Ray = Physics2D.RaycastAll(MousePos, Vector2.zero, 0.01f);
            PopupAreaNumber();
            CanvasDrag();
            CanvasScroll();
            CanvasClickNumbers();
        }
        private void CheckAllManual() {
            MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            MousePos = new Vector2(MousePos.x, MousePos.y);
            Ray = Physics2D.RaycastAll(MousePos, Vector2.zero, 0.01f);
            CanvasDrag();
            CanvasScroll();
            CanvasClickManual();
        }
        /// <summary>
        /// Takes a token from the pool, cloning the template when the queue is empty. The token is
        /// not put back here.
        /// </summary>
        private void FlyTokenTrail(Vector2 _src, GameObject _dest, int _sprite_id, Action _action) {
            if (Tokens == null || Tokens.Count == 0) {
                Tokens.Enqueue(Instantiate<FlyingTokenTrail>(TokenTrail, TokenTrail.transform.parent));
            }
            FlyingTokenTrail ftt = Tokens.Dequeue();
            ftt.Go(_src, _dest, _sprite_id, _action);
        }
        /// <summary>
        /// Fills every area of the current colour and records its id as the 1-based number. The
        /// texture is written once, after the loop, and CheckComplete then handles button state and
        /// the next colour.
        /// </summary>
        private void CompleteColor() {
            foreach (AreaData ad in Canvas.Areas) {
                if (ad.color == Canvas.CurrentColor) {
                    Canvas.FillAreaBlock(ad.id, ad.x, ad.y, ad.width, ad.height, ad.color, false, false);
                    ad.filled = true;
                    AddAreaToFilled(ad.id);
                }
            }
            Canvas.WriteTexture();
            CheckComplete();
            SetPaintbrush(UnityEngine.Color.clear);
        }
        /// <summary>
        /// Fills every area, refreshes progress, and opens the summary directly when the picture
        /// counts as done.
        /// </summary>
        private void CompleteLevel() {
            foreach (AreaData ad in Canvas.Areas) {
                Canvas.FillAreaBlock(ad.id, ad.x, ad.y, ad.width, ad.height, ad.color, false, false);
                ad.filled = true;
                AddAreaToFilled(ad.id);
            }
            Canvas.WriteTexture();
            int colorDone = 0, colorAll = 0, pictureDone = 0, pictureAll = 0;
            Canvas.FillColorsCounters(ref colorDone, ref colorAll, ref pictureDone, ref pictureAll);
            PaintUI.Self.SetProgress(colorDone, colorAll, pictureDone, pictureAll);
            if (pictureDone == pictureAll) {
                OpenSummary(false, true);
            }
        }
        /// <summary>
        /// Same fill as CompleteLevel, but it only refreshes progress and never opens the summary.
        /// </summary>
        private void ScreenShot() {
            foreach (AreaData ad in Canvas.Areas) {
                Canvas.FillAreaBlock(ad.id, ad.x, ad.y, ad.width, ad.height, ad.color, false, false);
                ad.filled = true;
                AddAreaToFilled(ad.id);
            }
            Canvas.WriteTexture();
            int colorDone = 0, colorAll = 0, pictureDone = 0, pictureAll = 0;
            Canvas.FillColorsCounters(ref colorDone, ref colorAll, ref pictureDone, ref pictureAll);
            PaintUI.Self.SetProgress(colorDone, colorAll, pictureDone, pictureAll);
        }

        
        void Update() {
            OnUpdate.Invoke();
        }

		/// <summary>
		/// Pixel to local units at 100 pixels per unit, centred on the canvas. Xmax / 2 is integer
		/// division, so with Xmax 1000, x 600 gives 1.0.
		/// </summary>
		private float XUnity(int _x) {
			return (_x - PaintCanvas.Self.Xmax / 2) / 100f;
		}
		private float YUnity(int _y) {
			return (_y - PaintCanvas.Self.Ymax / 2) / 100f;
		}
		/// <summary>
		/// Inverse of XUnity for a world offset from the collider, undoing the zoom. An offset of
		/// 0.5 at zoom 0.5 with Xmax 1000 gives 100 + 500 = 600.
		/// </summary>
		private int XinSprite(float _x) {
			return Mathf.FloorToInt(_x * 100f / PaintManager.Self.ZoomCurrent + PaintCanvas.Self.Xmax / 2);
		}
		private int YinSprite(float _y) {
			return Mathf.FloorToInt(_y * 100f / PaintManager.Self.ZoomCurrent + PaintCanvas.Self.Ymax / 2);
		}
		/// <summary>
		/// Same inverse without the zoom, applied to a number's local position. 1.0 with Xmax 1000
		/// gives 600.
		/// </summary>
		private int XExport(float _x) {
			return Mathf.FloorToInt(_x * 100f + PaintCanvas.Self.Xmax / 2);
		}
		private int YExport(float _y) {
			return Mathf.FloorToInt(_y * 100f + PaintCanvas.Self.Ymax / 2);
		}

		/// <summary>
		/// Set in Start; XinSprite and YinSprite read ZoomCurrent through it.
		/// </summary>
		public static PaintManager Self;

    }
}
