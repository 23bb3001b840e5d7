/*
 * Restores the window's saved position and maximized state on construction and saves both on
 * closing, using a WindowDimensions entry keyed "DrawWindow" in the application settings.
 * ShowGroups and ShowPairs switch the tab control to the groups or pairs tab.
 */
using System.ComponentModel;
using System.Windows;

namespace Vitesse.UI
{
    public partial class DrawWindow : Window
    {
        //--------------------------------------------------------------------------
        public DrawWindow()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
            // The saved location is applied before the maximized flag, so a restored maximized
            // window has those bounds as its normal position.
            StartDimensions.SetLocation(this);

            if (Vitesse.Properties.Settings.Default.DrawWindowMaximized)
                WindowState = WindowState.Maximized;
        }

        //--------------------------------------------------------------------------
        private void Window_Closing(object sender, CancelEventArgs e)
        //--------------------------------------------------------------------------
        {
            Vitesse.Properties.Settings.Default.DrawWindowMaximized = this.WindowState == WindowState.Maximized;
            // Writes the updated maximized flag to the settings store before the location is
            // saved.
            Properties.Settings.Default.Save();

            StartDimensions.SaveLocation(this);
        }

        /// <summary>
        /// Static, so a single WindowDimensions instance under the "DrawWindow" key serves every
        /// DrawWindow created while the program runs.
        /// </summary>
        static WindowDimensions StartDimensions = new WindowDimensions("DrawWindow", Properties.Settings.Default);

        //--------------------------------------------------------------------------
        public void ShowGroups()
        //--------------------------------------------------------------------------
        {
            Tabs.SelectedItem = TabGroups;
        }

        //--------------------------------------------------------------------------
        public void ShowPairs()
        //--------------------------------------------------------------------------
        {
            Tabs.SelectedItem = TabPairs;
        }
    }
}
