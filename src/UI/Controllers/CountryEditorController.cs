/*
 * Base class for dialogs that create or edit a country by its IOC abbreviation and name. Both
 * inputs are cleaned with StringValidation as they are set. Save checks the abbreviation and the
 * name against the global country list and against the competition's participating countries. The
 * window closes with DialogResult true only when Save succeeds.
 */
using System;
using System.Linq;


using Vitesse.Competition.Countries;
using Vitesse.Competition;
using Vitesse.Data.Countries;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Abstract, so each concrete editor derives from this class; Save and the command handlers are
    /// virtual.
    /// </summary>
    internal abstract class CountryEditorController : UIController<CountryEditor>
    {
        protected Competition.Competition Competition { get; set; }

        public CountryEditorController(CountryEditor window, Competition.Competition competition, String abbrev = "", String name = "")
            : base(window)
        {
            this.Competition = competition;
            this.Abbrev = abbrev;
            this.Name = name;
            this.CommandsBind();
        }

        private string abbrev;
        public String Abbrev
        {
            get { return this.abbrev; }
            set
            {
                // Invalid characters are replaced on every assignment, including the initial
                // values set in the constructor.
                this.SetField(ref this.abbrev, StringValidation.ReplaceInvalidChars(value, true));
            }
        }

        private String name;
        public String Name
        {
            get { return this.name; }
            set
            {
                this.SetField(ref this.name, StringValidation.ReplaceInvalidChars(value, true));
            }
        }

        /// <summary>
        /// Only checks for conflicts. Returns false for a duplicate abbreviation, and false for a
        /// duplicate name unless the user confirms. Nothing is stored here.
        /// </summary>
        protected virtual bool Save()
        {
            String s = null;

            // Check Abbreviation in use
            CountryListEntry e;
            // The global list is checked first, and the competition's countries are checked only
            // when the global list has no match. Either match records the name it is registered
            // under.
            if ((e = CountryList.GetInstance()[this.abbrev]) != null)
            {
                s = e.Name;
            }
            else
            {
                ParticipatingCountry c;
                if ((c = this.Competition.Countries[this.abbrev]) != null)
                {
                    s = c.Name;
                }
            }

            if (s != null)
            {
                // For example, abbreviation XYZ already listed under name N shows "XYZ already
                // exists as N". A duplicate abbreviation always blocks the save.
                System.Windows.MessageBox.Show(this.Abbrev + " already exists as " + s
                    , "IOC Code Exists"
                    , System.Windows.MessageBoxButton.OK
                    , System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // Check Name in use
            e = CountryList.GetInstance().Where((country) => country.Name.Equals(this.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (e != null)
            {
                s = e.Abbrev + " - " + e.Name;
            }
            else
            {
                ParticipatingCountry c = this.Competition.Countries.Where((country) => country.Name.Equals(this.Name, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (c != null)
                {
                    s = c.Abbrev + " - " + c.Name;
                }
            }

            if (s != null)
            {
                // A duplicate name is only a warning. OK continues, while Cancel (also the default
                // button) stops the save.
                if (System.Windows.MessageBox.Show(this.Name + " already exists as " + s
                     , "Country Name Exists"
                     , System.Windows.MessageBoxButton.OKCancel
                     , System.Windows.MessageBoxImage.Question
                     , System.Windows.MessageBoxResult.Cancel) == System.Windows.MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        protected virtual void CommandsBind()
        {
            this.SaveCommand = new RelayCommand((p) => this.Save_Executed(p), null);
            this.CancelCommand = new RelayCommand((p) => this.Cancel_Executed(p), null);
        }

        protected virtual void Save_Executed(Object p)
        {
            if (this.Save())
            {
                // DialogResult is set before Close, so whoever opened the dialog can tell a save
                // from a cancel.
                this.Control.DialogResult = true;
                this.Control.Close();
            }
        }

        protected virtual void Cancel_Executed(Object p)
        {
            this.Control.Close();
        }
    }
}
