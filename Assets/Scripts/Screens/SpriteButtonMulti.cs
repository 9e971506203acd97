/*
 * Drives a sprite button whose child SpriteRenderers are picked by fixed position: 0 base, 1 icon,
 * 2 light overlay, 3 dark overlay, 4 attention marker. Hover scales it to ScaleOver and shows the
 * light overlay; press plays a click and scales to ScaleDown with the dark overlay; release scales
 * back and forwards onUp with onUpParameter through SendMessage. Mouse handlers do nothing while
 * the button is inactive or Reg.MouseOut() is true.
 */
using UnityEngine;
using System;

public class SpriteButtonMulti: MonoBehaviour
{
	[SerializeField]
	private Sprite[] Icons;

    public GameObject parent = null;
    
    public string onUp = null;
    public string onUpParameter = null;
    
    [Tooltip("Если true, то кнопку желательно 'возвращать' в нормальное состояние после нажатия, т.к. она будет перекрыта окном и потеряет фокус.")]
    public bool OverlayedOnClick = false;
	
	protected SpriteRenderer[] sprites;
	protected TextMesh label;
    protected bool MouseLeave = false;

    protected int indexBase = 0;
    
	protected float ScaleDurUp = 0.75f;
	protected float ScaleDurDown = 1.1f;

    public float ScaleNorm = 1f;
    public float ScaleOver = 1.03f;
    public float ScaleDown = 0.99f;
    
    protected bool IsActive = true;

    protected int indexIcon = 1;
    protected int indexLight = 2;
    protected int indexDark = 3;
    protected int indexAttn = 4;

    protected virtual void Awake()
    {
        // Includes inactive renderers and this object's own, so the roles depend on hierarchy
        // order; Start indexes up to 3, so at least four renderers are needed.
        sprites = GetComponentsInChildren<SpriteRenderer>(true);
        label = GetComponentInChildren<TextMesh>(true);
    }
    
	public void Start()
    {
        SetLight(false);
        SetDark(false);
    }

    public void SetActive(bool _active)
    {
        IsActive = _active;
    }
    
    public void SetInteractive(bool _active, bool _call_mouse_enter = false)
    {
        // With _call_mouse_enter, re-applies hover at once if the pointer had not left, instead of
        // waiting for the next mouse event.
        IsActive = _active;

        if(IsActive && !MouseLeave && _call_mouse_enter)
        {
            OnMouseEnter();
        }
    }
	
	public void SetIcon(int _id)
	{
		sprites[indexIcon].sprite = Icons[_id];
		
		// Pops the icon to 105% and, when that tween completes, back to 100%.
		Tween.scale(sprites[indexIcon].gameObject, new Vector3(1.05f, 1.05f), 0.1f, 0.0f, LeanTweenType.linear, LeanTweenType.once).setOnComplete(
			() =>
			{
				Tween.scale(sprites[indexIcon].gameObject, new Vector3(1f, 1f), 0.1f, 0.0f, LeanTweenType.linear, LeanTweenType.once);
			}
		);
	}
    
    public void SetAttn(bool _active)
    {
        sprites[indexAttn].gameObject.SetActive(_active);
    }
    
    public SpriteRenderer GetSprite
    {
        get { return sprites[indexBase]; }
    }
    
    public float Width
    {
        get { return sprites[indexBase].bounds.size.x; }
    }
    
    public float Height
    {
        get { return sprites[indexBase].bounds.size.y; }
    }
    
    
    // Actions
    
    public virtual void OnMouseOver()
    {
        // Restores hover when the pointer is over the button but it was marked as left, for
        // example after input was blocked and is allowed again.
        if(!MouseOut && MouseLeave)
        {
            OnMouseEnter();
        }
    }
    
    public virtual void OnMouseEnter()
    {
        if(MouseOut) return;
        
        MouseLeave = false;

        if(ScaleOver != ScaleNorm)
        {
            LeanTween.cancel(gameObject);            
            LeanTween.scale(gameObject, new Vector3(ScaleOver, ScaleOver), ScaleDurUp).setEaseOutElastic();
        }
        
        SetLight(true);
        SetDark(false);
    }
    
    public virtual void OnMouseExit()
    {
        if(MouseOut) return;
        
        MouseLeave = true;
        
        if(ScaleOver != ScaleNorm)
        {
            LeanTween.cancel(gameObject);            
            LeanTween.scale(gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurDown).setEaseOutElastic();
        }
        
        SetLight(false);
        SetDark(false);
    }
    
	public void OnMouseDown()
	{
		if(MouseOut || MouseLeave) return;
        
        Reg.PlayButtonClick();
        
		if(ScaleDown != ScaleNorm)
        {
			LeanTween.cancel(gameObject);			
			LeanTween.scale(gameObject, new Vector3(ScaleDown, ScaleDown), ScaleDurDown).setEaseOutElastic();
        }
        
        
        SetLight(false);
        SetDark(true);
    }
    
    public virtual void OnMouseUp()
    {
        if(MouseOut || MouseLeave) return;

		// When a window will cover the button it returns to normal size without the light, since
		// no exit event may follow.
		float scale = OverlayedOnClick ? ScaleNorm : ScaleOver;
	
        // The tween is skipped when the target equals ScaleDown.
        if(ScaleDown != scale)
        {
            LeanTween.cancel(gameObject);            
            LeanTween.scale(gameObject, new Vector3(scale, scale), ScaleDurUp).setEaseOutElastic();
        }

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

        // An empty method name is ignored, and exceptions from the receiver are printed instead of
        // escaping the mouse handler.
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
        get { return !IsActive || Reg.MouseOut(); }
    }
    
    protected void SetLight(bool _active)
    {
        // Only the renderer's GameObject is toggled.
        if(sprites[indexLight] != null) sprites[indexLight].gameObject.SetActive(_active);
    }
    
    protected void SetDark(bool _active)
    {
        if(sprites[indexDark] != null) sprites[indexDark].gameObject.SetActive(_active);
    }
}
