/*
 * Holds four public Button references for a sphere projection widget; it adds no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View.Projections {
    public class ProjectionsSphereWidgetInstance : MonoBehaviour
    {        
        public Button _radius;
        public Button _minus;
        public Button _plus;
        public Button _back;
    }
}
