using UnityEngine;
using UnityEngine.UI;

namespace Evberio.Painting {

    /// <summary>
    /// Progress bar with its text
    /// </summary>
    public class ProgressBar : MonoBehaviour {
        public Text displayText;
        [SerializeField]
        private Image Bar;                      // filled up to the value

        private float Value;

        // 0..1: the bar filled and the text in percents
        public float CurrentValue {
            get { return Value; }
            set {
                // Out-of-range values are clamped before the fill and the text use them.
                Value = Mathf.Clamp01(value);
                Bar.fillAmount = Value;
                // RoundToInt rounds halves to even, so 0.125 shows "12%" and 0.456 shows "46%".
                displayText.text = Mathf.RoundToInt(Value * 100f) + "%";
            }
        }

        public void SetColor(Color _color) {
            Bar.color = _color;
        }
    }
}
