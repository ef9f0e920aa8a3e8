using UnityEngine;
using UnityEngine.UI;

using Diva.Events;

namespace Diva.Interface
{
    /// <summary>
    /// Opens and exports the trajectories of a point cloud, and picks the time steps shown and the
    /// size of the points.
    /// </summary>
    public class PointCloudTrajectoryPanelInstance : AnnotationPanel
    {
        public Button _open_button;
        public Button _export_button;
        public Slider _min_time_step_slider;
        public Slider _max_time_step_slider;
        public Slider _point_size_slider;

        public event NoParametersEventHandler OnOpenTrajectory;
        public event NoParametersEventHandler OnExportTrajectory;
        public event FloatFloatEventHandler OnTimeStepChange;
        public event FloatEventHandler OnPointSizeChange;

        public override void Initialize()
        {
            _widget_type = WidgetType.PointCloudTrajectory;

            _open_button.onClick.AddListener(() => { OnOpenTrajectory?.Invoke(); });
            _export_button.onClick.AddListener(() => { OnExportTrajectory?.Invoke(); });
            // Either slider sends the whole range, lower bound first.
            _min_time_step_slider.onValueChanged.AddListener((float value) => { TimeStepChange(); });
            _max_time_step_slider.onValueChanged.AddListener((float value) => { TimeStepChange(); });
            _point_size_slider.onValueChanged.AddListener((float value) => { OnPointSizeChange?.Invoke(value); });
        }

        /// <summary>
        /// Always true: the panel opens the trajectories, so it shows before any exist.
        /// </summary>
        public override bool DataExists()
        {
            return true;
        }

        /// <summary>
        /// The range grows to the new last time step and then covers all of them.
        /// </summary>
        public void SetMaxTimeStep(uint max_timestep)
        {
            _min_time_step_slider.maxValue = max_timestep;
            _max_time_step_slider.maxValue = max_timestep;
            _max_time_step_slider.SetValueWithoutNotify(max_timestep);
        }

        private void TimeStepChange()
        {
            OnTimeStepChange?.Invoke(_min_time_step_slider.value, _max_time_step_slider.value);
        }
    }
}
