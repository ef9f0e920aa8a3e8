/*
 * Fades this Text out over _cross_fade_time seconds and then disables its GameObject, restarting
 * the fade each time it is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class CrossFadeText : MonoBehaviour
	{
		public float _cross_fade_time = 5f;
		public Color color = Color.white;

		private Text _text = null;
		private float _timer = 0f;

		private void Awake()
		{
			_text = GetComponent<Text>();
		}

		private void OnEnable()
		{
			_text.color = Color.white;
			_timer = 0f;
		}

		private void Update()
		{
			if (_timer < _cross_fade_time)
			{
				// Alpha falls linearly; with the default of 5 seconds it is 0.5 after 2.5 seconds.
				color.a = 1f - _timer / _cross_fade_time;
				_text.color = color;
				_timer += Time.deltaTime;
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
