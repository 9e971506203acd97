/*
 * Info window exposing its message as the first child Text, shrinking the font via FitText until
 * the text fits.
 */
using UnityEngine;
using UnityEngine.UI;

public class WInfo : WBase
{
    // message body
    public string Text
    {
        set
        {
            Text t = gameObject.GetComponentInChildren<Text>();
            t.text = value;
            FitText(t);
        } 
        get
        {
            return gameObject.GetComponentInChildren<Text>().text;
        }
    }
}
