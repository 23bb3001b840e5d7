/*
 * Records race numbers that were requested but already held by someone else, grouping the affected
 * participants under each requested number. Participants.Add fills it and Participants.Remove
 * clears entries; a group disappears when its last participant is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Vitesse.Competition.Skaters
{
    internal class RaceNumberDuplicate
    {
        public RaceNumberDuplicate(uint raceNumber)
        {
            RaceNumber = raceNumber;
        }

        public uint RaceNumber { get; private set; }

        public List<Participant> Participants { get; private set; } =  new List<Participant>();

        /// <summary>
        /// Adding the same participant twice to one group has no effect.
        /// </summary>
        public void Add(Participant p)
        {
            if(!Participants.Contains(p))
            {
                Participants.Add(p);
            }
        }

        public void Clear()
        {
            Participants.Clear();
        }

        /// <summary>
        /// Reports whether the participant was present, which lets RaceNumberDuplicates.Remove stop
        /// searching.
        /// </summary>
        public bool Remove(Participant participant)
        {
            if(Participants.Contains(participant))
            {
                Participants.Remove(participant);
                return true;
            }

            return false;
        }
    }

    internal class RaceNumberDuplicates : IEnumerable<KeyValuePair<uint, RaceNumberDuplicate>>
    {
        private Dictionary<uint, RaceNumberDuplicate> duplicates { get; set; } = new Dictionary<uint, RaceNumberDuplicate>();
        public RaceNumberDuplicates()
        { 
        }

        public void Add(uint raceNumber, Participant participant)
        {
            if(!duplicates.ContainsKey(raceNumber))
            {
                duplicates[raceNumber] = new RaceNumberDuplicate(raceNumber);
            }

            duplicates[raceNumber].Add(participant);
        }

        /// <summary>
        /// Stops at the first group that held the participant and drops that group if it is now
        /// empty. Returning at once also matters because the dictionary may just have been
        /// modified, and continuing the foreach would then throw.
        /// </summary>
        public void Remove(Participant participant)
        {
            foreach(KeyValuePair<uint, RaceNumberDuplicate> duplicate in duplicates)
            {
                if(duplicate.Value.Remove(participant))
                {
                    if(duplicate.Value.Participants.Count == 0)
                    {
                        duplicates.Remove(duplicate.Key);
                    }

                    return;
                }
            }
        }

        public bool IsEmpty => duplicates.Count == 0;

        // Everything below is to make this class IEnumerable

        public IEnumerator<KeyValuePair<uint, RaceNumberDuplicate>> GetEnumerator()
        {
            return duplicates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }
    }
}
