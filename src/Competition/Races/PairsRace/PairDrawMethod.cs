/*
 * Choices for drawing pairs, random, ordered or ordered-random, each with display text.
 */
using System.ComponentModel;

namespace Vitesse.Competition.Races.PairsRace
{
    public enum PairDrawMethod
    {
        [Description("Random")]
        Random = 0,
        [Description("Ordered")]
        Ordered = 1,
        [Description("OrderedRandom")]
        OrderedRandom = 2
    }
}
