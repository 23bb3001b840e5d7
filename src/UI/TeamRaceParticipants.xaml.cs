/*
 * Restores the first column's width from settings when the control is built. A stored value of 0
 * means no saved width, so the XAML width is kept. SaveGridWidths stores the current width and
 * saves settings.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamRaceParticipants.xaml
	/// </summary>
	public partial class TeamRaceParticipants : UserControl
	{
		public TeamRaceParticipants()
		{
			InitializeComponent();

			if (Properties.Settings.Default.TeamRaceSetupAllSkatersWidth != 0)
			{
				LayoutGrid.ColumnDefinitions[0].Width = new GridLength(Properties.Settings.Default.TeamRaceSetupAllSkatersWidth);
			}
		}

		public void SaveGridWidths()
		{
			Properties.Settings.Default.TeamRaceSetupAllSkatersWidth = LayoutGrid.ColumnDefinitions[0].ActualWidth;
			Properties.Settings.Default.Save();
		}
	}
}
