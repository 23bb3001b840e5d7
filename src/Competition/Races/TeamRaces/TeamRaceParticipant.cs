/*
 * TeamRaceParticipant is a race participant that can also hold a slot in a team, and it drops that
 * slot when it is removed from the race.
 */
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamRaceParticipant : RaceParticipant
    {
        private TeamSkater teamSkater;

        public TeamRaceParticipant(TeamRace race, Participant participant) : base(race, participant)
        {}

        public TeamSkater TeamSkater
        {
            get { return teamSkater; }
            set
            {
                // The field is cleared before the old slot's Skater is set to null, so a call back
                // from that slot to clear this side finds nothing to change.
                if (teamSkater != value)
                {
                    TeamSkater oldTeamSkater = teamSkater;
                    teamSkater = null;
                    if (oldTeamSkater != null)
                    {
                        oldTeamSkater.Skater = null;
                    }
                    teamSkater = value;
                    OnPropertyChanged("TeamSkater");
                }
            }
        }
        public override void RemoveCleanup()
        {
            TeamSkater = null;
        }
    }
}
