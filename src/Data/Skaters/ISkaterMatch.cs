using System;

namespace Vitesse.Data.Skaters
{
    /// <summary>
    /// The fields used to match an imported skater against known skaters.
    /// </summary>
    interface ISkaterMatch
    {
        string FamilyName { get; }
        string GivenName { get; }
        string Name { get; }
        string IOC { get; }
        bool Male { get; }
        DateTime? DateOfBirth { get; }
        string AgeClass { get; }
    }

    /// <summary>
    /// A list of skaters that imported skaters are matched against.
    /// </summary>
    interface ISkaterMatchList<TMatch> : System.Collections.Generic.IEnumerable<TMatch> where TMatch : ISkaterMatch
    {
    }
}

namespace Vitesse.Competition.Skaters
{
    /// <summary>
    /// Adds a race number to the fields used for matching.
    /// </summary>
    interface ISkaterMatchNum : Vitesse.Data.Skaters.ISkaterMatch
    {
        uint RaceNumber { get; }
    }

    /// <summary>
    /// A list of skaters that imported skaters are matched against, also by race number.
    /// </summary>
    interface ISkaterMatchListNum<TMatch> : Vitesse.Data.Skaters.ISkaterMatchList<TMatch> where TMatch : ISkaterMatchNum
    {
    }
}
