/*
 * Builds a level button whose icon previews the level's painting at runtime from two PNGs in
 * streaming assets: one whose red and green bytes give an area id per pixel, and one holding the
 * finished colors. PaintPrepare must succeed first; it loads both images and puts an empty preview
 * texture on the icon sprite. PaintBW fills PixelsPrev with a warm grayscale of each
 * non-transparent color pixel and uploads it. A coroutine then colors only the areas listed for
 * the level in PaintManager.FilledAreas, writing straight into TPrev and applying in batches
 * across frames.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using XMLParse;

public class SpriteButtonFrame : SpriteButton
{
	[SerializeField]
	private string onUpLocked;	
	
	[SerializeField]
	private SpriteRenderer icon;
	
	[SerializeField]
	private TextMesh label;

	[SerializeField]
	private SpriteRenderer tick;
	
	[SerializeField]
	private TextMesh time;
	
	/// <summary>
	/// Zero-based level index set by SetId; it indexes Reg.Times and is copied to Reg.LevelCurrent
	/// on release.
	/// </summary>
	private int levelNum = 0;
	private WInfo wInfo;
	
	/// <summary>
	/// paint
	/// </summary>
	
	private byte[] DData;
	private byte[] DColor;
	
	private int TWidth;
	private int THeight;
	
	private Texture2D TPrev;
	private Texture2D TData;
	private Texture2D TColor;
	
	private Color[] PixelsPrev;
	private Color[] PixelsCol;
	
	private List<int> FilledAreas;
	
	/// <summary>
	/// Uses two frames per sprite pack and shows the first frame of the current pack, so num_pack 1
	/// selects sprites[2]; skipped when no sprites are assigned.
	/// </summary>
	protected void Start()
    {
		index_down = 1;
		frames_in_pack = 2;
		
		if(sprites.Length != 0)
        {
			sprite.sprite = sprites[num_pack * frames_in_pack];
		}
	}
	
	private bool locked = true;	
	public bool Locked
    {
		get { return locked; }
		set { locked = value; }
	}
	
	public void SetLock(bool _lock)
    {
		if(_lock) 
			Locked = true;
		else
			Locked = false;
	}
	
	/// <summary>
	/// The object name keeps the zero-based index while the label shows it one-based: _num 0 gives
	/// name level_0 and label 1.
	/// </summary>
	public void SetId(int _num)
    {
        levelNum = _num;
        
		name = "level_" + levelNum.ToString();
		
		label.text = (levelNum + 1).ToString();	
    }
    

    public void SetTime()
    {
        // Hides the time when none is recorded for this level (stored as 0) or outside
        // paint-by-numbers mode; this method does not re-activate the time object.
        if(Reg.Times[levelNum] == 0 || !Evberio.Painting.PaintManager.IsPaintByNumbers)
            time.gameObject.SetActive(false);
        else
		    time.text = GameTimer.TimeToString(Reg.Times[levelNum]);
    }
	
// Рисование
	public void CreateIcon(int _num)
    {
        // Every icon builder keeps the same order: load images, draw grayscale, then color; if
        // either image file is missing nothing is drawn. This one colors in square rings growing
        // from the center.
        if (PaintPrepare(_num))
        {
            PaintBW(_num);
            StartCoroutine(PaintColor(_num));
        }
    }
    
    /// <summary>
    /// Same steps as CreateIcon, but colors area by area from the level's XML description.
    /// </summary>
    public void CreateIcon2(int _num)
    {        
        if (PaintPrepare(_num))
        {
            PaintBW(_num);
            StartCoroutine(PaintColor2(_num));
        }        
    }
    
    public IEnumerator CCreateIcon(int _num)
    {
        if (PaintPrepare(_num))
        {
            PaintBW(_num);

            // Both ends of the Lerp are 0.05, so the pause between grayscale and color is 0.05
            // seconds whatever the texture size.
            yield return new WaitForSeconds(
                Mathf.Lerp(0.05f, 0.05f, Mathf.Clamp01(100f/Mathf.Min(TWidth, THeight)))
            );

            // The coloring coroutine is started rather than yielded, so this coroutine ends before
            // coloring finishes.
            StartCoroutine(PaintColor2(_num));
        }        
    }

    private bool PaintPrepare(int _num)
    {
        // Level files are one-based: _num 0 reads 1_2.png for area ids and 1_3.png for colors.
        string data_path = System.IO.Path.Combine(Application.streamingAssetsPath, "painter/levels/"+(_num+1).ToString()+"_2.png");
        string color_path = System.IO.Path.Combine(Application.streamingAssetsPath, "painter/levels/"+(_num+1).ToString()+"_3.png");

        if (System.IO.File.Exists(data_path) && System.IO.File.Exists(color_path))
        {
            DData = System.IO.File.ReadAllBytes(data_path);
            DColor = System.IO.File.ReadAllBytes(color_path);
            
            // LoadImage resizes these placeholder textures to the decoded image size.
            TData = new Texture2D(0, 0);            
            TColor = new Texture2D(0, 0);
            
            TData.LoadImage(DData);
            TColor.LoadImage(DColor);
                        
            // Preview size follows the color image; the data image is read at the same
            // coordinates.
            TWidth = TColor.width;
            THeight = TColor.height;
            
            PixelsCol = TColor.GetPixels();
            // A new Color array holds transparent black, so pixels PaintBW skips stay see-through.
            PixelsPrev = new Color[TWidth*THeight];
            
            TPrev = new Texture2D(TWidth, THeight, TextureFormat.RGBA32, false);

            // Pivot at the center, 100 pixels per world unit.
            icon.sprite = Sprite.Create(TPrev, new Rect(0, 0, TWidth, THeight), new Vector2(0.5f, 0.5f), 100);
			
			return true;
        }

        // On a missing file no field is changed and callers skip drawing.
        return false;
    }
    
    /// <summary>
    /// Only PaintBW uploads through this buffer; the coloring coroutines write into TPrev with
    /// SetPixel, so calling this afterwards would replace their colors with the grayscale buffer.
    /// </summary>
    private void PaintApply()
    {
        TPrev.SetPixels(PixelsPrev);
        TPrev.Apply();
    }
    
    private void PaintBW(int _num)
    {   
        Color c;
        float bw;
        
        int size = TWidth*THeight;
        
        for(int i = 0; i < size; i++)
        {
            c = PixelsCol[i];
            if(c != Color.clear)
            {
                // Average brightness tinted warm: color (0.6, 0.3, 0.3) gives bw 0.4 and preview
                // (0.6, 0.5, 0.4) with alpha 1.
                bw = (c.r + c.g + c.b)/3f;
                
                PixelsPrev[i] = new Color(bw*1.5f, bw*1.25f, bw);
            }                        
        }
    
        PaintApply();
    }
    
    /// <summary>
    /// Waits one frame, then, for a level with filled-area data, copies colors from TColor pixel by
    /// pixel along concentric square outlines growing from the center.
    /// </summary>
    private IEnumerator PaintColor(int _num)
    {
        yield return new WaitForEndOfFrame();
        
        if(Evberio.Painting.PaintManager.FilledAreas != null && Evberio.Painting.PaintManager.FilledAreas[_num] != null)
        {
            // (sx, sy) is the lower-left corner of the current square and length its side; a
            // 100x60 texture starts at (50, 30) with side 1 and stops once the side reaches 100.
            var length = 1;
            var sx = TWidth/2;
            var sy = THeight/2;
            var lmax = TWidth > THeight ? TWidth : THeight;
            
            while(length < lmax)
            {
                for(int i = 0; i <= length; i++)
                {   
                    // Each pair of sides is drawn only while its whole span lies within the
                    // texture, so rings past the shorter edge keep only the sides that still fit.
                    if(sx+i >= 0 && sx+i <= TWidth && sy >= 0 && sy+length <= THeight)
                    {
                        SetColorPixel(_num, sx+i, sy);
                        SetColorPixel(_num, sx+i, sy+length);
                    }
                    if(sy+i >= 0 && sy+i <= THeight && sx >= 0 && sx+length <= TWidth)
                    {
                        SetColorPixel(_num, sx, sy+i);
                        SetColorPixel(_num, sx+length, sy+i);
                    }
                }
                
                // Moving the corner one pixel down-left and growing the side by two keeps each
                // square centered on the previous one.
                sx--;
                sy--;
                
                length += 2;
                // Length runs 1, 3, 5, 7 and so on, so this holds at 7, 13, 19: the texture is
                // uploaded and a frame yielded every third ring.
                if(length % 6 == 1)
                {
                    TPrev.Apply();
                    yield return new WaitForEndOfFrame();
                }
            }
            
            TPrev.Apply();
        }
    }    
    private void SetColorPixel(int _num, int _x, int _y)
    {
        Color32 pFill = TData.GetPixel(_x, _y);
        
        // Area id from the data pixel's red and green bytes: r 10 and g 2 give 10 + 2*255 = 520;
        // id 0 counts as no area.
        var idFill = pFill.r + pFill.g * 255;
        
        if(idFill != 0 && Evberio.Painting.PaintManager.FilledAreas[_num].List.Contains(idFill))
        {
            TPrev.SetPixel(_x, _y, TColor.GetPixel(_x, _y));
        }
    }
    
    /// <summary>
    /// Each area tag in the XML gives an id, a bounding box and a flat color; pixels inside the box
    /// whose data id matches get that color.
    /// </summary>
    private IEnumerator PaintColor2(int _num)
    {        
        if(Evberio.Painting.PaintManager.FilledAreas != null && Evberio.Painting.PaintManager.FilledAreas[_num] != null)
        {
            string[] lines;
            
            // Paint-by-numbers levels read the XML from streaming assets; other modes read the
            // player's saved file and stop with only the grayscale preview if it is absent.
            if (Evberio.Painting.PaintManager.IsPaintByNumbers)
            {               
                lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.streamingAssetsPath, "painter/levels/" + (_num + 1).ToString() + ".xml"));
            }
            else
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, Reg.GetFolderPath() + "\\" + (_num + 1).ToString() + ".xml")))
                    lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.persistentDataPath, Reg.GetFolderPath() + "\\" + (_num + 1).ToString() + ".xml"));
                else
                {
                    yield break;
                }
            }
			
            float image_width = 0f;
            float image_height = 0f;
			// Scale from XML units to texture pixels; both stay 1 if no data tag comes before the
			// areas.
			float image_w_coef = 1f;
			float image_h_coef = 1f;
			
			int i_area = 0;			
            
            yield return new WaitForEndOfFrame();
            
            for(int i = 0; i < lines.Length; i++)
            {
                // Turning each closing bracket into a self-closing one lets every line parse as a
                // standalone tag.
                string line = lines[i].Replace(">", " />");
                XMLTag xml = XML.parseAsXML(line);
                
                if(xml.name == "data" && image_width == 0f && image_height == 0f)
                {                    
                    string w = xml.attributeValue("width").Trim('\"');
                    string h = xml.attributeValue("height").Trim('\"');
                    
                    float.TryParse(w, out image_width);
                    float.TryParse(h, out image_height);
					
					// Example: XML width 2000 over a 500-pixel texture gives coefficient 4, so x
					// 400 maps to pixel 100.
					image_w_coef = image_width/TColor.width;
					image_h_coef = image_height/TColor.height;
                }
                
                if(xml.name == "area")
                {
                    string si = xml.attributeValue("id");
                    si = si.Trim('\"');
                    int id = 0;
                    int.TryParse(si, out id);                    
                    
                    string sw = xml.attributeValue("width").Trim('\"');
                    string sh = xml.attributeValue("height").Trim('\"');
                    
                    float aw = 0f;
                    float.TryParse(sw, out aw);
                    float ah = 0f;
                    float.TryParse(sh, out ah);        
                                        
					// Skips areas under 2.5 pixels in both directions: with coefficient 4, an 8 by
					// 9 area becomes 2 by 2.25 pixels and is skipped, while 8 by 12 is kept.
					if(aw/image_w_coef < 2.5f && ah/image_h_coef < 2.5f)
                        continue;
                    
                    string sx = xml.attributeValue("x").Trim('\"');
                    string sy = xml.attributeValue("y").Trim('\"');

                    string scol = xml.attributeValue("color").Trim('\"');
                    
                    Color col;
                    ColorUtility.TryParseHtmlString("#" + scol, out col);
                    
                    // White areas are left in grayscale.
                    if(col == Color.white) continue;
                    
                    float x = 0f;
                    float.TryParse(sx, out x);
                    float y = 0f;
                    float.TryParse(sy, out y);
                    
                    // Flooring the origin and ceiling the size makes the pixel box cover every
                    // partly covered pixel.
                    FillAreaBrute(id, 
                                    Mathf.FloorToInt(x/image_w_coef), Mathf.FloorToInt(y/image_h_coef), 
                                    Mathf.CeilToInt(aw/image_w_coef), 
                                    Mathf.CeilToInt(ah/image_h_coef), col);

					
					i_area++;
					
					// Every 20 painted areas the texture is uploaded and a frame is yielded to
					// spread the work.
					if(i_area % 20 == 0)
					{
						TPrev.Apply();
						yield return new WaitForEndOfFrame();
					}
                }
            }
            
            TPrev.Apply();
        }
    }
    
    /// <summary>
    /// Scans the rectangle with inclusive bounds, so w and h cover w+1 by h+1 pixels, and paints
    /// only pixels whose data id equals id, leaving other areas inside the box untouched.
    /// </summary>
    private void FillAreaBrute(int id, int x, int y, int w, int h, Color col)
    {
        Color32 p;
        for(int i = x; i <= x+w; i++)
        {
            for(int j = y; j <= y+h; j++)
            {
                p = TData.GetPixel(i, j);
                var idFill = p.r + p.g * 255;
                
                if(id == idFill)
                {
                    TPrev.SetPixel(i, j, col);
                }
            }
        }
    }

    /// <summary>
    /// With _fx the tick grows from zero with an elastic tween and particles start a quarter second
    /// later.
    /// </summary>
    public void SetTick(bool _active, bool _fx)
    {
        tick.enabled = _active;
        if(_active && _fx)
        {
            tick.transform.localScale = new Vector3(0f, 0f);
            LeanTween.scale(tick.gameObject, new Vector3(1f, 1f), 1.25f).setEaseOutElastic();
            // Invoke finds Fire by its name, so renaming that method stops the particles.
            Invoke("Fire", 0.25f);
        }
    }
    
    public override void OnMouseUp()
    {
        if(MouseOut || MouseLeave) return;
        
        if(ScaleNorm != ScaleMin)
        {
            LeanTween.cancel(gameObject);            
            LeanTween.scale(gameObject, new Vector3(ScaleNorm, ScaleNorm), ScaleDurUp).setEaseOutElastic();
        }
        
        // Restores the first frame of the current pack.
        sprite.sprite = sprites[num_pack * frames_in_pack];
        
        // Messages go to the scene root when no parent is assigned.
        if(parent == null)
		{
            parent = transform.root.gameObject;
		}

 		if(Locked)
		{
            // Locked buttons send onUpLocked instead of onUp and leave Reg.LevelCurrent unchanged.
            parent.SendMessage(onUpLocked);
        }
		else if(onUp != null)
		{
            // Stored before the message so the receiver reads this button's zero-based level.
            Reg.LevelCurrent = levelNum;

            parent.SendMessage(onUp);
        }
    }
    
    private void Fire()
    {
        // The particle ring is a child of this button at the tick's position.
        var p = Instantiate(Resources.Load<ParticleSystem>("ParticlesRing"), this.tick.transform.position, new Quaternion(), transform);
        // Drawn one sorting order above the tick so it appears over it.
        p.GetComponent<UnityEngine.Renderer>().sortingOrder = this.tick.sortingOrder+1;
            
        // Lifetime is ten times the system's main duration.
        Destroy(p.gameObject, p.main.duration*10);
    }
}
