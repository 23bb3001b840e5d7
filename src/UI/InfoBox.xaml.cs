using System.Windows;
using System.Windows.Media;

namespace Vitesse.UI
{
	/// <summary>
	/// An OK-only message window: a heading and its detail, the heading in red for an error.
	/// </summary>
	public partial class InfoBox : Window
	{
		public InfoBox(string title, string heading, string detail, bool error = false)
		{
			InitializeComponent();
			Title = title;
			Heading.Text = heading;
			Detail.Text = detail;
			if (error)
				Heading.Foreground = Brushes.Red;
		}

		private void ButtonOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
