using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AndroidDevice;
using Xamarin.Forms;
using Xunit;

namespace Gartevik.Tests
{
    /// <summary>
    /// The test's hand on the headless main thread. As on a device, the app runs on the main thread
    /// alone: a test hands its steps to the main-thread queue and pumps it, so every await of the
    /// app comes back to the queue and runs while the test pumps, never beside the test. Every wait
    /// is bounded and fails with what it waited for.
    /// </summary>
    internal static class Ui
    {
        /// <summary>How long a condition is waited for.</summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private static readonly TimeSpan StepsTimeout = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Runs the test's steps on the main thread, as a touch runs there, and pumps until they
        /// have ended; their failure is the test's.
        /// </summary>
        public static void Run(Func<Task> steps)
        {
            Task task = null;
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    task = steps();
                }
                catch (Exception ex)
                {
                    task = Task.FromException(ex);
                }
            });
            if (!Forms.PumpMainThreadUntil(() => task?.IsCompleted == true, StepsTimeout))
            {
                Assert.Fail($"The steps on the main thread did not end within {StepsTimeout.TotalMinutes:0} minutes.");
            }
            task.GetAwaiter().GetResult();
        }

        /// <inheritdoc cref="Run(Func{Task})"/>
        public static void Run(Action steps) => Run(() =>
        {
            steps();
            return Task.CompletedTask;
        });

        /// <summary>
        /// Pumps the main thread until <paramref name="done"/> holds (a condition that throws does
        /// not hold yet); fails after <see cref="Timeout"/> with the condition's text.
        /// </summary>
        public static void WaitFor(Func<bool> done, [CallerArgumentExpression("done")] string condition = null)
        {
            Exception last = null;
            bool Holds()
            {
                try
                {
                    return done();
                }
                catch (Exception ex)
                {
                    last = ex;
                    return false;
                }
            }

            if (!Forms.PumpMainThreadUntil(Holds, Timeout))
            {
                Assert.Fail($"Still not true after {Timeout.TotalSeconds:0} s: {condition}" + (last == null ? "" : $" (last: {last.GetType().Name}: {last.Message})"));
            }
        }

        /// <summary>
        /// Pumps until the app is idle: no HTTP request under way for a quiet 150 ms (at most 10 s;
        /// timers and animations go on posting), so what it still loads has ended before the test
        /// goes on, or before its app and server are closed.
        /// </summary>
        public static void Settle()
        {
            var quiet = Stopwatch.StartNew();
            var total = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < 150 && total.Elapsed < TimeSpan.FromSeconds(10))
            {
                Forms.PumpMainThread();
                if (HttpWatch.InFlight > 0)
                {
                    quiet.Restart();
                }
                Thread.Sleep(5);
            }
        }
    }
}
