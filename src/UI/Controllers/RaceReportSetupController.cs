/*
 * Base for race report setup windows. It wraps the given races in a RacesFilter, and filter
 * commands select races by type, group or date, or select all or none. Subclasses supply the title
 * and the save action. The selected group and date start at the competition's first race group and
 * its start date, and the group and date commands use whatever values are selected when they run.
 */
namespace Vitesse.UI.Controllers
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using Competition;
    using Competition.Races;
    using BackingData;

    internal abstract class RaceReportSetupController : UIController<RaceReportSetup>
    {
        public abstract String Title { get; }
        #region Properties
		public Vitesse.UI.Controllers.BackingData.RacesFilter Races { get; private set; }
        public Competition Competition { get; private set; }
        #endregion

        #region Constructor
        public RaceReportSetupController(RaceReportSetup window, Vitesse.Competition.Competition competition, IEnumerable<Race> races)
			: base(window)
		{
			this.Competition = competition;
			Races = new Vitesse.UI.Controllers.BackingData.RacesFilter(races);

            // With no race groups SelectedGroup stays null, and the group filter then receives
            // null.
            if (this.Competition.RaceGroups.Count > 0)
			    SelectedGroup = this.Competition.RaceGroups.First();
			SelectedDate = this.Competition.StartDate;
			CommandsBind();
		}
		#endregion

        #region Groups
        public bool CheckGroupsShow
        {
            // The group filter is offered with one or more groups, while the date filter below
            // needs at least two dates.
            get { return Races.Groups.Count() > 0; }
        }

        public IEnumerable<RacesFilter.GroupFilterItem> RaceGroups
        {
            get { return Races.Groups; }
        }
        public RaceGroup SelectedGroup 
        {
            get { return selectedGroup; }
            set { SetField(ref selectedGroup, value, "SelectedGroup"); }
        }
        private RaceGroup selectedGroup = null;
        #endregion

        #region Dates
        public IEnumerable<Vitesse.UI.Controllers.BackingData.RacesFilter.DateFilterItem> Dates
        {
            get { return Races.Dates; }
        }

        public bool CheckDatesShow
        {
            get { return Races.Dates.Count() > 1; }
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set { SetField(ref selectedDate, value, "SelectedDate"); }
        }
        private DateTime selectedDate;
        #endregion

        #region Commands
        public RelayCommand FilterLadiesCommand { get; private set; }
        public RelayCommand FilterMenCommand { get; private set; }
        public RelayCommand FilterMixedCommand { get; private set; }
        public RelayCommand FilterAllCommand { get; private set; }
        public RelayCommand FilterNoneCommand { get; private set; }
        public RelayCommand FilterGroupCommand { get; private set; }
        public RelayCommand FilterDateCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// The constructor calls this after the filter and the default group and date are set.
        /// </summary>
        public void CommandsBind()
        {
            FilterLadiesCommand = new RelayCommand(FilterLadies_Execute);
            FilterMenCommand = new RelayCommand(FilterMen_Execute);
            FilterMixedCommand = new RelayCommand(FilterMixed_Execute);
            FilterAllCommand = new RelayCommand(FilterAll_Execute);
            FilterNoneCommand = new RelayCommand(FilterNone_Execute);
            FilterGroupCommand = new RelayCommand(FilterGroup_Execute);
            FilterDateCommand = new RelayCommand(FilterDate_Execute);
            SaveCommand = new RelayCommand(Save_Execute, Save_CanExecute);
        }

        private void FilterLadies_Execute(object p)
        {
            Races.SelectByRaceType(Race.RaceType.Ladies);
        }
        private void FilterMen_Execute(object p)
        {
            Races.SelectByRaceType(Race.RaceType.Men);
        }
        private void FilterMixed_Execute(object p)
        {
            Races.SelectByRaceType(Race.RaceType.Mixed);
        }
        private void FilterAll_Execute(object p)
        {
            Races.SelectAll();
        }
        private void FilterNone_Execute(object p)
        {
            Races.SelectNone();
        }
        private void FilterGroup_Execute(object p)
        {
            // Uses the group selected when the command runs; the command parameter is ignored by
            // every filter handler.
            Races.SelectByGroup(SelectedGroup);
        }
        private void FilterDate_Execute(object p)
        {
            Races.SelectByDate(SelectedDate);
        }

        /// <summary>
        /// Subclasses supply the save action; the base only binds it to SaveCommand.
        /// </summary>
        protected abstract void Save_Execute(object p);

        /// <summary>
        /// Saving is allowed unless a subclass overrides this check.
        /// </summary>
        protected virtual bool Save_CanExecute(object p)
        {
            return true;
        }
        #endregion
    }
}
