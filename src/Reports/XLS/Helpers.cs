/*
 * Small data classes for the XLS worksheets. CellStyle bundles the font, fill, border, alignment
 * and wrap settings that Worksheet.StyleCell and StyleRange apply, and ColumnDefinition gives a
 * column's sheet position and width.
 */
using OfficeOpenXml.Style;
using System.Drawing;

namespace Vitesse.Reports.XLS
{
    /// <summary>
    /// A null colour, border or alignment, or a Size of 0, means that setting is left unchanged
    /// when applied. StyleRange ignores the alignment and WrapText members.
    /// </summary>
    class CellStyle
    {
        public float Size { get; set; }
        public Color? Color { get; set; }
        public bool Bold { get; set; }
        public Color? Background { get; set; }
        public ExcelBorderStyle? BorderBottom { get; set; }
        public ExcelBorderStyle? BorderLeft { get; set; }
        public ExcelBorderStyle? BorderTop { get; set; }
        public ExcelBorderStyle? BorderRight { get; set; }
        public ExcelHorizontalAlignment? HorizontalAlignment { get; set; }
        public ExcelVerticalAlignment? VerticalAlignment { get; set; }
        public bool WrapText { get; set; }


        public CellStyle()
        {
            Size = 0;
            Color = null;
            Bold = false;
            Background = null;
            BorderBottom = null;
            BorderLeft = null;
            BorderTop = null;
            BorderRight = null;
            HorizontalAlignment = null;
            VerticalAlignment = null;
            WrapText = false;
        }

        /// <summary>
        /// Every parameter is optional, so callers pass named arguments such as new CellStyle(bold:
        /// true, color: Color.Red). A call with no arguments picks the parameterless constructor
        /// instead, which gives the same values.
        /// </summary>
        public CellStyle(
            float size = 0,
            bool bold = false,
            Color? color = null,
            Color? background = null,
            ExcelBorderStyle? borderBottom = null,
            ExcelBorderStyle? borderLeft = null,
            ExcelBorderStyle? borderTop = null,
            ExcelBorderStyle? borderRight = null,
            ExcelHorizontalAlignment? horizontalAlignment = null,
            ExcelVerticalAlignment? verticalAlignment = null,
            bool wrapText = false)
            : this()
        {
            Size = size;
            Bold = bold;
            Color = color;
            Background = background;
            BorderBottom = borderBottom;
            BorderLeft = borderLeft;
            BorderTop = borderTop;
            BorderRight = borderRight;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            WrapText = wrapText;
        }


    }

    /// <summary>
    /// Position is the 1-based sheet column, and Position 0 (Hidden) marks a column that the
    /// Worksheet write and style helpers skip.
    /// </summary>
    class ColumnDefinition
    {
        public const int Hidden = 0;

        public int Position { get; set; }
        public double Width { get; set; }

        public ColumnDefinition()
        {
            Position = Hidden;
            Width = 0;
        }

        /// <summary>
        /// A hidden column keeps width 0 whatever width is passed; for example, (0, 40) gives
        /// Position 0 and Width 0.
        /// </summary>
        public ColumnDefinition(int position, double width) :
            this()
        {
            Position = position;

            if ( position != Hidden )        
                Width = width;
        }
    }
}
