/*
 * Drives the race groups grid, whose selection mixes RaceGroup and Race rows, so each command
 * sorts objects by type before acting. Commands add an empty group, remove selected groups and
 * races, and put a list of races into a given group. A selected race is forwarded to the races
 * grid controller's edit command. Selected pairs and mass start races are written as a PDF start
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Vitesse.UI.Controllers
{
    using Competition;
    using Competition.Races;
    using Competition.Races.PairsRace;
    using Competition.Races.MassStart;
    using Reports;

    internal class RaceGroupsGridController : UIController<RaceGroupsGrid>
    {
        /// <summary>
        /// May be null, in which case RaceSelected does nothing.
        /// </summary>
        private RacesGridController RacesController { get; set; }

        public RaceGroupsGridController(RaceGroupsGrid control, RaceGroups groups, RacesGridController racesController)
            : base(control)
        {
            Groups = groups;
            RacesController = racesController;
            CommandsBind();
        }

        public RaceGroups Groups
        {
            get { return groups; }
            set { SetField(ref groups, value, "Groups"); }
        }
        private RaceGroups groups;

        private void Add()
        {
            Groups.Add(new RaceGroup(Groups.Competition, 0, null));
        }

        private void Remove()
        {
            List<RaceGroup> removeGroups = new List<RaceGroup>();
            List<Race> removeRaces = new List<Race>();

            // Selected rows are sorted into lists before anything is removed, so the selection is
            // not enumerated while rows leave the grid.
            foreach (object o in Control.SelectedItems)
            {
                if (o is RaceGroup)
                    removeGroups.Add((RaceGroup)o);
                else if (o is Race)
                    removeRaces.Add((Race)o);
            }

            if (removeRaces.Count > 0)
            {
                // Each race is removed from its own group's Races, so races from several groups go
                // in one pass, and they go before their groups.
                foreach (Race r in removeRaces)
                    r.Group.Races.Remove(r);
            }

            // Groups are removed as one batch.
            if (removeGroups.Count > 0)
                Groups.Remove(removeGroups);
        }

        #region Commands

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand RaceSelectedCommand { get; private set; }
        public RelayCommand AddRacesCommand { get; private set; }
        public RelayCommand PairsReportCommand { get; private set; }


        private void CommandsBind()
        {
            AddCommand = new RelayCommand(Add_Execute);
            RemoveCommand = new RelayCommand(Remove_Execute);
            RaceSelectedCommand = new RelayCommand(RaceSelected_Execute, RaceSelected_CanExecute);
            AddRacesCommand = new RelayCommand(AddRaces_Execute, AddRaces_CanExecute);
            PairsReportCommand = new RelayCommand(PairsReport_Execute);
        }

        private void Add_Execute(object p)
        {
            Add();
        }

        private void Remove_Execute(object p)
        {
            Remove();
        }

        private void RaceSelected_Execute(object p)
        {
            if (RacesController != null)
            {
                // The edit command takes a list of items, so the single race is wrapped in a
                // one-element list and run only if CanExecute accepts it.
                List<object> list = new List<object>() { p };
                if (RacesController.EditCommand.CanExecute(list))
                    RacesController.EditCommand.Execute(list);

            }
        }

        private bool RaceSelected_CanExecute(object p)
        {
            return p is Race;
        }

        private void AddRaces_Execute(object p)
        {

            // The parameter is a pair: Item1 the target group and Item2 the items to add; any
            // other shape is ignored.
            Tuple<object, object> args = p as Tuple<object, object>;
            if (args != null)
            {
                RaceGroup raceGroup = args.Item1 as RaceGroup;
                IEnumerable<object> races = args.Item2 as IEnumerable<object>;

                if (raceGroup != null && races != null)
                {
                    foreach (object race in races)
                    {
                        // Non-race items are skipped here as well, though AddRaces_CanExecute
                        // already rejects a list containing any.
                        Race r = race as Race;
                        if (r != null)
                            raceGroup.Races.Add(r);
                    }
                }
            }
        }

        private bool AddRaces_CanExecute(object p)
        {
            Tuple<object, object> args = p as Tuple<object, object>;
            if (args != null && args.Item1 is RaceGroup && args.Item2 is IEnumerable<object>)
            {
                // One non-Race item disables the whole command; an empty list passes, since the
                // loop finds nothing to reject.
                foreach (object race in (IEnumerable<object>)args.Item2)
                {
                    if (!(race is Race))
                        return false;
                }
                return true;
            }

            return false;
        }

        private void PairsReport_Execute(object p)
        {
            // The parameter is the current selection; any selected group is expanded to its races.
            IEnumerable<object> selected = p as IEnumerable<object>;
            if (selected != null)
            {
                List<Race> races = new List<Race>();
                foreach (object o in selected)
                {
                    // Only pairs and mass start races are reported; the Contains check keeps a
                    // race selected directly and again through its group from appearing twice.
                    if (o is PairsRace || o is MassStartRace)
                    {
                        Race r = (Race)o;
                        if (!races.Contains(r))
                            races.Add(r);
                    }
                    else if (o is RaceGroup)
                    {
                        foreach (Race r in ((RaceGroup)o).Races)
                        {
                            if (r is PairsRace || r is MassStartRace)
                            {
                                if (!races.Contains(r))
                                    races.Add(r);
                            }
                        }
                    }
                }

                // No report is written when the selection holds no qualifying race.
                if (races.Count > 0)
                {
                    StartListsReportWriter writer = new StartListsReportWriter(Groups.Competition, races);
                    writer.Save(ReportWriter.FileFormat.PDF);
                }
            }
        }
        #endregion
    }
}
