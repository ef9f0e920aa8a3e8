/*
 * Edits a two-feature transfer function. The user picks a feature for each axis and requests a 2D
 * histogram of the pair. They then place up to 16 blobs on that histogram and shape the selected
 * blob's colour strip with up to 16 emission points. Initialize must run first: it builds every
 * pooled blob and point object once and wires their drag, scroll, delete and select callbacks.
 * Those callbacks only convert panel pixels into normalized or texel coordinates and raise events.
 * The edited model comes back through EditTransferFunction2F, which redraws the histogram and
 * repositions the pools, while _current_blob and _current_emission_point tie the blob plot, the
 * strip and the colour picker together.
 */
using System;
using System.Collections.Generic;
using Diva.Events;
using Diva.Utilities;
using Diva.Volume;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
    public class TransferFunction2FPanelInstance : AnnotationPanel
	{
        public GameObject _abscissa_gameobject;
        public GameObject _ordinate_gameobject;
        /// <summary>
        /// Initialize instantiates one of each entry prefab for every FeatureType value, one column
        /// per axis.
        /// </summary>
        public GameObject _abscissa_filter_entry_prefab;
        public GameObject _ordinate_filter_entry_prefab;

        public GameObject _axes_gameobject;
        public ToggleGroup _abscissa_toggle_group;
        public ToggleGroup _ordinate_toggle_group;

        public Button _calculate_button;
        public Button _reset_button;
        public Text _abscissa_label;
        public Text _ordinate_label;

        public HSVColorPicker _hsv_color_picker;
        public ColormapPicker _colormap_picker;
        public Slider _alpha_slider;

        public RectTransform _blobs_parent;
        /// <summary>
        /// Holds the 2D histogram at TRANSFER_FUNCTION_WIDTH by TRANSFER_FUNCTION_HEIGHT texels.
        /// Blob radii travel in these texel units and are scaled against the image rect for
        /// display.
        /// </summary>
        public Texture2D _feature_feature_texture;
        public RawImage _feature_feature_image;

        public RawImage _emission_image;
        /// <summary>
        /// A single row of TRANSFER_FUNCTION_WIDTH texels. Emission point positions, iso values and
        /// the x sent in emission events are indices into this row.
        /// </summary>
        public Texture2D _emission_texture;

        public GameObject _blob_prefab;
        /// <summary>
        /// A fixed pool of 16 filled in Initialize. A blob's list index equals its _point_index,
        /// the index carried by blob events and the index into the Blob array passed back in.
        /// </summary>
        public List<GameObject> _blob_gameobjects;
        public List<TransferFunctionWidget.BlobController> _blob_scripts;

        public GameObject _emission_point_prefab;
        /// <summary>
        /// A fixed pool of 16 parented to the emission image. Only the first
        /// _number_of_emission_points of the selected blob are active at a time.
        /// </summary>
        public List<GameObject> _emission_points;
        public List<TransferFunctionWidget.EmissionPointController> _emission_point_scripts;

        public GameObject _histogram_group;

        private FeatureType _abscissa_feature;
        private FeatureType _ordinate_feature;

        /// <summary>
        /// Index of the highlighted (gray) emission point. Initialize sets it to 1 because point 0
        /// is a pinned, non-draggable end.
        /// </summary>
        private uint _current_emission_point;
        /// <summary>
        /// Stays 0 until SelectBlob runs. It picks whose emission points are shown and which blob
        /// the emission events name.
        /// </summary>
        private uint _current_blob;

        /// <summary>
        /// Initial vertical offset of pooled blobs, used until InitializeBlobs places them.
        /// </summary>
        public static readonly float _margin = 10f;

        private readonly Color _abscissa_color = new Color(255f/255f, 200f / 255f, 200f/255f, 255f/255f);
        private readonly Color _ordinate_color = new Color(200f / 255f, 255f / 255f, 200f / 255f, 255f / 255f);

        /// <summary>
        /// Added to every histogram bin, so empty bins draw as dark gray rather than black.
        /// </summary>
        private const float HISTOGRAM_BACKGROUND_SIGNAL = 0.15f;

        public event NoParametersEventHandler OnMouseLeave;

        public event NoParametersEventHandler OnTransferFunction2F;
        public event EnumEnumEventHandler OnTransferFunction2FComputeHistogram;
        public event FloatEventHandler OnTransferFunction2FAlphaChange;

        /// <summary>
        /// Blob events carry the pool index, then either normalized position or radius in histogram
        /// texels.
        /// </summary>
        public event UintFloatFloatEventHandler OnTransferFunction2FBlobAddition;
        public event UintFloatFloatEventHandler OnTransferFunction2FBlobChange;
        public event UintEventHandler OnTransferFunction2FBlobDeletion;
        public event UintFloatFloatEventHandler OnTransferFunction2FBlobRadiusChange;
        public event UintFloatEventHandler OnTransferFunction2FBlobRotationChange;
        public event UintFloatEventHandler OnTransferFunction2FBlobOpacityChange;

        /// <summary>
        /// Emission events carry the blob index first, then a point index or a texel x.
        /// </summary>
        public event UintIntColorEventHandler OnTransferFunction2FEmissionPointAddition;
        public event UintUintIntEventHandler OnTransferFunction2FEmissionPointChange;
        public event UintUintColorEventHandler OnTransferFunction2FEmissionPointColorChange;
        public event UintUintFloatEventHandler OnTransferFunction2FEmissionPointOpacityChange;
        public event UintColorsEventHandler OnTransferFunction2FColormapChange;
        public event UintUintEventHandler OnTransferFunction2FEmissionPointDeletion;

        private void OnEnable()
        {
            // Raised each time the panel's GameObject is enabled, including every re-enable after
            // being hidden.
            OnTransferFunction2F?.Invoke();
        }

        public override void Initialize()
        {
            _widget_type = WidgetType.TransferFunction2F;
            _panel_size = new Vector2(700, 735);

            // Only the ordinate entries' heights are summed. Both columns hold one entry per
            // FeatureType, so this is one column's height.
            float height_accumulator = 0f;
            foreach (FeatureType feature_type in Enum.GetValues(typeof(FeatureType)))
            {
                var go = Instantiate(_abscissa_filter_entry_prefab);
                TransferFunction2FEntryInstance toggle1 = go.GetComponent<TransferFunction2FEntryInstance>();
                toggle1.SetFilter(feature_type, _abscissa_toggle_group, _abscissa_gameobject.transform, _abscissa_color);
                // The delegate ignores the toggle's new value, so it runs when an entry is
                // switched off as well as on.
                toggle1._toggle.onValueChanged.AddListener(delegate { SetAbscissaFeature(feature_type); });

                var go2 = Instantiate(_ordinate_filter_entry_prefab);
                TransferFunction2FEntryInstance toggle2 = go2.GetComponent<TransferFunction2FEntryInstance>();
                toggle2.SetFilter(feature_type, _ordinate_toggle_group, _ordinate_gameobject.transform, _ordinate_color);
                toggle2._toggle.onValueChanged.AddListener(delegate { SetOrdinateFeature(feature_type); });

                height_accumulator += go2.GetComponent<RectTransform>().rect.height;
            }

            var rect = _axes_gameobject.GetComponent<RectTransform>().rect;
            // Keeps the container's width and grows its height to fit every feature entry.
            _axes_gameobject.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, height_accumulator);

            _emission_texture = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, 1);
            _emission_texture.wrapMode = TextureWrapMode.Clamp;
            _emission_image.texture = _emission_texture;

            // Point filtering keeps each histogram bin a sharp square instead of blending
            // neighbours.
            _feature_feature_texture = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, Constants.TRANSFER_FUNCTION_HEIGHT);
            _feature_feature_texture.wrapMode = TextureWrapMode.Clamp;
            _feature_feature_texture.filterMode = FilterMode.Point;
            _feature_feature_image.texture = _feature_feature_texture;

            OnMouseLeave += OnMousePointerLeave;

            _calculate_button.onClick.AddListener(() => Compute2FHistogram());
            _reset_button.onClick.AddListener(() => ResetHistogram());

            #region Instantiate Emission Points and Pair to Scripts
            _emission_points = new List<GameObject>();
            _emission_point_scripts = new List<TransferFunctionWidget.EmissionPointController>();
            // Pooled points start hidden at the origin; InitializeEmissionPoints activates and
            // places as many as the selected blob needs.
            for (int i = 0; i < 16; ++i)
            {
                var emission_point = Instantiate(_emission_point_prefab);
                var rect_transform = emission_point.GetComponent(typeof(RectTransform)) as RectTransform;
                // Parenting to the emission image puts localPosition in the strip's space, which
                // the texel conversions in DisplayColor and OnEmissionPointDrag depend on.
                rect_transform.SetParent(_emission_image.rectTransform);
                rect_transform.localPosition = new Vector3(0, 0);

                emission_point.SetActive(false);

                var emission_point_controller = emission_point.GetComponent<TransferFunctionWidget.EmissionPointController>();
                emission_point_controller.OnEmissionPointSelection += DisplayColor;
                emission_point_controller.OnEmissionPointDrag += OnEmissionPointDrag;
                emission_point_controller.OnEmissionPointDeletion += RemoveEmissionPoint;
                emission_point_controller.OnEmissionScroll += OnEmissionScroll;

                _emission_points.Add(emission_point);
                _emission_point_scripts.Add(emission_point_controller);
            }

            // A click on the strip itself, not on a point, reaches AddEmissionPoint.
            var emission_function_controller = _emission_image.GetComponent(typeof(TransferFunctionWidget.EmissionCurveController)) as TransferFunctionWidget.EmissionCurveController;
            emission_function_controller.OnAddPoint += AddEmissionPoint;
            #endregion

            #region Instantiate Blobs and Pair to Scripts
            _blob_gameobjects = new List<GameObject>();
            _blob_scripts = new List<TransferFunctionWidget.BlobController>();
            for (int i = 0; i < 16; ++i)
            {
                #region Base
                var blob = Instantiate(_blob_prefab);
                var rect_transform = blob.GetComponent(typeof(RectTransform)) as RectTransform;
                rect_transform.SetParent(_blobs_parent);
                rect_transform.localPosition = new Vector3(0, _margin);

                var blob_script = blob.GetComponent(typeof(TransferFunctionWidget.BlobController)) as TransferFunctionWidget.BlobController;
                // This index is what every callback of this blob reports back.
                blob_script._point_index = (uint) i;
                #endregion
                #region Callbacks
                // The radius and rotate handles both also select their blob before their own
                // change is raised.
                blob_script._blob_radius.OnBlobSelection += SelectBlob;
                blob_script._blob_radius.OnBlobResize += BlobRadiusDrag;

                blob_script._blob_rotate.OnBlobSelection += SelectBlob;
                blob_script._blob_rotate.OnBlobRotate += BlobRotate;

                blob_script._blob_position.OnPointDrag += BlobDrag;
                blob_script._blob_position.OnPointDeletion += RemoveBlob;
                blob_script._blob_position.OnPointScroll += BlobOpacityScroll;
                blob_script._blob_position.OnPointSelection += SelectBlob;
                #endregion
                #region Final Considerations
                _blob_gameobjects.Add(blob);
                _blob_scripts.Add(blob_script);

                blob.SetActive(false);
                #endregion
            }

            // A click on the empty blob plot reaches AddBlob.
            var blob_plot = _blobs_parent.GetComponent(typeof(TransferFunctionWidget.BlobPlotController)) as TransferFunctionWidget.BlobPlotController;
            blob_plot.OnAddPoint += AddBlob;
            #endregion

            // A picker change recolours the highlighted point of the selected blob.
            _hsv_color_picker.OnColorChange += UpdateEmissionPoint;

            _colormap_picker.OnColormapChange += UpdateColormap;

            // The listener ignores the passed value and reads the slider directly.
            _alpha_slider.onValueChanged.AddListener((a) => UpdateAlpha());

            _current_emission_point = 1;
        }

        /// <summary>
        /// Always true, so the panel never reports missing data.
        /// </summary>
        public override bool DataExists()
        {
            return true;
        }

        /// <summary>
        /// The data argument is not used; only the base class's annotations are cleared.
        /// </summary>
        public override void UpdateData(System.Object data)
        {
            ClearAnnotations(false);
        }

        #region AXES
        private void SetAbscissaFeature(FeatureType feature_type)
        {
            _abscissa_label.text = feature_type.ToString();
            _abscissa_feature = feature_type;
        }

        private void SetOrdinateFeature(FeatureType feature_type)
        {
            _ordinate_label.text = feature_type.ToString();
            _ordinate_feature = feature_type;
        }
        #endregion

        #region HISTOGRAM
        /// <summary>
        /// Only hides the histogram display. The feature texture and blobs keep their state.
        /// </summary>
        private void ResetHistogram()
        {
            _histogram_group.SetActive(false);
        }

        /// <summary>
        /// Sends the features last chosen on each axis. If no toggle has fired yet, both are
        /// FeatureType's default value.
        /// </summary>
        private void Compute2FHistogram()
        {
            _histogram_group.SetActive(true);
            OnTransferFunction2FComputeHistogram?.Invoke(_abscissa_feature, _ordinate_feature);
        }
        #endregion

        /// <summary>
        /// Requires at least 16 Blob entries, since InitializeBlobs reads one per pool slot, and a
        /// valid _current_blob. Blobs are placed first, then the selected blob's emission points,
        /// then its colour strip.
        /// </summary>
        public void InitializeTransferFunction2F(Blob[] blobs, float alpha)
        {
            #region Blobs
            InitializeBlobs(blobs);
            #endregion

            #region Emission Points
            InitializeEmissionPoints(blobs[_current_blob]._number_of_emission_points, blobs[_current_blob]._emission_control_points);
            #endregion

            #region Opacity
            // Assigning a different value makes the Slider fire onValueChanged, which raises
            // OnTransferFunction2FAlphaChange again through UpdateAlpha.
            _alpha_slider.value = alpha;
            #endregion

            RenderEmissionFunction(blobs[_current_blob]._emission_colors);
        }
        
        /// <summary>
        /// Called with the updated model after an edit. The highlight is moved before the pools are
        /// rebuilt, and DisplayColor runs last so the picker reads the freshly rendered strip.
        /// </summary>
        public void EditTransferFunction2F(Blob[] blobs, float alpha, float[] histogram_2d)
        {
            var point = _emission_points[(int)_current_emission_point].GetComponent(typeof(Image)) as Image;
            point.color = Color.white;

            // Keeps the highlight on an existing point. For example, if the selected blob now has
            // 3 points and the index was 4, it falls back to 1, the first draggable point.
            if (_current_emission_point >= blobs[_current_blob]._number_of_emission_points)
                _current_emission_point = 1;

            point = _emission_points[(int)_current_emission_point].GetComponent(typeof(Image)) as Image;
            point.color = Color.gray;

            GenerateHistogram2FTexture(histogram_2d, ref _feature_feature_texture);

            InitializeTransferFunction2F(blobs, alpha);

            DisplayColor(_current_emission_point);
        }

        /// <summary>
        /// histogram_2f is read row-major as y * width + x, so it needs at least width times height
        /// entries.
        /// </summary>
        private void GenerateHistogram2FTexture(float[] histogram_2f, ref Texture2D texture)
        {
            int w = texture.width;
            int h = texture.height;

            float value;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // For example, a bin of 0 draws as gray 0.15 and a bin of 0.5 as gray 0.65.
                    value = histogram_2f[y * w + x] + HISTOGRAM_BACKGROUND_SIGNAL;
                    texture.SetPixel(x, y, new Color(value, value, value, 1f));
                }
            }

            texture.filterMode = FilterMode.Point;
            texture.wrapMode = TextureWrapMode.Clamp;

            // Apply uploads the edited pixels to the GPU; without it the image keeps the old
            // histogram.
            texture.Apply();
        }

        private void UpdateAlpha()
        {
            OnTransferFunction2FAlphaChange?.Invoke(_alpha_slider.value);
        }

        #region EMISSION POINTS
        /// <summary>
        /// number_of_points must be between 2 and the pool size of 16, and points must hold at
        /// least that many entries. The last and second-to-last entries are read for the end
        /// bounds.
        /// </summary>
        private void InitializeEmissionPoints(int number_of_points, TransferControlPoint[] points)
        {
            DisableGameobjects(_emission_points);

            var width = _emission_image.rectTransform.rect.width;

            var emission_point0 = _emission_points[0];
            var script0 = _emission_point_scripts[0];
            // Every point sits at the vertical centre of the strip.
            float height = emission_point0.transform.parent.gameObject.GetComponent<RectTransform>().rect.height / 2;

            float[] absolute_positions = new float[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                // Converts a texel index to strip pixels. For example, iso 128 on a 256-texel row
                // in a 512-pixel strip gives x = 256.
                var relative = points[i]._iso_value / (float)_emission_texture.width;
                absolute_positions[i] = relative * width;
            }

            // The first point is pinned at the left edge and cannot be dragged.
            InitializeEmissionPoint(script0, new Vector2(0f, height), 0, 0f, 0f, false);
            emission_point0.SetActive(true);

            // Each inner point may only be dragged between its neighbours' positions, which keeps
            // the points in order.
            for (int i = 1; i < number_of_points - 1; i++)
            {
                script0 = _emission_point_scripts[i];
                emission_point0 = _emission_points[i];

                InitializeEmissionPoint(script0, new Vector2(absolute_positions[i], height), (uint)i, absolute_positions[i - 1], absolute_positions[i + 1]);
                emission_point0.SetActive(true);
            }

            emission_point0 = _emission_points[number_of_points - 1];
            script0 = _emission_point_scripts[number_of_points - 1];
            // The last point is pinned at the right edge and bounded on the left by the previous
            // point.
            InitializeEmissionPoint(script0, new Vector2(emission_point0.transform.parent.gameObject.GetComponent<RectTransform>().rect.width, height), (uint)(number_of_points - 1), absolute_positions[number_of_points - 2], width, false);
            emission_point0.SetActive(true);
        }

        /// <summary>
        /// min_x and max_x are the drag limits in strip pixels. draggable defaults to true, so only
        /// the two end points pass false.
        /// </summary>
        private void InitializeEmissionPoint(TransferFunctionWidget.EmissionPointController emission_point_controller, Vector2 position, uint point_index, float min_x, float max_x, bool draggable = true)
        {
            (emission_point_controller.gameObject.GetComponent(typeof(RectTransform)) as RectTransform).localPosition = position;

            emission_point_controller._point_index = point_index;

            emission_point_controller._min_x = min_x;
            emission_point_controller._max_x = max_x;
            emission_point_controller._draggable = draggable;
        }

        private void RenderEmissionFunction(Color[] colors)
        {
            if (colors == null) return;

            // Alpha is forced to 1 so the strip shows colour only. This writes into the caller's
            // array.
            for (int i = 0; i < colors.Length; i++)
                colors[i].a = 1f;

            // SetPixels needs exactly one colour per texel of the single-row texture.
            _emission_texture.SetPixels(colors);
            _emission_texture.Apply();
        }

        private void UpdateEmissionPoint(Color color)
        {
            OnTransferFunction2FEmissionPointColorChange?.Invoke(_current_blob, _current_emission_point, color);
        }

        private void AddEmissionPoint(float relative_x, float relative_y)
        {
            // Strip pixels to texel. For example, a click at 200 in a 400-pixel strip over 256
            // texels gives 128, and that texel's current colour seeds the new point. relative_y is
            // not used.
            int absolute_x = (int)((relative_x / _emission_image.rectTransform.rect.width) * _emission_texture.width);
            Color color = _emission_texture.GetPixel(absolute_x, 0);

            _hsv_color_picker.gameObject.SetActive(true);
            OnTransferFunction2FEmissionPointAddition?.Invoke(_current_blob, absolute_x, color);
        }

        private void OnEmissionScroll(uint point_index, float scroll_delta, bool left_side)
        {
        }

        private void RemoveEmissionPoint(uint point_index)
        {
            OnTransferFunction2FEmissionPointDeletion?.Invoke(_current_blob, point_index);
        }

        private void OnEmissionPointDrag(uint point_index, float x, float y)
        {
            // Same conversion as AddEmissionPoint. For example, dragging to x = 100 in a 400-pixel
            // strip of 256 texels reports 64.
            OnTransferFunction2FEmissionPointChange?.Invoke(_current_blob, point_index, (int)((x / _emission_image.rectTransform.rect.width) * _emission_texture.width));
        }

        /// <summary>
        /// Moves the gray highlight from the previous point to point_index. It then loads the strip
        /// colour under that point into the picker.
        /// </summary>
        private void DisplayColor(uint point_index)
        {
            var point = _emission_points[(int)_current_emission_point].GetComponent(typeof(Image)) as Image;
            point.color = Color.white;

            point = _emission_points[(int)point_index].GetComponent(typeof(Image)) as Image;
            point.color = Color.gray;
            _current_emission_point = point_index;

            int x = (int)(
                ((_emission_points[(int)point_index].GetComponent(typeof(RectTransform)) as RectTransform).localPosition.x / _emission_image.rectTransform.rect.width) * _emission_texture.width
            );
            // The rightmost point sits at the full strip width, which maps to the texel count.
            // This caps the index at 255.
            if (x >= 256) x = 255;

            Color color = _emission_texture.GetPixel(x, 0);

            _hsv_color_picker.gameObject.SetActive(true);
            _hsv_color_picker.SetColor(color);
        }
        #endregion

        private void UpdateColormap(Color[] colors)
        {
            OnTransferFunction2FColormapChange?.Invoke(_current_blob, colors);
        }

        #region BLOB
        /// <summary>
        /// Deactivates every pooled blob, then reactivates only those whose Blob entry is marked
        /// active. Positions are normalized fractions of the plot size.
        /// </summary>
        private void InitializeBlobs(Blob[] blobs)
        {
            DisableGameobjects(_blob_gameobjects);

            float width = _blobs_parent.rect.width;
            float height = _blobs_parent.rect.height;

            for (int i = 0; i < _blob_gameobjects.Count; ++i)
            {
                GameObject blob = _blob_gameobjects[i];

                if (blobs[i]._active == true)
                {
                    _blob_scripts[i]._blob_raw_image.texture = blobs[i]._blob_texture;

                    // Radius is stored in histogram texels. For example, 32 texels on a 256-wide
                    // texture drawn 512 pixels wide gives 64 pixels.
                    float radius_x = (float)(blobs[i]._radius_x / (float)_feature_feature_texture.width) * _feature_feature_image.rectTransform.rect.width;
                    float radius_y = (float)(blobs[i]._radius_y / (float)_feature_feature_texture.height) * _feature_feature_image.rectTransform.rect.height;

                    blob.GetComponent<TransferFunctionWidget.BlobController>().SetGeometry(blobs[i]._abscissa * width, blobs[i]._ordinate * height, blobs[i]._rotation_in_degrees, radius_x, radius_y);
                    blob.SetActive(true);
                }
                else
                    blob.SetActive(false);
            }
        }

        private void OnMousePointerLeave()
        {
            OnMouseLeave?.Invoke();
        }

        private void DisableGameobjects(List<GameObject> points)
        {
            for (int i = 0; i < points.Count; ++i)
            {
                points[i].SetActive(false);
            }
        }

        /// <summary>
        /// The new blob takes the first inactive pool slot. If all 16 are active, no event is
        /// raised. For example, a click at x = 100 on a 400-pixel image sends 0.25.
        /// </summary>
        private void AddBlob(float x, float y)
        {
            float normalized_x = x / _feature_feature_image.rectTransform.rect.width;
            float normalized_y = y / _feature_feature_image.rectTransform.rect.height;

            for (uint i = 0; i < _blob_gameobjects.Count; ++i)
            {
                var blob = _blob_gameobjects[(int)i];
                if (!blob.activeSelf)
                {
                    OnTransferFunction2FBlobAddition?.Invoke(i, normalized_x, normalized_y);
                    break;
                }
            }
            return;
        }

        private void RemoveBlob(uint point_index)
        {
            OnTransferFunction2FBlobDeletion?.Invoke(point_index);
        }

        /// <summary>
        /// Sends the position as fractions of the image size, the same units InitializeBlobs
        /// multiplies back.
        /// </summary>
        private void BlobDrag(uint point_index, float x, float y)
        {
            OnTransferFunction2FBlobChange?.Invoke(point_index, x / _feature_feature_image.rectTransform.rect.width, y / _feature_feature_image.rectTransform.rect.height);
        }

        private void BlobRadiusDrag(uint point_index, float x, float y)
        {
            // Mathf.Abs makes a drag left or down give the same radius as right or up. The result
            // is converted back to histogram texels, the inverse of InitializeBlobs.
            OnTransferFunction2FBlobRadiusChange?.Invoke(point_index, _feature_feature_texture.width * Mathf.Abs(x / _feature_feature_image.rectTransform.rect.width), _feature_feature_texture.height * Mathf.Abs(y / _feature_feature_image.rectTransform.rect.height));
        }

        private void BlobRotate(uint point_index, float angle)
        {
            OnTransferFunction2FBlobRotationChange?.Invoke(point_index, angle);
        }

        private void BlobScroll(uint point_index, float delta, bool left_side)
        {
            if (delta != 0)
                OnTransferFunction2FEmissionPointOpacityChange?.Invoke(_current_blob, point_index, delta);
        }

        private void BlobOpacityScroll(uint point_index, float delta, bool left_side)
        {
            // Zero deltas are dropped. The change targets the blob under the cursor, point_index.
            if (delta != 0)
                OnTransferFunction2FBlobOpacityChange?.Invoke(point_index, delta);
        }

        /// <summary>
        /// Any of the three blob handles selects the blob. This decides whose emission points the
        /// next refresh shows and which blob colour edits go to.
        /// </summary>
        private void SelectBlob(uint point_index)
        {
            _current_blob = point_index;
        }
        #endregion
    }
}
