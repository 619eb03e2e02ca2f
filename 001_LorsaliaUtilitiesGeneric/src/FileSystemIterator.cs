/*
 * Collects files from a mix of file paths, directory trees and "@"-prefixed list files, then
 * passes each one to an IFileSystemIteratorHandler, either in order or in parallel. Run works in
 * two phases: discovery fills m_AllFiles through the handler's filters, then processing feeds
 * every collected path to the handler's Process method. The handler is asked about cancellation,
 * filtering, limits and logging throughout. The counters and timing properties are updated during
 * processing, so a handler can read them from FileCompleted to report progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Lorsalia.Utilities.Generic
{
    public class FileSystemIterator
    {
        public static readonly string TRACE_CATEGORY = Log.UTILS_TRACE_CATEGORY + ".FileSystemIterator";
        private IFileSystemIteratorHandler m_Handler;
        private IEnumerable<string> m_FilesAndDirectories;
        /// <summary>
        /// Rebuilt from empty on every Run; it is written only during discovery and read only after
        /// discovery ends.
        /// </summary>
        private List<string> m_AllFiles;
        /// <summary>
        /// Reset and started only after discovery, so Elapsed and the rates below measure
        /// processing time alone, not the directory search.
        /// </summary>
        private Stopwatch m_Stopwatch = new Stopwatch();

        #region Static
        /// <summary>
        /// Runs immediately and returns the finished iterator, so the caller can read TotalFiles,
        /// NumberErrors, NumberFiltered and Cancelled afterwards.
        /// </summary>
        public static FileSystemIterator Process(IFileSystemIteratorHandler handler,
            IEnumerable<string> filesAndDirectories, bool treatAllAsExistingfiles = false)
        {
            FileSystemIterator itr = new FileSystemIterator(handler, filesAndDirectories);
            itr.Run(treatAllAsExistingfiles);
            return itr;
        }
        #endregion
        #region Construction
        public FileSystemIterator(IFileSystemIteratorHandler handler, IEnumerable<string> filesAndDirectories)
        {
            m_Handler = handler;
            m_FilesAndDirectories = filesAndDirectories;
        }

        /// <summary>
        /// Cancellation is sticky: once the handler reports it, Cancelled stays true even if the
        /// handler's flag is later cleared.
        /// </summary>
        private bool IsCancellationRequested
        {
            get
            {
                if (m_Handler.IsCancellationRequested)
                {
                    Cancelled = true;
                }
                return Cancelled;
            }
        }

        public bool Cancelled { get; private set; }

        #endregion

        #region Run
        public void Run(bool treatAllAsExistingFiles = false)
        {
            // Clearing here means a second Run on the same instance starts discovery over and does
            // not append to the earlier list.
            m_AllFiles = new List<string>();

            List<string> directories = new List<string>();
            List<string> filesToDo = new List<String>();
            if (treatAllAsExistingFiles)
            {
                // In this mode, inputs are not checked for existence and "@" lists are not
                // expanded; directories are treated as single files and are not traversed.
                filesToDo = m_FilesAndDirectories.ToList();
            }
            else
            {
                foreach (var f in m_FilesAndDirectories)
                {
                    // "@path" names a list file: each of its lines becomes a candidate file
                    // without an existence check, and a directory listed this way is not searched.
                    if (f.StartsWith("@") && File.Exists(f.Substring(1)))
                    {
                        filesToDo.AddRange(File.ReadAllLines(f.Substring(1)));
                    }
                    else if (File.Exists(f))
                    {
                        filesToDo.Add(f);
                    }
                    else if (Directory.Exists(f))
                    {
                        directories.Add(f);
                    }
                    else
                    {
                        // The handler decides what a missing input means; with
                        // FileSystemIteratorHandlerSimple this throws and Run ends before anything
                        // is processed.
                        m_Handler.DoesNotExist(f);
                    }
                }
            }
            m_Handler.Message("Searching for files to process");
            // Explicit files are filtered before any directory is searched, so they come first in
            // m_AllFiles unless Randomize reorders them.
            foreach (var f in filesToDo)
            {
                if (IsCancellationRequested)
                {
                    return;
                }
                AddFile(f);
            }

            foreach (var dir in directories)
            {
                AddDirectoryHierarchy(dir);
                if (IsCancellationRequested)
                {
                    return;
                }
            }
            // Sorting first gives Shuffle the same starting order regardless of discovery order,
            // and the fixed seed keeps the reordering repeatable between runs.
            if (m_Handler.Randomize)
            {
                m_AllFiles.Sort(StringComparer.OrdinalIgnoreCase);
                //for "shuffled" behavior
                var r = new Random(12345);
                m_AllFiles.Shuffle(r);
            }

            m_Stopwatch.Reset();
            m_Stopwatch.Start();

            // Fixed before processing starts, so PercentComplete and Remaining use a stable
            // denominator.
            TotalFiles = m_AllFiles.Count;

            m_Handler.Message("Processing files");

            if (m_Handler.Parallelize)
            {
                // In this mode ProcessFile runs on several threads at once, so the handler's
                // Process must tolerate concurrent calls.
                Parallel.ForEach(m_AllFiles, ProcessFile);
            }
            else
            {
                foreach (var f in m_AllFiles)
                {
                    ProcessFile(f);
                }
            }
        }

        private void ProcessFile(string f)
        {
            if (IsCancellationRequested)
            {
                return;
            }
            // One failing file is recorded and the loop continues; the exception does not stop
            // other files from being processed.
            try
            {
                m_Handler.Process(f);
            }
            catch (Exception ex)
            {
                m_Handler.HandleException(ex, f);
                lock (this)
                {
                    ++NumberErrors;
                }
            }
            // Failed files are counted as completed too. FileCompleted is called inside the lock,
            // so the handler's progress code never runs concurrently with itself even in parallel
            // mode.
            lock (this)
            {
                ++NumberCompleted;
                m_Handler.FileCompleted(this, f);
            }
        }

        private void AddDirectoryHierarchy(string directory)
        {
            // The root directory passes through the same filter as its subdirectories; if it is
            // rejected, nothing under it is collected.
            if (m_Handler.ShouldProcessDirectory(directory))
            {
                DirectoryUtils.GetFilesAndDirectories(
                  directory,
                  file =>
                  {
                      if (IsCancellationRequested)
                      {
                          return GetFilesAndDirectoriesContinuation.Stop;
                      }
                      AddFile(file);
                      // MaxToProcess is checked only here, so files given explicitly or through
                      // "@" lists are not limited by it; zero or a negative value means no limit.
                      if (m_Handler.MaxToProcess > 0 && m_AllFiles.Count >= m_Handler.MaxToProcess)
                      {
                          return GetFilesAndDirectoriesContinuation.Stop;
                      }
                      return GetFilesAndDirectoriesContinuation.Continue;
                  },
                  dir =>
                  {
                      if (IsCancellationRequested)
                      {
                          return GetFilesAndDirectoriesContinuation.Stop;
                      }
                      if (m_Handler.ShouldProcessDirectory(dir))
                      {
                          if (m_Handler.TraceDirectorySearch)
                          {
                              m_Handler.Message(string.Format("Check directory {0}", dir));
                          }
                          return GetFilesAndDirectoriesContinuation.Continue;
                      }
                      else
                      {
                          // A rejected subdirectory is skipped, not the whole search; the search
                          // continues with its siblings.
                          return GetFilesAndDirectoriesContinuation.DontEnter;
                      }
                  },
                  GetFilesAndDirectoriesOptions.Recursive | GetFilesAndDirectoriesOptions.IgnoreReadErrors
                );
            }
        }

        /// <summary>
        /// Rejected files are counted in NumberFiltered and never reach TotalFiles.
        /// </summary>
        private void AddFile(string f)
        {
            if (m_Handler.ShouldProcessFile(f))
            {
                m_AllFiles.Add(f);
            }
            else
            {
                ++NumberFiltered;
            }
        }


        #endregion

        #region Report Progress

        public int TotalFiles { get; private set; }
        public int NumberCompleted { get; private set; }
        public int NumberErrors { get; private set; }
        public int NumberFiltered { get; private set; }

        public TimeSpan Elapsed
        {
            get
            {
                return m_Stopwatch.Elapsed;
            }
        }

        /// <summary>
        /// For example, 100 files with 25 completed after 5 seconds gives 5 files/sec and (100 -
        /// 25) / 5 = 15 seconds; MaxValue means no estimate yet.
        /// </summary>
        public TimeSpan Remaining
        {
            get
            {
                if (NumberCompleted == 0)
                {
                    return TimeSpan.MaxValue;
                }
                if (FilesPerSecond == 0)
                {
                    return TimeSpan.MaxValue;
                }
                return TimeSpan.FromSeconds(Math.Round((TotalFiles - NumberCompleted) / FilesPerSecond));
            }
        }

        public double FilesPerSecond
        {
            get
            {
                if (Elapsed.TotalSeconds == 0)
                {
                    return 0;
                }
                var result = NumberCompleted / Elapsed.TotalSeconds;
                return result;
            }
        }

        /// <summary>
        /// Guards NumberCompleted first because adding Remaining's TimeSpan.MaxValue to the current
        /// time would overflow.
        /// </summary>
        public DateTime ETA
        {
            get
            {
                if (NumberCompleted == 0)
                {
                    return DateTime.MaxValue;
                }
                return TimeUtilities.NowLocal + Remaining;
            }
        }

        public double PercentComplete
        {
            get
            {
                if (TotalFiles == 0)
                {
                    return 0;
                }
                // The double cast avoids integer division, e.g. 1 of 3 gives 33.33 rather than 33.
                var result = NumberCompleted * 100 / (double) TotalFiles;
                return result;
            }
        }

        #endregion
        /// <summary>
        /// Convenience wrapper: it builds a FileSystemIteratorHandlerSimple from delegates and runs
        /// it. Status goes to Console.Out when no stream is given, and unlike the handler's own
        /// default, directory tracing is off unless requested.
        /// </summary>
        public static FileSystemIterator FileSystemIterate(
            IEnumerable<string> filesDirectoryAndFileLists,
            Action<string> handler, 
            Func<string, bool> shouldProcessFile = null,
            TextWriter statusStream = null,
            bool randomize = false, bool traceDirectorySearch = false, bool treatAllAsExistingFiles = false, 
            int max = int.MaxValue, bool inParallel = false, Func<string, bool> shouldProcessDirectory = null)
        {
            var hnd = new FileSystemIteratorHandlerSimple()
            {
                Handler = handler,
                MessageStream = statusStream ?? Console.Out,
                ShouldProcessFileFn = shouldProcessFile,
                Randomize = randomize,
                TraceDirectorySearch = traceDirectorySearch,
                MaxToProcess = max,
                Parallelize = inParallel,
                ShouldProcessDirFn = shouldProcessDirectory
            };
            var result = FileSystemIterator.Process(hnd, filesDirectoryAndFileLists, treatAllAsExistingfiles: treatAllAsExistingFiles);
            return result;
        }
    }
}
