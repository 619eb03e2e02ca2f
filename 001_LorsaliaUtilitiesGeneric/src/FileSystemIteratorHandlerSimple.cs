/*
 * Implements IFileSystemIteratorHandler by forwarding each callback to a settable delegate; a
 * missing filter accepts everything and a missing process delegate does nothing. Messages go
 * through MessageHandler, which by default writes to MessageStream. DefaultFileCompleted throttles
 * progress lines using the iterator's counters, and its timing state relies on FileSystemIterator
 * calling FileCompleted under a lock.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using System.Xml.Serialization;

namespace Lorsalia.Utilities.Generic
{
    public class FileSystemIteratorHandlerSimple : IFileSystemIteratorHandler
    {
        /// <summary>
        /// Starting far below zero lets the first report pass the percent test; the one-second
        /// minimum still applies.
        /// </summary>
        double lastPercent = -100;
        /// <summary>
        /// Set at construction, so the first time-based report comes no sooner than one second
        /// after the handler is created.
        /// </summary>
        private DateTime m_LastStatusTime = DateTime.UtcNow;
        public TimeSpan ReportTimeInterval = TimeSpan.FromSeconds(10);
        public TimeSpan ReportTimeMinPercentInterval = TimeSpan.FromSeconds(1);
        public double PercentCompleteInterval = 10;

        public Action<FileSystemIterator, string> FileCompletedHandler;

        public FileSystemIteratorHandlerSimple()
        {
            MessageStream = TextWriter.Null;
            // The lambda reads MessageStream on each call, so reassigning MessageStream later
            // still redirects output.
            MessageHandler = msg => { if (MessageStream != null) { MessageStream.WriteLine(msg); } };
            FileCompletedHandler = DefaultFileCompleted;
            TraceDirectorySearch = true;
            MaxToProcess = long.MaxValue;
        }

        /// <summary>
        /// Called when <paramref name="name"/> does not exist.
        /// Throws, to conform with prior behavior.
        /// </summary>
        public void DoesNotExist(string name)
        {
            // Throwing here aborts FileSystemIterator.Run during input classification, before any
            // file is processed.
            throw new TranslationException(TranslatableMessage.Create(UtilityException.DoesNotExist, name));
        }

        public bool ShouldProcessFile(string name)
        {
            return ShouldProcessFileFn == null || ShouldProcessFileFn(name);
        }

        public Func<string, bool> ShouldProcessFileFn { get; set; }

        public bool ShouldProcessDirectory(string name)
        {
            return ShouldProcessDirFn == null || ShouldProcessDirFn(name);
        }

        public Func<string, bool> ShouldProcessDirFn { get; set; }

        public bool TraceDirectorySearch { get; set; }

        public bool Randomize { get; set; }

        public TextWriter MessageStream { get; set; }

        public Action<string> MessageHandler { get; set; }

        public Action<Exception, string> ExceptionHandler { get; set; }

        public void Process(string f)
        {
            if(Handler != null)
            {
                Handler(f);
            }
        }
        public Action<string> Handler { get; set; }
        public void Message(string msg)
        {
            if (MessageHandler != null)
            {
                MessageHandler(msg);
            }
        }
        /// <summary>
        /// The format overload requires literal braces in msg to be doubled; calls without
        /// arguments bind to the overload above and are written as-is.
        /// </summary>
        public void Message(string msg, params object[] args)
        {
            if (MessageHandler != null)
            {
                MessageHandler(string.Format(msg, args));
            }
        }

        public void FileCompleted(FileSystemIterator itr, string f)
        {
            if (FileCompletedHandler != null)
            {
                FileCompletedHandler(itr, f);
            }
        }
        public void DefaultFileCompleted(FileSystemIterator itr, string f)
        {
            // Reports when finished, or when at least one second has passed and progress moved
            // more than 10 points, or after 10 seconds regardless. For example, a last report at
            // 20% and now 31% after 1.5 seconds reports; 29% waits for the 10-second limit.
            if (itr.PercentComplete == 100 || 
                (DateTime.UtcNow - m_LastStatusTime >= this.ReportTimeMinPercentInterval && itr.PercentComplete > lastPercent + this.PercentCompleteInterval)  ||
                DateTime.UtcNow - m_LastStatusTime > this.ReportTimeInterval
                )
            {
                lastPercent = itr.PercentComplete;
                m_LastStatusTime = DateTime.UtcNow;

                // Rounded to whole seconds so the TimeSpan prints without fractional digits.
                var elapsed = TimeSpan.FromSeconds(Math.Round(itr.Elapsed.TotalSeconds));
                var fps = itr.FilesPerSecond;
                Message("Completed {0:N0} of {1:N0} ({2}%) in {3} at {4:0.#}/sec. ETA {5}; Remaining {6}",
                    itr.NumberCompleted, itr.TotalFiles, Math.Round(itr.PercentComplete), elapsed, fps, itr.ETA, itr.Remaining);
            }
        }


        public long MaxToProcess { get; set; }

        int m_CancellationRequested;
        public void RequestCancellation()
        {
            // Interlocked makes the write visible across threads; repeated requests only raise the
            // count, and any nonzero value means cancelled.
            Interlocked.Increment(ref m_CancellationRequested);
        }

        public bool IsCancellationRequested
        {
            get
            {
                return m_CancellationRequested != 0;
            }
        }

        public void HandleException(Exception ex, string file)
        {
            if(ExceptionHandler != null)
            {
                ExceptionHandler(ex, file);
            }
            else
            {
                // Used only when no ExceptionHandler is set; the exception is written through
                // Message, and the error does not propagate further.
                Message("\r\nError while processing {0}: {1}", file, ex);

			}
		}

        public bool Parallelize { get; set; }
	}
}
