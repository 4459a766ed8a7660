// Stand-in for the phone's main thread: one thread runs every piece of UI work in order, as a phone's
// UI thread does, and tells when it has nothing left to do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaNor.Host
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private readonly RequestCounter requests;
        private long lastBusy = Stopwatch.GetTimestamp();
        private int running;
        private int animating;

        public MainLoop()
        {
            requests = new RequestCounter(Touch);
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Raised on the main thread each time the work queue runs dry.</summary>
        public event Action Idle;

        public void Post(Action action)
        {
            Touch();
            queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>Runs the callback on the main thread every interval until it answers false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        /// <summary>
        /// True once no work is queued or running, no web request is in flight and no animation is
        /// under way, and that has lasted the quiet time (so the answer of a request that just ended
        /// has been handed back).
        /// </summary>
        public bool IsSettled(TimeSpan quiet) =>
            queue.Count == 0 && Volatile.Read(ref running) == 0 && requests.InFlight == 0 && Volatile.Read(ref animating) == 0
            && Stopwatch.GetElapsedTime(Interlocked.Read(ref lastBusy)) >= quiet;

        /// <summary>
        /// Told by the animation ticker when it starts and stops: a late tick on a busy machine must
        /// not pass for quiet, or a sliding menu would be read before it has moved.
        /// </summary>
        internal void Animating(bool on)
        {
            Interlocked.Exchange(ref animating, on ? 1 : 0);
            Touch();
        }

        /// <summary>Waits until the loop is settled, at most the given time; answers whether it settled.</summary>
        public bool WaitUntilSettled(TimeSpan max)
        {
            var watch = Stopwatch.StartNew();
            while (!IsSettled(TimeSpan.FromMilliseconds(150)))
            {
                if (watch.Elapsed > max)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        private void Touch() => Interlocked.Exchange(ref lastBusy, Stopwatch.GetTimestamp());

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref running, 1);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception no one caught would end the app on a phone; here it is shown and
                    // the loop goes on, so the rest of the session can still be looked at.
                    Console.Error.WriteLine("Unhandled on the main thread: " + ex);
                }
                finally
                {
                    Touch();
                    Interlocked.Exchange(ref running, 0);
                }
                if (queue.Count == 0)
                {
                    Idle?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Counts the web requests under way: the app makes them with HttpClient, whose own event source
    /// tells when each starts and stops, so the host knows when an answer is still to come.
    /// </summary>
    internal sealed class RequestCounter : EventListener
    {
        private readonly Action changed;
        private int inFlight;

        public RequestCounter(Action changed) => this.changed = changed;

        public int InFlight => Volatile.Read(ref inFlight);

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
            {
                EnableEvents(source, EventLevel.Informational);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (e.EventName == "RequestStop")
            {
                Interlocked.Decrement(ref inFlight);
            }
            changed?.Invoke();
        }
    }
}
