/*
 * Handles pointer events for UI sliders, acting on the GameObject's name. Releasing the slider
 * named SliderSound plays a sound. While the pointer is over SliderZoom, the mouse wheel zooms the
 * painting through PaintManager. Enter and exit events keep the hover flag that Update checks.
 */
using UnityEngine;
using Evberio.Painting;
using UnityEngine.UI;

public class SliderHandler : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerUpHandler {
	bool IsMouseOver;

	public SliderHandler () {

	}

	
	public void OnPointerDown (UnityEngine.EventSystems.PointerEventData ed) {
	}

	public void OnPointerUp (UnityEngine.EventSystems.PointerEventData ed) {
		if (name == "SliderSound")
			Reg.PlaySound("snd_token");
	}

	public void OnPointerEnter (UnityEngine.EventSystems.PointerEventData ed) {
		IsMouseOver = true;
	}

	public void OnPointerExit (UnityEngine.EventSystems.PointerEventData ed) {
		IsMouseOver = false;
	}
	
	void Update () {
		if (name == "SliderZoom" && IsMouseOver && Input.GetAxis("Mouse ScrollWheel") != 0) {
			// The wheel delta is multiplied by 1.5, so a wheel step of 0.1 zooms by 0.15.
			PaintManager.Self.Zoom(Input.GetAxis("Mouse ScrollWheel") * 1.5f, 0);
		}
	}
}
