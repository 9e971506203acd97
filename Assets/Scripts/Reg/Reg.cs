/*
 * Holds the game's global state as static fields and gathers shared helpers around it: one-time
 * startup loading, save-slot selection, cursor and screen settings, editor-to-world coordinate
 * conversion, audio playback and small math and timing utilities. PreCaching has to run before the
 * volume setters, because the audio sources and UI camera it creates are used there and by the
 * sound methods. SaveData is the stored form of this state: Save copies Reg's fields into it, Load
 * copies them back, and Init resets both sides to a new game. GetCurrentPlayerData picks the
 * newest save slot and loads it through LoadGame, and SaveGame writes the current slot back.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using SaveGameFree;
using Evberio.Painting;

/// <summary>
/// Глобальные переменные и прочие методы
/// </summary>

public class Reg : MonoBehaviour {
    /// <summary>Максимально допустимый ширина и высота</summary>
    public static int Native_W = -1, Native_H = -1;

    /// <summary>Предыдущая сцена</summary>
    public static string ScenePrev = null;

    /// <summary>Код текущего уровня</summary>
    public static int LevelCurrent = 1;

    /// <summary>Максимально пройденный уровень</summary>
    public static int LevelMax = 1;

    /// <summary>Общее количество уровней</summary>
    public static int LevelsTotal = 72;

    public static Vector3 MousePos = Vector3.zero; // Позиция курсора

    public static Camera Camera = null, CameraUI = null; // Камера для сцены и интерфейса
    public static WPause wPause; // Окно паузы
    public static int[,] Matrix; // Матрица размещения объектов
    public static int Matrix_X, Matrix_Y; // Размеры матрицы
    public static float BlendDuration = 0.22f, // Длительность между уровнями
                        ScrollDuration = 0.5f, // Длительность горизонтальной анимации
                        WheelDuration = 1.5f; // Длительность промотки мышью

    public static bool IsFree; // Возможность начать новый уровень
    public static bool ScrollUp; // Направление прокрутки инвентаря
    public static float ScrollPosition = 0; // Текущая позиция в инвентаре
    public static Sprite[] CachedDecorIcons = null, CachedIcons = null, CachedMap = null; // Кэш изображений
    public static List<string> CachedMapNames = new List<string>(); // Имена изображений карты

    public static int ComixCurrent = 1; // Текущий номер комикса
    public static string ComixAfter; // Сцена после комикса

    public static int PlayerNum = 0; // Номер текущего игрока
    public static string PlayerName = "Cheater"; // Имя публичное
    public static string SaveFileName = "save"; // Имя файла для записи/чтении сохранений
    public static SaveData PlayerData; // Данные игрока

    #region Параметры игры

    public static float VolumeMusic = 0.5f; // Громкость музыки
    public static float VolumeSound = 0.5f; // Громкость звука

    public static bool Fullscreen = true; // Полноэкранный режим
    public static bool ChangingFullscreen;
    public static bool SystemCursor = false; // Системный курсор
    public enum CursorTypes { Normal, Cross, Hammer, Area } // Типы курсора
    public static bool MasterCheat = false; // Чит мастера
    public static bool MasterEdit = false; // Индикатор равенства MousePos и GetMousePosition
    public static bool ExpertMode = false; // Доступ к экспертному редактированию инструментов

    #endregion

    public static Vector2 Coins = Vector2.zero; // Всего монет

    /// <summary>
    /// Static initializers run in text order, so LevelsTotal (72) is already set here and the array
    /// gets one entry per level; Times below relies on the same order.
    /// </summary>
    public static int[] LevelData = new int[LevelsTotal]; // Массив открытых уровней, для сохранения
    public static int[] Upgrades = new int[30]; // Массив прокаченных улучшений
    public static int[] Trophies = new int[12]; // Массив открытых трофеев

    public static List<int> Items = new List<int>(); // Открытые улучшения
    public static List<int> Missions = new List<int>(); // Открытые задания(пока не используется)
    public static int[] Comixes = new int[8]; // Статус комиксов

    public static AudioSource AudioSound, AudioMusic; // Аудио
    public static AudioClip SndClick;

    /// <summary>
    /// SaveData.Init replaces this with (1, 0.8, 2) on a new game, and SaveData.Save rounds its y
    /// to two decimals before storing.
    /// </summary>
    public static Vector3 Tileset = new Vector3(1, 0.8f, 1); // Индекс - тип ,значения - цвета тема X-карта,Y-инструменты,Z-задник

    public static int[] Times = new int[LevelsTotal]; // Рекорды
    public static List<int> Help = new List<int>(); // Карта

    public static bool PreCache = false;

    public static void PreCaching(string _source) {
        // Only the first call does any work; PreCache is set before loading, so every later call
        // returns at once.
        if (PreCache) return;
        // This check runs before the .masteredit marker is read below, so on the first call it
        // prints only if MasterEdit was already set.
        if (MasterEdit) print("Precaching: " + _source);
        
        PreCache = true;
        // The flags depend only on whether the marker files exist in StreamingAssets; their
        // contents are never read.
        string source = Path.Combine(Application.streamingAssetsPath, ".mastercheat");
        if (File.Exists(source)) MasterCheat = true;
        source = Path.Combine(Application.streamingAssetsPath, ".masteredit");
        if (File.Exists(source)) MasterEdit = true;

        SndClick = Resources.Load<AudioClip>("snd_click");

        // Both sources come from the same prefab, and only the music copy gets its AudioListener
        // enabled. DontDestroyOnLoad keeps both sources and the UI camera alive across scene
        // loads.
        AudioSound = Instantiate<AudioSource>(Resources.Load<AudioSource>("AudioSource"));
        AudioMusic = Instantiate<AudioSource>(Resources.Load<AudioSource>("AudioSource"));
        AudioMusic.GetComponent<AudioListener>().enabled = true;
        AudioSound.name = "AudioSound"; AudioMusic.name = "AudioMusic";
        DontDestroyOnLoad(AudioSound); DontDestroyOnLoad(AudioMusic);

        CameraUI = Instantiate(Resources.Load<Camera>("CameraUI"));
        CameraUI.name = "CameraUI";
        DontDestroyOnLoad(CameraUI);

        Config.ReadUpgradesConfig();
        CachedDecorIcons = Resources.LoadAll<Sprite>("decor_icons");
        Loc.Init();
    }

    public static FileReader FileReader = new FileReader();

    public static bool GetCurrentPlayerData () { // Запрос самого свежего игрока 
        Saver.InitializeDefault();
        PlayerName = null; // no player until a slot gives one
        // Starting at 0 with >= means a slot whose ID is 0 still counts, and on equal IDs the
        // later slot wins: IDs 3 in slot 1 and 3 in slot 4 select slot 4.
        int max_id = 0;
        // Six slots are checked, files named SaveFileName plus the index, for example save0.sav
        // through save5.sav.
        for (int i = 0; i < 6; i++) { // Слоты игроков
            if (File.Exists(Path.Combine(Saver.MySavingPath, SaveFileName+i+".sav"))) {
                SaveData data = Saver.Load<SaveData>(SaveFileName+i);
                // A file that exists but loads as null is skipped, as if the slot were empty.
                if (data != null && data.ID >= max_id) {
                    max_id = data.ID;
                    PlayerNum = i;
                    PlayerName = data.PlayerName;
                }
            }
        }
        if (PlayerName != null) LoadGame();
        return (PlayerName != null); // Если игрока нет, значит новая игра
    }

    public static void LoadGame () {
        // Expects the slot for PlayerNum to load as a non-null object. Load then copies its values
        // into Reg's statics, or resets them through Init when LevelData is null.
        PlayerData = Saver.Load<SaveData>(SaveFileName+PlayerNum);
        PlayerData.Load();
        SetCursor(PlayerData.SystemCursor);
    }

    public static void SaveGame () {
        // With no loaded player this does nothing. Otherwise the current Reg values are first
        // copied into PlayerData, then written under the same name LoadGame reads.
        if (PlayerData != null) {
            PlayerData.Save();
            Saver.Save(PlayerData, SaveFileName+PlayerNum);
        }
    }

    /// <summary>
    /// Returns the same name as the current save slot, for example "save2" for PlayerNum 2.
    /// </summary>
    public static string GetFolderPath () { return SaveFileName+PlayerNum; }

    #region Настройки

    /// <summary>
    /// Задать курсор
    /// </summary>
    /// <param name="_system">Системный или нет</param>
    /// <param name="_type">0-normal, 1-cross, 2-hammer, 3-area</param>
    public static void SetCursor (bool _system, int _type = 0) {
        SystemCursor = _system;
        if (_system) { // По умолчанию форма курсора системная
            Cursor.visible = SystemCursor = true;
            // The system branch makes the cursor visible and clears any custom texture. The other
            // branch never changes Cursor.visible.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else {
            // The texture is picked by name: _type 2 loads "cur2". Its hotspot is the top-left
            // corner.
            Texture2D cursorTexture = Resources.Load<Texture2D>("cur"+_type);
            Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.ForceSoftware);
        }
    }

    public static void SetCursorPainter (bool _system, int _type, Vector2 _spot) {
        SystemCursor = _system;
        if (_system) { // По умолчанию форма курсора системная
            Cursor.visible = SystemCursor = true;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else {
            Texture2D texture = Resources.Load<Texture2D>("cur"+_type);
            Vector2 hotSpot;
            // _spot is a fraction of the texture size: spot (0.5, 0.5) on a 32×32 texture gives
            // hotspot (16, 16), the centre.
            hotSpot = new Vector2(texture.width * _spot.x, texture.height * _spot.y);
            Cursor.SetCursor(texture, hotSpot, CursorMode.ForceSoftware);
        }
    }
    
    /// <summary>
    /// Полноэкранный режим
    /// </summary>
    /// <param name="_fullscreen"></param>
    public static void SetFullscreen (bool _fullscreen) {
        Fullscreen = _fullscreen;
        if (Fullscreen) Screen.SetResolution(Native_W, Native_H, Fullscreen);
        else Screen.SetResolution(1366, 768, Fullscreen);
        // Reads the CameraUI component from the scene Camera, not from the CameraUI field.
        if (Camera != null) Camera.GetComponent<CameraUI>().FixAspect(true);
    }

    public static IEnumerator OnChangeAspect (int _num_scene) { // Камера - объект с пробуждением сообщением на смену размера   
        // Waits until the end of the current frame so the new size is in place before receivers
        // react.
        yield return new WaitForEndOfFrame();
        if (SceneManager.sceneCount > _num_scene) {
            GameObject[] roots = SceneManager.GetSceneAt(_num_scene).GetRootGameObjects();
            // SendMessage reaches only components on each root object, not its children. Roots
            // without an OnChangeAspect method are skipped without error. A scene index past the
            // loaded count sends nothing.
            foreach (GameObject go in roots) go.SendMessage("OnChangeAspect", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Позиция объектов как в редакторе
    /// </summary>
    /// <param name="_x"></param>
    /// <param name="_y"></param>
    /// <returns></returns>
    public static Vector2 UsualPos (float _x, float _y) { // Как в неком редакторе
        // Editor point (683, 384) maps to world (0, 0), 100 editor units make one world unit, and
        // y is flipped. UsualPos(1, 2) gives (783, 184), and UnityX/UnityY turn (783, 184) back
        // into (1, 2).
        return new Vector2(_x * 100 + 683, 384 - _y * 100);
    }

    /// <summary>
    /// Позиция в мире юнити
    /// </summary>
    /// <param name="_x"></param>
    /// <param name="_y"></param>
    /// <returns></returns>
    public static Vector2 UnityPos (float _x, float _y) { // Как в юнити
        return new Vector2(UnityX(_x), UnityY(_y));
    }

    /// <summary>
    /// Позиция в мире юнити по X
    /// </summary>
    /// <param name="_x"></param>
    /// <returns></returns>
    public static float UnityX (float _x) { // Как в юнити
        return ((_x - 683) / 100);
    }

    /// <summary>
    /// Позиция в мире юнити по Y
    /// </summary>
    /// <param name="_y"></param>
    /// <returns></returns>
    public static float UnityY (float _y) { // Как в юнити
        return ((384 - _y) / 100);
    }

    #endregion

    #region Звук

    public static float VSound {
        get { return VolumeSound; }
        // Sets the stored volume and the live AudioSource together, so AudioSound has to exist
        // already.
        set { AudioSound.volume = VolumeSound = value; }
    }

    public static float VMusic {
        get { return VolumeMusic; }
        set { AudioMusic.volume = VolumeMusic = value; }
    }

    public static void PlayButtonClick () {
        Reg.PlaySound("snd_click");
    }

    public static void PlayMusic(string _name) {
        if (AudioMusic != null) AudioMusic.GetComponent<AudioManager>().PlayTrack(_name);
    }

    /// <summary>
    /// Loads the clip from Resources on every call and returns its length in seconds, so callers
    /// can wait for it to finish. Returns 0 when no sound source exists.
    /// </summary>
    public static float PlaySound(string _name) {
        float time = 0;
        if (AudioSound != null) {
            AudioClip clip = Resources.Load<AudioClip>(_name);
            AudioSound.PlayOneShot(clip, VolumeSound);
            time = clip.length;
        }
        return time;
    }

    public static void PlaySound(string _name, float _delay) {
        if (AudioSound == null) return;
        // Replaces the source's single clip, so a second delayed call overrides a pending one
        // instead of queuing it.
        AudioSound.clip = Resources.Load<AudioClip>(_name);
        AudioSound.volume = VolumeSound;
        AudioSound.PlayDelayed(_delay);
    }

    public static void PlaySoundDelayed(string _name, float _delay) {
        if (AudioSound == null) return;
        if (_delay == 0) Reg.PlaySound(_name);
        else LeanTween.delayedCall(AudioSound.gameObject, _delay, () => Reg.PlaySound(_name));
    }

    public static void PlaySound (string _name, Vector3 _pos) {
        // _pos is read as viewport coordinates of the scene Camera, with 0 to 1 across the view,
        // and turned into a world point for the clip.
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>(_name), Camera.ViewportToWorldPoint(_pos), VolumeSound);
    }
    
    #endregion
    
    #region Мат

    public static void StopSound () {
        if (AudioSound != null) {
            LeanTween.cancel(AudioSound.gameObject);
            AudioSound.Stop();
        }
    }
    public static void PrintArray(List<int> _array) {
        // Prints the runtime type name followed by the items joined with ", ".
        print(_array.GetType().ToString()+" "+string.Join(", ", new List<int>(_array).ConvertAll(i => i.ToString()).ToArray()));
    }
    public static void PrintArray(List<string> _array) {
        print(_array.GetType().ToString()+" "+string.Join(", ", new List<string>(_array).ConvertAll(i => i.ToString()).ToArray()));
    }
    public static int Rand (int _max) { // Генератор
        // Integer Random.Range excludes the upper bound, so the result lies in 0 to _max - 1.
        return Random.Range(0, _max);
    }
    public static bool IsBetween (float _value, float _min, float _max) {
        // Both bounds count as inside.
        return (_value >= _min && _value <= _max);
    }
    public static bool IsBetween (int _value, int _min, int _max) {
        return (_value >= _min && _value <= _max);
    }
    public static int SetBetween (int _value, int _min, int _max) {
        // Wraps instead of clamping, with _max exclusive: SetBetween(-1, 0, 5) gives 4,
        // SetBetween(5, 0, 5) gives 0, and SetBetween(3, 0, 5) gives 3.
        if (_value < _min) return (_max-1);
        else if (_value >= _max) return _min;
        else return _value;
    }

    /// <summary>
    /// Shared by DiagStart and DiagStop, so DiagStart has to run first, and nested timings
    /// overwrite each other.
    /// </summary>
    static Stopwatch stopWatch;
    public static void DiagStart() {
        stopWatch = new Stopwatch();
        stopWatch.Start();
    }
    public static void DiagStop(string _msg = "DiagTime") {
        stopWatch.Stop();
        System.TimeSpan ts = stopWatch.Elapsed;
        // Format and display the TimeSpan value.
        string elapsedTime = string.Format("{0:00}:{1:00}:{2:00}.{3:00}",
            ts.Hours, ts.Minutes, ts.Seconds,
            ts.Milliseconds / 10);
        print($"{_msg}: {elapsedTime}");
    }

    /// <summary>
    /// Проверка, что курсор не на спрайте
    /// </summary>
    /// <returns></returns>
    public static bool MouseOut () {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        if (EventSystem.current != null && raycastResults != null) EventSystem.current.RaycastAll(pointerEventData, raycastResults);
        // True when the EventSystem raycast hits at least one object under the pointer. Without a
        // current EventSystem the list stays empty and the result is false.
        return (raycastResults.Count > 0);
    }

    #endregion
}

/// <summary>
/// Wraps one List&lt;int&gt; so each level's entry in FilledAreas is a separate object.
/// </summary>
[System.Serializable]
public class ListInt {
    public List<int> List;
}

public class SaveData { // Данные сохранения

    public int ID;
    public string PlayerName = "Player";
    public bool SystemCursor;
    public int[] LevelData;
    public int[] LevelTime;
    public List<int> Help;
    public int LevelMax = 1;
    public int VolumeSound = 50;
    public int VolumeMusic = 50;
    public bool Fullscreen = true;
    public Vector3 Tileset = new Vector3(1, 0.8f, 0);
    public ListInt[] FilledAreas;

    public static SaveData Self;

    /// <summary>
    /// Конструктор для очистки данных
    /// </summary>
    public SaveData() { Self = this; Init(); }

    /// <summary>
    /// Конструктор при создании
    /// </summary>
    /// <param name="_pid">Id игрока</param>
    /// <param name="_pname">Имя игрока для профиля</param>
    public SaveData(int _pid, string _pname) {
        ID = _pid;
        PlayerName = _pname;
        // Runs Init like the parameterless constructor, so it also resets Reg's progress, but it
        // leaves Self unchanged.
        Init();
    }

    public void Save() {
        // Round-trips through a two-decimal string to round the y value: 0.8000001 becomes "0.80"
        // and then 0.8.
        float.TryParse(Reg.Tileset.y.ToString("0.00"), out Reg.Tileset.y);
        // Turns 0–1 floats into whole percentages by truncation: 0.555 becomes 55.
        VolumeMusic = (int)(Reg.VolumeMusic*100);
        VolumeSound = (int)(Reg.VolumeSound*100);
        Fullscreen = Reg.Fullscreen;
        SystemCursor = Reg.SystemCursor;
        Tileset = Reg.Tileset;
        // Arrays and the Help list are assigned by reference, so this object and Reg share them
        // until Init or Load replaces them.
        LevelData = Reg.LevelData;
        LevelMax = Reg.LevelMax;
        LevelTime = Reg.Times;
        Help = Reg.Help;
        // ToArray copies the list itself, but the ListInt objects inside are shared with
        // PaintManager.
        FilledAreas = PaintManager.FilledAreas.ToArray();
    }

    public void Load() {
        // A null LevelData is treated as no progress and resets everything to a new game.
        if (LevelData == null) Init();
        else {
            Reg.VolumeMusic = (float)VolumeMusic/100;
            Reg.VolumeSound = (float)VolumeSound/100;
            Reg.Fullscreen = Fullscreen;
            Reg.SystemCursor = SystemCursor;
            Reg.Tileset = Tileset;
            Reg.LevelData = LevelData;
            // Play resumes at the highest level reached.
            Reg.LevelCurrent = Reg.LevelMax = LevelMax;
            Reg.Times = LevelTime;
            Reg.Help = Help;
            PaintManager.FilledAreas = new List<ListInt>(FilledAreas);
        }
    }
    
    public void Init() {
        VolumeMusic = (int)(Reg.VolumeMusic*100);
        VolumeSound = (int)(Reg.VolumeSound*100);
        Fullscreen = Reg.Fullscreen;
        SystemCursor = Reg.SystemCursor;
        Tileset = Reg.Tileset = new Vector3(1, 0.8f, 2);
        LevelData = Reg.LevelData = new int[Reg.LevelsTotal];
        Reg.LevelCurrent = Reg.LevelMax = LevelMax = 1;
        LevelTime = Reg.Times = new int[Reg.LevelsTotal];
        Help = Reg.Help = new List<int>();
        // Creates one empty ListInt per level, 72 in all, then hands PaintManager its own list
        // over the same objects.
        FilledAreas = System.Array.ConvertAll(new ListInt[Reg.LevelsTotal], a => new ListInt { List = new List<int>() });
        PaintManager.FilledAreas = new List<ListInt>(FilledAreas);
    }

}
