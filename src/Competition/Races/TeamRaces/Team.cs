/*
 * Team is one entry in a team race: a number, a name, its skaters and the TeamRacer lane it is
 * drawn into. The link to a lane is made from the TeamRacer side, whose Team setter calls this
 * Racer setter. Number and Name changes also report DisplayName, so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Vitesse.Competition.Races.TeamRaces{
    class Team : INotifyPropertyChanged
    {
        private UInt32 number;
        private string name;
        private TeamRacer racer;
        public TeamRace Race { get; private set; }
        public TeamSkaters Skaters{ get; private set; }

        /// <summary>
        /// Number is set before the name, so an empty or blank name can become "Team" plus the
        /// number. Skaters is created last.
        /// </summary>
        public Team(
            TeamRace race,
            UInt32 number,
            string name = "")
        {
            Race = race;
            Number = number;
            if (String.IsNullOrWhiteSpace(name))
                NameByNumber();
            else
                Name = name;
            Skaters = new TeamSkaters(this);
        }

        public UInt32 Number
        {
            get { return number; }
            set 
            {
                if (SetField<UInt32>(ref number, value, "Number"))
                    OnPropertyChanged("DisplayName");
            }
        }

        public string Name
        {
            get { return name; }
            set 
            {
                if (SetField<string>(ref name, value, "Name"))
                    OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Example: number 3 with the default name gives "3 Team 3".
        /// </summary>
        public string DisplayName
        {
            get { return Number.ToString() + " " + Name; }
        }

        /// <summary>
        /// Only stores the given racer; the TeamRacer makes the reverse link. The field is cleared
        /// before the old racer's Team is set to null, so that racer's call back here finds nothing
        /// to change.
        /// </summary>
        public TeamRacer Racer
        {
            get { return racer; }
            set
            {
                if (racer != value)
                {
                    var oldRacer = racer;
                    racer = null;
                    if (oldRacer != null)
                    {
                        oldRacer.Team = null;
                    }
                    racer = value;
                    OnPropertyChanged("Racer");
                }
            }
        }

        /// <summary>
        /// True when at least one skater slot has a skater assigned.
        /// </summary>
        public bool HasSkaters
        {
            get { return Skaters.Where(s => s.Skater != null).Count() > 0; }
        }

        public void NameByNumber()
        {
            Name = "Team " + Number.ToString();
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
