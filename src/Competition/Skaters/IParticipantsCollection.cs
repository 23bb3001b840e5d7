/*
 * Observable participant collection that can be matched against by race number, and that also
 * exposes a HaveClubs flag.
 */
using Vitesse.Data.Countries;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Vitesse.Competition.Skaters
{
    interface IParticipantsCollection : IEnumerable<Participant>, INotifyCollectionChanged, ISkaterMatchListNum<Participant>
    {
        bool HaveClubs { get; }
    }
}
