using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    // Summary:
    //     Represents the set of defined names for the specified workbook. A Name object
    //     represents a defined name for a range of cells. The collection of all defined
    //     names in the specified workbook is represented by the Names collection. Each
    //     Name object can contain multiple defined names . Names is an object within an
    //     object. When you define a name, Microsoft Excel adds a new object to the Names
    //     collection. For example, ActiveWorkbook.Names.Add(Name:="myNamedRange", RefersTo:=ActiveCell).
    [ComImport]
    [DefaultMember("_Default")]
    [TypeIdentifier]
    [Guid("000208B8-0000-0000-C000-000000000046")]
    [InterfaceType(2)]
    public interface Names : IEnumerable
    {
        // Summary:
        //     Adds a new defined name to the Names collection.
        //
        // Parameters:
        //   Name:
        //     The name text to use for the name. If this argument is omitted, Microsoft Excel
        //     uses a default name of the form Name1, Name2, and so on.
        //
        //   RefersTo:
        //     The formula that the name is defined to refer to.
        //
        //   Visible:
        //     True if the name is visible to the user. The default value is True.
        //
        //   MacroType:
        //     Specifies the macro type of the name. The default macro type is xlCommand.For
        //     more information, see XlCommandType.
        //
        //   ShortcutKey:
        //     The shortcut key described with the name.
        //
        //   Category:
        //     The category of an alternative description of a macro function. This applies
        //     only to a macro type of xlFunction or xlCommand.
        //
        //   NameLocal:
        //     The name text to use for the name, in the language of the user. If this argument
        //     is omitted, then either Name, or Microsoft Excel's default name (of the form
        //     Name1, Name2, and so on), will be used.
        //
        //   RefersToLocal:
        //     The formula, in the language of the user, that the name is defined to refer
        //     to.
        //
        //   CategoryLocal:
        //     The category of an alternative description of a macro function. This applies
        //     only to a macro type of xlFunction or xlCommand.
        //
        //   RefersToR1C1:
        //     The formula, in the R1C1 reference style, that the name is defined to refer
        //     to.
        //
        //   RefersToR1C1Local:
        //     The formula, in the language of the user and in the R1C1 reference style, that
        //     the name is defined to refer to.
        //
        // Returns:
        //     A name object that represents the new name.
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(181)]
        Name Add([Optional][In][MarshalAs(UnmanagedType.Struct)] object Name, [MarshalAs(UnmanagedType.Struct)][Optional][In] object RefersTo, [MarshalAs(UnmanagedType.Struct)][In][Optional] object Visible, [In][Optional][MarshalAs(UnmanagedType.Struct)] object MacroType, [MarshalAs(UnmanagedType.Struct)][In][Optional] object ShortcutKey, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Category, [In][Optional][MarshalAs(UnmanagedType.Struct)] object NameLocal, [In][Optional][MarshalAs(UnmanagedType.Struct)] object RefersToLocal, [In][Optional][MarshalAs(UnmanagedType.Struct)] object CategoryLocal, [MarshalAs(UnmanagedType.Struct)][In][Optional] object RefersToR1C1, [Optional][MarshalAs(UnmanagedType.Struct)][In] object RefersToR1C1Local);
        //
        // Summary:
        //     Returns an object from a collection. Read-only.
        //
        // Parameters:
        //   Index:
        //     The item in the collection to return.
        //
        //   IndexLocal:
        //     The item's index number in the language the macro will run in. If you omit
        //     both Index and IndexLocal, the macro returns a Name object representing the
        //     built-in xlExtract name; otherwise this is equivalent to the _Default property.
        //     This argument is ignored if Index is a string.
        //
        //   RefersTo:
        //     The formula the name is defined to refer to.
        //
        // Returns:
        //     Type: Excel.NameObject: The object for the specified index or name. Microsoft
        //     Excel generates an error if the index doesn't specify an object that exits.
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(170)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Name Item([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index, [MarshalAs(UnmanagedType.Struct)][Optional][In] object IndexLocal, [Optional][MarshalAs(UnmanagedType.Struct)][In] object RefersTo);
        //
        // Summary:
        //     Returns an object from a collection. Read-only.
        //
        // Parameters:
        //   Index:
        //     The item in the collection to return.
        //
        //   IndexLocal:
        //     The item's index number in the language the macro will run in. If you omit
        //     both Index and IndexLocal, the macro returns a Name object representing the
        //     built-in xlExtract name; otherwise this is equivalent to the _Default property.
        //     This argument is ignored if Index is a string.
        //
        //   RefersTo:
        //     The formula the name is defined to refer to.
        //
        // Returns:
        //     Type: Excel.NameObject: The object for the specified index or name. Microsoft
        //     Excel generates an error if the index doesn't specify an object that exits.
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Name _Default([MarshalAs(UnmanagedType.Struct)][Optional][In] object Index, [Optional][MarshalAs(UnmanagedType.Struct)][In] object IndexLocal, [In][Optional][MarshalAs(UnmanagedType.Struct)] object RefersTo);
    }
}
