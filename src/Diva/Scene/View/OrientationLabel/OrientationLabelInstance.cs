/*
 * Keeps a text label on whichever face of a volume's surrounding box is being viewed, and fades it
 * out after each change. Setup copies the box's transform onto the root object, creates the label
 * from the prefab under it and places it on the front face. Update polls the viewed face each
 * frame. When the face changes, it calls ChangeOrientationLabelPosition to move, turn, rescale and
 * retitle the label, then restarts a two-second alpha fade. The label text comes from
 * GetOrientationLabel, which maps the viewed face through the volume's image orientation.
 */
using UnityEngine;
using Diva.Scene.View;
using UnityEngine.UI;
using Diva.Volume;

namespace Diva.Scene.View.OrientationLabel {
    public class OrientationLabelInstance : VRFunction
    {
        /// <summary>
        /// The label object made from the prefab; it is parented to the root in Setup and is the
        /// one placed on a box face.
        /// </summary>
        private GameObject _orientation_label;
        /// <summary>
        /// Component on the label that holds its Text. Its transform gets the face pose, and its
        /// text material gets the fade colour.
        /// </summary>
        private OrientationLabelScript _orientation_script;

        [Header("Orientation Specific")]
        public GameObject _oritentation_label_prefab;
        private Vector3 _orientation_label_scale = 0.01f * Vector3.one;

        /// <summary>
        /// Seconds since the viewed face last changed; Update keeps fading only while this is below
        /// _delay_time.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Face the label is on now. It starts as Front, so Setup places the label there, and
        /// Update compares against it to detect a change of face.
        /// </summary>
        private BoxFace _box_face = BoxFace.Front;
        /// <summary>
        /// Fade length in seconds: alpha falls linearly from 1 towards 0 over this time.
        /// </summary>
        private float _delay_time = 2;
        /// <summary>
        /// Colour written to the label material each fade step; RGB stays white and only alpha
        /// changes.
        /// </summary>
        private Color _text_color = Color.white;

        /// <summary>
        /// Copies the box's world scale, rotation and position onto the root, so the root's local
        /// unit cube lines up with the box. The ±0.5 face offsets in ChangeOrientationLabelPosition
        /// rely on this alignment.
        /// </summary>
        public override void Setup()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;

            // SetParent keeps the world transform by default, so the root stays aligned with the
            // box while moving under the box's parent.
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            _orientation_label = Object.Instantiate(_oritentation_label_prefab);
            _orientation_label.name = "Orientation Label";

            _orientation_label.transform.SetParent(_root_gameobject.transform);
            _orientation_label.transform.localScale = _orientation_label_scale;

            // ChangeOrientationLabelPosition works through _orientation_script, so it can only run
            // after this lookup.
            _orientation_script = _orientation_label.GetComponent<OrientationLabelScript>();
            _orientation_script.transform.localPosition = new Vector3(0, 0, -0.5f);
            // Overwrites the position, rotation and scale just set with the front face's pose and
            // sets the first text.
            ChangeOrientationLabelPosition(_box_face);

