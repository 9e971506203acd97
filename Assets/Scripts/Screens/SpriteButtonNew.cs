/*
 * Drives a sprite button with an optional localized hint text. AwakeEx collects child
 * SpriteRenderers, uses the first as the base sprite, and only when there are more than three
 * takes indexes 1 and 2 as light and dark overlays; otherwise SetLight and SetDark do nothing.
 * Hover scales to ScaleMax, shows the light overlay and fades the hint in. Exit and press fade the
 * hint out and hide it, and press scales to ScaleMin with the dark overlay. Release scales back
 * and forwards onUp through SendMessage to parent or the scene root.
 */
using UnityEngine;
using System;

public class SpriteButtonNew : MonoBehaviour
{    
    public GameObject parent = null;
    
    public string onUp = null;
    public string onUpParameter = null;
    
    [Tooltip("Если true, то кнопку желательно 'возвращать' в нормальное состояние после нажатия, т.к. она будет перекрыта окном и потеряет фокус.")]
    public bool OverlayedOnClick = false;

    public string Text;
    
    protected TextMesh PopupText;
    
    protected SpriteRenderer sprite;
    protected SpriteRenderer[] spriteArray;
    
    protected bool MouseLeave = false;
    
    protected SpriteRenderer Light;
    protected SpriteRenderer Dark;

    protected int indexBase = 0;

    public float ScaleNorm = 1f;
    public float ScaleMax = 1.05f;
    public float ScaleMin = 0.98f;
    
    protected float ScaleDurUp = 0.75f;
	protected float ScaleDurDown = 1.1f;
    
    protected bool IsActive = true;

    protected int indexLight = 1;
    protected int indexDark = 2;

    /// <summary>
    /// Unity calls Awake by name, not AwakeEx, so this must be run by a subclass or caller before
    /// sprite, Width, Height or the hint are used.
    /// </summary>
    protected virtual void AwakeEx()
    {        
        spriteArray = GetComponentsInChildren<SpriteRenderer>(true);
        sprite = spriteArray[indexBase];

        // Three renderers or fewer leave Light and Dark null; four or more assign them.
        if(spriteArray.Length > 3)
        {
            Light = spriteArray[indexLight];
            Dark = spriteArray[indexDark];
            
            SetLight(false);
            SetDark(false);
        }
        
        PopupText = GetComponentInChildren<TextMesh>();
        if(PopupText != null)
        {
            // Text is a localization key; the hint starts hidden.
            PopupText.text = Loc.GetString(Text);
            PopupText.gameObject.SetActive(false);
        }
    }
    
    public void SetActive(bool _active)
    {
        IsActive = _active;
    }
    
    public void SetInteractive(bool _active, bool _call_mouse_enter = false)
    {
        IsActive = _active;

        if(IsActive && !MouseLeave && _call_mouse_enter)
        {
            OnMouseEnter();
        }
    }
    
    public void SetSprite(Sprite _sprite)
    {
        sprite.sprite = _sprite;
    }
    
    
    public SpriteRenderer GetSprite
    {
        get { return sprite; }
    }
    
    public float Width
    {
        get { return sprite.bounds.size.x; }
    }
    
    public float Height
    {
        get { return sprite.bounds.size.y; }
    }
    
    // Actions
    
    public virtual void OnMouseOver()
    {
        if(!MouseOut && MouseLeave)
        {
            OnMouseEnter();
        }
    }
    
    public virtual void OnMouseEnter()
    {
        if(MouseOut) return;
        
        MouseLeave = false;

        LeanTween.cancel(gameObject);
        // Unlike SpriteButtonMulti, the scale tween restarts here even when the sizes are equal.
        LeanTween.scale(gameObject, new Vector3(ScaleMax, ScaleMax), ScaleDurUp).setEaseOutElastic();
        
        SetLight(true);
        SetDark(false);
        
        if(PopupText != null) 
        {
            Tween.cancel(PopupText.gameObject);
            // Fading from the current alpha lets an interrupted fade-out reverse without a jump.
            Tween.alphaBruteText(PopupText.gameObject, PopupText.color.a, 1f, 0.35f, 0f, LeanTweenType.linear, LeanTweenType.once);
            PopupText.gameObject.SetActive(true);
        }
    }
    
    public virtual void OnMouseExit()
    {
        if(MouseOut) return;
        
        MouseLeave = true;

        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic();
        
        SetLight(false);
        SetDark(false);
        
        if(PopupText != null) 
        {
            Tween.cancel(PopupText.gameObject);
            // The hint is deactivated only once the fade-out completes.
            Tween.alphaBruteText(PopupText.gameObject, PopupText.color.a, 0f, 0.1f, 0f, LeanTweenType.linear, LeanTweenType.once).setOnComplete(() => {PopupText.gameObject.SetActive(false);});            
        }
    }
    
	public virtual void OnMouseDown()
	{
		if(MouseOut || MouseLeave) return;
        
        Reg.PlayButtonClick();
        
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, new Vector3(ScaleMin, ScaleMin), ScaleDurDown).setEaseOutElastic();
        
        SetLight(false);
        SetDark(true);
        
        if(PopupText != null) 
        {
            Tween.cancel(PopupText.gameObject);
            Tween.alphaBruteText(PopupText.gameObject, PopupText.color.a, 0f, 0.1f, 0f, LeanTweenType.linear, LeanTweenType.once).setOnComplete(() => {PopupText.gameObject.SetActive(false);});            
        }
    }
    
    public virtual void OnMouseUp()
    {
        if(MouseOut || MouseLeave) return;
		
        // When a window will cover the button it settles at normal size without the light, since
        // an exit event may not arrive.
        float scale = OverlayedOnClick ? ScaleNorm : ScaleMax;
        
        LeanTween.cancel(gameObject);        
        LeanTween.scale(gameObject, new Vector3(scale, scale), ScaleDurUp).setEaseOutElastic();

        SetLight(!OverlayedOnClick);
        SetDark(false);

		if(onUp != null)
		{
			RunOnUp();
		}
    }

    
    protected virtual void RunOnUp()
    {
        if(parent == null)
		{
            parent = transform.root.gameObject;
		}

        // Empty method names are ignored; receiver exceptions are printed instead of escaping the
        // mouse handler.
        if(onUp != null && onUp.Length > 0)
        {
            try
            {
                parent.SendMessage(onUp, onUpParameter);
            }
            catch(Exception e)
            {
                print(e);
            }
        }
    }
    
    
    protected bool MouseOut
    {
        // Input is refused while the button is inactive or Reg.MouseOut() reports true.
        get { return !IsActive || Reg.MouseOut(); }
    }
    
    protected void SetLight(bool _active)
    {
        if(Light != null) Light.gameObject.SetActive(_active);
    }
    
    protected void SetDark(bool _active)
    {
        if(Dark != null) Dark.gameObject.SetActive(_active);
    }
}
