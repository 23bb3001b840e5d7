using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Vitesse.Data.Records
{
	/// <summary>
	/// Equality compares family name, given name and country by value; the hash uses Name, which is
	/// empty for any unknown holder.
	/// </summary>
	class RecordHolder : INotifyPropertyChanged, IEquatable<RecordHolder>
	{
		private string familyName;
		private string givenName;
		private string country;

		public RecordHolder(string familyName = "", string givenName = "", string country = "")
		{
			FamilyName = familyName;
			GivenName = givenName;
			Country = country;
		}
		public RecordHolder(RecordHolder orig)
			: this(orig.FamilyName, orig.GivenName, orig.Country)
		{ }
		// pseudoproperty that produces the name as it might appear in a result listing  // FamilyName, GivenName PropertyChanged, Country PropertyChanged
		public string FamilyName { get { return familyName; } set { if(SetField(ref familyName, value)) OnPropertyChanged("Name"); } }
		/// <summary>
		/// Each name part also raises "Name" so bindings on the combined string refresh.
		/// </summary>
		public string GivenName { get { return givenName; } set { if (SetField(ref givenName, value)) OnPropertyChanged("Name"); } }
		public string Country { get { return country; } set { if (SetField(ref country, value)) OnPropertyChanged("Name"); } }
		/// <summary>
		/// Formats as "SMITH John (CAN)"; a holder with blank family and given names yields ""
		/// whatever the country.
		/// </summary>
		public string Name { get { return IsUnknown ? "" : familyName.ToUpper() + " " + givenName + " (" + country + ")"; } }
		/// <summary>
		/// Country alone does not make a holder known.
		/// </summary>
		public bool IsUnknown { get { return string.IsNullOrWhiteSpace(familyName) && string.IsNullOrWhiteSpace(givenName); } }

		// ToString() is used in XAML binding to produce a text table
		public override string ToString()
		{
			if (IsUnknown)
				return "<unknown>";
			return Name;
		}

		// support for IPropertyChanged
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

		// support IEquatable comparisons
		public bool Equals(RecordHolder other)
		{
			if (other == null)
				return false;
			// Uses the instance Equals of the fields, so a null name or country on this side
			// throws instead of returning false.
			return familyName.Equals(other.FamilyName) && givenName.Equals(other.GivenName) && country.Equals(other.country);
		}
		public override bool Equals(object obj)
		{
			//Check for null and compare run-time types.
			if (obj == null || GetType() != obj.GetType())
				return false;
			return Equals((RecordHolder)obj);
		}
		public override int GetHashCode()
		{
			// Holders that are equal have equal Name strings, so hashing Name keeps hash and
			// equality consistent.
			return Name.GetHashCode();
		}
		public static bool operator ==(RecordHolder a, RecordHolder b)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(a, b))
				return true;
			// If one is null, but not both, return false.
			if (((object)a == null) || (object)b == null)
				return false;
			return a.Equals(b);
		}
		public static bool operator !=(RecordHolder a, RecordHolder b)
		{
			// Mirrors operator == so != is always its exact negation.
			if (ReferenceEquals(a, b)) // treats null == null
				return false;
			if (((object)a == null) || (object)b == null)   // one's null but the other not
				return true;
			return !a.Equals(b);
		}
	}
}
