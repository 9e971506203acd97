using UnityEngine;

// point of a page of the free levels; a click opens its page
public class PaintPoint : MonoBehaviour {
  [SerializeField] Sprite[] Sprites; // a page's point, the point of the page on screen

  int Page;
  bool Locked;

  public void StartEx(int _page, bool _locked) {
    Page = _page;
    Locked = _locked;
  }

  // the point of the page on screen
  public void SetCurrent(bool _current) {
    // Sprites[1] marks the current page and Sprites[0] the others.
    GetComponent<SpriteRenderer>().sprite = Sprites[_current ? 1 : 0];
  }

  void OnMouseDown() {
    if (Locked) {
      InSceneFree.Self.OpenLockedInfo();
    }
    else {
      // Pages count from 0, as given to StartEx.
      InSceneFree.Self.OpenPage(Page);
    }
  }
}
