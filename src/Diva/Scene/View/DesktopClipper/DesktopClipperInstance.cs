/*
 * Builds six movable clipping planes, one just inside each face of the volume's surrounding box,
 * and switches the shader keyword that makes the volume renderers use them. Setup creates a root
 * frame matching the box. For each face it then creates a child root whose local XY plane lies on
 * that face, with a sphere handle under it. Each handle's DesktopClipperSphereScript receives the
 * box, its colour, the one axis it may slide along, its corner position and rotation, the shared
 * updater array and the uniform it writes. At runtime that script drags its parent root and sends
 * the root's world-to-local matrix to every updater, so the roots made here are the planes
 * themselves.
 */
using Diva.Scene.Volume;
using UnityEngine;

namespace Diva.Scene.View.DesktopClipper
{
    public class DesktopClipperInstance : VRFunction
    {
        #region Member Variables

        /// <summary>
        /// Per-face plane frames under the root object; the sphere handles move these roots rather
        /// than themselves, so each root's transform is the clipping plane.
        /// </summary>
        private GameObject _root_yz_positive;
        private GameObject _root_xz_positive;
        private GameObject _root_xy_positive;
        private GameObject _root_yz_negative;
        private GameObject _root_xz_negative;
        private GameObject _root_xy_negative;

        /// <summary>
        /// Handles instantiated from _sphere_prefab, each parented to the matching root above.
        /// </summary>
        private GameObject _sphere_yz_positive;
        private GameObject _sphere_xz_positive;
        private GameObject _sphere_xy_positive;
        private GameObject _sphere_yz_negative;
        private GameObject _sphere_xz_negative;
        private GameObject _sphere_xy_negative;

        /// <summary>
        /// Cached sphere scripts; Setup fills their public fields in the same call that creates the
        /// spheres, before any Start or Update of theirs can run, and Update reads those fields
        /// every frame.
        /// </summary>
        private DesktopClipperSphereScript _dcss_yz_p;
        private DesktopClipperSphereScript _dcss_yz_n;
        private DesktopClipperSphereScript _dcss_xz_p;
        private DesktopClipperSphereScript _dcss_xz_n;
        private DesktopClipperSphereScript _dcss_xy_p;
        private DesktopClipperSphereScript _dcss_xy_n;

        /// <summary>
        /// Setup needs this prefab to carry both a DesktopClipperSphereScript and a MeshRenderer,
        /// because it uses both components straight after instantiating.
        /// </summary>
        [Header("Desktop Clipper Specific")]
        public GameObject _sphere_prefab;

        // Other stuffs
        private const float _sphere_offset = 0.015f;
        /// <summary>
        /// _sphere_offset is how far, in world units, each plane starts inside its box face;
        /// _sphere_scale is the handle size in world units, which the sphere script keeps by
        /// dividing it by the box's lossy scale every frame.
        /// </summary>
        private Vector3 _sphere_scale = 0.02f * Vector3.one;

        #endregion

        #region Inherited Functions

