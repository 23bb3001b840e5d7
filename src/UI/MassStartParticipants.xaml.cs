/*
 * Restores the width of the first layout column from application settings when constructed;
 * SaveGridWidths writes the current width back.
 */
using System.Windows.Controls;


namespace Vitesse.UI {
    /// <summary>
    /// Interaction logic for MassStartParticipants.xaml
    /// </summary>
    public partial class MassStartParticipants : UserControl {
        public MassStartParticipants() {
            InitializeComponent();
            // Zero means no width has been saved yet, so the layout's own width is kept.
            if (Vitesse.Properties.Settings.Default.MassStartSetupAllSkatersWidth != 0) {
                LayoutGrid.ColumnDefinitions[0].Width = new System.Windows.GridLength(Vitesse.Properties.Settings.Default.MassStartSetupAllSkatersWidth);
            }
        }

        public void SaveGridWidths() {
            // ActualWidth is the rendered width, so saving before layout stores 0, which the
            // constructor treats as unsaved.
            Vitesse.Properties.Settings.Default.MassStartSetupAllSkatersWidth = LayoutGrid.ColumnDefinitions[0].ActualWidth;
            Vitesse.Properties.Settings.Default.Save();
        }
    }
}
