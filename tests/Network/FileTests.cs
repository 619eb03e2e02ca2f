/*
 * Builds a temporary tree in the constructor and deletes it in Dispose, then runs
 * FileSystemIterator over plain paths and an @-prefixed list file. The processor records file
 * names, and the filter keeps only .txt files. The tests check the filtering, errors, counters and
 * progress. A path that does not exist makes the call fail before any file is processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Network
{
    // FileSystemIterator over a small tree given as files and an @list file.
    public class FileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder with a
        /// fresh copy of the tree.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "fsi-" + Guid.NewGuid().ToString("N"));

        public FileTests()
        {
            Directory.CreateDirectory(Path.Combine(m_Dir, "sub"));
            foreach (var f in new[] { "a.txt", "b.log", "sub/c.txt", "sub/d.txt" })
                File.WriteAllText(Path.Combine(m_Dir, f), f);
            // The list file names two files by full path, one per line. These are the files that
            // the "@" argument expands to.
            File.WriteAllLines(Path.Combine(m_Dir, "list"), new[] { Path.Combine(m_Dir, "sub/c.txt"), Path.Combine(m_Dir, "sub/d.txt") });
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void FilesAndListFileAreFilteredProcessedAndCounted()
        {
            var seen = new List<string>();
            // Trace: a.txt is processed. b.log fails the filter and counts as filtered. The list
            // gives c.txt, which is processed, and d.txt, whose IOException counts as an error.
            // TotalFiles and NumberCompleted both count the three files that pass the filter,
            // including the failed one.
            var itr = FileSystemIterator.FileSystemIterate(
                new[] { Path.Combine(m_Dir, "a.txt"), Path.Combine(m_Dir, "b.log"), "@" + Path.Combine(m_Dir, "list") },
                f => { if (f.EndsWith("d.txt")) throw new IOException("locked"); seen.Add(Path.GetFileName(f)); },
                f => f.EndsWith(".txt"), TextWriter.Null);
            Assert.Equal(new[] { "a.txt", "c.txt" }, seen);
            Assert.Equal(3, itr.TotalFiles);
            Assert.Equal(3, itr.NumberCompleted);
            Assert.Equal(1, itr.NumberErrors);
            Assert.Equal(1, itr.NumberFiltered);
            Assert.Equal(100, itr.PercentComplete);
        }

        [Fact]
        public void AMissingPathStopsTheRunBeforeAnyFile()
        {
            var seen = new List<string>();
            // The missing "nope" path throws a translated exception, and a.txt, although listed
            // first, is not processed.
            Assert.Throws<TranslationException>(() => FileSystemIterator.FileSystemIterate(
                new[] { Path.Combine(m_Dir, "a.txt"), Path.Combine(m_Dir, "nope") }, seen.Add, statusStream: TextWriter.Null));
            Assert.Empty(seen);
        }
    }
}
