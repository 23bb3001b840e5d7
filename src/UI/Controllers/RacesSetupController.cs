/*
 * Composes the races grid and the race groups grid for one competition, handing the groups
 * controller the races controller. When a different competition is assigned, it passes that
 * competition's Races and RaceGroups on to both child controllers.
 */
using Vitesse.Competition;
using Vitesse.Competition.Races;

namespace Vitesse.UI.Controllers
{
    class RacesSetupController : UIController<RacesSetup>
    {
        Competition.Competition competition;

        public RacesGridController RacesController { get; private set; }
        public RaceGroupsGridController GroupsController { get; private set; }

        public RacesSetupController(RacesSetup control, Competition.Competition competition) : base(control)
        {
            // Set before the child controllers exist, so the setter's null checks skip the
            // hand-off; the children get their collections from their constructors instead.
            Competition = competition;

            RacesController = new RacesGridController(Control.Races, Races);
            GroupsController = new RaceGroupsGridController(Control.RaceGroups, Groups, RacesController);
        }

        #region notification properties

        public Competition.Competition Competition
        {
            get { return competition; }
            set
            {
                if (SetField(ref competition, value))
                {
                    if (RacesController != null)
                        RacesController.Races = Races;
                    if (GroupsController != null)
                        GroupsController.Groups = Groups;
                }
            }
        }

        /// <summary>
        /// Null when there is no competition.
        /// </summary>
        Races Races
        { get { return (competition != null ? competition.Races : null); } }

        RaceGroups Groups
        { get { return (competition != null ? competition.RaceGroups : null); } }

        #endregion //notification properties
    }
}
