/*
 * Drives one palette button. It tints its color sprite from the scene palette, grows and lightens
 * on hover, and shrinks and plays a click on press. On release it asks ButtonColorPanel to make
 * its color current. Init needs the child sprites that Awake collects, so it must run after Awake.
 * One overlay sprite shows either selection (Patch[1]) or completion (Patch[0]), and a finished or
 * inactive button ignores both selection and mouse input.
 */
using UnityEngine;

public class ButtonColor : MonoBehaviour
{
    [Tooltip("Если true, то кнопку желательно 'возвращать' в нормальное состояние после нажатия, т.к. она будет перекрыта окном и потеряет фокус.")]
    [SerializeField]
    private Sprite[]Patch;
    /// <summary>
    /// Index of the overlay child in Sprites; the color child is ColorSpriteId, which stays 0.
    /// </summary>
    private int ColorPatchId = 2;

    private int Id;
    private int SortingOrder;
    private SpriteRenderer[]Sprites;
    private int ColorSpriteId;
    private float ColorNorm = 1f;
    private float ScaleNorm = 1f;
    private float ScaleMax = 1.03f;
    private float ScaleMin = 0.92f;
    private bool MouseLeave;
    private bool IsActive = true;
    private bool IsComplete;

    protected virtual void Awake()
    {
        Sprites = GetComponentsInChildren<SpriteRenderer>(true);
    }

    public void Init(int _id)
    {
        Id = _id;

        // Buttons past the number of scene colors are hidden and disabled. For example, with 4
        // scene colors and 6 buttons, Ids 4 and 5 go dark.
        if (Id < Config.SceneColors.Count)
        {
            Sprites[ColorSpriteId].color = Var.Colors[Config.SceneColors[Id]] * new Color(ColorNorm, ColorNorm, ColorNorm);
            Sprites[ColorPatchId].sprite = null;
            SetActive(true);
            Sprites[ColorSpriteId].enabled = true;
            Sprites[ColorPatchId].enabled = true;
            SetComplete(false);
        }
        else
        {
            SetActive(false);
            Sprites[ColorSpriteId].enabled = false;
            Sprites[ColorPatchId].enabled = false;
        }
    }

    public void Select(bool _select)
    {
        // A finished button keeps its Patch[0] overlay and its scale, so selection can't override
        // it.
        if (IsComplete) return;
        
        if (_select)
        {
            SetScale(ScaleMax);
            Sprites[ColorPatchId].sprite = Patch[1];
        }
        else
        {
            SetScale(ScaleNorm);
            Sprites[ColorPatchId].sprite = null;
        }
    }

    public void SetActive(bool _active)
    {
        IsActive = _active;
    }

    public void SetComplete(bool _complete)
    {
        IsComplete = _complete;

        if (IsComplete)
            Sprites[ColorPatchId].sprite = Patch[0];
        else
            Sprites[ColorPatchId].sprite = null;
    }

    public bool IsAvail()
    {
        return IsActive && !IsComplete;
    }

    public virtual void OnMouseEnter()
    {
        if (CantClicked) return;
        MouseLeave = false;

        SetScale(ScaleMax, 1f);
        SetLight();
    }

    public virtual void OnMouseExit()
    {
        if (CantClicked) return;
        MouseLeave = true;

        SetScale(ScaleNorm, 1f);
        SetDark();
    }

    public void OnMouseDown()
    {
        // A press is dropped if the pointer has left the button, so OnMouseUp then only restores
        // the scale.
        if (CantClicked || MouseLeave) return;

        SetScale(ScaleMin);
        Reg.PlayButtonClick();
    }

    public virtual void OnMouseUp()
    {
        if (CantClicked) return;

        if (MouseLeave)
        {
            SetScale(ScaleNorm, 1f);
        }
        else
        {
            // The panel's SetColor calls Select on every button, which rescales this one to
            // ScaleMax and resets the others.
            ButtonColorPanel.Self.SetColor(Id);
        }
    }

    protected bool CantClicked
    {
        // Input is blocked while the button is inactive or finished, or while Reg.MouseOut()
        // returns true.
        get { return !IsActive || IsComplete || Reg.MouseOut(); }
    }

    private void SetDark()
    {
        // With ColorNorm at 1 the multiply leaves the palette color unchanged, so this gives the
        // same color as SetLight.
        Sprites[ColorSpriteId].color = Var.Colors[Config.SceneColors[Id]] * new Color(ColorNorm, ColorNorm, ColorNorm);
    }

    private void SetLight()
    {
        Sprites[ColorSpriteId].color = Var.Colors[Config.SceneColors[Id]];
    }

    private void SetScale(float _scale, float _time = 1f)
    {
        Tween.cancel(gameObject);
        Tween.scale(gameObject, new Vector3(_scale, _scale), _time, 0);
    }
}
