using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for RacesSetup.xaml
	/// </summary>
	public partial class RacesSetup : UserControl {
		/// <summary>
		/// Places the races grid and the race groups grid side by side in equal columns.
		/// </summary>
		public RacesSetup() {
			InitializeComponent();
		}
	}
}
