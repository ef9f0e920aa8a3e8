/*
 * Acts as the list item for one loaded volume: it holds file info, a row of menu toggles and
 * channel buttons, and passes pointer enter and exit on to subscribers. In Start each menu toggle
 * is wired to ToggleWidgetMenu with the menu it stands for. ToggleWidgetMenu shows only the
 * children of _widgets whose AnnotationIconType menu matches, and it hides the annotation panel.
 * The pointer events carry no data, so listeners must read any state they need themselves.
 */
using Diva.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using Diva.Interface;
using Diva.Interface.VolumeListWidget;

namespace Diva.Interface
{
    class VolumeWidgetInstance : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("File Info")]
        public Button _widget_button;
        public Image _image;
        public Text _filename_text;
        public Button _visualization_parameters;

        [Header("Annotations")]
        public GameObject _widgets;
        public Text _widget_hover_text;
        public AnnotationPanelInstance _annotation_panel;

        [Header("Widget Menu")]
        public Toggle _info_toggle;
        public Toggle _view_toggle;
        public Toggle _volume_toggle;
        public Toggle _vr_annotations_toggle;
        public Toggle _advanced_toggle;

        [Header("Channels")]
        public GameObject _channels;
        public Button _channel1;
        public Button _channel2;
        public Button _channel3;
        public Button _channel4;
        public Button _delete;

        public delegate void GenericPointerEventHandler();
        public event GenericPointerEventHandler OnPointerEnterEvent;
        public event GenericPointerEventHandler OnPointerExitEvent;

        void Start()
        {
            // Widget menu buttons
            _info_toggle.onValueChanged.AddListener(a => ToggleWidgetMenu(_info_toggle, WidgetMenu.Information));
            _view_toggle.onValueChanged.AddListener(a => ToggleWidgetMenu(_view_toggle, WidgetMenu.View));
            _volume_toggle.onValueChanged.AddListener(a => ToggleWidgetMenu(_volume_toggle, WidgetMenu.Volume));
            _vr_annotations_toggle.onValueChanged.AddListener(a => ToggleWidgetMenu(_vr_annotations_toggle, WidgetMenu.VRAnnotations));
            _advanced_toggle.onValueChanged.AddListener(a => ToggleWidgetMenu(_advanced_toggle, WidgetMenu.Advanced));
        }

        void ToggleWidgetMenu(Toggle toggle, WidgetMenu widget_menu)
        {
            // Turn of all widget menus and activate the selected one - based on the enum value
            for (int i = 0; i < _widgets.transform.childCount; i++)
            {
                // Every child of _widgets must have an AnnotationIconType component. A child
                // without one makes GetComponent return null, and reading _widget_menu then
                // throws.
                WidgetMenu child_widget_menu = _widgets.transform.GetChild(i).gameObject.GetComponent<AnnotationIconType>()._widget_menu;
                _widgets.transform.GetChild(i).gameObject.SetActive(widget_menu == child_widget_menu);
            }
            // Changing menus always hides the annotation panel, whichever menu is chosen.
            _annotation_panel.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // If no handler is attached, nothing is raised.
            OnPointerEnterEvent?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitEvent?.Invoke();
        }
    }
}
