using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Windows.Threading;

using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using static Vitesse.Competition.Skaters.Participant;
using Vitesse.Competition.Countries;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Data.Countries;
using Infragistics.Windows.Editors;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Base class for skater editor window controller.
    /// </summary>
    internal abstract class SkaterEditorController: UIController<SkaterEditor>
    {
        /// <summary>
        /// Abstract property supplying window title.
        /// </summary>

        public abstract string Title { get; }

        /// <summary>
        /// Indicates whether machine is editing a Male skater.
        /// </summary>

        public bool Male { get; protected set; }

        /// <summary>
        /// Competial that this editor is attached to.
        /// </summary>

        protected Competition.Competition Competition { get; set; }

        /// <summary>
        /// SkaterInfo object.
        /// </summary>

        protected ParticipantInfo SkaterInfo { get; set; }

        /// <summary>
        /// Gets the SeedTimes.
        /// </summary>

        protected SkaterBests SeedTimes { get; private set; }
        
        /// <summary>
        /// Gets the controller for SeedTimes.
        /// </summary>

        protected SkaterBestsGridController SkaterBestsController { get; private set; }

        /// <summary>
        /// Gets the controller for the PRs.
        /// </summary>

        protected SkaterBestsGridController PRsController { get; private set; }

        /// <summary>
        /// Gets the controller for the SBs.
        /// </summary>
        
        protected SkaterBestsGridController SBsController { get; private set; }

        /// <summary>
        /// Gets the flag indicating whether PRs exist.
        /// </summary>

        public bool HavePRs { get; protected set; }

        /// <summary>
        /// Gets the flag indicating whether SBs exist.
        /// </summary>

        public bool HaveSBs { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="window">The window being controlled</param>
        /// <param name="male">Indicates male or female skater</param>
        /// <param name="info">Optional SkaterInfo</param>
        /// <param name="raceNumber">Optional race number</param>
        /// <param name="bests">Optional seed times</param>
        /// <param name="prs">Optional PRs</param>
        /// <param name="sbs">Optional SBs</param>

        public SkaterEditorController(SkaterEditor window, bool male, Competition.Competition competition,
            ParticipantInfo info = null, uint? raceNumber = null, SkaterBests bests = null,
            SkaterBests prs = null, SkaterBests sbs = null)
            : base(window)
        {
            Male = male;
            Competition = competition;

            // Init skater info object.

            if (info != null)
            {
                // Copy the passed info so edits made here never touch the caller's object until
                // the derived class decides what to do with them.
                SkaterInfo = new ParticipantInfo(info);
            }
            else
            {
                // A blank skater with no date of birth and no SSRC override, so every bound field
                // starts empty rather than null.
                SkaterInfo = new ParticipantInfo("", "", "", "", null, SsrcOverride.No, null, "");
            }

            // Init seed times and controller.

            SeedTimes = new SkaterBests(bests);
            // Seed times always get a grid, even when no bests were passed; the last argument
            // false marks this grid as editable, unlike the PR and SB grids.
            SkaterBestsController = new SkaterBestsGridController(Control.SeedTimes, SeedTimes, Male, false);

            // Init PRs and controller (optional)

            if (prs != null)
            {
                // PR and SB grids are built only when data was passed; HavePRs and HaveSBs let the
                // view hide the grids otherwise, and their controllers stay null.
                PRsController = new SkaterBestsGridController(Control.PRs, prs, Male, true);
                HavePRs = true;
            }

            // Init SBs and controller (optional)

            if (sbs != null)
            {
                SBsController = new SkaterBestsGridController(Control.SBs, sbs, Male, true);
                HaveSBs = true;
            }

            // Init race number

            if (raceNumber.HasValue)
            {
                this.raceNumber = raceNumber.Value;
            }
            else
            {
                // With no race number given, take the next free number for this gender from the
                // competition's participants.
                this.raceNumber = this.Competition.Participants.RaceNumbers.NextAvailable(male);
            }

            // Init countries

            CountriesInit();

            // Init clubs

            clubs = new ClubList(this.Competition);
            Control.Club.ItemsProvider = new ComboBoxItemsProvider() { ItemsSource = clubs };

            // Bind UI commands

            CommandsBind();

            // The window was bound before the values above were set, so every binding reads again.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Gets/sets the FamilyName.
        /// </summary>

        public string FamilyName
        {
            get
            {
                return SkaterInfo.FamilyName;
            }
            set
            {
                // Names pass through ReplaceInvalidChars before storing, so the stored value can
                // differ from what was typed.
                SkaterInfo.FamilyName = StringValidation.ReplaceInvalidChars(value, true);
                OnPropertyChanged("FamilyName");
            }
        }

        /// <summary>
        /// Gets/sets the GivenName.
        /// </summary>

        public string GivenName
        {
            get
            {
                return SkaterInfo.GivenName;
            }
            set
            {
                SkaterInfo.GivenName = StringValidation.ReplaceInvalidChars(value, true);
                OnPropertyChanged("GivenName");
            }
        }

        /// <summary>
        /// Gets/sets the Country.
        /// </summary>

        public string Country
        {
            get
            {
                return SkaterInfo.Country;
            }
            set
            {
                SkaterInfo.Country = StringValidation.ReplaceInvalidChars(value, true);
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets/sets the DateOfBirth.
        /// </summary>

        public DateTime? DateOfBirth
        {
            get
            {
                return SkaterInfo.DateOfBirth;
            }
            set
            {
                SkaterInfo.DateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }

        private uint raceNumber;

        /// <summary>
        /// Gets/sets the RaceNumber.
        /// </summary>

        public virtual uint RaceNumber
        {
            get
            {
                return raceNumber;
            }

            set
            {
                SetField(ref raceNumber, value, "RaceNumber");
            }
        }

        /// <summary>
        /// Gets/sets the Club with validation.
        /// </summary>

        public string Club
        {
            get
            {
                return SkaterInfo.Club;
            }

            set
            {
                string v = value;
                
                // Null and empty are stored as they are; only a non-empty club is cleaned and then
                // cut to ClubList.MaxClubLen characters.
                if (!String.IsNullOrEmpty(v))
                {
                    v = StringValidation.ReplaceInvalidChars(v, true);

                    if (v.Length > ClubList.MaxClubLen)
                    {
                        // Truncation happens after cleaning, because cleaning can change the
                        // length of the string.
                        v = v.Substring(0, ClubList.MaxClubLen);
                    }
                }

                SkaterInfo.Club = v;
                OnPropertyChanged("Club");
            }
        }

        /// <summary>
        /// Projects IEnumerable version of the countries.
        /// </summary>

        public IEnumerable<CountryItem> Countries
        {
            get
            {
                return countries.Values;
            }
        }

        /// <summary>
        /// Projects IEnumerable version of the clubs.
        /// </summary>

        public IEnumerable<string> Clubs
        {
            get
            {
                return clubs;
            }
        }
        
        /// <summary>
        /// Countries list.  Represents all valid country choices.
        /// </summary>
        
        private SortedList<string, CountryItem> countries;
        private ClubList clubs;

        /// <summary>
        /// Initializes the countries list.
        /// </summary>

        private void CountriesInit()
        {
            // Rebuilt from scratch on every call, so it can be run again after a new country is
            // added without duplicate keys.
            countries = new SortedList<string, CountryItem>();

            foreach (CountryListEntry c in CountryList.GetInstance())
            {
                countries.Add(c.Abbrev, new CountryItem(c));
            }

            // Only countries marked IsNew are added here; an abbreviation already in the master
            // list would make SortedList.Add throw on the duplicate key.
            foreach (ParticipatingCountry c in Competition.Countries)
            {
                if (c.IsNew)
                {
                    countries.Add(c.Abbrev, new CountryItem(c));
                }
            }

            // Raised so the country combo box reloads after the list is rebuilt.
            OnPropertyChanged("Countries");
            Control.Country.ItemsProvider = new ComboBoxItemsProvider() { ItemsSource = Countries, DisplayMemberPath = "DisplayName", ValuePath = "Abbrev" };
        }

        /// <summary>
        /// Bound to Save button.
        /// </summary>

        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// Bound to Cancel button.
        /// </summary>

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Bound to New country "+" button.
        /// </summary>

        public RelayCommand NewCountryCommand { get; private set; }

        /// <summary>
        /// Safe binding of UI commands.
        /// This can be overridden by the derived class,
        /// such that the derived class can have additional 
        /// commands (and re-implements this method).
        /// </summary>

        protected virtual void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Executed);
            CancelCommand = new RelayCommand(Cancel_Executed);
            NewCountryCommand = new RelayCommand(NewCountry_Executed);
        }

        /// <summary>
        /// Handle user clicking on Save button.
        /// This save button is normal 'save' and just closes control.
        /// Deriving classes can alter this to provide addition
        /// funcitonality like 'save and print', etc.
        /// </summary>
        /// <param name="p"></param>

        protected virtual void Save_Executed(object p)
        {
            // The base Save only closes the window; whatever persisting is done has to come from
            // an override.
            Control.Close();
        }

        /// <summary>
        /// Handle user clicking on Cancel button.
        /// </summary>
        /// <param name="p"></param>

        protected virtual void Cancel_Executed(object p)
        {
            Control.Close();
        }

        /// <summary>
        /// Handle user clicking on + button to create new 
        /// country to add to this competition.
        /// </summary>
        /// <param name="p"></param>
        
        protected virtual void NewCountry_Executed(object p)
        {
            CountryEditor w = new CountryEditor();
            NewCountryController c = new NewCountryController(w, Competition);

            // Setting Owner keeps the dialog modal over this editor.
            w.Owner = Control;

            // If we were successful creating the new county, reinit countries
            // list and set selection.

            if (w.ShowDialog() == true)
            {
                // The list must be rebuilt before Country is set, so that the new abbreviation
                // exists among the choices when it is selected.
                CountriesInit();
                Country = c.Abbrev;
            }
        }

        /// <summary>
        /// Class representing a country.
        /// </summary>

        public class CountryItem
        {
            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="abbrev"></param>
            /// <param name="name"></param>
            
            public CountryItem(string abbrev, string name)
            {
                Abbrev = abbrev;
                Name = name;
            }

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="country"></param>

            public CountryItem(ParticipatingCountry country)
                : this(country.Abbrev, country.Name)
            {
            }

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="country"></param>

            public CountryItem(CountryListEntry country)
                : this(country.Abbrev, country.Name)
            {
            }

            /// <summary>
            /// Three letter upper case abbreviation.
            /// </summary>

            public string Abbrev { get; set; }

            /// <summary>
            /// Full country name.
            /// </summary>

            public string Name { get; set; }

            /// <summary>
            /// Projects the displayed presentation.
            /// </summary>

            public string DisplayName
            {
                get
                {
                    // For example, abbreviation "NED" with name "Netherlands" shows as "NED -
                    // Netherlands".
                    return Abbrev + " - " + Name;
                }
            }
        }
    }
}
