/*
 * Wraps LeanTween so callers configure a tween in one call: each builder chains delay, easing,
 * loop type, per-frame update and completion onto a LeanTween call and returns the LTDescr for
 * further chaining or cancelling. The alpha helpers change only the alpha of sprites and text
 * meshes, keeping their RGB; the fade tweens call them on every update.
 */
using UnityEngine;

public class Tween : MonoBehaviour {
    public static LTDescr move (GameObject _go, Vector3 _dest, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        // Same as moveLoop with a single run and no looping.
        return moveLoop(_go, _dest, _time, _del, _ease, LeanTweenType.once, _onUpdate, _onComplete);
    }
    public static LTDescr moveLoop (GameObject _go, Vector3 _dest, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        return LeanTween.move(_go, _dest, _time).setDelay(_del).setEase(_ease).setLoopType(_loop).setOnUpdate(_onUpdate).setOnComplete(_onComplete);
    }
    public static LTDescr moveLocal (GameObject _go, Vector3 _dest, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        // Loop type is not passed to LeanTween. When _loop is not once, each finished leg runs
        // _onComplete and starts a new leg to the negated target, so dest (0,1,0) goes on to
        // (0,-1,0), then back, until the object's tweens are cancelled. The returned descriptor
        // covers only the first leg.
        return LeanTween.moveLocal(_go, _dest, _time).setDelay(_del).setEase(_ease).setOnUpdate(_onUpdate).setOnComplete(_loop == LeanTweenType.once ? _onComplete : 
            () => { if (_onComplete != null) _onComplete(); moveLocal(_go, -_dest, _time, _del, _ease, _loop, _onUpdate, _onComplete); });
    }
    public static LTDescr rotateTo (GameObject _go, Vector3 _dest, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        // Rotates to absolute Euler angles, while rotate below adds _add degrees around _axis.
        return LeanTween.rotate(_go, _dest, _time).setDelay(_del).setEase(_ease).setLoopType(_loop).setOnUpdate(_onUpdate).setOnComplete(_onComplete);
    }
    public static LTDescr rotate (GameObject _go, Vector3 _axis, float _add, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        return LeanTween.rotateAround(_go, _axis, _add, _time).setDelay(_del).setEase(_ease).setLoopType(_loop).setOnUpdate(_onUpdate).setOnComplete(_onComplete);
    }
    public static LTDescr scale (GameObject _go, Vector3 _scaleTo, float _time, float _del = 0f, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        return LeanTween.scale(_go, _scaleTo, _time).setDelay(_del).setEase(_ease).setLoopType(_loop).setOnUpdate(_onUpdate).setOnComplete(_onComplete);
    }
    public static LTDescr delay (float _time, System.Action _action) {
        // Not tied to a GameObject, so stop it by passing the returned descriptor's id to cancel.
        return LeanTween.delayedCall(_time, _action);
    }

    public static LTDescr value (float _from, float _to, float _time, LeanTweenType _ease = LeanTweenType.linear, System.Action<float> _onUpdate = null, System.Action _onComplete = null) {
        return LeanTween.value(_from, _to, _time).setOnUpdate(_onUpdate).setOnComplete(_onComplete).setEase(_ease);
    }
    public static LTDescr alphaBrute (GameObject _go, float _from, float _to, float _time, float _delay = 0, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action _onComplete = null) {
        // Renderers are collected once here, so children added after the tween starts are not
        // faded.
        Renderer[] sprites = _go.GetComponentsInChildren<Renderer>();
        // The value tween is bound to _go, so cancel(_go) also stops the fade.
        return LeanTween.value(_go, _from, _to, _time).setDelay(_delay).setLoopType(_loop).setOnUpdate((float alpha) => { SetAlphaGroup(sprites, alpha); }).setOnComplete(_onComplete).setEase(_ease);
    }
    public static LTDescr alphaBruteText (GameObject _go, float _from, float _to, float _time, float _delay = 0, LeanTweenType _ease = LeanTweenType.linear, LeanTweenType _loop = LeanTweenType.once, System.Action _onComplete = null) {
        Renderer[] sprites = _go.GetComponentsInChildren<Renderer>();
        return LeanTween.value(_go, _from, _to, _time).setDelay(_delay).setLoopType(_loop).setOnUpdate((float alpha) => { SetAlphaGroupText(sprites, alpha); }).setOnComplete(_onComplete).setEase(_ease);
    }

    public static void DelayRepeat (float _delay, System.Action _repeat) {
        // Each completion schedules the next call, so _repeat runs every _delay seconds with no
        // end condition.
        LeanTween.delayedCall(_delay, _repeat).setOnComplete(() => DelayRepeat(_delay, _repeat));
    }

    public static void cancel (int _id) {
        LeanTween.cancel(_id);
    }
    public static void cancel (GameObject _go) {
        LeanTween.cancel(_go);
    }

    public static void SetAlphaGroup (Renderer[] sprites, float _alpha) {
        SpriteRenderer spr;
        foreach (Renderer sprrend in sprites) {
            spr = sprrend.GetComponent<SpriteRenderer>();
            // Renderers without a SpriteRenderer, such as meshes, are left unchanged.
            if (spr != null) spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, _alpha);
        }
    }

    public static void SetAlphaGroupText (Renderer[] sprites, float _alpha) {
        SpriteRenderer spr;
        TextMesh text;
        foreach (Renderer sprrend in sprites) {
            spr = sprrend.GetComponent<SpriteRenderer>();
            // A SpriteRenderer wins over a TextMesh on the same object; the TextMesh is faded only
            // when no sprite is present.
            if (spr != null) { 
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, _alpha);
            }
            else {
                text = sprrend.GetComponent<TextMesh>();
                if (text != null) text.color = new Color(text.color.r, text.color.g, text.color.b, _alpha);
            }
        }
    }

    public static void SetAlpha (GameObject _sprite, float _alpha) {
        // Expects a SpriteRenderer on _sprite, since its color is read without a null check.
        SpriteRenderer spr = _sprite.GetComponent<SpriteRenderer>();
        Color tempColor = spr.color;
        spr.color = new Color(tempColor.r, tempColor.g, tempColor.b, _alpha);
    }
    public static void SetAlphaSprite (SpriteRenderer _sprite, float _alpha) {
        Color tempColor = _sprite.color;
        _sprite.color = new Color(tempColor.r, tempColor.g, tempColor.b, _alpha);
    }
    public static void SetAlphaText (GameObject _text, float _alpha) {
        Color tempColor = _text.GetComponent<TextMesh>().color;
        _text.GetComponent<TextMesh>().color = new Color(tempColor.r, tempColor.g, tempColor.b, _alpha);
    }
}
