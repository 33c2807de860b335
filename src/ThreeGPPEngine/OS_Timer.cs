using System;
using System.Diagnostics;
using System.Threading;

namespace ThreeGPPEngine
{
    /// <summary>
    /// One-shot timer: SetExpiry arms it, HasExpired tells whether the armed time has passed,
    /// and Elapsed is raised once per expiry on a thread-pool thread. Built on a managed timer
    /// so that it runs wherever the stack runs.
    /// </summary>
    public class OS_Timer : IDisposable
    {
        public enum Mode { ONE_SHOT }

        public event EventHandler Elapsed;

        private readonly object _locker = new object();
        private Timer _timer;
        private long _deadline;
        private bool _armed;

        public OS_Timer(Mode mode)
        {
        }

        public void SetExpiry(int msec)
        {
            msec = Math.Max(0, msec);
            lock (_locker)
            {
                _deadline = Stopwatch.GetTimestamp() + msec * Stopwatch.Frequency / 1000;
                _armed = true;
                if (Elapsed == null)      // nobody listens: HasExpired alone needs no timer
                    return;
                if (_timer == null)
                    _timer = new Timer(OnTimer);
                _timer.Change(msec, Timeout.Infinite);
            }
        }

        public bool HasExpired()
        {
            lock (_locker)
                return _armed && Stopwatch.GetTimestamp() >= _deadline;
        }

        public void Stop()
        {
            lock (_locker)
            {
                _armed = false;
                if (_timer != null)
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void OnTimer(object state)
        {
            lock (_locker)
            {
                if (!_armed || Stopwatch.GetTimestamp() < _deadline)
                    return;
            }
            EventHandler handler = Elapsed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
            lock (_locker)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = null;
            }
        }
    }
}
