/*
 * Drives the draw window for a pairs race. It creates two child controllers over the same race,
 * one for the seed groups grid and one for the pairs grid. When the seed groups grid raises
 * PairSkater, that skater is added to the pairs grid. The showPairs argument picks which view the
 * window opens on.
 */
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races;
using Vitesse.UI;

namespace Vitesse.UI.Controllers
{
    internal class DrawWindowController : UIController<DrawWindow>
    {
        public PairsRace Race { get; private set; }
        public SeedGroupsGridController SeedGroupsController { get; private set; }
        public PairsGridController PairsController { get; private set; }

        public DrawWindowController(DrawWindow control, PairsRace race, bool showPairs = false)
            : base(control)
        {
            this.Race = race;

            this.SeedGroupsController = new SeedGroupsGridController(this.Control.SeedGroups, race);
            this.PairsController = new PairsGridController(this.Control.Pairs, race);

            // Subscribing here is what links the two grids; without it, pairing a skater from the
            // groups never reaches the pairs list.
            this.SeedGroupsController.PairSkater += new SeedGroupsGridController.PairSkaterHandler(this.SeedGroups_PairSkater);
            if (showPairs)
            {
                control.ShowPairs();
            }
            else
            {
                control.ShowGroups();
            }
        }

        private void SeedGroups_PairSkater(RaceParticipant skater)
        {
            this.PairsController.SkaterAdd(skater);
        }
    }
}
