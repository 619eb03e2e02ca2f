/*
 * Static file-system helpers for Windows desktop code. They read a PE linker timestamp, relate and
 * search paths (upward through ancestors, along PATH, beside an assembly), and delete, compare and
 * copy files. They also encode and decode "${SpecialFolder}" path tokens and resolve shortcuts,
 * first through Windows Installer, then through a WSH shell object, then as a .url file. Icons for
 * most file types are extracted on one background STA thread: callers post ExtractIconStruct
 * requests into a LockedQueue and block on each request's own event. Shared state is the lazily
 * built special-folder list, the folder-name-to-path map built at type initialization, the icon
 * queue and worker thread, and a per-thread WSH shell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Reflection;
using IWshRuntimeLibrary;
using File = System.IO.File;
using System.Security.Principal;

namespace Lorsalia.Utilities.Generic
{
    #region FileUtilities
    public static class FileUtilities
    {
        #region RetrieveLinkerTimestampUTC
        /// <summary>
        /// With no argument, the assembly that called this method is used, so the result is the
        /// link time of the caller's binary rather than of this library.
        /// </summary>
        public static DateTime RetrieveLinkerTimestampUTC(Assembly assembly = null)
        {
            assembly = assembly ?? Assembly.GetCallingAssembly();
            return RetrieveLinkerTimestampUTC(assembly.Location);
        }

        /// <summary>
        /// Reads only the first 2048 bytes of the file. Offset 60 is the DOS header field holding
        /// the PE header position. The PE header starts with a 4-byte signature followed by 2-byte
        /// machine and 2-byte section-count fields, so the link timestamp sits 8 bytes past it. For
        /// example, if the field at 60 holds 128, the timestamp is read at byte 136.
        /// </summary>
        public static DateTime RetrieveLinkerTimestampUTC(string filePath)
        {
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            var buffer = new byte[2048];
            using (var stream = File.OpenRead(filePath))
                stream.Read(buffer, 0, buffer.Length);
            // The stored timestamp counts seconds since the Unix epoch, so the value is added to
            // that origin and returned as UTC.
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var i = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            var secondsSince1970 = BitConverter.ToInt32(buffer, i + c_LinkerTimestampOffset);
            return dt.AddSeconds(secondsSince1970);
        }
        #endregion RetrieveLinkerTimestampUTC

        #region GetRelativePath, FindOnPath
        /// <summary>
        /// Both arguments are turned into URIs, so they must be absolute paths; a relative filespec
        /// makes the Uri constructor throw.
        /// </summary>
        public static string GetRelativePath(string filespec, string folder)
        {
            Uri pathUri = new Uri(filespec);
            // Folders must end in a slash
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            // With the trailing separator the folder URI acts as a directory, so MakeRelativeUri
            // measures from inside it instead of from its parent.
            Uri folderUri = new Uri(folder);
            // Slashes are turned back into the platform separator and escapes such as %20 are
            // decoded, so "C:\a\b c.txt" relative to "C:\a" gives "b c.txt".
            string s = Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar));
            // When the two paths share no root (for example different drives), MakeRelativeUri
            // returns an absolute file URI. After the slash replacement it begins "file:\\\",
            // which is stripped here to leave a plain path such as "D:\x.txt".
            string fileUriSchemeColon = Uri.UriSchemeFile + @":\\\";
            if (s.StartsWith(fileUriSchemeColon, StringComparison.CurrentCultureIgnoreCase))
            {
                s = s.Substring(fileUriSchemeColon.Length);
            }
            return s;
        }
        #endregion GetRelativePath, FindOnpath

        /// <summary>
        /// Directories are tried in PATH order and the first existing match wins, as a shell would
        /// choose. The result is made absolute because PATH entries may be relative. A name found
        /// nowhere returns null.
        /// </summary>
        public static string FindOnPath(string filename)
        {
            string[] pathItems = Environment.GetEnvironmentVariable("PATH").Split(new char[] {';'});
            foreach (string pathItem in pathItems)
            {
                string fullPath = Path.Combine(pathItem, filename);
                if (System.IO.File.Exists(fullPath))
                    return Path.GetFullPath(fullPath);
            }
            return null;
        }

        /// <summary>
        /// Returns true when the file no longer exists afterwards, including when it was already
        /// absent. With throwExceptionIfNotDeletable set, a delete failure propagates instead of
        /// producing false.
        /// </summary>
        public static  bool DeleteFileIfPossible(string filename, bool throwExceptionIfNotDeletable = false)
        {
            if (File.Exists(filename))
            {
                try
                {
                    // Clearing attributes removes read-only and similar flags that would make
                    // File.Delete fail; if even this fails, the delete is still attempted.
                    File.SetAttributes(filename, FileAttributes.Normal);
                }
                catch
                {
                }
                if (throwExceptionIfNotDeletable)
                {
                    File.Delete(filename);
                    return true;
                }
                try
                {
                    File.Delete(filename);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return true; // already deleted
            }
        }

        /// <summary>
        /// Empties the tree depth-first before removing each directory non-recursively. Files are
        /// deleted without throwing, so a file that cannot be removed leaves its directory
        /// non-empty, and the Directory.Delete below then throws.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                FileUtilities.DeleteFileIfPossible(file, false);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Thread.Sleep(10); // This makes the difference between whether it works or not. Sleep(0) is not enough.
            Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// Compares if two files are the same.
        /// We don't user File.Compare(f1,f2)
        /// because we don't need it to compare the bytes past end of file
        /// BufferSize default is computed in function.
        /// </summary>
        /// <param name="f1"></param>
        /// <param name="f2"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        public static bool FilesAreEqual(string f1, string f2, int bufferSize = 0)
        {
            // Identical path strings count as equal without touching the disk; paths that differ
            // only in spelling still go through the byte comparison.
            if (f1 == f2)
                return true;

            var fileInfo1 = new FileInfo(f1);
            var fileInfo2 = new FileInfo(f2);
            // A length mismatch settles the answer cheaply, and it also lets the read loop below
            // assume both streams end together.
            if (fileInfo1.Length != fileInfo2.Length)
                return false;

            if (bufferSize == 0)
            {
                // The default buffer is a tenth of the file, clamped to 10,000..1,000,000 bytes: a
                // 50,000-byte file gets 10,000 (5,000 raised to the floor), and a 50 MB file gets
                // 1,000,000 (5,000,000 capped).
                bufferSize = (int)Math.Min(Math.Max(fileInfo1.Length / 10, 10000L), 1000000L);
            }

            int totalBytesRead = 0;
            using (var fs1 = File.OpenRead(f1))
            {
                using (var fs2 = File.OpenRead(f2))
                {
                    var firstData = new byte[bufferSize];
                    var secondData = new byte[bufferSize];

                    int bytesRead;
                    do
                    {
                        // Both streams are read in lockstep with the same buffer size, so each
                        // iteration compares the same byte range of the two files.
                        bytesRead = fs1.Read(firstData, 0, bufferSize);
                        var bytesRead2 = fs2.Read(secondData, 0, bufferSize);
                        totalBytesRead += bytesRead;

                        // At this point, both file pointers should be in the same place
                        Debugging.AlwaysAssert(UtilityError.FilesDontSeemToBeTheSameSize, bytesRead == bytesRead2);

                        // Whole buffers are compared, and the loop ends on the first short read,
                        // which marks the end of the equal-length files.
                        if (!firstData.SequenceEqual(secondData))
                            return false;
                    } while (bytesRead == bufferSize);

                    DebuggingNoTranslate.AlwaysAssert(totalBytesRead == fileInfo1.Length);
                    return true;
                }
            }
        }

        /// <summary>
        /// Compares last-write times in local time; a missing file yields a fixed earliest
        /// timestamp, so a missing dest makes any existing src count as newer.
        /// </summary>
        public static bool FileIsNewer(string src, string dest)
        {
            return File.GetLastWriteTime(src) > File.GetLastWriteTime(dest);
        }

        /// <summary>
        /// Returns whether a copy was or would be needed; checkOnly lets callers ask without
        /// writing anything. Verbose output goes to Console.Out when no logStream is given.
        /// </summary>
        public static bool CopyFileIfNecessary(string src, string dest, bool checkOnly = false, bool verbose = false, bool useDate = false, TextWriter logStream = null)
        {
            logStream = logStream ?? Console.Out;
            // Because && binds tighter than ||, this reads: dest missing, or (content mode and
            // contents differ), or (date mode and src newer). With useDate=false, an existing dest
            // of identical content is left alone.
            if (!File.Exists(dest) || (!useDate && !FilesAreEqual(src, dest) || useDate && FileIsNewer(src, dest)))
            {
                if (verbose)
                    logStream.WriteLine("Copy {0} => {1}", src, dest);
                if (!checkOnly)
                    File.Copy(src, dest, overwrite: true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opening with FileShare.ReadWrite means a file that another process holds open for
        /// writing still counts as readable; any failure, including a missing file, gives false.
        /// </summary>
        public static bool FileIsReadable(string filename)
        {
            try
            {
                using (File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// At each level every candidate in paths is tried in order, and the first existing file or
        /// directory wins before moving up a level. startFrom is not made absolute, so a relative
        /// start only climbs through its own written segments.
        /// </summary>
        public static string FindFileOrDirectoryInAncestor(string startFrom, IEnumerable<string> paths, bool throwIfNotFound = true)
        {
            string currentDirectory = startFrom;
            while (true)
            {
                string found = paths.Select(p => Path.Combine(currentDirectory, p)).FirstOrDefault(p => Directory.Exists(p) || File.Exists(p));
                if (found != null)
                    return found;

                string parentDirectory = Path.GetDirectoryName(currentDirectory);
                // GetDirectoryName returns null at a root and an empty string once a relative path
                // runs out of segments; either ends the search.
                if (string.IsNullOrEmpty(parentDirectory))
                {
                    DebuggingNoTranslate.AlwaysAssertNoStack(!throwIfNotFound, @"Cannot find '{0}' starting from '{1}'", ListUtilities.CslString(paths), startFrom);
                    return null;
                }
                currentDirectory = parentDirectory;
            }
        }

        /// <summary>
        /// Uses FileShare.ReadWrite so text can be read from files that other processes still have
        /// open for writing, such as live logs.
        /// </summary>
        public static string ReadAllTextShared(string f)
        {
            using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
                return sr.ReadToEnd();
        }

        /// <summary>
        /// Returns the full text of every match in the file (group 0), not the lines that contain
        /// matches; the whole file is read into memory first.
        /// </summary>
        public static string[] Grep(string filename, string regex, RegexOptions options = RegexOptions.None)
        {
            Regex r = new Regex(regex, options);
            string block = ReadAllTextShared(filename);
            return r.Matches(block).Cast<Match>().Select(m => m.Groups[0].Value).ToArray();
        }


        /// <summary>
        /// Both a missing file and a read failure return null; the log lines are written only when
        /// logIfError is set.
        /// </summary>
        public static string ReadAllTextIfPossible(string filename, bool logIfError)
        {
            try
            {
                if (File.Exists(filename))
                    return File.ReadAllText(filename).EmptyAsNull();
                if (logIfError)
                    DebuggingNoTranslate.OutputDebugString("Cannot find '{0}'", filename);
            }
            catch
            {
                if (logIfError)
                    DebuggingNoTranslate.OutputDebugString("Cannot read '{0}'", filename);
            }
            return null;
        }

        /// <summary>
        /// Checks only for a leading forward slash, regardless of the platform the code runs on.
        /// </summary>
        public static bool IsAbsoluteLinuxPath(string path)
        {
            return path.StartsWith(@"/");
        }

        /// <summary>
        /// GetCallingAssembly makes this the directory of the caller's assembly, not of this
        /// utility library.
        /// </summary>
        public static string CurrentAssemblyDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        }

        /// <summary>
        /// Unlike FindFileOrDirectoryInAncestor, the start is made absolute first, so the climb
        /// always reaches the filesystem root.
        /// </summary>
        public static string FindFileInParent(string baseDir, string fileOrDirectoryName, bool throwIfNotFound = true)
        {
            string currentDir = Path.GetFullPath(baseDir);
            while (true)
            {
                string maybePath = Path.Combine(currentDir, fileOrDirectoryName);
                if (File.Exists(maybePath) || Directory.Exists(maybePath))
                {
                    return maybePath;
                }

                string parentDir = Path.GetDirectoryName(currentDir);
                // Stops when no parent exists or the parent equals the current directory, which
                // happens at a root such as "C:\".
                if (parentDir == null || parentDir == currentDir)
                {
                    Debugging.AlwaysAssert(UtilityError.CannotFind, !throwIfNotFound, fileOrDirectoryName);
                    return null;
                }
                else
                    currentDir = parentDir;
            }
        }

        public static string FindInCurrentAssemblyDirectory(string filename, bool throwIfNotFound = true)
        {
            return FindInAssemblyDirectory(filename, Assembly.GetCallingAssembly(), throwIfNotFound);
        }

        /// <summary>
        /// Names are tried in the given order and the first one present beside the assembly is
        /// returned as a full path; the failure message lists every candidate.
        /// </summary>
        public static string FindInCurrentAssemblyDirectory(IEnumerable<string> filenames, bool throwIfNotFound = true)
        {
            string filename = filenames.FirstOrDefault(p => FindInCurrentAssemblyDirectory(p, false) != null);
            if (filename == null)
            {
                string files = string.Join(@", ", filenames.ToArray());
                DebuggingNoTranslate.AlwaysAssertNoStack(!throwIfNotFound, "Cannot find any file in assembly location: [" + files + "]");
                return null;
            }
            return FindInCurrentAssemblyDirectory(filename, throwIfNotFound);
        }

        /// <summary>
        /// A dynamic assembly or one loaded from bytes has an empty Location, so nothing is found
        /// and the not-found handling applies.
        /// </summary>
        static string FindInAssemblyDirectory(string filename, Assembly assm, bool throwIfNotFound)
        {
            string bestPath = null;

            if (!string.IsNullOrEmpty(assm?.Location))
            {
                string path = Path.Combine(Path.GetDirectoryName(assm.Location), filename);
                if (File.Exists(path) || Directory.Exists(path))
                    bestPath = path;
            }
            if (bestPath != null)
                return Path.GetFullPath(bestPath);
            else if (throwIfNotFound)
            {
                DebuggingNoTranslate.AlwaysAssertNoStack(false, "Cannot find " + filename + " in assembly location: " + assm?.Location);
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Enum.Parse also accepts numeric strings and comma-separated flag names. Any parse
        /// failure, including null or an undefined name, returns false with the default value.
        /// </summary>
        internal static bool TryParse1<T>(string val, out T result, bool ignoreCase = false)
        {
            try
            {
                result = (T)Enum.Parse(typeof(T), val, ignoreCase);
                return true;
            }
            catch
            {
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// Local hosts, a null host and UNC paths are checked directly. For other hosts a drive
        /// path is mapped onto that machine's administrative drive share, so C:\dir\f.txt on host
        /// srv is looked up under \\srv\C$.
        /// </summary>
        public static bool FileExistsOnHost(string path, string host)
        {
            bool res = false;
            if (host == null || host == "127.0.0.1" || host.ToLower() == "localhost" || path.StartsWith(@"\\") /*UNC*/)
            {
                res = File.Exists(path);
            }
            else
            {
                // The full path is resolved against this process's current directory and then
                // checked on the remote host, so a relative path must mean the same place on both
                // machines.
                string fullPath = Path.GetFullPath(path);
                string hostPath = string.Format(@"\\{0}\{1}$\{2}", host, fullPath[0], fullPath.Substring(2));
                try
                {
                    // An error reaching the remote share counts as the file not existing.
                    res = File.Exists(hostPath);
                }
                catch
                {
                }
            }
            return res;
        }

        /// <summary>
        /// Cache for GetSpecialFolderList; stays null until the first call fills it.
        /// </summary>
        static List<Environment.SpecialFolder> SpecialFolders = null;

        /// <summary>
        /// Keeps only folders that have a path on this machine, ordered longest path first.
        /// FileToSpecialDirsPath relies on this order so that a nested folder such as a profile's
        /// Desktop matches before the profile itself.
        /// </summary>
        static List<Environment.SpecialFolder> GetSpecialFolderList()
        {
            if (FileUtilities.SpecialFolders == null)
            {
                List<Environment.SpecialFolder> specialFolders = new List<Environment.SpecialFolder>();
                foreach (Environment.SpecialFolder val in Enum.GetValues(typeof(Environment.SpecialFolder)))
                {
                    if (!String.IsNullOrEmpty(Environment.GetFolderPath(val)))
                        specialFolders.Add(val);
                }

                specialFolders.Sort(
                    (Environment.SpecialFolder a, Environment.SpecialFolder b) =>
                    {
                        var pathA = Environment.GetFolderPath(a); var pathB = Environment.GetFolderPath(b);
                        if (pathA.Length != pathB.Length)
                            return pathB.Length.CompareTo(pathA.Length);
                        // Paths of equal length are put in reverse string order, which keeps the
                        // order stable from run to run.
                        return pathB.CompareTo(pathA);
                    });

                //Linux seems to be throwing duplicates because there are multiple special folders with the same path but different names.                
                FileUtilities.SpecialFolders = specialFolders.Distinct().ToList();
                
            }
            return FileUtilities.SpecialFolders;
        }

        /// <summary>
        /// Built during type initialization from the cached list, and keyed by the enum name that
        /// ToString produces. It is declared after SpecialFolders, so that field's null initializer
        /// has already run and cannot reset the cache filled here.
        /// </summary>
        static Dictionary<string, string> s_SpecialFolderToPath = GetSpecialFolderList().ToDictionary(f => f.ToString(), f => Environment.GetFolderPath(f));

        /// <summary>
        /// Turns a concrete path into a portable "${Folder}tail" form using the first special
        /// folder whose path is a case-insensitive prefix. A path under no special folder is
        /// returned unchanged.
        /// </summary>
        public static string FileToSpecialDirsPath(string path)
        {
            var ProfPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string DefaultProfPath = ProfPath.Substring(0, ProfPath.LastIndexOf("\\") + 1) + "Default";
            var p = path.ToLower();
            foreach (Environment.SpecialFolder specialFolder in GetSpecialFolderList())
            {
                var specialPath = Environment.GetFolderPath(specialFolder);
                if (specialPath.StartsWith(ProfPath))
                    specialPath = DefaultProfPath + specialPath.Substring(ProfPath.Length);
                if (p.StartsWith(specialPath.ToLower()))
                {
                    string specialDirVar;
                    // Both Program Files variants encode as one token listing both names, so
                    // decoding can try either location.
                    if (specialFolder == Environment.SpecialFolder.ProgramFilesX86 || specialFolder == Environment.SpecialFolder.ProgramFiles)
                        specialDirVar = "ProgramFiles,ProgramFilesX86";
                    else
                        specialDirVar = specialFolder.ToString();
                    // The tail keeps the original casing, and only the comparison was lowercased.
                    // C:\Program Files\App\a.exe becomes
                    // "${ProgramFiles,ProgramFilesX86}\App\a.exe".
                    return "${" + specialDirVar + "}" + path.Substring(specialPath.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// Inverse of FileToSpecialDirsPath. Anything not starting with "${" is returned as is, and
        /// the token runs up to the first "}".
        /// </summary>
        public static string SpecialDirsPathToFile(string path)
        {
            if (!path.StartsWith("${"))
                return path;

            var specialDirVar = path.Substring(2, path.IndexOf("}") - 2);
            var tail = path.Substring(path.IndexOf("}") + 1);
            string noExistPath = null;

            var specialFolders = specialDirVar.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var specialFolder in specialFolders)
            {
                string specialPath;
                // Names that are not keys of the map, for example folders with no path on this
                // machine, are skipped.
                if (s_SpecialFolderToPath.TryGetValue(specialFolder, out specialPath))
                {
                    string eP = specialPath + tail;
                    noExistPath = noExistPath ?? eP;
                    // A single-name token returns its expansion without checking that it exists.
                    // With several names, the first expansion that exists as a file wins.
                    if (specialFolders.Length == 1 || File.Exists(eP))
                        return eP;
                }
            }
            // If no candidate exists, the first expansion that could be built is returned; if no
            // name resolved at all, the original token string is returned.
            return noExistPath ?? path;
        }

        /// <summary>
        /// Resolves a path that may contain %VAR% references and a leading "${Folder[,Folder...]}"
        /// token, and returns a full path only if the file exists on the given host. Blank input,
        /// undefined variables and no existing match all give null.
        /// </summary>
        public static string FindFileWithEnvironmentVarsAndSpecialDirs(string path, bool throwOnBadVariable = true, string host = null)
        {
            if (path == null || Regex.IsMatch(path, @"^\s*$"))
                return null;

            String res = Environment.ExpandEnvironmentVariables(path);
            // ExpandEnvironmentVariables leaves unknown %NAME% references untouched, so any
            // leftover percent sign is treated as an undefined variable.
            if (res.Contains(@"%"))
            {
                Debugging.AlwaysAssert(UtilityError.ContainsUndefinedEnvironmentVariable, !throwOnBadVariable, path);
                return null;
            }

            // Non-greedy match of the leading ${...} token; group 1 holds the comma-separated
            // folder names.
            const string pattern = @"^[$][{](.*?)[}]";
            Match m = Regex.Match(path, pattern);
            if (m.Success)
            {
                var specialDirVar = m.Groups[1].Value;
                var images = new List<string>();
                foreach (var specialDirString in specialDirVar.Split(new[] { ',' }))
                {
                    Environment.SpecialFolder specialDir;
                    // Folder names are parsed case-insensitively against
                    // Environment.SpecialFolder, and folders without a path on this machine are
                    // skipped.
                    if (TryParse1(specialDirString, out specialDir, true))
                    {
                        var currentSpecialDir = Environment.GetFolderPath(specialDir);
                        if (!String.IsNullOrEmpty(currentSpecialDir))
                            images.Add(currentSpecialDir);
                    }
                    else if (specialDirString.ToLower() == "programfilesx86")
                    {
                        // When the name does not parse as an enum member, "programfilesx86" is
                        // still accepted and maps to the ProgramFiles folder.
                        var currentSpecialDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        images.Add(currentSpecialDir);
                    }
                    else if (throwOnBadVariable)
                        Debugging.AlwaysAssert(UtilityError.ContainsUndefinedSpecialFolder, false, path, specialDirString);
                }

                foreach (var image in images)
                {
                    // Each candidate folder replaces the token in the already expanded string, and
                    // they are tried in token order; the first that exists on the host wins.
                    var expanded = Regex.Replace(res, pattern, image);
                    if (FileExistsOnHost(expanded, host))
                        return Path.GetFullPath(expanded);
                }
                return null;
            }
            if (FileExistsOnHost(res, host))
                return Path.GetFullPath(res);
            return null;
        }

        /// <summary>
        /// A relative name is resolved against the directory of this library's own assembly, not
        /// against the process's current directory.
        /// </summary>
        public static string GetFullPathInCurrentDirectory(string deployFile)
        {
            string fullPath;
            if (Path.IsPathRooted(deployFile))
                fullPath = deployFile;
            else
                fullPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), deployFile);
            return fullPath;
        }

        /// <summary>
        /// Tries Windows Installer and WSH resolution first. If that yields nothing, the file is
        /// read as an internet shortcut, and the result is then a URL rather than a file path.
        /// </summary>
        public static string GetShortcutTargetPath(string filePath)
        {
            // The STA check comes first because the COM-based resolution below is meant to run on
            // an STA thread.
            DebuggingNoTranslate.AlwaysAssert(Thread.CurrentThread.GetApartmentState() == ApartmentState.STA, "GetShortcutTargetPath can only be called from an STA thread");
            string target = ResolveShortcut(filePath);
            if (target == null)
                target = ResolveInternetShortcut(filePath);
            return target;
        }

        /// <summary>
        /// Returns the value of the first line starting with "URL=", or null if there is none. The
        /// split keeps everything after the first '=', so "URL=a=b" gives "a=b".
        /// </summary>
        private static string ResolveInternetShortcut(string filePath)
        {
            string url = null;
            using (TextReader reader = new StreamReader(filePath))
            {
                string line = "";
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(@"URL="))
                    {
                        var split = line.Split(new[] { '=' }, 2);
                        if (split.Length > 0)
                        {
                            url = split[1];
                            break;
                        }
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// Any exception is written to the console and turned into null, which makes
        /// GetShortcutTargetPath fall back to internet-shortcut parsing.
        /// </summary>
        private static string ResolveShortcut(string filePath)
        {
            try
            {
                // retrieve the windows installer component GUID
                StringBuilder productCodeBuilder = new StringBuilder(39);
                // Each buffer holds 39 characters: a 38-character braced GUID (MaxGuidLength) plus
                // the terminating null.
                StringBuilder featureIDBuilder = new StringBuilder(39);
                StringBuilder componentCodeBuilder = new StringBuilder(39);
                // A zero return means the shortcut is an advertised Windows Installer shortcut and
                // its product and component codes were filled in.
                if (MsiGetShortcutTarget(filePath, productCodeBuilder, featureIDBuilder, componentCodeBuilder) == 0)
                {
                    // component GUID retrieved, query windows installer for the file path
                    int pathLength = MaxPathLength;
                    StringBuilder pathBuilder = new StringBuilder(pathLength);
                    // Only a component installed on the local drive gives a usable path; every
                    // other install state falls through to the shell lookup.
                    if (MsiGetComponentPath(productCodeBuilder.ToString(), componentCodeBuilder.ToString(), pathBuilder, ref pathLength) == InstallState.Local)
                        return pathBuilder.ToString();
                }

                // either it's not an installer component or it's not installed locally, let's try the old-fashioned way
                if (s_shell == null)
                    s_shell = (WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                // The shell object is created once per thread through the COM class with this
                // CLSID, and the lock serializes its use.
                lock (s_shell)
                    return ((IWshShortcut)s_shell.CreateShortcut(filePath)).TargetPath;
            }
            catch (Exception exc)
            {
                // could not shortcut
                Console.WriteLine("Exception while processing {0}: {1}", filePath, exc);
                return null;
            }
        }
        /// <summary>
        /// ThreadStatic gives each thread its own shell instance, so no COM object is shared
        /// between threads. The initializer runs only for the first thread, and other threads start
        /// with null.
        /// </summary>
        [ThreadStatic]
        static WshShell s_shell = null;

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern int MsiGetShortcutTarget(string targetFile, StringBuilder productCode, StringBuilder featureID, StringBuilder componentCode);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern InstallState MsiGetComponentPath(string productCode, string componentCode, StringBuilder componentPath, ref int componentPathBufferSize);

        private const int MaxFeatureLength = 38;
        private const int MaxGuidLength = 38;
        private const int MaxPathLength = 1024;
        private const int ICON_DEFAULT_WIDTH = 48;
        private const int ICON_DEFAULT_HEIGHT = 48;
        private const int ICON_DEFAULT_BIT_COUNT = 32;

        /// <summary>
        /// Return codes of MsiGetComponentPath; only Local is acted on. Advertised and Removed
        /// share the value 1.
        /// </summary>
        private enum InstallState
        {
            NotUsed = -7,  // component disabled
            BadConfig = -6,  // configuration data corrupt
            Incomplete = -5,  // installation suspended or in progress
            SourceAbsent = -4,  // run from source, source is unavailable
            MoreData = -3,  // return buffer overflow
            InvalidArg = -2,  // invalid function argument
            Unknown = -1,  // unrecognized product or feature
            Broken = 0,  // broken
            Advertised = 1,  // advertised feature
            Removed = 1,  // component being removed (action state, not settable)
            Absent = 2,  // uninstalled (or action state absent but clients remain)
            Local = 3,  // installed on local drive
            Source = 4,  // run from source, CD or net
            Default = 5,  // use default, local or source
        }

        /// <summary>
        /// Request queue and its single consumer thread for extracting icons in an STA apartment;
        /// the thread is started lazily by DoGetDefaultIconSTA.
        /// </summary>
        private static LockedQueue sm_queue = new LockedQueue();
        private static Thread sm_IconThread = null;

        #region class ExtractIconStruct
        /// <summary>
        /// A single icon request passed from a caller to the icon thread. The worker fills Icon or
        /// Exception and then sets Event, and the caller reads the result only after Event fires.
        /// </summary>
        private class ExtractIconStruct : IDisposable
        {
            public ExtractIconStruct(string fileName, IconSize size)
            {
                this.FileName = fileName;
                this.Size = size;
            }

            public string FileName;
            public IconSize Size;
            /// <summary>
            /// Signaled once by the icon thread when the request is finished, whether it succeeded
            /// or failed.
            /// </summary>
            public AutoResetEvent Event = new AutoResetEvent(false);
            public Icon Icon;
            public Exception Exception;

            private bool m_Disposed;

            /// <summary>
            /// The finalizer passes false and so never touches Icon, because managed objects may
            /// already be finalized at that point.
            /// </summary>
            ~ExtractIconStruct()
            {
                Dispose(false);
            }

            private void Dispose(bool disposing)
            {
                if (!m_Disposed)
                {
                    if (disposing)
                    {
                        // Disposing the request also disposes the icon made by the worker, so
                        // callers must take a clone before disposal.
                        if (Icon != null)
                        {
                            Icon.Dispose();
                            Icon = null;
                        }
                    }
                    m_Disposed = true;
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion

        #region class LockedQueue
        /// <summary>
        /// A thread-safe queue with a wake-up event. Enqueue sets an auto-reset event, and the
        /// consumer drains everything after each wake, so several enqueues that share one signal
        /// are not lost.
        /// </summary>
        private class LockedQueue : IDisposable
        {
            private Queue<ExtractIconStruct> m_extractIconStructQueue = new Queue<ExtractIconStruct>();
            private AutoResetEvent m_Event = new AutoResetEvent(false);

            public void Enqueue(ExtractIconStruct item)
            {
                lock (m_extractIconStructQueue)
                {
                    m_extractIconStructQueue.Enqueue(item);
                }
                // The event is set outside the lock, after the item is visible, so a woken
                // consumer always finds it.
                m_Event.Set();
            }

            /// <summary>
            /// Queue&lt;T&gt;.Dequeue throws on an empty queue, so callers check Count first; this
            /// is safe because there is a single consumer.
            /// </summary>
            public ExtractIconStruct Dequeue()
            {
                lock (m_extractIconStructQueue)
                {
                    return m_extractIconStructQueue.Dequeue();
                }
            }

            public int Count
            {
                get
                {
                    lock (m_extractIconStructQueue)
                    {
                        return m_extractIconStructQueue.Count;
                    }
                }
            }

            /// <summary>
            /// Blocks with no timeout until something has been enqueued since the last wake.
            /// </summary>
            public bool Wait()
            {
                return m_Event.WaitOne();
            }

            private bool m_Disposed;

            ~LockedQueue()
            {
                Dispose(false);
            }

            private void Dispose(bool disposing)
            {
                if (!m_Disposed)
                {
                    if (disposing)
                    {
                        if (m_Event != null)
                        {
                            m_Event.Dispose();
                            m_Event = null;
                        }
                    }
                    m_Disposed = true;
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion

        /// <summary>
        /// .exe and .dll files have their icon extracted directly on the calling thread; every
        /// other extension, including none, goes through the STA icon thread.
        /// </summary>
        public static Icon GetDefaultIcon(string fileName, IconSize size)
        {
            Icon icon = null;
            string ext = Path.GetExtension(fileName).ToLower();
            if (!ext.Equals(@".exe", StringComparison.InvariantCulture) && !ext.Equals(@".dll", StringComparison.InvariantCulture))
            {
                icon = DoGetDefaultIconSTA(fileName, size);
            }
            else
            {
                icon = DoGetDefaultIcon(fileName, size);
            }
            return icon;
        }

        /// <summary>
        /// The extension must include its dot and is compared ignoring case, so ("a.TXT", ".txt")
        /// matches but ("a.txt", "txt") does not.
        /// </summary>
        public static bool HasExtension(string fileName, string extension)
        {
            string ext = Path.GetExtension(fileName);
            return !String.IsNullOrEmpty(ext) && ext.Equals(extension, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// With SHGFI_USEFILEATTRIBUTES the shell treats the file as a normal file and picks the
        /// icon from the name and attributes, so the file need not exist. A size other than small
        /// or large adds no size flag.
        /// </summary>
        public static Icon DoGetDefaultIcon(string fileName, IconSize size)
        {
            SHFILEINFO shinfo = new SHFILEINFO();

            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;
            if (size == IconSize.IconSmall)
            {
                flags |= Shell32.SHGFI_SMALLICON;
            }
            else if (size == IconSize.IconLarge)
            {
                flags |= Shell32.SHGFI_LARGEICON;
            }

            // Use this to get the large HIcon
            if (Shell32.SHGetFileInfo(
                fileName,
                Shell32.FILE_ATTRIBUTE_NORMAL,
                ref shinfo,
                (uint)Marshal.SizeOf(shinfo),
                flags) == IntPtr.Zero)
            {
                throw new TranslationException(UtilityException.CannotGetIconFrom.Create(fileName));
            }
            // The icon is cloned into a managed copy before the native handle from SHGetFileInfo
            // is destroyed, so the returned Icon stays valid and the shell handle is not leaked.
            using (Icon temp = Icon.FromHandle(shinfo.hIcon))
            {
                var res = (Icon)temp.Clone();
                if (shinfo.hIcon != IntPtr.Zero)
                    User32.DestroyIcon(shinfo.hIcon);
                return res;
            }
        }

        /// <summary>
        /// Starts or restarts the worker if it has never run or has died, then posts the request
        /// and waits for it to finish.
        /// </summary>
        public static Icon DoGetDefaultIconSTA(string fileName, IconSize size)
        {
            if (sm_IconThread == null || !sm_IconThread.IsAlive)
            {
                sm_IconThread = new Thread(IconThread);
                sm_IconThread.Name = @"IconThread";
                sm_IconThread.IsBackground = true;
                sm_IconThread.SetApartmentState(ApartmentState.STA);
                sm_IconThread.Start();
            }
            // The request is disposed on exit, which disposes the worker's icon; that is why the
            // icon is cloned before returning.
            using (ExtractIconStruct eis = new ExtractIconStruct(fileName, size))
            {
                sm_queue.Enqueue(eis);
                if (eis.Event.WaitOne()) // no timeout
                {
                    // An exception raised on the worker is rethrown on the caller's thread.
                    if (eis.Exception != null)
                        throw eis.Exception;
                    else
                        return (Icon)eis.Icon.Clone();
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Runs for the life of the process as a background thread. Each wake drains the whole
        /// queue, and the outer catch keeps the loop alive after any unexpected exception.
        /// </summary>
        private static void IconThread()
        {
            while (true)
            {
                try
                {
                    while (sm_queue.Wait()) // no timeout
                    {
                        while (sm_queue.Count > 0)
                        {
                            ExtractIconStruct eis = sm_queue.Dequeue();
                            if (eis != null)
                            {
                                try
                                {
                                    eis.Icon = DoGetDefaultIcon(eis.FileName, eis.Size);
                                }
                                catch (Exception x)
                                {
                                    eis.Exception = x;
                                }
                                finally
                                {
                                    // Signaling in finally ensures the waiting caller is released
                                    // even when extraction throws, so DoGetDefaultIconSTA never
                                    // blocks forever on a failed request.
                                    eis.Event.Set();
                                }
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Serializes an icon as a base64-encoded PNG of its bitmap; StringToIcon and StringToImage
        /// read this format back.
        /// </summary>
        public static string IconToString(Icon icon)
        {
            using (var m = new MemoryStream())
            using (var ib = icon.ToBitmap())
            {
                ib.Save(m, ImageFormat.Png);
                return Convert.ToBase64String(m.ToArray());
            }
        }

        public static Icon StringToIcon(string input)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(input)))
            using (var bitmap = new Bitmap(stream))
            {
                // GetHicon creates a native icon handle; it is cloned and then destroyed so the
                // returned Icon owns its own resources.
                IntPtr hIcon = bitmap.GetHicon();
                using (Icon temp = Icon.FromHandle(hIcon))
                {
                    var res = (Icon)temp.Clone();
                    User32.DestroyIcon(hIcon);
                    return res;
                }
            }
        }

        /// <summary>
        /// The bitmap is copied into a new Bitmap so the result no longer depends on the memory
        /// stream, which is disposed on return.
        /// </summary>
        public static Image StringToImage(string input)
        {
            using (Stream stream = new MemoryStream(System.Convert.FromBase64String(input)))
            using (var bitmap = new Bitmap(stream))
                return new Bitmap(bitmap);
        }

        /// <summary>
        /// Only the file version's major and minor parts are compared, and a missing file gives
        /// false.
        /// </summary>
        public static bool CheckFileMinimalVersion(string path, Version minimalVersion)
        {
            if (!File.Exists(path))
                return false;
            var fileInfo = FileVersionInfo.GetVersionInfo(path);
            // Because the built Version has no build part, it ranks below any minimum that has
            // one: a file at 2.5 meets a minimum of 2.5 but fails 2.5.1.
            return new Version(fileInfo.FileMajorPart, fileInfo.FileMinorPart) >= minimalVersion;
        }
    }
    #endregion FileUtilities
}
