/*
 * A chapter point on the map that shows pack 1 when locked and pack 0 when open. StartEx sets the
 * id and lock state. Release then moves the camera to the chapter or opens the locked-chapter
 * view.
 */
using UnityEngine;

public class ButtonPoint : SpriteButton {
	int Id;
	bool Locked;

	public ButtonPoint () {
		
	}

	void Start () {
		index_over = index_down = index_nact = 0;
		frames_in_pack = 1;
	}

	public void StartEx (int _id, bool _locked) {
		Id = _id;
		Start();
		SetLock(_locked);
		// Pointing parent at this object lets SpriteButton's SendMessage of "OpenChapter" reach
		// this component's own private method.
		parent = gameObject;
	}

	public bool IsLocked () {
		return Locked;
	}

	public void SetLock (bool _locked) {
		Locked = _locked;
		if (_locked) {
			NumPack = 1;
			onLockedUp = OpenLockedChapter;
		} else {
			NumPack = 0;
			onUp = "OpenChapter";
		}
	}

	void OpenChapter () {
		ScreenMapTiles.Self.MoveCamera(Id);
	}

	void OpenLockedChapter () {
		ScreenMapTiles.Self.OpenLockedChapter(1);
	}
}
