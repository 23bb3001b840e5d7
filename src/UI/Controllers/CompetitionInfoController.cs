/*
 * Binds a competition's editable settings (track, default seeding groups, pairing inversion and
 * the seed-time track filter) to a CompetitionInfo control. Each property reads from or writes
 * into the current Competition and raises change notifications so the bound view refreshes.
 * Assigning a new Competition re-announces every dependent property. The track filter is edited
 * through a modal TrackFilterWindow that writes straight into the competition's filter.
 */
using System.Windows;
using Vitesse.Competition;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.UI.VModels;
using vt = Vitesse;

namespace Vitesse.UI.Controllers
{
  class CompetitionInfoController : UIController<CompetitionInfo>
  {
    #region PRIVATE MEMBERS

    /// <summary>
    /// Backing field for Competition; start null so the first assignment in the constructor
    /// registers as a change.
    /// </summary>
    vt::Competition.Competition competition = null;

    TrackListView tracks;

    private bool showTrackLocation = true;

    #endregion

    #region CONSTRUCTOR

    public CompetitionInfoController(CompetitionInfo control, vt::Competition.Competition competition)
      : base(control)
    {
      Competition = competition;

      // The track list feeds the track selector through an ItemsProviderSource built on its
      // "Location" and "Id" members.
      tracks = new TrackListView(true);
      Control.TrackItemsSource = new ItemsProviderSource(tracks, "Location", "Id");

      CommandsBind();
    }

    #endregion
    
    #region READ-WRITE PROPERTIES

    /// <summary>
    /// Competition to edit info for.
    /// </summary>
    public vt::Competition.Competition Competition
    {
      get { return competition; }

      set
      {
        // SetField returns true only when the reference actually changes. A null competition still
        // raises Competition, but skips the dependent notifications because each getter then falls
        // back to a default.
        if (SetField<vt::Competition.Competition>(ref competition, value)
            && competition != null)
        {
          // Location is shown when the track is the catch-all other track, or its id is not in the
          // track list, so an unlisted track still gets a readable label.
          ushort id = competition.Track.Id;
          
          // Determine if track selector should display location name along with track.
          if (id == tracks.OtherTrack.Id
              || tracks[id] == null)
            ShowTrackLocation = true;
          else
            ShowTrackLocation = false;

          // These properties all read through Competition, so they are re-announced after a switch
          // to the new competition's values.
          OnPropertyChanged("TrackID");
          OnPropertyChanged("DefaultGroupSize");
          OnPropertyChanged("DefaultGroupCount");
          OnPropertyChanged("DefaultGroupMethod");
          OnPropertyChanged("DefaultPairsInvert");
          OnPropertyChanged("TrackFilterSet");
        }
      }
    }

    /// <summary>
    /// Selected track for the competition.
    /// </summary>
    public ushort TrackID
    {
      get { return (Competition != null) ? Competition.Track.Id : (ushort)0; }

      set
      {
        // Nothing happens without a competition or when the same id is picked again, so repeated
        // selections raise no notification.
        if (Competition != null
            && Competition.Track.Id != value)
        {
          CompetitionTrack competitionTrack;

          // An id of 0 builds the track from 0 instead of a track list entry and turns location
          // display on. Any other id is looked up in tracks and hides the location.
          if (value == 0)
          {
            competitionTrack = new CompetitionTrack(0, null, null, null);
            ShowTrackLocation = true;
          }
          else
          {
            competitionTrack = new CompetitionTrack(tracks[value], null, null, null);
            ShowTrackLocation = false;
          }

          Competition.Track = competitionTrack;

          OnPropertyChanged("TrackID");
        }
      }
    }

    /// <summary>
    /// Show or hide track location in track selector.
    /// </summary>
    public bool ShowTrackLocation
    {
      get { return showTrackLocation; }
      set { SetField<bool>(ref showTrackLocation, value); }
    }

    /// <summary>
    /// Default number of skaters per group.
    /// </summary>
    public byte DefaultGroupSize
    {
      // Without a competition the selector shows 4.
      get { return (Competition != null) ? (byte)Competition.DefaultSeedGroupsConfig.Size : (byte)4; }

      // Examples: 0 or 1 becomes 2, 5 becomes 6 (odd is 1), and 4 stays 4.
      set
      {
        // Even group size only, minimize empty lane slots in events with more than two lanes per group.
        if (value < 2)
          value = 2;
        else
        {
          int odd = value % 2;
          if (odd != 0)
            value += (byte)odd;
        }

        // Unlike the getters, the setters here read Competition without a null check, so they
        // assume a competition is set.
        if (Competition.DefaultSeedGroupsConfig.Size != value)
        {
          Competition.DefaultSeedGroupsConfig.Size = value;
          OnPropertyChanged("DefaultGroupSize");
        }
      }
    }

    /// <summary>
    /// Default group count for racing seed.
    /// </summary>
    public byte DefaultGroupCount
    {
      // Without a competition the count shows 0 and the method shows Size.
      get { return (Competition != null) ? (byte)Competition.DefaultSeedGroupsConfig.GroupCount : (byte)0; }

      set
      {
        if (Competition.DefaultSeedGroupsConfig.GroupCount != value)
        {
          Competition.DefaultSeedGroupsConfig.GroupCount = value;
          OnPropertyChanged("DefaultGroupCount");
        }
      }
    }

    /// <summary>
    /// Automatic seeding groups method. Size or Count.
    /// </summary>
    public SeedGroupsAutoConfig.AutoMethod DefaultGroupMethod
    {
      get { return (Competition != null) ? Competition.DefaultSeedGroupsConfig.Method : SeedGroupsAutoConfig.AutoMethod.Size; }

      set
      {
        if (Competition.DefaultSeedGroupsConfig.Method != value)
        {
          Competition.DefaultSeedGroupsConfig.Method = value;
          OnPropertyChanged("DefaultGroupMethod");
        }
      }
    }

    /// <summary>
    /// Default pairing to match fastest skater with slowest.
    /// </summary>
    public bool DefaultPairsInvert
    {
      get { return (Competition != null) ? Competition.DefaultPairsConfig.Invert : false; }

      set
      {
        if (Competition.DefaultPairsConfig.Invert != value)
        {
          Competition.DefaultPairsConfig.Invert = value;
          OnPropertyChanged("DefaultPairsInvert");
        }
      }
    }

    /// <summary>
    /// Set seed times track filter.
    /// </summary>
    public bool TrackFilterSet
    {
      // Read-only; refreshed when Competition changes and after the filter dialog is saved.
      get { return (Competition != null) ? Competition.SeedTimesConfig.TrackFilter.HasFilter : false; }
    }

    #endregion

    #region COMMANDS

    public RelayCommand TrackFilterCommand { get; private set; }

    private void CommandsBind()
    {
      TrackFilterCommand = new RelayCommand(TrackFilter_Execute);
    }

    private void TrackFilter_Execute(object p)
    {
      TrackFilterWindow window = new TrackFilterWindow();
      // The window controller is not stored. Its base constructor makes it the window's
      // DataContext, which keeps it referenced while the dialog is open.
      TrackFilterWindowController controller = new TrackFilterWindowController(window, Competition.SeedTimesConfig.TrackFilter);
      window.Owner = Window.GetWindow(Control);

      // ShowDialog returns true only when the window's Save command set DialogResult. By then Save
      // has already written the filter, so only the notification and the Changed flag remain;
      // cancelling leaves both untouched.
      if (window.ShowDialog() == true)
      {
        OnPropertyChanged("TrackFilterSet");
        Competition.SeedTimesConfig.TrackFilter.Changed = true;
      }
    }

    #endregion
  }

}
