// Stand-in for Silverlight's UI thread: one dispatcher, pumped by the thread that runs the phone (PhoneHost's loop, or a test).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherOperation { }

    public class Dispatcher
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);

        /// <summary>The thread that pumps this dispatcher from now on; work and timers left from before are dropped.</summary>
        public void Attach()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            lock (queue) queue.Clear();
            lock (timers) timers.Clear();
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (queue) queue.Enqueue(a);
            signal.Set();
            return new DispatcherOperation();
        }

        /// <summary>The phone's clock moves on: timers fall due as if the time had passed.</summary>
        public void Elapse(TimeSpan time)
        {
            lock (timers) foreach (var t in timers) t.Shift(time);
        }

        internal void AddTimer(DispatcherTimer t) { lock (timers) if (!timers.Contains(t)) timers.Add(t); }
        internal void RemoveTimer(DispatcherTimer t) { lock (timers) timers.Remove(t); }

        /// <summary>Runs the queued work and the due timer ticks; returns how many ran.</summary>
        public int RunPending()
        {
            int ran = 0;
            int count;
            lock (queue) count = queue.Count;
            for (; ran < count; ran++)      // what this work queues runs on the next round
            {
                Action a;
                lock (queue) a = queue.Dequeue();
                Run(a);
            }
            List<DispatcherTimer> due;
            lock (timers) due = timers.FindAll(t => t.Due);
            foreach (var t in due)
            {
                t.Restart();
                Run(t.RaiseTick);
                ran++;
            }
            return ran;
        }

        /// <summary>Pumps for the given time, running work as it arrives.</summary>
        public void Pump(TimeSpan time)
        {
            var sw = Stopwatch.StartNew();
            do
            {
                RunPending();
                var left = time - sw.Elapsed;
                if (left <= TimeSpan.Zero) break;
                signal.WaitOne(left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
            } while (true);
        }

        /// <summary>Pumps until the condition holds or the time is up; returns the condition.</summary>
        public bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                RunPending();
                if (condition()) return true;
                if (sw.Elapsed > timeout) return false;
                signal.WaitOne(20);
            }
        }

        static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                WindowsPhone.Phone.Show("Unhandled: " + e);
                Application.Current?.RaiseUnhandledException(e);
            }
        }
    }

    /// <summary>The UI thread's context: work posted to it (WebClient's completion events) runs through the dispatcher.</summary>
    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { d(state); }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    /// <summary>
    /// Ticks come only while a thread pumps the dispatcher, and Elapse moves this clock;
    /// Silverlight's timers fire on the UI thread's own loop.
    /// </summary>
    public class DispatcherTimer
    {
        DateTime next;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Restart();
            Deployment.Current.Dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Deployment.Current.Dispatcher.RemoveTimer(this);
        }

        internal bool Due { get { return IsEnabled && DateTime.UtcNow >= next; } }
        internal void Restart() { next = DateTime.UtcNow + Interval; }
        internal void Shift(TimeSpan time) { next -= time; }
        internal void RaiseTick() { if (IsEnabled) Tick?.Invoke(this, EventArgs.Empty); }
    }
}
