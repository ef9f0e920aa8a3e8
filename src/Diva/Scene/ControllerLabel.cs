using UnityEngine;

namespace Diva.Scene
{
	public class ControllerLabel : MonoBehaviour
	{
		public GameObject _go; // game object for this label.

		// Left label will appear when centre of controller's forward vector is facing towards camera.
		public float _rad; // Radius range for which label appears.

		private void Update() // _go is enabled when hand is facing towards camera, else disabled.
		{			
			// The dot product gives the camera's distance along forward, so _rad is a length. A
			// camera behind the controller always shows the label.
			if (Vector3.Dot(transform.forward, Globals._camera.transform.position - transform.position) < _rad)
				_go.SetActive(true);
			else
				_go.SetActive(false);
		}
	}
}
