/*
 * Shows three axis-aligned sampling planes through a bricked volume and moves them with a VR
 * controller. While the controller is inside the volume, Update turns its local position into a
 * brick index and an in-brick coordinate per axis. It pushes the coordinate to every panel's
 * material each frame and rebinds a panel's textures only when its brick on the moving axis
 * changes. While the controller is outside, Update watches which box corner is being viewed and
 * starts a two-second move, which FixedUpdate carries out by sliding each plane toward the faces
 * matching that corner.
 */
using UnityEngine;

namespace Diva.Scene.View.Sampler
{
    public class BasicSamplerInstance : VRFunction
    {
        /// <summary>
        /// Plane objects moved by the PositionPlane methods, each only along the axis its name
        /// leaves out: x for yz, y for xz, z for xy.
        /// </summary>
        [Header("Basic Sampler Specific")]
        public GameObject _sampler_yz;
        public GameObject _sampler_xz;
        public GameObject _sampler_xy;

        /// <summary>
        /// Gates the PositionPlane methods; Update sets it when the viewed corner changes, and
        /// FixedUpdate clears it once the two-second move is done.
        /// </summary>
        private bool _lerping = false;
        private float _time_started_lerping = 0.0f;

        /// <summary>
        /// Corner last reported while the controller was outside the volume; _previous_view only
        /// detects a change, so a move starts once per new corner rather than every frame.
        /// </summary>
        public BoxCorner _current_view = BoxCorner.None;
        private BoxCorner _previous_view = BoxCorner.None;

        /// <summary>
        /// Flat brick indices (z*xBricks*yBricks + y*xBricks + x); a value's position here is the
        /// index of its texture in _volume_textures, so both arrays must keep the same order.
        /// </summary>
        public uint[] _brick_indices;

        public Texture3D[] _volume_textures;
        /// <summary>
        /// Indexed by channel; when a brick is bound, entries 0 to _number_of_channels-1 are read,
        /// up to four.
        /// </summary>
        public Texture2D[] _transfer_function_textures;

        private Vector3 _controller_local_position;

        /// <summary>
        /// Matched by index: Update loops over each panels array's length and reads the instance
        /// array at the same index, so each instance array needs at least as many entries.
        /// </summary>
        public GameObject[] _yz_panels;
        public GameObject[] _xz_panels;
        public GameObject[] _xy_panels;
        public SampleYZInstance[] _yz_instance;
        public SampleXZInstance[] _xz_instance;
        public SampleXYInstance[] _xy_instance;

        /// <summary>
        /// One-voxel black texture from Start, bound to a panel whose brick is not found in
        /// _brick_indices.
        /// </summary>
        public Texture3D _blank_texture;

        public bool _freeze = false;
        private float _trigger_time = 0f;
        private bool _unfrozen = false;
        private float _unfrozen_time;

        /// <summary>
        /// Contrast stays within 0..5; the sensitivity divides raw input increments, see
        /// AdjustContrast.
        /// </summary>
        private float _contrast = 1.0f;
        private float _contrast_sensitivity = 500f;

        /// <summary>
        /// Apply uploads the black pixel to the GPU; SetPixels alone only changes the CPU-side
        /// copy.
        /// </summary>
        private void Start()
        {
            _blank_texture = new Texture3D(1, 1, 1, TextureFormat.R8, false);
            _blank_texture.SetPixels(new Color[] { Color.black });
            _blank_texture.Apply();
        }

        public override void Setup()
        {
            //do nothing because this function doesnt do anything on setup
        }

        /// <summary>
        /// Reparents the sampler root beside the volume's surrounding box so it moves with that
        /// box's parent. AdjustContrast(0) leaves the value unchanged but writes it into every
        /// panel material.
        /// </summary>
        public override void Enable()
        {
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
            _root_gameobject.SetActive(true);

            AdjustContrast(0.0f);
        }

        /// <summary>
        /// Moves the root back under this component and hides it, clearing the trigger and unfrozen
        /// state for the next Enable.
        /// </summary>
        public override void Disable()
        {
            _root_gameobject.transform.SetParent(transform);
            _root_gameobject.SetActive(false);

            _trigger_time = 0;
            _unfrozen = false;
        }

