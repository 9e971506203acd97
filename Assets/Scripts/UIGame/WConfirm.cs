using UnityEngine;
using UnityEngine.UI;

public class WConfirm : WBase 
{
    public GameObject TargetScene; // scene to call method after pressing "OK"
    public string OnOK;            // method to call after pressing "OK"

    [HideInInspector]
    public bool ShowParentOnOK = true;   // block main window or destroy

    /* button methods */
    public void OK()
    {
        if(TargetScene != null && OnOK != null)
        {
            // SendMessage with default options logs an error if no receiver has the method.
            TargetScene.SendMessage(OnOK); // exec method
        }

        // destroy parent as well
        if(!ShowParentOnOK && ParentWindow != null)
        {
            // With ParentWindow cleared, CloseParam skips ShowParent, so the parent stays hidden.
            ParentWindow = null;
        }

        CloseParam("Destroy");
    }
    public void Cancel()
    {
        CloseParam("Destroy");
    }

    // message body
    public string Text
    {
        set
        {
            // Text is assigned before fitting because preferredHeight depends on it.
            Text t = gameObject.GetComponentInChildren<Text>();
            t.text = value;
            while (t.preferredHeight > t.rectTransform.rect.height)
                t.fontSize--;
        } 
        get
        {
            // Reads the first Text found among the children, the same one the setter writes.
            return gameObject.GetComponentInChildren<Text>().text;
        }
    }

    // destroy window with callback action
    void DestroyOK()
    {
        if(TargetScene != null && OnOK != null)
        {
            TargetScene.SendMessage(OnOK);
        }

        Destroy(this.gameObject);
    }
}
