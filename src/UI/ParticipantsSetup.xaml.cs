/*
 * Manages the width of the skater selection column in the layout grid. The width is restored from
 * application settings when the control loads, and saved back after each splitter drag while the
 * expander is open. Collapsing the expander lets the column shrink to its content, and expanding
 * it again restores a minimum width.
 */
namespace Vitesse.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class ParticipantsSetup : UserControl
    {
        private const double minSkatersWidth = 280;

        /// <summary>
        /// Null until the first load; after that it caches the last width read from or saved to
        /// settings.
        /// </summary>
        private double? skaterSelectionWidth;

        public ParticipantsSetup()
        {
            this.InitializeComponent();
        }

        private void ParticipantsSetup_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.skaterSelectionWidth.HasValue)
            {
                this.skaterSelectionWidth = Properties.Settings.Default.SkaterSelectionWidth;
            }

            if (this.SkatersExpander.IsExpanded)
            {
                this.LayoutGrid.ColumnDefinitions[0].Width = new GridLength(this.skaterSelectionWidth.Value);
            }
        }

        private void SkatersExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            this.LayoutGrid.ColumnDefinitions[0].Width = GridLength.Auto;
            this.LayoutGrid.ColumnDefinitions[0].MinWidth = 0;
        }

        private void SkatersExpander_Expanded(object sender, RoutedEventArgs e)
        {
            this.LayoutGrid.ColumnDefinitions[0].MinWidth = minSkatersWidth;
        }

        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.SkatersExpander.IsExpanded)
            {
                // Only an expanded column's width is recorded, because a collapsed column is Auto
                // and its Value is not a pixel width.
                this.skaterSelectionWidth = this.LayoutGrid.ColumnDefinitions[0].Width.Value;
                Properties.Settings.Default.SkaterSelectionWidth = this.skaterSelectionWidth.Value;
                Properties.Settings.Default.Save();
            }
        }
    }
}
