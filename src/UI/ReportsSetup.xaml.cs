using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for ReportsSetup.xaml
	/// </summary>
	public partial class ReportsSetup : Window {
		/// <summary>
		/// Its OK and Cancel buttons are declared only in the XAML.
		/// </summary>
		public ReportsSetup() {
			InitializeComponent();
		}
	}
}
