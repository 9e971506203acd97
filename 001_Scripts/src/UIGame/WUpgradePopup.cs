using UnityEngine;

// popup to buy a bonus or an item of decor (prefab "WindowUpgradePopup")
public class WUpgradePopup : WBase
{
    // _target - the shop that buys; _price -1 if nothing to buy
    public void Setup(GameObject _target, bool _is_bonus, int _index, int _price)
    {
    }
}
