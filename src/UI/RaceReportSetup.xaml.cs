/*
 * A window that restores its saved position when it is created and saves it when it closes. The
 * WindowDimensions object is static, keyed "RaceReportSetup" in application settings, and shared
 * by every instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Vitesse.Competition.Races;
using Vitesse.UI.Controllers;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for RaceReportSetup.xaml
	/// </summary>
	public partial class RaceReportSetup : Window {
		static WindowDimensions StartDimensions = new WindowDimensions("RaceReportSetup", Vitesse.Properties.Settings.Default);

		public RaceReportSetup() {
			InitializeComponent();
			StartDimensions.SetLocation(this);
		}

		private void Window_Closing(object sender, CancelEventArgs e) {
			StartDimensions.SaveLocation(this);
		}
	}
}
