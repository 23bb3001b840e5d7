using System.Globalization;
using System.Windows;
using Vitesse.Properties;

namespace Vitesse.UI
{
	/// <summary>
	/// Keeps a window's position and size in the setting named key + "Dimensions", as
	/// "left,top,width,height"; an empty setting leaves the window where WPF puts it.
	/// </summary>
	class WindowDimensions
	{
		private readonly string settingName;
		private readonly Settings settings;

		public WindowDimensions(string key, Settings settings)
		{
			settingName = key + "Dimensions";
			this.settings = settings;
		}

		public void SetLocation(Window window)
		{
			string stored = (string)settings[settingName];
			if (string.IsNullOrWhiteSpace(stored))
				return;
			Rect bounds = Rect.Parse(stored);
			window.WindowStartupLocation = WindowStartupLocation.Manual;
			window.Left = bounds.Left;
			window.Top = bounds.Top;
			window.Width = bounds.Width;
			window.Height = bounds.Height;
		}

		public void SaveLocation(Window window)
		{
			Rect bounds = window.RestoreBounds;
			settings[settingName] = bounds.ToString(CultureInfo.InvariantCulture);
			settings.Save();
		}
	}
}
