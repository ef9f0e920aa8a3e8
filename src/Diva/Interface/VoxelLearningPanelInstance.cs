/*
 * Collects the settings for voxel learning: a server mode, a classifier to train (either existing
 * or new), a strength from the slider, and a classifier for inference. The Train and Infer buttons
 * pass these as string arrays through OnVoxelLearningTrain and OnVoxelLearningInfer. File choices
 * come from asynchronous StandaloneFileBrowser dialogs, whose callbacks set the private fields and
 * labels. No training or inference runs here; subscribers receive the arguments and do the work.
 */
using Diva.Events;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SFB;

namespace Diva.Interface
{
    public class VoxelLearningPanelInstance : AnnotationPanel
    {
        [Header("Server")]
        public Button _server_button;
        public Text _server_text;
        public GameObject _server_info_group;
        public InputField _voxel_learning_server_name;
        public InputField _voxel_learning_port_number;

        [Header("Training")]
        public Button _voxel_learning_train;
        public Button _voxel_learning_train_existing_classifier;
        public Text _voxel_learning_train_existing_classifier_text;
        public Button _voxel_learning_train_new_classifier;
        public Text _voxel_learning_train_new_classifier_text;
        public Slider _voxel_learning_classification_strength;

        [Header("Inference")]
        public Button _voxel_learning_infer;
        public Button _voxel_learning_infer_classifier;
        public Text _voxel_learning_infer_classifier_text;

        string _existing_classifier = "";
        string _new_classifier = "";
        string _inference_classifier = "";
        /// <summary>
        /// This is 5 until the slider first changes, after which ClassificationStrength keeps it
        /// between 1 and 10.
        /// </summary>
        uint _classification_strength = 5;
        /// <summary>
        /// Only ToggleLocalCloud reads this flag. Train and Infer read the server fields whichever
        /// mode is shown.
        /// </summary>
        bool _local_server_active = true;

        public event ObjectEventHandler OnVoxelLearningTrain;
        public event ObjectEventHandler OnVoxelLearningInfer;

        public override void Initialize()
        {
            _widget_type = WidgetType.VoxelLearning;
            _voxel_learning_train.onClick.AddListener(() => { Train(); });
            _voxel_learning_infer.onClick.AddListener(() => { Infer(); });
            _voxel_learning_train_existing_classifier.onClick.AddListener(() => { ExistingClassifier(); });
            _voxel_learning_train_new_classifier.onClick.AddListener(() => { NewClassifier(); });
            _voxel_learning_infer_classifier.onClick.AddListener(() => { InferenceClassifier(); });
            _voxel_learning_classification_strength.onValueChanged.AddListener(a => { ClassificationStrength(); });
            _server_button.onClick.AddListener(() => { ToggleLocalCloud(); });
        }

        public override bool DataExists()
        {
            VoxelLearningData voxel_learning_data = (VoxelLearningData)_annotation_data;
            // Any data counts as present, even null, so UpdateData never hides this panel. The
            // cast still throws for an object of another type.
            return true;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);
            VoxelLearningData voxel_learning_data = (VoxelLearningData)data;

            _annotation_data = voxel_learning_data;
            if (DataExists() == false)
            {
                ClearAnnotations(true);
                Debug.Log("Voxel learning data is null");
                return;
            }
        }

        void Train()
        {
            // With no subscriber, the click does nothing.
            if (OnVoxelLearningTrain != null)
            {
                Debug.Log(_new_classifier);
                // The order is fixed: server, port, existing classifier, new classifier, strength.
                // An empty server becomes "localhost" and an empty port becomes "0". At most one
                // classifier path is set, because choosing one clears the other.
                string[] arr = new string[] { 
                    _voxel_learning_server_name.text == "" ? "localhost" : _voxel_learning_server_name.text,
                    _voxel_learning_port_number.text == "" ? "0" : _voxel_learning_port_number.text,
                    _existing_classifier,
                    _new_classifier,
                    _classification_strength.ToString()
                };
                OnVoxelLearningTrain.Invoke(arr);
            }
        }

        void Infer()
        {
            if (OnVoxelLearningInfer != null)
            {
                // The first two entries match Train, followed by the inference classifier path,
                // which stays empty until one is chosen.
                string[] arr = new string[]
                {
                    _voxel_learning_server_name.text == "" ? "localhost" : _voxel_learning_server_name.text,
                    _voxel_learning_port_number.text == "" ? "0" : _voxel_learning_port_number.text,
                    _inference_classifier
                };
                OnVoxelLearningInfer.Invoke(arr);
            }
        }

        void NewClassifier()
        {
            StandaloneFileBrowser.SaveFilePanelAsync("Create new classifier", "", "classifier", "pckl", (string path) =>
            {
                // An empty path leaves the current selection unchanged.
                if (path != "")
                {
                    if (File.Exists(path))
                    {
                        // The path below is stored whatever the user answers, and the existing
                        // file is deleted only on yes.
                        Globals.YesNoChoice(Path.GetFileName(path) + " already exists, replace?", () => { File.Delete(path); }, null);
                    }
                    _voxel_learning_train_new_classifier_text.text = Path.GetFileNameWithoutExtension(path);
                    _voxel_learning_train_existing_classifier_text.text = "";
                    // Clearing the existing classifier means Train sends only the new path.
                    _existing_classifier = "";
                    _new_classifier = path;
                }
            });
        }

        void ExistingClassifier()
        {
            StandaloneFileBrowser.OpenFilePanelAsync("Select existing classifier", "", "pckl", false, (string[] paths) =>
            {
                // Only the first selected path is used.
                if (paths.Length > 0 && paths[0] != "")
                {
                    _voxel_learning_train_existing_classifier_text.text = Path.GetFileNameWithoutExtension(paths[0]);
                    _voxel_learning_train_new_classifier_text.text = "";
                    _existing_classifier = paths[0];
                    _new_classifier = "";
                }
            });
        }

        void InferenceClassifier()
        {
            StandaloneFileBrowser.OpenFilePanelAsync("Select classifier for inference", "", "pckl", false, (string[] paths) =>
            {
                if (paths.Length > 0 && paths[0] != "")
                {
                    _inference_classifier = paths[0];
                    _voxel_learning_infer_classifier_text.text = Path.GetFileNameWithoutExtension(paths[0]);
                }
            });
        }

        void ClassificationStrength()
        {
            // The slider value is clamped to 1–10 and then truncated by the cast, so 7.8 becomes
            // 7.
            _classification_strength = (uint)Mathf.Clamp(_voxel_learning_classification_strength.value, 1f, 10f);
        }

        void ToggleLocalCloud()
        {
            _local_server_active = !_local_server_active;
            // The flag is flipped first, so the label shows the new mode. Cloud reveals the server
            // and port fields, and Local hides them.
            switch (_local_server_active)
            {
                case false:
                    {
                        _server_text.text = "Cloud";
                        _server_info_group.SetActive(true);
                        break;
                    }
                case true:
                    {
                        _server_text.text = "Local";
                        _server_info_group.SetActive(false);
                        break;
                    }
            }
        }
    }
}
