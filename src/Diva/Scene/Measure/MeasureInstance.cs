/*
 * Holds, for one render volume, the four measuring tools (ruler, counter, volumetry, trajectory
 * selector) and a flag per tool saying whether it is switched on. MeasureManager builds this from
 * a prefab, initialises the tools and keeps the flags in step.
 */
using UnityEngine;
using Valve.VR;

using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Counter;
using Diva.Scene.Measure.Volumetry;
using Diva.Scene.Measure.TrajectorySelector;

namespace Diva.Scene.Measure
{
    public class MeasureInstance : MonoBehaviour
    {
        public bool _measure_button_enabled;
        
        [Header("Ruler")]
        public bool _ruler_enabled = false;
        public RulerInstance _ruler_instance;

        [Header("Counter")]
        public bool _counter_enabled = false;
        public CounterInstance _counter_instance;

        [Header("Volumetry")]
        public bool _volumetry_enabled = false;
        public VolumetryInstance _volumetry_instance;

        [Header("TrajectorySelector")]
        public bool _trajectory_selector_enabled = false;
        public TrajectorySelectorInstance _trajectory_selector_instance;

        /// <summary>
        /// When this instance goes away, the tool components it points to are destroyed with it, so
        /// they do not outlive it.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(_ruler_instance);
            Destroy(_counter_instance);
            Destroy(_volumetry_instance);
            Destroy(_volumetry_instance);
            Destroy(_trajectory_selector_instance);
        }
    }
}