        /// <summary>
        /// Runs once to build the whole rig; Enable and Disable only touch the keyword and the root
        /// frame created here.
        /// </summary>
        public override void Setup()
        {
            // The enable/disable helper gets the same updater array reference that every sphere
            // gets below.
            _root_gameobject.AddComponent<DesktopClipperEnableDisable>()._updaters = _render_volume_info._updaters;
            // Set up the root gameobject reference frame
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            // World scale, rotation and position are copied before reparenting to the box's
            // parent, and SetParent keeps world values by default, so the root becomes the box's
            // unit-cube frame without being its child: child local coordinates of ±0.5 land on the
            // box faces.
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            // Set up the first sphere representing the Y Z Positive
            _root_yz_positive = new GameObject("YZ+");
            _root_yz_positive.transform.SetParent(_root_gameobject.transform);
            // The inset is divided by the box's X scale because the root inherits that scale; with
            // lossyScale.x = 0.3 the local X is 0.015 / 0.3 - 0.5 = -0.45, which is 0.015 world
            // units in from the -X face. Y and Z stay 0, which is also what the drag handler
            // writes on the two free axes.
            _root_yz_positive.transform.localPosition = new Vector3(_sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.x - 0.5f, 0f, 0f);
            _root_yz_positive.transform.localScale = Vector3.one;
            _root_yz_positive.transform.localRotation = Quaternion.identity;
            // Turning 90 degrees about Y points the root's local +Z along box +X, so the plane is
            // the root's XY plane at local z = 0, facing into the box from the -X face.
            _root_yz_positive.transform.Rotate(0f, 90f, 0f);
            _sphere_yz_positive = Instantiate(_sphere_prefab);
            _sphere_yz_positive.name = "YZ+ Sphere";
            _dcss_yz_p = _sphere_yz_positive.GetComponent<DesktopClipperSphereScript>();
            _dcss_yz_p._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_yz_p._sphere_scale = _sphere_scale;
            _dcss_yz_p._color = Color.red;
            _dcss_yz_p._fixed_axis = FixedAxis.X;
            // The handle sits at a corner of the face square within the plane; the sphere script
            // re-applies this position and _local_rotation every frame, so only its parent root
            // ever moves.
            _dcss_yz_p._local_position = new Vector3(0.5f, -0.5f, 0f);
            _dcss_yz_p._updaters = _render_volume_info._updaters;
            // Each handle writes a different uniform id, so the shaders receive one plane frame
            // per face.
            _dcss_yz_p._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_POSITIVE;
            // Using material rather than sharedMaterial gives each sphere its own material
            // instance, so tinting one handle on hover or drag leaves the others unchanged.
            _sphere_yz_positive.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_yz_p._color);
            _sphere_yz_positive.transform.SetParent(_root_yz_positive.transform);
            _sphere_yz_positive.transform.localPosition = _dcss_yz_p._local_position;
            // Only an initial value: the sphere script overwrites localScale each frame with
            // _sphere_scale divided by the box's lossy scale, cancelling the scale inherited from
            // the root.
            _sphere_yz_positive.transform.localScale = _sphere_scale;
            _sphere_yz_positive.transform.localRotation = Quaternion.identity;
            _sphere_yz_positive.transform.Rotate(0f, 90f, 0f);
            // Recorded after the Rotate, so the sphere script restores exactly this local rotation
            // every frame.
            _dcss_yz_p._local_rotation = _sphere_yz_positive.transform.localRotation;

            // Set up the first sphere representing the Y Z Negative
            _root_yz_negative = new GameObject("YZ-");
            _root_yz_negative.transform.SetParent(_root_gameobject.transform);
            // Mirror of the positive inset, 0.5 minus the scaled offset, giving 0.45 for
            // lossyScale.x = 0.3; the -90 degree turn below points local +Z along box -X, into the
            // box from this face.
            _root_yz_negative.transform.localPosition = new Vector3(0.5f - _sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.x, 0f, 0f);
            _root_yz_negative.transform.localScale = Vector3.one;
            _root_yz_negative.transform.localRotation = Quaternion.identity;
            _root_yz_negative.transform.Rotate(0f, -90f, 0f);
            _sphere_yz_negative = Instantiate(_sphere_prefab);
            _sphere_yz_negative.name = "YZ- Sphere";
            _dcss_yz_n = _sphere_yz_negative.GetComponent<DesktopClipperSphereScript>();
            _dcss_yz_n._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_yz_n._sphere_scale = _sphere_scale;
            _dcss_yz_n._color = Color.red;
            _dcss_yz_n._fixed_axis = FixedAxis.X;
            _dcss_yz_n._local_position = new Vector3(0.5f, 0.5f, 0f);
            _dcss_yz_n._updaters = _render_volume_info._updaters;
            _dcss_yz_n._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_NEGATIVE;
            _sphere_yz_negative.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_yz_n._color);
            _sphere_yz_negative.transform.SetParent(_root_yz_negative.transform);
            _sphere_yz_negative.transform.localPosition = _dcss_yz_n._local_position;
            _sphere_yz_negative.transform.localScale = _sphere_scale;
            _sphere_yz_negative.transform.localRotation = Quaternion.identity;
            _sphere_yz_negative.transform.Rotate(0f, -90f, 0f);
            _dcss_yz_n._local_rotation = _sphere_yz_negative.transform.localRotation;

