using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Measure
{
    /// <summary>
    /// The number label of a measuring sphere; every frame it turns to face the camera.
    /// </summary>
    public class SphereCameraLook : MonoBehaviour
    {
        public Text _text;

        void LateUpdate()
        {
            _text.transform.rotation = Quaternion.LookRotation(_text.transform.position - Globals._camera.transform.position, Globals._camera.transform.up);
        }
    }
}
