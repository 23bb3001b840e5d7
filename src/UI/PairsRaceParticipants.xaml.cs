using System.Windows.Controls;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for PairsRaceParticipants.xaml
	/// </summary>
	public partial class PairsRaceParticipants : UserControl
	{
		public PairsRaceParticipants()
		{
			InitializeComponent();
		}
	}
}