        public void FreezeToggle()
        {
            Debug.Log("Basic Sampler Freeze");
        }

        /// <summary>
        /// The increment is divided by _contrast_sensitivity before being added, then clamped: from
        /// 1.0, an increment of 250 gives 1.0 + 250/500 = 1.5, while 3000 gives 7.0, clamped to 5.
        /// Every instance in the three arrays needs its material set before this runs, including
        /// the call from Enable.
        /// </summary>
        public void AdjustContrast(float increment)
        {
            _contrast = Mathf.Clamp(_contrast + increment / _contrast_sensitivity, 0, 5);

            for (int i = 0; i < _xy_instance.Length; ++i)
            {
                _xy_instance[i]._material.SetFloat("_Contrast", _contrast);
            }

            for (int i = 0; i < _yz_instance.Length; ++i)
            {
                _yz_instance[i]._material.SetFloat("_Contrast", _contrast);
            }

            for (int i = 0; i < _xz_instance.Length; ++i)
            {
                _xz_instance[i]._material.SetFloat("_Contrast", _contrast);
            }
        }

        /// <summary>
        /// Moves the yz plane along local x only while _lerping: Right corners pull it toward 0,
        /// Left corners toward the box's x scale. Each call lerps from the plane's current x, not
        /// from where the move began, so the plane eases in; once t reaches 1, Mathf.Lerp clamps it
        /// and the plane lands exactly on the target. A corner with no case, such as None, leaves
        /// new_pos at Vector3.zero and puts the plane at the local origin.
        /// </summary>
        private void PositionPlaneYZ(BoxCorner pos, float time_since_started)
        {
            if (_lerping)
            {
                Vector3 scale = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 new_pos = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontTopLeft:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, scale.x, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomLeft:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, scale.x, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomRight:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopRight:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopLeft:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, scale.x, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomLeft:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, scale.x, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomRight:
                        new_pos = new Vector3(Mathf.Lerp(_sampler_yz.transform.localPosition.x, 0, time_since_started), _sampler_yz.transform.localPosition.y, _sampler_yz.transform.localPosition.z);
                        break;
                }
                _sampler_yz.transform.localPosition = new_pos;
            }
        }


