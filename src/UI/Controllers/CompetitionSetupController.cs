/*
 * Builds the competition setup screen from three child controllers (info, participants and races),
 * each bound to its own sub-control, and keeps all three pointed at the same competition.
 */
using Vitesse.Competition;
using vt = Vitesse;

namespace Vitesse.UI.Controllers
{
  class CompetitionSetupController : UIController<CompetitionSetup>
  {
    #region PRIVATE MEMBERS

    private vt::Competition.Competition competition = null;

    public CompetitionInfoController InfoController { get; private set; }

    public ParticipantsSetupController ParticipantsController { get; private set; }

    public RacesSetupController RacesController { get; private set; }

    #endregion

    #region CONSTRUCTOR

    public CompetitionSetupController(CompetitionSetup control, vt::Competition.Competition competition) : base(control)
    {
      // InfoController is still null here, so the setter skips propagation; each child instead
      // receives the competition through its constructor.
      Competition = competition;
      InfoController = new CompetitionInfoController(Control.Info, competition);
      ParticipantsController = new ParticipantsSetupController(Control.Participants, competition);
      RacesController = new RacesSetupController(Control.Races, competition);
    }

    #endregion

    #region OBSERVED PROPERTIES

    public vt::Competition.Competition Competition
    {
      get { return competition; }

      set
      {
        // Only InfoController is tested because the constructor creates all three children
        // together, so later assignments find all of them set.
        if (SetField<vt::Competition.Competition>(ref competition, value)
            && InfoController != null)
        {
          InfoController.Competition = competition;
          ParticipantsController.Competition = competition;
          RacesController.Competition = competition;
        }
      }
    }

    #endregion
  }

}
