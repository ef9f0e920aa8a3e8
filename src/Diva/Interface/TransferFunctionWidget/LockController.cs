using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Sits on the lock toggle. Every change of the toggle, by a click or by the panel,
    /// initialises the lock anew; a right click opens the lock settings.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class LockController : MonoBehaviour, IPointerClickHandler
    {
        public event NoParametersEventHandler OnOpenSettings;
        public event NoParametersEventHandler OnInitialize;

        private void Awake()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(delegate { OnInitialize?.Invoke(); });
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnOpenSettings?.Invoke();
            }
        }
    }
}
