using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A time provider that runs from a settable base time at a scaled rate.
    /// </summary>
    public class TimeBaseTimeProvider : ITimeProvider
    {
        // we use the "local" timer, we add virtual time to it
        // - this makes sure Stopwatch are fine
        private DateTime m_Base;
        private DateTime m_BaseRealTime;

        /// <summary>
        /// A null base time starts the virtual clock at the current UTC time.
        /// </summary>
        public TimeBaseTimeProvider(DateTime? baseTime = null, double multiplier = 1)
        {
            Base = baseTime ?? DateTime.UtcNow;
            Multiplier = multiplier;
        }

        public DateTime Base
        {
            get { return m_Base; }
            // Setting Base also restarts the real-time reference, so the virtual clock reads
            // exactly the new value at the moment of assignment and then advances from there.
            set { m_Base = value.ToUniversalTime(); m_BaseRealTime = DateTime.UtcNow; }
        }

        private double m_Multiplier;

        public double Multiplier
        {
            get { return m_Multiplier; }
            // Rebase at the current virtual time so only time after the change runs at the new rate.
            set { Base = UtcNow; m_Multiplier = value; }
        }

        public DateTime NowLocal 
        {
            get { return UtcNow.ToLocalTime(); }
        }

        public DateTime UtcNow
        {
            get
            {
                // Real time elapsed since Base was last set, scaled by Multiplier; with multiplier
                // 2, ten real seconds after setting Base this returns Base plus twenty seconds.
                var timeDiff = DateTime.UtcNow - m_BaseRealTime;
                var timeSpan = TimeSpan.FromMilliseconds(timeDiff.TotalMilliseconds * Multiplier);
                return Base + timeSpan;
            }
        }

        public int ScaledMs(int milliseconds)
        {
            // Converts a virtual duration into real milliseconds; with multiplier 4, a 1000 ms
            // virtual wait becomes 250 ms real. The result is truncated toward zero.
            return (int) (milliseconds / Multiplier);
        }
    }
}
