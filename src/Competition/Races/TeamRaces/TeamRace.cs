/*
 * TeamRace is a race run between teams: it owns the teams and the pairs they are drawn into, and
 * allocates TeamRaceParticipant objects for its participants. AutoDraw empties every pair, which
 * frees each team's lane, and then places all teams at random, leaving a bye when the count is
 * odd.
 */
using System;
using System.Linq;
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamRace : Race
    {
        #region Properties

        public TeamPairs Pairs { get; private set; }
        public Teams Teams { get; private set; }

        #endregion

        public TeamRace(
            Competition competition,
            RaceDistance distance,
            RaceType type,
            DateTime? date = null,
            string info = "",
            UInt16 id = 0,
            RaceGroup group = null,
            UInt32 teamNumberStart = 0) :
            base(competition, distance, type, date, info, id, group, true)
        {
            Pairs = new TeamPairs(this);
            Teams = new Teams(this, teamNumberStart);
        }

        #region AutoDraw

        public override void ClearHeats()
        {
            Pairs.Clear();
        }

        public override RaceParticipant ParticipantAlloc(Participant participant)
        {
            return new TeamRaceParticipant(this, participant);
        }

        public void AutoDraw()
        {
            Pairs.Clear();
            DrawRandom();
        }

        private void DrawRandom()
        {
            // Rounds up; for example, 5 teams need 3 pairs.
            int pairCount = Teams.Count / 2 + (Teams.Count % 2);    // round up to allow byes

            for (int n = 0; n < pairCount; n++)
            {
                Pairs.Add();    // empty pair
            }
            // With an odd count, the first team drawn goes alone into pair 1. Example: for 5
            // teams, pair 1 gets one team in the finishing lane, and pairs 2 and 3 get two teams
            // each.
            bool draw_bye_next = (Teams.Count % 2) != 0;

            int pairNumber = 1;
            int lane = TeamPair.FinishingLane;
            int teams_remaining = Teams.Count;
            Team team;
            while (teams_remaining > 0)
            {
                team = DrawTeam();
                teams_remaining--;
                if (lane == TeamPair.FinishingLane)
                {
                    Pairs[pairNumber].FinishingRacer.Team = team;
                    if (draw_bye_next)
                    {
                        pairNumber++;
                        draw_bye_next = false;
                    }
                    else
                        lane = TeamPair.CrossingLane;
                }
                else
                {
                    Pairs[pairNumber].CrossingRacer.Team = team;
                    pairNumber++;
                    lane = TeamPair.FinishingLane;
                }
            }
        }

        /// <summary>
        /// Keeps drawing until it finds a team with no lane yet; a team that has been placed has
        /// its Racer set by the TeamRacer.Team setter.
        /// </summary>
        private Team DrawTeam()
        {
            Team team;

            do
            {
                team = Teams.AtIndex(Rand.Next(0, Teams.Count));
            } while (team.Racer != null);
            return team;
        }

        #endregion
    }
}
