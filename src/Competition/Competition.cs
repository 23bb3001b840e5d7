/*
 * Holds the settings of one competition and creates the objects that belong to it, seeding them
 * from the stored preferences. Name, dates, track and records raise PropertyChanged through the
 * shared SetField helper. A change to Name or either date also announces Summary, which is built
 * from them. A start date that moves the competition into another season also raises
 * SeasonChanged. The constructor sets StartDate before it builds SeedTimesConfig, because that
 * config reads the competition's start date to choose its default time window.
 */
using System;
using System.Collections.Generic;
using Vitesse.Data.Tracks;
using Vitesse.Lib;
using Vitesse.Data.Records;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Countries;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;

namespace Vitesse.Competition
{
    class Competition : INotifyPropertyChanged
    {
        private string name = "";
        private DateTime startDate;
        private DateTime endDate;
        private CompetitionTrack track;
        private Records wrs;
        private CompetitionFileName fileName;

        public Participants Participants { get; private set; }

        public ParticipatingCountries Countries { get; private set; }
        public Races.Races Races { get; private set; }
        public RaceGroups RaceGroups { get; private set; }

        public SeedTimesConfig SeedTimesConfig { get; private set; }
        public SeedGroupsAutoConfig DefaultSeedGroupsConfig { get; private set; }
        public PairsConfig DefaultPairsConfig { get; private set; }
        public Competition()
        {
            var prefs = Preferences.GetInstance();
            // StartDate is set first because SeedTimesConfig below derives its default season
            // window from it. No listener is attached yet, so the SeasonChanged raised here
            // reaches nobody.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            SeedTimesConfig = new SeedTimesConfig(this);
            // When the preferred track id is found in the track list, the track takes its id and
            // location from that entry. Otherwise it is built from the id and location stored in
            // the preferences.
            var trackListEntry = TrackList.GetInstance()[prefs.TrackId];
            if (trackListEntry != null)
            {
                Track = new CompetitionTrack(trackListEntry, null, prefs.TrackVenue);
            }
            else
            {
                Track = new CompetitionTrack(prefs.TrackId, prefs.TrackLocation, prefs.TrackVenue);
            }

            this.WRs = new Records(null);
            // Participants must exist before its race numbers can receive the ladies' and men's
            // start numbers from the preferences.
            this.Participants = new Participants(this);
            this.Participants.RaceNumbers.StartLadies = prefs.StartNumberLadies;
            this.Participants.RaceNumbers.StartMen = prefs.StartNumberMen;
            this.Countries = new ParticipatingCountries();
            this.Races = new Races.Races(this);
            this.RaceGroups = new RaceGroups(this);

            this.DefaultSeedGroupsConfig = new SeedGroupsAutoConfig(prefs.DefaultSeedGroupMethod, prefs.DefaultSeedGroupSize, prefs.DefaultSeedGroupCount);
            this.DefaultPairsConfig = new PairsConfig(prefs.DefaultPairsInvert);

            this.fileName = new CompetitionFileName();
        }
        public string Name
        {
            get { return name;  }
            set
            {
                // Invalid characters are replaced before the comparison in SetField, so a value
                // that normalizes to the current name raises nothing. A real change also announces
                // Summary.
                if( SetField(ref name, StringValidation.ReplaceInvalidChars(value, insertSpaces: true), nameof(Name)))
                    OnPropertyChanged(nameof(Summary));
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                // Both season starts are computed before the field is overwritten, so the old one
                // still reflects the previous date.
                ushort oldSeasonStart = DateFormatter.SeasonStart(startDate);
                ushort newSeasonStart = DateFormatter.SeasonStart(value);
                // Only the date part is stored, so setting the same day with another time of day
                // counts as no change and raises no events.
                if (SetField(ref startDate, value.Date))
                {
                    OnPropertyChanged(nameof(Summary));
                    if (oldSeasonStart != newSeasonStart)
                    {
                        OnSeasonChanged();
                    }
                }
            }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (SetField(ref endDate, value.Date))
                    OnPropertyChanged(nameof(Summary));
            }
        }

        public string Summary
        {
            get
            {
                // An empty or null name gives null rather than a summary holding only dates.
                // Otherwise the result is Name, a comma and a space, then the non-localized date
                // range.
                if (string.IsNullOrEmpty(Name))
                {
                    return null;
                }
                else
                {
                    return Name + ", " + DateFormatter.Dates(StartDate, EndDate, useLocalized: false);
                }
            }
        }
        public CompetitionTrack Track
        {
            get { return track; }
            set
            {
                SetField(ref track, value);
            }
        }

        public Records WRs
        {
            get { return wrs; }
            set
            {
                SetField(ref wrs, value);
            }
        }

        public CompetitionFileName FileName
        {
            get { return fileName; }
            private set
            {
                SetField(ref fileName, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old one under the type's
        /// default equality. Setters use the result to decide whether to also announce dependent
        /// properties such as Summary.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// SeasonChanged carries no arguments; listeners read StartDate themselves.
        /// </summary>
        public delegate void SeasonChangedHandler();
        public event SeasonChangedHandler SeasonChanged;
        protected virtual void OnSeasonChanged()
        {
            SeasonChanged?.Invoke();
        }
    }
}
