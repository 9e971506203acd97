/*
 * Base for a screen that lives in its own scene, loaded additively. Start makes the scene active,
 * records the EventSystem, starts music and then enables the scene's colliders through
 * Show/AfterShow. Leaving goes through OnLeavingScene, which blocks input, saves, loads the next
 * scene additively and then runs the given finish step, usually unloading this scene. Fade counts
 * stacked popup windows so that background clicks stay blocked until the last one closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Evberio.Scripts;

public class ScreenBase : MonoBehaviour {
  protected SpriteRenderer BackImage;

  [SerializeField] protected bool BlendOnShow = true;
  [SerializeField] protected bool BlendOnHide = true;
  [SerializeField] protected bool UnloadAfterForward = true;
  [SerializeField] protected string[] MusicTracks;

  protected EventSystem ES;

  /// <summary>
  /// Initialising this field also writes the shared Reg.BlendDuration.
  /// </summary>
  protected float BlendDuration = Reg.BlendDuration = 0.15f;
  protected int FadeCount = 0;

  protected List<Collider2D> ColliderGroup;
  protected List<Text> ShowGroupUITexts;
  protected List<Color> BackColorList;
  protected List<Renderer> BackShowGroup;
  protected List<Collider2D> BackColliderGroup;

  protected virtual void Start() {
    Activate(true);
    Show();
  }

  public void Show() {
    SetColliders(false);
    AfterShow();
  }

  public void Hide() {
    Unload();
  }

  protected virtual void OnChangeAspect() {
    // empty
  }

  /// <summary>
  /// In extended class method must be override.
  /// </summary>
  protected virtual void AfterShow() {
    Reg.ScenePrev = gameObject.scene.name;

    SetColliders(true);

    // Runs a full collection once the screen is up.
    System.GC.Collect();
  }

  protected void AfterForward() {
    if (UnloadAfterForward) {
      Unload();
    }
  }

  protected void Activate(bool _onload) {
    SceneManager.SetActiveScene(gameObject.scene);
    // The first call records the EventSystem, and later calls need that stored value to re-enable
    // it.
    if (_onload) {
      ES = EventSystem.current;
    }
    else {
      SetColliders(true);
    }
    ES.enabled = true;
    
    PlayTracks();
  }

  protected void PlayTracks() {
    if (Reg.AudioMusic != null && MusicTracks.Length > 0) {
      Reg.AudioMusic.GetComponent<AudioManager>().PlayMusicArray(MusicTracks);
    }
  }

  protected void PlayTrack(string _track) {
    if (Reg.AudioMusic != null) {
      Reg.AudioMusic.GetComponent<AudioManager>().PlayTrack(_track);
    }
  }

  protected void Unload() {
    SceneManager.UnloadSceneAsync(gameObject.scene.name);
  }

  protected void ForwardToScene(string _scene_name) {   
    // Forward unloads this scene only if UnloadAfterForward is set, while going back always
    // unloads it.
    FadeCamera(true, 1, 0, () => { StartCoroutine(OnLeavingScene(_scene_name, AfterForward)); });
  }

  protected void BackToScene(string _scene_name) {
    FadeCamera(true, 1, 0, () => { StartCoroutine(OnLeavingScene(_scene_name, Hide)); });
  }

  protected void CloseScene() {
    StartCoroutine(OnLeavingScene(null, Hide));
  }

  IEnumerator OnLeavingScene(string _scene_name, System.Action _fin) {
    SetColliders(false);

    // Progress is saved before any scene changes.
    Reg.SaveGame();

    if (EventSystem.current != null) {
      EventSystem.current.enabled = false;
    }
    if (_scene_name != null) {
      AsyncOperation async_loading = SceneManager.LoadSceneAsync(_scene_name, LoadSceneMode.Additive);
      while (!async_loading.isDone) {
        yield return null;
      }
    }

    _fin();
  }

  /// <summary>
  /// On the first call, collects the active colliders under every root of this scene and caches
  /// them, so objects that were inactive at that moment are never toggled; destroyed colliders are
  /// skipped.
  /// </summary>
  protected virtual void SetColliders(bool _active) {
    if (ColliderGroup == null) {
      List<GameObject> root_objects = new List<GameObject>();
      List<Collider2D> colliders = new List<Collider2D>();
      gameObject.scene.GetRootGameObjects(root_objects);
      ColliderGroup = new List<Collider2D>();
      foreach (GameObject go in root_objects) {
        // The list overload refills colliders for each root, so each root's results are appended
        // before the next call.
        go.GetComponentsInChildren<Collider2D>(false, colliders);
        ColliderGroup.AddRange(colliders);
      }
    }

    if (ColliderGroup != null) {
      foreach (Collider2D col in ColliderGroup) {
        if (col != null) {
          col.enabled = _active;
        }
      }
    }
  }

  public void SaveFade() {
    BackColliderGroup = ColliderGroup.GetRange(0, ColliderGroup.Count);
  }

  public void LoadFade() {
    ColliderGroup = BackColliderGroup;
  }

  public void FadeCamera(bool _in, float _start_opacity, float _end_opacity, Action _on_complete = null) {
    float duration = 0.25f;
    // The fade starts from the camera's current opacity, not from the value passed in.
    _start_opacity = Camera.allCameras[0].GetComponent<CameraScene>().opacity;
    Camera.allCameras[0].GetComponent<CameraScene>().Fade(_in, duration, _start_opacity, _end_opacity, _on_complete);
  }

  /// <summary>
  /// Закрывает задник окна для последующих кликов.
  /// </summary>
  public void Fade(bool _in) {
    // One window dims the camera to 0.5. A second window saves the collider group instead of
    // dimming again. When the count falls back to 1, the saved colliders are restored and disabled
    // again for the window still open. At 0 the camera brightens.
    FadeCount = _in == true ? FadeCount + 1 : FadeCount - 1;

    if (_in == true) {
      if (FadeCount == 2) {
        SaveFade();
      }
      else {
        FadeCamera(_in, 1, 0.5f);
      }
      SetColliders(false);
    }
    else {
      SetColliders(true);
      if (FadeCount == 1) {
        LoadFade();
        SetColliders(false);
      }
      else {
        FadeCamera(_in, 0.5f, 1);
      }
    }
  }

  public IEnumerator ShowHelp(int _page, float _delay) {
    yield return new WaitForSeconds(_delay);

    // Each help page is shown once and recorded in Reg.Help.
    if (Reg.Help.IndexOf(_page) == -1) {
      Reg.Help.Add(_page);
      Instantiate(Resources.Load<WHelp>("WindowHelp"), transform).StartEx(_page, this);
    }
  }

}
