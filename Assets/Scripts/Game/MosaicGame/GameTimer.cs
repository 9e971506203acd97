using UnityEngine;

/// <summary>
/// Класс для работы со временем в игре
/// </summary>
public class GameTimer : MonoBehaviour
{
    private static float TStart;  // время начала отсчета в игре
    private static float TStartPause;   // время начала паузы в игре
    private static float TPause;   // время всех пауз в игре в секундах
    private static float TGame;   // время пройденное в игре в секундах
    private static float TPrevTime;   // время, пройденное в игре ранее, в секундах

    // запуск отсчета в игре
    public static void Start(float _prev_time = 0)
    {
        TPause = 0f;
        TStart = Time.time;
        TPrevTime = _prev_time;
    }

    // установка времени, пройденного ранее
    public static void InitPrev(float _prev_time = 0)
    {
        TPrevTime = _prev_time;
    }

    // пауза в игре
    public static void Pause()
    {
        TStartPause = Time.time;
    }

    // отсчет в игре после паузы
    public static void Continue()
    {
        // Only valid after Pause. Each pause's length is added to the running total.
        TPause += Time.time - TStartPause;
    }

    // расчет времени прошедшего в игре
    public static void CalculateTime()
    {
        // Elapsed time since Start, minus the paused time, plus earlier play. Example: Start at 10
        // s, now 100 s, paused 20 s, prev 30 s gives 100 s.
        TGame = Time.time - TStart - TPause + TPrevTime;
    }

    // время прошедшее в игре(секунды)
    public static int GetTime(bool _calculate)
    {
        if (_calculate) CalculateTime();
        return (int)TGame;
    }

    // время прошедшее в игре (строка: минуты:секунды)
    public static string GetTimeString(bool _calculate)
    {
        if (_calculate) CalculateTime();
        return TimeToString((int)TGame);
    }

    public static string TimeToString(int _time)
    {
        int m = _time / 60;
        int s = _time % 60;

        // 125 gives "2:05". Minutes are not wrapped, so 3725 gives "62:05".
        return string.Format("{0:0.}:{1:00.}", m, s);
    }
}
