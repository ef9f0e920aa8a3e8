using System.IO;

namespace Diva.Export
{
    /// <summary>
    /// Writes a text as one line to a file (appended or replacing it) on its own thread.
    /// Writes never overlap, and a thread stopped before its write begins writes nothing, so the
    /// newest of several writes to one file wins. The program does not end before a write is done.
    /// </summary>
    public class WritingThread : RunnableThread
    {
        private static readonly object _write_lock = new object();
        private readonly string _path, _text;
        private readonly bool _append;

        public WritingThread(string path, string text, bool append)
        {
            _path = path;
            _text = text;
            _append = append;
            _background = false;
        }

        protected override void Run()
        {
            lock (_write_lock)
            {
                if (_running)
                {
                    using (StreamWriter writer = new StreamWriter(_path, _append))
                    {
                        writer.WriteLine(_text);
                    }
                }
            }
            Stop();
        }
    }
}
