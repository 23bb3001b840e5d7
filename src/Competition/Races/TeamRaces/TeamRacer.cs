/*
 * TeamRacer is one lane of a TeamPair: it links a Team to that lane and holds the lane's time and
 * result flag, using the Racer.Flags values. Setting Team keeps the link two-way by setting the
 * team's Racer, and it unseats any previous team after clearing its results. While no team is set,
 * a time is reset to zero and flag changes are ignored. Otherwise each change raises ResultUpdated
 * with the old and new values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Data;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamRacer : INotifyPropertyChanged
    {
        private Team team;
        public TeamPair Pair { get; private set; }
        public int Lane { get; private set; }
        private Time time;
        private Racer.Flags flag;

        public TeamRacer(TeamPair pair, int lane, Team team = null)
        {
            Pair = pair;
            Lane = lane;
            Team = team;

            time = new Time();
            time.TimeChanged += Time_TimeChanged;
        }

        /// <summary>
        /// When a new team replaces an old one, team is nulled first. The old team's Racer setter
        /// then calls back with Team = null, which does nothing because team is already null, so
        /// the recursion stops. The flag is then reset through SetField directly, because the Flag
        /// setter ignores changes when no team is set.
        /// </summary>
        public Team Team
        {
            get { return team; }
            set
            {
                if (team != value)
                {
                    Team oldTeam = team;
                    team = null;
                    if (oldTeam != null)
                    {
                        oldTeam.Racer = null;
                        ClearResults();
                        SetField<Racer.Flags>(ref flag, Racer.Flags.None, "Flag");
                    }
                    team = value;
                    if (team != null)
                    {
                        team.Racer = this;
                    }
                    OnPropertyChanged("Team");
                }
            }
        }

        public Time Time
        {
            get { return time; }
        }

        /// <summary>
        /// Keeps an empty lane from holding a time by forcing it back to zero.
        /// </summary>
        private void Time_TimeChanged(Time.TimeChangedEventArgs args)
        {
            if (Team != null)
                OnResultUpdated(new ResultUpdatedEventArgs(args.OldTime, Flag, args.NewTime, Flag));
            else
                Time.TimeInt = 0;
        }

        public Racer.Flags Flag
        {
            get { return flag; }
            set 
            {
                if (Team != null)
                {
                    Racer.Flags oldFlag = flag;
                    if (SetField<Racer.Flags>(ref flag, value, "Flag"))
                    {
                        OnResultUpdated(new ResultUpdatedEventArgs(Time, oldFlag, Time, flag));
                    }
                }
            }
        }

        /// <summary>
        /// Valid only when a time is set and the flag is None.
        /// </summary>
        public bool TimeValid
        {
            get
            {
                return Time.IsSet
                    && Flag == Racer.Flags.None;
            }
        }

        public void ClearResults()
        {
            Time.TimeInt = 0;
            Flag = Racer.Flags.None;
        }


        #region ResultUpdated

        public class ResultUpdatedEventArgs
        {
            private Time oldTime;
            private Time newTime;
            public Racer.Flags OldFlags { get; set; }
            public Racer.Flags NewFlags { get; set; }

            /// <summary>
            /// Both Time values are stored as new Time objects built from the arguments. A flag
            /// change passes the racer's own Time as both values.
            /// </summary>
            public ResultUpdatedEventArgs(Time oldTime, Racer.Flags oldFlags, Time newTime, Racer.Flags newFlags)
            {
                OldTime = oldTime;
                OldFlags = oldFlags;
                NewTime = newTime;
                NewFlags = newFlags;
            }

            public Time OldTime
            {
                get { return oldTime; }
                set { oldTime = new Time(value); }
            }

            public Time NewTime
            {
                get { return newTime; }
                set { newTime = new Time(value); }
            }
        }

        /// <summary>
        /// The sender is the TeamRacer itself, so handlers can reach its Pair and Lane.
        /// </summary>
        public delegate void ResultUpdatedHandler(TeamRacer sender, ResultUpdatedEventArgs args);
        public event ResultUpdatedHandler ResultUpdated;
        private void OnResultUpdated(ResultUpdatedEventArgs args)
        {
            if (ResultUpdated != null)
                ResultUpdated(this, args);
        }

        #endregion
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
