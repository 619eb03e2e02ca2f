using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>What FileSystemIterator asks of its caller: filters, options, the work per file and progress.</summary>
    public interface IFileSystemIteratorHandler
    {
        bool IsCancellationRequested { get; }
        bool Randomize { get; }
        bool Parallelize { get; }
        bool TraceDirectorySearch { get; }
        long MaxToProcess { get; }
        void DoesNotExist(string name);
        void Message(string msg);
        bool ShouldProcessFile(string name);
        bool ShouldProcessDirectory(string name);
        void Process(string f);
        void HandleException(Exception ex, string file);
        void FileCompleted(FileSystemIterator itr, string f);
    }
}
