using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Камера: будит сцены сообщением на смену размера
/// </summary>
public class CameraUI : MonoBehaviour {

    /// <summary>
    /// Сообщить сценам о смене соотношения сторон
    /// </summary>
    /// <param name="_all">Все загруженные сцены или только сцена камеры</param>
    public void FixAspect (bool _all) {
        // Passes the scene index rather than the scene, so the coroutine must recheck that the
        // index still exists.
        for (int i = 0; i < SceneManager.sceneCount; i++) {
            if (_all || SceneManager.GetSceneAt(i) == gameObject.scene) {
                StartCoroutine(Reg.OnChangeAspect(i));
            }
        }
    }
}
