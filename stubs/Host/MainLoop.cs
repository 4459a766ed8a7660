// Stand-in for the phone's main thread: one thread runs every piece of UI work in order, as a phone's
// UI thread does, and tells when it has nothing left to do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace TorsaNor.Host
{
    public sealed class MainLoop : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private int requestsInFlight;
        private long lastBusy = Stopwatch.GetTimestamp();
        private int running;

        public MainLoop()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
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
        /// True once no work is queued or running and no web request is in flight, and that has lasted
        /// the quiet time (so the answer of a request that just ended has been handed back).
        /// </summary>
        public bool IsSettled(TimeSpan quiet) =>
            queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref requestsInFlight) == 0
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

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, name => name == "System.Net.Http.HttpRequestOut" || name.StartsWith("System.Net.Http.HttpRequestOut.", StringComparison.Ordinal));
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            // The app makes its requests with HttpClient; counting them tells when an answer is
            // still to come.
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref requestsInFlight);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref requestsInFlight);
            }
            Touch();
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}
