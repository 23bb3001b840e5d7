/*
 * A pairs race whose Pairs are filled from its SeedGroups. AutoDraw clears the pairs and creates
 * as many empty pairs as the groups need. It then passes each group to DrawGroup with a pair
 * number and lane shared by reference, so each group carries on where the previous one stopped.
 * Within a group, skaters are placed at random or by descending seed time, depending on
 * DrawMethod. FillPairs decides whether a pair can hold skaters from two groups. Invert reverses
 * the pair order after a draw, and also whenever the flag changes.
 */
using System.Collections.Generic;
using System.Linq;
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Competition.Races.PairsRace
{
    class PairsRace : Race
    {
        #region AursoPairException

        /// <summary>
        /// Carries the race, the seed group, detail text and, optionally, the pair involved in an
        /// automatic pairing problem.
        /// </summary>
        public class AutoPairException : System.Exception
        {
            public PairsRace Race { get; private set; }
            public SeedGroup Group { get; private set; }
            public string Details { get; private set; }
            public Pair Pair { get; private set; }
            
            public AutoPairException(PairsRace race, SeedGroup group, string details, Pair pair = null)
            {
                Race = race;
                Group = group;
                Details = details;
                Pair = pair;
            }
        }

        #endregion

        #region Instance Variables

        bool fillPairs = false;
        bool invert = false;

        #endregion

        #region Constructors

        public PairsRace(Competition competition, RaceDistance distance, RaceType type, System.DateTime? date = null,
             string info = "", ushort id = 0, RaceGroup group = null, PairDrawMethod drawMethod = PairDrawMethod.Random,
            bool fillPairs = true, bool invert = false) :
            base(competition, distance, type, date, info, id, group, true)
        {
            // Pairs must exist before Invert is assigned, because the Invert setter calls
            // Pairs.Invert when the value changes.
            Pairs = new Pairs(this);
            DrawMethod = drawMethod;
            Invert = invert;
            FillPairs = fillPairs;

            SeedGroups = new SeedGroups(this);
            // Whenever seed groups are auto-created, FillPairs is reset to match the method used.
            SeedGroups.AutoCreateExecuted += SeedGroups_AutoCreateExecuted;
        }
        #endregion

        #region Properties

        public Pairs Pairs { get; private set; }
        public PairDrawMethod DrawMethod { get; set; }
        public SeedGroups SeedGroups { get; private set; }
        public bool FillPairs { get => fillPairs; set => SetField(ref fillPairs, value); }

        /// <summary>
        /// Only a real change reverses the existing pairs. Setting the same value again does not
        /// flip them back.
        /// </summary>
        public bool Invert { get => invert;
            set
            {
                if (SetField(ref invert, value))
                    Pairs.Invert();
            }
        }
        #endregion

        #region Methods

        // Race implementation
        public override void ClearHeats()
        {
            Pairs.Clear();
        }

        public override RaceParticipant ParticipantAlloc(Participant participant) 
            => new PairsRaceParticipant(this, participant);

        private void SeedGroups_AutoCreateExecuted()
        {
            // FillPairs becomes true only when the auto-creation method is the enum's default
            // value.
            if (SeedGroups.AutoConfig.Method == default(SeedGroupsAutoConfig.AutoMethod))
                FillPairs = true;
            else
                FillPairs = false;
        }

        /// <summary>
        /// Counts how many pairs the draw needs. With FillPairs, 7 skaters in total need 7/2 + 7%2
        /// = 4 pairs. Without it, each group rounds up on its own: two groups of 3 need 2 + 2 = 4
        /// pairs, where filling would need only 3.
        /// </summary>
        private int AutoDrawPairsCount()
        {
            int count = 0;
            if (fillPairs)
            {
                int skaters = SeedGroups.TotalSkatersCount;
                count = skaters / 2 + skaters % 2;
            }
            else
            {
                foreach (var group in SeedGroups)
                    count += group.Skaters.Count / 2 + group.Skaters.Count % 2;
            }
            return count;
        }

        public void AutoDraw()
        {
            // Clears old pairs first. The draw then writes skaters into the empty pre-created
            // pairs by pair number.
            Pairs.Clear();

            int pairCount = AutoDrawPairsCount();
            for (int i = 0; i < pairCount; i++)
                Pairs.Add();

            // number and lane are passed by reference, so each group continues at the pair and
            // lane where the previous group finished.
            int number = 1;
            int lane = Pair.InnerLane;
            foreach (var group in SeedGroups)
                DrawGroup(group, ref number, ref lane);

            // Inversion runs last, because the draw always fills pairs from number 1 upward.
            if (Invert)
                Pairs.Invert();
        }

        /// <summary>
        /// singlePair means the group's first skater gets a pair alone. With FillPairs, only the
        /// group with Index 0 can have it, and only when the total skater count is odd. For
        /// example, groups of 3 and 4 give a total of 7, so the first group opens with a lone
        /// skater and every later pair is full. Without FillPairs, any group with an odd count gets
        /// singlePair.
        /// </summary>
        private void DrawGroup(SeedGroup group, ref int number, ref int lane)
        {
            bool singlePair = false;
            if (fillPairs && group.Index == 0)
                singlePair = SeedGroups.TotalSkatersCount % 2 != 0;
            else if (!fillPairs)
                singlePair = group.Skaters.Count % 2 != 0;

            // A DrawMethod value not handled here leaves the group undrawn.
            switch (DrawMethod)
            {
                case PairDrawMethod.Random:
                    DrawGroupRandom(group, ref number, ref lane, singlePair);
                    break;
                case PairDrawMethod.Ordered:
                    DrawGroupOrdered(group, ref number, singlePair, false);
                    break;
                case PairDrawMethod.OrderedRandom:
                    DrawGroupOrdered(group, ref number, singlePair, true);
                    break;
            }
        }

        /// <summary>
        /// Fills inner then outer lane, and advances to the next pair after the outer lane. When
        /// singlePair is set, the first skater drawn takes the inner lane alone, and the next
        /// skater starts a new pair.
        /// </summary>
        private void DrawGroupRandom(SeedGroup group, ref int number, ref int lane, bool singlePair)
        {
            int remaining = group.Skaters.Count;
            while (remaining > 0)
            {
                RaceParticipant skater = DrawSkater(group);
                remaining--;
                if (lane == Pair.InnerLane)
                {
                    Pairs[number].InnerRacer.Skater = skater;
                    if (singlePair)
                    {
                        number++;
                        singlePair = false;
                    }
                    else
                        lane = Pair.OuterLane;
                }
                else
                {
                    Pairs[number].OuterRacer.Skater = skater;
                    number++;
                    lane = Pair.InnerLane;
                }
            }
        }

        /// <summary>
        /// Draws a position from 1 to Count inclusive, and retries until it hits a skater whose
        /// Racer is null. The loop can only end while the group still has at least one skater not
        /// yet placed.
        /// </summary>
        private RaceParticipant DrawSkater(SeedGroup group)
        {
            RaceParticipant skater;
            do
            {
                skater = group.Skaters[(uint)Rand.Next(1, group.Skaters.Count + 1)];
            } while (skater.Racer != null);
            return skater;
        }

        private void DrawGroupOrdered(SeedGroup seedGroup, ref int number, bool singlePair, bool randomLane = false)
        {
            if (seedGroup.Skaters.Count <= 0)
                return;

            // Skaters are queued with the largest seed time first. In ordered draws the lane
            // argument is not used.
            var queue = new Queue<RaceParticipant>(seedGroup.Skaters.OrderByDescending(s => s.SeedTime));

            // With FillPairs, if the current pair already holds one skater from the previous
            // group, the first skater here fills its empty lane. In this mode singlePair plays no
            // part.
            if (fillPairs && !Pairs[number].IsEmpty)
            {
                // complete the pair left open by the previous group
                var skater = queue.Dequeue();
                if (Pairs[number].InnerRacer.Skater == null)
                    Pairs[number].InnerRacer.Skater = skater;
                else
                    Pairs[number].OuterRacer.Skater = skater;
                number++;
            }
            else if (!fillPairs && singlePair)
            {
                var skater = queue.Dequeue();
                if (!randomLane || CoinFlip())
                    Pairs[number].InnerRacer.Skater = skater;
                else
                    Pairs[number].OuterRacer.Skater = skater;
                number++;
            }

            while (queue.Count >= 2)
            {
                var first = queue.Dequeue();
                var second = queue.Dequeue();
                // Without randomLane, the first skater dequeued (larger seed time) takes the outer
                // lane. With randomLane, CoinFlip chooses which of the two goes inner.
                if (!randomLane || CoinFlip())
                {
                    Pairs[number].InnerRacer.Skater = second;
                    Pairs[number].OuterRacer.Skater = first;
                }
                else
                {
                    Pairs[number].InnerRacer.Skater = first;
                    Pairs[number].OuterRacer.Skater = second;
                }
                number++;
            }

            // A leftover skater is placed without advancing number. Under FillPairs, the next
            // group sees that pair as not empty and completes it.
            if (queue.Count == 1)
            {
                var skater = queue.Dequeue();
                if (!randomLane || CoinFlip())
                    Pairs[number].InnerRacer.Skater = skater;
                else
                    Pairs[number].OuterRacer.Skater = skater;
            }
        }
        #endregion
    }
}
