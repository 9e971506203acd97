/*
 * A toggle button that flips between sprite packs 0 and 1 on each release and tells ScreenMosaics
 * to switch the mouse mode.
 */
using UnityEngine;

public class MouseSwitcher : SpriteButton {
	public static MouseSwitcher Self;

	public MouseSwitcher () {
		
	}

	void Start () {
        Self = this;
		frames_in_pack = 1;
		index_over = 0;
		index_down = 0;
		// The base Awake already ran with the default frame settings; calling it again recomputes
		// the frame indexes and the first sprite for one frame per pack.
		base.Awake();
	}

	public override void OnMouseUp () {
		// This writes the field rather than NumPack; base.OnMouseUp below then draws the sprite
		// from the new pack.
		num_pack = num_pack == 0 ? 1 : 0;
		ScreenMosaics.Self.MouseSwitch();
		base.OnMouseUp();
	}
}
