// Stand-in for the online results service (SSRC API), for local runs and tests: the data model
// loaded from data.json. Dates are "yyyy-MM-dd", timestamps "yyyy-MM-dd HH:mm:ss", times "m:ss.hh"
// or "ss.hh" (the forms Vitesse.Data.Time parses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SsrcApiStandIn
{
	public class AppVersionData { public uint Major; public uint Minor; public uint Build; public string Notes = ""; }

	public class CountryData { public ushort Id; public string Abbrev; public string Name; public bool Native; public string Updated; }

	public class TrackData
	{
		public ushort Id; public string Location; public string Type = "indoor"; public bool HighAltitude; public string Updated;
		/// Type flags as the client's TrackFilter.TypeFilter sends them in itype: indoor 1, covered 2,
		/// outdoor 4, low altitude 8, high altitude 16.
		public int TypeBit { get { return Type == "covered" ? 2 : Type == "outdoor" ? 4 : 1; } }
		public int AltitudeBit { get { return HighAltitude ? 16 : 8; } }
	}

	public class SkaterData
	{
		public uint Id; public string Country; public bool Male; public string Family = ""; public string Given = "";
		public string Suffix = ""; public string FamilyNative = ""; public string GivenNative = "";
		public string Dob; public string Updated;
	}

	public class ResultData
	{
		public uint Skater; public ushort Distance; public string Time; public string Date; public string Location;
		public ushort Track; public string Name = ""; public bool Isu = true;
		/// The time in hundredths of a second, for comparing; "1:08.95" gives 6895.
		[JsonIgnore] public int Hundredths { get { return StandInData.ParseTime(Time); } }
		[JsonIgnore] public DateTime Day { get { return StandInData.ParseDate(Date); } }
	}

	public class StandInData
	{
		public AppVersionData AppVersion = new AppVersionData();
		public List<CountryData> Countries = new List<CountryData>();
		public List<TrackData> Tracks = new List<TrackData>();
		public List<SkaterData> Skaters = new List<SkaterData>();
		public List<uint> Omitted = new List<uint>();
		public List<ResultData> Results = new List<ResultData>();

		/// The data.json next to the built assembly (copied to the output directory).
		public static string DefaultFile { get { return Path.Combine(AppContext.BaseDirectory, "data.json"); } }

		public static StandInData Load(string file = null)
		{
			return JsonConvert.DeserializeObject<StandInData>(File.ReadAllText(file ?? DefaultFile));
		}

		public static DateTime ParseDate(string s)
		{
			string[] formats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" };
			return DateTime.ParseExact(s.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		public static int ParseTime(string s)
		{
			string[] parts = s.Split(':');
			int minutes = parts.Length > 1 ? int.Parse(parts[0], CultureInfo.InvariantCulture) : 0;
			decimal seconds = decimal.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
			return minutes * 6000 + (int)Math.Round(seconds * 100);
		}
	}
}
