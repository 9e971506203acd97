/*
 * One clue digit with a palette color, an optional animated strike-through and an optional
 * question state. In the question state a ButtonRunMG component and a DigitAttn glow are attached.
 * SetSprite stores the real digit image so that leaving the question state can restore it and
 * notify ScreenMosaics. That happens either through the component's onComplete or by striking.
 */
using UnityEngine;

public class Digit : MonoBehaviour
{
    [HideInInspector]
    public float BaseX;
    [HideInInspector]
    public float BaseY;
    [HideInInspector]
    public int ColorIndex;

    //для анимации
    [HideInInspector]
    public Vector3 StartPos;
    [HideInInspector]
    public Vector3 NextPos;
    [HideInInspector]
    public DigitAttn DA;

    bool Striked;
    private Sprite Sprite;
    private SpriteRenderer digit;
    private ButtonRunMG RunMG;

    [SerializeField]
    private SpriteRenderer strike;

    private void Awake()
    {
        strike.enabled = false;
        digit = GetComponent<SpriteRenderer>();
    }

    public void SetActiveGlow(bool _act)
    {
        if (DA != null)
            DA.Show(_act);
    }

    public void SetActive(bool _act)
    {
        if (gameObject != null)
            gameObject.SetActive(_act);
    }

    public void SetPos(float _x, float _y)
    {
        BaseX = _x;
        BaseY = _y;
        // Fetched again here so that positioning works even before Awake has run.
        digit = GetComponent<SpriteRenderer>();
        digit.transform.position = new Vector3(BaseX, BaseY, 1f);
    }

    public void SetSprite(Sprite _sprite)
    {
        digit.sprite = _sprite;
        Sprite = _sprite;
    }

    public string GetSpriteName()
    {
        return digit.sprite.name;
    }

    public void SetColor(int _color_index)
    {
        ColorIndex = _color_index;

        digit.color = Var.ColorsD[ColorIndex];
        strike.color = Var.ColorsD[ColorIndex];
    }

    public void SetAlpha(float _alpha)
    {
        digit.color = new Color(digit.color.r, digit.color.g, digit.color.b, _alpha);
        strike.color = new Color(strike.color.r, strike.color.g, strike.color.b, _alpha);
    }

    public void SetStrike(bool _strike)
    {
        float l = 0.7f;
        if (_strike && !Striked)
        {
            // Must come before the dimming, because restoring the digit's color afterwards would
            // undo it.
            RemoveQuestion();

            Striked = _strike;
            // The digit is dimmed to 70%, so (1, 0.5, 0) becomes (0.7, 0.35, 0). The strike takes
            // that dimmed color at full opacity and grows from zero over 1.2 s.
            digit.color = new Color(digit.color.r * l, digit.color.g * l, digit.color.b * l, 0.99f);
            strike.color = new Color(digit.color.r, digit.color.g, digit.color.b, 1f);
            strike.enabled = true;

            strike.transform.localScale = new Vector3(0, 0);
            Tween.scale(strike.gameObject, new Vector3(1, 1), 1.2f, 0);
        }
        else if (Striked && !_strike)
        {
            // Repeating the current state does nothing. Unstriking restores the palette color and
            // full alpha and hides the strike.
            Striked = _strike;
            SetColor(ColorIndex);
            SetAlpha(1f);
            strike.enabled = false;
        }
    }

    public bool IsStriked { get { return Striked; } }

    public void SetQuestion(Sprite _sprite, DigitAttn _da)
    {
        // Only the first call takes effect while a question is pending; later calls keep the
        // existing sprite and glow.
        if (RunMG == null)
        {
            RunMG = gameObject.AddComponent<ButtonRunMG>();
            digit.sprite = _sprite;
            digit.color = Color.white;
            DA = _da;
            RunMG.onComplete = RemoveQuestion;
        }
    }

    private void RemoveQuestion()
    {
        if (RunMG != null)
        {
            Destroy(RunMG);

            digit.sprite = Sprite;
            digit.color = Var.ColorsD[ColorIndex];
            DA = null;

            ScreenMosaics.Self.RemoveQuestion();
        }
    }
}
