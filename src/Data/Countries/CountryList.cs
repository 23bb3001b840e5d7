/*
 * Keeps a single shared set of countries keyed by abbreviation, so enumeration runs in
 * abbreviation order and each abbreviation appears once. Add and Update fall back on each other:
 * adding a known abbreviation updates it, and updating an unknown one adds it. Collection events
 * are raised only when notify is set. Every stored entry is subscribed to, and a UseNative change
 * on any of them is re-raised as UseNativeChanged, which the skater list listens to. Entries are
 * unsubscribed when they are removed or cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Vitesse.SsrcApiAsync;

namespace Vitesse.Data.Countries
{
	class CountryList : SsrcListAsync<CountryListEntry>
	{
		/// <summary>
		/// The key is the entry's Abbrev at insert time, and it must still match that Abbrev for
		/// Remove(entry) to find the entry.
		/// </summary>
		private SortedDictionary<string, CountryListEntry> countries;

		#region singleton
		private CountryList()
		{
			countries = new SortedDictionary<string, CountryListEntry>();
		}
		private static CountryList instance = null;
		public static CountryList GetInstance()
		{
			if (instance == null)
			{
				instance = new CountryList();
			}
			return instance;
		}
		#endregion

		// IEnumerable
		public override int Count { get { return countries.Count; } }
		public override IEnumerator<CountryListEntry> GetEnumerator()
		{
			return countries.Values.GetEnumerator();
		}

		/// <summary>
		/// Handlers are detached before the dictionary is emptied, so cleared entries no longer
		/// reach UseNativeChanged. Reset is raised only if something was actually removed.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			if (countries.Count > 0)
			{
				foreach (CountryListEntry c in countries.Values)
				{
					c.PropertyChanged -= Country_PropertyChanged;
				}
				countries.Clear();
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		// exact add with parameters
		public void Add(ushort id, string abbrev, string name, bool notify = true)
		{
			if (countries.ContainsKey(abbrev))
			{
				Update(id, abbrev, name, notify);
				return;
			}
			Add(new CountryListEntry(id, abbrev, name), notify: notify);
		}
		// FromJson add
		public override void Add(CountryListEntry country, bool notify = true)
		{
			if (countries.ContainsKey(country.Abbrev))
			{
				Update(country, notify);
				return;
			}
			countries.Add(country.Abbrev, country);
			country.PropertyChanged += Country_PropertyChanged;
			if (notify)
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, country));
		}

		public void Update(ushort id, string abbrev, string name, bool notify = true)
		{
			try
			{
				// A missing key throws KeyNotFoundException, which turns the call into an Add. The
				// Replace event passes the same entry as old and new item because the entry is
				// changed in place.
				CountryListEntry c = countries[abbrev];
				c.Abbrev = abbrev;
				c.Name = name;
				if (notify)
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, c, c));
			}
			catch (KeyNotFoundException)
			{
				Add(id, abbrev, name, notify);
			}
		}
		public void Update(CountryListEntry newData, bool notify = true)
		{
			Update(newData.Id, newData.Abbrev, newData.Name, notify);
		}

		public void Remove(string abbrev)
		{
			try
			{
				// An unknown abbreviation is silently ignored and raises no event.
				CountryListEntry c = countries[abbrev];
				countries.Remove(abbrev);
				c.PropertyChanged -= Country_PropertyChanged;
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, c));
			}
			catch (KeyNotFoundException)
			{ }
		}
		public override void Remove(CountryListEntry country)
		{
			Remove(country.Abbrev);
		}

		// accessors
		public CountryListEntry this[string abbrev]
		{
			get
			{
				// Returns null rather than throwing for an unknown abbreviation.
				if (countries.ContainsKey(abbrev))
				{
					return countries[abbrev];
				}
				return null;
			}
		}
		
		private void Country_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only UseNative changes are forwarded; Abbrev, Name and DisplayName changes are not.
			if (e.PropertyName.Equals("UseNative"))
			{
				OnUseNativeChanged((CountryListEntry)sender);
			}
		}

		// UseNative change event
		public delegate void UseNativeChangedHandler(CountryListEntry country);
		public event UseNativeChangedHandler UseNativeChanged;
		public void OnUseNativeChanged(CountryListEntry country)
		{
			if (UseNativeChanged != null)
				UseNativeChanged(country);
		}

		protected override ApiListRequest SsrcUpdateRequestAlloc()
		{
			return new CountryListRequest(Info);
		}
	}
}
