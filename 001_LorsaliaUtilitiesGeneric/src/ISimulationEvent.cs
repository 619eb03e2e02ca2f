/*
 * Declares an event that happens at EventTime for SimObject, and whose Simulate call yields
 * further events.
 */
using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    public interface ISimulationEvent
    {
        IEnumerable<ISimulationEvent> Simulate();

        ISimulationObject SimObject { get; }

        System.DateTime EventTime { get; }
    }
}
