// Stand-in for Silverlight's System.Windows.Threading: the one UI dispatcher, pumped by the phone,
// and DispatcherTimer, which ticks through it at its interval in real time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        /// <summary>
        /// Only queues the action, which runs when Pump drains the queue; it returns nothing,
        /// unlike Silverlight, whose BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }

        internal void Clear()
        {
            queue.Clear();
            Timers.Clear();
        }

        /// <summary>
        /// Runs what is queued and the timers that fall due until the time is up.
        /// </summary>
        internal void Pump(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            while (true)
            {
                while (queue.Count > 0)
                {
                    Application.Run(queue.Dequeue());
                }

                var now = DateTime.UtcNow;
                var due = Timers.FirstOrDefault(t => t.Due <= now);
                if (due != null)
                {
                    due.Due += due.Interval;
                    Application.Run(due.OnTick);
                    continue;
                }

                if (now >= end)
                {
                    return;
                }

                var next = Timers.Select(t => t.Due).Append(end).Min();
                Thread.Sleep(next - now);
            }
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        internal DateTime Due { get; set; }

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            if (!Dispatcher.UI.Timers.Contains(this))
            {
                Dispatcher.UI.Timers.Add(this);
            }
        }

        public void Stop()
        {
            Dispatcher.UI.Timers.Remove(this);
        }

        internal void OnTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
