using UnityEngine;
using Valve.VR;

namespace Diva.Scene
{
	[RequireComponent(typeof(SteamVR_TrackedObject))]
	class ControllerLaserPointerEventEmitter : MonoBehaviour
	{
		[SerializeField]
		private float _thickness = 0.002f; //Laser's thickness

		private GameObject _laser_pointer; //Laser object.
		private GameObject _shaft; // Laser shaft.
		private GameObject _sphere; // Sphere to be placed on impact.
		private Material _material; // Material for the laser.

		private float _max_distance = 20f; // Laser's max distance.
		private int _all_layer_mask; // Layer mask.

		private Vector3 _hit_point; // Retrieved from hit.

		//For colour change of the laser.
		private Color _previous_color = Constants.DIVA_WHITE;
		private Color _new_color = Constants.DIVA_WHITE;
		private float _color_timer;
		private bool _color_change;

		// Laser point event, supports hit GameObjects.
		public event Events.GameObjectEventHandler OnLaserPointerEvent;

		public void DisableLaserPointer()
		{
			_laser_pointer.SetActive(false);
		}

		public void EnableLaserPointer()
		{
			_laser_pointer.SetActive(true);
		}

		// Sets laser colour based on params.
		public void SetLaserPointerColor(Color color)
		{
			// A colour set during a fade restarts from the last fully reached colour, not the one
			// currently on screen.
			_color_change = true;
			_color_timer = 0.0f;
			_new_color = color;
		}

		public void SetLaserPositionOffset(Vector3 position)
		{
			_laser_pointer.transform.localPosition = position;
		}

		private void Awake()
		{
			// Fill in game object's components.
			_material = new Material(Shader.Find("Diva/Line"));
			// The shaft and the sphere share this one material, so each SetColor recolours both.
			_material.SetColor(Constants.SHADER_ID_COLOR, Color.white);

			// Attach Laser Pointer.
			_laser_pointer = new GameObject("Laser Pointer");
			_laser_pointer.transform.SetParent(transform);
			_laser_pointer.transform.localPosition = Vector3.zero;
			_laser_pointer.transform.localRotation = Quaternion.identity;

			// Attach Shaft.
			_shaft = new GameObject("Shaft");

			// Fill in mesh data.
			_shaft.AddComponent<MeshFilter>();
			_shaft.AddComponent<MeshRenderer>();
			Mesh mesh = new Mesh();
			mesh.vertices = Backend._cube_vertices;
			mesh.triangles = Backend._cube_indices;
			mesh.normals = Backend._cube_normals;
			_shaft.GetComponent<MeshFilter>().mesh = mesh;
			_shaft.transform.SetParent(_laser_pointer.transform);
			_shaft.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			_shaft.transform.localPosition = new Vector3(0.0f, 0.0f, 50.0f);
			_shaft.transform.localRotation = Quaternion.identity;
			_shaft.GetComponent<MeshRenderer>().material = _material;

			// Remove Laser's components.
			DestroyImmediate(_shaft.GetComponent<Rigidbody>());
			DestroyImmediate(_shaft.GetComponent<BoxCollider>());

			// Always ignore laser.
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

			// Create sphere on hit.
			_sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			_sphere.name = "Sphere";
			_sphere.transform.SetParent(_laser_pointer.transform);
			_sphere.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			_sphere.GetComponent<MeshRenderer>().material = _material;

			// Remove Sphere's components.
			DestroyImmediate(_sphere.GetComponent<Rigidbody>());
			// Without this, the ray would stop on the sphere left at the previous hit point.
			DestroyImmediate(_sphere.GetComponent<SphereCollider>());

			// Create layer mask.
			_all_layer_mask = ~LayerMask.GetMask("Ignore Raycast");

			// Only the visuals start hidden. This component stays enabled, so Update keeps
			// raycasting and raising the event while the pointer is hidden.
			_laser_pointer.SetActive(false);
		}

		private void Update()
		{
			if (_color_change)
			{
				// At 5 per second the fade lasts 0.2 s. Lerp clamps any overshoot past 1.
				_color_timer += 5.0f * Time.deltaTime;
				_material.SetColor(Constants.SHADER_ID_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));

				if (_color_timer >= 1.0f)
				{
					_previous_color = _new_color;
					_color_change = false;
				}
			}

			// Raycast to all objects except ones in layer Ignore Raycast.
			RaycastHit hit;
			// The event is raised every frame with the hit object, or with null when nothing lies
			// within _max_distance.
			bool hit_something = Physics.Raycast(_laser_pointer.transform.position, _laser_pointer.transform.forward, out hit, _max_distance, _all_layer_mask);
			float dist = _max_distance;
			// When nothing is hit, the sphere sits at the laser's far end, 20 units out.
			_hit_point = _laser_pointer.transform.position + _laser_pointer.transform.forward * dist;

			// Hit something.
			if (hit_something)
			{
				_hit_point = hit.point;
				dist = hit.distance;
				OnLaserPointerEvent(hit.collider.gameObject);
			}
			// Didn't hit anything.
			else
			{
				OnLaserPointerEvent(null);
			}

			// Update laser shaft transform.
			_shaft.transform.localScale = new Vector3(_thickness, _thickness, dist);
			// With z scale dist, a mesh centred on its origin runs from the pointer to the hit.
			// For example, a hit at 4 units puts the centre at 2.
			_shaft.transform.localPosition = new Vector3(0.0f, 0.0f, dist / 2.0f);
			_sphere.transform.position = _hit_point;
		}
	}
}
