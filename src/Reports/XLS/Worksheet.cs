using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using Vitesse.Lib;


namespace Vitesse.Reports.XLS
{
    /// <summary>
    /// Base for one Excel sheet: subclasses fill Columns in DefineColumns and advance Row by the
    /// row counts the writers return.
    /// </summary>
    class Worksheet
    {
        private ExcelPackage package;
        private ExcelWorksheet worksheet;
        private CompetitionInfo competition;
        private string generated;
        private string worksheetName;

        protected int Row { get; set; }
        protected Dictionary<string, ColumnDefinition> Columns { get; set; }
        protected bool HaveClubs { get; set; }

        public Worksheet(ExcelPackage package, CompetitionInfo competition, string generated, string name)
        {
            this.package = package;
            this.competition = competition;
            this.generated = generated;
            this.worksheetName = name;

            // Add empty worksheet
            worksheet = package.Workbook.Worksheets.Add(name);
        }

        public virtual void Write()
        {
            // Columns must be defined before any cell is written, because the keyed writers look
            // them up.
            DefineColumns();
        }

        protected virtual void DefineColumns()
        {
            Columns = new Dictionary<string, ColumnDefinition>();
        }

        protected void WriteCell(int row, int col, object value)
        {
            worksheet.Cells[row, col].Value = value;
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

        protected void StyleCell(int row, int col, CellStyle style)
        {
            StyleRange(row, col, row, col, style);
        }

        protected void StyleCell(int row, string key, CellStyle style)
        {
            // Unlike WriteCell, this passes the position on unchecked, so a hidden column gives
            // column 0, which EPPlus rejects.
            StyleCell(row, Columns[key].Position, style);
        }

        protected void StyleCell(int row, ColumnDefinition colDef, CellStyle style)
        {
            if (colDef != null && colDef.Position > 0)
            {
                StyleCell(row, colDef.Position, style);
            }
        }

        protected void StyleRange(int rowFrom, int colFrom, int rowTo, int colTo, CellStyle style)
        {
            ExcelRange range = worksheet.Cells[rowFrom, colFrom, rowTo, colTo];

            // Determine size
            float? size = style.Size;

            // A size of 0 means "not set" and is drawn as 12 points.
            if (size == 0)
                size = 12;


            // Determine font styles
            range.Style.Font.Bold = style.Bold;
            range.Style.Font.Size = (float)size;

            if (style.Color != null)
                range.Style.Font.Color.SetColor((Color)style.Color);

            // Determine style background
            if (style.Background != null)
            {
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor((Color)style.Background);
            }

            // Determine border styles
            if (style.BorderBottom != null)
                range.Style.Border.Bottom.Style = (ExcelBorderStyle)style.BorderBottom;

            if (style.BorderLeft != null)
                range.Style.Border.Left.Style = (ExcelBorderStyle)style.BorderLeft;

            if (style.BorderTop != null)
                range.Style.Border.Top.Style = (ExcelBorderStyle)style.BorderTop;

            if (style.BorderRight != null)
                range.Style.Border.Right.Style = (ExcelBorderStyle)style.BorderRight;

            // Determine alignment
            if (style.HorizontalAlignment != null)
                range.Style.HorizontalAlignment = (ExcelHorizontalAlignment)style.HorizontalAlignment;

            if (style.VerticalAlignment != null)
                range.Style.VerticalAlignment = (ExcelVerticalAlignment)style.VerticalAlignment;

            // WrapText is only ever switched on here, never off.
            if (style.WrapText)
                range.Style.WrapText = true;
        }

        protected void WriteSH(int row, int col, float fontSize, string str)
        {
            WriteCell(row, col, str);
            StyleCell(row, col, new CellStyle(size: fontSize));
        }

        protected int PageHeader(int row, bool headerBar = false)
        {
            int rowStart = row;
            row++;

            // The three header texts go to column 1, the last column and the column seven before
            // the last; fewer than eight columns puts the place/date at column 0 or below.
            WriteSH(row, 1, 16, competition.Owner);
            WriteSH(row, Columns.Count, 16, competition.Name);
            WriteSH(row, Columns.Count - 7, 16, competition.Place + ", " + DateFormatter.Date(competition.StartDate));

            if (headerBar)
            {
                // Draws a medium bottom border over the row above the header text and the header
                // row.
                StyleRange(row, 1, row - 1, Columns.Count, new CellStyle(bold: true, borderBottom: ExcelBorderStyle.Medium));
            }

            StyleRange(row, 1, row, Columns.Count, new CellStyle(bold: true));

            row+=2;

            // Returns the rows used, here 3, so the caller can add it to Row.
            return row - rowStart;
        }

        protected int PageFooter(int row)
        {
            int rowStart = row;
            // Leaves a blank row before the footer; four rows are consumed in all.
            row +=2;

            WriteSH(row, 1, 10, "Printed: " + DateFormatter.Date(generated, true, true));
            WriteSH(row, 7, 10, "results.example");

            row+=2;

            return row - rowStart;
        }
    }
}
