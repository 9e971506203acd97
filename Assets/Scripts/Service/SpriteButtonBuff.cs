/*
 * A buff button with a cooldown bar. Go collects the child renderers, picks an icon by buff type
 * and upgrade level, and sets onUp to the buff's message name in place of the "BuffBuy" set in
 * Start. Recharge tweens a value from 0 to 1 over the type's cooldown, and CropTexture shrinks the
 * bar sprite to match; ChargeBoost adds 0.1 so charging ends sooner. Clicks are ignored while
 * charging, and the hover and press handlers tween only the base child sprite.
 */
using UnityEngine;

public class SpriteButtonBuff : SpriteButtonNew {
	enum BType {
		Dog = 0,
		Lamp = 1,
		Rocket = 2,
		Lightning = 3
	}
	[SerializeField]
	private BType BuffType;
	string[] BNames = new string[] {"BuffDog", "BuffLightSelect", "BuffRocket", "BuffHammerSelect"};
	/// <summary>
	/// These are indexes into the Sprites array of child renderers, so they depend on the child
	/// order in the hierarchy.
	/// </summary>
	int ProgressDark = 4,
		ProgressBar = 5,
		ProgressLock = 6;

	int CropValue;
	bool charging;

	SpriteRenderer[] Sprites;
	Texture2D Texture;
	Rect TRect;
	int active_height = 78;

	int[] BuffsCooldowns = new int[] {60, 180, 180, 120};

	float ChargeAdd;

	public SpriteButtonBuff () {
	}

	protected void Start () {
        indexBase = 1;
        indexLight = 2;
        indexDark = 3;
        onUp = "BuffBuy";
        AwakeEx();
    }

    public void Go () {
        indexBase = 1;
        indexLight = 2;
        indexDark = 3;
		Sprites = GetComponentsInChildren<SpriteRenderer>(true);
		// IconsBonuses holds three icons per buff type; Rocket (2) at upgrade 1 uses index 2*3+1 =
		// 7.
		SetSprite(ScreenMosaics.Self.IconsBonuses[(int)BuffType * 3 + Reg.Upgrades[(int)BuffType]]);
		
		Texture = Sprites[ProgressBar].sprite.texture;
		TRect = Sprites[ProgressBar].sprite.textureRect;
		// Shifts the bar down by half its pixel height at 100 pixels per unit; the cropped sprites
		// below use a bottom-centre pivot.
		Sprites[ProgressBar].transform.localPosition = new Vector3(0, -(TRect.height * 0.005f));

		onUp = BNames[(int)BuffType];
		// Charging starts on only in expert mode, which shows the dark, bar and lock sprites from
		// the start.
		Charging = Reg.ExpertMode;
		ChargeAdd = 0;
        AwakeEx();
    }

	public void Buy () {
	}

	public bool Charging {
		get {
			return charging;
		}
		set {
			charging = value;
			// Children 4 to 6 (dark, bar and lock) are shown or hidden together.
			for (int i = ProgressDark; i <= ProgressLock; i++)
				Sprites[i].gameObject.SetActive(charging);
		}
	}

	public void Recharge () {
		Charging = true;
		ChargeAdd = CropValue = 0;
		LeanTween.cancel(Sprites[ProgressBar].gameObject);
		// Cooldowns by type are Dog 60 s, Lamp 180 s, Rocket 180 s and Lightning 120 s. Each tween
		// value goes to CropTexture, and Ready runs on completion.
		LeanTween.value(Sprites[ProgressBar].gameObject, 0, 1, BuffsCooldowns[(int)BuffType]).setOnUpdate(CropTexture).setOnComplete(Ready);
	}

	public void Ready () {
		LeanTween.cancel(Sprites[ProgressBar].gameObject);
		Charging = false;
		ChargeAdd = 0;
		Fire();
	}

	void CropTexture (float _value) {
		// Boosts in ChargeAdd can push the sum to 1 before the tween ends; the charged sound then
		// plays and Ready cancels the tween.
		if (_value + ChargeAdd >= 1) {
			Reg.PlaySound("snd_bonus_charged");
			Ready();
		} else {
			// Example: at value 0.25 with no boost, height = (int)(78 - 19.5) = 58 pixels of bar
			// left.
			int height = (int)(active_height - active_height * (_value + ChargeAdd));
			// A new sprite is created only when the whole-pixel height changes.
			if (height != CropValue) {
				CropValue = height;
				// Keeps the bottom part of the texture rect with a bottom-centre pivot, so the bar
				// shrinks down toward its base.
				Sprites[ProgressBar].sprite = Sprite.Create(Texture, new Rect(TRect.x, TRect.y, TRect.width, CropValue), new Vector2(0.5f, 0));
			}
		}
	}

	protected override void RunOnUp () {
		// The click action is blocked while charging, but the hover and press visuals still play.
		if (Charging)
			return;
		base.RunOnUp();
	}

	public void ChargeBoost () {
		// Adds a tenth of the full charge through BoostValueSet; for a 180 s cooldown that saves
		// 18 s.
		Tween.value(ChargeAdd, ChargeAdd + 0.1f, 0.1f).setOnUpdate(BoostValueSet);
		Tween.scale(Sprites[indexBase].gameObject, new Vector3(1.2f, 1.2f), 0.1f).setOnComplete(() => {
			Tween.scale(Sprites[indexBase].gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic();
		});
	}

	void BoostValueSet (float _value) {
		ChargeAdd = _value;
	}

	void Fire () {
		// Spawns the ParticlesRing prefab as a child, drawn five sorting orders above the first
		// sprite, and destroys it after ten times its duration.
		var ps = Instantiate(Resources.Load<ParticleSystem>("ParticlesRing"), transform.position, new Quaternion(), transform);
		ps.GetComponent<Renderer>().sortingOrder = Sprites[0].sortingOrder + 5;
		Destroy(ps.gameObject, ps.main.duration * 10f);
	}

	public override void OnMouseEnter () {
		if (MouseOut)
			return;
		MouseLeave = false;
		LeanTween.cancel(Sprites[indexBase].gameObject);
		LeanTween.scale(Sprites[indexBase].gameObject, new Vector3(ScaleMax, ScaleMax), ScaleDurUp).setEaseOutElastic();

		SetLight(true);
		SetDark(false);
	}

	public override void OnMouseExit () {
		if (MouseOut)
			return;
		MouseLeave = true;
		LeanTween.cancel(Sprites[indexBase].gameObject);
		LeanTween.scale(Sprites[indexBase].gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic();

		SetLight(false);
		SetDark(false);
	}

	public override void OnMouseDown () {
		if (MouseOut || MouseLeave)
			return;
		Reg.PlayButtonClick();
		LeanTween.cancel(Sprites[indexBase].gameObject);
		LeanTween.scale(Sprites[indexBase].gameObject, new Vector3(ScaleMin, ScaleMin), ScaleDurDown).setEaseOutElastic();

		SetLight(false);
		SetDark(true);
	}

	public override void OnMouseUp () {
		if (MouseOut || MouseLeave)
			return;
		float tar_size = OverlayedOnClick ? ScaleNorm : ScaleMax;
		
		LeanTween.cancel(Sprites[indexBase].gameObject);
		LeanTween.scale(Sprites[indexBase].gameObject, new Vector3(tar_size, tar_size), ScaleDurUp).setEaseOutElastic();

		// The light stays on after release unless a covering window is expected.
		SetLight(!OverlayedOnClick);
		SetDark(false);
		if (onUp != null)
			RunOnUp();
	}
}
