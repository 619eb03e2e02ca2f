namespace Lorsalia.Utilities.Generic
{
    /// <summary>Where PersistentUid keeps its id file; None keeps no file.</summary>
    public enum StandaloneServerUidStorage
    {
        None,
        AppData,
        LocalDirectory,
    }
}
