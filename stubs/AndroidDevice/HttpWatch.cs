// Part of the device/launcher stand-in (stubs/AndroidDevice, not part of the app): what the
// device's screen, and the tests, wait for before they look at the app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidDevice
{
    /// <summary>
    /// Counts the app's HTTP requests under way (from HttpClient's diagnostic events), so the
    /// screen (and a test) waits for the backend's answer.
    /// </summary>
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int _inFlight;

        private static IDisposable _subscription;

        public static int InFlight => Volatile.Read(ref _inFlight);

        /// <summary>Starts counting (before the first request is made); a second call does nothing.</summary>
        public static void Start()
        {
            _subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref _inFlight);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
