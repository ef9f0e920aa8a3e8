/*
 * Holds references to a counter widget's delete, add and label buttons and its count text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Measure.Counter
{
    public class CounterWidgetInstance : MonoBehaviour
    {
        public Button _delete;
        public Button _add;
        public Button _label;
        public Text _count;
    }
}
