using System.Threading;
using Diva;
using Xunit;

namespace Tests.Core
{
    public class RunnableThreadRules
    {
        private class Job : RunnableThread
        {
            public readonly ManualResetEventSlim _release = new ManualResetEventSlim();
            public readonly ManualResetEventSlim _done = new ManualResetEventSlim();
            public bool ThreadRunning() { return _running; }

            protected override void Run()
            {
                _release.Wait();
                Stop();
                _done.Set();
            }
        }

        [Fact]
        public void RunsOnItsOwnThreadUntilItStops()
        {
            Job job = new Job();
            job.Start();
            Assert.True(job.ThreadRunning());
            job._release.Set();
            Assert.True(job._done.Wait(5000));
            Assert.False(job.ThreadRunning());
        }
    }
}
