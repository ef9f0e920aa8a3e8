/*
 * Makes one widget thumbnail act as a switch for a shared annotation panel and for the widget's
 * scene object. A left click opens or closes the panel for this widget type, a right click shows
 * or hides _target, and hovering shows the type's name. While the panel is open for this icon, its
 * open, save, export and delete buttons raise this icon's events, each carrying the widget type.
 * The toggle button shows or hides _target. Delete asks for a yes/no confirmation first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Diva.Scene;

namespace Diva.Interface
{
	public class AnnotationIconType : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[Header("Thumbnail Related")]
		public WidgetMenu _widget_menu;
		public WidgetType _widget_type;
		public RawImage _raw_image;

		public GameObject _target;
		public VRFunction _vr_function;

		public Text _hover_text;

		[Header("Annotation Panel Related")]
		public AnnotationPanelInstance _annotation_panel;

		/// <summary>
		/// Each event passes _widget_type, so one subscriber can serve many icons.
		/// </summary>
		public event Events.EnumEventHandler OnJSONOpen;
		public event Events.EnumEventHandler OnJSONSave;
		public event Events.EnumEventHandler OnJSONExport;
		public event Events.EnumEventHandler OnJSONDelete;

		public void DisableTarget()
		{
			if (_target != null)
			{
				_target.SetActive(false);
				// Dims the thumbnail to 25% alpha to mark the target as hidden.
				_raw_image.color = new Color(1, 1, 1, 0.25f);
			}
		}

		public void ActivateTarget()
		{
			if (_target != null)
			{
				_target.SetActive(true);
				_raw_image.color = Color.white;
			}
		}

		public void SetAnnotationPanel()
		{
			// Clears the panel and every button listener first; otherwise listeners from a
			// previously opened icon would stay attached and one click would fire events for
			// several widgets.
			UnsetAnnotationPanel();

			_annotation_panel.SetWidgetPanel(_widget_type);
			_annotation_panel._open_annotation.onClick.AddListener(JSONOpen);
			_annotation_panel._save_annotation.onClick.AddListener(JSONSave);
			_annotation_panel._export_annotation.onClick.AddListener(JSONExport);
			_annotation_panel._delete_annotation.onClick.AddListener(MetadataDeleteDialog);
			_annotation_panel._toggle_annotation.onClick.AddListener(ToggleTarget);
		}

		public void UnsetAnnotationPanel()
		{
			_annotation_panel.UnsetAllPanels();
			_annotation_panel.gameObject.SetActive(false);
			_annotation_panel._open_annotation.onClick.RemoveAllListeners();
			_annotation_panel._save_annotation.onClick.RemoveAllListeners();
			_annotation_panel._export_annotation.onClick.RemoveAllListeners();
			_annotation_panel._delete_annotation.onClick.RemoveAllListeners();
			_annotation_panel._toggle_annotation.onClick.RemoveAllListeners();

			// Closing the panel always calls ShiftCameraPosition with false.
			Events.VolumeEvents.ShiftCameraPosition.Invoke(false);
		}

		public void MetadataDeleteDialog()
		{
			// JSONDelete runs only if the user picks yes.
			Globals.YesNoChoice("Delete " + _widget_type.ToString() + " Data?", () => { JSONDelete(); });
		}

		public void ToggleTarget()
		{
			if (_target.activeSelf)
			{
				DisableTarget();
			}
			else
			{
				ActivateTarget();
			}

		}


		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				// Closes the panel only when it is visible and already showing this widget type;
				// in every other case this icon takes the panel over.
				if (_annotation_panel.gameObject.activeSelf && _annotation_panel.GetActiveWidgetPanel() == _widget_type)
				{
					UnsetAnnotationPanel();
				}
				else
				{
					SetAnnotationPanel();
				}
			}

			if (eventData.button == PointerEventData.InputButton.Right && _target != null)
			{
				ToggleTarget();
			}
		}

		private void JSONOpen()
		{
			OnJSONOpen?.Invoke(_widget_type);
		}

		private void JSONSave()
		{
			OnJSONSave?.Invoke(_widget_type);
		}

		private void JSONExport()
		{
			OnJSONExport?.Invoke(_widget_type);
		}

		private void JSONDelete()
		{
			OnJSONDelete?.Invoke(_widget_type);
		}

        public void OnPointerEnter(PointerEventData event_data)
        {
			_hover_text.text = _widget_type.ToString();
			// The true argument makes the fade ignore Time.timeScale.
			_hover_text.CrossFadeAlpha(1f, 0.25f, true);
		}

		public void OnPointerExit(PointerEventData event_data)
		{
			_hover_text.text = "";
			_hover_text.CrossFadeAlpha(0f, 0.25f, true);
		}
	}
}
