using UnityEngine;
using UnityEngine.UI;

// popup to buy a bonus or an item of decor (prefab "WindowUpgradePopup")
public class WUpgradePopup : WBase
{
    [SerializeField]
    private Text Title, Price; // the item's name (buffs.xml), its price
    [SerializeField]
    private Button ButtonBuy;

    private GameObject Target;
    private bool IsBonus;
    private int Index, Cost;

    // _target - the shop that buys; _price -1 if nothing to buy
    public void Setup(GameObject _target, bool _is_bonus, int _index, int _price)
    {
        Target = _target;
        IsBonus = _is_bonus;
        Index = _index;
        // A bonus can be bought again; an item of decor already owned (nonzero in Reg.Upgrades)
        // gets Cost -1 and shows UPGRADE_DONE.
        Cost = _is_bonus || Reg.Upgrades[_index] == 0 ? _price : -1; // an item of decor is bought once

        Title.text = Loc.GetString(Config.Upgrades[_index].name);
        Price.text = Cost < 0 ? Loc.GetString("UPGRADE_DONE") : Cost.ToString();
        // Buy does no checks of its own, so this is the only guard against a Cost of -1 or more
        // than the coins held.
        ButtonBuy.interactable = Cost >= 0 && Cost <= Reg.Coins.x;
    }

    /* button method: the coins go, the shop gets the upgrade */
    public void Buy()
    {
        Reg.Coins.x -= Cost;
        Target.SendMessage(IsBonus ? "BuyBonus" : "BuyDecor", Index);
        Close();
    }
}
