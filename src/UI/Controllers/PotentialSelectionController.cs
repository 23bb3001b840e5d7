/*
 * Backs a potential-match selection window. The non-generic base exposes the candidates as
 * ISkaterMatch and binds SkaterSelectedCommand to virtual handlers that refuse every parameter.
 * The generic subclass accepts only TMatch items and stores the chosen one in Selected, which the
 * caller reads after the dialog returns.
 */
using System.Collections.Generic;

namespace Vitesse.UI.Controllers
{
    using Competition.Skaters;
    using Data.Skaters;

    internal abstract class PotentialSelectionController : UIController<PotentialSelection>
    {
        public RelayCommand SkaterSelectedCommand { get; private set; }
        
        public PotentialSelectionController(PotentialSelection control)
            : base(control)
        {
            // The command is created in the constructor, so it exists before the view binds to it,
            // and it calls the virtual handlers, so subclass overrides take effect.
            CommandsBind();
        }
        public abstract IEnumerable<ISkaterMatch> Potential { get; }

        public virtual bool SkaterSelected_CanExecute(object p)
        {
            return false;
        }
        public virtual void SkaterSelected_Execute(object p)
        {
        }
        private void CommandsBind()
        {
            SkaterSelectedCommand = new RelayCommand(SkaterSelected_Execute, SkaterSelected_CanExecute);
        }
    }

    internal class PotentialSelectionController<TMatch> : PotentialSelectionController
        where TMatch: class, ISkaterMatch
    {
        public TMatch Selected { get; private set; }
        private IEnumerable<TMatch> PotentialMatches { get; set; }

        public PotentialSelectionController(PotentialSelection control, IEnumerable<TMatch> potential)
            : base(control)
        {
            PotentialMatches = potential;
        }

        public override IEnumerable<ISkaterMatch> Potential
        {
            // IEnumerable is covariant, so the TMatch sequence is returned directly as
            // ISkaterMatch.
            get { return PotentialMatches; }
        }

        public override bool SkaterSelected_CanExecute(object p)
	    {
		    // Any parameter that is not a TMatch keeps the command disabled, which also protects
		    // the cast in SkaterSelected_Execute.
		    return p is TMatch;
	    }

        public override void SkaterSelected_Execute(object p)
	    {
            Selected = (TMatch)p;
	    }
    }
}
