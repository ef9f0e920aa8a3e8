/*
 * Holds the desktop GUI's scene references as public fields, which Unity serialises and fills from
 * the Inspector. No code here reads or sets them, so each one is whatever the scene assigned, or
 * null if nothing was. Renaming a field loses its Inspector assignment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface.Desktop
{
    /// <summary>
    /// Scene references of the desktop GUI: the menu bar, its menus, the about pages and the
    /// dialogs. ContextInterface wires them; this component has no behaviour of its own.
    /// </summary>
    public class DesktopGUIInstance : MonoBehaviour
    {
        /// <summary>
        /// Header only puts a caption over the fields in the Inspector and has no effect at run
        /// time. A ToggleGroup keeps at most one of the toggles registered to it switched on.
        /// </summary>
        [Header("Menu Bar")]
        public ToggleGroup _main_toggle_group;
        public Toggle _file_toggle;
        public Toggle _vr_toggle;
        public Toggle _info_toggle;
        public Toggle _stop_watch_toggle;
        public Toggle _record_toggle;
        public Toggle _close_toggle;

        /// <summary>
        /// File, VR, info, stop watch and close each have a toggle here and a panel object below.
        /// They are paired only by name.
        /// </summary>
        [Header("Menus")]
        public ToggleGroup _menu_toggle_group;
        public Toggle _file_menu_toggle;
        public Toggle _vr_menu_toggle;
        public Toggle _info_menu_toggle;
        public Toggle _stop_watch_widget_toggle;
        public Toggle _close_menu_toggle;
        public GameObject _file_menu;
        public GameObject _vr_menu;
        public GameObject _info_menu;
        public GameObject _stop_watch_widget;
        public GameObject _close_menu;

        /// <summary>
        /// The three example buttons are fixed fields, so another example needs a new field and a
        /// scene assignment.
        /// </summary>
        [Header("File")]
        public Button _stack_button;
        public Button _sequence_button;
        public Button _dicom_button;
        public Button _examples_button;
        public GameObject _examples_group;
        public Button _example_1;
        public Button _example_2;
        public Button _example_3;
        public GameObject _series_selection_window;

        [Header("VR")]
        public Button _enable_steamvr;
        public Button _disable_steamvr;
        public Button _toggle_controller;
        public Button _right_hand_master;
        public Button _left_hand_master;
        public GameObject _vr_indicator;

        [Header("Close")]
        public Button _close_confirm;

        [Header("About")]
        public Text _version;
        public Text _computer_identification;
        public Button _about_button;
        public Button _credits_button;
        public Button _conditions_button;
        public Button _system_button;
        public GameObject _about_menu;
        public GameObject _credits_menu;
        public GameObject _conditions_menu;
        public GameObject _system_menu;
        public Button _website_button;
        public Button _steam_vr_button;
        public Button _libtiff_button;
        public Button _fodicom_button;
        public Button _standalone_file_browser_button;
        public Button _unity_button;

        /// <summary>
        /// A RawImage shows any Texture, not only a sprite, which suits a captured screen image.
        /// </summary>
        [Header("Volumes")]
        public GameObject _volume_side_panel;
        public RawImage _screen_capture_preview;

        /// <summary>
        /// There are three dialog kinds, with one, two and three buttons. Each has its own window,
        /// text and buttons, and none of them shares a field with another.
        /// </summary>
        [Header("Dialogs")]
        public Image _black_screen;
        public Text _console_text;
        public GameObject _modal_window;
        public Text _modal_text;
        public Button _modal_button;
        public GameObject _yes_no_window;
        public Text _yes_no_text;
        public Button _yes_yn_button;
        public Button _no_yn_button;
        public GameObject _yes_no_cancel_window;
        public Text _yes_no_cancel_text;
        public Button _yes_ync_button;
        public Button _no_ync_button;
        public Button _cancel_ync_button;
    }
}
