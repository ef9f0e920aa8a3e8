/*
 * Makes the draggable marker on the colour field work both ways. SetColor positions it from a
 * colour. Dragging it samples the picker's texture under its new position and fires the change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Diva.Interface
{
    public class ColorPointController : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler
    {

        public HSVColorPicker _hsv_color_picker;

        public void SetColor(Color color)
        {
            Color hsl = HSVUtilities.RGBtoHSL(color);
            RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;
            RectTransform parent_rt = ((RectTransform)rt.parent);
            // RGBtoHSL packs hue into r and lightness into b, so x = lightness × width and y = hue
            // × height. For example, pure red gives h = 0 and l = 0.5, which places the marker at
            // the horizontal middle of the bottom edge.
            rt.localPosition = new Vector3(hsl.b * parent_rt.rect.width, hsl.r * parent_rt.rect.height);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            (GetComponent(typeof(Image)) as Image).color = new Color(0.7f, 0.7f, 0.7f);
        }

		public void OnPointerExit(PointerEventData eventData)
		{
			(GetComponent(typeof(Image)) as Image).color = Color.white;
		}

		public void OnDrag(PointerEventData eventData)
        {
            Vector3 worldPoint;
            RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;
            RectTransform parent_rt = ((RectTransform)rt.parent);

            // The pointer is projected onto the parent field, not the marker, and clamped with the
            // same rules as ColorPicker. The marker is placed directly at that point, so
            // UpdatePoint is not called.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(parent_rt, eventData.position, eventData.pressEventCamera, out worldPoint))
            {
                float x = worldPoint.x - parent_rt.position.x;
                x = Mathf.Max(x, parent_rt.rect.x);
                x = Mathf.Min(x, parent_rt.rect.x + parent_rt.rect.width);


                float y = worldPoint.y - parent_rt.position.y;
                y = Mathf.Min(y, parent_rt.rect.height);
                y = Mathf.Max(y, 0);

                rt.localPosition = new Vector3(x, y);

                _hsv_color_picker.SampleHSVTexture(x, y);
                _hsv_color_picker.FireColorChange();
            }
        }
    }
}
