/*
 * Attention glow for a digit. Show fades its sprite in over 0.15 s and spins it, or fades it out
 * and then cancels the sprite's tweens. Disable puts the object back under the parent recorded in
 * Start and hides it.
 */
using UnityEngine;

public class DigitAttn : MonoBehaviour
{
    public SpriteRenderer Sprite;
    private Transform OriginalParent;

    void Start()
    {
        Sprite = GetComponentInChildren<SpriteRenderer>();
        OriginalParent = transform.parent;
    }

    public void Show(bool _show)
    {
        if (_show)
        {
            Tween.value(Sprite.color.a, 1, 0.15f, LeanTweenType.linear, delegate(float alpha){ Tween.SetAlphaSprite(Sprite, alpha); });
            Tween.rotate(Sprite.gameObject, Vector3.forward, 360, 30, 0, LeanTweenType.linear, LeanTweenType.punch);
        }
        else
        {
            Tween.value(Sprite.color.a, 0, 0.15f, LeanTweenType.linear, delegate (float alpha) { Tween.SetAlphaSprite(Sprite, alpha); }, delegate() { Tween.cancel(Sprite.gameObject); });
        }
    }

    public void Disable()
    {
        transform.parent = OriginalParent;
        gameObject.SetActive(false);
    }
}
