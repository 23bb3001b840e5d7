/*
 * Races keeps a competition's races in a SortedDictionary keyed by id, so they enumerate in
 * ascending id order, and it hands out ids. IdAlloc only chooses an id; the race is stored later
 * by Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Vitesse.Competition.Races
{
    partial class Races : IEnumerable<Race>, INotifyCollectionChanged
    {
        #region Properties

        public Competition Competition { get; private set; }
        public SortedDictionary<UInt16, Race> races;
        private UInt16 nextId = 1;

        #endregion

        public Races(Competition competition)
        {
            Competition = competition;
            races = new SortedDictionary<ushort, Race>();
        }

        public int Count
        {
            get 
            {
                return races.Count;
            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public Race this[UInt16 id]
        {
            get
            {
                if (races.ContainsKey(id))
                    return races[id];
                return null;
            }
        }

        /// <summary>
        /// Uses the requested id when it is nonzero and free, and otherwise takes the next free id.
        /// Example: with ids 1, 2 and 5 stored and nextId at 1, IdAlloc() returns 3 and sets nextId
        /// to 4. IdAlloc(10) then returns 10 and moves nextId to 11.
        /// </summary>
        public UInt16 IdAlloc(UInt16 requested = 0)
        {
            UInt16 allocId;

            if (requested == 0 || races.ContainsKey(requested))
                allocId = NextAvailableId();
            else
            {
                allocId = requested;
                if (nextId <= requested)
                    nextId = (UInt16)(allocId + 1);
            }
            return allocId;
        }

        private UInt16 NextAvailableId()
        {
            UInt16 allocId;

            allocId = nextId;
            while (races.ContainsKey(allocId))
                allocId++;
            nextId = (UInt16)(allocId + 1);
            return allocId;
        }
    }
}
