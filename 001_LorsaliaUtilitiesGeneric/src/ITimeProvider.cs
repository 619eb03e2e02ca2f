/*
 * Supplies the current local and UTC time, and a method that scales a millisecond duration.
 */
using System;

namespace Lorsalia.Utilities.Generic
{
    public interface ITimeProvider
    {
        DateTime NowLocal { get; }

        DateTime UtcNow { get; }

        int ScaledMs(int milliseconds);
    }
}
