using UnityEngine;
using UnityEngine.UI;

// main screen: the player's profile, the way to the office (painting by numbers or free) and to the map
public class ScreenMain : ScreenBase
{
    static public ScreenMain Self;

    [SerializeField]
    Text Player; // name of the current player

    protected override void Start()
    {
        // Set first: WEdit calls ScreenMain.Self.UpdatePlayer once a first profile is made.
        Self = this;

        Reg.PreCaching("ScreenMain");

        base.Start();

        UpdatePlayer();
    }

    // show the current player
    public void UpdatePlayer()
    {
        // the newest profile, or a new one on the first run
        Reg.PlayerName = null;
        // With no profile the edit window opens. Its SetPlayerName, which has no ParentWindow,
        // creates the profile and calls back here.
        if(Reg.GetCurrentPlayerData())
        {
            Player.text = Loc.GetString("PLAYER") + ": " + Reg.PlayerName;
        }
        else
        {
            OpenWindow<WEdit>("WindowEdit");
        }
    }

    // window over the screen
    T OpenWindow<T>(string _prefab) where T : WBase
    {
        T w = Instantiate(Resources.Load<T>(_prefab));
        // Set straight after instantiation, before the window's own Start runs.
        w.ParentScene = this;
        return w;
    }

    /* button methods */
    public void OpenOffice()
    {
        Evberio.Painting.PaintManager.IsPaintByNumbers = true;
        ForwardToScene("ScreenOffice");
    }
    public void OpenOfficeFree()
    {
        Evberio.Painting.PaintManager.IsPaintByNumbers = false;
        ForwardToScene("ScreenOffice");
    }
    public void OpenMap()
    {
        ForwardToScene("ScreenMap");
    }
    public void OpenCredits()
    {
        OpenWindow<WCredits>("WindowCredits");
    }
    public void OpenSettings()
    {
        OpenWindow<WPause>("WindowPause");
    }
    public void Quit()
    {
        WConfirm w = OpenWindow<WConfirm>("WindowConfirm");
        w.TargetScene = gameObject;
        // The method is referred to by name, so renaming QuitGame breaks the confirmation.
        w.OnOK = "QuitGame";
        w.Text = Loc.GetString("QUIT_CONFIRM");
    }

    // confirmed by WConfirm
    void QuitGame()
    {
        // Progress and settings are written before the application exits.
        Reg.SaveGame();
        Application.Quit();
    }
}
