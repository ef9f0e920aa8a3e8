/*
 * Creates and drives the measuring tools of each render volume. Create clones a prefab under one
 * shared "Measure Manager" object, links the clone's MeasureInstance to the render volume, then
 * initialises each tool. After that the Enable, Disable and Reset calls, or EnableState and
 * DisableState keyed by controller state, act on the tools through
 * render_volume._measure_instance. Every method after Create reads that field, so Create must run
 * first for a volume.
 */
using UnityEngine;

using Diva.Volume;

namespace Diva.Scene.Measure
{
    /// <summary>
    /// T is constrained to Diva.Volume.Volume so that it can pair with RenderVolume&lt;T&gt;.
    /// </summary>
    public class MeasureManager<T> where T : Diva.Volume.Volume
    {
        //----------------------------------------------------------------------------------------------------------------
        //  Variable
        //----------------------------------------------------------------------------------------------------------------
        GameObject _go;
        T _id;

        //----------------------------------------------------------------------------------------------------------------
        //  Method
        //----------------------------------------------------------------------------------------------------------------
        public MeasureManager()
        {
            // A single parent GameObject per manager; each measure instance made by Create is
            // placed under it.
            _go = new GameObject("Measure Manager");
        }

        /// <summary>
        /// Clones the measure prefab, names it after the render volume's parent, stores its
        /// MeasureInstance on the render volume and initialises each tool.
        /// </summary>
        public void Create(RenderVolume<T> render_volume)
        {
            // Assumes the prefab exists under Resources and carries a MeasureInstance whose four
            // tool fields are set, since the Create* calls below use them without checks.
            GameObject go = GameObject.Instantiate(Resources.Load("Diva/Scene/VR/Measure/Measure Instance", typeof(GameObject)) as GameObject) as GameObject;
            go.name = render_volume._parent.name;
            go.transform.SetParent(_go.transform);

            // Must be set before the Create* calls, which all reach the tools through this field.
            render_volume._measure_instance = go.GetComponent<MeasureInstance>();
            
            CreateRuler(render_volume);
            CreateCounter(render_volume);
            CreateVolumetry(render_volume);
            CreateTrajectorySelector(render_volume);
        }

        /// <summary>
        /// Object.Destroy is deferred until the end of the frame, so v._measure_instance can still
        /// be read on the next line to destroy its GameObject too.
        /// </summary>
        public void Destroy(RenderVolume<T> v)
        {
            GameObject.Destroy(v._measure_instance);
            GameObject.Destroy(v._measure_instance.gameObject);
        }

        public T GetCurrentVolume()
        {
            return _id;
        }

        //----------------------------------------------------------------------------------------------------------------
        //  Ruler
        //----------------------------------------------------------------------------------------------------------------
        private void CreateRuler(RenderVolume<T> render_volume)
        {
            // Each tool gets the volume's render info plus its own ToString() text; the Counter,
            // TrajectorySelector and Volumetry sections repeat this same pattern.
            render_volume._measure_instance._ruler_instance.Initialize
            (
                render_volume.GetRenderVolumeInfo(),
                render_volume._measure_instance._ruler_instance.ToString()
            );
        }

        /// <summary>
        /// The tool is switched on first and the flag set after, so the flag tracks the tool's
        /// state; each Disable method mirrors this and clears the flag.
        /// </summary>
        public void EnableRuler(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._ruler_instance.Enable();
            render_volume._measure_instance._ruler_enabled = true;
        }

        public void DisableRuler(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._ruler_instance.Disable();
            render_volume._measure_instance._ruler_enabled = false;
        }

        /// <summary>
        /// Reset only touches the tool itself and leaves the enabled flag as it was.
        /// </summary>
        public void ResetRuler(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._ruler_instance.Reset();
        }

        //----------------------------------------------------------------------------------------------------------------
        //  Counter
        //----------------------------------------------------------------------------------------------------------------
        private void CreateCounter(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._counter_instance.Initialize
            (
                render_volume.GetRenderVolumeInfo(),
                render_volume._measure_instance._counter_instance.ToString()
            );
        }

        public void EnableCounter(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._counter_instance.Enable();
            render_volume._measure_instance._counter_enabled = true;
        }

        public void DisableCounter(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._counter_instance.Disable();
            render_volume._measure_instance._counter_enabled = false;
        }

        public void ResetCounter(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._counter_instance.Reset();
        }

        //----------------------------------------------------------------------------------------------------------------
        //  TrajectorySelector
        //----------------------------------------------------------------------------------------------------------------
        private void CreateTrajectorySelector(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._trajectory_selector_instance.Initialize
            (
                render_volume.GetRenderVolumeInfo(),
                render_volume._measure_instance._trajectory_selector_instance.ToString()
            );
        }

        public void EnableTrajectorySelector(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._trajectory_selector_instance.Enable();
            render_volume._measure_instance._trajectory_selector_enabled = true;
        }

        public void DisableTrajectorySelector(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._trajectory_selector_instance.Disable();
            render_volume._measure_instance._trajectory_selector_enabled = false;
        }

        public void ResetTrajectorySelector(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._trajectory_selector_instance.Reset();
        }

        //----------------------------------------------------------------------------------------------------------------
        //  Volumetry
        //----------------------------------------------------------------------------------------------------------------
        private void CreateVolumetry(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._volumetry_instance.Initialize
            (
                render_volume.GetRenderVolumeInfo(),
                render_volume._measure_instance._volumetry_instance.ToString()
            );
        }

        public void EnableVolumetry(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._volumetry_instance.Enable();
            render_volume._measure_instance._volumetry_enabled = true;
        }

        public void DisableVolumetry(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._volumetry_instance.Disable();
            render_volume._measure_instance._volumetry_enabled = false;
        }

        public void ResetVolumetry(RenderVolume<T> render_volume)
        {
            render_volume._measure_instance._volumetry_instance.Reset();
        }

        /// <summary>
        /// Maps a controller state to its tool's Enable method; any other ControllerState value
        /// falls through the switch and does nothing.
        /// </summary>
        public void EnableState(RenderVolume<T> render_volume, ControllerState controller_state)
        {
            switch(controller_state)
            {
                case ControllerState.Counter:
                    EnableCounter(render_volume);
                    break;
                case ControllerState.Ruler:
                    EnableRuler(render_volume);
                    break;
                case ControllerState.Volumetry:
                    EnableVolumetry(render_volume);
                    break;
                case ControllerState.TrajectorySelector:
                    EnableTrajectorySelector(render_volume);
                    break;
            }
        }

        /// <summary>
        /// Same mapping as EnableState, but calling the Disable methods; unlisted states are
        /// ignored.
        /// </summary>
        public void DisableState(RenderVolume<T> render_volume, ControllerState controller_state)
        {
            switch (controller_state)
            {
                case ControllerState.Counter:
                    DisableCounter(render_volume);
                    break;
                case ControllerState.Ruler:
                    DisableRuler(render_volume);
                    break;
                case ControllerState.Volumetry:
                    DisableVolumetry(render_volume);
                    break;
                case ControllerState.TrajectorySelector:
                    DisableTrajectorySelector(render_volume);
                    break;
            }
        }
    }
}
