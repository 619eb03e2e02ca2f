using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// An event that can be counted against a flood limit: events with the same key are the same event.
    /// </summary>
    public interface IEventFloodLimitable
    {
        string DetectionKey();
        object CreateFloodEventData();
    }

    public class FloodEvent
    {
        public string Key { get; set; }
        /// <summary>
        /// Number of occurrences in the interval, those let through included.
        /// </summary>
        public long Count { get; set; }
        /// <summary>
        /// From CreateFloodEventData of the first occurrence that was held back.
        /// </summary>
        public object Data { get; set; }
    }

    public class EventFloodArgs : EventArgs
    {
        public List<FloodEvent> FloodEvents { get; set; }
    }

    public delegate void EventFloodHandler(EventFloodLimiter sender, EventFloodArgs args);

    /// <summary>
    /// Counts events by key in fixed intervals. In each interval the first MaxPerInterval events of a key go
    /// through; the rest are held back, and at the end of the interval Flooded reports every key that was held back.
    /// </summary>
    public class EventFloodLimiter
    {
        private readonly object m_Lock = new object();
        private Dictionary<string, FloodEvent> m_Counts = new Dictionary<string, FloodEvent>();
        private Timer m_Timer;

        public event EventFloodHandler Flooded;

        public TimeSpan FloodInterval { get; set; } = TimeSpan.FromSeconds(1);

        public int MaxPerInterval { get; set; } = 10;

        public void Start()
        {
            m_Timer = new Timer(_ => EndInterval(), null, FloodInterval, FloodInterval);
        }

        public bool IsFlooded(IEventFloodLimitable item)
        {
            var key = item.DetectionKey();
            lock (m_Lock)
            {
                FloodEvent fe;
                if (!m_Counts.TryGetValue(key, out fe))
                    m_Counts[key] = fe = new FloodEvent { Key = key };
                fe.Count++;
                if (fe.Count <= MaxPerInterval)
                    return false;
                if (fe.Data == null)
                    fe.Data = item.CreateFloodEventData();
                return true;
            }
        }

        /// <summary>
        /// Starts a new interval and reports the keys that were held back in the one that ended.
        /// </summary>
        internal void EndInterval()
        {
            List<FloodEvent> flooded;
            lock (m_Lock)
            {
                flooded = m_Counts.Values.Where(v => v.Count > MaxPerInterval).ToList();
                m_Counts = new Dictionary<string, FloodEvent>();
                m_Timer?.Change(FloodInterval, FloodInterval);
            }
            if (flooded.Any())
                Flooded?.Invoke(this, new EventFloodArgs { FloodEvents = flooded });
        }
    }
}
