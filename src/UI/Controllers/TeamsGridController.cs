/*
 * Backs a TeamsGrid for a team race: it shows the team count and numbering start, adds and removes
 * teams, puts participants into team slots, and runs renumbering and automatic naming through
 * relay commands. It listens to the race's Teams collection so the count and number-start labels
 * refresh when teams change elsewhere. Drag payloads and a PairTeam event let the hosting view
 * handle pairing a team with an opponent.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Competition.Skaters;

namespace Vitesse.UI.Controllers
{
  class TeamsGridController : UIController<TeamsGrid>
  {
    #region READ ONLY PROPERTIES

    /// <summary>
    /// Race instance
    /// </summary>
    public TeamRace Race { get; private set; }

    private bool HaveClubs { get; set; }

    #endregion

    #region CONSTRUCTOR

    public TeamsGridController(TeamsGrid control, TeamRace race)
      : base(control)
    {
      Race = race;
      // Sampled once here, so club availability for NameByClubCommand does not follow later
      // changes to the participants.
      HaveClubs = race.Participants.HaveClubs;

      Race.Teams.CollectionChanged += Teams_CollectionChanged;
      Race.Teams.PropertyChanged += Teams_PropertyChanged;

      CommandsBind();
    }



    #endregion

    #region TEAMS CONTROLS

    /// <summary>
    /// Get, set where teams numbering starts.
    /// </summary>
    public uint TeamNumberStart
    {
      get { return Race.Teams.NumberStart; }

      set
      {
        // No notification is raised here; TeamNumberStart is refreshed when Teams raises
        // PropertyChanged for "NumberStart".
        if (Race.Teams.NumberStart != value)
          Race.Teams.NumberStart = value;
      }
    }

    /// <summary>
    /// Text for team count label.
    /// </summary>
    public string TeamsCount
    {
      get
      {
        int count = Race.Teams.Count;
        // No teams gives an empty label; 1 gives "1 team" and 3 gives "3 teams".
        string legend = "";

        if (count == 1)
          legend = "1 team";
        else if (count > 1)
          legend = count.ToString() + " teams";

        return legend;
      }
    }

    /// <summary>
    /// Add new team.
    /// </summary>
    private void Add()
    {
      // NumberAssign(NumberUnassigned) picks the team number. The empty string leaves the team
      // unnamed until the user or an auto-name command sets one.
      Race.Teams.Add(new Team(Race,
                              Race.Teams.NumberAssign(Teams.NumberUnassigned),
                              ""));
    }

    /// <summary>
    /// Remove selected teams.
    /// </summary>
    private void Remove()
    {
      // The selection can mix whole teams and skater slots. Selected slots are emptied by clearing
      // their Skater rather than removed, and the selected teams are then removed in a single
      // call.
      List<Team> teams = new List<Team>();
      List<TeamSkater> skaters = new List<TeamSkater>();

      foreach (object i in Control.SelectedItems)
      {
        if (i is Team)
          teams.Add((Team)i);
        else if (i is TeamSkater)
          skaters.Add((TeamSkater)i);
      }

      if (skaters.Count > 0)
      {
        foreach (TeamSkater i in skaters)
          i.Skater = null;
      }

      if (teams.Count > 0)
        Race.Teams.Remove(teams);
    }



    #endregion

    #region DRAGGING

    // Currently only team entries, i.e. teams and skaters, can be
    // dragged in grid.

    public Tuple<string, object> IsDraggable(object item)
    {
      // Payloads are tagged with a format key. A team travels as "vitesseTeam", while a filled
      // slot travels as its participant under "vitesseRaceParticipant". Empty slots and any other
      // item return null and cannot be dragged.
      if (item is Team)
        return new Tuple<string, object>("vitesseTeam", item);

      if (item is TeamSkater)
      {
        TeamSkater skater = (TeamSkater)item;

        if (skater.Skater != null)
          return new Tuple<string, object>("vitesseRaceParticipant", skater.Skater);
      }

      return null;
    }

    public delegate void PairTeamHandler(Team team);

    public event PairTeamHandler PairTeam;

    /// <summary>
    /// Raised by TeamSelectedCommand; does nothing when no handler is attached.
    /// </summary>
    private void OnPairTeam(Team team)
    {
      if (PairTeam != null)
        PairTeam(team);
    }


    
    #endregion

    #region EVENT HANDLERS

    private void Teams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      OnPropertyChanged("TeamsCount");
    }

    private void Teams_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("NumberStart"))
        OnPropertyChanged("TeamNumberStart");
    }

    # endregion

    # region NUMBER COLUMN EDITING

    /// <summary>
    /// Used when a team's number cell is edited. The number is allowed if it is free or already
    /// belongs to this team; otherwise a stop message names the team holding it. Items that are not
    /// teams are always refused.
    /// </summary>
    public bool RenumberAllowed(object dataItem, uint newValue)
    {
      bool allowed = false;
      Team item = dataItem as Team;

      if (item != null)
      {
        Team conflict = Race.Teams[newValue];

        if (conflict == null
            || conflict == item)
          allowed = true;
        else
          MessageBox.Show("Number " + newValue.ToString() + " already assigned to " + conflict.DisplayName,
                          "Team Number", MessageBoxButton.OK, MessageBoxImage.Stop);
      }

      return allowed;
    }

    #endregion

    #region COMMANDS

    /// <summary>
    /// Add team command.
    /// </summary>
    public RelayCommand AddCommand { get; private set; }

    /// <summary>
    /// Remove team(s) command.
    /// </summary>
    public RelayCommand RemoveCommand { get; private set; }

    /// <summary>
    /// Pair team with opponent
    /// </summary>
    public RelayCommand TeamSelectedCommand { get; private set; }

    /// <summary>
    /// Add participant to unpaired team skater.
    /// </summary>
    public RelayCommand AddSkaterCommand { get; private set; }

    /// <summary>
    /// Renumber teams.
    /// </summary>
    public RelayCommand RenumberCommand { get; private set; }

    public RelayCommand NameByNumberCommand { get; private set; }

    public RelayCommand NameByCountryCommand { get; private set; }

    public RelayCommand NameByClubCommand { get; private set; }

    private void CommandsBind()
    {
      AddCommand = new RelayCommand(Add_Execute);

      RemoveCommand = new RelayCommand(Remove_Execute);

      TeamSelectedCommand = new RelayCommand(TeamSelected_Execute,
                                             TeamSelected_CanExecute);

      AddSkaterCommand = new RelayCommand(AddSkater_Execute,
                                          AddSkater_CanExecute);

      // Renumbering and both auto-name commands need at least one team; naming by club also needs
      // HaveClubs.
      RenumberCommand = new RelayCommand(Renumber_Execute, NameOrRenumber_CanExecute);
      NameByNumberCommand = new RelayCommand(NameByNumber_Execute, NameOrRenumber_CanExecute);
      NameByCountryCommand = new RelayCommand(NameByCountry_Execute, NameOrRenumber_CanExecute);
      NameByClubCommand = new RelayCommand(NameByClub_Execute, NameByClub_CanExecute);
    }

    private void Add_Execute(object p)
    {
      Add();
    }

    private void Remove_Execute(object p)
    {
      Remove();
    }

    private void TeamSelected_Execute(object p)
    {
      OnPairTeam((Team)p);
    }

    private bool TeamSelected_CanExecute(object p)
    {
      return (p is Team);
    }

    /// <summary>
    /// The parameter is a pair of drop target and participant. Dropping on a team fills its first
    /// empty slot; dropping on a slot replaces whoever is in it. A null slot leaves the team
    /// unchanged.
    /// </summary>
    private void AddSkater_Execute(object p)
    {
      Tuple<object, object> t = p as Tuple<object, object>;

      if (t != null)
      {
        TeamRaceParticipant participant = t.Item2 as TeamRaceParticipant;
        TeamSkater skater = null;

        if (t.Item1 is Team)
          skater = ((Team)t.Item1).Skaters.FirstEmpty();
        else
          skater = (TeamSkater)t.Item1;

        if (skater != null)
          skater.Skater = participant;
      }
    }

    private bool AddSkater_CanExecute(object p)
    {
      Tuple<object, object> t = p as Tuple<object, object>;
      // Mirrors what AddSkater_Execute relies on. Item1 must be a Team or TeamSkater, since
      // Execute casts any non-team target to TeamSkater, and Item2 must be a TeamRaceParticipant.
      return (t != null
              && (t.Item1 is Team || t.Item1 is TeamSkater)
              && t.Item2 is TeamRaceParticipant);
    }

    private bool NameOrRenumber_CanExecute(object p)
    {
      return Race.Teams.Count > 0;
    }

    private void Renumber_Execute(object p)
    {
      Race.Teams.Renumber();
    }

    private void NameByNumber_Execute(object p)
    {
      Race.Teams.AutoNameByNumber();
    }

    private void NameByCountry_Execute(object p)
    {
      Race.Teams.AutoNameByCountry();
    }

    private bool NameByClub_CanExecute(object p)
    {
      return NameOrRenumber_CanExecute(p) && HaveClubs;
    }

    private void NameByClub_Execute(object p)
    {
      Race.Teams.AutoNameByClub();
    }

    #endregion
  }

}
