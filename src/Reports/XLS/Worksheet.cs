/*
 * Base class for the XLS report worksheets. Write adds a sheet to the package, asks the subclass
 * for its column layout, applies the column widths and writes a three-line competition header,
 * leaving Row on the first free row for the subclass. Cells can be addressed by number or by
 * ColumnDefinition, and the ColumnDefinition overloads skip hidden columns. Row-writing helpers
 * return how many rows they used instead of moving Row, so callers add the result to Row
 * themselves.
 */
using System.Collections.Generic;
using System.Drawing;
using Vitesse.Competition;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;

namespace Vitesse.Reports.XLS
{
	internal abstract partial class Worksheet
	{
		#region Public Properties

		/// <summary>
		/// Keyed by each subclass's column names. It is created on the first DefineColumns call and
		/// cleared on later calls.
		/// </summary>
		protected Dictionary<string, ColumnDefinition> Columns;

		protected CompetitionInfo CompetitionInfo { get; private set; }

		protected string Generated { get; private set; }

		protected ExcelPackage Package { get; private set; }

		protected ExcelWorksheet XLSWorksheet { get; private set; }

		protected string Name { get; private set; }

		protected int Row { get; set; }

		protected bool haveClubs;
		/// <summary>
		/// The stored value is false whenever ShowClubs was off at the moment of setting; a later
		/// preference change does not alter a value already stored.
		/// </summary>
		protected bool HaveClubs
		{
			get { return haveClubs; }
			set { haveClubs = (Preferences.GetInstance().ShowClubs) ? value : false; }
		}

		#endregion Public Properties

		#region Protected Data

		/// <summary>
		/// Shared width values that subclasses can pass to ColumnDefinition.
		/// </summary>
		protected const double TimeWidth = 10.0;
		protected const double SkaterWidth = 40.0;
		protected const double CountryWidth = 8.0;
		protected const double AgeClassWidth = 6.0;
		protected const double RecordsWidth = 30.0;
		protected const double OrdinalWidth = 5.0;
		protected const double DistanceWidth = 10.0;
		protected const double LocationWidth = 30.0;
		protected const double DateWidth = 20.0;
		protected const double PointsWidth = 10.0;
		protected const double CompetitionWidth = 30.0;
        protected const double ClubWidth = 14.0;

		#endregion Protected Data

		#region Constructors

		public Worksheet(ExcelPackage package,
			CompetitionInfo competitionInfo, string generated, string name)
		{
			this.Package = package;
			this.CompetitionInfo = competitionInfo;
			this.Generated = generated;
			this.Name = name;
		}
		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Overrides must call base.Write first, because it creates XLSWorksheet and Columns, which
		/// every cell helper uses.
		/// </summary>
		public virtual void Write()
		{
			XLSWorksheet = Package.Workbook.Worksheets.Add(Name);

			DefineColumns();
			SetColumnWidths();

			// Rows start at 1, and PageHeader returns 4, so Row ends at 5 with row 4 left blank.
			Row = 1;
			Row += PageHeader(Row);
		}

		#endregion Public Methods

		#region Protected Methods

		protected virtual void DefineColumns()
		{
			if (Columns == null)
				Columns = new Dictionary<string, ColumnDefinition>();
			else
				Columns.Clear();
		}

		protected void SetColumnWidths()
		{
			foreach (var column in Columns)
			{
				SetColumnWidth(column.Value);
			}
		}

		protected void SetColumnWidth(ColumnDefinition column)
		{
			if (column.Position != 0)
				XLSWorksheet.Column(column.Position).Width = column.Width;
		}

		protected int PageHeader(int row)
		{
			// Competition name
			WriteCell(row, 1, CompetitionInfo.Name);
			StyleCell(row, 1, new CellStyle(
				size: 18,
				bold: true,
				color: Color.DarkBlue));
			row++;

			// Competition venue
			WriteCell(row, 1, CompetitionInfo.Venue);
			StyleCell(row, 1, new CellStyle(
				size: 14,
				bold: false, 
				color: Color.DarkRed));
			row++;

			// Event date
			WriteCell(row, 1, CompetitionInfo.Date);
			// Only three rows are written, but 4 is returned, which leaves a blank row before the
			// caller's content.
			return 4;
		}

		/// <summary>
		/// Skips one blank row, writes the Generated text on the next row, and reports both rows as
		/// used.
		/// </summary>
		public int PageFooter(int row)
		{
			row++;
			WriteCell(row, 1, Generated);
			return 2;
		}

