using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using Vitesse.Lib;


namespace Vitesse.Reports.XLS
{
    /// <summary>
    /// The writers of any cell value, the keyed style writer and WriteSH; the rest of the class is
    /// in Worksheet.cs.
    /// </summary>
    internal abstract partial class Worksheet
    {
        protected void WriteCell(int row, int col, object value)
        {
            XLSWorksheet.Cells[row, col].Value = value;
        }

        protected void WriteCell(int row, string key, object value)
        {
            // A key that was never added throws KeyNotFoundException; a hidden column (position 0)
            // is skipped without error.
            WriteCell(row, Columns[key], value);
        }

        protected void WriteCell(int row, ColumnDefinition colDef, object value)
        {
            if (colDef != null && colDef.Position > 0)
                WriteCell(row, colDef.Position, value);
        }

        protected void StyleCell(int row, string key, CellStyle style)
        {
            // Like WriteCell, a hidden column (position 0) is skipped without error.
            StyleCell(row, Columns[key], style);
        }

        protected void WriteSH(int row, int col, float fontSize, string str)
        {
            WriteCell(row, col, str);
            StyleCell(row, col, new CellStyle(size: fontSize));
        }
    }
}
