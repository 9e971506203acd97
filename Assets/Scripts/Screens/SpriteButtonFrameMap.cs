/*
 * Drives a level tile on the map screen. Set takes a zero-based level index, keeps it one-based in
 * levelNum, and picks one of three looks: locked (no stars and not Reg.LevelMax) with the first
 * icon, the current frontier level with the second icon and a spinning glow, or a finished level
 * with its cached icon, stars, localized title and best time. Hover fades the description in and
 * out only while stars are shown. Release goes through ScreenMapTiles.Self, opening the level or a
 * locked warning.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GoogleMobileAds.Api;

public class SpriteButtonFrameMap : SpriteButton
{
	[SerializeField]
	private TextMesh labelNum;

	[SerializeField]
	private SpriteRenderer icon;

	[SerializeField]
	private GameObject stars;

	[SerializeField]
	private GameObject desc;

	[SerializeField]
	private TextMesh title;

	[SerializeField]
	private TextMesh time;

	[SerializeField]
	private Sprite[] icons;

	[SerializeField]
	private GameObject glow;
	
	private bool locked = true;	
	public bool Locked
    {
		get { return locked; }
		set { locked = value; }
	}

	/// <summary>
	/// One-based level number; GetLevelNum subtracts one to give the index back.
	/// </summary>
	private int levelNum = 0;
	public Action AfterStars = null;

	protected void Start()
    {
		index_down = 1;
		frames_in_pack = 2;
	}

	public void Set(int _level_num)
    {
		levelNum = _level_num + 1;

		labelNum.text = levelNum.ToString();

		name = "frame_level_" + labelNum.text;

		// Reg.LevelMax is compared with the one-based number: with _level_num 4 and LevelMax 5 the
		// tile is unlocked despite zero stars and shows the glow.
		Locked = (Achievement.GetLevelData(_level_num).stars == 0) && (levelNum != Reg.LevelMax);

		if(Locked)
        {
			icon.transform.localPosition = new Vector3(0f, 0f);

			icon.sprite = icons[0];

			stars.SetActive(false);
			
			glow.SetActive(false);
			Tween.cancel(glow);
		}
		else if(levelNum == Reg.LevelMax)
		{
			icon.transform.localPosition = Vector3.zero;

			icon.sprite = icons[1];
	
			stars.SetActive(false);
			
			glow.SetActive(true);
			Tween.rotate(glow, Vector3.forward, 360, 20, 0, LeanTweenType.linear, LeanTweenType.punch);
		}
		else
		{
			icon.transform.localPosition = new Vector3(0f, 0.1f);

			icon.sprite = Reg.CachedIcons[_level_num];

			stars.SetActive(true);
			
			glow.SetActive(false);
			Tween.cancel(glow);

			SetStars(Achievement.GetLevelData(_level_num).stars);

			title.text = Loc.GetString("RESULT_" + levelNum);

            // Times are stored by zero-based index, hence levelNum-1; a stored 0 shows no time.
            time.text = Reg.Times[levelNum-1] == 0 ? string.Empty : GameTimer.TimeToString(Reg.Times[levelNum-1]);		
		}
	}

	public void SetStars(int _num)
    {
		List<Transform> list = new List<Transform>();

		stars.GetComponentsInChildren<Transform>(true, list);
			// The list starts with the stars object's own transform, removed here so only the
			// stars remain; inactive stars are included.
			list.RemoveAt(0);
		
		Vector3 pos;
		float width = (_num == 2) ? 0.5f : 0.37f;

        for(int i=0; i<list.Count; i++)
        {
            if(_num > i)
            {
				pos = list[i].localPosition;
            	list[i].gameObject.SetActive(true);
				
				// Centers _num stars around x 0 using integer division: 3 stars at spacing 0.37
				// land at -0.37, 0, 0.37; 2 stars at spacing 0.5 at -0.25 and 0.25; 1 star at 0.
				list[i].localPosition = new Vector3(width*(i-_num/2+(_num+1)%2*0.5f), pos.y, pos.z);
            }
            else
            {
                list[i].gameObject.SetActive(false);
            }
        }
	}
	
	public void ShowStars(Action _after_stars)
    {
		List<Transform> list = new List<Transform>();

        // This overload skips inactive children, so only stars currently shown are reset.
        stars.GetComponentsInChildren<Transform>(list);
			list.RemoveAt(0);

        Tween.SetAlpha(stars, 0f);
		
		stars.transform.localScale = new Vector3(2f, 2f, 1f);
		Tween.scale(stars, Vector3.one, 1f, 1f, LeanTweenType.easeOutElastic, LeanTweenType.once);
        
        for(int i=0; i<list.Count; i++)
        {
			Transform tform = list[i];
            if(tform.gameObject.activeSelf)
            {
				tform.gameObject.SetActive(false);
				tform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
	}
	
	public void OpenLock()
	{
		print("OpenLock " + levelNum);
	}
	
	// Actions
    
    public override void OnMouseEnter()
    {
        base.OnMouseEnter();

        // Only finished levels show stars, so only they show the description.
        if(stars.activeSelf == true)
        {
            desc.SetActive(true);
            Tween.cancel(desc);
            Tween.alphaBruteText(desc, 0f, 1f, 0.25f, 0f, LeanTweenType.linear, LeanTweenType.once);
        }        
    }
    
    public override void OnMouseExit()
    {
        base.OnMouseExit();
        
        if(stars.activeSelf == true)
        {
            Tween.alphaBruteText(desc, 1f, 0f, 0.25f, 0f, LeanTweenType.linear, LeanTweenType.once).setOnComplete(() => {desc.SetActive(false);});
        }
    }
    
    public override void OnMouseUp()
    {       
        if(MouseOut || MouseLeave) return;
        
        Tween.cancel(gameObject);
        Tween.scale(gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurUp, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
        
        sprite.sprite = sprites[num_pack * frames_in_pack];

        // The cheat flag opens any level, locked or not.
        if(ScreenMapTiles.Self.Cheater)
        {
            OpenLevel();
        }
		else if(Locked)
        {
				OpenLockedWarning();
		}
		else
		{
			OpenLevel();
		}
    }
    
    public int GetLevelNum()
    {
        return levelNum - 1;
    }
    
    public void OpenLevel()
    {
        // Stores the one-based level number.
        Reg.LevelCurrent = levelNum;
        ScreenMapTiles.Self.OpenLevel();
    }
    
    public void OpenLockedWarning()
    {
        ScreenMapTiles.Self.OpenLockedLevel();
    }
    
    private void Fire()
    {        
    }
}
