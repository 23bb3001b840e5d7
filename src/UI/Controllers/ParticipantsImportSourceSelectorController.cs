/*
 * Adapts the import source selector to a participants collection: it always enables skater
 * selection, always reports a race number, and turns a command parameter that is a Participant
 * into a SkaterSelected event for subscribers.
 */
namespace Vitesse.UI.Controllers
{
    using Competition.Skaters;

    internal class ParticipantsImportSourceSelectorController : ImportSourceSelectorController
    {
        public IParticipantsCollection Skaters
        {
            get { return skaters; }
            // Only the constructor assigns this; SetField raises change notification under the
            // name "Skaters".
            private set { SetField(ref skaters, value, "Skaters"); }
        }
        private IParticipantsCollection skaters;

        public delegate void SkaterSelectedHandler(Participant skater);
        public event SkaterSelectedHandler SkaterSelected;

        public ParticipantsImportSourceSelectorController(ImportSourceSelector control, IParticipantsCollection skaters)
            : base(control)
        {
            Skaters = skaters;
        }

        public override bool ShowRaceNumber
        {
            get { return true; }
        }

        protected override bool SkaterSelected_CanExecute(object p)
        {
            return true;
        }

        protected override void SkaterSelected_Execute(object p)
        {
            // Any parameter that is not a Participant is ignored, so no event fires for it.
            Participant skater = p as Participant;
            if (skater != null)
                OnSkaterSelected(skater);
        }

        private void OnSkaterSelected(Participant skater)
        {
            if (SkaterSelected != null)
                SkaterSelected(skater);
        }
    }
}
