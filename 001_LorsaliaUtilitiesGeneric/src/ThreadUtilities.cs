using System.Threading;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    public static class ThreadUtilities
    {
        private static object sm_LockObject = new object();

        /// <summary>
        /// Zero or negative durations return immediately.
        /// </summary>
        public static void GuaranteedSleep(TimeSpan duration)
        {
            if (duration > TimeSpan.Zero)
            {
                GuaranteedSleep((int)(duration.TotalMilliseconds));
            }
        }

        /// <summary>
        /// Thread.Sleep can return before the full time has passed, so the Stopwatch decides, and
        /// the loop sleeps again for the remainder.
        /// </summary>
        public static void GuaranteedSleep(int sleepForMs)
        {
            var sw = Stopwatch.StartNew();
            var elapsed = 0;
            while (elapsed < sleepForMs)
            {
                Thread.Sleep(sleepForMs - elapsed);
                elapsed = (int)sw.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// tm is compared with UtcNow, so it must be a UTC time; a local time shifts the wait by
        /// the UTC offset.
        /// </summary>
        public static void GuarenteedSleepUntil(DateTime tm)
        {
            while (true)
            {
                TimeSpan remaining = tm - DateTime.UtcNow;

                if (remaining <= TimeSpan.Zero)
                {
                    break;
                }

                Thread.Sleep((int)remaining.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Items are split by stride: thread k handles k, k+n, k+2n and so on. For example, with 3
        /// threads and 7 items, thread 0 gets 0, 3 and 6, thread 1 gets 1 and 4, and thread 2 gets
        /// 2 and 5.
        /// </summary>
        public static RunSimultaneouslyResult RunSimultaneously<T>(int numberInParallel,
            IList<T> items, Action<T, int, int> action, TimeSpan waitTime = default(TimeSpan))
        {
            return RunSimultaneously(numberInParallel,
                (int startOffset) =>
                {
                    var index = startOffset;
                    while (index < items.Count)
                    {
                        action(items[index], index, startOffset);
                        index += numberInParallel;
                    }
                }
                , waitTime);
        }

        /// <summary>
        /// Exceptions from action are collected into the result, never thrown. The default waitTime
        /// means each thread is joined with no limit.
        /// </summary>
        public static RunSimultaneouslyResult RunSimultaneously(
            int number, Action<int> action, TimeSpan waitTime = default(TimeSpan))
        {
            var exceptions = new ConcurrentQueue<Exception>();

            var paramThreadStart = new ParameterizedThreadStart(
                n =>
                {
                    try
                    {
                        action((int)n);
                    }
                    catch (ThreadAbortException ex)
                    {
                        exceptions.Enqueue(ex);
                        // ResetAbort lets the thread end normally, with the abort recorded like
                        // any other exception.
                        Thread.ResetAbort();
                    }
                    catch (Exception ex)
                    {
                        exceptions.Enqueue(ex);
                    }
                });

            Thread[] threads = new Thread[number];

            for (var i = 0; i < number; ++i)
            {
                threads[i] = new Thread(paramThreadStart);
                threads[i].Name = "RunSimultaneously-" + i;
                threads[i].IsBackground = true;
            }

            // Started before the threads so that Elapsed also covers their start-up.
            var stopwatch = Stopwatch.StartNew();
            for (var i = 0; i < number; ++i)
            {
                threads[i].Start(i);
            }

            // waitTime is one total budget; each Join gets only what remains of it.
            var stopwatch2 = Stopwatch.StartNew();
            foreach (var thread in threads)
            {
                if (waitTime == default(TimeSpan))
                {
                    thread.Join();
                }
                else
                {
                    var joinResult = thread.Join(waitTime > stopwatch2.Elapsed ? waitTime - stopwatch2.Elapsed : TimeSpan.Zero);
                    if (!joinResult)
                    {
                        // Once the budget is exceeded, every thread still alive is aborted. Where
                        // Abort is unsupported, those threads are left running.
                        foreach (var t in threads)
                        {
                            if (t.IsAlive)
                            {
                                try
                                {
                                    t.Abort();
                                }
                                catch (PlatformNotSupportedException)
                                {
                                }
                            }
                        }
                    }

                    Debugging.AlwaysAssert(UtilityError.RunsimultaneouslyDidNotFinishInTime, joinResult);
                }
            }

            return new RunSimultaneouslyResult() { Elapsed = stopwatch.Elapsed, Exceptions = exceptions.ToArray() };
        }

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive. Passing
        /// startThread false lets the caller configure the thread before starting it.
        /// </summary>
        public static Thread StartOnBackgroundThread(Action action, string name = null, bool startThread = true, ApartmentState? apartmentState = null)
        {
            Thread thread = new Thread(() => action());

            thread.IsBackground = true;

            if (name != null)
            {
                thread.Name = name;
            }

            if (apartmentState != null)
            {
                thread.SetApartmentState(apartmentState.Value);
            }

            if (startThread)
            {
                thread.Start();
            }

            return thread;
        }

        /// <summary>
        /// Returns TimeSpan.Zero on immediate success, the elapsed time on a later success, and
        /// TimeSpan.MaxValue on timeout when throwOnTimeout is false. After the first check it
        /// sleeps before each test, so the total can exceed the timeout by about one interval. For
        /// example, a 1 s timeout with 100 ms polling gives about ten checks after the first one.
        /// </summary>
        public static TimeSpan PollUntil(
            Func<bool> predicate, TimeSpan? timeout = null, TimeSpan? pollingInterval = null,
            bool ignoreExceptions = true,
            bool throwOnTimeout = true, string message = null)
        {
            TimeSpan useTimeout = timeout ?? TimeSpan.FromMinutes(1), usePollingInterval = pollingInterval ?? TimeSpan.FromMilliseconds(100);

            DebuggingNoTranslate.AlwaysAssert(usePollingInterval <= useTimeout, "Polling interval must be less than the timeout");

            try
            {
                //try once.
                if (predicate())
                {
                    //Success on first try
                    return TimeSpan.Zero;
                }
            }
            catch (Exception) when (!ignoreExceptions)
            {
                throw;
            }
            catch
            {
            }

            //It didn't succeeded on the first try, need to start polling.
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed <= useTimeout)
            {
                GuaranteedSleep(usePollingInterval);
                try
                {
                    if (predicate())
                    {
                        return sw.Elapsed;
                    }
                }
                catch (Exception) when (!ignoreExceptions)
                {
                    throw;
                }
                catch
                {
                }
            }

            DebuggingNoTranslate.AlwaysAssert(!throwOnTimeout, message ?? "Timeout occurred");

            return TimeSpan.MaxValue;
        }

        /// <summary>
        /// Retries until func returns. When a filter is given, exceptions it rejects are rethrown
        /// at once; with no filter, all of them are retried. The first failure after the timeout is
        /// rethrown, wrapped in ApplicationException when a message is given.
        /// </summary>
        public static RT TryUntil<RT>(
            Func<RT> func, Func<Exception, bool> exceptionShouldBeIgnored = null, TimeSpan? timeout = null, TimeSpan? pollingInterval = null, string message = null)
        {
            TimeSpan useTimeout = timeout ?? TimeSpan.FromMinutes(1), usePollingInterval = pollingInterval ?? TimeSpan.FromMilliseconds(100);

            DebuggingNoTranslate.AlwaysAssert(usePollingInterval <= useTimeout, "Polling interval must be less than the timeout");

            var sw = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    var ret = func();
                    return ret;
                }
                catch (Exception ex) when (exceptionShouldBeIgnored != null && !exceptionShouldBeIgnored(ex))
                {
                    throw;
                }
                catch (Exception ex) when (sw.Elapsed > useTimeout)
                {
                    if (message != null)
                        throw new ApplicationException(message, ex);
                    throw;
                }
                catch
                {
                }
                GuaranteedSleep(usePollingInterval);
            }
        }
    }
}
