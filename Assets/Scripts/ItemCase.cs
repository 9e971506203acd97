/*
 * Pops an item sprite in at screen centre with a spinning light, pulses it, flies it to (4.9,-2)
 * while shrinking, then fades it and hides the case. Each step starts from the previous tween's
 * completion callback. Every item scale is a multiple of that item's entry in Scales.
 */
using UnityEngine;
 
public class ItemCase : MonoBehaviour {
	[SerializeField]
	private SpriteRenderer Item;
	[SerializeField]
	private SpriteRenderer Light;

	[SerializeField]
	private Sprite[] Items;

	private int Id;
	/// <summary>
	/// Holds a base scale per item, at the same index as Items.
	/// </summary>
	private Vector3[] Scales = new Vector3[] {
		new Vector3(0.5f,0.5f),
		Vector3.one,
		Vector3.one,
		Vector3.one,
		Vector3.one,
		Vector3.one,
		Vector3.one,
		new Vector3(0.9f,0.9f),
		Vector3.one,
		Vector3.one,
		new Vector3(0.6f,0.6f),
	};


	public void StartEx(int _id) {
		// _id is 1-based, so StartEx(1) shows Items[0] at scale 0.5.
		--_id;
		Id = _id;

		Item.sprite = Items[Id];
		Item.transform.localScale = Scales[Id];

		transform.position = Vector3.zero;
		gameObject.SetActive(true);
		StartScale();
	}

	private void StartScale() {
		Tween.rotate(Light.gameObject, Vector3.forward, 90,1, 0, LeanTweenType.linear, LeanTweenType.punch);

		// Pulses the item 1.2, 1.0, 1.2 times its base scale at 0.25 seconds each, then calls
		// Move.
		Tween.scale(Item.gameObject, Scales[Id]*1.2f, 0.25f).setOnComplete(()=> {
			Tween.scale(Item.gameObject, Scales[Id]*1.0f, 0.25f).setOnComplete(()=> {
				Tween.scale(Item.gameObject, Scales[Id]*1.2f, 0.25f).setOnComplete(Move);
			});
		});

		Tween.alphaBrute(gameObject, 0,1, 0.25f);
	}
	private void Move() {
		Tween.move(gameObject, new Vector3(4.9f, -2.0f),1, 0, LeanTweenType.linear, null, EndScale);
		Tween.scale(Item.gameObject, Scales[Id]*0.3f, 1);
		Tween.scale(Light.gameObject, new Vector3(0.5f,0.5f), 1);
	}
	private void EndScale() {
		// Settles the item at 0.35, then fades for 0.2 seconds while it shrinks to 0.25, and
		// deactivates once the shrink ends.
		Tween.scale(Item.gameObject, Scales[Id]*0.35f, 0.25f).setOnComplete(()=> {
			Tween.alphaBrute(gameObject, 1,0, 0.2f);
			Tween.scale(Item.gameObject, Scales[Id]*0.25f, 0.25f).setOnComplete(()=> {
				gameObject.SetActive(false);
			});
		});

	}
}
