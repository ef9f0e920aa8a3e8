using System.Threading;

namespace Diva
{
    /// <summary>
    /// Runs Run on its own background thread. _running is true from Start until Stop, which Run
    /// calls itself when its work is done.
    /// </summary>
    public abstract class RunnableThread
    {
        protected volatile bool _running;
        private Thread _thread;

        protected abstract void Run();

        public void Start()
        {
            _running = true;
            _thread = new Thread(Run);
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
        }
    }
}
