/*
 * Represents one skater from a skater list: Latin and native spellings of family and given names,
 * suffix, country, sex, birth date and age class. UseNative is taken from the country list
 * whenever Country is assigned. It decides whether Name, FamilyName and GivenName show the native
 * or the Latin spelling. Reading falls back to Latin when NativeSet is false. Each name setter
 * raises PropertyChanged for the combined names that depend on it, so bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Vitesse.Data.Countries;

namespace Vitesse.Data.Skaters
{
    class SkaterListEntry : INotifyPropertyChanged, ISkaterMatch
    {
        /// <summary>
        /// Id for a skater without a known list id.
        /// </summary>
        public const uint UnknownId = 0;

        public uint Id { get; private set; }

        private string familyLatin = "";
        private string givenLatin = "";
        private string familyNative = "";
        private string givenNative = "";
        private string suffix = "";
        private string country = "";
        private bool useNative = false;
        private DateTime? dateOfBirth = null;
        private bool male = false;
        private string ageClass = "";


        public SkaterListEntry(uint id, string familyLatin, string givenLatin, string suffix,
                            string country, bool male, DateTime? dateOfBirth,
                            string ageClass = "", string familyNative = "", string givenNative = "")
        {
            // Latin names and suffix are set before Country, which sets UseNative. The native
            // names assigned last are therefore announced under the final UseNative value.
            this.Id = id;
            this.FamilyLatin = familyLatin;
            this.GivenLatin = givenLatin;
            this.Suffix = suffix;
            this.Country = country;
            this.Male = male;
            this.DateOfBirth = dateOfBirth;
            this.AgeClass = ageClass;
            this.FamilyNative = familyNative;
            this.GivenNative = givenNative;
        }

        /// <summary>
        /// Name of the skater.
        /// Used for /selected/ name of skater.
        /// </summary>
        public string Name
        {
            get
            {
                // The native spelling is shown only when UseNative is on and NativeSet holds;
                // otherwise the Latin name is shown.
                if (!UseNative || !NativeSet)
                {
                    return NameLatin;
                }
                else
                {
                    return NameNative;
                }
            }
        }

        public string FamilyName
        {
            get
            {
                if (!UseNative || !NativeSet)
                {
                    return FamilyLatin;
                }
                else
                {
                    return FamilyNative;
                }
            }
            set
            {
                // Writing follows UseNative only, not NativeSet. With UseNative on, the native
                // field is written even while the getter still returns the Latin one.
                if (!UseNative)
                {
                    FamilyLatin = value;
                }
                else
                {
                    FamilyNative = value;
                }
            }
        }

        public string GivenName
        {
            get
            {
                if (!UseNative || !NativeSet)
                {
                    return GivenLatin;
                }
                else
                {
                    return GivenNative;
                }
            }
            set
            {
                // Same rule as FamilyName: the target field is chosen by UseNative alone.
                if (!UseNative)
                {
                    GivenLatin = value;
                }
                else
                {
                    GivenNative = value;
                }
            }
        }

        public string Suffix
        {
            get { return suffix; }
            set
            {
                // The suffix appears in both full names, so a change also announces Name.
                if (SetField(ref suffix, value))
                    OnPropertyChanged(nameof(Name));
            }
        }

        public string NameLatin
        {
            get
            {
                // The family name is upper-cased, and a non-empty suffix is added in parentheses:
                // family "Ek", given "Al" and suffix "2" give "EK Al (2)".
                string result = FamilyLatin.ToUpper() + " " + GivenLatin;
                if (suffix != null && suffix.Length > 0)
                {
                    result += " (" + suffix + ")";
                }
                return result;
            }
        }
        public string FamilyLatin
        {
            get { return familyLatin; }
            set
            {
                if (SetField(ref familyLatin, value))
                {
                    OnPropertyChanged(nameof(NameLatin));
                    
                    // Name and FamilyName are only announced as changed when UseNative is off.
                    if ( !UseNative )
                    {
                        OnPropertyChanged(nameof(Name));
                        OnPropertyChanged(nameof(FamilyName));
                    }
                }
            }
        }
        
        public string GivenLatin
        {
            get { return givenLatin; }
            set
            {
                if (SetField(ref givenLatin, value))
                {
                    OnPropertyChanged(nameof(NameLatin));

                    // Name and GivenName are only announced as changed when UseNative is off.
                    if (!UseNative)
                    {
                        OnPropertyChanged(nameof(Name));
                        OnPropertyChanged(nameof(GivenName));
                    }
                }
            }
        }

        public string NameNative
        {
            get
            {
                // Built like NameLatin, but from the native fields.
                string result = familyNative.ToUpper() + " " + givenNative;
                if (suffix != null && suffix.Length > 0)
                {
                    result += " (" + suffix + ")";
                }
                return result;
            }
        }

        public string FamilyNative
        {
            get { return familyNative; }
            set
            {
                if (SetField(ref familyNative, value))
                {
                    OnPropertyChanged(nameof(NameNative));

                    // Name and FamilyName are only announced as changed when UseNative is on.
                    if (UseNative)
                    {
                        OnPropertyChanged(nameof(Name));
                        OnPropertyChanged(nameof(FamilyName));
                    }
                }
            }
        }
        


        public string GivenNative
        {
            get { return givenNative; }
            set
            {
                if (SetField(ref givenNative, value))
                {
                    OnPropertyChanged(nameof(NameNative));

                    // Name and GivenName are only announced as changed when UseNative is on.
                    if (UseNative)
                    {
                        OnPropertyChanged(nameof(Name));
                        OnPropertyChanged(nameof(GivenName));
                    }
                }
            }
        }

        private bool NativeSet
        {
            get
            {
                // True when both native parts are present. It is also true when the one missing
                // native part is blank in Latin as well. Example: FamilyNative and FamilyLatin
                // both blank with GivenNative "X" gives true, while a blank FamilyNative with
                // FamilyLatin "Ek" gives false.
                bool hasFamilyNative = !string.IsNullOrWhiteSpace(FamilyNative);
                bool hasGivenNative = !string.IsNullOrWhiteSpace(GivenNative);

                bool NativeSet = hasFamilyNative && hasGivenNative;

                if (!NativeSet)
                {
                    if (!hasFamilyNative && string.IsNullOrWhiteSpace(FamilyLatin))
                    {
                        NativeSet = hasGivenNative;
                    }
                    else
                    {
                        if (!hasGivenNative && string.IsNullOrWhiteSpace(GivenLatin))
                        {
                            NativeSet = hasFamilyNative;
                        }
                    }
                }

                return NativeSet;
            }
        }

        public bool UseNative
        {
            get { return useNative; }
            set
            {
                // Switching spelling changes what all three name views return, so each of them is
                // announced.
                if (SetField(ref useNative, value))
                {
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(GivenName));
                    OnPropertyChanged(nameof(FamilyName));
                }
            }
        }

        public string Country
        {
            get { return country; }
            set
            {
                // IOC is announced on every assignment, even when the country is unchanged.
                // UseNative is refreshed each time from the country list entry for the new code.
                SetField(ref country, value);
                OnPropertyChanged(nameof(IOC));
                UseNative = CountryList.GetInstance()[value].UseNative;
            }
        }

        public string IOC
        {
            // Returns the same stored country code as Country.
            get { return country; }
        }

        public DateTime? DateOfBirth
        {
            get { return dateOfBirth; }
            set { SetField(ref dateOfBirth, value); }
        }

        public bool Male
        {
            get { return male; }
            set { SetField(ref male, value); }
        }

        public string AgeClass
        {
            get { return ageClass; }
            set { SetField(ref ageClass, value); }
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
