/*
 * Adds and removes races in the Races collection and raises CollectionChanged for each change.
 * Before a race leaves, RemoveRaceCleanup detaches it from its group and clears its participants
 * and heats.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Vitesse.Competition.Races
{
    partial class Races
    {
        /// <summary>
        /// Id 0 is rejected. An id that is already present is ignored silently, with no event.
        /// </summary>
        public void Add(Race race)
        {
            if (race.Id == 0)
                throw new ArgumentOutOfRangeException("race", "Id is 0");

            if (!races.ContainsKey(race.Id))
            {
                races.Add(race.Id, race);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        race));
            }
        }

        public void Remove(UInt16 raceId)
        {
            Race race;

            // The index is taken before the entry is removed, so it is the race's position in id
            // order as listeners last saw it.
            if (races.TryGetValue(raceId, out race))
            {
                RemoveRaceCleanup(race);
                int index = IndexOf(race);
                races.Remove(raceId);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        race,
                        index));
            }
        }

        public void Remove(Race race)
        {
            Remove(race.Id);
        }

        /// <summary>
        /// Cleans up every race first, then raises a single Reset instead of one Remove per race.
        /// </summary>
        public void Clear()
        {
            foreach (var race in races.Values)
            {
                RemoveRaceCleanup(race);
            }
            races.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRaceCleanup(Race race)
        {
            if (race.Group != null)
            {
                race.Group.Races.Remove(race);
            }
            race.Participants.Clear();
            race.ClearHeats();
        }
    }
}
