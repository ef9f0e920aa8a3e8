/*
 * Base for a VR mode that owns a root object: Initialize creates the root and stores the volume
 * info before calling the overridable Setup, and Disable clears the controller widget icons.
 */
using Diva.Volume;
using UnityEngine;

namespace Diva.Scene {
    public class VRFunction: MonoBehaviour {
        [Header("VR Function")]
        public GameObject _root_gameobject;
        public RenderVolumeInfo _render_volume_info;

        public void Initialize(RenderVolumeInfo render_volume_info, string name) {
            _root_gameobject = new GameObject(name);
            _render_volume_info = render_volume_info;
            Setup();
        }

        public virtual void Setup() { }

        public virtual void Enable() { }

        public virtual void Disable() {
            ControllerWidgetManager controller_widget_manager = Globals.GetControllerWidgetManager();
            controller_widget_manager?.ClearIcons();
        }

        public bool Active() {
            // activeSelf ignores inactive parents; false before Initialize.
            return _root_gameobject != null && _root_gameobject.activeSelf;
        }

        public virtual void Reset() { }

        private void OnDestroy() {
            // Initialize creates the root at scene level, not under this object, so it is
            // destroyed explicitly.
            if (_root_gameobject != null) {
                Destroy(_root_gameobject);
            }
        }
    }
}
