/*
 * Turns a click on the colour field into a colour selection. It measures the click as an offset
 * from the field's pivot, clamps it into the field, and hands it to the HSV picker. The picker
 * samples its texture, moves the marker to match, and fires the change.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Interface
{
    public class ColorPicker : MonoBehaviour, IPointerClickHandler
    {

        public HSVColorPicker _hsv_color_picker;

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector3 worldPoint;
            RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out worldPoint))
            {
                // x is clamped between rect.x and rect.x + width, while y is clamped to 0 through
                // height.
                float x = worldPoint.x - rt.position.x;
                x = Mathf.Max(x, rt.rect.x);
                x = Mathf.Min(x, rt.rect.x + rt.rect.width);

                float y = worldPoint.y - rt.position.y;
                y = Mathf.Min(y, rt.rect.height);
                y = Mathf.Max(y, 0);

                _hsv_color_picker.SampleHSVTexture(x, y);
                _hsv_color_picker.UpdatePoint();
                _hsv_color_picker.FireColorChange();
            }
        }
    }
}
