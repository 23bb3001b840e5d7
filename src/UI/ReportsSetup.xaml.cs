using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for ReportsSetup.xaml
	/// </summary>
	public partial class ReportsSetup : Window {
		public ReportsSetup() {
			InitializeComponent();
		}
	}
}
