/*
 * Ways to draw a mass start, by seed time or at random, with display text.
 */
using System.ComponentModel;

namespace Vitesse.Competition.Races.MassStart
{
    public enum MassStartDrawMethod
    {
        [Description("Seed Time")]
        SeedTime = 0,
        [Description("Random")]
        Random = 1
    }
}
