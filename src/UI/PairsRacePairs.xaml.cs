using System.Windows;
using System.Windows.Controls;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for PairsRacePairs.xaml
	/// </summary>
	public partial class PairsRacePairs : UserControl
	{
		public PairsRacePairs()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A double-click on the seed groups or pairs header opens the enlarged draw window on that
		/// grid; it is modal, so it returns once the window is closed.
		/// </summary>
		private void Grid_HeaderDoubleClick(object sender)
		{
			var controller = DataContext as PairsRacePairsController;
			if (controller != null)
			{
				var w = new DrawWindow();
				new DrawWindowController(w, controller.Race, sender == Pairs);
				w.Owner = Window.GetWindow(this);
				w.ShowDialog();
			}
		}
	}
}
