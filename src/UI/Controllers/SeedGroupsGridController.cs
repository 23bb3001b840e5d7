/*
 * Manages the seed groups of one pairs race. Group size, group count and method are edited through
 * properties that write through to the race's SeedGroups.AutoConfig. Commands add empty groups,
 * remove selected groups or skaters, place a skater into a group, and regenerate all groups
 * automatically after confirmation. Choosing a skater raises PairSkater so listeners can act on
 * that skater.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;

namespace Vitesse.UI.Controllers
{
    class SeedGroupsGridController : UIController<SeedGroupsGrid>
    {
        #region members

        /// <summary>
        /// Local copies of the auto configuration, so SetField can tell whether a new value differs
        /// before it is written through to the race.
        /// </summary>
        byte autoGroupSize;
        byte autoGroupCount;

        #endregion //members

        public SeedGroupsGridController(SeedGroupsGrid control, PairsRace race) : base(control)
        {
            // Race must be set first, because the two setters below write through to its
            // AutoConfig.
            Race = race;

            AutoGroupSize = (byte)Race.SeedGroups.AutoConfig.Size;
            AutoGroupCount = (byte)Race.SeedGroups.AutoConfig.GroupCount;

            CommandsBind();
        }

        public PairsRace Race { get; private set; }

        #region notification properties

        public byte AutoGroupSize
        {
            get { return autoGroupSize; }
            set {
                // Size is kept even and at least 2: 0 becomes 2, 3 becomes 4 (3 % 2 adds 1), and 6
                // stays 6.
                if (value == 0)
                    value = 2;
                else
                {
                    int remainder = value % 2;
                    value = (byte)(value + remainder);
                }

                // The race's configuration is written only when the normalised value differs from
                // the current one.
                if (SetField(ref autoGroupSize, value))
                    Race.SeedGroups.AutoConfig.Size = value;
            }
        }

        public byte AutoGroupCount
        {
            get { return autoGroupCount; }
            set {
                // A count of 0 is raised to 1.
                if (value == 0)
                    value = 1;

                if (SetField(ref autoGroupCount, value))
                    Race.SeedGroups.AutoConfig.GroupCount = value;
            }
        }

        public SeedGroupsAutoConfig.AutoMethod AutoGroupMethod
        {
            // No local copy: reads and writes AutoConfig directly and raises the change on every
            // set.
            get { return Race.SeedGroups.AutoConfig.Method; }
            set { Race.SeedGroups.AutoConfig.Method = value; OnPropertyChanged("AutoGroupMethod"); }
        }

        #endregion //notification properties

        public void GenerateGroups()
        {
            // Confirmation is asked only when groups exist, with Cancel as the default; with no
            // groups AutoCreate runs straight away.
            if (Race.SeedGroups.Count > 0)
            {
                var r = MessageBox.Show(
                    "Existing groups will be removed.  Continue?", "Create Groups",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);

                if (r == MessageBoxResult.Cancel)
                    return;
            }

            Race.SeedGroups.AutoCreate();
        }

        private void Add()
        {
            Race.SeedGroups.Add(new SeedGroup(null));
        }

        private void Remove()
        {
            var groups = new List<SeedGroup>();
            var skaters = new List<PairsRaceParticipant>();

            // Selected items are sorted into lists first, so groups and skaters are removed only
            // after the selection has been read in full.
            foreach (var o in Control.SelectedItems)
            {
                if (o is SeedGroup)
                    groups.Add((SeedGroup)o);
                else if (o is PairsRaceParticipant)
                    skaters.Add((PairsRaceParticipant)o);
            }

            if (skaters.Count > 0)
            {
                // Each skater is removed from its own group, so a skater whose group is also
                // selected leaves it before the group is removed.
                foreach (PairsRaceParticipant skater in skaters)
                    skater.Group.Skaters.Remove(skater);
            }

            if (groups.Count > 0)
                Race.SeedGroups.Remove(groups);
        }

        #region events

        public delegate void PairSkaterHandler(Competition.Races.RaceParticipant skater);

        public event PairSkaterHandler PairSkater;

        private void OnPairSkater(Competition.Races.RaceParticipant skater)
        {
            if (PairSkater != null)
                PairSkater(skater);
        }

        #endregion //events

        #region commands

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand GenerateCommand { get; private set; }
        public RelayCommand SkaterSelectedCommand { get; private set; }
        public RelayCommand AddSkaterCommand { get; private set; }

        private void CommandsBind()
        {
            AddCommand = new RelayCommand(Add_Execute);
            RemoveCommand = new RelayCommand(Remove_Execute);
            GenerateCommand = new RelayCommand(Generate_Execute, Generate_CanExecute);

            SkaterSelectedCommand = new RelayCommand(SkaterSelected_Execute, SkaterSelected_CanExecute);
            AddSkaterCommand = new RelayCommand(AddSkater_Execute, AddSkater_CanExecute);
        }

        private void Add_Execute(object p)
        {
            Add();
        }

        private void Remove_Execute(object p)
        {
            Remove();
        }

        private bool Generate_CanExecute(object p)
        {
            // Generating is offered only when the race has participants.
            return (Race.Participants.Count > 0);
        }

        private void Generate_Execute(object p)
        {
            GenerateGroups();
        }

        private void SkaterSelected_Execute(object p)
        {
            OnPairSkater((Competition.Races.RaceParticipant)p);
        }

        private bool SkaterSelected_CanExecute(object p)
        {
            return (p is Competition.Races.RaceParticipant);
        }

        private void AddSkater_Execute(object p)
        {
            // The parameter pairs a target group (Item1) with a skater (Item2); anything else is
            // ignored.
            var tuple = p as Tuple<object, object>;
            if (tuple == null)
                return;

            var group = tuple.Item1 as SeedGroup;
            var skater = tuple.Item2 as PairsRaceParticipant;
            if (group == null || skater == null)
                return;

            group.Skaters.Add(skater);
        }

        private bool AddSkater_CanExecute(object p)
        {
            var tuple = p as Tuple<object, object>;

            // Accepts any RaceParticipant as Item2, while AddSkater_Execute also needs a
            // PairsRaceParticipant and does nothing otherwise.
            return (tuple != null
                && tuple.Item1 is SeedGroup
                && tuple.Item2 is Competition.Races.RaceParticipant);
        }

        #endregion //commands
    }
}
