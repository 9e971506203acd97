using UnityEngine;
using UnityEngine.Events;

namespace Evberio.Painting {

    /// <summary>
    /// Colour picker of the free painting
    /// </summary>
    public class ColorPicker : MonoBehaviour {
        public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

        public Color CurrentColor { get; set; }
    }
}
