/*
 * Creates Windows shortcut (.lnk) files through the shell's COM link object, declaring the
 * wide-character IShellLink interface by hand so managed code can call it. CreateLink creates the
 * COM object and sets its description, target and working directory. It then casts the same object
 * to IPersistFile to write the shortcut to disk.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

#nullable enable
namespace Lorsalia.Utilities.Generic {
    // For lnk files.  See http://stackoverflow.com/questions/4393492/programmatically-create-word-document-shortcuts
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    internal class ShellLink {
    }
    /// <summary>
    /// Methods must stay in exactly this order because COM calls go through the vtable by position.
    /// Reordering or removing one makes calls land on the wrong native method.
    /// </summary>
    [ComImport]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellLink {
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, int fFlags);
        void GetIDList(out IntPtr ppidl);
        void SetIDList(IntPtr pidl);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
        void GetHotkey(out short pwHotkey);
        void SetHotkey(short pwHotkey);
        void GetShowCmd(out int piShowCmd);
        void SetShowCmd(int iShowCmd);
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
        void Resolve(IntPtr hwnd, int fFlags);
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }
    public static class ShellLinkUtils {
        public static void CreateLink(string srcPath,string shortcutPath, string? description = null) {
            // With no description given, one is built from the target's file name, e.g.
            // C:\Tools\calc.exe gives "Opens calc".
            if(description == null) {
                description = $"Opens {Path.GetFileNameWithoutExtension(srcPath)}";
            }
            // Checked case-insensitively, so "x.LNK" is kept as is while "x" becomes "x.lnk".
            if(!shortcutPath.EndsWith(".lnk",StringComparison.OrdinalIgnoreCase)) {
                shortcutPath += ".lnk";	//required
            }

            IShellLink link = (IShellLink)new ShellLink();
            link.SetDescription(description);
            link.SetPath(srcPath);
            link.SetWorkingDirectory(Path.GetDirectoryName(srcPath));

            //saving
            IPersistFile file = (IPersistFile)link;
            // Passing false means the object does not adopt shortcutPath as its current file; the
            // file is written either way.
            file.Save(shortcutPath,false);
        }
    }
}
