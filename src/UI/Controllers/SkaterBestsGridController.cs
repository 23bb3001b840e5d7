/*
 * Holds what the skater bests grid binds to: one skater's bests, the sex flag and IsEditable,
 * which is the inverse of isReadOnly, so the grid is editable unless asked otherwise.
 */
using Vitesse.Data;
using Vitesse.Data.Skaters;

namespace Vitesse.UI.Controllers
{
    class SkaterBestsGridController : UIController<SkaterBestsGrid>
    {
        public SkaterBests Bests { get; private set; }

        public bool Male { get; private set; }

        public bool IsEditable { get; private set; }

        public SkaterBestsGridController(SkaterBestsGrid control, SkaterBests bests, bool male, bool isReadOnly=false) : base(control)
        {
            Male = male; Bests = bests;

            IsEditable = !isReadOnly;

            if (bests != null)
            foreach (RaceDistance distance in RaceDistance.StandardMetricDistances)
            {
                var b = bests[distance];
            }
        }
    }
}
