/*
 * A map level button whose child TextMesh holds the level number. Clicking sends that number to
 * the parent, and the star count picks the sprite pack.
 */
using UnityEngine;

public class ButtonMapPoint : SpriteButton {
	TextMesh labelNum;

	public ButtonMapPoint () {
	
	}

	protected override void Awake () {
		base.Awake();

		labelNum = GetComponentInChildren<TextMesh>();
		ScaleMax = 1.2f;
		index_over = index_down = 0;
		frames_in_pack = 1;
		num_pack = 0;
	}

	public int Num {
		get {
			return int.Parse(labelNum.text);
		}
		set {
			labelNum.text = value.ToString();
		}
	}

	public void OpenLevel () {
		transform.parent.SendMessage("OpenLevelNum", Num);
	}

	public void SetStars (int _stars) {
		NumPack = _stars;
	}
}
