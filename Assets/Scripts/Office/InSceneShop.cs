/*
 * Runs the office shop: the coin bank, upgrade buttons for bonuses (buffs) and for decor, the
 * decor items shown in the room, and the trophies. Init finds its panels and objects by scene name
 * and shows the decor already bought. UpdateAll then redraws everything from Reg.Upgrades,
 * Reg.Coins and Reg.Trophies. Reg.Upgrades holds the buff levels in its first NumBuffs entries,
 * followed by one bought flag per decor item. Buttons pass an index string to UpgradeBonus or
 * UpgradeDecor, which open a purchase popup. BuyBonus and BuyDecor change Reg.Upgrades and call
 * UpdateAll.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class InSceneShop : MonoBehaviour {
  [SerializeField] TextMesh Bank;
  [SerializeField] GameObject Award;
  [SerializeField] SpriteButtonMulti[] SwitchButtons;
  public Sprite[] IconsBonuses;

  /// <summary>
  /// Child order fixes each button's index into Reg.Upgrades.
  /// </summary>
  SpriteButtonUpgrade[] BonusBuffs;
  SpriteButtonUpgrade[] DecorBuffs;

  Trophy[] Trophies;

  List<GameObject> Decors = new List<GameObject>();

  GameObject PanelBuffs;
  GameObject PanelDecors;
  bool DecorsShow;

  /// <summary>
  /// Number of decor buttons; the decor list is paged through them in groups ("quads") of this
  /// size.
  /// </summary>
  int NumInQuad;
  int NumBuffs;

  const int NumSprites = 1;
  /// <summary>
  /// Highest buff level; buff icons are stored three per buff, for levels 0 to 2.
  /// </summary>
  const int NumBuffUpgrades = 2;

  public static InSceneShop Self;
  static Action ds;
  /// <summary>
  /// A no-op that Init may replace with OnCheater.
  /// </summary>
  Action OnUpdate = () => { };

  void Awake() {
  }

  void Start() {
    Self = this;
    Init();

    if (ScreenOffice.IsFree) {
      foreach (Trophy t in Trophies) {
        t.SetInteractive(false);
      }
    }

  }

  public void Init() {
 
    Reg.PreCaching("ShopOffice");

    PanelBuffs = GameObject.Find("buttons_panel_buffs");
    PanelDecors = GameObject.Find("buttons_panel_decor");

    BonusBuffs = PanelBuffs.GetComponentsInChildren<SpriteButtonUpgrade>();
    DecorBuffs = PanelDecors.GetComponentsInChildren<SpriteButtonUpgrade>();
    NumInQuad = DecorBuffs.Length;
    NumBuffs = BonusBuffs.Length;

    // Child order fixes each trophy's index into Reg.Trophies.
    Trophies = GameObject.Find("Trophy").GetComponentsInChildren<Trophy>();
    Transform[] decors = GameObject.Find("Decor").GetComponentsInChildren<Transform>();
    for (int i = 0; i < Trophies.Length; i++) {
      Trophies[i].SetId(i);
    }

    // Keeps only transforms without a SpriteRenderer, which are the decor groups plus the Decor
    // root itself, returned first.
    foreach (Transform tr in decors) {
      if (tr.GetComponent<SpriteRenderer>() == null) {
        Decors.Add(tr.gameObject);
      }
    }

    Decors.RemoveAt(0); //  Удаляем первый GameObject, который представляет собой контейнер, в котором находится предмет декора. Например, ShopOffice -> Decor -> Decor01(Container) -> Decor01item..., а нам нужна вся коллекция Decor01_.

    for (int i = 0; i < Decors.Count; i++) {
      // Decor item i is shown when its flag at i + NumBuffs is 1.
      Decors[i].SetActive(Reg.Upgrades[i + NumBuffs] == 1);
    }

    // Matches the icons set just below, so a first ShowDecorIcons call does nothing.
    DecorsShow = true;

    SwitchButtons[0].SetIcon(0);
    SwitchButtons[1].SetIcon(1);

    Achievement.GetGlobalData();

    UpdateAll(true);

    if (Reg.PlayerName == "Cheater") {
      OnUpdate = OnCheater;
    }
  
  }

  void ShowDecorIcons() {
    if (DecorsShow) {
      return;
    }

    DecorsShow = true;

    SwitchButtons[0].SetIcon(0);
    SwitchButtons[1].SetIcon(1);

    // The outgoing panel drops from y -3 to -4.5, and 0.25 s later the incoming panel rises from
    // -4.5 to -3.
    Tween.value(-3, -4.5f, 0.35f, LeanTweenType.easeInBack, (float value) => { SetPosY(PanelBuffs, value); });
    Tween.value(-4.5f, -3, 0.35f, LeanTweenType.easeOutBack, (float value) => { SetPosY(PanelDecors, value); }).setDelay(0.25f);
  }

  void ShowBuffsIcons() {
    if (!DecorsShow) {
      return;
    }

    DecorsShow = false;

    SwitchButtons[0].SetIcon(1);
    SwitchButtons[1].SetIcon(0);

    Tween.value(-3, -4.5f, 0.35f, LeanTweenType.easeInBack, (float value) => { SetPosY(PanelDecors, value); });
    Tween.value(-4.5f, -3, 0.35f, LeanTweenType.easeOutBack, (float value) => { SetPosY(PanelBuffs, value); }).setDelay(0.25f);
 
  }

  void SetPosY(GameObject _go, float _value) {
    _go.transform.position = new Vector3(_go.transform.position.x, _value);
  }

  void UpdateAll(bool _on_start = false, bool _need_scroll = false) {
    // Worked out before drawing so the decor buttons page to the first unbought item.
    int quad = GetUpdatingQuad();

    UpdateBank();
    SetBuffs();
    UpdateBuffs();
    SetQuad(quad);
    UpdateQuad(quad);
    SetTrophies();
    UpdateTrophies();

    SwitchButtons[0].SetAttn(IsUpgradeBuffs());
    SwitchButtons[1].SetAttn(IsUpgradeDecor());
  }

  void UpdateBank() {
    // Coins.x holds the real total and Coins.y the displayed one: the counter tweens between them
    // over 1 s, then y is synced so the next call doesn't replay the sound.
    if (Reg.Coins.y != Reg.Coins.x) {
      Reg.PlaySound("snd_coins");
    }
    Tween.value(Reg.Coins.y, Reg.Coins.x, 1, LeanTweenType.easeInOutSine, SetBank);
    Reg.Coins.y = Reg.Coins.x;
  }

  void SetBank(float _value) {
    Bank.text = ((int)_value).ToString();
  }

  void SetBuffs() {
    for (int i = 0; i < NumBuffs; i++) {
      // Icon = buff * 3 + level: buff 2 at level 1 uses icon 7.
      BonusBuffs[i].SetSprite(IconsBonuses[i * 3 + Reg.Upgrades[i]]);
      BonusBuffs[i].parent = gameObject;
      BonusBuffs[i].onUp = "UpgradeBonus";
      BonusBuffs[i].onUpParameter = i.ToString();
    }
  }

  void UpdateBuffs() {
    // empty
  }

  void SetQuad(int _num_quad) {
    for (int i = 0; i < NumInQuad; i++) {
      // Slots past the cached icons get no sprite.
      Sprite icon = (_num_quad * NumInQuad + i) < Reg.CachedDecorIcons.Length ? Reg.CachedDecorIcons[_num_quad * NumInQuad + i] : null;

      DecorBuffs[i].SetSprite(icon);
      DecorBuffs[i].parent = gameObject;
      DecorBuffs[i].onUp = "UpgradeDecor";
      // Global upgrade index: quad 1, four per quad, slot 2 and four buffs give 10.
      DecorBuffs[i].onUpParameter = (_num_quad * NumInQuad + i + NumBuffs).ToString();
    }
  }

  void UpdateQuad(int _num_quad) {
    // empty
  } 
  
  int GetUpdatingQuad() {
    for ( int i = NumBuffs; i < Config.Upgrades.Length; i++) {
      if (Reg.Upgrades[i] == 0) {
        // Quad of the first unbought decor: with four buffs and four per quad, a first zero at
        // index 9 gives (9 - 4) / 4 = 1.
        return (i - NumBuffs) / NumInQuad;
      }
    }
    // When everything is bought, the last quad is used.
    return (Config.Upgrades.Length - NumBuffs - 1) / NumInQuad;
  }

  void BuyBonus(int _num_buff) {
    Reg.Upgrades[_num_buff]++;
    ParticlesFire(BonusBuffs[_num_buff].GetComponent<Renderer>());

    UpdateAll();
  }
 

  void BuyDecor(int _num_decor) {

    // Track the lowest and highest local y of the item's sprites, starting from 10 and -10.
    float bottom = 10, top = -10;

    Reg.Upgrades[_num_decor] = 1;
    GameObject decor = Decors[_num_decor - NumBuffs];
    SpriteRenderer[] decors = decor.GetComponentsInChildren<SpriteRenderer>(true);

    foreach (var d in decors) {
      // Each sprite starts at half size, fades in and springs back to full scale.
      d.transform.localScale = new Vector2(0.5f, 0.5f);
      Tween.alphaBrute(d.gameObject, 0, 1, 0.5f, 0, LeanTweenType.easeInOutSine, LeanTweenType.once);
      Tween.scale(d.gameObject, new Vector3(1, 1), 1.2f, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
      ParticlesFire(d);

      if (bottom > d.transform.localPosition.y) {
        bottom = d.transform.localPosition.y;
      }
      if (top < d.transform.localPosition.y) {
        top = d.transform.localPosition.y;
      }
    }

    decor.SetActive(Reg.Upgrades[_num_decor] == 1);

    // The flag is true when the whole item lies on the side that matches the sign of
    // Reg.ScrollPosition.
    UpdateAll(false, ((Reg.ScrollPosition < 0) && (bottom < 0) && (top < 0)) || ((Reg.ScrollPosition > 0) && ((bottom > 0) && (top > 0))));
  }

  public void UpgradeBonus(string _num_bonus) {
    int idx = int.Parse(_num_bonus);
    // The price of the next level, or -1 once the buff is at its top level: level 1 reads
    // price[2].
    int price = Reg.Upgrades[idx] < NumBuffUpgrades ? Config.Upgrades[idx].price[Reg.Upgrades[idx] + 1] : -1;

    WUpgradePopup w = Instantiate(Resources.Load<WUpgradePopup>("WindowUpgradePopup"));
    w.ParentScene = ScreenOffice.Self;
    w.Setup(gameObject, true, idx, price);
  }
  public void UpgradeDecor(string _num_decor) {
    int idx = int.Parse(_num_decor);
    WUpgradePopup w = Instantiate(Resources.Load<WUpgradePopup>("WindowUpgradePopup"));
    w.ParentScene = ScreenOffice.Self;
    // Decor has a single level, so it always reads price[1].
    w.Setup(gameObject, false, idx, Config.Upgrades[idx].price[1]);
  }

  void UpdateTrophies() {
    // Trophy ids follow the order of Trophies; trophies 9 and 10 get no count text below.
    TakeTrophy(0, Achievement.IsLevelsWithoutHint(5));
    TakeTrophy(1, Achievement.IsSkipLevels(45));
    TakeTrophy(2, Achievement.IsSkipLevels(90));
    TakeTrophy(3, Achievement.IsPerfectLevels(10));
    TakeTrophy(4, Achievement.IsLevelsWithoutHint(30));
    TakeTrophy(5, Achievement.IsCoins());
    TakeTrophy(6, Achievement.IsStars());
    TakeTrophy(7, Achievement.IsPerfectLevels(40));
    TakeTrophy(8, Achievement.IsLevelsWithoutHint(55));
    TakeTrophy(9, Achievement.IsUpBuffs());
    TakeTrophy(10, Achievement.IsUpDecor());
    TakeTrophy(11, Achievement.IsPerfectLevels(70));

    Trophies[0].SetCount(Achievement.GetHintsString(5));
    Trophies[1].SetCount(Achievement.GetSkipString(45));
    Trophies[2].SetCount(Achievement.GetSkipString(90));
    Trophies[3].SetCount(Achievement.GetPerfectString(10));
    Trophies[4].SetCount(Achievement.GetHintsString(30));
    Trophies[5].SetCount(Achievement.GetCoinsString());
    Trophies[6].SetCount(Achievement.GetStarsString());
    Trophies[7].SetCount(Achievement.GetPerfectString(40));
    Trophies[8].SetCount(Achievement.GetHintsString(55));
    Trophies[11].SetCount(Achievement.GetPerfectString(70));
  }

  int TakeTrophy(int _id, bool _condition) {
    // Fires only on the first unlock: Open(true) animates, while SetTrophies reopens earned ones
    // with Open(false).
    if (_condition && Reg.Trophies[_id] == 0) {
      Reg.Trophies[_id] = 1;

      Trophies[_id].Open(true);
      ParticlesFire(Trophies[_id].GetComponent<Renderer>());
      // 1 when the trophy sits on the side matching the sign of Reg.ScrollPosition, otherwise 0.
      return ((Reg.ScrollPosition < 0) && Trophies[_id].transform.localPosition.y < 0) || ((Reg.ScrollPosition > 0) && Trophies[_id].transform.localPosition.y > 0) ? 1 : 0;
    }
    return 0;
  }

  void SetTrophies() {
    for(int i = 0; i < Trophies.Length; i++) {
      if (Reg.Trophies[i] == 1) {
        Trophies[i].Open(false);
      }
    }
  }

  public int GetUpDecorsCount() {
    int c = 0;
    // Counts the first four entries as buffs and everything after them as decor.
    for (int i = 4; i < Reg.Upgrades.Length; i++) {
      c += Reg.Upgrades[i];
    }
    return c;
  }

  public int GetUpBuffsCount() {
    int c = 0;
    for (int i = 0; i < 4; i++) {
      c += Reg.Upgrades[i];
    }
    return c;
  }

  public void SetTrophiesInteractive() {
    foreach (Trophy t in Trophies) {
      t.Lock(Reg.ScrollUp);
    }
  }

  // Ударная волна
  void ParticlesFire(Renderer _obj) {
    // Ring particles are parented to the target, sorted two layers above it and destroyed after
    // ten times their duration.
    ParticleSystem p = Instantiate(Resources.Load<ParticleSystem>("ParticlesRing"), _obj.transform.position, new Quaternion(), _obj.transform);
    p.GetComponent<Renderer>().sortingOrder = _obj.sortingOrder + 2;
    Destroy(p.gameObject, p.main.duration * 10);

    // A clone of Award turns -180° over 1 s while fading to 0.4 and back, then it is destroyed.
    GameObject g = Instantiate(Award, Award.transform.parent);
    Tween.SetAlpha(g, 0);
    Tween.rotate(g, Vector3.forward, -180, 1, 0, LeanTweenType.linear, LeanTweenType.once);
    Tween.alphaBrute(g, 0, 0.4f, 0.5f, 0, LeanTweenType.linear, LeanTweenType.once);
    Tween.alphaBrute(g, 0.4f, 0, 0.5f, 0.5f, LeanTweenType.linear, LeanTweenType.once);

    g.transform.position = _obj.transform.position;
    Destroy(g, 1);
  }

  void OnCheater() {
    // Ctrl+Shift with keypad plus adds 10000 coins while below 99000, otherwise sets 99000; keypad
    // minus removes 10000, going no lower than 0.
    if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) {
      if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
        Reg.Coins.x = Reg.Coins.x < 99000 ? Reg.Coins.x + 10000 : 99000;
        UpdateAll();
      }
      else if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
        Reg.Coins.x = Reg.Coins.x > 10000 ? Reg.Coins.x - 10000 : 0;
        UpdateAll();
      }
    }
  }

  public void Update() {
    OnUpdate();
  }
  
  public static bool IsUpgradeBuffs() {
    bool is_available = false;
    for (int j = 0; j < 4; j++) {
      // At the top level the index stays on the current level so it stays inside the price table;
      // the level check below then rejects that buff.
      int price_index = (Reg.Upgrades[j] < NumBuffUpgrades) ? Reg.Upgrades[j] + 1 : Reg.Upgrades[j];
      int price = Config.Upgrades[j].price[price_index];  // следующая цена
      if (price != 0 && price <= Reg.Coins.x && Reg.Upgrades[j] < NumBuffUpgrades) {
        is_available = true;
      }
    }
    return is_available;
  }

  /// <summary>
  /// True when any unbought decor has a nonzero price the current coins cover.
  /// </summary>
  public static bool IsUpgradeDecor() {
    bool is_available = false;
    for (int j = 4; j < Config.Upgrades.Length; j++) {
      int price = Config.Upgrades[j].price[1];
      if (price != 0 && price <= Reg.Coins.x && Reg.Upgrades[j] == 0) {
        is_available = true;
      }
    }
    return is_available;
  }

}
