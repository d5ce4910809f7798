// Stand-in for the phone's UI thread and its dispatcher: one thread that runs posted work in
// order, with a SynchronizationContext so WebClient raises its events on it, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Device
{
    public class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;

        /// <summary>What went wrong in the app's own handlers, for the screen.</summary>
        public event Action<Exception> Failed;

        public UiThread()
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        /// <summary>True while work is queued or running.</summary>
        public bool Busy { get { return Volatile.Read(ref pending) > 0; } }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public void Post(Action action) { Post(_ => action(), null); }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception ex) { Failed?.Invoke(ex); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }
    }
}
