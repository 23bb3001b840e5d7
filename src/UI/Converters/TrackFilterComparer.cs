/*
 * Sorts track filter entries, given as boxed UInt16 track ids. Id 0 goes before every other id,
 * and all other ids are ordered by their track's Location in the TrackList singleton.
 */
using System;
using System.Collections;


using Vitesse.Data.Tracks;

namespace Vitesse.UI.Converters
{
    internal class TrackFilterComparer : IComparer
    {
        public int Compare(object o1, object o2)
        {
            // An unboxing cast, so both objects must be boxed UInt16 values or the cast throws.
            ushort id1 = (UInt16)o1;
            ushort id2 = (UInt16)o2;

            if (id1 == 0) // all entry
            {
                return -1;
            }

            if (id2 == 0) // all entry
            {
                return 1;
            }

            TrackList list = TrackList.GetInstance();

            // Each id must be a key in the TrackList, because this indexes the list directly.
            return list[id1].Location.CompareTo(list[id2].Location);
        }
    }
}
