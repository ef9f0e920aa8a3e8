/*
 * Holds references to the trajectory selector widget's delete and add buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Diva.Utilities;
using Diva.Volume;

using Diva.Scene.Measure;

namespace Diva.Scene.Measure.TrajectorySelector
{
    public class TrajectorySelectorWidgetInstance : MonoBehaviour
    {
        public Button _delete, _add;
    }

}
