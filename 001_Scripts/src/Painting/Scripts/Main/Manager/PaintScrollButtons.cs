using UnityEngine;

namespace Evberio.Painting {

    /// <summary>
    /// Scrolls the colour buttons
    /// </summary>
    public class PaintScrollButtons : MonoBehaviour {
        public static PaintScrollButtons Self;

        // scroll to show the button _index
        public void ScrollByButton(int _index) {
        }

        public void Scroll(int _rows) {
        }
    }
}
