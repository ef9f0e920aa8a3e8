// Stands in for the InputSimulator library (WindowsInput): there is no Windows here, so key presses are logged.
using WindowsInput.Native;

namespace WindowsInput
{
    public interface IKeyboardSimulator
    {
        IKeyboardSimulator KeyDown(VirtualKeyCode keyCode);
        IKeyboardSimulator KeyUp(VirtualKeyCode keyCode);
    }

    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();

        private class KeyboardSimulator : IKeyboardSimulator
        {
            public IKeyboardSimulator KeyDown(VirtualKeyCode keyCode)
            {
                UnityEngine.Debug.Log("Key down: " + keyCode);
                return this;
            }

            public IKeyboardSimulator KeyUp(VirtualKeyCode keyCode)
            {
                UnityEngine.Debug.Log("Key up: " + keyCode);
                return this;
            }
        }
    }
}
