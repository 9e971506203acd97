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
      Reg.LevelData[_level] = _stars + _hints * 10 + _skip * 100;
    }
  }

  public static LevelData GetLevelData(int _level) {
    int data = Reg.LevelData[_level];
    return new LevelData { stars = data % 10, hints = data / 10 % 10, skip = data / 100 };
  }

  public static void GetGlobalData() {
  }

  // trophies
  public static bool IsLevelsWithoutHint(int _count) {
    return false;
  }

  public static bool IsSkipLevels(int _count) {
    return false;
  }

  public static bool IsPerfectLevels(int _count) {
    return false;
  }

  public static bool IsCoins() {
    return false;
  }

  public static bool IsStars() {
    return false;
  }

  public static bool IsUpBuffs() {
    return false;
  }

  public static bool IsUpDecor() {
    return false;
  }

  // trophies' progress
  public static string GetHintsString(int _count) {
    return string.Empty;
  }

  public static string GetSkipString(int _count) {
    return string.Empty;
  }

  public static string GetPerfectString(int _count) {
    return string.Empty;
  }

  public static string GetCoinsString() {
    return string.Empty;
  }

  public static string GetStarsString() {
    return string.Empty;
  }

  // trophy's description with its numbers
  public static string ConvertDescription(string _description) {
    return string.Empty;
  }
}
