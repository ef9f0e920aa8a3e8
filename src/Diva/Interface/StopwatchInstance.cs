/*
 * Runs a stopwatch that counts minutes, seconds and hundredths in its first text row. The timer
 * button starts and pauses it, and a paused display turns yellow. Reset zeroes the count and
 * pushes earlier readings down into rows two to four. The reset flag keeps the first row showing
 * zeros until the timer is started again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class StopwatchInstance : MonoBehaviour
	{
		public Button _timer_button;
		public Button _reset_button;
		public Text _first_row_text;
		public Text _second_row_text;
		public Text _third_row_text;
		public Text _fourth_row_text;
		private float _timer = 0;
		private bool _timer_activated = false;

		private void Awake()
		{
			_timer_button.onClick.AddListener(StartPauseTimer);
			_reset_button.onClick.AddListener(ResetTimer);
		}

		private void StartPauseTimer()
		{
			_timer_activated = !_timer_activated;
			reset = false;
		}

		private void ResetTimer()
		{
			_timer = 0;
			_timer_activated = false;
			reset = true;
			// Shifts each reading down one row, oldest first so that nothing is overwritten, and
			// blanks any row that held only the zero reading.
			_fourth_row_text.text = _third_row_text.text == zero_string ? "" : _third_row_text.text;
			_third_row_text.text = _second_row_text.text == zero_string ? "" : _second_row_text.text;
			_second_row_text.text = _first_row_text.text == zero_string ? "" : _first_row_text.text;
		}

		private void FixedUpdate()
		{
			if (reset)
			{
				// Writes "00 : 00 : 00", which is the same text as zero_string, on every fixed
				// step while reset is set.
				_first_row_text.text = 00.ToString("00") + " : " + 00.ToString("00") + " : " + 00.ToString("00");
				_first_row_text.color = Color.white;
				_first_row_text.enabled = true;
			}
			else if (_timer_activated)
			{
				_timer += Time.deltaTime;
				_first_row_text.color = Color.white;
				_first_row_text.enabled = true;
				// Minutes are taken modulo an hour. For example, _timer = 125.37 gives "02",
				// seconds "05", and fraction "0.37" trimmed to "37", so the row reads "02 : 05 :
				// 37".
				string minutes = Mathf.Floor((_timer % 3600) / 60).ToString("00");
				string seconds = Mathf.Floor(_timer % 60).ToString("00");
				string milliseconds = (_timer - System.Math.Truncate(_timer)).ToString("F2");
				_first_row_text.text = minutes + " : " + seconds + " : " + milliseconds.Substring(2, 2);
			}
			else
			{
				_first_row_text.color = Color.yellow;
			}
		}

		private bool reset = true;

		private string zero_string = "00 : 00 : 00";
	}
}
