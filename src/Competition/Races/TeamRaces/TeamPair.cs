/*
 * TeamPair is one heat of a team race. It holds a finishing-lane TeamRacer and a crossing-lane
 * TeamRacer, plus a pair number and a heat flag. Both racers are created with the pair and kept
 * for its lifetime; teams are assigned and removed through their Team properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Data;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamPair : INotifyPropertyChanged
    {
        public const int FinishingLane = 1;
        public const int CrossingLane = 2;

        private int number;
        private Heat.Flags flag;

        public TeamRace Race { get; private set; }
        public TeamRacer FinishingRacer { get; private set; }
        public TeamRacer CrossingRacer { get; private set; }

        public TeamPair(TeamRace race, int number = 0, Heat.Flags flag = Heat.Flags.None)
        {
            Race = race;
            Number = number;
            Flag = flag;
            FinishingRacer = new TeamRacer(this, FinishingLane);
            CrossingRacer = new TeamRacer(this, CrossingLane);
        }

        public int Number
        {
            get { return number; }
            set { SetField<int>(ref number, value, "Number"); }
        }

        public Heat.Flags Flag
        {
            get { return flag; }
            set { SetField<Heat.Flags>(ref flag, value, "Flag"); }
        }

        /// <summary>
        /// A pair with a team in only one lane, such as a bye, is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return FinishingRacer.Team == null && CrossingRacer.Team == null; }
        }

        /// <summary>
        /// Results are cleared while each team is still attached, because the Flag setter ignores
        /// changes once no team is set. Detaching the team afterwards unlinks it from the lane.
        /// </summary>
        public void Clear()
        {
            FinishingRacer.ClearResults();
            FinishingRacer.Team = null;
            CrossingRacer.ClearResults();
            CrossingRacer.Team = null;
        }

        /// <summary>
        /// Any lane number other than FinishingLane, including out-of-range values, returns the
        /// crossing racer.
        /// </summary>
        public TeamRacer Lane(int lane)
        {
            if (lane == FinishingLane)
                return FinishingRacer;
            return CrossingRacer;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        #endregion
    }
}
