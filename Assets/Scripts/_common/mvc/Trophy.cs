/*
 * Trophy button that slides out a localized description panel in a configured direction while
 * hovered, and can switch to its unlocked sprite. SetId fills the description and computes the
 * panel's start and end offsets, so it must run before hover animates the panel. Open shows sprite
 * 1, with an optional bounce. SetCount fills a second text only while NumPack is 0. Lock enables
 * or disables interaction depending on scroll direction and the UnlockTop flag.
 */
using UnityEngine;

public class Trophy : SpriteButton {
    private enum Direction {
        Up,
        Down,
        Left,
        Right
    }

    [SerializeField]
    private SpriteRenderer Desc;

    [SerializeField]
    private Direction DescDir;
    [SerializeField]
    private bool UnlockTop;

    private TextMesh Count;

    private float StartX;
    private float NextX;

    private float StartY;
    private float NextY;

    protected override void Awake()
    {
        base.Awake();

        // Over and down states both use frame index 0.
        index_over = index_down = 0;

        ScaleMax = 1.1f;
        ScaleDurUp = 1f;
        onUp = null;

        frames_in_pack = 1;
        num_pack = 0;
    }

    public void SetId(int _id)
    {
        GetComponentsInChildren<TextMesh>(true)[0].text = Achievement.ConvertDescription(Loc.GetString("TROPHY_"+_id));
        // Left and right panels slide on x from 0.8 to 1.3 units out; up and down panels slide on
        // y from 0.5 to 0.9.
        if (DescDir == Direction.Right || DescDir == Direction.Left) {
            NextX = DescDir == Direction.Right ?  1.3f : -1.3f;
            StartX = DescDir == Direction.Right ? 0.8f : -0.8f;
            StartY = NextY = 0f;
        }
        else if (DescDir == Direction.Up || DescDir == Direction.Down) {
            NextY = DescDir == Direction.Up ? 0.9f : -0.9f;
            StartY = DescDir == Direction.Up ? 0.5f : -0.5f;
            StartX = NextX = 0f;
        }
        Desc.transform.localPosition = new Vector3(StartX, StartY);
    }

    public void Open(bool _effect = false)
    {
        frames_in_pack = 1;
        num_pack = 1;
        sprite.sprite = sprites[1];
        if (_effect)
        {
            // Cancels running tweens, pops to 1.5 scale in 0.2 s, then settles back to 1 with an
            // elastic ease over 1.2 s.
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, new Vector3(1.5f, 1.5f), 0.2f).setEaseOutSine().setOnComplete(() => {
                LeanTween.scale(gameObject, new Vector3(1, 1), 1.2f).setEaseOutElastic();
            });
        }
    }

    public void SetCount(string _value)
    {
        // Needs at least two TextMesh children, inactive ones included; the second holds the
        // count.
        Count = GetComponentsInChildren<TextMesh>(true)[1];
        if (Count != null && NumPack == 0)
        {
            Count.text = _value;
        }
        else
        {
            Count.text = string.Empty;
        }
    }

    public void Lock(bool _scroll_up)
    {
        // XOR: interaction is enabled when the scroll direction matches UnlockTop, e.g. scrolling
        // up with UnlockTop true; otherwise it is disabled.
        if (_scroll_up ^ UnlockTop)
        {
            SetInteractive(false, false);
        }
        else
        {
            SetInteractive(true, false);
        }
    }

    private void SetActiveDesc(bool _active)
    {
        // Stops any slide in progress so a quick enter and exit restart from a known state.
        LeanTween.cancel(Desc.gameObject);
        if (_active)
        {
            Desc.gameObject.transform.localPosition = new Vector3(StartX, StartY);
            // The panel is activated when the outward slide starts and deactivated only after the
            // return slide ends, so it stays visible while sliding back.
            LeanTween.moveLocal(Desc.gameObject, new Vector2(NextX, NextY), 0.3f).setEaseInOutSine().setOnStart(() => {
                DescActive(true);
            });

            Tween.alphaBruteText(Desc.gameObject, 0, 1, 0.25f, 0f, LeanTweenType.easeInOutSine, LeanTweenType.once, null);
        }
        else
        {
            LeanTween.moveLocal(Desc.gameObject, new Vector3(StartX, StartY), 0.3f).setEaseInOutSine().setOnComplete(() => {
                DescActive(false);
            });
            Tween.alphaBruteText(Desc.gameObject, 1, 0, 0.25f, 0f, LeanTweenType.easeInOutSine, LeanTweenType.once, null);
        }
    }

    private void DescActive(bool _active) {
        Desc.gameObject.SetActive(_active);
    }

    public override void OnMouseEnter()
    {
        // Hover handling, including the base behaviour, is skipped while MouseOut is set.
        if (MouseOut) return;
        SetActiveDesc(true);
        base.OnMouseEnter();
    }

    public override void OnMouseExit()
    {
        if (MouseOut) return;
        SetActiveDesc(false);
        base.OnMouseExit();
    }
}
