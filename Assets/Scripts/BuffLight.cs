/*
 * Shows a spinning sprite that follows the pointer, sized by an upgrade level. The Upd delegate
 * makes Update track the pointer only while the light is running.
 */
using System;
using UnityEngine;
 
public class BuffLight : MonoBehaviour {
	public static BuffLight Self;
	private SpriteRenderer spr;
	private Action Upd = ()=> {};
	private float[] scales = new float[]{0.6f,0.75f,0.9f};

	private void Awake() {
		Self = this;
		spr = GetComponent<SpriteRenderer>();
		spr.enabled = false;
	}

	public void StartEx() {
		spr.enabled = true;
		gameObject.SetActive(true);

		// Reg.Upgrades[1] indexes scales directly, so level 0 gives 0.6 and level 2 gives 0.9.
		transform.localScale = new Vector3(scales[Reg.Upgrades[1]], scales[Reg.Upgrades[1]],1);

		Tween.rotate(gameObject, Vector3.forward,360,15, 0,LeanTweenType.linear, LeanTweenType.clamp);

		// Stop removes this same handler, so the sprite no longer moves after it is hidden.
		Upd += SetPos;
	}
	public void Stop() {
		spr.enabled = false;
		gameObject.SetActive(false);
		Tween.cancel(gameObject);
		Upd -= SetPos;
	}
	private void SetPos() {
		transform.position = new Vector3(Reg.MousePos.x, Reg.MousePos.y);
	}

	private void Update() {
		Upd();
	}
}
