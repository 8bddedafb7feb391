// Part of the headless Xamarin.Forms platform (stand-in for the Android UI thread): a queue of work for
// the main thread, run when the program pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The main thread's work queue and its SynchronizationContext.
    /// </summary>
    internal class HeadlessMainThread
    {
        readonly object _lock = new object();
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly AutoResetEvent _workArrived = new AutoResetEvent(false);
        readonly object _pumpLock = new object();
        int _mainThreadId = -1;

        [ThreadStatic]
        static int _pumpDepth;

        public HeadlessMainThread()
        {
            SynchronizationContext = new MainThreadSynchronizationContext(this);
        }

        public SynchronizationContext SynchronizationContext { get; }

        public bool IsMainThread => _pumpDepth > 0 || Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        public void SetMainThread(Thread thread)
        {
            _mainThreadId = thread.ManagedThreadId;
        }

        /// <summary>
        /// Queues work for the main thread.
        /// </summary>
        public void Post(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (_lock)
            {
                _queue.Enqueue(action);
            }
            _workArrived.Set();
        }

        /// <summary>
        /// Runs queued work until the queue is empty. An exception from an item is written to the
        /// console and the pump goes on, as an unhandled exception would end the app on a device.
        /// </summary>
        public int Pump()
        {
            var count = 0;
            lock (_pumpLock)
            {
                var previous = SynchronizationContext.Current;
                _pumpDepth++;
                try
                {
                    SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
                    while (TryDequeue(out var action))
                    {
                        count++;
                        try
                        {
                            action();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("[main thread] unhandled: " + ex);
                        }
                    }
                }
                finally
                {
                    _pumpDepth--;
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
            }
            return count;
        }

        /// <summary>
        /// Pumps until done() holds or the timeout passes, sleeping while nothing is queued.
        /// </summary>
        public bool PumpUntil(Func<bool> done, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                Pump();
                if (done())
                {
                    return true;
                }
                var left = timeout - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return done();
                }
                _workArrived.WaitOne(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
        }

        bool TryDequeue(out Action action)
        {
            lock (_lock)
            {
                if (_queue.Count > 0)
                {
                    action = _queue.Dequeue();
                    return true;
                }
            }
            action = null;
            return false;
        }

        /// <summary>
        /// Sends continuations to the main-thread queue.
        /// </summary>
        class MainThreadSynchronizationContext : SynchronizationContext
        {
            readonly HeadlessMainThread _owner;

            public MainThreadSynchronizationContext(HeadlessMainThread owner)
            {
                _owner = owner;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _owner.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_owner.IsMainThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim(false))
                {
                    _owner.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
