/*
 * Declares a named simulation participant with a settable status that supplies the events that
 * start it off.
 */
using System.Collections.Generic;


namespace Lorsalia.Utilities.Generic
{
    public interface ISimulationObject
    {
        string Name { get; }

        IEnumerable<ISimulationEvent> InitialEvents();

        SimulationObjectStatus Status { get; set; }
    }
}
