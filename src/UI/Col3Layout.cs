/*
 * Manages the widths of a three-column grid whose content columns sit at indices 0, 2 and 4, with
 * two splitters between them. The constructor fixes columns one and two at pixel widths, either
 * the ones passed in or the current rendered ones, and gives column three the remaining star
 * space. When a splitter drag starts, the dragged column's maximum is capped so the columns to its
 * right keep their minimum widths. During a drag, column two is shrunk if the grid has grown wider
 * than it was at drag start. Shrinking the host control restores the widths the columns had before
 * construction, and the three Maximize methods give one column all space left after the others'
 * minimums.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Vitesse.UI
{
    public class Col3Layout
    {
        //-------------------------------------------------------------------------- 
        public Col3Layout(Control control, Grid layoutGrid, GridSplitter splitter12, GridSplitter splitter23, double? col1Width = null, double? col2Width = null)
        //-------------------------------------------------------------------------- 
        {
            control.SizeChanged += Control_SizeChanged;
            LayoutGrid = layoutGrid;

            // Indices 0, 2 and 4 assume the splitters occupy columns 1 and 3; a grid with fewer
            // than five column definitions throws here.
            Col1 = layoutGrid.ColumnDefinitions[0];
            // Minimums and original widths are captured before any width is overwritten below, so
            // Control_SizeChanged can later put back the layout the grid started with.
            MinWidth1 = Col1.MinWidth;
            Col1OrigWidth = Col1.Width;

            Col2 = layoutGrid.ColumnDefinitions[2];
            MinWidth2 = Col2.MinWidth;
            Col2OrigWidth = Col2.Width;

            Col3 = layoutGrid.ColumnDefinitions[4];
            MinWidth3 = Col3.MinWidth;
            Col3OrigWidth = Col3.Width;
            
            // For example, col1Width 250 gives a 250 px column, while null or 0 uses the rendered
            // width instead, which is 0 if the grid has not had a layout pass yet.
            if (col1Width != null && col1Width.Value > 0)
                Col1.Width = new GridLength(col1Width.Value);
            else
                Col1.Width = new GridLength(Col1.ActualWidth);

            if (col2Width != null && col2Width.Value > 0)
                Col2.Width = new GridLength(col2Width.Value);
            else
                Col2.Width = new GridLength(Col2.ActualWidth);

            // Column three takes whatever width is left, so the splitters change its size only
            // indirectly, by resizing columns one and two.
            Col3.Width = new GridLength(1, GridUnitType.Star);

            Splitter12 = splitter12;
            Splitter12.DragStarted += Splitter12_DragStarted;
            Splitter12.DragDelta += Splitter12_DragDelta;

            Splitter23 = splitter23;
            Splitter23.DragStarted += Splitter23_DragStarted;
            Splitter23.DragDelta += Splitter23_DragDelta;
        }

        //-------------------------------------------------------------------------- 
        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        //-------------------------------------------------------------------------- 
        {
            // Only a shrinking control triggers the reset; when it grows, the dragged widths are
            // kept and the extra space goes to the star-sized column three.
            if (e.NewSize.Width < e.PreviousSize.Width)
            {
                Console.WriteLine("control=" + e.NewSize.Width.ToString() + " grid=" + LayoutGrid.ActualWidth.ToString());
                Col1.Width = Col1OrigWidth;
                Col2.Width = Col2OrigWidth;
                Col3.Width = Col3OrigWidth;
            }
        }

        private Grid LayoutGrid { get; set; }

        /// <summary>
        /// Grid width recorded at the last drag start or Maximize call; the drag-delta handlers
        /// compare the current width against it.
        /// </summary>
        private double gridWidth;

        private double MinWidth1 { get; set; }
        private double MinWidth2 { get; set; }
        private double MinWidth3 { get; set; }

        private ColumnDefinition Col1 { get; set; }
        private ColumnDefinition Col2 { get; set; }
        private ColumnDefinition Col3 { get; set; }

        private GridSplitter Splitter12 { get; set; }
        private GridSplitter Splitter23 { get; set; }

        private GridLength Col1OrigWidth { get; set; }
        private GridLength Col2OrigWidth { get; set; }
        private GridLength Col3OrigWidth { get; set; }

        /// <summary>
        /// Combined rendered width of both splitters, subtracted in every cap and Maximize
        /// calculation.
        /// </summary>
        private double SplitterWidths { get { return Splitter12.ActualWidth + Splitter23.ActualWidth; } }

        //-------------------------------------------------------------------------- 
        private void Splitter12_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        //-------------------------------------------------------------------------- 
        {
            gridWidth = LayoutGrid.ActualWidth;
            // Example: grid 1000, splitters 5 each, MinWidth2 100 and MinWidth3 150 give
            // Col1.MaxWidth 740, so the drag cannot squeeze columns two and three below their
            // minimums. The cap stays set after the drag ends.
            Col1.MaxWidth = gridWidth - SplitterWidths - MinWidth2 - MinWidth3;
        }

        //-------------------------------------------------------------------------- 
        private void Splitter12_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        //-------------------------------------------------------------------------- 
        {
            double width = LayoutGrid.ActualWidth;
            // If the drag has pushed the grid wider than it was at drag start, the excess is taken
            // back out of column two; a grid grown from 1000 to 1030 takes 30 off column two.
            if (width > gridWidth)
            {
                double W = width - gridWidth;
                Col2.Width = new GridLength(Col2.ActualWidth - W);
            }
        }

        //-------------------------------------------------------------------------- 
        private void Splitter23_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        //-------------------------------------------------------------------------- 
        {
            gridWidth = LayoutGrid.ActualWidth;
            // The cap depends on column one's current width. With Col1 at 300 and the numbers
            // above, it becomes 1000 - 10 - 300 - 150 = 540.
            Col2.MaxWidth = gridWidth - SplitterWidths - Col1.ActualWidth - MinWidth3;
        }

        //-------------------------------------------------------------------------- 
        private void Splitter23_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        //-------------------------------------------------------------------------- 
        {
            double width = LayoutGrid.ActualWidth;
            if (width > gridWidth)
            {
                double W = width - gridWidth;
                // Same overflow correction as for the first splitter: both splitters give the
                // extra width back by shrinking column two.
                Col2.Width = new GridLength(Col2.ActualWidth - W);
            }
        }

        //-------------------------------------------------------------------------- 
        public void Col1Maximize()
        //-------------------------------------------------------------------------- 
        {
            gridWidth = LayoutGrid.ActualWidth;
            // Column one gets everything except the splitters and the other two minimums, and
            // star-sized column three gets the remainder. Example: 1000 - 10 - 740 - 100 = 150,
            // which is its minimum.
            Col1.Width = new GridLength(gridWidth - SplitterWidths - MinWidth2 - MinWidth3);
            Col2.Width = new GridLength(MinWidth2);
        }

        //-------------------------------------------------------------------------- 
        public void Col2Maximize()
        //-------------------------------------------------------------------------- 
        {
            gridWidth = LayoutGrid.ActualWidth;
            Col1.Width = new GridLength(MinWidth1);
            // Mirror of Col1Maximize, with column one pinned at its minimum instead of column two.
            Col2.Width = new GridLength(gridWidth - SplitterWidths - MinWidth1 - MinWidth3);
        }

        //-------------------------------------------------------------------------- 
        public void Col3Maximize()
        //-------------------------------------------------------------------------- 
        {
            gridWidth = LayoutGrid.ActualWidth;
            // With both fixed columns at their minimums, all other width goes to the star-sized
            // column three.
            Col1.Width = new GridLength(MinWidth1);
            Col2.Width = new GridLength(MinWidth2);
        }
    }
}
