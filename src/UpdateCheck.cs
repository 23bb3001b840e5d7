using System;
using System.Windows;
using System.Windows.Threading;
using Vitesse.Properties;
using Vitesse.SsrcApiAsync;
using Vitesse.UI;
using Vitesse.UI.Controllers;

namespace Vitesse
{
	/// <summary>
	/// Asks the results service for the latest program version and shows the update window when it
	/// is newer than this one, unless the user asked to be reminded later or skipped that version.
	/// </summary>
	class UpdateCheck
	{
		public enum Reminder
		{
			OneDay,
			OneWeek,
			Never
		}

		private Connection Connection { get; set; }
		private Dispatcher Dispatcher { get; set; }

		public Version UpdateVersion { get; private set; }
		public string Notes { get; private set; }

		public UpdateCheck(Connection connection, Dispatcher dispatcher)
		{
			Connection = connection;
			Dispatcher = dispatcher;
		}

		/// <summary>
		/// async void: a failed request is dropped here, since the check only offers a notice and a
		/// caller cannot await this method.
		/// </summary>
		public async void GetLatestVersion()
		{
			if (!Connection.IsConnected)
				return;
			try
			{
				AppVersionsResult result = await new AppVersionsRequest().Execute() as AppVersionsResult;
				if (result == null)
					return;
				UpdateVersion = result.Version;
				Notes = result.Notes;
			}
			catch (Exception)
			{
				return;
			}

			if (UpdateDue(Version.Current(), UpdateVersion, Settings.Default.UpdateSkipVersion, Settings.Default.UpdateRemindDate, DateTime.Now))
			{
				Dispatcher.Invoke(() =>
				{
					UpdateWindow window = new UpdateWindow();
					new UpdateWindowController(window, this);
					window.Owner = Application.Current.MainWindow;
					window.Show();
				});
			}
		}

		/// <summary>
		/// An update is due when the latest version is newer than the current one, is not the
		/// version the user skipped, and no reminder date lies ahead.
		/// </summary>
		public static bool UpdateDue(Version current, Version latest, string skipped, DateTime remindAfter, DateTime now)
		{
			return latest.CompareTo(current) > 0
				&& latest.ToString() != skipped
				&& now >= remindAfter;
		}

		/// <summary>
		/// Stores the user's choice: ask again after a day or a week, or never for this version.
		/// </summary>
		public void Remind(Reminder reminder)
		{
			switch (reminder)
			{
				case Reminder.OneDay:
					Settings.Default.UpdateRemindDate = DateTime.Now.AddDays(1);
					break;
				case Reminder.OneWeek:
					Settings.Default.UpdateRemindDate = DateTime.Now.AddDays(7);
					break;
				case Reminder.Never:
					Settings.Default.UpdateSkipVersion = UpdateVersion.ToString();
					break;
			}
			Settings.Default.Save();
		}
	}
}
