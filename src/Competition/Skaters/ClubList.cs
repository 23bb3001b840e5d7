/*
 * Gathers the distinct, non-blank club names of a competition's participants into a set, and lets
 * callers count and enumerate them. The set is filled once in the constructor, so participants
 * added or edited later are not reflected until a new list is built.
 */
using System.Collections.Generic;
using System.Linq;

namespace Vitesse.Competition.Skaters
{
    class ClubList : IEnumerable<string>
    {
        public static int MaxClubLen = 10;

        private HashSet<string> Clubs { get; set; }

        public Competition Competition { get; private set; }

        public ClubList( Competition competition)
        {
            Competition = competition;
            // Blank or whitespace-only clubs are skipped. The hash set keeps each club once,
            // compared by default string equality, so names differing only in case are kept apart.
            Clubs = new HashSet<string>( Competition.Participants.Where(p => !string.IsNullOrWhiteSpace(p.Info.Club)).Select(p => p.Info.Club).Distinct());
        }

        public int Count { get { return Clubs.Count; } }

        public IEnumerator<string> GetEnumerator()
        {
            return Clubs.GetEnumerator();
        }

        private System.Collections.IEnumerator GetEnumeratorT()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorT();
        }
    }
}
