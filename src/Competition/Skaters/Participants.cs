/*
 * Holds every participant of a competition keyed by skater id, and owns the race-number generator
 * and the record of clashing numbers. Add passes the participant's requested number to the
 * generator and logs a clash when it had to be replaced. Remove takes the participant out of its
 * races and releases its number. Changes are published through CollectionChanged, which the lazily
 * built Ladies and Men views follow. A reset of either number range renumbers the matching view in
 * that view's order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Vitesse.Competition.Races;
using Vitesse.Data.Skaters;
using Vitesse.Server;

namespace Vitesse.Competition.Skaters
{
    internal class Participants : IParticipantsCollection
    {
        private ParticipantsView ladies;
        private ParticipantsView men;

        public Competition Competition { get; private set; }
        public RaceNumberGenerator RaceNumbers { get; private set; }
        public RaceNumberDuplicates DuplicateNumbers { get; private set; } = new RaceNumberDuplicates();
        public Participants(Competition competition)
        {
            Competition = competition;

            int StartLadies = 1;
            int StartMen = 1;

            // The generator calls these when a range's start is set or the range is reset, so
            // every entrant of that sex is renumbered from the new start.
            RaceNumberGenerator.RenumberCallback renumberLadiesCallback = new RaceNumberGenerator.RenumberCallback(LadiesRenumber);
            RaceNumberGenerator.RenumberCallback renumberMenCallback = new RaceNumberGenerator.RenumberCallback(MenRenumber);


            RaceNumbers = new RaceNumberGenerator((uint)StartLadies, (uint)StartMen, renumberLadies: renumberLadiesCallback, renumberMen: renumberMenCallback);
        }

        private Dictionary<uint, Participant> participants = new System.Collections.Generic.Dictionary<uint, Participant>();

        public Participant this[uint id]
        {
            get { return participants[id]; }
        }

        public void Add(Participant participant)
        {
            if (!participants.ContainsKey(participant.Id))
            {
                // Read before AssignNumber, which overwrites RaceNumber. A different number
                // afterwards means the request was taken: asking for 7 while 7 is held yields the
                // next free number and records the clash under 7.
                uint requestedRaceNumber = participant.RaceNumber;

                RaceNumbers.AssignNumber(participant, participant.RaceNumber);

                participants.Add(participant.Id, participant);

                if (requestedRaceNumber != RaceNumberGenerator.Unassigned && requestedRaceNumber != participant.RaceNumber)
                {
                    DuplicateNumbers.Add(requestedRaceNumber, participant);
                }

                // Keeps the temporary-id counter above every temporary id added, so adding
                // 0x80000007 moves it to 8 and NewSkaterIdAlloc cannot issue that id again.
                if (participant.IsNewSkater)
                {
                    uint tid = participant.Id & 0x7fffffff;
                    if (tid >= newSkaterId)
                    {
                        newSkaterId = tid + 1;
                    }
                }

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, participant));
            }
        }

        public void Remove(Participant participant)
        {
            if (participants.ContainsKey(participant.Id))
            {
                // Copied first because ClearRaces empties the participant's race list, and the
                // server still needs the affected races afterwards.
                List<Race> races = new List<Race>(participant.Races);

                participant.ClearRaces();

                DuplicateNumbers.Remove(participant);
                RaceNumbers.DeassignNumber(participant);

                // Position in the dictionary's enumeration order, taken before removal so the
                // Remove event can carry it.
                int indexOf = IndexOf(participant);

                participants.Remove(participant.Id);

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, participant, indexOf));

                CompServer.GetInstance().RaceUpdated(races);
            }
        }

        public void LadiesRenumber()
        {
            Renumber(Ladies);
        }
        public void MenRenumber()
        {
            Renumber(Men);
        }

        /// <summary>
        /// All numbers of the view are released first, so entrants in the view take numbers from
        /// the start in view order, which is by name.
        /// </summary>
        public void Renumber(ParticipantsView view)
        {
            foreach (Participant participant in view)
            {
                RaceNumbers.DeassignNumber(participant);
            }
            foreach (Participant participant in view)
            {
                RaceNumbers.AssignNumber(participant);
            }
        }

        public bool Contains(uint id)
        {
            return participants.ContainsKey(id);
        }

        private uint newSkaterId = 1;
        public uint NewSkaterIdAlloc()
        {
            // Post-increment, so with a fresh counter the first call returns TempSkaterId | 1.
            return Participant.TempSkaterId | newSkaterId++;
        }

        public int Count { get => participants.Count; } 

        public Participant ByNumber(uint raceNumber)
        {
            // A linear scan; returns null when no participant holds the number.
            return participants.Values.Where(p => (p.RaceNumber == raceNumber)).FirstOrDefault();
        }

        public bool HaveClubs => participants.Values.Where(p => !string.IsNullOrWhiteSpace(p.Info.Club)).Select(p => p.Info.Club).Count() > 0;

        /// <summary>
        /// Built on first use. A view subscribes to CollectionChanged when it is created, so only
        /// views that exist follow later changes.
        /// </summary>
        public ParticipantsView Ladies
        {
            get
            {
                if (ladies == null)
                {
                    ladies = new ParticipantsView(this, false);
                }

                return ladies;
            }
        }

        public ParticipantsView Men
        {
            get
            {
                if (men == null)
                {
                    men = new ParticipantsView(this, true);
                }

                return men;
            }
        }


        public IEnumerator<Participant> GetEnumerator()
        {
            return participants.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Counts the entries before the first one that is the same reference; for an absent
        /// participant the result equals Count.
        /// </summary>
        private int IndexOf(Participant t)
        {
            return this.TakeWhile(x => !ReferenceEquals(x, t)).Count();
        }

        //////////// NotifyCollectionChanged - INotifyCollectionChanged - On Collection Changed //////////////////////
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
