/*
 * Enums whose Description attributes give display text: a No/Yes/Always override choice, and how
 * an imported skater's age is written, as an age class or a date.
 */
using System.ComponentModel;

namespace Vitesse.Competition
{
    enum SsrcOverride
    {
        [Description("No")]
        No = 0,
        [Description("Yes")]
        Yes = 1,
        [Description("Always")]
        Always = 2,
    }
}

namespace Vitesse.Competition.Skaters
{
    public enum ImportedAgeType
    {
        [Description("Age Class")]
        AgeClass,
        /// <summary>
        /// The three date choices differ only in the order of year, month and day fields.
        /// </summary>
        [Description("Year-Month-Day")]
        DoBYMD,
        [Description("Month-Day-Year")]
        DoBMDY,
        [Description("Day-Month-Year")]
        DoBDMY
    }
}
