using UnityEngine;

// records of the levels (Reg.LevelData) and the trophies' conditions
public class Achievement : MonoBehaviour {

  public struct LevelData {
    public int stars;
    public int hints;
    public int skip;
  }

  // a level's record in Reg.LevelData: stars + 10 * hints + 100 * skip; a worse result keeps the best one
  // _extra1.._extra3 - given as 0 by every caller so far
  public static void SetLevelData(int _level, int _stars, int _hints, int _skip, int _extra1, int _extra2, int _extra3) {
    if (_stars >= GetLevelData(_level).stars) {
      // For example 3 stars, 2 hints and 1 skip give 123. Equal stars overwrite hints and skip as
      // well.
      Reg.LevelData[_level] = _stars + _hints * 10 + _skip * 100;
    }
  }

  public static LevelData GetLevelData(int _level) {
    int data = Reg.LevelData[_level];
    // For example 123 gives stars 3, hints 2 and skip 1.
    return new LevelData { stars = data % 10, hints = data / 10 % 10, skip = data / 100 };
  }

  // totals of the level records, counted by GetGlobalData for the trophies
  static int LevelsWithoutHint, SkipLevels, PerfectLevels, Stars;
  const int CoinsGoal = 20000, StarsGoal = 150;

  public static void GetGlobalData() {
    // The totals are counted anew on each call; the Is* and Get*String methods read whatever the
    // last call left.
    LevelsWithoutHint = SkipLevels = PerfectLevels = Stars = 0;
    for (int i = 0; i < Reg.LevelData.Length; i++) {
      LevelData data = GetLevelData(i);
      if (data.stars > 0 && data.hints == 0) LevelsWithoutHint++;
      if (data.skip > 0) SkipLevels++;
      if (data.stars == 3) PerfectLevels++;
      Stars += data.stars;
    }
  }

  // trophies
  public static bool IsLevelsWithoutHint(int _count) {
    return LevelsWithoutHint >= _count;
  }

  public static bool IsSkipLevels(int _count) {
    return SkipLevels >= _count;
  }

  public static bool IsPerfectLevels(int _count) {
    return PerfectLevels >= _count;
  }

  public static bool IsCoins() {
    return Reg.Coins.x >= CoinsGoal;
  }

  public static bool IsStars() {
    return Stars >= StarsGoal;
  }

  // the four bonuses at their last level
  public static bool IsUpBuffs() {
    // Four bonuses with two upgrades each make 8.
    return InSceneShop.Self.GetUpBuffsCount() == 4 * 2;
  }

  // every item of decor bought
  public static bool IsUpDecor() {
    // The decor entries are the Upgrades after the first four, each counting 1 once bought.
    return InSceneShop.Self.GetUpDecorsCount() == Config.Upgrades.Length - 4;
  }

  // trophies' progress
  public static string GetHintsString(int _count) {
    return Progress(LevelsWithoutHint, _count);
  }

  public static string GetSkipString(int _count) {
    return Progress(SkipLevels, _count);
  }

  public static string GetPerfectString(int _count) {
    return Progress(PerfectLevels, _count);
  }

  public static string GetCoinsString() {
    return Progress((int)Reg.Coins.x, CoinsGoal);
  }

  public static string GetStarsString() {
    return Progress(Stars, StarsGoal);
  }

  // "done/needed", done no more than needed
  static string Progress(int _done, int _count) {
    // For example 25 done of 10 needed gives "10/10".
    return Mathf.Min(_done, _count) + "/" + _count;
  }

  // trophy's description with its numbers: {COINS} and {STARS} are the goals
  public static string ConvertDescription(string _description) {
    return _description.Replace("{COINS}", CoinsGoal.ToString()).Replace("{STARS}", StarsGoal.ToString());
  }
}
