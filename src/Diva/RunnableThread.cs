using System.Threading;

namespace Diva
{
    /// <summary>
    /// Runs Run on its own thread, a background one unless _background is false: such a thread
    /// keeps the program from ending before its work is done. _running is true from Start until
    /// Stop, which Run calls itself when its work is done.
    /// </summary>
    public abstract class RunnableThread
    {
        protected volatile bool _running;
        protected bool _background = true;
        private Thread _thread;

        protected abstract void Run();

        public void Start()
        {
            _running = true;
            _thread = new Thread(Run);
            _thread.IsBackground = _background;
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
        }
    }
}
