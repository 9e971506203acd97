using UnityEngine;

// point of a page of the free levels; a click opens its page
public class PaintPoint : MonoBehaviour {

  public void StartEx(int _page, bool _locked) {
  }

  // the point of the page on screen
  public void SetCurrent(bool _current) {
  }
}
