/*
 * Callback type: given a simulation event and its exception, returns how to continue.
 */
using System;

namespace Lorsalia.Utilities.Generic
{
    public delegate SimulationErrorContinuationMode ErrorContinuationFunction(ISimulationEvent simEvent, Exception ex);
}
