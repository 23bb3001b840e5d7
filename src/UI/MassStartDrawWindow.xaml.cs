/*
 * Restores the mass-start draw window's position and size from application settings under the
 * "MassStartDrawWindow" name, and maximises it if it was maximised last time. On closing, it saves
 * the maximised flag and the location back to the settings.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.Editors;

using Vitesse.UI.Controllers;

namespace Vitesse.UI {
    /// <summary>
    /// Interaction logic for MassStartDrawWindow.xaml
    /// </summary>
    public partial class MassStartDrawWindow : Window {

        /// <summary>
        /// Static, so every instance of this window shares one WindowDimensions.
        /// </summary>
        private static WindowDimensions StartDimensions = new WindowDimensions("MassStartDrawWindow", Vitesse.Properties.Settings.Default);

        public MassStartDrawWindow() {
            InitializeComponent();

            StartDimensions.SetLocation(this);

            if (Vitesse.Properties.Settings.Default.MassStartDrawWindowMaximized == true) {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            Vitesse.Properties.Settings.Default.MassStartDrawWindowMaximized = (this.WindowState == WindowState.Maximized);
            Vitesse.Properties.Settings.Default.Save();

            StartDimensions.SaveLocation(this);
        }
    }
}
