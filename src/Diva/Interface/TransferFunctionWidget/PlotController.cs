using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Base of the plots that take new points: a left click adds one where it lands, in the plot's
    /// local coordinates (those of its points' localPosition).
    /// </summary>
    public abstract class PlotController : MonoBehaviour, IPointerClickHandler
    {
        public event FloatFloatEventHandler OnAddPoint;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left &&
                PointController.LocalPoint(GetComponent(typeof(RectTransform)) as RectTransform, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                OnAddPoint?.Invoke(local.x, local.y);
            }
        }
    }
}
