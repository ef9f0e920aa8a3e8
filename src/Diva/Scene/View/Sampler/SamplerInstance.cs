/*
 * Drives three axis-aligned slicing planes through a bricked volume from the VR controller's
 * position. Each frame, Update reads that position from the render volume's box interaction.
 * Inside the volume, it turns the position into a brick index and an in-brick fraction per axis,
 * writes the fraction to every panel's material, and binds the matching brick texture when the
 * brick changes. Outside the volume, it watches the viewing corner and starts a two-second move
 * when the corner changes. FixedUpdate then places each plane through PositionPlaneYZ, XZ and XY
 * according to that axis's toggle state, which ToggleX, ToggleY and ToggleZ cycle.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace Diva.Scene.View.Sampler
{
    /// <summary>
    /// Setup and Reset do nothing. Enable moves the root under the surrounding box's parent and
    /// shows it; Disable returns it under this component and hides it.
    /// </summary>
    public class SamplerInstance : VRFunction
    {
        #region Editor variables

        /// <summary>
        /// Each plane moves along one local axis only: _sampler_yz on x, _sampler_xz on y and
        /// _sampler_xy on z. Its other two coordinates are kept as they are.
        /// </summary>
        [Header("Sampler Specific")]
        public GameObject _sampler_yz;
        public GameObject _sampler_xz;
        public GameObject _sampler_xy;

        #endregion

        #region internal variables

        /// <summary>
        /// Per-axis plane mode, cycled DEACTIVATED, ATTACHED, FROZEN and back by ToggleX/Y/Z.
        /// DEACTIVATED lets the plane move to the viewing-corner side while a move runs. ATTACHED
        /// tracks the controller. FROZEN holds the last tracked position and stops Update from
        /// changing that axis's materials.
        /// </summary>
        public enum ToggleState : uint
        {
            DEACTIVATED = 0,
            ATTACHED = 1,
            FROZEN = 2
        }

        /// <summary>
        /// Corner reported by GetViewingCorner while the controller is outside the volume; a change
        /// from _previous_view starts a move. Both start at None, so the first corner reported that
        /// is not None begins one.
        /// </summary>
        public BoxCorner _current_view = BoxCorner.None;
        private BoxCorner _previous_view = BoxCorner.None;

        /// <summary>
        /// True while DEACTIVATED planes move toward their corner target. A view change or a toggle
        /// back to DEACTIVATED sets it, and FixedUpdate clears it two seconds after
        /// _time_started_lerping.
        /// </summary>
        private bool _lerping = false;
        private float _time_started_lerping;
        /// <summary>
        /// How far, in the box's local units, an ATTACHED plane may go past either face. With box
        /// scale x of 2, _x_position is clamped to the range -1 to 3.
        /// </summary>
        private float _max_outside_spacing = 1.0f;

        // Volume related
        public uint[] _brick_indices;
        /// <summary>
        /// Brick textures in the same order as _brick_indices. Update finds a linear brick number
        /// in _brick_indices with Array.IndexOf and uses the found position to index this array.
        /// While this array is null, Update does nothing.
        /// </summary>
        public Texture3D[] _volume_textures;
        /// <summary>
        /// Index 0 is bound on every brick swap. Indices 1 to 3 are bound only when
        /// _number_of_channels exceeds 1, 2 or 3, so the array needs that many entries.
        /// </summary>
        public Texture2D[] _transfer_function_textures;
        public uint _number_of_channels = 0;

        /// <summary>
        /// Scratch copy of the box interaction's controller position, rewritten each Update. Inside
        /// the volume it is shifted from -0.5..0.5 to 0..1 and then scaled.
        /// </summary>
        Vector3 _controller_local_position = new Vector3();
        /// <summary>
        /// Update loops to each panel array's length and indexes the same axis's instance array at
        /// that i, so each instance array must be at least as long as its panel array.
        /// </summary>
        public GameObject[] _yz_panels;
        public GameObject[] _xz_panels;
        public GameObject[] _xy_panels;
        public SampleYZInstance[] _yz_instance;
        public SampleXZInstance[] _xz_instance;
        public SampleXYInstance[] _xy_instance;
        /// <summary>
        /// 1x1x1 black volume bound in place of a brick that has no entry in _brick_indices. It is
        /// created in Start.
        /// </summary>
        public Texture3D _blank_texture;

        // State
        ToggleState _x_toggle_state = ToggleState.DEACTIVATED;
        /// <summary>
        /// Plane offsets written while the axis is ATTACHED and reapplied unchanged while it is
        /// FROZEN, so freezing keeps the plane where it was last tracked.
        /// </summary>
        float _x_position = 0;
        ToggleState _y_toggle_state = ToggleState.DEACTIVATED;
        float _y_position = 0;
        ToggleState _z_toggle_state = ToggleState.DEACTIVATED;
        float _z_position = 0;
        #endregion

        #region Unity function overrides
        void Start()
        {
            // ARGB32 with no mipmaps. SetPixels followed by Apply uploads the single black voxel
            // so the texture can be bound to a material.
            _blank_texture = new Texture3D(1, 1, 1, TextureFormat.ARGB32, false);
            _blank_texture.SetPixels(new Color[] { Color.black });
            _blank_texture.Apply();
        }
        #endregion

        #region VR Function overrides
        public override void Setup()
        {
        }

        public override void Enable()
        {
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
            _root_gameobject.SetActive(true);
        }

        public override void Disable()
        {
            base.Disable();
            _root_gameobject.transform.SetParent(transform);
            _root_gameobject.SetActive(false);
        }

        /// <summary>
        /// Called every FixedUpdate with the current corner and the move's time fraction. While x
        /// is DEACTIVATED and a move runs, the plane's x eases toward 0 for Right corners and
        /// toward the box's x scale for Left corners. Each call lerps from the current position, so
        /// at t 0.5 it covers half the remaining distance per step, and once t reaches 1 it lands
        /// on the target. ATTACHED tracks the controller, and FROZEN reapplies the stored offset.
        /// </summary>
        void PositionPlaneYZ(BoxCorner pos, float time_since_started)
        {
            
            if (_x_toggle_state == ToggleState.DEACTIVATED && _lerping)
            {
                // The box's local scale is the far bound on each axis; the near bound is 0.
                Vector3 bounds = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 position = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontTopLeft:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, bounds.x, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomLeft:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, bounds.x, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomRight:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopRight:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopLeft:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, bounds.x, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomLeft:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, bounds.x, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomRight:
                        position = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started),
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
                        break;
                }
                _sampler_yz.transform.localPosition = position;
            } else if (_x_toggle_state == ToggleState.ATTACHED)
            {
                // Position x so that plane tracks with controller + some spacing
                // Clamp it to make sure that this spacing is maintained
                _x_position = (_render_volume_info._box_interaction._controller_local_position.x + 0.5f) * _render_volume_info._surrounding_box.transform.localScale.x;
                // Worked case: controller local x of 0.25 in a box of x scale 2 gives (0.25 + 0.5)
                // * 2 = 1.5, inside the clamp range -1 to 3. The +0.5 shifts the centred
                // coordinate so that -0.5 maps to the near face.
                _x_position = Mathf.Clamp(_x_position, -_max_outside_spacing, _render_volume_info._surrounding_box.transform.localScale.x + _max_outside_spacing);
                _sampler_yz.transform.localPosition = new Vector3(_x_position,
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
            } else if (_x_toggle_state == ToggleState.FROZEN)
            {
                // Reuses _x_position from the last ATTACHED step, so the plane stays put while the
                // controller moves.
                _sampler_yz.transform.localPosition = new Vector3(_x_position,
                                                                _sampler_yz.transform.localPosition.y,
                                                                _sampler_yz.transform.localPosition.z);
            }
        }

        /// <summary>
        /// Same scheme on y: Top corners ease the plane to 0 and Bottom corners to the box's y
        /// scale.
        /// </summary>
        void PositionPlaneXZ(BoxCorner pos, float time_since_started)
        {
            
            if (_y_toggle_state == ToggleState.DEACTIVATED && _lerping)
            {
                Vector3 bounds = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 position = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontTopLeft:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomLeft:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, bounds.y, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomRight:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, bounds.y, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopRight:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopLeft:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomLeft:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, bounds.y, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomRight:
                        position = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                Mathf.Lerp(_sampler_xz.transform.localPosition.y, bounds.y, time_since_started),
                                                                _sampler_xz.transform.localPosition.z);
                        break;
                }
                _sampler_xz.transform.localPosition = position;
            }
            else if (_y_toggle_state == ToggleState.ATTACHED)
            {
                // Position y so that plane tracks with controller + some spacing
                // Clamp it to make sure that this spacing is maintained
                _y_position = (_render_volume_info._box_interaction._controller_local_position.y + 0.5f) * _render_volume_info._surrounding_box.transform.localScale.y;
                // Same mapping as on x: local y of -0.5 gives 0 and 0.5 gives the box's y scale,
                // with up to _max_outside_spacing allowed beyond either face.
                _y_position = Mathf.Clamp(_y_position, -_max_outside_spacing, _render_volume_info._surrounding_box.transform.localScale.y + _max_outside_spacing);
                _sampler_xz.transform.localPosition = new Vector3(_sampler_xz.transform.localPosition.x,
                                                                _y_position,
                                                                _sampler_xz.transform.localPosition.z);
            }else if (_y_toggle_state == ToggleState.FROZEN)
            {
                _sampler_xz.transform.localPosition = new Vector3(_sampler_xz.transform.localPosition.x,
                                                               _y_position,
                                                               _sampler_xz.transform.localPosition.z);
            }
        }

        /// <summary>
        /// Same scheme on z: Front corners ease the plane to the box's z scale and Back corners to
        /// 0.
        /// </summary>
        void PositionPlaneXY(BoxCorner pos, float time_since_started)
        {

            if (_z_toggle_state == ToggleState.DEACTIVATED && _lerping)
            {
                Vector3 bounds = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 position = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, bounds.z, time_since_started));
                        break;
                    case BoxCorner.FrontTopLeft:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, bounds.z, time_since_started));
                        break;
                    case BoxCorner.FrontBottomLeft:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, bounds.z, time_since_started));
                        break;
                    case BoxCorner.FrontBottomRight:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, bounds.z, time_since_started));
                        break;
                    case BoxCorner.BackTopRight:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackTopLeft:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackBottomLeft:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackBottomRight:
                        position = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                }
                _sampler_xy.transform.localPosition = position;
            } else if(_z_toggle_state == ToggleState.ATTACHED)
            {
                // Position z so that plane tracks with controller + some spacing
                // Clamp it to make sure that this spacing is maintained
                _z_position = (_render_volume_info._box_interaction._controller_local_position.z + 0.5f) * _render_volume_info._surrounding_box.transform.localScale.z;
                // Same mapping again for z. A centred controller at local z 0 places the plane at
                // half the box's z scale.
                _z_position = Mathf.Clamp(_z_position, -_max_outside_spacing, _render_volume_info._surrounding_box.transform.localScale.z + _max_outside_spacing);
                _sampler_xy.transform.localPosition = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                _z_position);
            }
            else if (_z_toggle_state == ToggleState.FROZEN)
            {
                _sampler_xy.transform.localPosition = new Vector3(_sampler_xy.transform.localPosition.x,
                                                                _sampler_xy.transform.localPosition.y,
                                                                _z_position);
            }
        }
        public override void Reset()
        {
           
        }

        #endregion

        // Changes behaviur of the planes
        public void ToggleX()
        {
            // Each call advances one step of the cycle. Leaving FROZEN sets _lerping without
            // touching _time_started_lerping, so the return is timed from the last view change. If
            // that change was two or more seconds ago, t is already at least 1 and the plane lands
            // on its target at the next FixedUpdate, which also clears _lerping.
            switch (_x_toggle_state)
            {
                case ToggleState.DEACTIVATED:
                    _x_toggle_state = ToggleState.ATTACHED;
                    break;
                case ToggleState.ATTACHED:
                    _x_toggle_state = ToggleState.FROZEN;
                    break;
                case ToggleState.FROZEN:
                    _lerping = true;
                    // Start lerping it back
                    _x_toggle_state = ToggleState.DEACTIVATED;
                    break;
                default:
                    break;
            }
        }
        public void ToggleY()
        {
            // Same cycle as ToggleX, for the y-axis plane.
            switch (_y_toggle_state)
            {
                case ToggleState.DEACTIVATED:
                    _y_toggle_state = ToggleState.ATTACHED;
                    break;
                case ToggleState.ATTACHED:
                    _y_toggle_state = ToggleState.FROZEN;
                    break;
                case ToggleState.FROZEN:
                    _lerping = true;
                    // Start lerping it back
                    _y_toggle_state = ToggleState.DEACTIVATED;
                    break;
                default:
                    break;
            }
        }
        public void ToggleZ()
        {
            // Same cycle as ToggleX, for the z-axis plane.
            switch (_z_toggle_state)
            {
                case ToggleState.DEACTIVATED:
                    _z_toggle_state = ToggleState.ATTACHED;
                    break;
                case ToggleState.ATTACHED:
                    _z_toggle_state = ToggleState.FROZEN;
                    break;
                case ToggleState.FROZEN:
                    _lerping = true;
                    // Start lerping it back
                    _z_toggle_state = ToggleState.DEACTIVATED;
                    break;
                default:
                    break;
            }
        }
        void Update()
        {
            // In case Master Controller is not set, do nothing.
            if (_volume_textures != null && Globals.GetMasterController() != null)
            {
                // Vector3 is a struct, so this is a copy, and the shifting and scaling below leave
                // the box interaction's value untouched.
                _controller_local_position = _render_volume_info._box_interaction._controller_local_position;

                // Inside the volume the planes follow the controller brick by brick; outside it,
                // only the viewing corner is tracked.
                if (_render_volume_info._box_interaction._controller_inside_volume)
                {
                    // Map centered controller position from -0.5 to 0.5 into 0 to 1
                    // This makes it easier to calculate brick index too

                    _controller_local_position += 0.5f * (Vector3.one);
                    // Per-axis brick size in box units: box scale divided by brick count. Worked
                    // case on x: box scale 2 with 4 bricks gives spacing 0.5, and controller local
                    // x 0.1 becomes 0.6 after the shift and 0.3 after scaling.
                    Vector3 spacing = new Vector3(_render_volume_info._surrounding_box.localScale.x / (float)_render_volume_info._x_bricks,
                                                  _render_volume_info._surrounding_box.localScale.y / (float)_render_volume_info._y_bricks,
                                                  _render_volume_info._surrounding_box.localScale.z / (float)_render_volume_info._z_bricks);
                    _controller_local_position.Scale(spacing);

                    // Floor of position times brick count, clamped to the valid range before the
                    // uint cast. The clamp means no negative float is cast, and a controller at or
                    // past the far face yields the last brick. In the running case, 0.3 * 4 = 1.2
                    // gives x_index 1.
                    uint x_index = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.x * _render_volume_info._x_bricks), 0, _render_volume_info._x_bricks - 1f);
                    uint y_index = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.y * _render_volume_info._y_bricks), 0, _render_volume_info._y_bricks - 1f);
                    uint z_index = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.z * _render_volume_info._z_bricks), 0, _render_volume_info._z_bricks - 1f);

                    // Fraction through the chosen brick, clamped to 0..1: (0.3 - 1/4) * 4 = 0.2 in
                    // the running case. It is written to each panel's material as the in-brick
                    // slice position.
                    float x_value = Mathf.Clamp01((_controller_local_position.x - x_index / (float)_render_volume_info._x_bricks) * _render_volume_info._x_bricks);
                    float y_value = Mathf.Clamp01((_controller_local_position.y - y_index / (float)_render_volume_info._y_bricks) * _render_volume_info._y_bricks);
                    float z_value = Mathf.Clamp01((_controller_local_position.z - z_index / (float)_render_volume_info._z_bricks) * _render_volume_info._z_bricks);

                    // A FROZEN axis skips its whole loop, so that axis's materials keep their last
                    // slice fraction and brick texture.
                    if (_x_toggle_state != ToggleState.FROZEN)
                    {


                        // Each YZ panel supplies its own _y_index and _z_index; only the x brick
                        // comes from the controller.
                        for (uint i = 0; i < _yz_panels.Length; ++i)
                        {
                            // Adjust slicing plane position
                            _yz_instance[i]._material.SetFloat("_XPosition", x_value);

                            // Linear brick number z * x_bricks * y_bricks + y * x_bricks + x. With
                            // 4 by 3 bricks, brick (2, 1, 1) is 12 + 4 + 2 = 18. Array.IndexOf
                            // returns -1 when no element equals that number.
                            int brick_texture_index = Array.IndexOf(_brick_indices, _yz_instance[i]._z_index * _render_volume_info._x_bricks * _render_volume_info._y_bricks + // offset to z index
                                                                                            _yz_instance[i]._y_index * _render_volume_info._x_bricks +
                                                                                            x_index);

                            // Textures are rebound only when the controller enters a different x
                            // brick. _x_brick caches the brick last shown, so the slice fraction
                            // above updates every frame without rebinding.
                            if (_yz_instance[i]._x_brick != x_index) // Swap bricks
                            {
                                // A found brick gets its volume texture plus the transfer textures
                                // for each active channel. A missing brick gets only the blank
                                // volume texture, and the transfer textures bound earlier stay in
                                // place.
                                if (brick_texture_index >= 0) // Swap bricks
                                {
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[brick_texture_index]);
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                    if (_number_of_channels > 1)
                                    {
                                        _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                    }
                                    if (_number_of_channels > 2)
                                    {
                                        _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                    }
                                    if (_number_of_channels > 3)
                                    {
                                        _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                    }

                                }
                                else if (brick_texture_index < 0 || brick_texture_index >= _volume_textures.Length)
                                {
                                    // Black it out so that renderer knows that this shouldn't exist
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                                }

                                // Remember which brick is now shown
                                _yz_instance[i]._x_brick = x_index;
                            }
                        }

                    }


                    // Same flow for the XZ panels on y. Each panel supplies its own _z_index and
                    // _x_index, the controller gives y_index, and _y_brick caches the brick shown.
                    if (_y_toggle_state != ToggleState.FROZEN)
                    {

                        for (int i = 0; i < _xz_panels.Length; ++i)
                        {
                            // Adjust slicing plane position
                            _xz_instance[i]._material.SetFloat("_YPosition", y_value);

                            int brick_texture_index = Array.IndexOf(_brick_indices, _xz_instance[i]._z_index * _render_volume_info._x_bricks * _render_volume_info._y_bricks + // offset to z index
                                                                                            y_index * _render_volume_info._x_bricks +
                                                                                            _xz_instance[i]._x_index);

                            if (_xz_instance[i]._y_brick != y_index) // Swap bricks
                            {
                                if (brick_texture_index >= 0) // Swap bricks
                                {
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[brick_texture_index]);
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                    if (_number_of_channels > 1)
                                    {
                                        _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                    }
                                    if (_number_of_channels > 2)
                                    {
                                        _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                    }
                                    if (_number_of_channels > 3)
                                    {
                                        _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                    }
                                }
                                else if (brick_texture_index < 0 || brick_texture_index >= _volume_textures.Length)
                                {
                                    // Black it out so that renderer knows that this shouldn't exist
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                                }

                                // Remember which brick is now shown
                                _xz_instance[i]._y_brick = y_index;
                            }
                        }

                    }

                    // Same flow for the XY panels on z, using the controller's z_index and each
                    // panel's _y_index and _x_index, with _z_brick as the cache.
                    if (_z_toggle_state != ToggleState.FROZEN)
                    {


                        for (int i = 0; i < _xy_panels.Length; ++i)
                        {
                            // Adjust slicing plane position
                            _xy_instance[i]._material.SetFloat("_ZPosition", z_value);

                            int brick_texture_index = Array.IndexOf(_brick_indices, z_index * _render_volume_info._x_bricks * _render_volume_info._y_bricks + // offset to z index
                                                                                            _xy_instance[i]._y_index * _render_volume_info._x_bricks +
                                                                                            _xy_instance[i]._x_index);

                            if (_xy_instance[i]._z_brick != z_index) // Swap bricks
                            {
                                if (brick_texture_index >= 0) // Swap bricks
                                {
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[brick_texture_index]);
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                    if (_number_of_channels > 1)
                                    {
                                        _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                    }
                                    if (_number_of_channels > 2)
                                    {
                                        _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                    }
                                    if (_number_of_channels > 3)
                                    {
                                        _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                    }

                                }
                                else if (brick_texture_index < 0 || brick_texture_index >= _volume_textures.Length)
                                {
                                    // Black it out so that renderer knows that this shouldn't exist
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                                }

                                // Remember which brick is now shown
                                _xy_instance[i]._z_brick = z_index;
                            }
                        }
                    }
                }
                else
                {
                    // A change of viewing corner restarts the move clock and sets _lerping, which
                    // moves every DEACTIVATED plane. The same corner reported again leaves a
                    // running move alone.
                    _current_view = _render_volume_info._box_interaction.GetViewingCorner();
                    if(_previous_view != _current_view)
                    {
                        _lerping = true;
                        _time_started_lerping = Time.time; // Update when the lerping started
                        _previous_view = _current_view;
                    }
      
                }
            }
        }

        /// <summary>
        /// Halving the elapsed time stretches the move to two seconds: 1 s after a view change t is
        /// 0.5, and at 2 s it reaches 1, after which _lerping clears. The three plane methods run
        /// every fixed step whatever _lerping says, since their ATTACHED and FROZEN branches do not
        /// depend on it.
        /// </summary>
        void FixedUpdate()
        {
            // Interpolate the plane positions
            float time_since_started = (Time.time - _time_started_lerping)/2.0f;
            PositionPlaneYZ(_current_view, time_since_started);
            PositionPlaneXZ(_current_view, time_since_started);
            PositionPlaneXY(_current_view, time_since_started);
            if(time_since_started >= 1.0f)
            {
                _lerping = false;
            }
        }
    }

}
