/*
 * A button that launches the Mini1010 minigame. Release fades ScreenMosaics in, activates the
 * Mini1010 found under it and opens it at this button's position with close and complete
 * callbacks. Completion invokes onComplete, then does the same fade-out as closing. Hover and
 * press scale the object with elastic tweens, and every pointer handler does nothing while
 * Reg.MouseOut is true.
 */
using UnityEngine;
using System;

public class ButtonRunMG : MonoBehaviour {
	public Action onComplete;

	float ScaleMax = 1.1f,
		 ScaleMin = 1f;

	public ButtonRunMG () {

	}

	void Start () {
		// Adds a collider of radius 0.32 only when none exists on this object or its children,
		// since Unity's OnMouse events need a collider.
		if (GetComponentInChildren<CircleCollider2D>() == null)
			gameObject.AddComponent<CircleCollider2D>().radius = 0.32f;
		BeforeSolvingMG();
	}

	void OnDestroy () {
		Destroy(GetComponentInChildren<CircleCollider2D>());
	}

	void BeforeSolvingMG () {
	}

	void OnCloseMG () {
		ScreenMosaics.Self.Fade(false);
	}

	void OnCompleteMG () {
		if (onComplete != null)
			onComplete();
		OnCloseMG();
	}

	void RunOnUp () {
		ScreenMosaics.Self.Fade(true);
		// The includeInactive argument lets an inactive Mini1010 still be found before it is
		// switched on below.
		Mini1010.Self = ScreenMosaics.Self.GetComponentInChildren<Mini1010>(true);
		Mini1010.Self.gameObject.SetActive(true);
		Mini1010.Self.Open(transform.position, OnCloseMG, OnCompleteMG);
	}

	public void OnMouseEnter () {
		if (MouseOut)
			return;
		Tween.cancel(gameObject);
		Tween.scale(gameObject, new Vector3(ScaleMax, ScaleMax), 0.75f).setEaseOutElastic();
	}

	public void OnMouseExit () {
		if (MouseOut)
			return;
		Tween.cancel(gameObject);
		Tween.scale(gameObject, new Vector3(ScaleMin, ScaleMin), 0.75f).setEaseOutElastic();
	}

	public void OnMouseDown () {
		if (MouseOut)
			return;
		Reg.PlayButtonClick();
		Tween.cancel(gameObject);
		Tween.scale(gameObject, new Vector3(ScaleMin, ScaleMin), 0.75f).setEaseOutElastic();
	}

	void OnMouseUp () {
		if (MouseOut)
			return;
		Tween.cancel(gameObject);
		Tween.scale(gameObject, new Vector3(1f, 1f), 1f).setEaseOutElastic();
		RunOnUp();
	}

	bool MouseOut {
		get {
			return Reg.MouseOut();
		}
	}
}
