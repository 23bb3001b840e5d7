/*
 * Represents one record, a time with its location, date and holder for a category and distance,
 * and notifies binding code when Location, Date or Skater change. The time lives in a Time object
 * that is created once and then rewritten through TimeInt, so Record raises no notification for
 * it. The three Update overloads all end in the uint overload, and any argument left out resets
 * that field to its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Data.Records
{
	class Record : INotifyPropertyChanged
	{
		private string location;
		private DateTime? date;
		private RecordHolder skater;

		/// <summary>
		/// The six distances that carry records. CategoryRecords creates one entry for each, and
		/// IsRecordDistance tests membership through RaceDistance equality.
		/// </summary>
		public static readonly List<RaceDistance> RecordDistances = new List<RaceDistance>()
			{ new RaceDistance(500), new RaceDistance(1000), new RaceDistance(1500), new RaceDistance(3000), new RaceDistance(5000), new RaceDistance(10000) };

		public enum RecordCategory { [System.ComponentModel.Description("Women")] Ladies, [System.ComponentModel.Description("Men")] Men,
													[System.ComponentModel.Description("Jr. Women")] JrLadies, [System.ComponentModel.Description("Jr. Men")] JrMen };
		public RecordCategory Category { get; private set; }
		public RaceDistance Distance { get; private set; }
		public Time Time { get; private set; }

		public Record(RecordCategory category, RaceDistance distance, string time = "", string location = "", DateTime? date = null, RecordHolder skater = null)
		{
			Category = category;
			Distance = distance;
			Time = new Time(time);
			Location = location;
			Date = date;
			// The constructor stores a copy of the given holder, or an empty one, whereas Update
			// and Clear assign the given reference or null directly.
			Skater = skater == null ? new RecordHolder() : new RecordHolder(skater);
		}
		public string Location { get { return location; } set { SetField(ref location, value); } }         // PropertyChanged
		public DateTime? Date { get { return date; } set { SetField(ref date, value); } }                   // PropertyChanged
		public RecordHolder Skater { get { return skater; } set { SetField(ref skater, value); } }          // PropertyChanged
		public void Update(uint time = 0, DateTime? date = null, string location = "", RecordHolder skater = null)
		{
			Time.TimeInt = time;
			Date = date;
			Location = location;
			Skater = skater;
		}
		public void Update(Time time = null, DateTime? date = null, string location = "", RecordHolder skater = null)
		{
			// A null Time is treated as 0.
			Update(time == null ? 0 : time.TimeInt, date, location, skater);
		}
		public void Update(Record other)
		{
			Update(other.Time, other.Date, other.Location, other.Skater);
		}
		public void Clear()
		{
			Time.TimeInt = 0;
			Location = "";
			Date = null;
			Skater = null;
		}
		public static bool IsRecordDistance(RaceDistance d)
		{
			return RecordDistances.Contains(d);
		}
		public static bool IsRecordDistance(ushort d)
		{
			return IsRecordDistance(new RaceDistance(RaceDistance.DistanceCategory.Metric, d));
		}

		// support for IPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// For Skater this uses RecordHolder's value equality, so assigning a holder with the
			// same names and country raises nothing.
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}
	}
}
