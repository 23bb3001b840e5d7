using System.Windows;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for PairsRaceSetup.xaml
	/// </summary>
	public partial class PairsRaceSetup : Window
	{
		/// <summary>
		/// Cancel rolls back to the backup taken of an existing race; a new race has none, so
		/// Cancel is offered only for an existing one.
		/// </summary>
		public PairsRaceSetup(bool existingRace)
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
	}
}
