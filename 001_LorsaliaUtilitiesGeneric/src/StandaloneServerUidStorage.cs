namespace Lorsalia.Utilities.Generic
{
    /// <summary>Where PersistentUid keeps its id file.</summary>
    public enum StandaloneServerUidStorage
    {
        AppData,
        LocalDirectory,
    }
}
