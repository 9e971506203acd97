using UnityEngine;

// in-game window: go on, restart, leave the level (prefab "WindowIngame")
public class WIngame : WBase
{
    /* button methods */
    public void Restart()
    {
        // ParentScene needs a method named "Restart". This window closes afterwards.
        ParentScene.SendMessage("Restart");
        Close();
    }

    public void Exit()
    {
        ParentScene.SendMessage("Close");
    }

    // the settings over this window
    public void Settings()
    {
        WPause w = Instantiate(Resources.Load<WPause>("WindowPause"));
        w.ParentScene = ParentScene;
        // Opens the pause window over this one.
        w.ParentWindow = gameObject;
    }
}
