/*
 * Holds a skater's best time on one distance, where, when and at which competition it was set, and
 * an SsrcOverride setting. Location, date, competition name and override raise PropertyChanged
 * when they change. The time is kept in a Time object whose value Update and Clear overwrite in
 * place. Equality compares time, location and calendar day only.
 */
using System;
using System.Collections.Generic;
using Vitesse.Competition;
using Vitesse.Lib;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Data.Skaters
{
    class SkaterBest : INotifyPropertyChanged, IEquatable<SkaterBest>
    {
        private string location;
        private DateTime? date;
        private string competitionName;
        private SsrcOverride ssrcOverride;

        public RaceDistance Distance { get; private set; }
        public Time Time { get; private set; }
        public SkaterBest(RaceDistance distance, string time = "", string location = "", 
            DateTime? date = null, string competitionName = "", SsrcOverride ssrcOverride = SsrcOverride.No)
        {
            this.Distance = distance;
            // The time is parsed from the given string, which defaults to empty.
            this.Time = new Time(time);
            this.Location = location;
            this.Date = date;
            this.CompetitionName = competitionName;
            this.SsrcOverride = ssrcOverride;
        }

        /// <summary>
        /// A bare number is taken as a metric distance.
        /// </summary>
        public SkaterBest(ushort distance, string time = "", string location = "", 
            DateTime? date = null, string competitionName = "", SsrcOverride ssrcOverride = SsrcOverride.No )
            : this(new RaceDistance(RaceDistance.DistanceCategory.Metric, distance), time, location, date, competitionName, ssrcOverride)
        {
        }

        /// <summary>
        /// Copies the distance, time text, location, date and competition name into a new Time
        /// object. The copy's SsrcOverride is the default, No.
        /// </summary>
        public SkaterBest(SkaterBest other)
            : this(other.Distance, other.Time.TimeStr, other.Location, other.Date, other.CompetitionName)
        {
        }

        public string Location
        {
            get { return location; }
            set
            {
                SetField(ref location, value);
            }
        }

        public DateTime? Date
        {
            get { return date; }
            set
            {
                SetField(ref date, value);
            }
        }

        public string CompetitionName
        {
            get { return competitionName; }
            set
            {
                SetField(ref competitionName, value);
            }
        }

        public SsrcOverride SsrcOverride
        {
            get { return ssrcOverride; }
            set
            {
                SetField(ref ssrcOverride, value);
            }
        }

        public void Update(uint time = 0, DateTime? date = null, string location = "", string competitionName = "")
        {
            // Writes into the existing Time object instead of replacing it, so anyone holding that
            // object sees the new value. Omitted arguments reset the date to null and the texts to
            // empty.
            Time.TimeInt = time;
            Date = date;
            Location = location;
            CompetitionName = competitionName;
        }

        public void Update(Time time = null, DateTime? date = null, string location = "", string competitionName = "")
        {
            // A null time is stored as 0.
            Update(time == null ? 0 : time.TimeInt, date, location, competitionName);
        }

        public void Update(SkaterBest other)
        {
            Update(other.Time.TimeInt, other.Date, other.Location, other.CompetitionName);
        }

        /// <summary>
        /// Resets the time to 0 and clears location and date. Competition name and SsrcOverride are
        /// kept.
        /// </summary>
        public void Clear()
        {
            Time.TimeInt = 0;
            Location = "";
            Date = null;
        }

        public bool Equals(SkaterBest other)
        {
            // Dates match when both are null or both fall on the same calendar day, so different
            // times of day still count as equal. Competition name and override are not compared.
            return (Time.Equals(other.Time) &&
                    Location.Equals(other.Location) &&
                    ((Date != null && other.Date != null && Date.Value.Date.Equals(other.Date.Value.Date)) ||
                     (Date == null && other.Date == null)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
