/*
 * Holds seven public Button references, one per projection shape and one each for the minimum,
 * maximum, average and summation choices; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View.Projections {
    public class ProjectionsWidgetInstance : MonoBehaviour
    {        
        public Button _planar;
        public Button _spherical;
        public Button _cylindrical;
        public Button _minimum;
        public Button _maximum;
        public Button _average;
        public Button _summation;
    }
}
