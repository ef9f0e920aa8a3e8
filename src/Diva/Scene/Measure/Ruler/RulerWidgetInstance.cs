/*
 * Holds references to the ruler widget's four buttons and two distance labels; it has no behaviour
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Measure.Ruler
{
    public class RulerWidgetInstance : MonoBehaviour 
    {
        public Button _cancel;
        public Button _undo;
        public Button _connect;
        public Button _finish;

        public Text _real_time_distance;
        public Text _distance;
    }
}
