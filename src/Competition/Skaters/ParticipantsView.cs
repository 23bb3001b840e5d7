/*
 * Presents the participants of one sex as a list that mirrors the shared collection. The list is
 * filled sorted by Info.Name and then by country, and afterwards follows the collection's events.
 * Additions go to the end, removals report their former position, and any other action rebuilds
 * the sorted list. Participants.Renumber walks this order when it hands out race numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Vitesse.Competition.Skaters
{
    internal class ParticipantsView : IParticipantsCollection
    {
        private List<Participant> view;

        private Participants Participants { get; set; }
        public bool Male { get; private set; }

        public ParticipantsView(Participants participants, bool male)
        {
            Participants = participants;

            Participants.CollectionChanged += Participants_CollectionChanged;

            Male = male;

            view = new List<Participant>();

            BuildView();
        }

        /// <summary>
        /// Sex is the only filter criterion.
        /// </summary>
        private bool FilterMatch(Participant p)
        {
            return p.Male == Male;
        }

        /// <summary>
        /// Each rebuild ends with a Reset event, including during construction, when no handler can
        /// be attached yet.
        /// </summary>
        private void BuildView()
        {
            view.Clear();

            foreach (Participant participant in Participants.Where(p => FilterMatch(p)).OrderBy(p => p.Info.Name).ThenBy(p => p.Info.Country))
            {
                view.Add(participant);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int Count { get => view.Count; }

        /// <summary>
        /// True when at least one entrant of this view has a non-blank club.
        /// </summary>
        public bool HaveClubs => view.Where(p => !string.IsNullOrWhiteSpace(p.Info.Club)).Select(p => p.Info.Club).Count() > 0;

        private void CollectionChangedReset()
        {
            BuildView();
        }

        /// <summary>
        /// Participants of the other sex and ones already listed are skipped. A new entrant is
        /// appended rather than placed in sorted position, until the next rebuild.
        /// </summary>
        private void CollectionChangedAdd(IList newItems)
        {
            foreach(object o in newItems)
            {
                if(o is Participant participant)
                {
                    if (!view.Contains(participant) && FilterMatch(participant))
                    {
                        view.Add(participant);
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, participant));
                    }
                }
            }
        }

        /// <summary>
        /// The index is read before removal so the Remove event names the slot the entrant held in
        /// this view.
        /// </summary>
        private void CollectionChangedRemove(IList oldItems)
        {
            foreach (object o in oldItems)
            {
                if (o is Participant participant)
                {
                    if (view.Contains(participant))
                    {
                        int indexOf = IndexOf(participant);
                        view.Remove(participant);
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, participant, indexOf));
                    }
                }
            }
        }

        private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    CollectionChangedAdd(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    CollectionChangedRemove(e.OldItems);
                    break;
                // Reset, and every action without its own case such as Replace or Move, rebuilds
                // the whole view.
                case NotifyCollectionChangedAction.Reset:
                default:
                    CollectionChangedReset();
                    break;
            }
        }

        //////////// NotifyCollectionChanged - INotifyCollectionChanged - On Collection Changed //////////////////////
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public IEnumerator<Participant> GetEnumerator()
        {
            return view.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorT();
        }

        private IEnumerator GetEnumeratorT()
        {
            return GetEnumerator();
        }

        private int IndexOf(Participant t)
        {
            return view.IndexOf(t);
        }
    }
}
