/*
 * Builds the free-mode level picker: a horizontal strip of pages, each a grid of level buttons,
 * with one indicator point per page and left/right arrows. Init runs from Start only in free mode.
 * It sizes the grid, uses PointsOnPage over Reg.LevelData to choose the starting page and the
 * first locked page, and builds only the starting page. Other pages are built when Shift or
 * PreloadPage first reaches them, and a null entry in Pages marks a page not yet built. Shift
 * keeps CurrentPage, the strip position, the points and the arrows in step. AfterLevel rebuilds
 * the built pages once the level scene is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InSceneFree : MonoBehaviour {
  [SerializeField] ScreenBase SceneParent;

  [SerializeField] SpriteButtonFrame LevelButton;
  [SerializeField] GameObject ScrollGroup;
  [SerializeField] SpriteButton ArrowLeft;
  [SerializeField] SpriteButton ArrowRight;
  [SerializeField] TextMesh LabelTitle;
  [SerializeField] PaintPoint ButtonPoint;

  public Sprite IconClock;

  /// <summary>
  /// World distance between pages: page n's frames sit ShiftWidth * n to the right, and showing
  /// page n moves the strip to -n * ShiftWidth.
  /// </summary>
  const float ShiftWidth = 13.66f;
  /// <summary>
  /// Pixel area split into the button grid and scaled by 0.01 to world units: 1024 / 4 gives
  /// Shift_X 2.56 and Offset_X -3.84, so the columns sit at -3.84, -1.28, 1.28 and 3.84; 540 / 2
  /// gives Shift_Y -2.7 and Offset_Y 1.25, so the rows sit at 1.25 and -1.45.
  /// </summary>
  const float ProperWidth = 1024;
  const float ProperHeight = 540;
  float Shift_X, Shift_Y, Offset_X, Offset_Y;

  int NumPages = 5;
  int PicsOnPage;
  int CurrentPage;
  int LockedPage;
  int PicsOnRow = 4;
  int PicsOnCol = 2;

  List<SpriteButtonFrame>[] Pages;
  List<PaintPoint> Points;

  public static InSceneFree Self;
  
  void Start() {
    Self = this;
    if (ScreenOffice.IsFree) {
      Init();
    }
  }

  void Init() {
    Reg.PreCaching("ScreenFree");
    Reg.IsFree = true;

    LabelTitle.text = Loc.GetString("CHOOSE_LEVEL");

    PicsOnPage = PicsOnRow * PicsOnCol;
    // Integer division, so levels past the last full page get no page: 42 levels at 8 per page
    // give 5 pages.
    NumPages = Reg.LevelsTotal / PicsOnPage;
    Pages = new List<SpriteButtonFrame>[NumPages];

    Shift_X = 0.01f * (int)(ProperWidth / PicsOnRow); 
    Offset_X = -0.5f * Shift_X * (PicsOnRow - 1);
    Shift_Y = -0.01f * (int)(ProperHeight / PicsOnCol);
    Offset_Y = -0.5f * Shift_Y * (PicsOnCol - 1) - 0.1f;

    LevelButton.gameObject.SetActive(false);
  
    Evberio.Painting.Point p;
    Evberio.Painting.Point p_prev = new Evberio.Painting.Point(0, 0);
    // Ends on the last page that has any nonzero level entry, or on the page that follows a full
    // one.
    for (int i = 0; i < NumPages; i++) {
      p = PointsOnPage(i, PicsOnPage);
      if (p.x > 0 || (i > 0 && p_prev.x >= PicsOnPage)) {
        CurrentPage = i;
      }
      p_prev = p;
    }

    // While the current level is below LevelMax, its own page replaces the choice above.
    if (Reg.LevelCurrent < Reg.LevelMax) {
      CurrentPage = Reg.LevelCurrent / PicsOnPage;
    }

    // The first page with fewer than PicsOnPage nonzero entries; it stays NumPages when every page
    // is full.
    LockedPage = NumPages;
    for (int i = 0; i < NumPages; i ++) {
      p = PointsOnPage(i, PicsOnPage);
      if (p.x < PicsOnPage) {
        LockedPage = i;
        break;
      }
    }
    // Stats of the starting page, read again by the auto-scroll check at the end.
    p = PointsOnPage(CurrentPage, PicsOnPage);

    if (Reg.MasterEdit) {
      CurrentPage = Reg.LevelCurrent / PicsOnPage;
    }

    PlacePoints();

    PlacePage(CurrentPage, false);
    // A zero direction snaps the strip to CurrentPage and refreshes the points and arrows without
    // changing the page.
    Shift(0, false);

    if (!Evberio.Painting.PaintManager.IsPaintByNumbers) {
      OpenFreeInfo();
    }

    // When the starting page lies before the first incomplete page and its entries sum to less
    // than two per level, the strip scrolls one page right after 0.85 s.
    if (LockedPage > CurrentPage && p.y < PicsOnPage * 2) {
      Invoke("OpenLockedPage", 0.85f);
    }
  }

  /// <summary>
  /// Returns x as the number of the page's levels with a nonzero LevelData entry and y as the sum
  /// of those entries; for entries 2, 1, 0, … this gives x = 2 and y = 3.
  /// </summary>
  public static Evberio.Painting.Point PointsOnPage(int _page, int _pics_on_page) {
    Evberio.Painting.Point p = new Evberio.Painting.Point(0, 0);
    for (int j = 0; j < _pics_on_page; j++) {
      if (Reg.LevelData[_page * _pics_on_page + j] != 0) {
        p.x = p.x + 1;
      }
      p.y += Reg.LevelData[_page * _pics_on_page + j];
    }
    return p;
  }

  void OpenLockedPage() {
    Shift(1);
  }

  public IEnumerator CPlacePage(int _num) {
    Pages[_num] = new List<SpriteButtonFrame>();

    for (int i = 0; i < PicsOnPage; i++) {
      PlaceFrame(_num, i);
      yield return null;
    }
  }

  void PlacePage(int _num, bool _use_coroutine) {
    Pages[_num] = new List<SpriteButtonFrame>();
    for (int i = 0; i < PicsOnPage; i++) {
      PlaceFrame(_num, i, _use_coroutine);
    }
  }

  /// <summary>
  /// The global level index is page * PicsOnPage + slot, and the slot gives the column (slot %
  /// PicsOnRow) and the row (slot / PicsOnRow).
  /// </summary>
  void PlaceFrame(int _num_page, int _num_on_page, bool _use_coroutine = true) {
    int idx = _num_page * PicsOnPage + _num_on_page;

    SpriteButtonFrame b = Instantiate(LevelButton, ScrollGroup.transform);
    b.gameObject.SetActive(true);
    b.transform.position = new Vector3(
      Offset_X + ShiftWidth * _num_page + (_num_on_page % PicsOnRow) * Shift_X + ScrollGroup.transform.position.x,
      Offset_Y + (_num_on_page / PicsOnRow) * Shift_Y,
      -0.1f);
    b.SetId(idx);

    b.SetTime();

    // Only pages after LockedPage are locked, so the first incomplete page stays playable.
    if (idx / PicsOnPage > LockedPage) {
      b.SetLock(true);
    }
    else {
      b.SetLock(false);

      if (Evberio.Painting.PaintManager.IsPaintByNumbers) {
        b.CreateIcon(idx);
        b.onUp = "OpenLevelNumbers";
      }
      else {
        b.CreateIcon2(idx);
        b.onUp = "OpenLevelManual";
      }
    }
    switch (Achievement.GetLevelData(idx).stars) {
      case 0:
        b.SetTick(false, false);
        break;
      // One star shows the tick with its second flag set once, then stores two stars, so later
      // builds show the plain tick.
      case 1:
        b.SetTick(true, true);

        Achievement.SetLevelData(idx, 2, 0, 0, 0, 0, 0);
        break;
      case 2:
        b.SetTick(true, false);
        break;
    }

    b.GetComponentInChildren<Collider2D>().enabled = true;

    Pages[_num_page].Add(b);
  }

  void PlacePoints() {
    float width = 4f; 
    // Points are spread evenly across 4 units centred on zero; 5 pages give x = -2, -1, 0, 1, 2.
    float shift_x = width / (NumPages - 1);

    Points = new List<PaintPoint>();

    for (int i = 0; i < NumPages; i++) {
      // The first point reuses the scene object, and the others are clones under the same parent.
      PaintPoint p = i == 0 ? ButtonPoint : Instantiate(ButtonPoint, ButtonPoint.transform.parent);
      p.StartEx(i, false);

      p.transform.position = new Vector3(
        i * shift_x - 0.5f * width,
        p.transform.position.y,
        p.transform.position.z
      );
      p.name = "point_" + i;
      p.SetCurrent(i == CurrentPage);

      Points.Add(p);
    }
  }

  public  void PreloadPage(int _direction) {
    int page_num = CurrentPage + _direction;
    // Builds a neighbouring page ahead of a scroll without moving the strip.
    if (page_num >= 0 && page_num < Pages.Length && Pages[page_num] == null) {
      PlacePage(page_num, true);
    }
  }

  public void ShiftLeft() {
    Shift(-1);
  }

  public void ShiftRight() {
    Shift(1);
  }

  public void Shift(int _direction, bool _instant = false) {
    if (_direction != 0) {
      if (CurrentPage + _direction < Pages.Length) {
        CurrentPage += _direction;
        if (Pages[CurrentPage] == null) {
          PlacePage(CurrentPage, true);
        }

        if (_instant) {
          ScrollGroup.transform.position = new Vector3(-CurrentPage * ShiftWidth, 0, 0);
        }
        else {
          // Cancels any running tween first so quick taps don't fight over the strip.
          LeanTween.cancel(ScrollGroup.gameObject);
          LeanTween.moveX(ScrollGroup.gameObject, -CurrentPage * ShiftWidth, 0.5f).setEaseInOutSine();
        }
      }
    }
    else {
      ScrollGroup.transform.position = new Vector3(-CurrentPage * ShiftWidth, 0, 0);
    }
    for (int i = 0; i < Points.Count; i++) {
      Points[i].SetCurrent(i == CurrentPage);
    }

    // The arrows are hidden on the first and last page.
    ArrowLeft.SetActive(CurrentPage == 0 ? false : true);
    ArrowRight.SetActive(CurrentPage == NumPages - 1 ? false : true);
  }

  // the office back after a level: its placed pages anew (previews, ticks, locks) and the level's page, or the next one;
  // once the level's scene is gone (a free painting is written then)
  public IEnumerator AfterLevel(bool _scroll) {
    while (SceneManager.sceneCount > 1) {
      yield return null;
    }
    // Same rule as in Init: the first page that is not full.
    for (LockedPage = 0; LockedPage < NumPages && PointsOnPage(LockedPage, PicsOnPage).x >= PicsOnPage; LockedPage++) { }
    for (int i = 0; i < NumPages; i++) {
      if (Pages[i] != null) {
        // Destroys and rebuilds only the pages already built; unbuilt pages read fresh data when
        // first reached.
        Pages[i].ForEach(b => Destroy(b.gameObject));
        PlacePage(i, false);
      }
    }
    // With _scroll, the next level's page opens: level 7 at 8 per page gives page 1.
    OpenPage((Reg.LevelCurrent + (_scroll ? 1 : 0)) / PicsOnPage);
  }

  public void OpenPage(int _num) {
    Shift(_num - CurrentPage, true);
  }

  public void OpenInfo(string _info) {
    WInfo w = Instantiate(Resources.Load<WInfo>("WindowInfo"));
    w.ParentScene = SceneParent;
    w.Text = _info;
  }

  public void OpenFreeInfo() {
    bool empty = true;
    for (int i = 0; i < Reg.LevelsTotal; i++) {
      // Saved paintings are named by 1-based level number; finding any one of them skips the hint.
      string path = Path.Combine(Application.persistentDataPath, Reg.GetFolderPath() + "\\" + (i + 1).ToString() + ".xml");
      if (File.Exists(path)) {
        empty = false; 
        break;
      }
    }

    if (empty) {
      Tween.delay(0.5f, () => { OpenInfo(Loc.GetString("FREE_INFO")); });
    }
  }

  public void OpenLockedInfo() {
    OpenInfo(Loc.GetString("LEVEL_LOCKED"));
  }

  public void OpenLevel() {
    // Forwarded by name to the parent screen.
    SceneParent.SendMessage("OpenLevel");
  }

  public void OpenLevelNumbers() {
    SceneParent.SendMessage("OpenLevelNumbers");
  }

  public void OpenLevelManual() {
    SceneParent.SendMessage("OpenLevelManual");
  }
}
