/*
 * A palette button made of child sprite renderers: a color swatch, a digit, a selection marker and
 * a completion mark. SetColor must run before the other methods, since it fills Sprites and sets
 * the swatch, digit and name; Select and SetComplete then toggle the markers, and a release on an
 * incomplete button is passed to PaintManager.Self.SelectColorButton.
 */
using Evberio.Painting;
using UnityEngine;

namespace Evberio.Painting
{
    public class PaintButtonColor : SpriteButton
    {
        SpriteRenderer[] Sprites;
        Color color;
        int IdColor = 1;
        int IdNum = 2;
        /// <summary>
        /// The Id fields index Sprites in hierarchy order, so reordering the children changes which
        /// renderer plays each role.
        /// </summary>
        int IdActive = 3;
        int IdComplete = 4;

        public static float size = .56f;

        // Use this for initialization
        void Start()
        {

        }

        public void SetColor(Color _col, int _num)
        {
            index_down = index_nact = index_over = 0;
            num_pack = 0;
            frames_in_pack = 1;

            Sprites = GetComponentsInChildren<SpriteRenderer>(true);
            color = Sprites[IdColor].color = _col;
            Sprites[IdNum].sprite = PaintManager.Self.Digits[_num];
            Sprites[IdActive].enabled = false;
            Sprites[IdComplete].enabled = false;
            // Names are one-based: _num 0 gives "1".
            gameObject.name = "" + (_num + 1);

            ScaleObject = Sprites[IdColor].gameObject;
        }

        public Color GetColor()
        {
            return color;
        }

        public void Select(bool _active)
        {
            Sprites[IdActive].enabled = _active;
        }

        public void SetComplete(bool _complete = true)
        {
            Sprites[IdComplete].enabled = _complete;
            // Completing a color also clears its selection marker.
            Select(false);
            if (_complete)
            {
                // The mark starts at 1.4 times its size and eases elastically back to 1 over 1.5.
                Sprites[IdComplete].transform.localScale = new Vector3(1.4f, 1.4f, 1);
                Tween.scale(Sprites[IdComplete].gameObject, Vector3.one, 1.5f, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
            }
        }

        public bool IsComplete()
        {
            return Sprites[IdComplete].enabled;
        }

        protected override void RunOnUp()
        {
            // Completed colors ignore clicks, so they cannot be selected again.
            if (Sprites[IdComplete].enabled == false)
            {
                PaintManager.Self.SelectColorButton(this);
            }
        }
    }
}
