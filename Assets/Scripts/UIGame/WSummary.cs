using UnityEngine;
using UnityEngine.UI;

// summary window at the end of a level (prefab "WindowSummary")
public class WSummary : WBase
{
    [SerializeField]
    private Image[] StarImages; // the stars that can be won, in order
    [SerializeField]
    private Text CoinsText, TimeText;
    [SerializeField]
    private GameObject ButtonNext; // painter only: on to the next level

    [HideInInspector]
    public int Stars, Coins; // the result the screen hands over
    /// <summary>
    /// Static, so it survives the scene change. ScreenOffice.AfterLevel reads it and then clears
    /// it.
    /// </summary>
    public static bool Scroll; // painter: Init's flag, for the office when it comes back

    protected override void Start()
    {
        for(int i = 0; i < StarImages.Length; i++)
        {
            // The first Stars images are lit. For example, Stars = 2 lights images 0 and 1.
            StarImages[i].enabled = i < Stars;
        }
        CoinsText.text = Coins.ToString();
        TimeText.text = GameTimer.GetTimeString(true);

        base.Start();
    }

    // painter: _scroll - the office scrolls to the next page after the level
    public void Init(bool _scroll)
    {
        Scroll = _scroll;
        // The next-level button appears only after Init.
        ButtonNext.SetActive(true);
    }

    // button method (painter): on to the next level
    public void Next()
    {
        // Cleared so the office does not scroll when going straight on.
        Scroll = false;
        ParentScene.SendMessage("NextLevel");
        Close();
    }

    // button method: leave the level
    public void Exit()
    {
        ParentScene.SendMessage("Close");
    }
}
