using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Utilities for working with files and directories
    /// </summary>
    public static class DirectoryUtils
    {
        /// <summary>
        /// Ensures a directory exists
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string EnsureDirectory(string name)
        {
            return EnsureDirectory(name, false);
        }

        /// <summary>
        /// With deleteFirst, an existing directory is removed with its contents and recreated
        /// empty. Without it, an existing directory is left as it is.
        /// </summary>
        public static string EnsureDirectory(string name, bool deleteFirst)
        {
            if (!Directory.Exists(name))
            {
                Directory.CreateDirectory(name);
            }
            else if (deleteFirst)
            {
                // Delete can return before the directory has vanished, so its absence is polled
                // for: at most about 20 checks, 250 ms apart.
                Directory.Delete(name, true);

                // Wait up to 5s for the directory to go away
                Stopwatch sw = Stopwatch.StartNew();
                while (Directory.Exists(name) && sw.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(250);
                }

                // If the directory still exists after 5 s, the assert reports it before recreation
                // is attempted.
                Debugging.AlwaysAssert(UtilityError.DirectoryDoesNotExist, !Directory.Exists(name), name);
                Directory.CreateDirectory(name);
            }

            // Wait up to 5s for the directory to appear
            Stopwatch sw1 = Stopwatch.StartNew();
            while (!Directory.Exists(name) && sw1.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(250);
            }

            Debugging.AlwaysAssert(UtilityError.DidNotCreateDirectory, Directory.Exists(name), name);

            // Returns name as passed in, not a full path.
            return name;
        }
        
        /// <summary>
        /// Effecient manual enumeration of something like EnumerateFiles
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="handler"></param>
        /// <param name="opts"></param>
        /// <returns></returns>
        public static GetFilesAndDirectoriesContinuation GetFilesAndDirectories(string directory, Func_Net2<string, WIN32_FIND_DATA, GetFilesAndDirectoriesContinuation> handler, GetFilesAndDirectoriesOptions opts)
        {
            // Relative paths are made absolute once here, so every directory handed to the handler
            // is rooted.
            DebuggingNoTranslate.AlwaysAssert(Directory.Exists(directory));
            return DoGetFilesAndDirectories(Path.GetFullPath(directory), handler, opts);
        }

        public static void GetFilesAndDirectories(string directory, 
            Func_Net2<string, GetFilesAndDirectoriesContinuation> fileHandler,
            Func_Net2<string, GetFilesAndDirectoriesContinuation> directoryHandler,
            GetFilesAndDirectoriesOptions opts)
        {
            // Handlers receive the entry's full path. A null handler simply lets the walk
            // continue.
            GetFilesAndDirectories(directory, 
                (dir, info) =>
                {
                    return ((info.dwFileAttributes & FileAttributes.Directory) != 0) ?
                            directoryHandler == null ? GetFilesAndDirectoriesContinuation.Continue : directoryHandler(Path.Combine(dir, info.cFileName))
                            :
                            fileHandler == null ? GetFilesAndDirectoriesContinuation.Continue : fileHandler(Path.Combine(dir, info.cFileName));
                }, 
                opts);
        }

        static GetFilesAndDirectoriesContinuation DoGetFilesAndDirectories(string directory, Func_Net2<string, WIN32_FIND_DATA, GetFilesAndDirectoriesContinuation> handler, GetFilesAndDirectoriesOptions opts)
        {
            WIN32_FIND_DATA fd;
            // The \* pattern lists every entry, including . and .., which are skipped below.
            IntPtr hFind = NativeMethods.FindFirstFile(directory + "\\*", out fd);
            if (hFind.ToInt64() == -1)
            {
                int dwError = Marshal.GetLastWin32Error();
                // Only access denied is tolerated, and only with IgnoreReadErrors. Every other
                // failure throws Win32Exception carrying the native code.
                if (dwError == 5/*ERROR_ACCESS_DENIED*/ && (opts & GetFilesAndDirectoriesOptions.IgnoreReadErrors) != 0)
                {
                    return GetFilesAndDirectoriesContinuation.Continue;
                }

                throw new Win32Exception(dwError);
            }

            try
            {
                do
                {
                    // In a do-while, continue still evaluates FindNextFile, so skipping . and ..
                    // does not end the loop.
                    if (fd.cFileName == "." || fd.cFileName == "..")
                    {
                        continue;
                    }        

                    GetFilesAndDirectoriesContinuation result = handler(directory, fd);
                    if (result == GetFilesAndDirectoriesContinuation.Stop)
                    {
                        return GetFilesAndDirectoriesContinuation.Stop;
                    }

                    // DontEnter only prevents descending into this entry, and its siblings are
                    // still visited. Stop from any depth unwinds the whole walk.
                    if (result != GetFilesAndDirectoriesContinuation.DontEnter)
                    {
                        if ((opts & GetFilesAndDirectoriesOptions.Recursive) != 0)
                        {
                            if ((fd.dwFileAttributes & FileAttributes.Directory) != 0)
                            {
                                result = DoGetFilesAndDirectories(Path.Combine(directory, fd.cFileName), handler, opts);
                                if (result == GetFilesAndDirectoriesContinuation.Stop)
                                {
                                    return GetFilesAndDirectoriesContinuation.Stop;
                                }
                            }
                        }
                    }
                }
                while (NativeMethods.FindNextFile(hFind, out fd));
                return GetFilesAndDirectoriesContinuation.Continue;
            }
            finally
            {
                // The find handle is closed on every exit, including Stop returns and handler
                // exceptions.
                NativeMethods.FindClose(hFind);
            }
        }

        /// <summary>
        /// Create a folder with full control for owner, system and administrators and the given rights for users.
        /// Returns false if the folder could not be created.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="userRights"></param>
        public static bool CreateFolderWithUserRightsInstallerWrapper(string folder, string userRights)
        {
            try
            {
                // userRights is a decimal FileSystemRights mask held as text, e.g. "2032127" for
                // FullControl.
                if (int.TryParse(userRights, out int userRightsAsInt))
                {
                    var userRightsAsEnum = (System.Security.AccessControl.FileSystemRights)userRightsAsInt;
                    CreateFolderWithUserRights(folder, userRightsAsEnum);
                }

                return true;
            }
            catch
            {
                // Any exception, e.g. access denied, is turned into false.
                return false;                
            }
        }

        /// <summary>
        /// The security descriptor is applied only when the folder is created here; an existing
        /// folder keeps its ACL. NoPropagateInherit limits inheritance of these entries to direct
        /// children.
        /// </summary>
        public static void CreateFolderWithUserRights(string folder, System.Security.AccessControl.FileSystemRights userRights)
        {
            DirectorySecurity ds = new DirectorySecurity();

            ds.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));

            ds.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));

            ds.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));

            // Zero adds no Users entry, so ordinary users receive no explicit access.
            if (userRights != 0)
            {
                ds.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    userRights,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));
            }

            Directory.CreateDirectory(folder, ds);
        }

        public static void CopyFilesRecursively(string source, string target, bool deleteFirst)
        {
            // The target is created, or emptied when deleteFirst is set, before copying. CopyTo
            // does not overwrite, so a file already in the target makes it throw.
            EnsureDirectory(target, deleteFirst);
            CopyFilesRecursively(new DirectoryInfo(source), new DirectoryInfo(target));
        }

        static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            // Subdirectories are copied before the files at each level. CreateSubdirectory also
            // succeeds when the folder already exists.
            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
            }
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name));
            }
        }
    }
}
