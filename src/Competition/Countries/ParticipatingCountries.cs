/*
 * Keeps a competition's participating countries in a map keyed by abbreviation and sorted by it,
 * so enumeration follows abbreviation order. SkaterReference finds a skater's country, creating
 * and storing it from the global country list, or as a new entry when that list has no match. Add
 * subscribes to each country's AbbrevChanged event, so renaming a new country's abbreviation
 * re-keys it in the map. Each country holds a name, a Records object and participants by Id, and
 * raises PropertyChanged when name, records or abbreviation change.
 */
using Vitesse.Competition.Skaters;
using Vitesse.Data.Countries;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vitesse.Data.Records;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Competition.Countries
{
    class ParticipatingCountries : IEnumerable<ParticipatingCountry>
    {
        /// <summary>
        /// Keys must stay equal to each country's current Abbrev; Country_AbbrevChanged keeps them
        /// in step after a rename.
        /// </summary>
        SortedDictionary<string, ParticipatingCountry> countries;

        public ParticipatingCountries()
        {
            countries = new SortedDictionary<string, ParticipatingCountry>();
        }
        public ParticipatingCountry SkaterReference(Participant skater)
        {
            ParticipatingCountry country;
            // A country already stored under the skater's country code is returned as is, so
            // repeated calls give the same object.
            if (!countries.TryGetValue(skater.Info.Country, out country))
            {
                CountryListEntry clEntry = CountryList.GetInstance()[skater.Info.Country];
                if (clEntry != null)
                {
                    // Countries found in the country list are never new, so their abbreviation
                    // cannot be changed later.
                    country = new ParticipatingCountry(clEntry);
                }
                else
                {
                    // NOTE: the IOC code would be bad here, it would only cause confusion because we shoudl have that in there
                    // So, set IsNew to true;
                    country = new ParticipatingCountry(skater.Info.Country, "", null, true);
                }
                // Going through Add rather than the map directly subscribes to rename events; the
                // skater itself is not added to the country's Participants here.
                Add(country);
            }
            return country;
        }

        public void Add(ParticipatingCountry country)
        {
            // Indexer assignment overwrites any country already stored under the same abbreviation
            // instead of throwing.
            countries[country.Abbrev] = country;
            country.AbbrevChanged += Country_AbbrevChanged;
        }

        public void Remove(ParticipatingCountry country)
        {
           // Removal uses the country's current abbreviation, which matches its key as long as
           // renames went through the event.
           countries.Remove(country.Abbrev);
            country.AbbrevChanged -= Country_AbbrevChanged;
        }

        private void Country_AbbrevChanged(ParticipatingCountry country, ParticipatingCountry.AbbrevChangedEventArgs args)
        {
            // Dictionary.Add throws if another country already uses the new abbreviation, so a
            // rename onto an existing key fails here.
            if (args.OldValue != null)
            {
                countries.Remove(args.OldValue);
                countries.Add(args.NewValue, country);
            }
        }

        public ParticipatingCountry this[string abbrev] {
            get
            {
                // An unknown abbreviation gives null rather than an exception.
                if (countries.ContainsKey(abbrev))
                {
                    return countries[abbrev];
                }
                return null;
            }
        }

        public IEnumerator<ParticipatingCountry> GetEnumerator()
        {
            return countries.Values.GetEnumerator();
        }
        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// The non-generic enumerator goes through the generic one, so both yield countries in
        /// sorted key order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }
        /// <summary>
        /// Counts countries ahead of t in sorted order; with keys BEL, NED, NOR and t as NED this
        /// gives 1, and a country not in the map gives the total count.
        /// </summary>
        private int IndexOf(ParticipatingCountry t)
        {
            return this.TakeWhile(x => x != t).Count();
        }
    }

    /// <summary>
    /// One country in the competition, with its name, records and participants; only countries
    /// flagged IsNew may change their abbreviation.
    /// </summary>
    class ParticipatingCountry : INotifyPropertyChanged
    {
        public delegate void AbbrevChangedHandler(ParticipatingCountry country, AbbrevChangedEventArgs args);
        public event AbbrevChangedHandler AbbrevChanged;
        /// <summary>
        /// Carries the abbreviation before and after a rename so the owning collection can move its
        /// key.
        /// </summary>
        public class AbbrevChangedEventArgs
        {
            public string OldValue { get; private set; }
            public string NewValue { get; private set; }
            
            public AbbrevChangedEventArgs(string oldValue, string newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }
        }
        void OnAbbrevChanged(string oldValue, string newValue)
        {
            // Raised only when there are subscribers, otherwise invoking the null event would
            // throw.
            if (AbbrevChanged != null)
            {
                AbbrevChanged(this, new AbbrevChangedEventArgs(oldValue, newValue));
            }
        }

        string abbrev;
        string name;
        private Records nrs;
        /// <summary>
        /// True only for countries created from a code the country list does not know.
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Keyed by participant Id, so one skater appears at most once per country.
        /// </summary>
        public Dictionary<uint, Participant> Participants { get; private set; } = new Dictionary<uint, Participant>();

        public ParticipatingCountry(string abbrev, string name = "", Records nrs = null, bool isNew = false)
        {
            // Sets the field directly, bypassing the Abbrev setter, so construction raises no
            // AbbrevChanged and works even when IsNew is false.
            this.abbrev = abbrev;
            Name = name;
            IsNew = isNew;
            // A missing records object is replaced by a new Records(null), so NRs is not null
            // after construction.
            NRs = nrs != null ? nrs : new Records(null);
        }
        public ParticipatingCountry(CountryListEntry country, Records nrs = null) : this(country.Abbrev, country.Name, nrs, false) { }

        public string Abbrev {
            get => abbrev;
            set {
                // Changes to countries that are not new, or to the same value, are silently
                // ignored.
                if (IsNew && abbrev != value)
                {
                    string oldValue = abbrev;
                    abbrev = value;
                    // AbbrevChanged fires before PropertyChanged, so the collection re-keys before
                    // other listeners see the new value.
                    OnAbbrevChanged(oldValue, abbrev);
                    OnPropertyChanged();
                }
            }
        }

        public string Name {
            get => name;
            set => SetField(ref name, value);
        }
        public Records NRs {
            get => nrs;
            set => SetField(ref nrs, value);
        }
        public void AddParticipant(Participant skater)
        {
            // Adding a skater whose Id is already present keeps the first entry.
            if (!Participants.ContainsKey(skater.Id))
            {
                Participants.Add(skater.Id, skater);
            }
        }
        public void RemoveParticipant(Participant skater)
        {
            // Removing a skater that is not present does nothing.
            if (Participants.ContainsKey(skater.Id))
            {
                Participants.Remove(skater.Id);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns false and raises nothing when the value is unchanged, by the type's default
        /// equality; otherwise stores it and notifies under the calling property's name.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
