/*
 * Plays a countdown of splash images read from streaming assets, then loads the main scene
 * additively and destroys itself. Starting at index 5, OpenSplash looks for splash/splashN as .jpg
 * and then .png, stepping down past missing files. SplashIn loads the file into a runtime sprite
 * and fades it in and out; the fade-out calls OpenNextSplash to move to N-1. A mouse release fades
 * the current image out early. When the index reaches 0, the main scene is opened.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpriteButtonSplash : MonoBehaviour
{
    private string BasePath;
    protected SpriteRenderer sprite;

    private AsyncOperation LoadingAsyncOperation;
    private int CurrentSplash = 5;

    private void Start()
    {
        Reg.PreCaching("Splash");
        BasePath = "splash/splash";
        sprite = GetComponent<SpriteRenderer>();
        OpenSplash(CurrentSplash);
    }

    private void OpenSplash(int _splash)
    {
        // Checks the field, not _splash; callers decrement CurrentSplash before calling.
        if(CurrentSplash <= 0)
        {
            CurrentSplash = 0;
            OpenMain();
            Destroy(gameObject);
            return;
        }

        string path = System.IO.Path.Combine(Application.streamingAssetsPath, BasePath + CurrentSplash.ToString() + ".jpg");
        if(!System.IO.File.Exists(path)) path = System.IO.Path.Combine(Application.streamingAssetsPath, BasePath + CurrentSplash.ToString() + ".png");
        if (!System.IO.File.Exists(path)) {
            // Recurses downward: if only splash3 exists, indices 5 and 4 are skipped straight to
            // 3.
            OpenSplash(--CurrentSplash);                
        }
        else {
            Reg.PreCaching("Splash");
            SplashIn(path);
        }
    }

    public void OpenNextSplash()
    {
        OpenSplash(--CurrentSplash);
    }

    private void SplashIn(string _path)
    {
        byte[] bytes = System.IO.File.ReadAllBytes(_path);
        // LoadImage replaces the 2x2 size with the image's own dimensions.
        Texture2D tex2d = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        tex2d.LoadImage(bytes);
        tex2d.name = System.IO.Path.GetFileNameWithoutExtension(_path);

        sprite.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));

        // Starts fully transparent so the following fade brings it in from 0.
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);

        // Cancels any running fades before scheduling fade-in at 0.2 s and fade-out at 1.7 s.
        Tween.cancel(gameObject);
        Tween.alphaBrute(gameObject, sprite.color.a, 1, 0.5f, 0.2f, LeanTweenType.linear, LeanTweenType.once, null);
        Tween.alphaBrute(gameObject, 1, 0, 0.5f, 1.7f, LeanTweenType.linear, LeanTweenType.once, OpenNextSplash);
    }

    public void SplashOut() {
        // Fade-out time scales with the current alpha: at 0.6 alpha it takes 0.3 s.
        float d = sprite.color.a * 0.5f;
        Tween.cancel(gameObject);
        Tween.alphaBrute(gameObject, sprite.color.a, 0, d, 0.0f, LeanTweenType.linear, LeanTweenType.once, OpenNextSplash);
    }

    private void OpenMain()
    {
        Reg.ScenePrev = "ScreenSplash";
        // Disables the current EventSystem before the main scene loads additively on top.
        UnityEngine.EventSystems.EventSystem.current.enabled = false;
        SceneManager.LoadSceneAsync("ScreenMain", LoadSceneMode.Additive);
    }

    public virtual void OnMouseUp()
    {
        SplashOut();
    }

    IEnumerator AsyncLoadLevelProcessor()
    {
        while (!LoadingAsyncOperation.isDone)
        {
            LoadingAsyncOperation.allowSceneActivation = (CurrentSplash <= 0);
            yield return null;
        }
    }
}
