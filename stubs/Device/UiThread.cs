// Part of the phone stand-in: the one UI thread that runs commands, alerts and
// BeginInvokeOnMainThread, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>The last exception that escaped work on this thread.</summary>
        public Exception LastError { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state)).Wait();

        public override SynchronizationContext CreateCopy() => this;

        public void Invoke(Action action)
        {
            Interlocked.Increment(ref _pending);
            _work.Add(action);
        }

        /// <summary>Runs the action on the UI thread and completes when it has run.</summary>
        public Task Run(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Invoke(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        /// <summary>Runs the function on the UI thread and waits for the task it starts.</summary>
        public Task Run(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>();
            Invoke(async () =>
            {
                try { await action(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        /// <summary>Waits until no work is queued and the time has passed with none coming.</summary>
        public void WaitIdle(TimeSpan quiet)
        {
            var idleSince = DateTime.UtcNow;
            while (DateTime.UtcNow - idleSince < quiet)
            {
                Thread.Sleep(20);
                if (Volatile.Read(ref _pending) > 0)
                    idleSince = DateTime.UtcNow;
            }
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _work.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { LastError = ex; Console.Error.WriteLine(ex); }
                finally { Interlocked.Decrement(ref _pending); }
            }
        }
    }
}
