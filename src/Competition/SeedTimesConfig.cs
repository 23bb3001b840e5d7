/*
 * Holds the settings for fetching seed times: the time source, a date window, an ISU flag and a
 * track filter. Without explicit dates, the window covers the season of the competition's start
 * date. The track filter starts as a copy of the one in the preferences. Any change it reports is
 * passed on as a change of this object's TrackFilter property, so one listener here sees both
 * kinds of change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Vitesse.Lib;
using Vitesse.Competition.Tracks;

namespace Vitesse.Competition
{
    class SeedTimesConfig : INotifyPropertyChanged
    {
        public enum TimeSource
        {
            DateRange,
            PB,
            SB
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the filter already exists when
        /// the constructor subscribes to it.
        /// </summary>
        public TrackFilter TrackFilter { get; private set; } = new TrackFilter(Preferences.GetInstance().TrackFilter);

        private TimeSource source;
        private DateTime startDate;
        private DateTime endDate;
        private bool isu;

        /// <summary>
        /// Source is not set here and keeps its default, the first member, DateRange.
        /// </summary>
        public SeedTimesConfig(Competition competition, DateTime? startDate = null, DateTime? endDate = null, bool isu = false)
        {
            if (startDate == null)
            {
                // With season start year Y, the default window runs from July 1 of Y through June
                // 30 of Y+1.
                StartDate = new DateTime( DateFormatter.SeasonStart(competition.StartDate), 7, 1 );
            }
            else
            {
                StartDate = startDate.Value;
            }
            if (endDate == null)
            {
                EndDate = new DateTime(DateFormatter.SeasonStart(competition.StartDate) + 1, 6, 30);
            }
            else
            {
                EndDate = endDate.Value;
            }
            ISU = isu;

            TrackFilter.PropertyChanged += TrackFilter_PropertyChanged;
        }

        /// <summary>
        /// Forwards every filter change under the name TrackFilter, whichever of the filter's
        /// properties changed.
        /// </summary>
        private void TrackFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(TrackFilter));
        }

        public TimeSource Source
        {
            get { return source; }
            set
            {
                SetField(ref source, value);
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                SetField(ref startDate, value);
            }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                SetField(ref endDate, value);
            }
        }

        public bool ISU
        {
            get { return isu; }
            set
            {
                SetField(ref isu, value);
            }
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
