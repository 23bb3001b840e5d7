/*
 * Snapshots a team race so that edits can be detected and undone. The constructor copies the
 * scalar settings, the participant ids, each team's skater ids by position, and each pair's racer
 * team numbers, times and flags. HasChanges compares the snapshot with the live race field by
 * field, and PairsRevised reports team or pair changes only when pairs were saved. Restore
 * rebuilds the live race from the snapshot. Skaters and teams are stored as ids and numbers, so
 * Restore looks them up again in the competition and in the rebuilt team list.
 */
using System;
using System.Collections.Generic;

using Vitesse.Data;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.TeamRaces;

namespace Vitesse.UI.Controllers.BackingData
{
    class TeamRaceBackup
    {
        /// <summary>
        /// Per-team snapshot: the number, the name, and a map from position to participant id, with
        /// NoSkater for an empty position.
        /// </summary>
        class TeamBackup
        {
            public const int NoSkater = 0;

            public uint Number { get; private set; }
            public string Name { get; private set; }
            public Dictionary<ushort, uint> Skaters { get; private set; } = new Dictionary<ushort, uint>();

            public TeamBackup(Team original)
            {
                Number = original.Number;
                Name = original.Name;
                foreach (TeamSkater skater in original.Skaters)
                    Skaters[skater.Position] = (skater.Skater != null) ? skater.Skater.Participant.Id : NoSkater;
            }

            /// <summary>
            /// Equal only when number, name and every position's skater id match. The count check
            /// also rejects a team that has fewer positions than were saved; extra positions
            /// already fail ContainsKey.
            /// </summary>
            public bool IdenticalTo(Team team)
            {
                if ((Number != team.Number) || !Name.Equals(team.Name)) return false;
                int count = 0;
                foreach (TeamSkater skater in team.Skaters)
                {
                    uint skaterId = (skater.Skater != null) ? skater.Skater.Participant.Id : NoSkater;
                    if (!Skaters.ContainsKey(skater.Position) || Skaters[skater.Position] != skaterId) return false;
                    count++;
                }
                if (count != Skaters.Count) return false;
                return true;
            }
        }

        class TeamPairBackup
        {
            /// <summary>
            /// Snapshot of one racer: the team number (NoTeam when there is none), the time and the
            /// flag.
            /// </summary>
            public class TeamRacerBackup
            {
                public const uint NoTeam = 0;

                public uint Team { get; private set; }
                public Time Time { get; private set; }
                public Racer.Flags Flag { get; private set; }

                public TeamRacerBackup(TeamRacer original)
                {
                    if (original.Team != null)
                        Team = original.Team.Number;
                    else
                        Team = NoTeam;
                    Time = new Time(original.Time);
                    Flag = original.Flag;
                }

                public bool IdenticalTo(TeamRacer racer)
                {
                    // These three checks cover a missing team on either side; e.g. a saved NoTeam
                    // against a racer with team 4 fails at the first check.
                    if ((Team == NoTeam) && (racer.Team != null)) return false;
                    if ((racer.Team == null) && (Team != NoTeam)) return false;
                    if ((racer.Team != null) && (Team != racer.Team.Number)) return false;
                    if (!Time.Equals(racer.Time)) return false;
                    if (Flag != racer.Flag) return false;
                    return true;
                }
            }

            public TeamRacerBackup FinishingRacer { get; private set; }
            public TeamRacerBackup CrossingRacer { get; private set; }
            public Heat.Flags Flag { get; private set; }
            
            public TeamPairBackup(TeamPair original)
            {
                FinishingRacer = new TeamRacerBackup(original.FinishingRacer);
                CrossingRacer = new TeamRacerBackup(original.CrossingRacer);
                Flag = original.Flag;
            }

            public bool IdenticalTo(TeamPair pair)
            {
                // The pair flag is checked first, then the finishing racer and then the crossing
                // racer.
                if (Flag != pair.Flag) return false;
                if (!FinishingRacer.IdenticalTo(pair.FinishingRacer)) return false;
                return CrossingRacer.IdenticalTo(pair.CrossingRacer);
            }
        }

        /// <summary>
        /// The live race that HasChanges compares against and that Restore writes into.
        /// </summary>
        private TeamRace Original { get; set; }

        private RaceDistance Distance { get; set; }
        private Race.RaceType Type { get; set; }
        private DateTime Date { get; set; }
        private string Info { get; set; }
        private uint TeamNumberStart { get; set; }
        /// <summary>
        /// Saved and restored, but not compared in HasChanges.
        /// </summary>
        private DateTime? HeatsRevisedTime { get; set; }
        private List<uint> Participants { get; set; }

        private List<TeamBackup> Teams { get; set; }
        private List<TeamPairBackup> Pairs { get; set; }

