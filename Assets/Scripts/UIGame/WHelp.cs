using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class WHelp : WBase
{
    public Action AfterClose;   // post_callback when window is closed

    /* variables for multiple pages construction */
    Canvas[] Pages;             // array of canvases (containing peges) to switch between them
    Canvas PagesTweener;        // default canvas to delegate animation to (position transfer)

    int CurrentPage;            // page selected by user with buttons
    int NumPages;               // total amount of pages

    /* const variables */
    float ShiftWidth = 13.66f;  // shift between pages in coordinate units
    int SkipCanvases = 1;       // because of {CanvasGroup} + {pages[1.. n]} (CanvasGroup iherited from WBase)

    protected override void Start()
    {
        //nothing to do without parameter
    }

    // extended start (as separate messages)
    public void StartEx(int _first_page, ScreenBase _parent)
    {
        // Set here because Start does nothing for this window.
        ParentScene = _parent; // black bg over the screen

        // A negative first page opens page 0 with the window's own Button disabled.
        if(_first_page < 0)
        {
            _first_page = 0;
            GetComponent<Button>().enabled = false;
        }
        else
        {
            GetComponent<Button>().enabled = true;
        }

        // "const"
        labels = new string [] 
        {
            "HELP", "HELP_1_1", "HELP_1_2", "HELP_1_3", "HELP_1_4", 
            "HELP_1_5", "HELP_1_6", "HELP_1_7", "HELP_1_8", "HELP_1_9", 
            "HELP_1_10", "HELP_1_11", "HELP_1_12", "HELP_1_13",

            "HELP", "HELP_1_14", "HELP_1_15", "HELP_1_16", "HELP_1_17", 
            "HELP_1_18", "HELP_1_19", "HELP_1_20", "HELP_1_21", "HELP_1_22"
        };

        Pages = GetComponent<CanvasGroup>().GetComponentsInChildren<Canvas>();
        // Pages[0] is the skipped canvas. Moving it carries the pages placed under it.
        PagesTweener = Pages[0];

        // init
        for(int i = SkipCanvases; i < Pages.Length; i++)
        {
            // Page k sits k*13.66 units to the right. For example, page 2 is at +27.32.
            Pages[i].transform.position += new Vector3(ShiftWidth * (i - SkipCanvases), 0.0f, 0.0f);
        }

        NumPages = Pages.Length - SkipCanvases;

        CurrentPage = 0;
        first_window = 1;

        // In instant mode the argument is an absolute page index, not a step.
        Shift(_first_page, true);

        base.Start();
    }

    /* button methods */

    // shift transformation
    public void ShiftLeft()
    {
        Shift(-1);
    }
    public void ShiftRight()
    {
        Shift(+1);
    }

    // main transformation
    public void Shift(int _direction, bool _instant = false)
    {
        // instant transformation
        if(_instant)
        {
            CurrentPage = _direction;
            // Moving the tweener to -k*13.66 centres page k.
            PagesTweener.transform.position = new Vector2(-CurrentPage * ShiftWidth, 0.0f);
            window = Pages[CurrentPage + SkipCanvases];
            window.gameObject.SetActive(true);
            HidePages();
        }
        else
        {
            // movind to the direction
            if(_direction != 0)
            {
                // Staying in range relies on the arrows being non-interactable at the ends.
                CurrentPage += _direction;

                window = Pages[CurrentPage + SkipCanvases];
                window.gameObject.SetActive(true);

                LeanTween.cancel(PagesTweener.gameObject);
                LeanTween.moveX(PagesTweener.gameObject, -CurrentPage * ShiftWidth, 0.5f).
                    setEase(LeanTweenType.easeInOutCubic).
                    setOnComplete(HidePages);
            }
        }
                
        // check bounds
        Button[] arrows = window.GetComponentsInChildren<Button>(true);
        // arrows[0] is left and arrows[1] is right, taken from the current page's buttons
        // including inactive ones.
        arrows[0].interactable = (CurrentPage == 0) ? false : true;
        arrows[1].interactable = (CurrentPage == NumPages - 1) ? false : true;
    }

    // when page out of eyesight
    void HidePages()
    {
        for(int i = SkipCanvases; i < Pages.Length; i++)
        {
            // Runs after the slide, so both pages stay visible while it moves.
            if(i != CurrentPage + SkipCanvases)
            {
                Pages[i].gameObject.SetActive(false);
            }
        }
    }

    // overridden
    protected override void Open()
    {
        // we are going away, so hide background window
        if(ParentWindow != null)
        {
            ParentWindow.GetComponent<WBase>().HideParent(null);
        }

        cg.alpha = 0.0f;

        // The window scales in over 0.25s while the alpha fades in over 0.35s.
        LeanTween.scale(window.gameObject, new Vector3(1.0f, 1.0f), 0.25f).setEase(LeanTweenType.easeOutCubic);
        LeanTween.value(gameObject, 0.0f, 1.0f, 0.35f).
            setEase(LeanTweenType.easeInOutSine).
            setOnUpdate(SetAlpha);
    }

    // overridden with additional parameter
    public override void Close()
    {
        CloseParam("Destroy", 1.0f, Reg.BlendDuration);

        // AfterClose runs at once, not when the fade-out ends.
        if(AfterClose != null)
            AfterClose();  // close here
    }
}
