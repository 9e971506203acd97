/*
 * Loads a numbered picture from the streaming assets folder as a color PNG, a line PNG and an XML
 * list of areas, then animates it being colored in. In static mode it only shows the color image
 * under a gray tint. Otherwise Start caches the color pixels and makes a display texture;
 * StartFill loads the line image into it and starts a repeating timer. Each FillAreas tick removes
 * one random area and has FillArea copy in that rectangle's pixels matching the area's color. When
 * no areas remain, the timer stops and StartFill is scheduled again, so the cycle repeats.
 */
using System.Collections.Generic;
using Evberio.Painting;
using System.IO;
using UnityEngine;

namespace Evberio.Painting
{
    public class MainCanvas : MonoBehaviour
    {

        [SerializeField]
        int num;
        [SerializeField]
        bool Static;
        /// <summary>
        /// Full area list from the XML; it stays null in static mode, which OnDestroy uses to tell
        /// whether a separate display texture exists.
        /// </summary>
        List<AreaData> Areas;
        /// <summary>
        /// Working copy for one fill cycle; each tick removes one entry, so every area is filled
        /// once per cycle.
        /// </summary>
        List<AreaData> AreasLeft;
        SpriteRenderer Sprite;

        byte[] DataColors;
        byte[] DataLines;
        /// <summary>
        /// Color image pixels, cached once and laid out row by row from the bottom-left, so pixel
        /// (x, y) sits at y * Xmax + x.
        /// </summary>
        Color[] PixelsColor;

        Texture2D TexColors;
        int Xmax, Ymax;

        int TweenId;

        /// <summary>
        /// Stops the pending restart and the repeating fill before the arrays and textures are
        /// dropped, so no callback touches them afterwards.
        /// </summary>
        private void OnDestroy()
        {
            Tween.cancel(TweenId);
            CancelInvoke();

            DataColors = null;
            DataLines = null;
            PixelsColor = null;

            Destroy(TexColors);
            // In static mode the sprite shows TexColors, already destroyed above, so only the
            // non-static path has its own display texture to free.
            if (Areas != null)
            {
                Areas.Clear();
                Destroy(Sprite.sprite.texture); // the display texture made in Start
            }
        }
        void Start()
        {
            string Folder = "painter/main/";
            Sprite = GetComponentInChildren<SpriteRenderer>();
            if (Static)
            {
                string pathStatic = Path.Combine(Application.streamingAssetsPath, Folder + (num + 1) + "_1.png");

                DataColors = File.Exists(pathStatic) ? File.ReadAllBytes(pathStatic) : new byte[0];


                TexColors = new Texture2D(0, 0);
                TexColors.LoadImage(DataColors);
                Xmax = TexColors.width;
                Ymax = TexColors.height;

                Sprite.sprite = UnityEngine.Sprite.Create(TexColors, new Rect(0, 0, Xmax, Ymax), new Vector2(.5f, .5f));
                // The 160/255 tint multiplies each channel by about 0.63, darkening the picture.
                Sprite.color = new Color32(160, 160, 160, 255);

                return;
            }

            string filename = Path.Combine(Application.streamingAssetsPath, Folder + (num + 1) + ".xml");
            string pathColors = Path.Combine(Application.streamingAssetsPath, Folder + (num + 1) + "_1.png");
            string pathLines = Path.Combine(Application.streamingAssetsPath, Folder + (num + 1) + "_2.png");

            DataColors = File.Exists(pathColors) ? File.ReadAllBytes(pathColors) : new byte[0];
            DataLines = File.Exists(pathLines) ? File.ReadAllBytes(pathLines) : new byte[0];

            TexColors = new Texture2D(0, 0);
            TexColors.LoadImage(DataColors);
            Xmax = TexColors.width;
            Ymax = TexColors.height;

            Areas = Config.ReadPaintData(filename);

            PixelsColor = TexColors.GetPixels();

            Sprite.sprite = UnityEngine.Sprite.Create(new Texture2D(Xmax, Ymax), new Rect(0, 0, Xmax, Ymax), new Vector2(.5f, .5f));

            StartFill();
        }

        void StartFill()
        {
            float T = .07f;
            // Reloading the line image resets the display each cycle; it must match the color
            // image's size, because FillArea indexes both images with Xmax.
            Sprite.sprite.texture.LoadImage(DataLines);


            // GetRange copies the list, so removals leave Areas intact for the next cycle.
            AreasLeft = Areas.GetRange(0, Areas.Count);
            // One area every 0.07 s; with 50 areas a cycle takes about 3.5 s.
            InvokeRepeating("FillAreas", T, T);
        }

        void FillAreas()
        {
            int index = Reg.Rand(AreasLeft.Count);
            {
                AreaData a;
                a = AreasLeft[index];

                AreasLeft.Remove(a);

                FillArea(a.id, a.x, a.y, a.width, a.height, a.color, true);


            }

            // After the last area the repeating call stops, and StartFill is scheduled after a
            // delay of 4 plus a random offset.
            if (AreasLeft.Count == 0)
            {
                CancelInvoke();
                TweenId = Tween.delay(4 + Reg.Rand(3), StartFill).id;
            }
        }

        /// <summary>
        /// w and h are treated as inclusive spans: x = 5, w = 10 covers 11 columns, 5 through 15.
        /// Matching pixels come from the color image, all others are read back from the display, so
        /// the written patch changes only pixels of col. The rectangle must fit inside both images.
        /// </summary>
        public void FillArea(int id, int x, int y, int w, int h, Color col, bool set = true)
        {
            w++;
            h++;
            Color[] newPix = new Color[w * h];

            for (int j = x; j < x + w; j++)
            {
                for (int i = y; i < y + h; i++)
                {

                    int pi, px;

                    pi = i * Xmax + j;
                    px = j - x;

                    int py, pxy;
                    py = i - y;
                    // Offset in the patch, whose rows are w wide: with x = 5, y = 2, w = 11, pixel
                    // (7, 4) lands at 2 * 11 + 2 = 24.
                    pxy = py * w + px;

                    if (PixelsColor[pi] == col)
                    {
                        newPix[pxy] = PixelsColor[pi];
                    }
                    else
                    {
                        newPix[pxy] = Sprite.sprite.texture.GetPixel(j, i);
                    }
                }
            }
            Sprite.sprite.texture.SetPixels(x, y, w, h, newPix);
            Sprite.sprite.texture.Apply();
        }
    }
}