		protected void WriteCell(int row, int col, string value)
		{
			XLSWorksheet.Cells[row, col].Value = value;
		}

		/// <summary>
		/// The uint overload stores the value as a number rather than as text.
		/// </summary>
		protected void WriteCell(int row, int col, uint value)
		{
			XLSWorksheet.Cells[row, col].Value = value;
		}

		/// <summary>
		/// A hidden column (Position 0) is skipped without error, so callers can write to optional
		/// columns without checking first.
		/// </summary>
		protected void WriteCell(int row, ColumnDefinition colDef, string value)
		{
			if (colDef.Position != 0)
				WriteCell(row, colDef.Position, value);
		}

		protected void WriteCell(int row, ColumnDefinition colDef, uint value)
		{
			if (colDef.Position != 0)
				WriteCell(row, colDef.Position, value);
		}

		/// <summary>
		/// Font.Bold and WrapText are assigned on every call, so applying a default CellStyle to a
		/// bold cell removes the bold. The other settings change only when they are set.
		/// </summary>
		protected void StyleCell(int row, int col, CellStyle style)
		{
			if (style.Size > 0)
				XLSWorksheet.Cells[row, col].Style.Font.Size = style.Size;
			if (style.Background.HasValue)
			{
				// The solid pattern is set before the colour so that the background fill shows.
				XLSWorksheet.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
				XLSWorksheet.Cells[row, col].Style.Fill.BackgroundColor.SetColor(style.Background.Value);
			}
			if (style.Color.HasValue)
				XLSWorksheet.Cells[row, col].Style.Font.Color.SetColor(style.Color.Value);
			XLSWorksheet.Cells[row, col].Style.Font.Bold = style.Bold;
			if (style.BorderBottom.HasValue)
				XLSWorksheet.Cells[row, col].Style.Border.Bottom.Style = style.BorderBottom.Value;
			if (style.BorderLeft.HasValue)
				XLSWorksheet.Cells[row, col].Style.Border.Left.Style = style.BorderLeft.Value;
			if (style.BorderTop.HasValue)
				XLSWorksheet.Cells[row, col].Style.Border.Top.Style = style.BorderTop.Value;
			if (style.BorderRight.HasValue)
				XLSWorksheet.Cells[row, col].Style.Border.Right.Style = style.BorderRight.Value;
			if (style.HorizontalAlignment.HasValue)
				XLSWorksheet.Cells[row, col].Style.HorizontalAlignment = style.HorizontalAlignment.Value;
			if (style.VerticalAlignment.HasValue)
				XLSWorksheet.Cells[row, col].Style.VerticalAlignment = style.VerticalAlignment.Value;
			XLSWorksheet.Cells[row, col].Style.WrapText = style.WrapText;

		}

		protected void StyleCell(int row, ColumnDefinition colDef, CellStyle style)
		{
			if (colDef.Position != 0)
				StyleCell(row, colDef.Position, style);
		}

		/// <summary>
		/// Styles the whole rectangle through one ExcelRange, which is disposed afterwards. Only
		/// size, fill, colour, bold and the borders are applied here.
		/// </summary>
		protected void StyleRange(int startRow, int startCol, int endRow, int endCol,
			CellStyle style)
		{
			using (ExcelRange range = XLSWorksheet.Cells[startRow, startCol, endRow, endCol])
			{
				if (style.Size > 0)
					range.Style.Font.Size = style.Size;
				if (style.Background.HasValue)
				{
					range.Style.Fill.PatternType = ExcelFillStyle.Solid;
					range.Style.Fill.BackgroundColor.SetColor(style.Background.Value);
				}
				if (style.Color.HasValue)
					range.Style.Font.Color.SetColor(style.Color.Value);
				range.Style.Font.Bold = style.Bold;
				if (style.BorderBottom.HasValue)
					range.Style.Border.Bottom.Style = style.BorderBottom.Value;
				if (style.BorderLeft.HasValue)
					range.Style.Border.Left.Style = style.BorderLeft.Value;
				if (style.BorderTop.HasValue)
					range.Style.Border.Top.Style = style.BorderTop.Value;
				if (style.BorderRight.HasValue)
					range.Style.Border.Right.Style = style.BorderRight.Value;
			}
		}

		#endregion Protected Methods
	}
}
