using System.Collections.Generic;
using UnityEngine;

namespace Evberio.Painting {

    /// <summary>
    /// Scrolls the colour buttons
    /// </summary>
    public class PaintScrollButtons : MonoBehaviour {
        public static PaintScrollButtons Self;

        [SerializeField]
        private Transform Content;              // parent of the colour buttons
        [SerializeField]
        private int RowsVisible = 3;

        private int Columns = 4;
        private int RowFirst;                   // first row shown

        void Awake() {
            Self = this;
        }

        // scroll to show the button _index
        public void ScrollByButton(int _index) {
            int row = _index / Columns;
            // Negative when the row is above the visible rows, positive when below, 0 when already
            // shown. Example: RowFirst 2, RowsVisible 3: row 0 gives -2, row 6 gives +2.
            Scroll(Mathf.Min(row - RowFirst, 0) + Mathf.Max(row - RowFirst - RowsVisible + 1, 0));
        }

        public void Scroll(int _rows) {
            List<PaintButtonColor> buttons = PaintManager.Self.ColorButtons;
            // Rows needed for all buttons. Example: 10 buttons in 4 columns gives 3 rows.
            int rows = Mathf.CeilToInt(buttons.Count / (float)Columns);
            // The last page is kept full. With fewer rows than RowsVisible, RowFirst stays 0.
            RowFirst = Mathf.Clamp(RowFirst + _rows, 0, Mathf.Max(rows - RowsVisible, 0));
            Content.localPosition = new Vector3(0f, RowFirst * PaintButtonColor.size, 0f);
            // the rows out of sight are hidden
            for (int i = 0; i < buttons.Count; i++) {
                int row = i / Columns;
                buttons[i].gameObject.SetActive(row >= RowFirst && row < RowFirst + RowsVisible);
            }
        }
    }
}
