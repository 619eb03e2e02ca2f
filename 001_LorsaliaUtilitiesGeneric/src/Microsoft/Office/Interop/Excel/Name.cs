using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    // Summary:
    //     Represents a defined name for a range of cells. Each Name object represents
    //     one defined name. The collection of all defined names in the specified workbook
    //     is represented by the Names collection. Use the Names property to return the
    //     Names collection. Use the Name property to set the defined name for a range of
    //     cells. When you define a name, Microsoft Excel adds a new Name object to the
    //     Names collection. You can also use the Names collection to create names in a
    //     workbook.
    [ComImport]
    [TypeIdentifier]
    [DefaultMember("_Default")]
    [Guid("000208B9-0000-0000-C000-000000000046")]
    [InterfaceType(2)]
    public interface Name
    {
        // Summary:
        //     Gets a string containing the value of this object if the value has a string
        //     representation.
        [DispId(0)]
        string _Default
        {
            // PreserveSig keeps the raw COM return, so failures are not turned into exceptions by
            // the runtime.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        //
        // Summary:
        //     Gets or sets a string containing the value of this object if the value has
        //     a string representation.
        //
        // Returns:
        //     The object value.
        [DispId(6)]
        string Value
        {
            // Value holds the name's reference formula text.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
