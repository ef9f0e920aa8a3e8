/*
 * Holds a VR function whose Setup only reparents its root object under this component. The panel,
 * channel and OnDestroy bodies are empty, PanelActivated always returns false, and
 * GetCurrentChannel returns a private field that no code in this class assigns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Default
{
    public class DefaultInstance : VRFunction
    {
        //------------------------------------------------------------
        // MEMBERS
        [Header("Default Specific")]
        public bool _default_enabled;

        private uint _current_channel;

        //------------------------------------------------------------
        // METHODS
        public override void Setup()
        {
            // The root becomes a child of this component, so it moves with it and is destroyed
            // along with it.
            this._root_gameobject.transform.SetParent(this.transform);
        }

        void OnDestroy()
        {

        }

        public void TogglePanel(Color color)
        {

        }

        public bool PanelActivated()
        {
            return false;
        }

        public void ToggleChannel(Color color, float transparency)
        {
            
        }

        public uint GetCurrentChannel()
        {
            return this._current_channel;
        }

        public void SetChannelTransparency(float transparency)
        {


        }
    }
}
