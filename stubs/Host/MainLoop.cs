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
        private readonly HashSet<Timer> timers = new HashSet<Timer>();
        private long lastBusy = Stopwatch.GetTimestamp();
        private int running;
        private int ticking;

        public MainLoop()
        {
            requests = new RequestCounter(Touch);
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Set while the animation ticker runs: the screen is still moving, even between two ticks.</summary>
        internal bool Ticking
        {
            set
            {
                Volatile.Write(ref ticking, value ? 1 : 0);
                Touch();
            }
        }

        /// <summary>What no one caught on the main thread: on a phone, each of these would have ended the app.</summary>
        public ConcurrentQueue<Exception> Unhandled { get; } = new ConcurrentQueue<Exception>();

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
                    lock (timers)
                    {
                        timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }), null, Timeout.InfiniteTimeSpan, interval);
            // Held until it ends: a timer nothing refers to is collected and stops, as no phone's would.
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(interval, interval);
        }

        /// <summary>
        /// True once no work is queued or running, no animation runs and no web request is in flight,
        /// and that has lasted the quiet time (so the answer of a request that just ended has been handed
        /// back).
        /// </summary>
        public bool IsSettled(TimeSpan quiet) =>
            queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref ticking) == 0 && requests.InFlight == 0
            && Stopwatch.GetElapsedTime(Interlocked.Read(ref lastBusy)) >= quiet;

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
                    Unhandled.Enqueue(ex);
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
