namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Delimiter of a text file that Excel opens (the Format argument of Workbooks.Open).
    /// </summary>
    public enum ExcelOpenFormat
    {
        Commas = 2,
        Nothing = 5
    }

    /// <summary>
    /// How Excel updates external references when it opens a workbook (the UpdateLinks argument of
    /// Workbooks.Open).
    /// </summary>
    public enum ExcelOpenUpdateLinks
    {
        Never = 0
    }
}
