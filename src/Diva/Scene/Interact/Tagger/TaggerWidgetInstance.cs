using UnityEngine.UI;
using UnityEngine;

namespace Diva.Scene.Interact.Tagger
{
    /// <summary>
    /// Holds the buttons and label counters of the Tagger widget.
    /// </summary>
    public class TaggerWidgetInstance : MonoBehaviour
    {
        /// <summary>
        /// Public so Unity serializes them and they can be wired in the inspector; each stays null
        /// until assigned.
        /// </summary>
        public Button _tag = null, _erase = null, _label = null, _s_sphere_tool = null, _m_sphere_tool = null, _l_sphere_tool = null, _xl_sphere_tool = null, _xxl_sphere_tool = null;
        /// <summary>
        /// There is one counter text per label, labels 0 to 3.
        /// </summary>
        public Text _label_0_count = null, _label_1_count = null, _label_2_count = null, _label_3_count = null;
    }
}
