/*
 * Holds three UI Text references set in the editor; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Diva.Scene.View.Sampler
{
    public class SamplerWidgetInstance : MonoBehaviour
    {
        #region Editor variables

        public Text _x_sagittal;
        public Text _y_axial;
        public Text _z_coronal;

        #endregion 
    }
}
