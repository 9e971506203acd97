using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class WDialog : MonoBehaviour
{
    [HideInInspector]
    public GameObject ParentWindow; // window that is hidden but active beneath this one
    [HideInInspector]
    public ScreenBase ParentScene; // screen parent
    [SerializeField]
    private Text Reply;
    [SerializeField]
    private Text PressAnywhere;
    private CanvasGroup cg; // CanvasGroup of window
    private Button[] buttons; // buttons to enable after window is initialized
    protected List<string> texts = new List<string>(); // scenario texts list
    private List<GameObject> CharsD; // list of characters to show
    private List<int> CharsI; // list of character numbers - based on texts
    private List<List<Image>> PartsD; // list of parts for each char

    protected Action BeforeShow, AfterShow; // callbacks to execute before and after window is shown
    protected Action OnClose; // global close callback
    private int tween_alpha;  // id of current fading tween 
    int num_reply = -1; // current pointer to a part of dialog (phrase)

    /* extended start (as separate messages lists) */
    public void StartEx(int _num_dialog, Action _on_close = null)
    {
        OnClose = _on_close;
        CharsD = new List<GameObject>();
        CharsI = new List<int>();
        PartsD = new List<List<Image>>();

        cg = GetComponentInChildren<CanvasGroup>();
        // The window stays invisible, and its buttons unusable, until the fade-in in Show
        // completes.
        cg.alpha = 0.0f;

        buttons = GetComponentsInChildren<Button>();
        ButtonsEnable(false);

        // The parent screen is faded now and unfaded in Close, when the hide starts.
        FadeParentScene(true);

        LoadDialog(_num_dialog);
        LoadChars();

        // The first phrase is set before the fade-in starts. num_reply goes from -1 to 0.
        NextReply();
        Show();

        // ==> Language
        PressAnywhere.text = Loc.GetString("DIALOG_PRESS");
    }

    // read scenario with reference to abstract tags
    void LoadDialog(int _num)
    {
        // Keys run DIALOG_n_1, DIALOG_n_2 and so on. The first empty string ends the scenario.
        int i = 1;
        bool isEnded = false;
        while(!isEnded)
        {
            // format string: "DIALOG_x_n(C.Y)text"
            string s = Loc.GetString("DIALOG_" + _num + "_" + i++);
            if(s == string.Empty)
            {
                isEnded = true;
            }
            else
            {
                texts.Add(s);
                int c;  // char number
                // "(3.1)Hello" splits into ["", "3.1", "Hello"]. Text with no brackets stays one
                // piece.
                string[] pieces = s.Split('(', ')');
                if(pieces.Length == 1)
                {
                    // Without char data the phrase goes to char number 2, which is index 1.
                    c = 2;  // no char data
                }
                else
                {
                    string[] ids = pieces[1].Split('.');
                    // Char numbers in the text are 1-based. An unparsable value leaves 0, which
                    // the clamp below turns into index 0.
                    Int32.TryParse(ids[0], out c);
                }
                // special case: no char
                if(--c < 0)
                {
                    c = 0;
                }
                // add new
                if(CharsI.IndexOf(c) == -1)
                {
                    // Distinct chars in order of first appearance. LoadChars and NextReply need at
                    // least two of them.
                    CharsI.Add(c);
                }
            }
        }
    }

    // just switch them off to prepare for animation
    void LoadChars()
    {
        // CharsD follows hierarchy order of objects whose names contain "Char". A phrase's char
        // index refers to this order.
        Transform[] tt = GetComponentsInChildren<Transform>(true);
        List<Image> images = new List<Image>();
        for(int i = 0; i < tt.Length; i++)
        {
            if(tt[i].name.Contains("Char"))
            {
                CharsD.Add(tt[i].gameObject);
                PartsD.Add(new List<Image>());
                tt[i].GetComponentsInChildren<Image>(images);
                foreach(Image im in images)
                {
                    if(im.name.Contains("part"))
                    {
                        PartsD[PartsD.Count - 1].Add(im);
                        im.gameObject.SetActive(false);
                    }
                }
            }
        }

        // fix two first chars
        CharsD[CharsI[0]].SetActive(true);
        // The first two chars start visible, each showing its first part.
        CharsD[CharsI[1]].SetActive(true);
        PartsD[CharsI[0]][0].gameObject.SetActive(true);
        PartsD[CharsI[1]][0].gameObject.SetActive(true);
    }

    // show next text with highlighted char set
    void NextReply()
    {
        Reg.PlaySound("snd_click");
        if(++num_reply < texts.Count)
        {
            string[] pieces = texts[num_reply].Split('(', ')');
            // Same default as in LoadDialog, so indexes agree.
            string[] ids = (pieces.Length == 1 ? "2" : pieces[1]).Split('.'); // no char data: as LoadDialog
            int c;
            int p;
            Int32.TryParse(ids[0], out c);
            // The part index is 0-based. A missing part, passed as null, fails to parse and gives
            // part 0.
            Int32.TryParse(ids.Length > 1 ? ids[1] : null, out p);
            // special case: no char
            if(--c < 0)
            {
                c = 0;
            }
            // Only the first two distinct chars are paired: the one not speaking is dimmed.
            int other = (c == CharsI[0]) ? CharsI[1] : CharsI[0];
            SelectChar(c, p, true);
            SelectChar(other, 0, false);
            // The reply text is whatever follows the closing bracket.
            Reply.text = pieces[pieces.Length - 1];
        }
        else
        {
            // After the last phrase the window fades out and Destroy is invoked by name.
            Close("Destroy");
        }
    }

    // scrolling selected char and parts
    void SelectChar(int _num, int _part, bool _active)
    {
        if(_active)
        {
            for(int i = 0; i < PartsD[_num].Count; i++)
            {
                Image part = PartsD[_num][i];
                if(i == _part)
                {
                    part.gameObject.SetActive(true);
                    if(part.color.a != 1.0f)
                    {
                        // Only parts not already at full alpha are tweened in. Parts being hidden
                        // are deactivated when their fade ends.
                        Tween.value(part.color.a, 1.0f, 0.25f, LeanTweenType.easeInOutSine, delegate(float alpha)
                        {
                            SetPart(part, alpha);
                        });
                    }
                }
                else
                {
                    if(part.color.a != 0.0f)
                    {
                        Tween.value(part.color.a, 0.0f, 0.25f, LeanTweenType.easeInOutSine, delegate(float alpha)
                        {
                            SetPart(part, alpha);
                        }, delegate { part.gameObject.SetActive(false); });
                    }
                }
            }
            Tween.value(0.0f, 1.0f, 0.25f, LeanTweenType.easeInOutSine, delegate(float value)
            {
                SetChar(CharsD[_num], value);
            });
        }
        else
        {
            Tween.value(1.0f, 0.0f, 0.25f, LeanTweenType.easeInOutSine, delegate(float value)
            {
                SetChar(CharsD[_num], value);
            });
        }
    }

    // scale and color flat char value
    void SetChar(GameObject _char, float _value)
    {
        if(_char == null)
            return;
        // At 0 a char is 0.85 scale and 0.9 shade, at 1 it is 0.9 and 1.0. For example, 0.5 gives
        // 0.875 and 0.95. Alpha is kept.
        float scale = 0.85f + 0.05f * _value;
        float shade = 0.9f + 0.1f * _value;
        _char.transform.localScale = new Vector3(scale, scale, 1.0f);
        Image[] images = _char.GetComponentsInChildren<Image>();
        foreach(Image im in images)
        {
            im.color = new Color(shade, shade, shade, im.color.a);
        }
    }

    // set part alpha individual (for those who is not disappeared immediately)
    void SetPart(Image _part, float _alpha)
    {
        _part.color = new Color(_part.color.r, _part.color.g, _part.color.b, _alpha);
    }

    // show window activity
    void Show()
    {
        float t_appear = 1.0f;

        cg.alpha = 0.0f;

        if(BeforeShow != null)
        {
            BeforeShow();
        }

        // Cancels a running fade so Show and Hide don't fight over the alpha.
        LeanTween.cancel(tween_alpha);

        tween_alpha = Tween.
            value(cg.alpha, 1.0f, t_appear, LeanTweenType.easeInOutSine, SetAlpha, () =>
            {
                ButtonsEnable(true);
                if(AfterShow != null)
                {
                    AfterShow();
                }
            }).id;
    }

    // hide window activity
    void Hide(string _after_close)
    {
        float t_disappear = 0.5f;

        ButtonsEnable(false);

        LeanTween.cancel(tween_alpha);

        tween_alpha = Tween.
            value(cg.alpha, 0.0f, t_disappear, LeanTweenType.easeInOutSine, SetAlpha, () =>
            { 
                if(_after_close != null)
                {
                    // The string must name a method on this component.
                    Invoke(_after_close, 0.0f);
                }
            }).id;
    }

    // hide window but it can be still used later
    public virtual void Close(string _after_close)
    {
        Reg.PlayButtonClick();

        Hide(_after_close);

        FadeParentScene(false);

        if(OnClose != null)
        {
            OnClose();  // close here
        }
    }

    // private common things to do before deleting windows: cancel all tweens & reset
    protected void Destroy()
    {
        LeanTween.cancel(this.gameObject);

        // Deactivated first so nothing shows or updates before Destroy takes effect at the end of
        // the frame.
        this.gameObject.SetActive(false);

        Destroy(this.gameObject);
    }

    #region Show & Hide window
    protected void SetAlpha(float _alpha)
    {
        if(cg != null)
            cg.alpha = _alpha;
    }

    // enable/disable all buttons
    protected void ButtonsEnable(bool _enable)
    {
        if(buttons != null)
        {
            foreach(Button bt in buttons)
            {
                // Only buttons marked interactable are switched. The others stay as they are.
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
            // Shrinks one point per step until the preferred height fits the rect.
            _txt.fontSize--;
        }
    }
    //=======================================
    #endregion
    #region SpriteRenderer over game Background
    public void FadeParentScene(bool _fade)
    {
        if(ParentScene != null)
            ParentScene.Fade(_fade);
    }
    //===========================================
    #endregion
}
