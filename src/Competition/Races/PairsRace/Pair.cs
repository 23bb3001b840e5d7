/*
 * A heat with two lanes. The constructor creates one racer per lane and adds both to the inherited
 * Racers list, inner lane first. Quad marks whether this pair is linked with the next pair
 * (QuadPair1) or with the previous one (QuadPair2).
 */
using Newtonsoft.Json;
using Vitesse.Competition.Skaters;
using Vitesse.Data;

namespace Vitesse.Competition.Races.PairsRace
{
    class Pair : Heat
    {
        #region Constants

        public const int InnerLane = 1;
        public const int OuterLane = 2;

        public enum QuadFlag { None, QuadPair1, QuadPair2 };

        #endregion

        #region Instance Variables

        QuadFlag quad;

        #endregion

        #region Constructors

        public Pair(PairsRace race, int number = 0, Heat.Flags flag = Heat.Flags.None, 
            QuadFlag quad = QuadFlag.None) : base(race, number, flag)
        {
            InnerRacer = new Racer(this, InnerLane);
            Racers.Add(InnerRacer);
            OuterRacer = new Racer(this, OuterLane);
            Racers.Add(OuterRacer);
            Quad = quad;
        }
        #endregion

        #region properties

        public Racer InnerRacer { get; private set; }
        public Racer OuterRacer { get; private set; }
        public QuadFlag Quad { get => quad; set => SetField(ref quad, value); }

        #endregion

        #region Methods

        /// <summary>
        /// True only when neither lane has a skater. Pairs.ClearEmpty and the ordered draw both
        /// test this.
        /// </summary>
        public bool IsEmpty {
            get
            {
                return InnerRacer.Skater == null && OuterRacer.Skater == null;
            }
        }
        /// <summary>
        /// Any lane number other than InnerLane, such as 0 or 3, returns the outer racer.
        /// </summary>
        public Racer Lane(int lane)
        {
            return lane == InnerLane ? InnerRacer : OuterRacer;
        }
        #endregion
    }
}
