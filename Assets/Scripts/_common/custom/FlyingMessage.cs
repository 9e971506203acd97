/*
 * Shows a floating text label, with an optional icon beside it, that pops in with an elastic
 * scale, rises and fades, then hides itself. Launch and LaunchBig both call Init to place and show
 * the object. Each then starts LeanTween scale and move tweens plus Tween fades. In both, the
 * moveY tween's completion calls Finish, which deactivates the object and runs the caller's
 * optional callback.
 */
using UnityEngine;

public class FlyingMessage : MonoBehaviour {
    public enum Size {
        Nrm,
        Big
    }

    private SpriteRenderer icon;
    private TextMesh text;

    private System.Action onFinish;

    /// <summary>
    /// Looks up the child SpriteRenderer and TextMesh on every launch, so both children must exist
    /// before any launch.
    /// </summary>
    private void Init(float _x, float _y, string _message, bool _icon_visible) {
        icon = GetComponentInChildren<SpriteRenderer>();
        text = GetComponentInChildren<TextMesh>();

        text.text = _message;
        icon.enabled = _icon_visible;
        if (icon.enabled) {
            // Places the icon 0.4 units left of the text's x and keeps the icon's own y.
            icon.transform.position = new Vector2(text.transform.position.x - 0.4f, icon.transform.position.y);
        }

        this.transform.position = new Vector2(_x, _y);
        Tween.SetAlphaGroupText(this.gameObject.GetComponentsInChildren<Renderer>(), 1);
        this.gameObject.SetActive(true);
    }

    public void Launch(float _x, float _y, string _message, bool _icon_visible = false, System.Action _onFinish = null) {
        Init(_x, _y, _message, _icon_visible);

        Vector3 scale_start = new Vector3(0.4f, 0.4f);
        // The current localScale is read as the end scale before it is overwritten with 0.4, so
        // the prefab's scale is the target.
        Vector3 scale_next = new Vector3(this.transform.localScale.x, this.transform.localScale.y);

        onFinish = _onFinish;
        this.transform.localScale = scale_start;
        LeanTween.scale(gameObject, scale_next, 1.55f).setEaseOutElastic();
        Tween.alphaBruteText(gameObject, 1, 0, 0.5f, 1.0f, LeanTweenType.easeInOutSine, LeanTweenType.once, null);

        // Only this tween ends the message: it raises the label 1.5 units over 1.5 s and then
        // calls Finish.
        LeanTween.moveY(gameObject, _y + 1.5f, 1.5f).setOnComplete(Finish);
    }

    public void LaunchBig(float _x, float _y, string _message, bool _icon_visible = false, System.Action _onFinish=null) {
        Init(_x, _y, _message, _icon_visible);

        // Scales here are fixed: the label shrinks from 2.5 to 1.5 whatever the prefab's scale.
        Vector3 scale_start = new Vector3(2.5f, 2.5f);
        Vector3 scale_next = new Vector3(1.5f, 1.5f);

        onFinish = _onFinish;
        this.transform.localScale = scale_start;
        LeanTween.scale(gameObject, scale_next, 2.0f).setEaseOutElastic();

        Tween.alphaBruteText(gameObject, 0, 1, 0.25f, 0.0f, LeanTweenType.easeInOutSine, LeanTweenType.once, null);
        Tween.alphaBruteText(gameObject, 1, 0, 0.5f, 2.0f, LeanTweenType.easeInOutSine, LeanTweenType.once, null);

        // The rise waits 0.8 s and lasts 2 s, so Finish fires 2.8 s after launch.
        LeanTween.moveY(gameObject, _y + 2.5f, 2).setEaseInSine().setDelay(0.8f).setOnComplete(Finish);
    }

    void Finish() {
        this.gameObject.SetActive(false);
        // Moves the hidden object 5 units up; Init sets the position again on the next launch.
        this.transform.position += new Vector3(0, 5);
        if (onFinish != null) {
            onFinish();
        }
    }
}
