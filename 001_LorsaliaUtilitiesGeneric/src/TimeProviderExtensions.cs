/*
 * Sleep and delay helpers that take durations in the provider's virtual time and pass ScaledMs of
 * them to real-time waits; with TimeBaseTimeProvider at Multiplier 2, a 10000 ms request waits
 * 5000 ms of real time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Extensions to time provider to mimic Sleep like static time functions
    /// </summary>
    public static class TimeProviderExtensions
    {
        public static void Sleep(this ITimeProvider tp, int milliseconds)
        {
            ThreadUtilities.GuaranteedSleep(tp.ScaledMs(milliseconds));
        }

        public static Task TaskDelay(this ITimeProvider tp, TimeSpan ts, CancellationToken? cancelToken = null)
        {
            // Fractional milliseconds are dropped by the cast.
            return TaskDelay(tp, (int)ts.TotalMilliseconds, cancelToken);
        }

        public static Task TaskDelay(this ITimeProvider tp, int milliseconds, CancellationToken? cancelToken = null)
        {
            if (cancelToken != null)
            {
                return Task.Delay(tp.ScaledMs(milliseconds), cancelToken.Value);
            }
            return Task.Delay(tp.ScaledMs(milliseconds));
        }

        public static Task TaskDelayUntil(this ITimeProvider tp, DateTime delayTill, CancellationToken? cancelToken = null)
        {
            var span = delayTill.ToUniversalTime() - tp.UtcNow;
            // The span is the virtual time still remaining; a target at or before the provider's
            // current time gets an empty started task instead of a delay.
            if (span.Ticks > 0)
            {
                return tp.TaskDelay(span, cancelToken);
            }
            return Task.Factory.StartNew(() => { });
        }
    }


}
