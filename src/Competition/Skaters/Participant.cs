/*
 * Represents one skater entered in a competition and keeps its derived values current. Personal
 * data lives in a ParticipantInfo. Init subscribes to the shared age-class rules, to that info and
 * to the competition, so a change of rules, date of birth or start date recomputes AgeClass, and
 * name, birth date and country edits on the info are raised again as the participant's own
 * changes. The Country setter links both ways: the country's abbreviation is copied into
 * Info.Country, and the participant registers with the country. Seed times, PRs and SBs start
 * empty and are filled by merging the sets passed to the Ssrc update methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Countries;
using Vitesse.Competition.Races;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Server;

namespace Vitesse.Competition.Skaters
{
    internal class Participant : INotifyPropertyChanged, ISkaterMatchNum
    {
        /// <summary>
        /// The high bit marks an id issued for a skater who is not in the skater list.
        /// Participants.NewSkaterIdAlloc ORs a counter into it, so counter 5 gives 0x80000005, and
        /// IsNewSkater tests this bit.
        /// </summary>
        public const uint TempSkaterId = 0x8000_0000;

        private uint raceNumber;
        private string ageClass;

        private ParticipatingCountry country;

        private SkaterBests seedTimes;
        private SkaterBests prs;
        private SkaterBests sbs;

        public Participants Participants { get; private set; }
        public uint Id { get; private set; }
        public bool Male { get; private set; }

        public ParticipantInfo Info { get; private set; }

        private List<Race> races;

        public Participant(Participants participants, uint id, bool male, ParticipantInfo info, uint raceNumber = 0)
        {
            Init(participants, id, male, info, raceNumber);
        }

        /// <summary>
        /// A fresh ParticipantInfo is built from the skater when no info is given or the given info
        /// does not override the skater-list data. Only the club of the passed info survives, and a
        /// null info leaves the club empty.
        /// </summary>
        public Participant(Participants participants, SkaterListEntry skater, ParticipantInfo info = null, uint raceNumber = 0)
        {
            string club = info != null ? info.Club : "";

            if (info == null || info.Override == SsrcOverride.No)
            {
                info = new ParticipantInfo(skater);
                info.Club = club;
            }

            Init(participants, skater.Id, skater.Male, info, raceNumber);
        }

        /// <summary>
        /// Info must be assigned before Country, because the Country setter writes into Info.
        /// Everything must be in place before the final AgeClassUpdate, which reads the birth date,
        /// the sex and the competition start date.
        /// </summary>
        private void Init(Participants participants, uint id, bool male, ParticipantInfo info, uint raceNumber)
        {
            Participants = participants;
            Id = id;
            Male = male;

            // This is the requested number only; Participants.Add hands it to the generator, which
            // may replace it.
            RaceNumber = raceNumber;

            Info = info;

            Country = Participants.Competition.Countries.SkaterReference(this);

            SeedTimes = new SkaterBests();
            SeedTimesSsrc = new SkaterBests();
            PRs = new SkaterBests();
            SBs = new SkaterBests();

            races = new List<Race>();

            Lib.AgeClass.GetInstance().PropertyChanged += AgeClass_PropertyChanged;
            Info.PropertyChanged += Info_PropertyChanged;
            Participants.Competition.PropertyChanged += Competition_PropertyChanged;

            AgeClassUpdate();
        }

        public bool IsNewSkater => (Id & TempSkaterId) != 0;

        public uint RaceNumber
        {
            get => raceNumber;
            set => SetField(ref raceNumber, value);
        }

        public string AgeClass
        {
            get => ageClass;
            set => SetField(ref ageClass, value);
        }

        /// <summary>
        /// Detaching from the previous country first means the participant is listed under one
        /// country only and reacts only to the new country's Abbrev changes. The value is used
        /// directly, so it must not be null.
        /// </summary>
        public ParticipatingCountry Country
        {
            get => country;
            set
            {
                if (country != null)
                {
                    country.RemoveParticipant(this);
                    country.PropertyChanged -= Country_PropertyChanged;
                }

                country = value;
                country.PropertyChanged += Country_PropertyChanged;
                Info.Country = country.Abbrev;
                Country.AddParticipant(this);
                OnPropertyChanged(nameof(Country));
            }
        }


        public string FamilyName => Info.FamilyName;
        public string GivenName => Info.GivenName;
        public string Name => Info.Name;

        public DateTime? DateOfBirth => Info.DateOfBirth;

        public string IOC => Info.Country;

        public SkaterBests SeedTimes { get => seedTimes; set => SetField(ref seedTimes, value); }
        public SkaterBests PRs { get => prs; set => SetField(ref prs, value); }
        public SkaterBests SBs { get => sbs; set => SetField(ref sbs, value); }

        /// <summary>
        /// These are the last seed times received from the skater-list source, kept so that
        /// SsrcOverrideUpdate can pass them to SeedTimes.
        /// </summary>
        private SkaterBests SeedTimesSsrc { get; set; }

        /// <summary>
        /// SetField raises AgeClass only when the computed string actually differs.
        /// </summary>
        private void AgeClassUpdate()
        {
            AgeClass = Lib.AgeClass.GetInstance().ClassString(Info.DateOfBirth, Male, Participants.Competition.StartDate);
        }

        /// <summary>
        /// A race already present is ignored, and RemoveRace ignores an absent race, so both may be
        /// called repeatedly.
        /// </summary>
        public void AddRace(Race race)
        {
            if (!races.Contains(race))
            {
                races.Add(race);
            }
        }

        public void RemoveRace(Race race)
        {
            if (races.Contains(race))
            {
                races.Remove(race);
            }
        }

        /// <summary>
        /// The participant is removed through each race's own participant list. The loop ends only
        /// if that removal calls RemoveRace on this participant, shrinking races on each pass;
        /// otherwise it would keep hitting the same first race.
        /// </summary>
        public void ClearRaces()
        {
            while (races.Count > 0)
            {
                races.First().Participants.Remove(this);
            }
        }

        public IEnumerable<Race> Races => races;

        /// <summary>
        /// The info's Override flag is derived again from the skater-list record, and then the seed
        /// times are updated using the stored source set.
        /// </summary>
        public void SsrcOverrideUpdate()
        {
            Info.SsrcOverrideUpdate();
            SeedTimes.SsrcOverrideUpdate(SeedTimesSsrc);
        }

        /// <summary>
        /// The source set is kept after merging so that a later SsrcOverrideUpdate can use it. PRs
        /// and SBs merge the same way, but their source sets are not stored.
        /// </summary>
        public void SsrcSeedTimesUpdate(SkaterBests seedTimesSsrc)
        {
            SeedTimes.Merge(seedTimesSsrc);
            SeedTimesSsrc = seedTimesSsrc;
        }

        public void SsrcPRsUpdate(SkaterBests prsSsrc)
        {
            PRs.Merge(prsSsrc);
        }

        public void SsrcSBsUpdate(SkaterBests sbsSsrc)
        {
            SBs.Merge(sbsSsrc);
        }

        private void Competition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("StartDate"))
            {
                AgeClassUpdate();
            }
        }

        /// <summary>
        /// A family or given name change also raises Name, a suffix change raises only Name, and a
        /// country change is reported as IOC. Club, Org and Override changes are not passed on.
        /// </summary>
        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DateOfBirth"))
            {
                AgeClassUpdate();
                OnPropertyChanged(e.PropertyName);
            }
            else if (e.PropertyName.Equals("FamilyName") || e.PropertyName.Equals("GivenName"))
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged(nameof(Name));
            }
            else if (e.PropertyName.Equals("Suffix"))
            {
                OnPropertyChanged(nameof(Name));
            }
            else if (e.PropertyName.Equals("Country"))
            {
                OnPropertyChanged(nameof(IOC));
            }
        }

        private void AgeClass_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Rules"))
            {
                AgeClassUpdate();
            }
        }

        /// <summary>
        /// When a country's abbreviation is renamed, the stored code follows it. Info then raises
        /// Country, which Info_PropertyChanged reports as IOC.
        /// </summary>
        private void Country_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Abbrev"))
            {
                Info.Country = Country.Abbrev;
            }
        }

        /// <summary>
        /// Editable personal data, optionally tied to a skater-list entry (baseSkater) against
        /// which SsrcOverrideUpdate decides whether the local data overrides the list.
        /// </summary>
        public class ParticipantInfo : INotifyPropertyChanged
        {
            private SsrcOverride ssrcOverride;

            private string familyName;
            private string givenName;
            private string suffix;
            private string country;

            private DateTime? dateOfBirth;

            private SkaterListEntry baseSkater;
            private string club;

            public ParticipantInfo(string familyName = "", string givenName = "", string suffix = "", string country = "", DateTime? dateOfBirth = null, SsrcOverride ssrcOverride = SsrcOverride.No, SkaterListEntry skater = null, string club = "")
            {
                FamilyName = familyName;
                GivenName = givenName;
                Suffix = suffix;
                Country = country;
                DateOfBirth = dateOfBirth;
                Club = club;

                Override = ssrcOverride;

                if (skater != null)
                {
                    BaseSkaterInit(skater);
                }
            }

            /// <summary>
            /// Copies the list data with Override No and an empty club. The skater is attached in
            /// the body rather than passed through, so its handler is registered once.
            /// </summary>
            public ParticipantInfo(SkaterListEntry skater) : this(skater.FamilyName, skater.GivenName, skater.Suffix, skater.Country, skater.DateOfBirth, SsrcOverride.No)
            {
                BaseSkaterInit(skater);
            }

            private void BaseSkaterInit(SkaterListEntry skater)
            {
                baseSkater = skater;
                baseSkater.PropertyChanged += BaseSkater_PropertyChanged;
            }

            /// <summary>
            /// Copies personal data and club only. The copy has Override No and no base skater, so
            /// it neither compares with nor follows a list entry.
            /// </summary>
            public ParticipantInfo(ParticipantInfo other) : this(other.FamilyName, other.GivenName, other.Suffix, other.Country, other.DateOfBirth, club: other.Club)
            {
            }

            /// <summary>
            /// Family name in upper case, then the given name, then the suffix in parentheses when
            /// present: family "Abc", given "Def", suffix "Jr" gives "ABC Def (Jr)".
            /// </summary>
            public string Name
            {
                get
                {
                    string name = familyName.ToUpper() + " " + givenName;
                    if (suffix != null && suffix.Length > 0) name += " (" + suffix + ")";
                    return name;
                }
            }

            public string FamilyName
            {
                get => familyName;
                set
                {
                    // SetField returns true only for a real change, so Name is raised only then.
                    if (SetField(ref familyName, value))
                    {
                        OnPropertyChanged(nameof(Name));
                    }
                }
            }

            public string GivenName
            {
                get => givenName;
                set
                {
                    if (SetField(ref givenName, value))
                    {
                        OnPropertyChanged(nameof(Name));
                    }
                }
            }

            public string Suffix
            {
                get => suffix;
                set
                {
                    if (SetField(ref suffix, value))
                    {
                        OnPropertyChanged(nameof(Name));
                    }
                }
            }

            public string Country
            {
                get => country;
                set
                {
                    // Org falls back to the country when there is no club, so a country change can
                    // change Org too.
                    if (SetField(ref country, value))
                    {
                        OnPropertyChanged(nameof(Org));
                    }
                }
            }

            public DateTime? DateOfBirth { get => dateOfBirth; set => SetField(ref dateOfBirth, value); }

            /// <summary>
            /// Non-empty values are trimmed and then cut to ClubList.MaxClubLen characters, so
            /// surrounding spaces do not count toward the limit. Null and empty values are stored
            /// unchanged.
            /// </summary>
            public string Club
            {
                get => club;
                set
                {
                    string newClub = value;

                    if (!string.IsNullOrEmpty(newClub))
                    {
                        newClub = newClub.Trim();

                        if (newClub.Length > ClubList.MaxClubLen)
                        {
                            newClub = newClub.Substring(0, ClubList.MaxClubLen);
                        }
                    }

                    if (SetField(ref club, newClub))
                    {
                        OnPropertyChanged(nameof(Org));
                    }
                }
            }

            public string Org
            {
                get
                {
                    if (!string.IsNullOrEmpty(club))
                    {
                        return club;
                    }
                    else
                    {
                        return country;
                    }
                }
            }

            public SsrcOverride Override { get => ssrcOverride; set => SetField(ref ssrcOverride, value); }

            /// <summary>
            /// Yes when family name, given name, suffix, country or birth date differs from the
            /// base skater. No when all of them match or when there is no base skater. The club is
            /// not compared.
            /// </summary>
            public void SsrcOverrideUpdate()
            {
                if (baseSkater != null)
                {
                    if (familyName != baseSkater.FamilyName ||
                       givenName != baseSkater.GivenName ||
                       suffix != baseSkater.Suffix ||
                       country != baseSkater.Country ||
                       !DateFormatter.DatesEqual(dateOfBirth, baseSkater.DateOfBirth)
                       )
                    {
                        Override = SsrcOverride.Yes;
                    }
                    else
                    {
                        Override = SsrcOverride.No;
                    }
                }
                else
                {
                    Override = SsrcOverride.No;
                }
            }

            /// <summary>
            /// A change of name form copies both names back from the list entry, replacing local
            /// edits to them. Suffix, country and birth date are left as they are.
            /// </summary>
            private void BaseSkater_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName.Equals("UseNative"))
                {
                    FamilyName = baseSkater.FamilyName;
                    GivenName = baseSkater.GivenName;
                }
            }

            // INotifyPropertyChanged ----------------------------------------------
            public event PropertyChangedEventHandler PropertyChanged;

            // This method is called by the Set accessor of each property.
            // The CallerMemberName attribute that is applied to the optional propertyName
            // parameter causes the property name of the caller to be substituted as an argument.
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Compares with the type's default equality; the result lets setters raise dependent
            /// notifications such as Name or Org.
            /// </summary>
            protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
            {
                if (!EqualityComparer<T>.Default.Equals(field, value))
                {
                    field = value;
                    OnPropertyChanged(propertyName);
                    return true;
                }
                return false;
            }
            // ---------------------------------------------------------------------
        }

        // INotifyPropertyChanged ----------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }
        // ---------------------------------------------------------------------
    }
}
