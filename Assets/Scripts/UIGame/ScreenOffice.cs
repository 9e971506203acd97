using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Evberio.Painting;

public class ScreenOffice : ScreenBase 
{
    [SerializeField]
    // particular instances painting to be unlocked
    private GameObject StuffFree;

    // fade effect
    private SpriteRenderer    sr;
    private TextMesh          tm;
    private GameObject       siluet;

    // objects whose alpha is changed to fade on office
    protected List<Renderer> FadeGroup;
    protected List<Renderer> UIGroup;

    static public bool IsFree = true;
    static public ScreenOffice Self;

    protected override void Start()
    {
        Self = this;

        // IsFree is static, so it keeps its value across scene loads.
        StuffFree.SetActive(IsFree);

        base.Start();
    }

    /* button method */
    public void Close()
    {
        // Outside free mode Close does nothing.
        if(IsFree)
        {
            BackToScene("ScreenMain");
        }
    }

    // button methods
    public void OpenLevel()
    {
        ColliderGroup = null; // the frames placed since the start are disabled too while the level is on
        ForwardToScene("ScreenPainter");
    }
    public void OpenLevelNumbers()
    {
        PaintManager.IsPaintByNumbers = true;
        OpenLevel();
    }
    public void OpenLevelManual()
    {
        PaintManager.IsPaintByNumbers = false;
        OpenLevel();
    }

    // button method
    public void AfterLevel()
    {
        Activate(false);
        if(IsFree)
        {
            // The argument is read before the flag is cleared, so the office sees this level's
            // value only once.
            StartCoroutine(InSceneFree.Self.AfterLevel(WSummary.Scroll));
            WSummary.Scroll = false;
        }
    }

    // reposition "GO BACK" button
    protected override void OnChangeAspect()
    {
        float w = Screen.width;
        float h = Screen.height;
        float aspect = w / h;
        // Example: at 16:9, 384*1.778-120 = 562.67, ceiled to 563, gives x = 5.63. At 4:3 the
        // result is 3.92.
        float x = Mathf.CeilToInt(384.0f * aspect - 120.0f) / 100.0f;

        GameObject go = GameObject.Find("button_exit_office");
        if(x != go.transform.position.x)
        {
            go.transform.position = new Vector3(x, 
                                                go.transform.position.y,
                                                go.transform.position.z);
        }
    }
}
