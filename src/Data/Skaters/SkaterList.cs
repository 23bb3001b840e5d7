/*
 * Keeps the single shared set of skaters keyed by id and gives each an age-class string computed
 * from date of birth, sex and the competition date. Adds and updates fall back on each other as in
 * CountryList, and Update changes the stored entry in place, so views keep the same object. Age
 * classes are recomputed for all skaters when the age-class rules change or the competition date
 * moves to another season. UseNative changes from CountryList are copied onto that country's
 * skaters, and each bulk change ends with a Reset event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using Vitesse.Lib;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Data.Skaters
{
	class SkaterList : SsrcListAsync<SkaterListEntry>
	{
		/// <summary>
		/// Dictionary order is unspecified; consumers such as SkaterListView sort on their own.
		/// </summary>
		private Dictionary<uint, SkaterListEntry> skatersById;
		private DateTime competitionDate;
		private AgeClass ageClass;

		#region singleton
		private SkaterList()
		{
			// Both the AgeClass and CompetitionDate setters call AgeClassRefresh, which does
			// nothing while skatersById is still null. Because the dictionary is created
			// afterwards, no Reset is raised during construction.
			AgeClass = AgeClass.GetInstance();
			CompetitionDate = DateTime.Now;
			Vitesse.Data.Countries.CountryList.GetInstance().UseNativeChanged += Countries_UseNativeChanged;

			skatersById = new Dictionary<uint, SkaterListEntry>();
		}
		private static SkaterList instance = null;

		public static SkaterList GetInstance()
		{
			if (instance == null)
			{
				instance = new SkaterList();
			}
			return instance;
		}
		#endregion

		// IEnumerable
		public override int Count { get { return skatersById.Count(); } }
		public override IEnumerator<SkaterListEntry> GetEnumerator()
		{
			return skatersById.Values.GetEnumerator();
		}

		public override void Clear()
		{
			base.Clear();
			if (skatersById.Count > 0)
			{
				skatersById.Clear();
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		// methods
		// exact add with parameters
		public void Add(uint id, string familyName, string givenName, string suffix, string country, bool male, DateTime? dateOfBirth, bool notify = true)
		{
			if (skatersById.ContainsKey(id))
			{
				Update(id, familyName, givenName, suffix, country, male, dateOfBirth, notify);
				return;
			}
			SkaterListEntry skater = new SkaterListEntry(id, familyName, givenName, suffix, country, male, dateOfBirth, AgeClass.ClassString(dateOfBirth, male, CompetitionDate));
			Add(skater, notify);
		}
		// FromJson add
		public override void Add(SkaterListEntry skater, bool notify = true)
		{
			if (skatersById.ContainsKey(skater.Id))
			{
				Update(skater, notify);
				return;
			}
			skatersById.Add(skater.Id, skater);
			// The age class is always recomputed against this list's rules and date, overwriting
			// whatever the entry carried.
			skater.AgeClass = AgeClass.ClassString(skater.DateOfBirth, skater.Male, CompetitionDate);
			if (notify)
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, skater));
		}

		public void Update(uint id, string familyName, string givenName, string suffix, string country, bool male, DateTime? dateOfBirth, bool notify = true)
		{
			try
			{
				// A missing id throws KeyNotFoundException and turns the call into an Add.
				SkaterListEntry s = skatersById[id];
				s.FamilyName = familyName;
				s.GivenName = givenName;
				s.Suffix = suffix;
				s.Country = country;
				s.Male = male;
				s.DateOfBirth = dateOfBirth;
				s.AgeClass = AgeClass.ClassString(dateOfBirth, male, CompetitionDate);
				if (notify)
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, s, s));
			}
			catch (KeyNotFoundException)
			{
				Add(id, familyName, givenName, suffix, country, male, dateOfBirth, notify);
			}
		}
		public void Update(SkaterListEntry newData, bool notify = true)
		{
			Update(newData.Id, newData.FamilyName, newData.GivenName, newData.Suffix, newData.Country, newData.Male, newData.DateOfBirth, notify);
		}

		public void Remove(uint id)
		{
			try
			{
				// An unknown id is ignored and raises no event.
				SkaterListEntry s = skatersById[id];
				skatersById.Remove(id);
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, s));
			}
			catch (KeyNotFoundException)
			{ }
		}
		public override void Remove(SkaterListEntry skater)
		{
			Remove(skater.Id);
		}

		// manage the Age Class definition for the List
		private AgeClass AgeClass
		{
			get { return ageClass; }
			set
			{
				// The previous instance is unsubscribed so rule changes on it no longer trigger
				// refreshes.
				if (ageClass != null)
				{
					ageClass.PropertyChanged -= ageClass_PropertyChanged;
				}
				ageClass = value;
				ageClass.PropertyChanged += ageClass_PropertyChanged;
				AgeClassRefresh();
			}
		}
		private void AgeClassRefresh()
		{
			if (skatersById != null)
			{
				foreach (SkaterListEntry s in skatersById.Values)
				{
					// Uses the field competitionDate, which the CompetitionDate setter assigns
					// before calling here.
					s.AgeClass = ageClass.ClassString(s.DateOfBirth, s.Male, competitionDate);
				}
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		private void ageClass_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("Rules"))
			{
				AgeClassRefresh();
			}
		}

		public DateTime CompetitionDate
		{
			get { return competitionDate; }
			set
			{
				// Age classes depend only on the season, so a new date with the same SeasonStart
				// as the old one is stored without a refresh or Reset.
				if(DateFormatter.SeasonStart(competitionDate) != DateFormatter.SeasonStart(value))
				{
				    competitionDate = value;
				    AgeClassRefresh();
				}
				else
				{
					competitionDate = value;
				}
			}
		}

		// accessors
		public SkaterListEntry this[uint id]
		{
			get
			{
				if (skatersById.ContainsKey(id))
				{
					return skatersById[id];
				}
				return null;
			}
		}

		// removes omit list matching skaters
		public void PurgeOmitted(SkatersOmitted omitted)
		{
			// Each omitted id present is removed with its own Remove event; ids not in the list
			// are skipped.
			foreach (uint id in omitted)
			{
				if(skatersById.ContainsKey(id))
				{
					Remove(id);
				}
			}
		}

		// find all countries with native name entries
		public List<string> NativeNameCountries()
		{
			// A skater counts when either native name is non-blank. Countries are listed once
			// each, in the order first seen.
			IEnumerable<SkaterListEntry> natives = from SkaterListEntry s in skatersById.Values where !(String.IsNullOrWhiteSpace(s.FamilyNative) && String.IsNullOrWhiteSpace(s.GivenNative)) select s;
			List<string> countries = new List<string>();
			foreach(SkaterListEntry s in natives)
			{
				if (!countries.Contains(s.Country))
				{
					countries.Add(s.Country);
				}
			}
			return countries;
		}
		
		// responds to UseNative change notifications
		private void Countries_UseNativeChanged(Vitesse.Data.Countries.CountryListEntry country)
		{
			foreach(SkaterListEntry s in this)
			{
				// Compares the skater's country code to the abbreviation with ordinal,
				// case-sensitive string Equals.
				if(s.Country.Equals(country.Abbrev))
				{
					s.UseNative = country.UseNative;
				}
			}
			// One Reset follows even when no skater matched.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		// ListAsync support
		protected override ApiListRequest SsrcUpdateRequestAlloc()
		{
			return new SkaterListRequest(Info);
		}
	}
}
