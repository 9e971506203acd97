using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Evberio.Painting {

    /// <summary>
    /// Colour picker of the free painting: the hue along its width; black at the bottom, the full colour in the middle,
    /// white at the top
    /// </summary>
    public class ColorPicker : MonoBehaviour, IPointerDownHandler {
        public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

        private Color Current;

        public Color CurrentColor {
            get { return Current; }
            set {
                // The event fires on every set, even when the colour is unchanged.
                Current = value;
                onValueChanged.Invoke(Current);
            }
        }

        // the colour under the pointer
        public void OnPointerDown(PointerEventData _data) {
            RectTransform rt = (RectTransform)transform;
            // Screen to world to local: the picker is assumed to lie under Camera.main, and p is
            // relative to its rect.
            Vector2 p = rt.InverseTransformPoint(Camera.main.ScreenToWorldPoint(_data.position));
            float h = (p.x - rt.rect.xMin) / rt.rect.width;
            float v = (p.y - rt.rect.yMin) / rt.rect.height;
            // Lower half ramps brightness with full saturation; upper half lowers saturation at
            // full brightness. v 0.25 gives s 1, v 0.5; v 0.5 gives the pure hue; v 0.75 gives s
            // 0.5, v 1.
            CurrentColor = Color.HSVToRGB(h, Mathf.Clamp01(2f - 2f * v), Mathf.Clamp01(2f * v));
        }
    }
}
