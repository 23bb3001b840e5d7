/*
 * Holds the user preferences as one shared instance, loaded from Settings.Default when GetInstance
 * first creates it and written back by Save. Each simple property goes through SetField, which
 * raises PropertyChanged only on a real change. Enums are stored as ints, the track filter as
 * compact JSON parsed on first access, and recent files under numbered settings keys.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Tracks;
using Vitesse.Json;
using Vitesse.Lib;
using Vitesse.Properties;
using Vitesse.Reports;

namespace Vitesse
{
	class Preferences : INotifyPropertyChanged
	{
		public AgeClass.RulesType DefaultAgeClass
		{
			get { return defaultAgeClass; }
			set { SetField(ref defaultAgeClass, value); }
		}
		public uint StartNumberLadies
		{
			get { return startNumberLadies; }
			set { SetField(ref startNumberLadies, value); }
		}
		public uint StartNumberMen
		{
			get { return startNumberMen; }
			set { SetField(ref startNumberMen, value); }
		}
		public ushort TrackId
		{
			get { return trackId; }
			set { SetField(ref trackId, value); }
		}
		public string TrackLocation
		{
			get { return trackLocation; }
			set { SetField(ref trackLocation, value); }
		}
		public string TrackVenue
		{
			get { return trackVenue; }
			set { SetField(ref trackVenue, value); }
		}
		public string CompetitionPath
		{
			get { return competitionPath; }
			set { SetField(ref competitionPath, value); }
		}
		public int DefaultSeedGroupSize
		{
			get { return defaultSeedGroupSize; }
			set { SetField(ref defaultSeedGroupSize, value); }
		}
		public int DefaultSeedGroupCount
		{
			get { return defaultSeedGroupCount; }
			set { SetField(ref defaultSeedGroupCount, value); }
		}
		public SeedGroupsAutoConfig.AutoMethod DefaultSeedGroupMethod
		{
			get { return defaultSeedGroupMethod; }
			set { SetField(ref defaultSeedGroupMethod, value); }
		}
		public bool DefaultPairsInvert
		{
			get { return defaultPairsInvert; }
			set { SetField(ref defaultPairsInvert, value); }
		}
		public PaperSize PaperSize
		{
			get { return paperSize; }
			set { SetField(ref paperSize, value); }
		}
		public bool PrintColor
		{
			get { return printColor; }
			set { SetField(ref printColor, value); }
		}
		public bool ShowClubs
		{
			get { return showClubs; }
			set { SetField(ref showClubs, value); }
		}

		/// <summary>
		/// The filter is parsed from its JSON setting on first read and then kept. The setter
		/// copies into that same object, so anyone holding the instance sees the new values.
		/// </summary>
		public TrackFilter TrackFilter
		{
			get
			{
				if (trackFilter == null)
				{
					// Load once
					trackFilter = JsonTrackFilter.FromJson(Settings.Default.TrackFilter);
				}
				return trackFilter;
			}
			set { TrackFilter.CopyFrom(value); }
		}

		public RecentFiles RecentFiles { get; private set; }

		/// <summary>
		/// Properties are set through their setters, which raise PropertyChanged, but no handler
		/// can be attached yet because the instance is only reachable after construction.
		/// recentFilesMax is capped at RecentFiles.MaxFiles before loading; for example, a limit of
		/// 3 there means only RecentFile3 down to RecentFile1 are read.
		/// </summary>
		private Preferences()
		{
			// No need to specify defaults, as .settings handles that
			Settings defaults = Settings.Default;

			DefaultAgeClass = (AgeClass.RulesType)defaults.DefaultAgeClass;

			StartNumberLadies = defaults.StartNumberLadies;
			StartNumberMen = defaults.StartNumberMen;

			TrackId = defaults.TrackId;
			TrackLocation = defaults.TrackLocation;
			TrackVenue = defaults.TrackVenue;

			CompetitionPath = defaults.CompetitionPath;
		
			DefaultSeedGroupSize = defaults.DefaultSeedGroupSize;
			DefaultSeedGroupCount = defaults.DefaultSeedGroupCount;
			DefaultSeedGroupMethod = (SeedGroupsAutoConfig.AutoMethod)defaults.DefaultSeedGroupMethod;
			DefaultPairsInvert = defaults.DefaultPairsInvert;

			PaperSize = (PaperSize)defaults.PaperSize;
			PrintColor = defaults.PrintColor;

			ShowClubs = defaults.ShowClubs;

			RecentFiles = new RecentFiles();
			recentFilesMax = System.Math.Min(recentFilesMax, RecentFiles.MaxFiles); // UI limit
			RecentFilesLoad(defaults);
		}

		/// <summary>
		/// Copies every value back into Settings.Default and only then calls Save on it, so the
		/// recent file slots written by RecentFilesSave are persisted too.
		/// </summary>
		public void Save()
		{
			Settings defaults = Settings.Default;

			defaults.DefaultAgeClass = (int)DefaultAgeClass;

			defaults.StartNumberLadies = StartNumberLadies;
			defaults.StartNumberMen = StartNumberMen;

			defaults.TrackId = TrackId;
			defaults.TrackLocation = TrackLocation;
			defaults.TrackVenue = TrackVenue;

			defaults.CompetitionPath = CompetitionPath;

			defaults.DefaultSeedGroupSize = DefaultSeedGroupSize;
			defaults.DefaultSeedGroupCount= DefaultSeedGroupCount;
			defaults.DefaultSeedGroupMethod = (int)DefaultSeedGroupMethod;
			defaults.DefaultPairsInvert = DefaultPairsInvert;

			defaults.PaperSize = (int)PaperSize;
			defaults.PrintColor = PrintColor;

			defaults.ShowClubs = ShowClubs;

			defaults.TrackFilter = JsonTrackFilter.ToJson(TrackFilter).ToString(Newtonsoft.Json.Formatting.None);
		
			RecentFilesSave(defaults);

			defaults.Save();
		}

		#region RecentFiles state
		private void RecentFilesLoad(Settings defaults)
		{
			RecentFiles.Clear();
			// Load in reverse order, so correct order in list
			for (int i = recentFilesMax; i > 0; i--)
			{
				// Keys are recentFileKey plus a number from 1 to recentFilesMax, and an empty
				// value marks an unused slot, which is skipped.
				string recentFile = (string)defaults[recentFileKey + i];
				if (!recentFile.Equals(string.Empty))
					RecentFiles.Add(recentFile);
			}
		}

		private void RecentFilesSave(Settings defaults)
		{
			// Files are written to RecentFile1 upward. With 3 files and a limit of 5, slots 1 to 3
			// are filled and slots 4 and 5 are emptied. With 7 files, the loop stops after slot 5
			// and the extra files are not saved.
			int i = 1;
			foreach (string recentFile in RecentFiles)
			{
				defaults[recentFileKey + i] = recentFile;
				if (++i > recentFilesMax) break;
			}

			// Clear unused settings
			for (; i <= recentFilesMax; i++)
			{
				defaults[recentFileKey + i] = string.Empty;
			}
		}

		/// <summary>
		/// Starts at 5 and is lowered in the constructor if the recent files list allows fewer.
		/// </summary>
		private int recentFilesMax = 5;
		private const string recentFileKey = "RecentFile";
		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Compares the values with the type's default equality comparer. On a change it stores the
		/// value, raises PropertyChanged with the caller's property name and returns true;
		/// otherwise it returns false and raises nothing.
		/// </summary>
		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
			{
				field = value;
				OnPropertyChanged(propertyName);
				return true;
			}
			return false;
		}


		/// <summary>
		/// The first call creates the instance, which loads everything from the settings, and later
		/// calls return that same object.
		/// </summary>
		public static Preferences GetInstance()
		{
			if (instance == null)
				instance = new Preferences();
			return instance;
		}

		private static Preferences instance = null;

		private AgeClass.RulesType defaultAgeClass;
		private uint startNumberLadies;
		private uint startNumberMen;
		private int defaultSeedGroupSize;
		private int defaultSeedGroupCount;
		private SeedGroupsAutoConfig.AutoMethod defaultSeedGroupMethod;
		private bool defaultPairsInvert;
		private ushort trackId;
		private string trackLocation;
		private string trackVenue;
		private string competitionPath;
		private PaperSize paperSize;
		private bool printColor;
		private bool showClubs;
		
		private TrackFilter trackFilter;
	}
}
