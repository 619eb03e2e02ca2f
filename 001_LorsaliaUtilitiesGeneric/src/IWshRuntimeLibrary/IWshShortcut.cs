using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    // Summary:
    //     Dispatch interface to query desktop hyperlink shortcut settings.

    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [TypeIdentifier]
    [DefaultMember("FullName")]
    public interface IWshShortcut
    {
        // Summary:
        //     Gets the fully qualified Windows path name of the .lnk file for the specified
        //     shortcut.
        //
        // Returns:
        //     Returns a string that contains the fully qualified path name to the .lnk file.
        [DispId(0)]
        string FullName
        {
            // Read-only COM property returned as a BSTR marshalled to string.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        //
        // Summary:
        //     Gets or sets the application or document associated with the specified shortcut.
        //
        // Returns:
        //     Returns a string that contains the path to the shortcut destination.
        [DispId(1005)]
        string TargetPath
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1005)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // Setting only changes the shortcut in memory; it stays unsaved until the shortcut
            // object is saved.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1005)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }
    }
}
