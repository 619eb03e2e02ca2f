using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// What the grid gives back when a standalone server registers (IStandaloneServerProcessingUnit.Register).
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class StandaloneServerId
    {
    }
}