            // Set up the second sphere representing the X Z Positive
            _root_xz_positive = new GameObject("XZ+");
            _root_xz_positive.transform.SetParent(_root_gameobject.transform);
            // Same inset scheme on Y, using the box's Y scale.
            _root_xz_positive.transform.localPosition = new Vector3(0f, _sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.y - 0.5f, 0f);
            _root_xz_positive.transform.localScale = Vector3.one;
            _root_xz_positive.transform.localRotation = Quaternion.identity;
            // -90 degrees about X turns local +Z to box +Y, facing in from the -Y face.
            _root_xz_positive.transform.Rotate(-90f, 0f, 0f);
            _sphere_xz_positive = Instantiate(_sphere_prefab);
            _sphere_xz_positive.name = "XZ+ Sphere";
            _dcss_xz_p = _sphere_xz_positive.GetComponent<DesktopClipperSphereScript>();
            _dcss_xz_p._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_xz_p._sphere_scale = _sphere_scale;
            _dcss_xz_p._color = Color.green;
            _dcss_xz_p._fixed_axis = FixedAxis.Y;
            _dcss_xz_p._local_position = new Vector3(-0.5f, 0.5f, 0f);
            _dcss_xz_p._updaters = _render_volume_info._updaters;
            _dcss_xz_p._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_POSITIVE;
            _sphere_xz_positive.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_xz_p._color);
            _sphere_xz_positive.transform.SetParent(_root_xz_positive.transform);
            _sphere_xz_positive.transform.localPosition = _dcss_xz_p._local_position;
            _sphere_xz_positive.transform.localScale = _sphere_scale;
            _sphere_xz_positive.transform.localRotation = Quaternion.identity;
            _sphere_xz_positive.transform.Rotate(-90f, 0f, 0f);
            _dcss_xz_p._local_rotation = _sphere_xz_positive.transform.localRotation;

            // Set up the second sphere representing the X Z Negative
            _root_xz_negative = new GameObject("XZ-");
            _root_xz_negative.transform.SetParent(_root_gameobject.transform);
            _root_xz_negative.transform.localPosition = new Vector3(0f, 0.5f - _sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.y, 0f);
            _root_xz_negative.transform.localScale = Vector3.one;
            _root_xz_negative.transform.localRotation = Quaternion.identity;
            // +90 degrees about X turns local +Z to box -Y, facing in from the +Y face.
            _root_xz_negative.transform.Rotate(90f, 0f, 0f);
            _sphere_xz_negative = Instantiate(_sphere_prefab);
            _sphere_xz_negative.name = "XZ- Sphere";
            _dcss_xz_n = _sphere_xz_negative.GetComponent<DesktopClipperSphereScript>();
            _dcss_xz_n._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_xz_n._sphere_scale = _sphere_scale;
            _dcss_xz_n._color = Color.green;
            _dcss_xz_n._fixed_axis = FixedAxis.Y;
            _dcss_xz_n._local_position = new Vector3(0.5f, 0.5f, 0f);
            _dcss_xz_n._updaters = _render_volume_info._updaters;
            _dcss_xz_n._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_NEGATIVE;
            _sphere_xz_negative.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_xz_n._color);
            _sphere_xz_negative.transform.SetParent(_root_xz_negative.transform);
            _sphere_xz_negative.transform.localPosition = _dcss_xz_n._local_position;
            _sphere_xz_negative.transform.localScale = _sphere_scale;
            _sphere_xz_negative.transform.localRotation = Quaternion.identity;
            _sphere_xz_negative.transform.Rotate(90f, 0f, 0f);
            _dcss_xz_n._local_rotation = _sphere_xz_negative.transform.localRotation;

            // Set up the third sphere representing the X Y Positive
            _root_xy_positive = new GameObject("XY-");
            _root_xy_positive.transform.SetParent(_root_gameobject.transform);
            // No rotation is applied here because local +Z already points along box +Z, into the
            // box from the -Z face.
            _root_xy_positive.transform.localPosition = new Vector3(0f, 0f, _sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.z - 0.5f);
            _root_xy_positive.transform.localScale = Vector3.one;
            _root_xy_positive.transform.localRotation = Quaternion.identity;
            _sphere_xy_positive = Instantiate(_sphere_prefab);
            _sphere_xy_positive.name = "XY+ Sphere";
            _dcss_xy_p = _sphere_xy_positive.GetComponent<DesktopClipperSphereScript>();
            _dcss_xy_p._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_xy_p._sphere_scale = _sphere_scale;
            _dcss_xy_p._color = Color.blue;
            _dcss_xy_p._fixed_axis = FixedAxis.Z;
            _dcss_xy_p._local_position = new Vector3(-0.5f, -0.5f, 0f);
            _dcss_xy_p._updaters = _render_volume_info._updaters;
            _dcss_xy_p._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_POSITIVE;
            _sphere_xy_positive.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_xy_p._color);
            _sphere_xy_positive.transform.SetParent(_root_xy_positive.transform);
            _sphere_xy_positive.transform.localPosition = _dcss_xy_p._local_position;
            _sphere_xy_positive.transform.localScale = _sphere_scale;
            _sphere_xy_positive.transform.localRotation = Quaternion.identity;
            _dcss_xy_p._local_rotation = _sphere_xy_positive.transform.localRotation;

            // Set up the third sphere representing the X Y Negative
            _root_xy_negative = new GameObject("XY-");
            _root_xy_negative.transform.SetParent(_root_gameobject.transform);
            _root_xy_negative.transform.localPosition = new Vector3(0f, 0f, 0.5f - _sphere_offset / _render_volume_info._surrounding_box.transform.lossyScale.z);
            _root_xy_negative.transform.localScale = Vector3.one;
            _root_xy_negative.transform.localRotation = Quaternion.identity;
            // 180 degrees about X turns local +Z to box -Z, facing in from the +Z face.
            _root_xy_negative.transform.Rotate(180f, 0f, 0f);
            _sphere_xy_negative = Instantiate(_sphere_prefab);
            _sphere_xy_negative.name = "XY- Sphere";
            _dcss_xy_n = _sphere_xy_negative.GetComponent<DesktopClipperSphereScript>();
            _dcss_xy_n._surrounding_box = _render_volume_info._surrounding_box;
            _dcss_xy_n._sphere_scale = _sphere_scale;
            _dcss_xy_n._color = Color.blue;
            _dcss_xy_n._fixed_axis = FixedAxis.Z;
            _dcss_xy_n._local_position = new Vector3(0.5f, -0.5f, 0f);
            _dcss_xy_n._updaters = _render_volume_info._updaters;
            _dcss_xy_n._uniform_id = Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_NEGATIVE;
            _sphere_xy_negative.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, _dcss_xy_n._color);
            _sphere_xy_negative.transform.SetParent(_root_xy_negative.transform);
            _sphere_xy_negative.transform.localPosition = _dcss_xy_n._local_position;
            _sphere_xy_negative.transform.localScale = _sphere_scale;
            _sphere_xy_negative.transform.localRotation = Quaternion.identity;
            _sphere_xy_negative.transform.Rotate(180f, 0f, 0f);
            _dcss_xy_n._local_rotation = _sphere_xy_negative.transform.localRotation;


            // Switches clipping on in every volume's shader; the keyword stays on even though the
            // root is deactivated right after.
            for (int volume_index = 0; volume_index < _render_volume_info._updaters.Length; volume_index++)
            {
                _render_volume_info._updaters[volume_index].EnableKeyword("DESKTOP_CLIPPING_PLANE");
            }

            // While the root is inactive, the spheres' Start does not run. Start is where each
            // sphere pushes its initial matrices for all six uniforms, so that happens only once
            // the root is first activated.
            _root_gameobject.SetActive(false);
        }

        /// <summary>
        /// Switches the keyword back on, has each updater push its uniforms again, and then
        /// realigns the root frame with the box.
        /// </summary>
        public override void Enable()
        {
            for (int volume_index = 0; volume_index < _render_volume_info._updaters.Length; volume_index++)
            {
                _render_volume_info._updaters[volume_index].EnableKeyword("DESKTOP_CLIPPING_PLANE");
                _render_volume_info._updaters[volume_index].UpdateUniforms();
            }

            // Set up the root gameobject reference frame
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.localScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            // Re-syncs the frame to the box, which may have moved, turned or been rescaled
            // meanwhile. Setup already put the root beside the box, so it takes the box's local
            // scale; rotation and position are world values, which the reparent keeps.
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
        }

        /// <summary>
        /// Only switches the keyword off. The root, spheres and matrices already sent are left as
        /// they are, so the child roots keep their dragged local positions for the next Enable.
        /// </summary>
        public override void Disable()
        {
            for (int volume_index = 0; volume_index < _render_volume_info._updaters.Length; volume_index++)
            {
                _render_volume_info._updaters[volume_index].DisableKeyword("DESKTOP_CLIPPING_PLANE");
            }
        }

        public override void Reset()
        {
        }

        #endregion
    }
}
