/*
 * Tracks a frame count, a current frame and a play flag for a film player, and mirrors the
 * position on the controller widget as "current/total" centre text. Initialize should run before
 * Enable so the total is right. Enable puts forward and backward icons on the east and west
 * buttons and then rewrites the text from the stored frame. Next and Previous only reset the north
 * icon to play, and Play and Pause only set the flag that IsPlaying reports. PlayerWidgetInstance
 * only holds references to widget controls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Film.Player
{
    public class PlayerInstance : VRFunction
    {
        /// <summary>
        /// Starts at 1, so the text reads ".../1" if Initialize is never called.
        /// </summary>
        private uint _number_of_frames = 1;
        [Header("Player Specific")]
        private uint _current_frame;

        private bool _play_mode;

        //------------------------------------------------------------
        // METHODS

        public override void Setup()
        {
        }

        public void Initialize(uint number_of_frames)
        {
            // Setup instance game object
            this._root_gameobject.transform.SetParent(this.transform);

            this._number_of_frames = number_of_frames;
        }

        public override void Enable()
        {
            // This "1/N" text is replaced at once by SetCurrentFrame at the end of Enable.
            Globals.GetControllerWidgetManager()?.SetCentreText("1" + "/" + this._number_of_frames.ToString());
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("forward"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("backward"), Color.white);
            // On the first Enable _current_frame is still 0, so the text ends up as "0/N"; the
            // value is shown as given, with no check against the total.
            SetCurrentFrame(this._current_frame);
        }

        public override void Reset()
        {
        }

        public void Next()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("play"), Color.white);
        }

        public void Previous()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("play"), Color.white);
        }

        public void Play()
        {
            this._play_mode = true;
        }

        public void Pause()
        {
            this._play_mode = false;
        }

        public bool IsPlaying()
        {
            return this._play_mode;
        }

        public void SetCurrentFrame(uint current_frame)
        {
            this._current_frame = current_frame;
            Globals.GetControllerWidgetManager()?.SetCentreText(current_frame + "/" + this._number_of_frames);
        }

        public override void Disable()
        {
            base.Disable();
        }
    }

    public class PlayerWidgetInstance : MonoBehaviour
    {
        //------------------------------------------------------------
        // MEMBERS
        public Button _previous;
        public Button _play;
        public Button _pause;
        public Button _next;
        public Slider _frame_slider;
        public Text _current_frame;
        public Text _number_of_frames;
    }
}
