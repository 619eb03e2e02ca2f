/*
 * Runs a delegate with retries. It makes up to numberRetries attempts whose exceptions are caught,
 * with an optional sleep after each failure. It then makes one last attempt whose exception
 * reaches the caller.
 */
using System;
using System.Threading;

namespace Lorsalia.Utilities.Generic
{
    public static class ErrorUtilities
    {
        public static T ExecuteWithRetry<T>(Func<T> func, int numberRetries = 1, int delayMs = 0)
        {
            for (int i = 0; i < numberRetries; i++)
            {
                try
                {
                    return func.Invoke();
                }
                catch (Exception)
                {
                    if (delayMs > 0)
                    {
                        Thread.Sleep(delayMs);
                    }
                    continue;
                }
            }
            // This attempt sits outside the try. With numberRetries 1 there are at most two calls,
            // and a second failure propagates; zero or negative retries mean a single call.
            return func.Invoke();
        }
        
        public static void ExecuteWithRetry(Action action, int numberRetries = 1, int delayMs = 0)
        {
            for (int i = 0; i < numberRetries; i++)
            {
                try
                {
                    action.Invoke();
                    return;
                }
                catch (Exception ex)
                {
                    // Unlike the generic overload, each caught failure here is traced with its
                    // message before the sleep.
                    Log.TraceWarning(Log.UTILS_TRACE_CATEGORY, "Error occurred.  Retrying ... {0}", ex.Message);
                    if (delayMs > 0)
                    {
                        Thread.Sleep(delayMs);
                    }
                    continue;
                }
            }
            action.Invoke();
        }
    }
}
