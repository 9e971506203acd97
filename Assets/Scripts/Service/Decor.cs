/*
 * Gives a decorative object a bouncy hover and press response by tweening its scale with
 * LeanTween. Each new tween first cancels the previous one through the stored ScaleId, so the
 * scale tweens started here do not overlap. Enter grows it to 1.1, exit settles it at 0.95, press
 * shrinks it to 1 and release grows it back to 1.1. Press and release are ignored once the pointer
 * has left.
 */
using UnityEngine;

public class Decor : MonoBehaviour {
	bool MouseLeave;

	int ScaleId;

	float ScaleMax = 1.1f,
	      ScaleMin = 1f,
	      ScaleNorm = 0.95f;
	float ScaleDurUp = 1f,
    	  ScaleDurDown = 1.1f;

	public Decor () {
		
	}

    public virtual void OnMouseEnter () {
        if (MouseOut)
            return;
        MouseLeave = false;
        LeanTween.cancel(ScaleId);
        ScaleId = LeanTween.scale(gameObject, new Vector3(ScaleMax, ScaleMax), ScaleDurUp).setEaseOutElastic().id;
    }

	public virtual void OnMouseExit () {
        // Exit has no MouseOut check, so leaving still returns the object to its resting scale.
        MouseLeave = true;
        LeanTween.cancel(ScaleId);
        ScaleId = LeanTween.scale(gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic().id;
	}

	public void OnMouseDown () {
        if (MouseOut || MouseLeave)
            return;
        Reg.PlayButtonClick();
        LeanTween.cancel(ScaleId);
        ScaleId = LeanTween.scale(gameObject, new Vector3(ScaleMin, ScaleMin), ScaleDurDown).setEaseOutElastic().id;
	}

	public virtual void OnMouseUp () {
        if (MouseOut || MouseLeave)
            return;
        LeanTween.cancel(ScaleId);
        ScaleId = LeanTween.scale(gameObject, new Vector3(ScaleMax, ScaleMax), ScaleDurUp).setEaseOutElastic().id;
    }

    protected bool MouseOut {
        get {
            return Reg.MouseOut();
        }
    }
}
