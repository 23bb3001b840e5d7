/*
 * A three-column setup view whose column widths are managed by Col3Layout. Saved widths are passed
 * in on load, and SaveGridWidths writes the current widths back to settings.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamRacePairs.xaml
	/// </summary>
	public partial class TeamRacePairs : UserControl
	{
		Col3Layout columnController;

		public TeamRacePairs()
		{
			InitializeComponent();
		}

		public void SaveGridWidths()
		{
			var window = Window.GetWindow(this);
			// Widths are stored only when the window is in its normal state, so maximized or
			// minimized sizes are not kept. Columns 0 and 2 hold the panels that are stored.
			if (window != null && (window.WindowState == WindowState.Normal))
			{
				Properties.Settings.Default.TeamRaceSetupParticipantsWidth = LayoutGrid.ColumnDefinitions[0].ActualWidth;
				Properties.Settings.Default.TeamRaceSetupTeamsWidth = LayoutGrid.ColumnDefinitions[2].ActualWidth;
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			columnController = new Col3Layout(this, LayoutGrid, Splitter1, Splitter2, Properties.Settings.Default.TeamRaceSetupParticipantsWidth, Properties.Settings.Default.TeamRaceSetupTeamsWidth);
		}
	}
}
