/*
 * Exposes the shared skater list as a bindable view for choosing where skaters are imported from,
 * and turns the base class's skater-selected command into a typed SkaterSelected event. The view
 * is built once in the constructor over the SkaterList singleton, Male passes straight through to
 * that view, and executing the command with a SkaterListEntry is what notifies subscribers.
 */
using System;


using Vitesse.Data.Skaters;

namespace Vitesse.UI.Controllers
{
    internal class AllSkatersImportSourceSelectorController : ImportSourceSelectorController
    {
        public delegate void SkaterSelectedHandler(SkaterListEntry skater);
        public event SkaterSelectedHandler SkaterSelected;

        public AllSkatersImportSourceSelectorController(ImportSourceSelector control)
            : base(control)
        {
            this.Skaters = new SkaterListView(SkaterList.GetInstance(), null, true);
        }

        private SkaterListView skaters;
        public SkaterListView Skaters
        {
            get { return this.skaters; }
            // SetField lets the base controller raise a change notification, though the view is
            // only assigned once, in the constructor.
            private set { this.SetField(ref this.skaters, value); }
        }

        public bool? Male
        {
            get { return this.Skaters.Male; }
            set { this.Skaters.Male = value; }
        }

        /// <summary>
        /// The command is enabled for any parameter; filtering out unusable arguments happens in
        /// SkaterSelected_Execute instead.
        /// </summary>
        protected override bool SkaterSelected_CanExecute(Object p)
        {
            return true;
        }

        /// <summary>
        /// A parameter that is not a SkaterListEntry, including null, is ignored without raising
        /// the event.
        /// </summary>
        protected override void SkaterSelected_Execute(Object p)
        {
            SkaterListEntry e = p as SkaterListEntry;
            if (e != null)
            {
                this.OnSkaterSelected(e);
            }
        }

        private void OnSkaterSelected(SkaterListEntry skater)
        {
            if (this.SkaterSelected != null)
            {
                this.SkaterSelected(skater);
            }
        }
    }
}
