/*
 * A fixed set of MaxSkaters slots for one team, created once in the constructor with positions 1
 * to 4. Slots are never added or removed, only filled or emptied. Access is by 1-based position.
 * Clear empties every slot through the TeamSkater setter, so the participants' back-links are
 * cleared too.
 */
using System.Collections;
using System.Collections.Generic;
using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races.TeamRaces
{
    class TeamSkaters : IEnumerable<TeamSkater>
    {
        public const int MaxSkaters = 4;

        public Team Team { get; private set; }
        private List<TeamSkater> Skaters { get; set; } = new List<TeamSkater>(MaxSkaters);

        public TeamSkaters(Team team)
        {
            Team = team;
            for (ushort i = 1; i <= MaxSkaters; i++)
                Skaters.Add(new TeamSkater(Team, i));
        }

        // Skater positions are 1 based in list so we return null at index 0
        public TeamSkater this[int idx]
        {
            get
            {
                // Positions outside 1 to 4 return null instead of throwing.
                if (idx > 0 && idx <= MaxSkaters)
                    return Skaters[idx-1];
                else
                    return null;
            }
        }
        public void Clear()
        {
            foreach (var skater in Skaters)
                skater.Skater = null;
        }
        /// <summary>
        /// Returns the lowest-position slot with no skater, or null when all four are filled.
        /// </summary>
        public TeamSkater FirstEmpty()
        {
            foreach (var s in Skaters)
                if (s.Skater == null)
                    return s;
            return null;
        }
        #region IEnumerable

        public IEnumerator<TeamSkater> GetEnumerator()
        {
            return Skaters.GetEnumerator();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        #endregion
        private int IndexOf(TeamSkater t)
        {
            return Skaters.IndexOf(t);
        }
    }
}
