/*
 * Owns the row of palette buttons and moves the highlight among them. Picking a button passes its
 * color to ScreenMosaics, and finishing a color moves the selection to the next available button,
 * wrapping around. Self and Buttons are set in Start, so the other methods need Start to have run.
 */
using UnityEngine;

public class ButtonColorPanel : MonoBehaviour
{
    private ButtonColor[]Buttons;

    public static ButtonColorPanel Self;

    void Start()
    {
        Self = this;
        Buttons = GetComponentsInChildren<ButtonColor>();
    }

    public void Init()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].Init(i);
        }

        // Only highlights button 0; ScreenMosaics is not told about a color here.
        Buttons[0].Select(true);
    }

    public void SetColor(int _index)
    {
        if (_index < Config.SceneColors.Count)
        {
            ScreenMosaics.Self.SetColor(Config.SceneColors[_index]);

            for (int i = 0; i < Buttons.Length; i++)
            {
                Buttons[i].Select(i == _index);
            }
        }
    }

    public bool PressedNextButton(int _color_id)
    {
        // _color_id must be in Config.SceneColors; otherwise IndexOf returns -1 and the array
        // access fails.
        int index = Config.SceneColors.IndexOf(_color_id);
        Buttons[index].SetComplete(true);

        // The search starts after the finished button and wraps. With 4 buttons and index 1 it
        // checks 2, 3, 0, 1, and it returns false when none is available.
        int start = index == Buttons.Length - 1 ? 0 : index + 1;

        for (int i = start; i < start + Buttons.Length; i++)
        {
            if (Buttons[i % Buttons.Length].IsAvail())
            {
                SetColor(i % Buttons.Length);
                return true;
            }
        }

        return false;
    }
}
