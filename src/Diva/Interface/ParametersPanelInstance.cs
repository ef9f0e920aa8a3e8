/*
 * Lets the user change the volume's scales, brightness, diffuse lighting, ray-step quality and
 * brick count. Each slider's onValueChanged passes its value to one event. Quality and bricks are
 * cast from float to uint. The setters move the sliders with SetValueWithoutNotify, so a value
 * pushed in from elsewhere is not raised again as a change.
 */
using UnityEngine;
using UnityEngine.UI;

using Diva.Events;

namespace Diva.Interface
{
    /// <summary>
    /// Sliders for the volume's scales, brightness, diffuse lighting, quality (ray steps) and
    /// bricks. Moving a slider raises its event; the setters move a slider without raising it.
    /// </summary>
    public class ParametersPanelInstance : AnnotationPanel
    {
        public Slider _x_scale_slider;
        public Slider _y_scale_slider;
        public Slider _z_scale_slider;
        public Slider _global_scale_slider;
        public Slider _brightness_slider;
        public Slider _diffuse_slider;
        public Slider _quality_slider;
        public Slider _bricks_slider;

        public event FloatEventHandler OnXScaleChange;
        public event FloatEventHandler OnYScaleChange;
        public event FloatEventHandler OnZScaleChange;
        public event FloatEventHandler OnGlobalScaleChange;
        public event FloatEventHandler OnBrightnessChange;
        public event FloatEventHandler OnDiffuseChange;
        public event UintEventHandler OnQualityChange;
        public event UintEventHandler OnBricksChange;

        /// <summary>
        /// AddListener adds listeners again on every call, so calling Initialize twice raises each
        /// event twice per move.
        /// </summary>
        public override void Initialize()
        {
            _widget_type = WidgetType.Parameters;

            _x_scale_slider.onValueChanged.AddListener((float value) => { OnXScaleChange?.Invoke(value); });
            _y_scale_slider.onValueChanged.AddListener((float value) => { OnYScaleChange?.Invoke(value); });
            _z_scale_slider.onValueChanged.AddListener((float value) => { OnZScaleChange?.Invoke(value); });
            _global_scale_slider.onValueChanged.AddListener((float value) => { OnGlobalScaleChange?.Invoke(value); });
            _brightness_slider.onValueChanged.AddListener((float value) => { OnBrightnessChange?.Invoke(value); });
            _diffuse_slider.onValueChanged.AddListener((float value) => { OnDiffuseChange?.Invoke(value); });
            // The cast to uint truncates toward zero, so a slider value of 12.7 is reported as 12.
            _quality_slider.onValueChanged.AddListener((float value) => { OnQualityChange?.Invoke((uint)value); });
            _bricks_slider.onValueChanged.AddListener((float value) => { OnBricksChange?.Invoke((uint)value); });
        }

        /// <summary>
        /// The sliders need no annotation data, so the panel always counts as having some.
        /// </summary>
        public override bool DataExists()
        {
            return true;
        }

        /// <summary>
        /// These setters raise no events, so a caller cannot start a change loop by setting a
        /// value.
        /// </summary>
        public void SetXScale(float value) { _x_scale_slider.SetValueWithoutNotify(value); }
        public void SetYScale(float value) { _y_scale_slider.SetValueWithoutNotify(value); }
        public void SetZScale(float value) { _z_scale_slider.SetValueWithoutNotify(value); }
        public void SetGlobalScale(float value) { _global_scale_slider.SetValueWithoutNotify(value); }
        public void SetBrightness(float value) { _brightness_slider.SetValueWithoutNotify(value); }
        public void SetDiffuse(float value) { _diffuse_slider.SetValueWithoutNotify(value); }
        public void SetQuality(uint value) { _quality_slider.SetValueWithoutNotify(value); }

        /// <summary>
        /// The maximum is set before the value because a Slider clamps its value to its range. With
        /// an old maximum of 8, setting 20 before raising the maximum to 27 would leave the value
        /// at 8.
        /// </summary>
        public void SetBricks(uint brick_number, uint max_bricks)
        {
            _bricks_slider.maxValue = max_bricks;
            _bricks_slider.SetValueWithoutNotify(brick_number);
        }
    }
}
