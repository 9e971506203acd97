using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class WCase : WBase 
{
    [SerializeField]
    GameObject Case;    // BG rectangle
    [SerializeField]
    GameObject Desc;    // text of description
    List<Image> Items = new List<Image>();  // list of all items

    /// <summary>
    /// OnUpdate starts as an empty delegate, so Update can call it without a null check.
    /// </summary>
    static Action em;   // fake call method
    Action OnUpdate = delegate { }; // fake call method

    protected override void Start()
    {
        scaleStart = 0.8f;
        scaleFin = 0.85f;

        base.Start();

        // find items shown in list of all items
        Case.GetComponentsInChildren<Image>(Items);
        // The list includes Case's own Image first. After removal, Items[i] stands for item id
        // i+1.
        Items.RemoveAt(0);

        // set invisible not found items
        for(int i = 0; i < Items.Count; i++)
        {
            // Item ids are 1-based. Only items held in Reg.Items are shown.
            Items[i].gameObject.SetActive(!(Reg.Items.IndexOf(i + 1) == -1));
        }

        // hide description
        Desc.SetActive(false);
    }

    // (called at mouse enter) button action: show item description
    public void ShowDesc(int _id)
    {
        Desc.GetComponentInChildren<Text>(true).text = Loc.GetString("ITEM_" + _id);
        Desc.SetActive(true);
        // Enter and leave must pair: each ShowDesc adds one more DragDesc, and each HideDesc
        // removes one.
        OnUpdate += DragDesc;
    }

    // (called at mouse leave) event from button: hide item description
    public void HideDesc()
    {
        Desc.SetActive(false);
        OnUpdate -= DragDesc;
    }

    // message body
    public string Text
    {
        set
        {
            gameObject.GetComponentInChildren<Text>().text = value;
        } 
        get
        {
            return gameObject.GetComponentInChildren<Text>().text;
        }
    }

    // floating description window
    void DragDesc()
    {
        // Follows the cursor, offset 1.5 world units right and down.
        Desc.transform.position = (Vector2)Reg.Camera.ScreenToWorldPoint(Input.mousePosition) + new Vector2(1.5f, -1.5f);
    }

    /* update */
    void Update()
    {
        OnUpdate();
    }
}
