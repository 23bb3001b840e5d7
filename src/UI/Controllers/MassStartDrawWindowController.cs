/*
 * Window-level controller for a mass-start draw. It keeps the race and builds a
 * MassStartDrawGridController for the window's Draw element, and has no other behaviour.
 */
using Vitesse.UI;
using Vitesse.Competition.Races.MassStart;

namespace Vitesse.UI.Controllers {
  class MassStartDrawWindowController : UIController<MassStartDrawWindow> {
    public MassStartRace Race { get; private set; }
    public MassStartDrawGridController DrawController { get; private set; }
    public MassStartDrawWindowController(MassStartDrawWindow control, MassStartRace race) :
      base(control) {
      Race = race;

      DrawController = new MassStartDrawGridController(Control.Draw,race);
    }
  }
}
