using UnityEngine;
using UnityEngine.UI;

namespace Evberio.Painting {

    /// <summary>
    /// Progress bar with its text
    /// </summary>
    public class ProgressBar : MonoBehaviour {
        public Text displayText;

        public float CurrentValue { get; set; }

        public void SetColor(Color _color) {
        }
    }
}
