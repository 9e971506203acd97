/*
 * A piece of a colour block. It shows its colour sprite, queries the nest colliders it overlaps to
 * compute snapping and to mark nests, and passes its mouse events to Mini1010.Self with its parent
 * object as the block.
 */
using System;
using UnityEngine;
 
public class Mini1010Cell : MonoBehaviour {
	[SerializeField]
	private SpriteRenderer sprite;
	private int ColorId;

	private BoxCollider2D[] overlaps;
	private ContactFilter2D cfilter;
	private BoxCollider2D box;


	private void Start() {
		overlaps = new BoxCollider2D[20];
		cfilter = new ContactFilter2D();
		box = GetComponent<BoxCollider2D>();
	}

	public void SetSprite(int _color_id) {
		sprite.sprite = ScreenMosaics.Self.imagesCells[_color_id];
	}
	public void SetLight(bool _light) {
		// Unlit cells are tinted 0.9 grey, and lit ones show full colour.
		float v = _light ? 1f : 0.9f;
		sprite.color = new Color(v, v, v);
	}

	/// <summary>
	/// Among the overlapping colliders that carry an empty Mini1010Nest, picks the one nearest this
	/// cell, within 19 units. It returns the vector from the cell to that nest, or (123,456) when
	/// there is none.
	/// </summary>
	public Vector3 CheckOverlaps() {
		Vector3 v = new Vector3(123, 456);
		float dist = 19f;
		overlaps = new BoxCollider2D[10];

		// The depth filter limits results to colliders whose z is no greater than this cell's z.
		cfilter.useDepth = true;
		cfilter.maxDepth = transform.position.z;

#pragma warning disable CS0618 // Тип или член устарел
		box.OverlapCollider(cfilter, overlaps);
#pragma warning restore CS0618 // Тип или член устарел

		foreach (BoxCollider2D n in overlaps) {
			if (n != null && n.GetComponent<Mini1010Nest>() != null && (n.GetComponent<Mini1010Nest>()).Block==null)
				if (Vector3.Distance(n.transform.position, transform.position) < dist ) {
					dist = Vector3.Distance(n.transform.position, transform.position);
					v = n.transform.position - transform.position;
				}
					
		}

		return v;
	}

	/// <summary>
	/// Assigns the block to every overlapping nest, not just the nearest one.
	/// </summary>
	public void SetNest(GameObject _block) {
		overlaps = new BoxCollider2D[10];

		cfilter.useDepth = true;
		cfilter.maxDepth = transform.position.z;

#pragma warning disable CS0618 // Тип или член устарел
		box.OverlapCollider(cfilter, overlaps);
#pragma warning restore CS0618 // Тип или член устарел

		foreach (BoxCollider2D n in overlaps) {
			if (n != null && n.GetComponent<Mini1010Nest>() != null) {
				(n.GetComponent<Mini1010Nest>()).Block = _block;
			}
		}
	}

	public void OnMouseDown() {
		// The parent object is the colour block that Mini1010 tracks.
		Mini1010.Self.TakeActiveBlock(transform.parent.gameObject,  transform.parent.position);
	}
	public void OnMouseDrag() {
		Mini1010.Self.Drag();
	}
	public void OnMouseUp() {
		Mini1010.Self.PutActiveBlock();
	}
	public void OnMouseEnter() {
		GameObject _block = transform.parent.gameObject;

		// A nested block is only lit or unlit. Hover scaling is skipped while any block is being
		// dragged.
		if (Mini1010.Self.blocksNested.IndexOf(_block)!=-1)
			Mini1010.Self.BlockLight(_block, true);

		if (Mini1010.Self.blocksNested.IndexOf(_block)!=-1 || _block==Mini1010.Self.blockActive || Mini1010.Self.blockActive!=null)
			return;

		Mini1010.Self.BlockEnter(_block, true);
	}
	public void OnMouseExit() {
		GameObject _block = transform.parent.gameObject;

		if (Mini1010.Self.blocksNested.IndexOf(_block)!=-1)
			Mini1010.Self.BlockLight(_block, false);

		if (Mini1010.Self.blocksNested.IndexOf(_block)!=-1 || _block==Mini1010.Self.blockActive || Mini1010.Self.blockActive!=null)
			return;

		Mini1010.Self.BlockEnter(_block, false);
	}
}
