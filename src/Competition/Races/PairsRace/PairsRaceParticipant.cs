/*
 * A participant in a pairs race that records its seed group and its number within that group. When
 * the participant is removed, it takes itself out of that group's skater list, if it has a group.
 */
using System.Collections.Generic;
using Vitesse.Competition.Skaters;

namespace Vitesse.Competition.Races.PairsRace
{
    class PairsRaceParticipant : RaceParticipant
    {
        SeedGroup group;
        uint groupNumber;

        public PairsRaceParticipant(PairsRace race, Participant participant) : base(race, participant)
        {
        }

        public SeedGroup Group { get => group;
            set {
                SetField(ref group, value);
            } }
        public uint GroupNumber {
            get => groupNumber;
            set => SetField(ref groupNumber, value);
        }

        public override void RemoveCleanup()
        {
            if (Group != null)
                Group.Skaters.Remove(this);
        }
    }
}