        /// <summary>
        /// Same scheme on local y: Top corners move the xz plane toward 0, Bottom corners toward
        /// the box's y scale, and an unlisted corner sets Vector3.zero.
        /// </summary>
        private void PositionPlaneXZ(BoxCorner pos, float time_since_started)
        {
            if (_lerping)
            {
                Vector3 scale = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 new_pos = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontTopLeft:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomLeft:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, scale.y, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.FrontBottomRight:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, scale.y, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopRight:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackTopLeft:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, 0, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomLeft:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, scale.y, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                    case BoxCorner.BackBottomRight:
                        new_pos = new Vector3(_sampler_xz.transform.localPosition.x, Mathf.Lerp(_sampler_xz.transform.localPosition.y, scale.y, time_since_started), _sampler_xz.transform.localPosition.z);
                        break;
                }
                _sampler_xz.transform.localPosition = new_pos;
            }
        }

        /// <summary>
        /// Same scheme on local z: Front corners move the xy plane toward the box's z scale, Back
        /// corners toward 0, and an unlisted corner sets Vector3.zero.
        /// </summary>
        private void PositionPlaneXY(BoxCorner pos, float time_since_started)
        {
            if (_lerping)
            {
                Vector3 scale = _render_volume_info._surrounding_box.transform.localScale;
                Vector3 new_pos = Vector3.zero;
                switch (pos)
                {
                    case BoxCorner.FrontTopRight:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, scale.z, time_since_started));
                        break;
                    case BoxCorner.FrontTopLeft:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, scale.z, time_since_started));
                        break;
                    case BoxCorner.FrontBottomLeft:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, scale.z, time_since_started));
                        break;
                    case BoxCorner.FrontBottomRight:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, scale.z, time_since_started));
                        break;
                    case BoxCorner.BackTopRight:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackTopLeft:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackBottomLeft:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                    case BoxCorner.BackBottomRight:
                        new_pos = new Vector3(_sampler_xy.transform.localPosition.x, _sampler_xy.transform.localPosition.y, Mathf.Lerp(_sampler_xy.transform.localPosition.z, 0, time_since_started));
                        break;
                }
                _sampler_xy.transform.localPosition = new_pos;
            }
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Does nothing until volume textures exist and a master controller is found; it then
        /// branches on whether the controller is inside the volume.
        /// </summary>
        private void Update()
        {
            //check master controller and volume textures arent null
            if (_volume_textures != null && Globals.GetMasterController() != null)
            {
                // Read fresh each frame, so the shift and scaling below never accumulate across
                // frames.
                _controller_local_position = _render_volume_info._box_interaction._controller_local_position;
                if (_render_volume_info._box_interaction._controller_inside_volume)
                {
                    // Moves the origin from the box centre to its corner, so a -0.5..0.5 range
                    // becomes 0..1.
                    _controller_local_position += 0.5f * Vector3.one;//fix center local

                    //get scale per brick
                    Vector3 scale = new Vector3(_render_volume_info._surrounding_box.localScale.x / _render_volume_info._x_bricks, _render_volume_info._surrounding_box.localScale.y / _render_volume_info._y_bricks, _render_volume_info._surrounding_box.localScale.z / _render_volume_info._z_bricks);
                    // Worked x example with localScale.x 2 and 4 x bricks: local x 0.1 becomes 0.6
                    // after the shift and 0.3 after times 2/4. Then floor(0.3*4) = 1 gives brick
                    // 1, clamped into 0..3, and (0.3 - 1/4)*4 = 0.2 is the coordinate inside that
                    // brick.
                    _controller_local_position.Scale(scale);//scale local pos

                    //get brick indices
                    uint x_brick = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.x * _render_volume_info._x_bricks), 0f, (float)_render_volume_info._x_bricks - 1f);
                    // Clamping keeps an edge position from giving brick -1 or the brick count
                    // before the cast to uint.
                    uint y_brick = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.y * _render_volume_info._y_bricks), 0f, (float)_render_volume_info._y_bricks - 1f);
                    uint z_brick = (uint)Mathf.Clamp(Mathf.Floor(_controller_local_position.z * _render_volume_info._z_bricks), 0f, (float)_render_volume_info._z_bricks - 1f);

                    //get uvs
                    float x_uv = Mathf.Clamp01((_controller_local_position.x - ((float)x_brick / _render_volume_info._x_bricks)) * _render_volume_info._x_bricks);
                    // Offset from the brick's low face in brick widths, clamped so 0 is the low
                    // face and 1 the high face.
                    float y_uv = Mathf.Clamp01((_controller_local_position.y - ((float)y_brick / _render_volume_info._y_bricks)) * _render_volume_info._y_bricks);
                    float z_uv = Mathf.Clamp01((_controller_local_position.z - ((float)z_brick / _render_volume_info._z_bricks)) * _render_volume_info._z_bricks);

                    // Each yz panel keeps its own y and z brick and follows the controller in x,
                    // so the flat index is z*xBricks*yBricks + y*xBricks + x_brick. Array.IndexOf
                    // gives -1 when that brick is absent, and otherwise the position of its
                    // texture.
                    for (uint i = 0; i < _yz_panels.Length; ++i)
                    {
                        _yz_instance[i]._material.SetFloat("_XPosition", x_uv);
                        int flat_brick_index = System.Array.IndexOf<uint>(_brick_indices, (_yz_instance[i]._z_index * _render_volume_info._x_bricks * _render_volume_info._y_bricks) + (_yz_instance[i]._y_index * _render_volume_info._x_bricks) + x_brick);
                        // Textures are rebound only when the cached x brick differs. The cache is
                        // updated whether or not the brick was found, so a missing brick keeps the
                        // blank texture until x_brick changes.
                        if (_yz_instance[i]._x_brick != x_brick)
                        {
                            if (flat_brick_index >= 0)//is in range
                            {
                                _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[flat_brick_index]);
                                _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                // One channel binds only the first transfer texture, four bind all
                                // four; counts above four bind no more.
                                if (_render_volume_info._number_of_channels > 1)
                                {
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                }
                                if (_render_volume_info._number_of_channels > 2)
                                {
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                }
                                if (_render_volume_info._number_of_channels > 3)
                                {
                                    _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                }
                            }
                            else if(flat_brick_index < 0 || flat_brick_index >= _volume_textures.Length)//not in range
                            {
                                // Only the volume texture is swapped; the transfer textures keep
                                // what was bound before.
                                _yz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                            }
                            _yz_instance[i]._x_brick = x_brick;
                        }
                    }

                    // Same as the yz loop with y moving: x and z come from the panel, y from
                    // y_brick.
                    for (int i = 0; i < _xz_panels.Length; ++i)
                    {
                        _xz_instance[i]._material.SetFloat("_YPosition", y_uv);
                        int flat_brick_index = System.Array.IndexOf<uint>(_brick_indices, (_xz_instance[i]._z_index * _render_volume_info._x_bricks * _render_volume_info._y_bricks) + (y_brick * _render_volume_info._x_bricks) + _xz_instance[i]._x_index);
                        if (_xz_instance[i]._y_brick != y_brick)
                        {
                            if (flat_brick_index >= 0)//is in range
                            {
                                _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[flat_brick_index]);
                                _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                if (_render_volume_info._number_of_channels > 1)
                                {
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                }
                                if (_render_volume_info._number_of_channels > 2)
                                {
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                }
                                if (_render_volume_info._number_of_channels > 3)
                                {
                                    _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                }
                            }
                            else if(flat_brick_index < 0 || flat_brick_index >= _volume_textures.Length)//not in range
                            {
                                _xz_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                            }
                            _xz_instance[i]._y_brick = y_brick;
                        }
                    }

                    // Same with z moving: the flat index uses z_brick with the panel's x and y.
                    for (int i = 0; i < _xy_panels.Length; ++i)
                    {
                        _xy_instance[i]._material.SetFloat("_ZPosition", z_uv);
                        int flat_brick_index = System.Array.IndexOf<uint>(_brick_indices, (z_brick * _render_volume_info._x_bricks * _render_volume_info._y_bricks) + (_xy_instance[i]._y_index * _render_volume_info._x_bricks) + _xy_instance[i]._x_index);
                        if (_xy_instance[i]._z_brick != z_brick)
                        {
                            if (flat_brick_index >= 0)//is in range
                            {
                                _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _volume_textures[flat_brick_index]);
                                _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, _transfer_function_textures[0]);
                                if (_render_volume_info._number_of_channels > 1)
                                {
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, _transfer_function_textures[1]);
                                }
                                if (_render_volume_info._number_of_channels > 2)
                                {
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, _transfer_function_textures[2]);
                                }
                                if (_render_volume_info._number_of_channels > 3)
                                {
                                    _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, _transfer_function_textures[3]);
                                }
                            }
                            else if (flat_brick_index < 0 || flat_brick_index >= _volume_textures.Length)//not in range
                            {
                                _xy_instance[i]._material.SetTexture(Constants.SHADER_ID_VOLUME_TEX, _blank_texture);
                            }
                            _xy_instance[i]._z_brick = z_brick;
                        }
                    }
                }
                else//if outside of brain volume
                {
                    // Polled every frame while outside; only a change of corner restarts the move,
                    // so staying on one corner lets the current move finish.
                    _current_view = _render_volume_info._box_interaction.GetViewingCorner();
                    if (_previous_view != _current_view)
                    {
                        _lerping = true; //start lerping positions
                        // Restarting the time mid-move restarts the two-second timing from the
                        // planes' current positions.
                        _time_started_lerping = Time.time;
                        _previous_view = _current_view;
                    }
                }
            }
        }

        /// <summary>
        /// Dividing elapsed time by 2 makes t reach 1 two seconds after the move began, so 0.5 s in
        /// gives t = 0.25. The planes are positioned before _lerping is cleared, so the step where
        /// t first reaches 1 still snaps them onto their targets.
        /// </summary>
        private void FixedUpdate()
        {
            float lerp_time = (Time.time - _time_started_lerping) / 2f;
            PositionPlaneYZ(_current_view, lerp_time);
            PositionPlaneXZ(_current_view, lerp_time);
            PositionPlaneXY(_current_view, lerp_time);
            if (lerp_time >= 1.0f)
            {
                _lerping = false; //stop lerping
            }
        }
    }
}
