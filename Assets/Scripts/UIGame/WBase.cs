using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class WBase : MonoBehaviour
{
    [HideInInspector]
    public GameObject ParentWindow; // window that is hidden but active beneath this one
    [HideInInspector]
    public ScreenBase ParentScene; // screen parent
    public string[] labels;
    protected Button[] buttons;  // buttons to enable after window is initialized
    protected CanvasGroup cg; // CanvasGroup of window
    protected Component window; // Component "Canvas" of window canvas
    protected Text[] texts; // texts to localize
    protected Action BeforeShow, AfterShow; // callbacks to execute before and after window is shown

    /// <summary>
    /// Index into GetComponentsInChildren&lt;Canvas&gt;(), which includes this object's own Canvas
    /// first, so at least two Canvases must exist.
    /// </summary>
    protected int first_window = 1; // first messagebox at multiple message boxes list

    protected float scaleStart = 0.8f;
    protected float scaleFin = 1.0f;
    private int tween_alpha;  // id of current fading tween 

    Sprite[] spr_norm; // normal states of buttons
    Sprite[] spr_dis; // disabled states

    public Action OnOpen; // callbacks if needed
    public Action OnClose;

    // collect texts to localize
    protected virtual void Awake()
    {
        texts = gameObject.GetComponentsInChildren<Text>();
    }

    // generic method
    protected virtual void Start()
    {
        Init();
        Open();
        FadeParentScene(true); // common effect for all windows
    }

    // method that should be called at each window if inherited from WBase
    protected virtual void Init()
    {
        if (labels != null && texts != null)
        {
            for (int i = 0; i < labels.Length && i < texts.Length; ++i)
            {
                texts[i].text = Loc.GetString(labels[i]);
            }
        }

        // get messagebox
        cg = GetComponentInChildren<CanvasGroup>();
        // Starts invisible; ShowWindow fades it in from zero.
        cg.alpha = 0.0f;

        // Scaled down to scaleStart so the show bounce can grow it to full size.
        window = GetComponentsInChildren<Canvas>()[first_window];
        window.transform.localScale = new Vector3(scaleStart, scaleStart);

        // get box buttons
        buttons = GetComponentsInChildren<Button>();

        // Storing the normal and disabled states of each button at this moment
        spr_norm = new Sprite[buttons.Length];
        spr_dis  = new Sprite[buttons.Length];
        // Every button needs an Image component, or GetComponent returns null and this throws.
        for(int i = 0; i < spr_norm.Length; ++i)
        {
            spr_norm[i] = buttons[i].GetComponent<Image>().sprite;
            spr_dis[i]  = buttons[i].spriteState.disabledSprite;
        }

        // adding sound to all buttons
        foreach(Button bt in buttons)
        {
            bt.gameObject.AddComponent<SoundClick>();
        }
    }

    // show window activity
    protected virtual void Open()
    {
        // show window
        ShowWindow(window.gameObject, cg);

        // we are going away, so hide background window
        if(ParentWindow != null)
        {
            // Null means nothing is invoked after the fade, so the parent stays active and can be
            // shown again.
            ParentWindow.GetComponent<WBase>().HideParent(null);
        }

        // block until window is NOT shown
        ButtonsEnable(false);

        // Runs right after the fade-in starts, not after it ends; buttons stay disabled until
        // then.
        if(OnOpen != null)
        {
            OnOpen(); // init here
        }
    }

    // button action: go back
    public virtual void Continue()
    {
        Close();
    }

    // hide window but it can be still used later
    public virtual void Close()
    {
        // "Destroy" is invoked by name once the fade-out completes; OnClose below runs before
        // that, while the window is still fading.
        CloseParam("Destroy");

        if(OnClose != null)
        {
            OnClose();  // close here
        }
    }

    // window parameters, when it's closing
    public void CloseParam(string _onClose, float _time_scale = 0.25f, float _time_blend = 0.2f)
    {
        // go back - hide first window
        HideWindow(window.gameObject, cg, delegate
        { 
            if(_onClose != null)
            {
                // Invoked by method name, so renaming the target method breaks this silently.
                Invoke(_onClose, 0.0f);
            }
        });

        // center and fade out background window and
        // show window with back button only if we are in personal window, not in global
        if(ParentWindow != null && _onClose == "Destroy")
        {
            // The parent is re-shown only for "Destroy"; other close modes leave it hidden.
            ParentWindow.GetComponent<WBase>().ShowParent();
        }

        // Undoes the FadeParentScene(true) done in Start.
        FadeParentScene(false);
    }

    // private common things to do before deleting windows: cancel all tweens & reset
    protected virtual void Destroy()
    {
        // Tweens are cancelled before deactivation so their callbacks don't touch a destroyed
        // object.
        LeanTween.cancel(window.gameObject);
        LeanTween.cancel(this.gameObject);

        window.gameObject.SetActive(false);
        this.gameObject.SetActive(false);

        Destroy(this.gameObject);
    }

    #region Show & Hide window
    protected void SetAlpha(float _alpha)
    {
        if(cg != null)
            cg.alpha = _alpha;
    }

    protected void SetAlpha(CanvasGroup _cg, float _alpha)
    {
        if(_cg != null)
            _cg.alpha = _alpha;
    }

    // enable/disable all buttons
    protected void ButtonsEnable(bool _enable)
    {
        if(buttons != null)
        {
            foreach(Button bt in buttons)
            {
                // Only interactable buttons are toggled, and `enabled` is changed rather than
                // `interactable`, so the disabled sprite never shows during fades.
                if(bt != null && bt.interactable) 
                bt.enabled = _enable; 
            }
        }
    }

    // resize text if it does not fit into rectangle
    protected void FitText(Text _txt)
    {
        // adaptive font size if text exceeds rectangle
        while(_txt.preferredHeight > _txt.rectTransform.rect.height)
        {
            // Shrinks one point per pass; preferredHeight is re-measured after each change.
            _txt.fontSize--;
        }
    }

    // showing window
    void ShowWindow(GameObject _window, CanvasGroup _cg)
    {
        float t_appear = 0.3f;

        _cg.alpha = 0.0f;

        if(BeforeShow != null)
        {
            BeforeShow();
        }

        Tween.cancel(window.gameObject);
        Tween.cancel(tween_alpha);

        // Bounce 1.02 → 0.99 → 1.0 at 0.1s each, lasting 0.3s in total, the same as t_appear.
        if(scaleStart != 1.0f)
        {
            LeanTween.scale(window.gameObject, new Vector3(1.02f, 1.02f), 0.1f).setEaseOutCubic().
            setOnComplete(() => LeanTween.scale(window.gameObject, new Vector3(0.99f, 0.99f), 0.1f).setEaseInOutSine().
            setOnComplete(() => LeanTween.scale(window.gameObject, new Vector3(1.0f, 1.0f), 0.1f).setEaseInSine()));
        }

        // The id is kept so the next show or hide can cancel this fade.
        tween_alpha = LeanTween.value(_cg.alpha, 1.0f, t_appear).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float value) =>
        {
            SetAlpha(_cg, value);
        }).setOnComplete(() =>
        {
            // Buttons become usable only after the fade-in finishes.
            ButtonsEnable(true);
            if(AfterShow != null)
            {
                AfterShow();
            }
        }).id;
    }

    // hiding window moving it outside boundary
    void HideWindow(GameObject _window, CanvasGroup _cg, Action _onComplete)
    {
        // With no CanvasGroup the fade starts from fully opaque.
        float alpha = _cg != null ? _cg.alpha : 1;

        float t_disappear = 0.2f;

        float t_time_scale = 0.2f;

        // Disabled first so nothing can be pressed again during the fade-out.
        ButtonsEnable(false);

        LeanTween.cancel(_window);
        LeanTween.cancel(tween_alpha);

        if(scaleStart != 1.0f)
        {
            // Runs for 0.2s, alongside the 0.2s alpha fade.
            LeanTween.scale(window.gameObject, new Vector3(scaleStart, scaleStart), t_time_scale).setEase(LeanTweenType.easeInOutSine);
        }

        LeanTween.value(alpha, 0, t_disappear).setEase(LeanTweenType.easeInOutSine).
            setOnUpdate((float value) => 
            {
                SetAlpha(_cg, value);
            }).
            setOnComplete(_onComplete);
    }

    //=======================================
    #endregion
    #region Hide & Show parent (to show AdBlock over with button "Remove Ads")
    // showing parent (reverce hiding window)
    public void ShowParent()
    {
        // Replays the full show, including BeforeShow, AfterShow and the bounce.
        ShowWindow(window.gameObject, cg);
    }

    // hiding parent
    public void HideParent(string _onClose)
    {
        // Hides only by alpha and scale; the object stays active underneath.
        HideWindow(window.gameObject, cg, delegate
        { 
            if(_onClose != null)
            {
                Invoke(_onClose, 0.0f);
            }
        });

    }
    //===========================================
    #endregion
    #region SpriteRenderer over game Background
    public void FadeParentScene(bool _fade)
    {
        if(ParentScene != null)
            ParentScene.Fade(_fade);
    }
    //===========================================
    #endregion

    public void PlayClick()
    {
        Reg.PlayButtonClick();
    }
}
