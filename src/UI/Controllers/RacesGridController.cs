/*
 * Backs the races grid: it adds pairs, mass-start and team races, opens one setup window per race,
 * and deletes selected races after confirmation. A new race gets defaults carried over from the
 * last race added and joins the Races collection before its setup window opens. When that window
 * closes, the race's distance, type, date and, for team races, starting number become the defaults
 * for the next race of that style, and the grid selects it. Open windows are tracked in
 * RaceSetupWindows, which is also what keeps a race with an open window from being deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Vitesse.Competition.Races;
using Vitesse.Data;
using Vitesse.Reports;
using Vitesse.Server;

namespace Vitesse.UI.Controllers
{
    class RacesGridController : UIController<RacesGrid>
    {
        #region members

        Races races;

        /// <summary>
        /// Per-style defaults for the next race added; type and date are shared by all three
        /// styles. InitPrevious resets them, and closing a newly added race's setup window updates
        /// them.
        /// </summary>
        RaceDistance previousPairsDistance;
        RaceDistance previousMassStartDistance;
        RaceDistance previousTeamDistance;
        Race.RaceType previousType;

        DateTime? previousDate;

        /// <summary>
        /// Team starting number handed to the next TeamRace, taken from the last added team race's
        /// Teams.NumberStart.
        /// </summary>
        uint previousTeamNumberStart;

        /// <summary>
        /// Only the most recently added race; if a second race is added before the first one's
        /// window closes, closing the first no longer updates the defaults.
        /// </summary>
        Race lastAdded;

        public enum RaceStyle { Pairs, MassStart, Team }

        #endregion //members

        public RacesGridController(RacesGrid control, Races races) : base(control)
        {
            Races = races;
            CommandsBind();
        }

        #region notification properties

        public Races Races
        {
            get { return races; }
            set
            {
                // Assigning a different collection resets the carried-over defaults, so they never
                // come from another competition's races.
                if (SetField(ref races, value))
                    InitPrevious();
            }
        }

        #endregion //notification properties

        private void InitPrevious()
        {
            previousPairsDistance = RaceDistance.Metric500;
            previousMassStartDistance = RaceDistance.MassStart16;
            previousTeamDistance = RaceDistance.TeamPursuit8;
            previousType = Race.RaceType.Mixed;
            previousDate = null;
            previousTeamNumberStart = 1;
            lastAdded = null;
        }

        private void Add(RaceStyle type)
        {
            Race r;

            switch (type)
            {
                case RaceStyle.Pairs:
                    {
                        r = new Competition.Races.PairsRace.PairsRace(
                            Races.Competition, previousPairsDistance,
                            previousType, previousDate, "",
                            0, null,
                            Competition.Races.PairsRace.PairDrawMethod.Random,
                            true, Races.Competition.DefaultPairsConfig.Invert);

                        lastAdded = r;
                    }; break;
                case RaceStyle.MassStart:
                    {
                        r = new Competition.Races.MassStart.MassStartRace(
                            Races.Competition, previousMassStartDistance,
                            previousType, previousDate, "",
                            0, null,
                            Competition.Races.MassStart.MassStartDrawMethod.SeedTime,
                            null, 1);

                        lastAdded = r;
                    }; break;
                case RaceStyle.Team:
                    {
                        r = new Competition.Races.TeamRaces.TeamRace(
                            Races.Competition, previousTeamDistance,
                            previousType, previousDate, "",
                            0, null, previousTeamNumberStart);

                        lastAdded = r;
                    }; break;
                default:
                    // An unknown style adds nothing and opens no window.
                    return;
            }

            // The race is already in the collection when its setup window opens, and the window is
            // told it is new.
            Races.Add(r);

            Edit(r, true);
        }

        private void Edit(IEnumerable<object> races)
        {
            foreach (Race r in races)
                Edit(r);
        }

        private void Edit(Race race, bool isNew = false)
        { 
            var setupWindows = RaceSetupWindows.GetInstance();
            var existing = setupWindows[race];
            // One window per race: an open one is restored from minimised and brought forward
            // instead of opening a second.
            if (existing != null)
            {
                existing.WindowState = WindowState.Normal;
                existing.Activate();
                return;
            }

            Window win;

            if (race is Competition.Races.PairsRace.PairsRace)
            {
                win = new PairsRaceSetup(!isNew);
                // The controller is not kept here; RaceSetupClosed gets it back from the window's
                // DataContext to find the race.
                new PairsRaceSetupController(
                    (PairsRaceSetup)win,
                    (Competition.Races.PairsRace.PairsRace)race,
                    isNew);
            }
            else if (race is Competition.Races.MassStart.MassStartRace)
            {
                win = new MassStartSetup(!isNew);
                new MassStartSetupController(
                    (MassStartSetup)win,
                    (Competition.Races.MassStart.MassStartRace)race,
                    isNew);
            }
            else if (race is Competition.Races.TeamRaces.TeamRace)
            {
                win = new TeamRaceSetup(!isNew);
                new TeamRaceSetupController(
                    (TeamRaceSetup)win,
                    (Competition.Races.TeamRaces.TeamRace)race,
                    isNew);
            }
            else
                return;

            win.Owner = Window.GetWindow(Control);
            // Registering the window is what makes Delete skip this race while the window is open.
            setupWindows.Add(race, win);
            win.Closed += RaceSetupClosed;
            win.Show();
        }

        private void Delete(Race race)
        {
            // A race whose setup window is open is silently kept.
            if (!RaceSetupWindows.GetInstance().Contains(race))
                Races.Remove(race.Id);
        }

        private void Delete(IEnumerable<object> races)
        {
            string query;
            int count = races.Count();
            // A single race is named by its DisplayName, otherwise the count is shown, e.g. Delete
            // 3 races?; No is the default button.
            if (count == 1)
            {
                Race r = (Race)races.First();
                query = "Delete " + r.DisplayName + "?";
            }
            else
                query = "Delete " + count + " races?";

            var answer = MessageBox.Show(
               query, "Delete Races",
                MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.No);

            if (answer == MessageBoxResult.Yes)
            {
                // Only ids of races actually removed are reported to the server; races skipped by
                // Delete(Race) because their window is open are not.
                List<ushort> ids = new List<ushort>();

                foreach (Race r in races)
                {
                    if (!RaceSetupWindows.GetInstance().Contains(r))
                        ids.Add(r.Id);
                    Delete(r);
                }

                // Called even when every selected race was skipped, with an empty list.
                CompServer.GetInstance().RaceDeleted(ids);
            }
        }

        private void RaceSetupClosed(object sender, EventArgs e)
        {
            Window win = sender as Window;
            if (win == null)
                return;

            Race race;

            if (win is PairsRaceSetup)
                race = ((PairsRaceSetupController)win.DataContext).Race;
            else if (win is MassStartSetup)
                race = ((MassStartSetupController)win.DataContext).Race;
            else if (win is TeamRaceSetup)
                race = ((TeamRaceSetupController)win.DataContext).Race;
            else
                return;

            // Only closing the window of the latest added race updates the defaults and selects
            // that race in the grid; editing existing races changes nothing here.
            if (race == lastAdded)
            {
                if (race is Competition.Races.PairsRace.PairsRace)
                    previousPairsDistance = race.Distance;
                else if (race is Competition.Races.MassStart.MassStartRace)
                    previousMassStartDistance = race.Distance;
                else if (race is Competition.Races.TeamRaces.TeamRace)
                {
                    previousTeamDistance = race.Distance;
                    previousTeamNumberStart = ((Competition.Races.TeamRaces.TeamRace)race).Teams.NumberStart;
                }
                previousType = race.Type;
                previousDate = race.Date;

                Control.SetActive(race);
                lastAdded = null;
            }
        }

        #region commands

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand EditCommand { get; private set; }
        public RelayCommand PairsReportCommand { get; private set; }

        private void CommandsBind()
        {
            AddCommand = new RelayCommand(Add_Execute);
            DeleteCommand = new RelayCommand(Delete_Execute);
            EditCommand = new RelayCommand(Edit_Execute);
            PairsReportCommand = new RelayCommand(PairsReport_Execute);
        }

        private void Add_Execute(object p)
        {
            // The command parameter must be a RaceStyle value.
            Add((RaceStyle)p);
        }

        private void Edit_Execute(object p)
        {
            // Edit and Delete take the grid's selected items; each must be a Race, because the
            // foreach loops cast every item.
            Edit((IEnumerable<object>)p);
        }

        private void Delete_Execute(object p)
        {
            Delete((IEnumerable<Object>)p);
        }

        private void PairsReport_Execute(object p)
        {
            var races = (IEnumerable<Race>)p;

            // Writes start lists for the given races as a PDF file.
            new StartListsReportWriter(Races.Competition, races).Save(ReportWriter.FileFormat.PDF);
        }

        #endregion //commands
    }
}
