// Stand-in of the Silverlight/Windows Phone 7 platform: the UI thread's dispatcher queue and timer.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Queued work and timer ticks run only when the host calls RunPending, RunUntil or RunFor,
    /// rather than on the platform's own message loop; one Dispatcher serves the whole app.
    /// </summary>
    public sealed class DispatcherOperation
    {
        internal DispatcherOperation(Delegate method, object[] args) { Method = method; Args = args; }
        internal readonly Delegate Method;
        internal readonly object[] Args;
    }

    /// <summary>One queue for the whole app; the host runs it (RunPending / RunUntil) on its UI thread.</summary>
    public sealed class Dispatcher
    {
        readonly Queue<DispatcherOperation> queue = new Queue<DispatcherOperation>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        Thread thread;

        internal Dispatcher() { }

        internal static readonly Dispatcher Main = new Dispatcher();

        /// <summary>Every exception thrown by queued work, after Application.UnhandledException saw it (a host prints them).</summary>
        public readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// This gives true on every thread until a thread is attached or RunPending first runs,
        /// whereas the platform gives true only on the UI thread.
        /// </summary>
        public bool CheckAccess()
        {
            return thread == null || thread == Thread.CurrentThread;
        }

        public DispatcherOperation BeginInvoke(Action a) { return Enqueue(new DispatcherOperation(a, null)); }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) { return Enqueue(new DispatcherOperation(d, args)); }

        DispatcherOperation Enqueue(DispatcherOperation op)
        {
            lock (queue) queue.Enqueue(op);
            signal.Set();
            return op;
        }

        internal void AddTimer(DispatcherTimer t) { lock (timers) if (!timers.Contains(t)) timers.Add(t); signal.Set(); }
        internal void RemoveTimer(DispatcherTimer t) { lock (timers) timers.Remove(t); }

        /// <summary>Makes the calling thread the UI thread.</summary>
        public void AttachToCurrentThread() { thread = Thread.CurrentThread; }

        /// <summary>Runs everything queued now (and work queued by it) plus due timer ticks; true if anything ran.</summary>
        public bool RunPending()
        {
            if (thread == null) thread = Thread.CurrentThread;
            bool ran = false;
            for (int guard = 0; guard < 100000; guard++)
            {
                DispatcherOperation op = null;
                lock (queue) if (queue.Count > 0) op = queue.Dequeue();
                if (op == null)
                {
                    DispatcherTimer due = null;
                    DateTime now = DateTime.UtcNow;
                    lock (timers)
                        foreach (DispatcherTimer t in timers)
                            if (t.Due <= now && (due == null || t.Due < due.Due)) due = t;
                    if (due == null) break;
                    due.Due = now + (due.Interval > TimeSpan.Zero ? due.Interval : TimeSpan.FromMilliseconds(1));
                    op = new DispatcherOperation(new Action(due.RaiseTick), null);
                }
                ran = true;
                Invoke(op);
            }
            return ran;
        }

        void Invoke(DispatcherOperation op)
        {
            try
            {
                if (op.Method is Action a) a();
                else op.Method.DynamicInvoke(op.Args);
            }
            catch (Exception ex)
            {
                if (ex is Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                lock (Exceptions) Exceptions.Add(ex);
                if (!Application.RaiseUnhandled(ex)) Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        /// <summary>Runs the queue until done() is true or the timeout passes; returns done().</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                RunPending();
                if (done()) return true;
                TimeSpan left = timeout - sw.Elapsed;
                if (left <= TimeSpan.Zero) return false;
                signal.WaitOne(Min(left, NextTimer()));
            }
        }

        /// <summary>Runs the queue for the given time.</summary>
        public void RunFor(TimeSpan time) { RunUntil(() => false, time); }

        TimeSpan NextTimer()
        {
            TimeSpan wait = TimeSpan.FromMilliseconds(50);
            DateTime now = DateTime.UtcNow;
            lock (timers) foreach (DispatcherTimer t in timers) wait = Min(wait, t.Due - now);
            return wait < TimeSpan.Zero ? TimeSpan.Zero : wait;
        }

        static TimeSpan Min(TimeSpan a, TimeSpan b) { return a < b ? a : b; }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            IsEnabled = true;
            Deployment.Current.Dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Deployment.Current.Dispatcher.RemoveTimer(this);
        }

        internal void RaiseTick() { if (IsEnabled && Tick != null) Tick(this, EventArgs.Empty); }
    }
}
