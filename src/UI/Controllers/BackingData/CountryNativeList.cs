using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Vitesse.Data.Countries;
using Vitesse.Data.Skaters;
using Vitesse.Options;

namespace Vitesse.UI.Controllers.BackingData {
  /// <summary>
  /// Keyed by country code, so a code is held at most once even when it is both a native name
  /// country and a saved preference.
  /// </summary>
  internal class CountryNativeList : IEnumerable<CountryNativeList.CountryNativeEntry> {
    private Dictionary<string, CountryNativeEntry> countries = new Dictionary<string, CountryNativeEntry>();

    public CountryNativeList() {
      CountryList list = CountryList.GetInstance();
      //Add the native country list
      foreach (string code in SkaterList.GetInstance().NativeNameCountries())
        countries.Add(code, new CountryNativeEntry(list[code]));

      // Only set when at least one saved code matched a known country, so an empty or all-unknown
      // preference list leaves the shared country list untouched.
      bool update = false;
      //Add the preferred native naming entries, if they are valid country codes
      foreach (string code in NativeNames.Get()) {
        CountryListEntry country = list[code];
        if (country != null) {
          //As long as it is a valid country add it, don't limit to native name countries
          if (!countries.ContainsKey(code)) countries.Add(code, new CountryNativeEntry(country));
          //We change the flag on the entry, so UpdateCountries pushes it to the country
          countries[code].UseNative = true;
          update = true;
        }
      }
      //Update the country list if we changed anything
      if (update) UpdateCountries();
    }

    /// <summary>
    /// Buffers the native flag for one country so edits in the UI reach the shared CountryListEntry
    /// only when Update runs.
    /// </summary>
    public class CountryNativeEntry : INotifyPropertyChanged {
      private CountryListEntry Country { get; set; }
      private bool useNative;

      public CountryNativeEntry(CountryListEntry country) {
        Country = country;
        useNative = country.UseNative;
      }

      public bool UseNative {
        get { return useNative; }
        set {
          SetField(ref useNative, value);
        }
      }
      public string DisplayName {
        get { return Country.DisplayName; }
      }

      /// <summary>
      /// Writes only on a real difference, so unchanged entries raise nothing on the shared
      /// country.
      /// </summary>
      public void Update() {
        if (Country.UseNative != useNative) Country.UseNative = useNative;
      }

      // Create the OnPropertyChanged method to raise the event
      public event PropertyChangedEventHandler PropertyChanged;
      protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
        // Returns false and raises no PropertyChanged when the value is unchanged.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
      }
    }

    public void SaveChanges() {
      //Before we save the native names, push changes
      UpdateCountries();
      // Only ticked codes are saved; unticked ones drop out of the stored preferences.
      NativeNames.Save(countries.Where(kvp => kvp.Value.UseNative).Select(kvp => kvp.Key));
    }

    private void UpdateCountries() {
      //Push any property changes to the country list
      foreach (CountryNativeEntry entry in countries.Values) entry.Update();
    }

    public IEnumerator<CountryNativeEntry> GetEnumerator() {
      return countries.Values.GetEnumerator();
    }

    private IEnumerator GetEnumeratorT() {
      return GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumeratorT();
    }
  }
}
