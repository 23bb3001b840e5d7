using System;
using System.Collections.Generic;
using System.Windows;

using Vitesse.Data.Skaters;
using Vitesse.Data.Countries;
using Vitesse.Competition.Skaters;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Lets the user pick one or more skaters from the master skater list and raises
    /// SkatersSelected with the chosen entries.
    /// </summary>
    internal class SkaterSelectorController: UIController<SkaterSelector>
    {
        /// <summary>
        /// Static, so the same gender filter dictionary is built once and shared by all instances.
        /// </summary>
        private static Dictionary<bool, string> genderFilterItems;

        public SkaterSelectorController(SkaterSelector control)
            : base(control)
        {
            CommandsBind();
        }

        public SkaterList Skaters
        {
            get
            {
                return SkaterList.GetInstance();
            }
        }

        public IEnumerable<CountryListEntry> CountryFilterItems
        {
            get
            {
                return CountryList.GetInstance();
            }
        }

        public Dictionary<bool, string> GenderFilterItems
        {
            get
            {
                // Built lazily on first read; the key is the male flag, so false means Female and
                // true means Male.
                if (genderFilterItems == null)
                {
                    genderFilterItems = new Dictionary<bool, string>();
                    genderFilterItems.Add(false, "Female");
                    genderFilterItems.Add(true, "Male");
                }

                return genderFilterItems;
            }
        }

        // Skater selected action callback

        public delegate void SkatersSelectedHandler(IEnumerable<SkaterListEntry> skaters);

        public event SkatersSelectedHandler SkatersSelected;

        // Command to run when skater selected... "Done"

        public RelayCommand SkatersSelectedCommand { get; private set; }

        // Bind commands

        private void CommandsBind()
        {
            SkatersSelectedCommand = new RelayCommand(SkatersSelected_Execute);
        }

        // Execute the skaters selected command...

        // Note: p is supposed to be IList<Object), but for some reason it's not, according to InvalidCastException.  It's an enumerable of type
        // Infragistics.Controls.Grids.SelectedItemCollection.  Just convert to an enumerable of Objects instead.

        private void SkatersSelected_Execute(object p)
        {
            // The grid passes a non-generic selection collection, so it is cast to
            // IEnumerable<object> and each item is checked by type.
            IEnumerable<object> skatersList = (IEnumerable<object>)p;
            List<SkaterListEntry> selectedSkaters = new List<SkaterListEntry>();

            foreach (object skater in skatersList)
            {
                // Items that are not SkaterListEntry are skipped, without failing.
                SkaterListEntry s = skater as SkaterListEntry;

                if (s != null)
                {
                    selectedSkaters.Add(s);
                }
            }

            // With an empty selection no event is raised at all.
            if (selectedSkaters.Count > 0)
            {
                OnSkatersSelected(selectedSkaters);
            }
        }

        // Raise action to indicate that skaters were selected.

        private void OnSkatersSelected(IEnumerable<SkaterListEntry> skaters)
        {
            if (SkatersSelected != null)
            {
                SkatersSelected(skaters);
            }
        }
    }
}
