/*
 * Holds Unity UI references for a channel widget; they are set in the Inspector, since the class
 * has no logic of its own.
 */
namespace Diva.Scene.Default
{
    using UnityEngine;
    using UnityEngine.UI;
    using Diva.Volume;

    public class DefaultWidgetInstance : MonoBehaviour
    {
        public Button _channel_toggle;
        public GameObject _channel_panel;
        public Text _channel_text;
        public Slider _transparency;
        public Button _activate_panel, _deactivate_panel;
    }
}
