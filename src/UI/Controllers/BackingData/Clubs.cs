/*
 * Wraps a competition's clubs for a club-renaming view. Clubs makes one Club per name from
 * ClubList, in name order, and each Club collects, when it is built, the participants whose club
 * equals that name. Editing Name only raises PropertyChanged; participants change only when
 * SkatersUpdate runs, either on one Club or on Clubs for all of them. The skater list is fixed at
 * construction, so later changes to participants are not followed.
 */
using System.Linq;
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Vitesse.Competition.Skaters;
using vt = Vitesse;

namespace Vitesse.UI.Controllers.BackingData
{
  /// <summary>
  /// Club wrapper class, for use with ClubsView. Clients
  /// edit club name, see updates when changes saved to skaters.
  /// </summary>

  class Club : INotifyPropertyChanged
  {
    #region PRIVATE MEMBERS

    private string name;

    /// <summary>
    /// Unchanged after construction; SkatersUpdate compares against it, so a name that is edited
    /// and then set back writes nothing.
    /// </summary>
    private string origName;

    List<vt::Competition.Skaters.Participant> skaters;

    #endregion

    #region CONSTRUCTOR

    public Club(string name, vt::Competition.Competition competition)
    {
      Name = name;
      OrigName = name;

      // Exact, case-sensitive match on the club name; skaters are ordered by name, then country.
      skaters = (from participant in competition.Participants
                 where participant.Info.Club == name
                 orderby participant.Info.Name, participant.Info.Country
                 select participant).ToList();
    }

    #endregion

    #region READ-WRITE PROPERTIES

    /// <summary>
    /// Name of club.
    /// </summary>
    public string Name
    {
      get { return name; }
      set { SetField<string>(ref name, value); }
    }

    /// <summary>
    /// Original name of club. This is club instance's unique key.
    /// </summary>
    public string OrigName
    {
      get { return origName; }
      private set { origName = value; }
    }

    #endregion

    #region READ-ONLY PROPERTIES

    /// <summary>
    /// Program participants having this club.
    /// </summary>
    public IEnumerable<vt::Competition.Skaters.Participant> Skaters
    {
      get { return skaters; }
    }

    #endregion

    #region METHODS

    public void SkatersUpdate()
    {
      // Example: 'Ice A' renamed to 'Ice B' writes 'Ice B' into each collected participant;
      // OrigName stays 'Ice A', so a second call writes the same name again.
      if (name != origName)
        foreach (vt::Competition.Skaters.Participant i in skaters)
          i.Info.Club = name;
    }

    #endregion

    #region OBSERVED PROPERTIES

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      // An equal value raises no event and returns false.
      if (!EqualityComparer<T>.Default.Equals(field, value))
      {
        field = value;
        OnPropertyChanged(propertyName);
        return true;
      }

      return false;
    }

    #endregion
  }

  /// <summary>
  /// Club collection adapter class, for use with CLubsViews.
  /// </summary>

  class Clubs : IEnumerable<Club>
  {
    private List<Club> clubs = new List<Club>();

    public Clubs(vt::Competition.Competition competition)
    {
      // Sorted with the default string comparer, which is culture-sensitive.
      foreach (string i in new vt::Competition.Skaters.ClubList(competition).OrderBy<string, string>(c => c))
        clubs.Add(new Club(i, competition));
    }


    public void SkatersUpdate()
    {
      foreach (Club i in clubs)
        i.SkatersUpdate();
    }

    #region IEnumerable

    public IEnumerator<Club> GetEnumerator()
    {
      return clubs.GetEnumerator();
    }

    System.Collections.IEnumerator GetEnumeratorT()
    {
      return this.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumeratorT();
    }

    #endregion
  }
}
