using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>What a DirectoryUtils.GetFilesAndDirectories handler asks the walk to do next.</summary>
    public enum GetFilesAndDirectoriesContinuation
    {
        Continue,
        Stop,
        DontEnter,
    }

    [Flags]
    public enum GetFilesAndDirectoriesOptions
    {
        Recursive = 1,
        IgnoreReadErrors = 2,
    }
}
