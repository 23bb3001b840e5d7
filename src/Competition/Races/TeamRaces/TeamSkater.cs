/*
 * One numbered slot in a team, holding at most one team race participant. The Skater setter keeps
 * a two-way link: it clears the old participant's TeamSkater back-reference and points the new
 * participant's TeamSkater at this slot. It then raises PropertyChanged. Assigning the same
 * participant again does nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamSkater : INotifyPropertyChanged
    {
        TeamRaceParticipant skater;

        public ushort Position { get; private set; } // 1..4
        public Team Team { get; private set; }

        public TeamSkater(Team team, ushort position, TeamRaceParticipant skater = null)
        {
            Team = team;
            Position = position;
        }

        public TeamRaceParticipant Skater {
            get => skater;
            set
            {
                if (skater != value)
                {
                    if (skater != value)
                    {
                        TeamRaceParticipant old = this.skater;
                        // The field is set to null first, so while the old participant's link is
                        // being cleared, this slot already reports no skater.
                        skater = null;
                        if (old != null)
                        {
                            old.TeamSkater = null;
                        }
                        skater = value;
                        if (skater != null)
                        {
                            // The new participant's back-reference is set only after the field
                            // holds it, so both sides agree once the setter finishes.
                            skater.TeamSkater = this;
                        }
                        OnPropertyChanged();
                    }
                }
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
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
