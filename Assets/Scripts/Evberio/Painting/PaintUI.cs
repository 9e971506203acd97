/*
 * Holds the painter's on-screen controls, which the rest of the painter reaches through the static
 * Self set in Awake. The zoom slider works in both directions. A drag by the user calls
 * PaintManager.Zoom. SetZoomOutside moves the slider to a zoom set elsewhere, and IsZoomOutside
 * keeps the listener from passing that value back to Zoom. SetProgress turns pixel counts into the
 * two bars' fractions.
 */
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
        [SerializeField]
        private GameObject Dropper, Backs, ManualToggler;
        [SerializeField]
        private Slider SliderZoom;

        /// <summary>
        /// True only while SetZoomOutside is running, so the slider listener can tell code changes
        /// from user drags.
        /// </summary>
        private bool IsZoomOutside;

        void Awake() {
            Self = this;
            SliderZoom.onValueChanged.AddListener((float _zoom) => {
                if (!IsZoomOutside) PaintManager.Self.Zoom(0f, _zoom);
            });
        }

        // show or hide the controls
        public void SetPicker(bool _active) {
            Picker.gameObject.SetActive(_active);
        }
        public void SetHint(bool _active) {
            BHint.gameObject.SetActive(_active);
        }
        public void SetDropper(bool _active) {
            Dropper.SetActive(_active);
        }
        public void SetBacks(bool _active) {
            Backs.SetActive(_active);
        }
        public void SetManualToggler(bool _active) {
            ManualToggler.SetActive(_active);
        }

        // zoom slider set from outside
        public void SetZoomOutside(float _zoom) {
            // This is raised before the value is assigned, because assigning fires onValueChanged
            // and the listener must skip Zoom meanwhile.
            IsZoomOutside = true;
            // The range is set first so the slider's own clamping doesn't cut a zoom that lies
            // outside the old range.
            SliderZoom.minValue = PaintManager.Self.ZoomMin;
            SliderZoom.maxValue = PaintManager.Self.ZoomMax;
            SliderZoom.value = _zoom;
            IsZoomOutside = false;
        }

        // background from Reg.Tileset
        public void SetBackColor() {
            PaintManager.Self.SetBackColor(Reg.Tileset.y);
        }

        public void SetProgress(int _color_done, int _color_all, int _picture_done, int _picture_all) {
            ProgressCurrent.SetColor(PaintCanvas.Self.CurrentColor);
            // The counts are divided as floats: 3 done of 12 gives 0.25, which the bar shows as
            // 25%.
            ProgressCurrent.CurrentValue = (float)_color_done / _color_all;
            ProgressAll.CurrentValue = (float)_picture_done / _picture_all;
        }
    }
}
