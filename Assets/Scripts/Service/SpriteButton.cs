/*
 * A sprite-swapping button driven by Unity's OnMouse events. The sprites array is split into packs
 * of frames_in_pack frames, and the frame shown is num_pack * frames_in_pack plus a state offset:
 * over, down or inactive. Hover, press and release also tween ScaleObject's scale with LeanTween.
 * On release, onUp names a method sent through SendMessage to parent (the root object if none is
 * set) while the pack is 0 or below; otherwise onLockedUp runs.
 */
using UnityEngine;
using System;

public class SpriteButton : MonoBehaviour {
	public Sprite[] sprites;
	public GameObject parent;

	public string onUp;
	public string onUpParameter;

	[Tooltip("Если true, то кнопку желательно 'возвращать' в нормальное состояние после нажатия, т.к. она будет перекрыта окном и потеряет фокус.")]
	public bool OverlayedOnClick;

	protected SpriteRenderer sprite;

	protected int num_pack;

	protected bool MouseLeave;

	protected Action onLockedUp;

	protected GameObject ScaleObject;


	protected int frames_in_pack = 4;
	protected int index_over = 1,
	              index_down = 2,
	              index_nact = 3;

	protected float ScaleDurUp = 0.75f,
	                ScaleDurDown = 1.1f;

	public float ScaleNorm = 1f,
	ScaleMax = 1.05f,
	ScaleMin = 0.98f;

	protected bool IsActive = true;

	protected int num_pack_locked = -1;

	public SpriteButton () {
		
	}

	protected virtual void Awake () {
		// Example: with 4 frames per pack and 6 sprites the inactive offset is min(6,4)-1 = 3.
		// With one frame per pack it is 0, so the inactive frame is the normal one.
		index_nact = Mathf.Min(sprites.Length, frames_in_pack) - 1;
		index_down = index_down < frames_in_pack ? index_down : frames_in_pack - 1;
		
		sprite = GetComponentInChildren<SpriteRenderer>();

		// With no sprites assigned, the renderer's current sprite becomes the only frame, and all
		// offsets are set to 0 so later index math stays in range.
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack];
		else {
			sprites = new Sprite[1] {sprite.sprite};
			frames_in_pack = 1;
			index_over = index_down = index_nact = 0;
		}
		ScaleObject = gameObject;
    }

	public virtual void SetActive (bool _active) {
		IsActive = _active;
		// The inactive offset is added to the pack start: pack 2 with 4 frames shows frame 8 when
		// active and 11 when inactive.
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack + index_nact * (IsActive ? 0 : 1)];
	}

	public void SetInteractive (bool _active, bool _call_mouse_enter = false) {
		IsActive = _active;
		// Hover is replayed only on request and only if the pointer has not left, so a button
		// enabled under a resting cursor shows its hover state.
		if (IsActive && !MouseLeave && _call_mouse_enter)
			OnMouseEnter();
	}

	public void SetFramesInPack (int _frames_in_pack, int _index_nact) {
		frames_in_pack = _frames_in_pack;
		index_nact = _index_nact;
	}

	public SpriteRenderer GetSprite {
		get {
			return sprite;
		}
	}

	public float Width {
		get {
			return sprite.bounds.size.x;
		}
	}

	public float Height {
		get {
			return sprite.bounds.size.y;
		}
	}

	public int NumPack {
		get {
			return num_pack;
		}
		set {
			num_pack = value;
			// This shows the first frame of the new pack; the pack must be below sprites.Length /
			// frames_in_pack or the index falls outside the array.
			sprite.sprite = sprites[num_pack * frames_in_pack];
		}
	}

	public void SetLocked (int _num_pack, Action _on_up) {
		NumPack = _num_pack;
		onLockedUp = _on_up;
	}

	public virtual void OnMouseOver () {
		// OnMouseOver fires every frame while the pointer is over the button. If the pointer
		// entered while MouseOut was true, OnMouseEnter returned early and left MouseLeave set;
		// this replays the enter once input is allowed again.
		if (!MouseOut && MouseLeave)
			OnMouseEnter();
	}

	public virtual void OnMouseEnter () {
		if (MouseOut)
			return;
		MouseLeave = false;
		// The tween is skipped when the normal and hover scales are equal.
		if (ScaleNorm != ScaleMax) {
			LeanTween.cancel(ScaleObject);
			LeanTween.scale(ScaleObject, new Vector3(ScaleMax, ScaleMax), ScaleDurUp).setEaseOutElastic();
		}
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack + index_over];
	}

	public virtual void OnMouseExit () {
		if (MouseOut)
			return;
		MouseLeave = true;
		if (ScaleNorm != ScaleMax) {
			LeanTween.cancel(ScaleObject);
			LeanTween.scale(ScaleObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic();
		}
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack];
	}

	public virtual void OnMouseDown () {
		// MouseLeave stops press and release after the pointer has left, so dragging off the
		// button cancels the click.
		if (MouseOut || MouseLeave)
			return;
        Reg.PlayButtonClick();
        if (ScaleMin != ScaleMax) {
			LeanTween.cancel(ScaleObject);
			LeanTween.scale(ScaleObject, new Vector3(ScaleMin, ScaleMin), ScaleDurDown).setEaseOutElastic();
		}
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack + index_down];
	}

	public virtual void OnMouseUp () {
		if (MouseOut || MouseLeave)
			return;
		// With OverlayedOnClick the button goes back to its normal scale and frame 0, since a
		// window will cover it and no exit event will arrive.
		float tar_size = OverlayedOnClick ? ScaleNorm : ScaleMax;
		int tar_index = OverlayedOnClick ? 0 : index_over;

		if (tar_size != ScaleMin) {
			LeanTween.cancel(ScaleObject);
			LeanTween.scale(ScaleObject, new Vector3(tar_size, tar_size), ScaleDurUp).setEaseOutElastic();
		}
		
		if (sprites.Length > 0)
			sprite.sprite = sprites[num_pack * frames_in_pack + tar_index];

		if (onUp != null)
			RunOnUp();
	}

	protected virtual void RunOnUp () {
		if (parent == null)
			parent = transform.root.gameObject;
		if (onUp != null && onUp.Length > 0)
			try {
				// A pack of 0 or below is the open state and sends onUp with onUpParameter to
				// parent. A higher pack calls onLockedUp, which is reached only when onUp is
				// non-empty.
				if (NumPack <= 0)
					parent.SendMessage(onUp, onUpParameter);
				else if (onLockedUp != null)
					onLockedUp();
			} catch (Exception e) {
				// Exceptions from the handler are printed and swallowed, so a failing click does
				// not break input handling.
				print(e);
			}
	}

	protected bool MouseOut {
		get {
			// An inactive button counts as having the mouse out, so every handler that checks
			// MouseOut ignores input while inactive.
			return !IsActive || Reg.MouseOut();
		}
	}
}
