using UnityEngine;
using UnityEngine.UI;

namespace Evberio.Painting {

    /// <summary>
    /// Painter's controls: colour picker, hint, dropper, backs, zoom slider and progress bars
    /// </summary>
    public class PaintUI : MonoBehaviour {
        public static PaintUI Self;

        public Button BHint;
        public ColorPicker Picker;
        public ProgressBar ProgressCurrent;     // progress of the current colour
        public ProgressBar ProgressAll;         // progress of the picture

        // show or hide the controls
        public void SetPicker(bool _active) {
        }
        public void SetHint(bool _active) {
        }
        public void SetDropper(bool _active) {
        }
        public void SetBacks(bool _active) {
        }
        public void SetManualToggler(bool _active) {
        }

        // zoom slider set from outside
        public void SetZoomOutside(float _zoom) {
        }

        // background from Reg.Tileset
        public void SetBackColor() {
        }

        public void SetProgress(int _color_done, int _color_all, int _picture_done, int _picture_all) {
        }
    }
}