        public TeamRaceBackup(TeamRace original)
        {
            Original = original;

            Distance = original.Distance;
            Type = original.Type;
            Date = original.Date;
            Info = original.Info;
            TeamNumberStart = original.Teams.NumberStart;
            HeatsRevisedTime = original.HeatsRevisedTime;
            Participants = new List<uint>();
            foreach (RaceParticipant participant in original.Participants)
                Participants.Add(participant.Participant.Id);

            Teams = new List<TeamBackup>(original.Teams.Count);
            foreach (Team team in original.Teams)
                Teams.Add(new TeamBackup(team));

            Pairs = new List<TeamPairBackup>(original.Pairs.Count);
            foreach (TeamPair pair in original.Pairs)
                Pairs.Add(new TeamPairBackup(pair));
        }

        public bool HasChanges
        {
            get
            {
                // Scalar settings are compared first and exit early on the first difference.
                if ((Distance != Original.Distance) ||
                    (Type != Original.Type) ||
                    !Date.Equals(Original.Date) ||
                    !Info.Equals(Original.Info) ||
                    (TeamNumberStart != Original.Teams.NumberStart))
                    return true;

                // Participants are compared as sets of ids, with the same count and each saved id
                // present, so order does not matter.
                if (Participants.Count != Original.Participants.Count) return true;
                foreach (uint skaterId in Participants)
                    if (!Original.Participants.Contains(skaterId)) return true;

                if (TeamsChanged || PairsChanged) return true;

                return false;
            }
        }

        private bool TeamsChanged
        {
            get
            {
                // Teams are matched by list position, so reordering the same teams counts as a
                // change; PairsChanged does the same for pairs.
                if (Teams.Count != Original.Teams.Count) return true;
                if (Teams.Count > 0)
                {
                    int index = 0;
                    foreach (Team team in Original.Teams)
                    {
                        if (!Teams[index].IdenticalTo(team)) return true;
                        index++;
                    }
                }
                return false;
            }
        }

        private bool PairsChanged
        {
            get
            {
                if (Pairs.Count != Original.Pairs.Count) return true;
                if (Pairs.Count > 0)
                {
                    int index = 0;
                    foreach (TeamPair pair in Original.Pairs)
                    {
                        if (!Pairs[index].IdenticalTo(pair)) return true;
                        index++;
                    }
                }
                return false;
            }
        }

        public bool PairsRevised
        {
            get
            {
                // With no saved pairs, team edits never count as a pair revision.
                if (Pairs.Count == 0) return false;
                return TeamsChanged || PairsChanged;
            }
        }

        public void Restore()
        {
            List<uint> missing = new List<uint>();

            // Pairs are cleared before the teams they refer to, and everything is rebuilt from the
            // snapshot.
            Original.Pairs.Clear();
            Original.Teams.Clear();
            Original.Participants.Clear();

            Original.Distance = Distance;
            Original.Type = Type;
            Original.Date = Date;
            Original.Info = Info;
            Original.Teams.NumberStart = TeamNumberStart;
            Original.HeatsRevisedTime = HeatsRevisedTime;
            // Saved participants no longer in the competition are collected in missing and left
            // out of the race.
            foreach (uint skaterId in Participants)
            {
                if (Original.Competition.Participants.Contains(skaterId))
                    Original.Participants.Add(Original.Competition.Participants[skaterId]);
                else
                    missing.Add(skaterId);
            }

            foreach (TeamBackup teamBackup in Teams)
            {
                Team team = new Team(Original, teamBackup.Number, teamBackup.Name);
                foreach (KeyValuePair<ushort, uint> item in teamBackup.Skaters)
                {
                    ushort position = item.Key;
                    uint skaterId = item.Value;
                    // Positions whose skater was empty or is now missing are left unassigned.
                    if (!missing.Contains(skaterId) && skaterId != TeamBackup.NoSkater)
                        team.Skaters[position].Skater = (TeamRaceParticipant) Original.Participants[skaterId];
                }
                Original.Teams.Add(team);
            }

            foreach (TeamPairBackup pairBackup in Pairs)
            {
                // Each pair is added without teams, and racer data is copied only for a side that
                // had a team.
                TeamPair pair = Original.Pairs.Add(null, null);
                if (pairBackup.FinishingRacer.Team != TeamPairBackup.TeamRacerBackup.NoTeam)
                {
                    // The team is looked up by number in the rebuilt team list, which is why teams
                    // are restored before pairs.
                    pair.FinishingRacer.Team = Original.Teams[pairBackup.FinishingRacer.Team];
                    pair.FinishingRacer.Time.TimeInt = pairBackup.FinishingRacer.Time.TimeInt;
                    pair.FinishingRacer.Flag = pairBackup.FinishingRacer.Flag;
                }
                if (pairBackup.CrossingRacer.Team != TeamPairBackup.TeamRacerBackup.NoTeam)
                {
                    pair.CrossingRacer.Team = Original.Teams[pairBackup.CrossingRacer.Team];
                    pair.CrossingRacer.Time.TimeInt = pairBackup.CrossingRacer.Time.TimeInt;
                    pair.CrossingRacer.Flag = pairBackup.CrossingRacer.Flag;
                }
            }
            Original.Pairs.ClearEmpty();
        }

    }
}
