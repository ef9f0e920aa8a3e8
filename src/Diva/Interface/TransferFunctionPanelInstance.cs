/*
 * Drives a one-dimensional transfer function editor panel for one volume channel, turning pointer
 * and control input into events and drawing the state it is handed back. Initialize builds the
 * textures and two pools of sixteen emission and absorption handles, and wires the handle, picker,
 * slider and lock callbacks to private handlers. Each handler converts pixel positions into
 * transfer function coordinates and raises an event tagged with the current channel; it does not
 * change the curves itself. The owner then calls EditTransferFunction or
 * EditTransferFunctionWithHistogram, which repositions the pooled handles, repaints the emission
 * strip and absorption material, and refreshes the color picker or lock sampling. The lock
 * settings panel, the lock toggle and the spline toggle gate one another, so opening, closing and
 * curve changes must keep their interactable states consistent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Diva.Events;
using Diva.Utilities;
using Diva.Volume;

namespace Diva.Interface
{
    public class TransferFunctionPanelInstance : AnnotationPanel, IPointerExitHandler
    {
        [Header("Main Components")]
        public RawImage _absorption_image;
        public RectTransform _absorption_points_parent;
        public RawImage _emission_image;
        public RawImage _histogram_image;

        /// <summary>
        /// The color picker edits whichever emission point is highlighted, the colormap picker
        /// replaces the whole strip, and the slider sets the channel alpha.
        /// </summary>
        [Header("Additional Components")]
        public HSVColorPicker _hsv_color_picker;
        public ColormapPicker _colormap_picker;
        public Slider _alpha_slider;
        public AbsorptionCurveTypeInstance _absorption_curve_type;
        /// <summary>
        /// While these lock settings are shown, emission handles stay hidden and
        /// InitializeEmissionPoints only records the points it is given.
        /// </summary>
        public TransferFunctionWidget.LockSettingsInstance _lock_settings;
        public Toggle _lock_toggle;

        // Emission Control Textures
        private Texture2D _emission_texture;

        // Histogram Texture
        private Texture2D _histogram_texture;

        // Prefabs for the positioning of emission and absorption points
        [Header("Emission Prefabs")]
        public GameObject _absorption_point_prefab;
        public GameObject _emission_point_prefab;
        public Material _absorption_material;

        // Game control of points
        public List<GameObject> _emission_points;
        /// <summary>
        /// Pool of sixteen handles created once in Initialize; items are shown or hidden, never
        /// added or removed, so a curve can show at most sixteen points.
        /// </summary>
        public List<TransferFunctionWidget.EmissionPointController> _emission_point_scripts;

        public List<GameObject> _absorption_points;
        public List<TransferFunctionWidget.AbsorptionPointController> _absorption_point_scripts;

        // Margin of error used to update the white point
        public static readonly float _margin = 10.0f;
        private bool _initialized;

        // Channel
        private uint _channel;

        // Current emission point
        private uint _current_emission_point;

        // The emission points last given, laid out again when the lock settings close
        private int _number_of_emission_points;
        /// <summary>
        /// Kept so OnLockSettingsClose can lay the emission handles out again after they were
        /// hidden while the lock settings were open.
        /// </summary>
        private TransferControlPoint[] _emission_control_points;


        #region Event Handlers
        /// <summary>
        /// Every event except the mouse-leave and channel-change events carries the current channel
        /// as its first argument, so listeners can tell which channel's curve to change.
        /// </summary>
        public event NoParametersEventHandler OnTransferFunctionMouseLeave;
        public event UintFloatEventHandler OnTransferFunctionChannelAlphaChange;
        public event UintEventHandler OnTransferFunctionChannelChange;
        public event UintColorIntEnumEventHandler OnTransferFunctionEmissionPointAddition;
        public event UintUintIntEnumEventHandler OnTransferFunctionEmissionPointChange;
        public event UintUintColorEnumEventHandler OnTransferFunctionEmissionPointColorChange;
        public event UintUintFloatEnumEventHandler OnTransferFunctionEmissionPointOpacityChange;
        public event UintColorsEnumEventHandler OnTransferFunctionColormapChange;
        public event UintUintEventHandler OnTransferFunctionEmissionPointDeletion;
        public event UintFloatIntEventHandler OnTransferFunctionAbsorptionPointAddition;
        public event UintUintFloatIntEventHandler OnTransferFunctionAbsorptionPointChange;
        public event UintUintEventHandler OnTransferFunctionAbsorptionPointDeletion;
        public event UintUintFloatBoolEventHandler OnTransferFunctionAbsorptionPointParameterChange;
        public event UintEnumEventHandler OnTransferFunctionChangeAbsorptionCurve;
        public event UintBoolEventHandler OnTransferFunctionLockInitialization;
        public event UintTexture2DFloatFloatEventHandler OnTransferFunctionLockSamplingChange;
        public event UintEventHandler OnTransferFunctionLockEmissionPointColorChange;

        #endregion Event Handlers


        /// <summary>
        /// Must run before any Edit call, because the handle pools, textures and absorption
        /// material it sets up are used by every other method.
        /// </summary>
        public override void Initialize()
        {
            _widget_type = WidgetType.Channel1;
            // The emission strip is one pixel tall and one column per transfer function entry, so
            // column x holds the color at iso value x.
            _panel_size = new Vector2(700.0f, 380.0f);

            // Set textures
            _emission_texture = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, 1);
            _emission_texture.wrapMode = TextureWrapMode.Clamp;
            _emission_image.texture = _emission_texture;

            // Initialize histogram texture
            int histogram_width = Constants.TRANSFER_FUNCTION_WIDTH, histogram_height = Constants.TRANSFER_FUNCTION_HEIGHT / 2;
            _histogram_texture = new Texture2D(histogram_width, histogram_height);
            _histogram_texture.wrapMode = TextureWrapMode.Clamp;
            // Point filtering keeps each histogram column a sharp bar instead of blending it into
            // its neighbours.
            _histogram_texture.filterMode = FilterMode.Point;

            _histogram_image.texture = _histogram_texture;

            // Initialize the lock settings
            _lock_settings.Initialize();

            // Set event handler for lock toggle button
            TransferFunctionWidget.LockController lock_controller =
                (TransferFunctionWidget.LockController)_lock_toggle.GetComponent(typeof(TransferFunctionWidget.LockController));
            lock_controller.OnOpenSettings += OnLockSettingsOpen;
            lock_controller.OnInitialize += InitializeLock;

            // Add the corresponding event listeners to these variables
            _lock_settings._right_slider.onValueChanged.AddListener(delegate { UpdateLockSampling(true); });
            _lock_settings._left_slider.onValueChanged.AddListener(delegate { UpdateLockSampling(false); });
            _lock_settings._exit_toggle.onValueChanged.AddListener(delegate { OnLockSettingsClose(); });
            _lock_settings.gameObject.SetActive(false);

            // Add the corresponding event listeners for the absorption toggles
            _absorption_curve_type._spline_curve.onValueChanged.AddListener
                (delegate { ChangeAbsorptionCurve(AbsorptionCurveType.Spline, _lock_settings.isActiveAndEnabled); });

            _absorption_curve_type._gmm_curve.onValueChanged.AddListener
                (delegate { ChangeAbsorptionCurve(AbsorptionCurveType.GaussianMixtureModel, _lock_settings.isActiveAndEnabled); });

            _absorption_curve_type._asym_gmm_curve.onValueChanged.AddListener
                (delegate { ChangeAbsorptionCurve(AbsorptionCurveType.AsymmetricGaussianMixtureModel, _lock_settings.isActiveAndEnabled); });

            // Initialize transfer function control points
            _emission_points = new List<GameObject>();
            _emission_point_scripts = new List<TransferFunctionWidget.EmissionPointController>();

            GameObject point;
            TransferFunctionWidget.EmissionPointController point_controller;
            TransferFunctionWidget.AbsorptionPointController absorption_point_controller;

            // Emission handles are parented to the emission image so their local x is a distance
            // across the strip, which every pixel-to-column conversion relies on.
            for (int i = 0; i < 16; i++)
            {
                // All points are going to be part of the emission image child
                // so set the paren as it
                point = Instantiate(_emission_point_prefab);
                RectTransform rect_transform = (RectTransform)point.GetComponent(typeof(RectTransform));
                rect_transform.SetParent(_emission_image.rectTransform);
                // Reset local position so it doesn't mess with position calculation
                rect_transform.localPosition = new Vector3(0, 0);
                point.SetActive(false);

                // Point controller
                point_controller = point.GetComponent<TransferFunctionWidget.EmissionPointController>();
                point_controller.OnEmissionPointSelection += DisplayColor;
                point_controller.OnEmissionPointDrag += OnEmissionPointDrag;
                point_controller.OnEmissionPointDeletion += RemoveEmissionPoint;
                // For scroll
                point_controller.OnEmissionScroll += OnEmissionScroll;

                // Add point to point collection
                _emission_points.Add(point);
                _emission_point_scripts.Add(point_controller);
            }

            // Emission curve controller
            TransferFunctionWidget.EmissionCurveController emission_control =
                (TransferFunctionWidget.EmissionCurveController)_emission_image.GetComponent(typeof(TransferFunctionWidget.EmissionCurveController));
            emission_control.OnAddPoint += AddEmissionPoint;

            // Initialize absorption control points
            _absorption_points = new List<GameObject>();
            _absorption_point_scripts = new List<TransferFunctionWidget.AbsorptionPointController>();

            // Absorption handles start hidden at height _margin under the absorption parent;
            // InitializeAbsorptionPoints later moves the ones in use.
            for (int i = 0; i < 16; i++)
            {
                // All points are going to be part of the absorption points parent
                // so set the paren as it
                point = Instantiate(_absorption_point_prefab);
                RectTransform rect_transform = (RectTransform)point.GetComponent(typeof(RectTransform));
                rect_transform.SetParent(_absorption_points_parent);
                // Reset local position so it doesn't mess with position calculation
                rect_transform.localPosition = new Vector3(0, _margin);
                point.SetActive(false);

                // Point controller
                absorption_point_controller = (TransferFunctionWidget.AbsorptionPointController)point.GetComponent(typeof(TransferFunctionWidget.AbsorptionPointController));
                absorption_point_controller.OnPointDrag += OnAbsorptionPointDrag;
                absorption_point_controller.OnPointDeletion += RemoveAbsorptionPoint;
                // For scroll
                absorption_point_controller.OnPointScroll += OnAbsorptionPointScroll;

                // Add point to point collection
                _absorption_points.Add(point);
                _absorption_point_scripts.Add(absorption_point_controller);
            }

            // Get material for absorption curve
            _absorption_material = _absorption_image.material;

            // Absorption curve controller
            TransferFunctionWidget.AbsorptionCurveController absorption_control =
               (TransferFunctionWidget.AbsorptionCurveController)_absorption_points_parent.GetComponent(typeof(TransferFunctionWidget.AbsorptionCurveController));
            absorption_control.OnAddPoint += AddAbsorptionPoint;


            _hsv_color_picker.OnColorChange += UpdateEmissionPoint;
            _colormap_picker.OnColormapChange += UpdateColormap;
            _alpha_slider.onValueChanged.AddListener(delegate { UpdateChannelAlpha(); });

            // Starts on index 1 because point 0 is the fixed left end, which
            // InitializeEmissionPoints makes non-draggable.
            _current_emission_point = 1;
        }

        /// <summary>
        /// Always true, so the panel never reports that it lacks data.
        /// </summary>
        public override bool DataExists()
        {
            return true;
        }


        public override void UpdateData(object data)
        {
            // New data only hides the panel; the curves are refreshed through the Edit methods
            // instead.
            ClearAnnotations(false);
        }


        public override void ClearAnnotations(bool deactivate)
        {
            // The deactivate flag is ignored; the panel is hidden in every case.
            this.gameObject.SetActive(false);
        }

        #region Transfer Function

        // Initialize transfer function
        public void InitializeTransferFunction(int number_of_emission_points, TransferControlPoint[] emission_control_points,
                                               int number_of_absorption_points, TransferControlPoint[] absorption_control_points,
                                               ColorArray color_array, float[] absorption_points, float alpha)
        {
            if (_initialized)
            {
                // Initialize emission control points
                InitializeEmissionPoints(number_of_emission_points, emission_control_points);

                // Initialize absorption control points
                InitializeAbsorptionPoints(number_of_absorption_points, absorption_control_points);

                // Initialize alpha
                _alpha_slider.value = alpha;

                // Render emission
                RenderEmissionFunction(color_array);

                // Render absorption
                RenderAbsorptionFunction(absorption_points);
            }
            else
            {
                // Initializing widget for the first time
                // Need to wait for the Widget to be activated
                if (gameObject.activeSelf)
                {
                    // _initialized is set only when this coroutine finishes, so repeated calls
                    // before then each start their own deferred application.
                    IEnumerator wait_for_render = Wait(number_of_emission_points, emission_control_points,
                                                       number_of_absorption_points, absorption_control_points,
                                                       color_array, absorption_points, alpha);
                    StartCoroutine(wait_for_render);
                }
            }
        }


        // Initialize transfer function
        IEnumerator Wait(int number_of_emission_points, TransferControlPoint[] emission_control_points,
                         int number_of_absorption_points, TransferControlPoint[] absorption_control_points,
                         ColorArray color_array, float[] absorption_points, float alpha)
        {
            // Waiting until the end of the frame lets the rect sizes read by the point layout
            // methods be valid before positions are derived from them.
            yield return new WaitForEndOfFrame();

            // Initialize emission control points
            InitializeEmissionPoints(number_of_emission_points, emission_control_points);

            // Initialize absorption control points
            InitializeAbsorptionPoints(number_of_absorption_points, absorption_control_points);

            // Initialize alpha
            _alpha_slider.value = alpha;

            // Render emission
            RenderEmissionFunction(color_array);

            // Render absorption
            RenderAbsorptionFunction(absorption_points);

            // Set initialized boolean as true
            _initialized = true;
        }


        //  Initialize emission points
        private void InitializeEmissionPoints(int number_of_points, TransferControlPoint[] points)
        {
            // Stored before the lock check so the state is still captured while the lock settings
            // are open and can be replayed when they close.
            _number_of_emission_points = number_of_points;
            _emission_control_points = points;

            // If lock widget is active, do not do anything
            // Already should be set
            if (_lock_settings.isActiveAndEnabled)
            {
                return;
            }

            // First disable points
            DisablePoints(_emission_points);

            // number_of_points must be at least 2 and at most 16 (the pool size), and points must
            // have that many entries, or the indexing below goes out of range.
            float width = _emission_image.rectTransform.rect.width;
            GameObject point = _emission_points[0];
            TransferFunctionWidget.EmissionPointController point_controller = _emission_point_scripts[0];
            // All handles sit halfway up the strip; only their x carries meaning.
            float y = point.transform.parent.gameObject.GetComponent<RectTransform>().rect.height / 2.0f;
            float[] x_values = new float[points.Length];
            float x;

            // First convert the x values
            for (int i = 0; i < points.Length; i++)
            {
                // Neighbour limits use iso/256 times width, for example iso 64 on a 512-wide strip
                // gives a limit of 128.
                x_values[i] = (points[i]._iso_value / 256.0f) * width;
            }

            // Set first point
            x = 0;

            // Initialize controller
            InitializeEmissionPoint(point_controller, new Vector2(x, y), 0, 0, 0, false);

            point.SetActive(true);

            // Set points
            for (int i = 1; i < number_of_points - 1; i++)
            {
                point_controller = _emission_point_scripts[i];
                point = _emission_points[i];

                // Compute relative position
                x = ComputeHorizontalRelativePosition(points[i]._iso_value, width);

                // Set point values
                InitializeEmissionPoint(point_controller, new Vector2(x, y), (uint)i, x_values[i - 1], x_values[i + 1], true);

                point.SetActive(true);
            }

            // Set last point
            point = _emission_points[number_of_points - 1];
            point_controller = _emission_point_scripts[number_of_points - 1];

            // The last handle is placed at the full transfer function width, which maps to the
            // right edge of the strip, and is not draggable.
            x = ComputeHorizontalRelativePosition(Constants.TRANSFER_FUNCTION_WIDTH, width);

            // With only two points the loop above is skipped and this handle's left limit is
            // x_values[0], the first point.
            InitializeEmissionPoint(point_controller, new Vector2(x, y), (uint)(number_of_points - 1),
                                    x_values[number_of_points - 2], width, false);

            point.SetActive(true);
        }


        // Initialize point
        private void InitializeEmissionPoint(TransferFunctionWidget.EmissionPointController c, Vector2 position,
                                             uint point_index, float min_x, float max_x, bool draggable)
        {
            // Set point position
            ((RectTransform)c.gameObject.GetComponent(typeof(RectTransform))).localPosition = position;

            // Set parameters and limits
            c._point_index = point_index;
            c._min_x = min_x;
            c._max_x = max_x;
            c._draggable = draggable;
        }


        // Initialize absorption points
        private void InitializeAbsorptionPoints(int number_of_points, TransferControlPoint[] points)
        {
            // First disable points
            DisablePoints(_absorption_points);

            // Now set the points as needed
            float widget_width = _absorption_points_parent.rect.width;
            float widget_height = _absorption_points_parent.rect.height;
            float[] x_values = new float[points.Length];
            GameObject point;

            RectTransform rect_transform;

            float x, y;

            // First convert the x values
            for (int i = 0; i < points.Length; i++)
            {
                x_values[i] = (points[i]._iso_value / 256.0f) * widget_width;
            }

            // Set first point
            point = _absorption_points[0];

            // Set position
            x = ComputeHorizontalRelativePosition(points[0]._iso_value, widget_width);
            // The point's alpha sets its height, so an alpha of 0.5 in a 200-tall area places it
            // at y = 100.
            y = ComputeVerticalRelativePosition(points[0]._color.w, widget_height);

            // Set limits
            _absorption_point_scripts[0]._min_x = 0;
            // The left end may move from 0 up to the next point, so points cannot cross.
            _absorption_point_scripts[0]._max_x = x_values[1];
            _absorption_point_scripts[0]._point_index = 0;

            point.SetActive(true);

            // Set transform values
            ((RectTransform)point.GetComponent(typeof(RectTransform))).localPosition = new Vector3(x, y, 0);

            // Set points
            for (int i = 1; i < number_of_points - 1; i++)
            {
                point = _absorption_points[i];
                rect_transform = (RectTransform)point.GetComponent(typeof(RectTransform));

                // Compute absolute position
                x = ComputeHorizontalRelativePosition(points[i]._iso_value, widget_width);
                y = ComputeVerticalRelativePosition(points[i]._color.w, widget_height);

                // Set limits
                _absorption_point_scripts[i]._min_x = x_values[i - 1];
                _absorption_point_scripts[i]._max_x = x_values[i + 1];
                _absorption_point_scripts[i]._point_index = (uint)i;

                point.SetActive(true);

                // Set transform values
                rect_transform.localPosition = new Vector3(x, y, 0);
            }

            // Set last point
            point = _absorption_points[number_of_points - 1];
            rect_transform = (RectTransform)point.GetComponent(typeof(RectTransform));

            x = ComputeHorizontalRelativePosition(points[number_of_points - 1]._iso_value, widget_width);
            y = ComputeVerticalRelativePosition(points[number_of_points - 1]._color.w, widget_height);

            // Set limits
            _absorption_point_scripts[number_of_points - 1]._min_x = x_values[number_of_points - 2];
            // The right end may move up to the full width of the area.
            _absorption_point_scripts[number_of_points - 1]._max_x = widget_width;
            _absorption_point_scripts[number_of_points - 1]._point_index = (uint)(number_of_points - 1);

            point.SetActive(true);

            // Set transform values
            rect_transform.localPosition = new Vector3(x, y, 0);
        }


        // Compute horizontal relative position
        private static float ComputeHorizontalRelativePosition(int x_value, float widget_width)
        {
            return ((float)x_value / (float)Constants.TRANSFER_FUNCTION_WIDTH) * widget_width;
        }


        // Compute vertical relative position
        public static float ComputeVerticalRelativePosition(float y_value, float widget_height)
        {
            return y_value * widget_height;
        }


        // Pointer exit
        public void OnPointerExit(PointerEventData eventData)
        {
            OnTransferFunctionMouseLeave?.Invoke();
        }


        // Disable points
        private void DisablePoints(List<GameObject> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                points[i].SetActive(false);
            }
        }


        // Render emission function
        private void RenderEmissionFunction(ColorArray color_array)
        {
            // SetPixels needs exactly width times height colors; entries beyond color_array's
            // length stay at default (0,0,0,0), and a longer color_array would throw inside the
            // loop.
            var colors = new Color[Constants.TRANSFER_FUNCTION_WIDTH];

            for (int i = 0; i < color_array.colors.Length; i++)
            {
                colors[i] = color_array.colors[i];
                colors[i].a = 1f;
            }

            _emission_texture.SetPixels(colors);
            _emission_texture.Apply();
        }


        // Render absorption function
        private void RenderAbsorptionFunction(float[] absorption_points)
        {
            // The array is handed straight to the shader property _Points; its layout must match
            // what the absorption shader reads.
            _absorption_material.SetFloatArray("_Points", absorption_points);
        }


        // Change the absorption curve
        private void ChangeAbsorptionCurve(AbsorptionCurveType curve_type, bool isLockSettingsActive)
        {
            // Invoke event
            OnTransferFunctionChangeAbsorptionCurve?.Invoke(_channel, curve_type);

            // Now, disable certain parameters
            // If spline, the lock cannot be used
            if (curve_type == AbsorptionCurveType.Spline)
            {
                _lock_toggle.interactable = false;
                _lock_toggle.isOn = false;
            }
            else
            {
                // Keeps the lock toggle disabled while its settings panel is showing, so the lock
                // cannot be reopened on top of itself.
                _lock_toggle.interactable = isLockSettingsActive ? false : true;
            }
        }


        // Drag point
        private void OnEmissionPointDrag(uint point_index, float x, float y)
        {
            // Converts the handle's x in pixels into a transfer function column; for example x =
            // 128 on a 512-wide strip gives a quarter of TRANSFER_FUNCTION_WIDTH. The y value is
            // ignored.
            OnTransferFunctionEmissionPointChange?.Invoke(_channel, point_index,
                                               (int)((x / _emission_image.rectTransform.rect.width) * Constants.TRANSFER_FUNCTION_WIDTH),
                                               TransferFunctionType.OneDimensional);
        }


        // Scroll point
        private void OnEmissionScroll(uint point_index, float scroll_delta, bool left_side)
        {
        }


        // Change point
        private void OnAbsorptionPointDrag(uint point_index, float x, float y)
        {
            // Height becomes an opacity fraction and x becomes an index on a 256 scale; for
            // example y = 50 in a 200-tall image gives 0.25.
            OnTransferFunctionAbsorptionPointChange?.Invoke(_channel, point_index, (y / _absorption_image.rectTransform.rect.height),
                                                             (int)((x / _absorption_image.rectTransform.rect.width) * 256.0f));
        }
        
        // Scroll absorption point
        private void OnAbsorptionPointScroll(uint point_index, float delta, bool left_side)
        {
            // Passes the scroll amount and side on unchanged, so the listener decides how they
            // reshape the curve.
            OnTransferFunctionAbsorptionPointParameterChange?.Invoke(_channel, point_index, delta, left_side);
        }


        // Remove point
        private void RemoveEmissionPoint(uint point_index)
        {
            OnTransferFunctionEmissionPointDeletion?.Invoke(_channel, point_index);
        }


        // Display color
        private void DisplayColor(uint point_index)
        {
            // Before anything set the previous color to none
            ((Image)_emission_points[(int) _current_emission_point].GetComponent(typeof(Image))).color = Color.white;

            // Now set new current emission point
            ((Image)_emission_points[(int) point_index].GetComponent(typeof(Image))).color = Color.gray;
            _current_emission_point = point_index;

            // The pixel position to sample from is emission_texture[x, 0], where x is the
            // point's x position
            int pixel = (int)((((RectTransform)_emission_points[(int)point_index].GetComponent(typeof(RectTransform))).localPosition.x /
                               _emission_image.rectTransform.rect.width) * _emission_texture.width);

            // Any index of 256 or more is clamped to 255.
            if (pixel >= 256)
            {
                pixel = 255;
            }

            Color color = _emission_texture.GetPixel(pixel, 0);

            _hsv_color_picker.gameObject.SetActive(true);
            // Setting the picker's color may raise OnColorChange, which UpdateEmissionPoint turns
            // into a color event for this point.
            _hsv_color_picker.SetColor(color);
        }


        // Add emission point
        private void AddEmissionPoint(float relative_x, float relative_y)
        {
            // Retrieve color
            int x = (int)((relative_x / _emission_image.rectTransform.rect.width) * _emission_texture.width);
            // The column is truncated; for example a click at x = 100 on a 512-wide strip with a
            // 256-wide texture reads column 50.
            Color color = _emission_texture.GetPixel(x, 0);

            _hsv_color_picker.gameObject.SetActive(true);

            // Invoke addition too
            OnTransferFunctionEmissionPointAddition?.Invoke(_channel, color, x, TransferFunctionType.OneDimensional);
        }


        // Add absorption point
        private void AddAbsorptionPoint(float x, float y)
        {
            // The position is only scaled when something listens; the same null check is repeated
            // by the conditional invoke.
            if (OnTransferFunctionAbsorptionPointAddition != null)
            {
                // Scale point to values depending on the height
                int relative_x = (int)((x / _absorption_image.rectTransform.rect.width) * _histogram_texture.width);
                float relative_y = y / _absorption_image.rectTransform.rect.height;

                OnTransferFunctionAbsorptionPointAddition?.Invoke(_channel, relative_y, relative_x);
            }
        }


        // Remove point
        private void RemoveAbsorptionPoint(uint point_index)
        {
            OnTransferFunctionAbsorptionPointDeletion?.Invoke(_channel, point_index);
        }


        // Initialize lock
        private void InitializeLock()
        {
            OnTransferFunctionLockInitialization?.Invoke(_channel, _lock_toggle.GetComponent<Toggle>().isOn);

            // Spline curve is not available while locked
            if (_lock_toggle.GetComponent<Toggle>().isOn)
            {
                _absorption_curve_type._spline_curve.interactable = false;
            }
            else
            {
                _absorption_curve_type._spline_curve.interactable = true;
            }
        }


        // Lock settings open
        private void OnLockSettingsOpen()
        {
            // A disabled lock toggle means a spline curve is selected or the settings are already
            // open, so nothing is opened.
            if (_lock_toggle.IsInteractable())
            {
                // Activate lock settings
                _lock_settings.gameObject.SetActive(true);

                // Other transfer function settings if needed
                _lock_toggle.interactable = false;
                _absorption_curve_type._spline_curve.interactable = false;
                _hsv_color_picker.gameObject.SetActive(false);

                // Reset the points
                DisablePoints(_emission_points);

                // Sends an initial sampling request immediately, using the right slider as the one
                // that moved.
                UpdateLockSampling(true);
            }
        }


        // Set lock toggle
        public void SetLockToggle(bool status)
        {
            if (!_lock_settings.isActiveAndEnabled)
            {
                if (_absorption_curve_type._spline_curve.isOn)
                {
                    _absorption_curve_type._spline_curve.interactable = true;
                    _lock_toggle.interactable = false;
                    _lock_toggle.isOn = false;
                }
                else
                {
                    _absorption_curve_type._spline_curve.interactable = !status;
                    _lock_toggle.interactable = true;
                    _lock_toggle.isOn = status;
                }
            }
        }


        // Lock settings close
        private void OnLockSettingsClose()
        {
            // Deactivation must come before InitializeEmissionPoints, which returns early while
            // the lock settings are still active and enabled.
            _lock_settings.gameObject.SetActive(false);

            _lock_toggle.interactable = true;
            _hsv_color_picker.gameObject.SetActive(true);

            // Replays the last emission points received, restoring the handles hidden when the
            // settings opened.
            InitializeEmissionPoints(_number_of_emission_points, _emission_control_points);

            if (_lock_toggle.GetComponent<Toggle>().isOn)
            {
                // With the lock still on, the listener is asked to recolor the emission points;
                // the spline toggle stays disabled.
                OnTransferFunctionLockEmissionPointColorChange?.Invoke(_channel);
            }
            else
            {
                _absorption_curve_type._spline_curve.interactable = true;
            }
        }


        // Update lock sampling
        private void UpdateLockSampling(bool isRight)
        {
            if (OnTransferFunctionLockSamplingChange != null)
            {
                _lock_settings.InterconnectLockSliders(isRight);

                // The emission texture itself is passed, so the listener can sample colors from
                // the strip at the slider positions.
                OnTransferFunctionLockSamplingChange.Invoke(_channel, _emission_texture,
                    _lock_settings._right_slider.value, _lock_settings._left_slider.value);
            }
        }


        // Edit transfer function
        public void EditTransferFunction(uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points,
                                         int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors,
                                         float[] absorption_points, float alpha)
        {
            // Call set panel components
            SetTransferFunctionWidgets();

            // Set channel
            _channel = channel;

            // First, set the current emission point as a point (i.e., its color is shown)
            ((Image)_emission_points[(int)_current_emission_point].GetComponent(typeof(Image))).color = Color.white;
            // If the new curve has fewer points than the old highlight index, the highlight falls
            // back to point 1, the first inner point.
            if (_current_emission_point >= number_of_emission_points)
            {
                // Remove first point as a start
                _current_emission_point = 1;
            }

            ((Image)_emission_points[(int)_current_emission_point].GetComponent(typeof(Image))).color = Color.gray;

            InitializeTransferFunction(number_of_emission_points, emission_control_points, number_of_absorption_points,
                absorption_control_points, transfer_colors, absorption_points, alpha);

            if (_lock_settings.isActiveAndEnabled)
            {
                UpdateLockSampling(true);
            }
            else
            {
                // DisplayColor reads the handle position and texture as they are now, which are
                // only refreshed in this call if the transfer function was already initialized.
                DisplayColor(_current_emission_point);
            }
        }


        // Edit transfer function textures
        public void EditTransferFunctionWithHistogram(uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points,
                                                      int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors,
                                                      float[] absorption_points, float alpha, float[] histogram)
        {
            // Call set panel components
            SetTransferFunctionWidgets();

            // Set channel
            _channel = channel;

            // First, set the current emission point as a point (i.e., its color is shown)
            ((Image)_emission_points[(int)_current_emission_point].GetComponent(typeof(Image))).color = Color.white;
            if (_current_emission_point >= number_of_emission_points)
            {
                // Remove first point as a start
                _current_emission_point = 1;
            }

            ((Image)_emission_points[(int)_current_emission_point].GetComponent(typeof(Image))).color = Color.gray;

            // Generate histogram
            GenerateHistogramTexture(histogram, _histogram_texture);

            InitializeTransferFunction(number_of_emission_points, emission_control_points, number_of_absorption_points,
                absorption_control_points, transfer_colors, absorption_points, alpha);

            if (_lock_settings.isActiveAndEnabled)
            {
                UpdateLockSampling(true);
            }
            else
            {
                DisplayColor(_current_emission_point);
            }
        }


        // Generate histogram texture
        private void GenerateHistogramTexture(float[] histogram, Texture2D texture)
        {
            // The histogram array must have at least texture width entries, with values expected
            // in [0, 1].
            int width = texture.width, height = texture.height;

            // Generate the true histogram
            for (int x = 0; x < width; x++)
            {
                // Get number of pixels
                float y_float = Mathf.Round(histogram[x] * (height - 1));
                // The clamp allows y = height, which SetPixel would place outside the texture; for
                // values up to 1 the rounding keeps y at most height − 1.
                int y = (int)Mathf.Min(height, Mathf.Max(0, y_float));

                // Set histogram pixels
                for (int i = 0; i < y; i++)
                {
                    texture.SetPixel(x, i, new Color(0.8f, 0.8f, 0.8f, 0.8f));
                }

                // In the end set one pixel as the highest point for the histogram
                texture.SetPixel(x, y, Color.white);

                // Set rest of the pixels out as clear
                for (int i = y + 1; i < height; i++)
                {
                    texture.SetPixel(x, i, Color.clear);
                }
            }

            texture.filterMode = FilterMode.Point;
            // Apply uploads all SetPixel changes to the GPU in one step; without it the image
            // would not change.
            texture.Apply();
        }


        // Set transfer function widgets
        private void SetTransferFunctionWidgets()
        {
            _absorption_points_parent.gameObject.SetActive(true);
            _absorption_curve_type.gameObject.SetActive(true);
            _lock_toggle.gameObject.SetActive(true);
        }


        // Update Channel Alpha
        private void UpdateChannelAlpha()
        {
            OnTransferFunctionChannelAlphaChange?.Invoke(_channel, _alpha_slider.value);
        }


        // Update Emission Point
        private void UpdateEmissionPoint(Color color)
        {
            // Recolors whichever point is highlighted, so DisplayColor must have chosen it first.
            OnTransferFunctionEmissionPointColorChange?.Invoke(_channel, _current_emission_point, color, TransferFunctionType.OneDimensional);
        }


        // Update Colormap
        private void UpdateColormap(Color[] colors)
        {
            OnTransferFunctionColormapChange?.Invoke(_channel, colors, TransferFunctionType.OneDimensional);
        }


        // Set the channel widget type
        public void SetChannel(uint channel)
        {
            _channel = channel;

            switch (channel)
            {
                case 0:
                    _widget_type = WidgetType.Channel1;
                    break;

                case 1:
                    _widget_type = WidgetType.Channel2;
                    break;

                case 2:
                    _widget_type = WidgetType.Channel3;
                    break;

                case 3:
                    _widget_type = WidgetType.Channel4;
                    break;

                default:
                    break;
            }

            OnTransferFunctionChannelChange?.Invoke(channel);
        }

        // Get current channel
        public uint GetCurrentChannel()
        {
            return _channel;
        }

        #endregion Transfer Function
    }
}
