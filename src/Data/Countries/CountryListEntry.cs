/*
 * Holds one country's id, abbreviation, name and UseNative flag, and reports changes through
 * PropertyChanged. Setting Abbrev or Name also reports DisplayName, since that value is built from
 * both; for example "CAN" and "Canada" give "CAN - Canada".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Vitesse.Data.Countries
{
	class CountryListEntry : INotifyPropertyChanged
	{
		public ushort Id { get; private set; }
		private string abbrev = "";
		private string name = "";
		private bool useNative;

		public CountryListEntry(ushort id, string abbrev, string name, bool useNative = false)
		{
			Id = id;
			Abbrev = abbrev;
			Name = name;
			UseNative = useNative;
		}

		public string Abbrev
		{
			get { return abbrev; }
			set { if (SetField(ref abbrev, value)) { OnPropertyChanged("DisplayName"); } }		// PropertyChanged
		}
		public string Name
		{
			get { return name; }
			set { if (SetField(ref name, value)) { OnPropertyChanged("DisplayName"); } }		// PropertyChanged
		}
		// property that produces a user-ready string
		public string DisplayName
		{
			get { return Abbrev + " - " + Name; }
		}
		public bool UseNative
		{
			get { return useNative; }
			set { SetField(ref useNative, value); }												// PropertyChanged
		}

		// provide support for INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			// Assigning an equal value returns false and raises nothing, so only a real change
			// reaches listeners such as CountryList.
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}
	}
}
