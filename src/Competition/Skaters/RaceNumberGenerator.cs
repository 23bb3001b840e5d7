/*
 * Hands out race numbers from two ranges, one for ladies and one for men. A single table of
 * assigned numbers is shared by both, so no number is held twice across the sexes. Each range
 * keeps a start and a next candidate: automatic assignment scans upward from next past taken
 * numbers, and a requested number is honoured when it is free. Setting a start or resetting a
 * range moves next back to the start and calls that range's renumber callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Vitesse.Competition.Skaters
{
    internal class RaceNumberGenerator : INotifyPropertyChanged
    {
        public const uint Unassigned = 0;

        private Range rangeLadies;
        private Range rangeMen;

        /// <summary>
        /// Maps each number to its holder, for both sexes; this is the only record of whether a
        /// number is taken.
        /// </summary>
        private Dictionary<uint, Participant> assignedNumbers;
        public RaceNumberGenerator(uint startLadies = 1, uint startMen = 1, uint? nextLadies = null, uint? nextMen = null, RenumberCallback renumberLadies = null, RenumberCallback renumberMen = null)
        {
            assignedNumbers = new Dictionary<uint, Participant>();

            rangeLadies = new Range(startLadies, nextLadies, renumberLadies);
            rangeMen = new Range(startMen, nextMen, renumberMen);
        }

        public uint StartLadies
        {
            get => rangeLadies.Start;
            set
            {
                if(rangeLadies.Start != value)
                {
                    rangeLadies.Start = value;
                    OnPropertyChanged(nameof(StartLadies));
                }
            }
        }

        public uint StartMen
        {
            get => rangeMen.Start;
            set
            {
                if(rangeMen.Start != value)
                {
                    rangeMen.Start = value;
                    OnPropertyChanged(nameof(StartMen));
                }
            }
        }

        public void ResetLadies()
        {
            rangeLadies.Reset();
        }

        public void ResetMen()
        {
            rangeMen.Reset();
        }

        /// <summary>
        /// Scans upward from range.Next without moving it: with Next 3 and numbers 3 and 4 taken,
        /// the result is 5.
        /// </summary>
        private uint NextInRange(Range range)
        {
            uint ret = range.Next;

            for(; assignedNumbers.ContainsKey(ret); ret++)
            {
            }

            return ret;
        }

        /// <summary>
        /// Moves Next just past the number taken, so the following search starts there.
        /// </summary>
        private uint GetNextAvailable(Range range)
        {
            uint ret = NextInRange(range);

            range.Next = ret + 1;

            return ret;
        }

        /// <summary>
        /// Peeks at the next number for a sex without reserving it or advancing the range.
        /// </summary>
        public uint NextAvailable(bool male)
        {
            Range range = male ? rangeMen : rangeLadies;

            return NextInRange(range);
        } 
        public void AssignNumber(Participant participant, uint? requested = null)
        {
            // Releasing first means a participant who asks for its own current number finds it
            // free instead of clashing with itself.
            DeassignNumber(participant);

            if (requested != null && requested != Unassigned && !assignedNumbers.ContainsKey((uint)requested))
            {
                participant.RaceNumber = (uint)requested;

                Range range = participant.Male ? rangeMen : rangeLadies;

                // Next rises only for a request at or above it: with Next 5, a request for 12
                // moves Next to 13, while a request for 3 leaves it at 5.
                if(range.Next <= participant.RaceNumber)
                {
                    range.Next = participant.RaceNumber + 1;
                }
            }
            else
            {
                participant.RaceNumber = GetNextAvailable(participant.Male ? rangeMen : rangeLadies);
            }

            assignedNumbers.Add(participant.RaceNumber, participant);
        }

        public void DeassignNumber(Participant participant)
        {
            // Only a table entry that belongs to this participant is removed, so a number held by
            // someone else stays taken. The field is cleared either way.
            if(participant.RaceNumber != Unassigned)
            {
                if(assignedNumbers.TryGetValue(participant.RaceNumber, out Participant removed))
                {
                    if(removed == participant)
                    {
                        assignedNumbers.Remove(participant.RaceNumber);
                    }
                }

                participant.RaceNumber = Unassigned;
            }
        }

        /// <summary>
        /// Returns the holder of the number, or null when it is free.
        /// </summary>
        public Participant IsNumberAssigned(uint number)
        {
            if(assignedNumbers.ContainsKey(number))
            {
                return assignedNumbers[number];
            }

            return null;
        }

        private class Range
        {
            private uint start;
            private uint next;
            private RenumberCallback renumberCallback;

            /// <summary>
            /// Next is never below start: a saved next of 0 with start 1 gives 1. The Start setter
            /// runs Reset here while the callback is still unset, so construction triggers no
            /// renumbering.
            /// </summary>
            public Range(uint start, uint? next, RenumberCallback renumberCallback)
            {
                Start = start;

                if (next != null)
                {
                    Next = Math.Max(start, (uint)next);
                }
                else
                {
                    Next = start;
                }

                this.renumberCallback = renumberCallback;
            }

            /// <summary>
            /// Setting Start, even to the same value, resets Next and fires the callback. The
            /// generator's StartLadies and StartMen setters reach it only on a real change.
            /// </summary>
            public uint Start
            {
                get => start;
                set
                {
                    start = value;
                    Reset();
                }
            }

            public uint Next
            {
                get => next;
                set
                {
                    next = value;
                }
            }

            public void Reset()
            {
                Next = start;
                renumberCallback?.Invoke();
            }
        }

        public delegate void RenumberCallback();

        // INotifyPropertyChanged ----------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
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
        // ---------------------------------------------------------------------
    }
}
