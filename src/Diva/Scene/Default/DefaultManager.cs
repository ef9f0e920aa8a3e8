/*
 * Creates one default-widget object per render volume under a shared root GameObject and passes
 * panel, channel and transparency calls on to that volume's DefaultInstance component. Create must
 * run first for a volume, because it stores the component on the volume, and every forwarding
 * method reads it from there. EnableState and DisableState pass a call on only for the default
 * controller state.
 */
using System;

namespace Diva.Scene.Default
{
    using UnityEngine;
    using Diva.Volume;

    public class DefaultManager<T> where T : Diva.Volume.Volume
    {
        /// <summary>
        /// Root created by the constructor; each instance made by Create is parented under it.
        /// </summary>
        private GameObject _go;
        private bool _widget_enabled;
        private T _id;

        public DefaultManager()
        {
            _go = new GameObject("Default Manager");
        }

        public void Create(RenderVolume<T> v)
        {
            // Loads the prefab from Resources and clones it; the clone is then named after the
            // volume's parent object.
            GameObject instance = UnityEngine.Object.Instantiate(Resources.Load("Diva/Scene/VR/Default/Default Instance", typeof(GameObject)) as GameObject);
            instance.name = v._parent.name;
            instance.transform.SetParent(_go.transform);
            // Stored on the volume itself, so later calls find the widget through the volume
            // rather than through this manager.
            v._default_instance = instance.GetComponent<DefaultInstance>();

            CreateWidget(v);
        }

        void CreateWidget(RenderVolume<T> render_volume)
        {
            // Initializes the widget with the volume's render info and the instance's own string
            // form.
            render_volume._default_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._default_instance.ToString());
        }

        public void EnableWidget(RenderVolume<T> render_volume)
        {
        }

        public void DisableWidget(RenderVolume<T> v)
        {
        }

        public void TogglePanel(RenderVolume<T> v, Color color)
        {
            v._default_instance.TogglePanel(color);
        }

        public bool PanelActivated(RenderVolume<T> v)
        {
            return v._default_instance.PanelActivated();
        }

        public void ToggleChannel(RenderVolume<T> v, Color color, float transparency)
        {
            v._default_instance.ToggleChannel(color, transparency);
        }

        public uint GetCurrentChannel(RenderVolume<T> v)
        {
            return v._default_instance.GetCurrentChannel();
        }

        public void SetChannelTransparency(RenderVolume<T> v, float transparency)
        {
            v._default_instance.SetChannelTransparency(transparency);
        }

        public void Destroy(RenderVolume<T> v)
        {
            // Removes the component, then its GameObject; Unity defers destruction to the end of
            // the frame, so the second line can still read gameObject from the component just
            // destroyed.
            MonoBehaviour.Destroy(v._default_instance);
            MonoBehaviour.Destroy(v._default_instance.gameObject);
        }

        public T GetCurrentVolume()
        {
            return _id;
        }

        /// <summary>
        /// Only the default state reaches the widget. Any other state is ignored.
        /// </summary>
        public void EnableState(RenderVolume<T> v, ControllerState controller_state)
        {
            if (controller_state == ControllerState.Default)
            {
                EnableWidget(v);
            }
        }

        /// <summary>
        /// Uses the same filter as EnableState: only the default controller state reaches the
        /// widget.
        /// </summary>
        public void DisableState(RenderVolume<T> v, ControllerState controller_state)
        {
            if (controller_state == ControllerState.Default)
            {
                DisableWidget(v);
            }
        }
    }
}
