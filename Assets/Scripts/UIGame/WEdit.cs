using UnityEngine;
using UnityEngine.UI;
using SaveGameFree;
using System;
using System.IO;
using System.Collections.Generic;

public class WEdit : WBase 
{
    [SerializeField]
    InputField Editor;  // namebox input field
    [SerializeField]
    Text Comment;       // warning comment
    List<string> Names = new List<string>(); // all available names

    public string TargetMethod; // method to call at target screen

    protected override void Start()
    {
        Editor.Select();
        Editor.ActivateInputField();

        // comment
        EnableComment(false);

        // ==> Language
        labels = new string [] { "PROFILE_NAME", "PROFILE_EXISTS", "PLAYER" };

        Reg.PlayerName = null;

        // time to load saved data and get names of profiles
        for(int i = 0; i < 5; i++)
        {
            if(File.Exists(Path.Combine(Saver.MySavingPath, Reg.SaveFileName + i + ".sav")))
            {
                Names.Add(Saver.Load<SaveData>(Reg.SaveFileName + i).PlayerName);
            }
        }

        // Checked both before and after showing, so the buttons are right from the start.
        BeforeShow = CheckName;
        AfterShow = CheckName;

        base.Start();
    }

    // hide/show warning
    void EnableComment(bool _enable)
    {
        Comment.enabled = _enable;
    }

    // check if name can be applied
    void CheckName()
    {
        // OK needs a non-empty name not already used; the comparison is case-sensitive. The second
        // button needs at least one existing profile.
        buttons[0].interactable = (Names.IndexOf(Editor.text) == -1) && (Editor.text.Length > 0);

        EnableComment(!buttons[0].interactable);

        buttons[1].interactable = Names.Count > 0;
    }

    // calculate width of text control
    int GetLength(string message)
    {
        int width = 0;
        Font myFont = Editor.textComponent.font;
        CharacterInfo characterInfo = new CharacterInfo();

        foreach(char c in message.ToCharArray())
        {
            myFont.GetCharacterInfo(c, out characterInfo, myFont.fontSize);
            width += characterInfo.advance;
        }

        return width;
    }

    // binded event: create profile with entered name
    public void CreateProfile()
    {
        // The slot number equals the count of names found. For example, two profiles gives slot 2.
        Saver.Save(new SaveData(Names.Count, Editor.text), Reg.SaveFileName + Names.Count);
    }

    // apply restrictions (number of symbols)
    public void OnEditorUpdate()
    {
        // restricted symbols
        string restricted = "!@#$%^&*()_-+=\\/?<>{}[]| `~;:.," + "\u0027" + "\u0022";
        string txt = Editor.text;

        //== max lengh == 

        // fix editor (lenght of name)
        if(GetLength(txt) > 300)
        {
            txt = txt.Substring(0, Editor.text.Length - 1);
        }

        //== symbols ==

        // character limitation
        for(int i = 0; i < txt.Length; i++)
        {
            string symbol = txt.Substring(i, 1);
            if(restricted.IndexOf(symbol) != -1)
            {
                // Everything from the first restricted character on is dropped. For example,
                // "ab.cd" becomes "ab".
                txt = txt.Substring(0, i); 
            }
        }

        // only at this moment we change name in control
        Editor.text = txt;

        // check again if name is changed
        CheckName();
    }

    // switch cursor off
    public void FixCarret()
    {
        Transform[] tt = Editor.GetComponentsInChildren<Transform>();
        if(tt.Length > 2)
        {
			// tt[0] is the editor itself. The second transform is moved 10 units down.
			tt[1].localPosition = new Vector3(0.0f, -10.0f);
        }
    }

    // button action: create a 1st time player or send name to parent
    public void SetPlayerName()
    {
        // No ParentWindow means the first-run path from ScreenMain. Otherwise the name goes to the
        // method named in TargetMethod.
        if(ParentWindow == null)
        {
            CreateProfile();

            ScreenMain.Self.UpdatePlayer();
        }
        else
        {
            ParentWindow.SendMessage(TargetMethod, Editor.text);
        }

        Continue();
    }
}
