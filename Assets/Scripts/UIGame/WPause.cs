/*
 * A settings window that fills its sliders and toggles from Reg on Start and writes each change
 * straight back to Reg through the bound handlers. Close saves the game so the settings stay with
 * the player.
 */
using UnityEngine;
using UnityEngine.UI;

// pause window with the settings (prefab "WindowPause")
public class WPause : WBase
{
    [SerializeField]
    Slider SliderSound, SliderMusic; // volumes
    [SerializeField]
    Toggle ToggleFullscreen, ToggleCursor;

    protected override void Start()
    {
        Reg.wPause = this;

        // ==> Language
        labels = new string [] { "SETTINGS", "SOUND", "MUSIC", "FULLSCREEN", "CURSOR" };

        // The controls take the stored values before base.Start, so the window opens showing the
        // current settings.
        SliderSound.value = Reg.VSound;
        SliderMusic.value = Reg.VMusic;
        ToggleFullscreen.isOn = Reg.Fullscreen;
        ToggleCursor.isOn = Reg.SystemCursor;

        base.Start();
    }

    /* binded events */
    public void SetSound(float _value)
    {
        Reg.VSound = _value;
    }
    public void SetMusic(float _value)
    {
        Reg.VMusic = _value;
    }
    public void SetFullscreen(bool _on)
    {
        Reg.SetFullscreen(_on);
    }
    public void SetCursor(bool _on)
    {
        Reg.SetCursor(_on);
    }

    // the settings are kept with the player
    public override void Close()
    {
        Reg.SaveGame();

        base.Close();
    }
}
