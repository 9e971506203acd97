using UnityEngine;
using System;

namespace Evberio.Scripts {

  /// <summary>
  /// Scene camera: gives Reg.Camera its value and fades the scene.
  /// </summary>
  public class CameraScene : MonoBehaviour {
    [HideInInspector]
    public float opacity = 1f; // 1 - the scene is seen, 0 - faded out

    void Awake() {
      Reg.Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Fades the scene from _start_opacity to _end_opacity; _in - fading out of sight, else back.
    /// </summary>
    public void Fade(bool _in, float _duration, float _start_opacity, float _end_opacity, Action _on_complete) {
      // Set at once so opacity is right before the tween's first update.
      opacity = _start_opacity;

      // The tween is bound to this gameObject. _on_complete runs only when it finishes.
      LTDescr tween = LeanTween.value(gameObject, _start_opacity, _end_opacity, _duration).setOnUpdate((float value) => {
        opacity = value;
      }).setOnComplete(() => {
        if (_on_complete != null) {
          _on_complete();
        }
      });

      // Ease-in when fading out of sight, ease-out when fading back.
      if (_in) {
        tween.setEaseInSine();
      }
      else {
        tween.setEaseOutSine();
      }
    }
  }
}
