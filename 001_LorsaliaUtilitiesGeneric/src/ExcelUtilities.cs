/*
 * Adds an extension method that asks the first range's Excel application to intersect it with a
 * second range, passing Type.Missing for the twenty-eight optional interop arguments that
 * Intersect also accepts.
 */
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace Lorsalia.Utilities.Generic
{
    public static class ExcelUtilities
    {
        public static Excel.Range IntersectRange(this Excel.Range r1, Excel.Range r2)
        {
            return r1.Application.Intersect(r1, r2,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }
    }
}
