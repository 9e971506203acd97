/*
 * Shows one of three status sprites, chosen by the Type value as an array index, or hides the
 * object for Hidden.
 */
using UnityEngine;

public class ExtraIcon : MonoBehaviour {
	[SerializeField]
	private Sprite[] sprites;
	public enum Type {
		Tick,
		Plus,
		Attention,
		Hidden = -1
	};

	public ExtraIcon () {
		
	}

	public void SetVisible (bool _vis) {
		gameObject.SetActive(_vis);
	}

	public void SetSprite (Type _type) {
		gameObject.SetActive(true);
		// Hidden is -1, so it must be handled before the value is used as an index.
		if (_type == Type.Hidden)
			gameObject.SetActive(false);
		else
			GetComponent<SpriteRenderer>().sprite = sprites[(int)_type];
	}
}
