/*
 * Hosts the mass-start draw view, restores and saves the width of the first layout column through
 * application settings, and opens a larger modal draw window when the Draw column header is
 * double-clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Vitesse.Properties;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
    public partial class MassStartDraw : UserControl
    {
        public MassStartDraw()
        {
            InitializeComponent();

            // A stored width of 0 keeps the width set in XAML.
            if (Settings.Default.MassStartSetupDrawWidth != 0)
            {
                LayoutGrid.ColumnDefinitions[0].Width = new GridLength(Settings.Default.MassStartSetupDrawWidth);
            }
        }

        #region public methods

        public void SaveGridWidths()
        {
            // Saves the rendered pixel width, which the constructor then restores as a fixed pixel
            // width.
            Settings.Default.MassStartSetupDrawWidth = LayoutGrid.ColumnDefinitions[0].ActualWidth;
            Settings.Default.Save();
        }

        #endregion public methods

        #region private methods

        private void BigWindowShow()
        {
            // Does nothing unless the DataContext is a MassStartDrawController, because its Race
            // is needed for the window.
            var controller = this.DataContext as MassStartDrawController;
            if (controller != null)
            {
                var w = new MassStartDrawWindow();
                new MassStartDrawWindowController(w, controller.Race);
                // Setting the owner keeps the modal window tied to the window that holds this
                // control; ShowDialog blocks until it closes.
                w.Owner = Window.GetWindow(this);
                w.ShowDialog();
            }
        }

        #endregion private methods

        #region events

        /// <summary>
        /// A column header was double-clicked
        /// </summary>
        /// <param name="sender"></param>
        private void ColumnHeader_DoubleClick(object sender)
        {
            // Only a double-click on the Draw header opens the larger window; other headers are
            // ignored.
            if (sender == Draw)
            {
                BigWindowShow();
            }
        }

        #endregion events
    }
}
