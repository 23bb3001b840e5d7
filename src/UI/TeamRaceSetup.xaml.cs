using System.ComponentModel;
using System.Windows;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamRaceSetup.xaml
	/// </summary>
	public partial class TeamRaceSetup : Window
	{
		/// <summary>
		/// Cancel rolls back to the backup taken of an existing race; a new race has none, so
		/// Cancel is offered only for an existing one.
		/// </summary>
		public TeamRaceSetup(bool existingRace)
		{
			InitializeComponent();
			ButtonCancel.IsEnabled = existingRace;
		}

		public void ShowParticipants()
		{
			Tabs.SelectedItem = TabParticipants;
		}

		public void ShowPairs()
		{
			Tabs.SelectedItem = TabPairs;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// The pairs widths stay in memory; the participants step then saves the settings.
			Pairs.SaveGridWidths();
			Participants.SaveGridWidths();
		}
	}
}