            // With ImageOrientation.None the whole label stays hidden.
            _root_gameobject.SetActive(_render_volume_info._volume_orientation != ImageOrientation.None);
        }
        /// <summary>
        /// Puts the root back on the box's current pose and parent, so any change to the box's
        /// transform since Setup is picked up when the function is enabled again.
        /// </summary>
        public override void Enable()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.localScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
        }
        public override void Disable() { }
        public override void Reset() { }

        /// <summary>
        /// Moves the label to the centre of the given face and rolls it in quarter turns to match
        /// how the box's parent is turned. It then undoes the box's non-uniform scale on the label
        /// and sets its text. Each case picks a rotation and the two box scale axes that the
        /// label's own x and y end up lying along.
        /// </summary>
        private void ChangeOrientationLabelPosition(BoxFace box_face)
        {
            Vector3 position = Vector3.one;
            Quaternion rotation = Quaternion.identity;
            Vector3 scale = Vector3.one;

            // eulerAngles lie in [0, 360). The four bins used below, [315, 360] or [0, 45), [45,
            // 135), [135, 225) and [225, 315), therefore cover every angle and round it to the
            // nearest quarter turn. Top, Bottom, Right and Left bin on the x angle; Front and Back
            // bin on the z angle.
            Vector3 euler = _render_volume_info._surrounding_box.parent.localRotation.eulerAngles;

            // Dividing by the box's world scale on the two axes the label spans cancels the scale
            // the root inherits, so the text keeps its proportions. For example, lossyScale (2, 1,
            // 4) on Front in the first bin gives scale (0.5, 1, 1), and after × 0.002 the label's
            // local scale is (0.001, 0.002, 0.002).
            Vector3 _true_scale = _render_volume_info._surrounding_box.lossyScale;

            switch (box_face)
            {
                case BoxFace.Top:
                    {
                        // Positions are in the root's local space, where ±0.5 on one axis is the
                        // centre of that box face.
                        position = new Vector3(0, 0.5f, 0);
                        if ((euler.x >= 315 && euler.x <= 360) || (euler.x >= 0 && euler.x < 45))
                        {
                            // In the near-level x bin, the sign of the parent's right vector
                            // against world up splits the case. It chooses a roll of 270 or 90
                            // degrees about the label's z, so the text turns the opposite way when
                            // the parent lies the other way round.
                            if (Vector3.Dot(_render_volume_info._surrounding_box.parent.right, Vector3.up) > 0)
                            {
                                rotation = Quaternion.Euler(90, 0, 270);
                                // After a quarter roll the label's x and y lie along the box's z
                                // and x, so those two scales are used in that order.
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.x, 1.0f);
                            }
                            else
                            {
                                rotation = Quaternion.Euler(90, 0, 90);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.x, 1.0f);
                            }
                        }
                        else if (euler.x >= 45 && euler.x < 135)
                        {
                            rotation = Quaternion.Euler(90, 0, 180);
                            // With no extra roll the label's x and y lie along the box's x and z,
                            // so the scales are not swapped.
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 135 && euler.x < 225)
                        {
                            rotation = Quaternion.Euler(90, 0, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 225 && euler.x < 315)
                        {
                            rotation = Quaternion.Euler(90, 0, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        break;
                    }
                case BoxFace.Bottom:
                    {
                        position = new Vector3(0, -0.5f, 0);
                        // Bottom mirrors Top with a 270 degree tilt instead of 90. Its x bins pair
                        // with different rolls, for example 180 in [225, 315) where Top uses 0.
                        if ((euler.x >= 315 && euler.x <= 360) || (euler.x >= 0 && euler.x < 45))
                        {
                            if (Vector3.Dot(_render_volume_info._surrounding_box.parent.right, Vector3.up) > 0)
                            {
                                rotation = Quaternion.Euler(270, 0, 270);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.x, 1.0f);
                            }
                            else
                            {
                                rotation = Quaternion.Euler(270, 0, 90);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.x, 1.0f);
                            }
                        }
                        else if (euler.x >= 45 && euler.x < 135)
                        {
                            rotation = Quaternion.Euler(270, 0, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 135 && euler.x < 225)
                        {
                            rotation = Quaternion.Euler(270, 0, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 225 && euler.x < 315)
                        {
                            rotation = Quaternion.Euler(270, 0, 180);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.z, 1.0f);
                        }
                        break;
                    }
                case BoxFace.Front:
                    {
                        position = new Vector3(0, 0, -0.5f);
                        // Front bins on the parent's z angle. In the 90 and 270 degree rolls the
                        // label's x and y lie along the box's y and x, so the divisors swap.
                        if ((euler.z >= 315 && euler.z <= 360) || (euler.z >= 0 && euler.z < 45))
                        {
                            rotation = Quaternion.Euler(0, 0, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.z >= 45 && euler.z < 135)
                        {
                            rotation = Quaternion.Euler(0, 0, 270);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.x, 1.0f);
                        }
                        else if (euler.z >= 135 && euler.z < 225)
                        {
                            rotation = Quaternion.Euler(0, 0, 180);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.z >= 225 && euler.z < 315)
                        {
                            rotation = Quaternion.Euler(0, 0, 90);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.x, 1.0f);
                        }
                            break;
                    }
                case BoxFace.Back:
                    {
                        position = new Vector3(0, 0, 0.5f);
                        // Back uses Front's bins with the label first turned 180 degrees about y
                        // to face outwards from +z. Its 90 and 270 degree rolls are paired with
                        // the opposite bins from Front.
                        if ((euler.z >= 315 && euler.z <= 360) || (euler.z >= 0 && euler.z < 45))
                        {
                            rotation = Quaternion.Euler(0, 180, 0);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.z >= 45 && euler.z < 135)
                        {
                            rotation = Quaternion.Euler(0, 180, 90);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.x, 1.0f);
                        }
                        else if (euler.z >= 135 && euler.z < 225)
                        {
                            rotation = Quaternion.Euler(0, 180, 180);
                            scale = new Vector3(1.0f / _true_scale.x, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.z >= 225 && euler.z < 315)
                        {
                            rotation = Quaternion.Euler(0, 180, 270);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.x, 1.0f);
                        }
                        break;
                    }
                case BoxFace.Right:
                    {
                        position = new Vector3(0.5f, 0, 0);
                        if ((euler.x >= 315 && euler.x <= 360) || (euler.x >= 0 && euler.x < 45))
                        {
                            // Right and Left split the near-level bin by the parent's up vector
                            // against world up. An upside-down parent adds a 180 degree roll so
                            // the text is not shown inverted.
                            if (Vector3.Dot(_render_volume_info._surrounding_box.parent.up, Vector3.up) > 0)
                            {
                                rotation = Quaternion.Euler(0, 270, 0);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                            }
                            else
                            {
                                rotation = Quaternion.Euler(0, 270, 180);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                            }
                        }
                        else if (euler.x >= 45 && euler.x < 135)
                        {
                            // In this bin the label's x and y lie along the box's y and z, so the
                            // divisors differ from the z-then-y order used in the other bins.
                            rotation = Quaternion.Euler(0, 270, 90);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 135 && euler.x < 225)
                        {
                            rotation = Quaternion.Euler(0, 270, 180);
                            scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.x >= 225 && euler.x < 315)
                        {
                            rotation = Quaternion.Euler(0, 270, 270);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.z, 1.0f);
                        }
                        break;
                    }
                case BoxFace.Left:
                    {
                        position = new Vector3(-0.5f, 0, 0);
                        // Left repeats Right's structure with the label turned 90 degrees about y
                        // instead of 270, and with its own roll for each x bin.
                        if ((euler.x >= 315 && euler.x <= 360) || (euler.x >= 0 && euler.x < 45))
                        {
                            if (Vector3.Dot(_render_volume_info._surrounding_box.parent.up, Vector3.up) > 0)
                            {
                                rotation = Quaternion.Euler(0, 90, 0);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                            }
                            else
                            {
                                rotation = Quaternion.Euler(0, 90, 180);
                                scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                            }
                        }
                        else if (euler.x >= 45 && euler.x < 135)
                        {
                            rotation = Quaternion.Euler(0, 90, 270);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.z, 1.0f);
                        }
                        else if (euler.x >= 135 && euler.x < 225)
                        {
                            rotation = Quaternion.Euler(0, 90, 0);
                            scale = new Vector3(1.0f / _true_scale.z, 1.0f / _true_scale.y, 1.0f);
                        }
                        else if (euler.x >= 225 && euler.x < 315)
                        {
                            rotation = Quaternion.Euler(0, 90, 90);
                            scale = new Vector3(1.0f / _true_scale.y, 1.0f / _true_scale.z, 1.0f);
                        }
                        break;
                    }
            }

            // Applies the chosen pose. The factor 0.002 shrinks the unit-based scale down to text
            // size, and the text is refreshed because the face name depends on the face.
            _orientation_script.transform.localPosition = position;
            _orientation_script.transform.localRotation = rotation;
            _orientation_script.transform.localScale = scale * 0.002f;
            _orientation_script._text.text = GetOrientationLabel(box_face, _render_volume_info._volume_orientation);
        }

        /// <summary>
        /// Returns the name of the BoxFace that the viewed face stands for under the volume's image
        /// orientation; for example, under PositiveZ, viewing Front shows "Bottom". With None the
        /// face's own name is returned. Positive and negative X share one table, as do positive and
        /// negative Y, while PositiveZ and NegativeZ each have their own. Any orientation or face
        /// not matched falls through to an empty string.
        /// </summary>
        private string GetOrientationLabel(BoxFace box_face, ImageOrientation image_orientation)
        {
            switch(_render_volume_info._volume_orientation)
            {
                case ImageOrientation.PositiveX: case ImageOrientation.NegativeX:
                    switch(box_face)
                    {
                        case BoxFace.Front: return BoxFace.Left.ToString();
                        case BoxFace.Back: return BoxFace.Right.ToString();
                        case BoxFace.Right: return BoxFace.Back.ToString();
                        case BoxFace.Left: return BoxFace.Front.ToString();
                        case BoxFace.Top: return BoxFace.Bottom.ToString();
                        case BoxFace.Bottom: return BoxFace.Top.ToString();
                    }
                    break;
                case ImageOrientation.PositiveY: case ImageOrientation.NegativeY:
                    switch (box_face)
                    {
                        case BoxFace.Front: return BoxFace.Front.ToString();
                        case BoxFace.Back: return BoxFace.Back.ToString();
                        case BoxFace.Right: return BoxFace.Left.ToString();
                        case BoxFace.Left: return BoxFace.Right.ToString();
                        case BoxFace.Top: return BoxFace.Bottom.ToString();
                        case BoxFace.Bottom: return BoxFace.Top.ToString();
                    }
                    break;
                case ImageOrientation.PositiveZ:
                    switch (box_face)
                    {
                        case BoxFace.Front: return BoxFace.Bottom.ToString();
                        case BoxFace.Back: return BoxFace.Top.ToString();
                        case BoxFace.Right: return BoxFace.Right.ToString();
                        case BoxFace.Left: return BoxFace.Left.ToString();
                        case BoxFace.Top: return BoxFace.Back.ToString();
                        case BoxFace.Bottom: return BoxFace.Front.ToString();
                    }
                    break;
                case ImageOrientation.NegativeZ:
                    switch (box_face)
                    {
                        case BoxFace.Front: return BoxFace.Top.ToString();
                        case BoxFace.Back: return BoxFace.Bottom.ToString();
                        case BoxFace.Right: return BoxFace.Left.ToString();
                        case BoxFace.Left: return BoxFace.Right.ToString();
                        case BoxFace.Top: return BoxFace.Back.ToString();
                        case BoxFace.Bottom: return BoxFace.Front.ToString();
                    }
                    break;
                case ImageOrientation.None: return box_face.ToString();
            }
            return "";
        }

        /// <summary>
        /// Polls the viewed face once per frame. A change moves the label and restarts the fade at
        /// full opacity. Otherwise alpha = 1 − timer / 2, so it is 0.5 one second after the change,
        /// and updates stop once the timer reaches _delay_time.
        /// </summary>
        void Update()
        {
            BoxFace box_face = _render_volume_info._box_interaction.GetViewingFace();
            if (_box_face != box_face)
            {
                // The new face is stored before repositioning so that later frames compare against
                // it and take the fade branch.
                _box_face = box_face;
                ChangeOrientationLabelPosition(_box_face);

                _timer = 0;
                // Resetting to opaque white is needed because the last fade left alpha near zero.
                _text_color = Color.white;                
                _orientation_script._text.material.SetColor(Constants.SHADER_ID_COLOR, _text_color);
            }
            else if(_timer < _delay_time)
            {
                _timer += Time.deltaTime;
                _text_color.a = 1 - (_timer / _delay_time);
                _orientation_script._text.material.SetColor(Constants.SHADER_ID_COLOR, _text_color);
            }
        }
    }
}
