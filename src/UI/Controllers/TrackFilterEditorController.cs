/*
 * Edits a copy of a TrackFilter. The constructor copies the filter's flags, action and tracks into
 * the controller, the view edits those copies, and Save writes them back into the original filter.
 * Until Save runs, the original is untouched, so cancelling simply discards this controller.
 * Tracks are held as TrackFilterListItem rows carrying only a track id, where 0 marks a new row
 * with no track chosen yet.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Vitesse.Competition.Tracks;
using Vitesse.Data.Tracks;

namespace Vitesse.UI.Controllers
{
  class TrackFilterListItem
  {
    #region PROPERTIES

    /// <summary>
    /// Track id; 0 means no track has been chosen for this row.
    /// </summary>
    public ushort Track { get; set; }

    #endregion

    #region CONSTRUCTOR

    public TrackFilterListItem(ushort trackId)
    {
      Track = trackId;
    }

    public TrackFilterListItem(TrackListEntry track)
      : this(track.Id)
    {
    }

    #endregion
  }

  class TrackFilterEditorController : UIController<TrackFilterEditor>
  {
    #region PRIVATE MEMBERS

    private TrackFilter OrigFilter { get; set; }

    private ObservableCollection<TrackFilterListItem> tracks_ = new ObservableCollection<TrackFilterListItem>();

    private bool indoor;

    private bool outdoor;

    private bool covered;

    private bool highAlt;

    private bool lowAlt;

    private TrackFilter.FilterAction action;

    #endregion

    #region CONSTRUCTOR

    public TrackFilterEditorController(TrackFilterEditor control, TrackFilter filter) : base(control)
    {
      OrigFilter = filter;

      Indoor = filter.Indoor;
      Outdoor = filter.Outdoor;
      Covered = filter.Covered;
      HighAlt = filter.HighAlt;
      LowAlt = filter.LowAlt;

      Action = filter.Action;

      foreach (TrackListEntry i in filter.Tracks)
        tracks_.Add(new TrackFilterListItem(i));

      CommandsBind();
    }

    #endregion

    #region METHODS

    public void Save()
    {
      OrigFilter.Indoor = indoor;
      OrigFilter.Outdoor = outdoor;
      OrigFilter.Covered = covered;
      OrigFilter.HighAlt = highAlt;
      OrigFilter.LowAlt = lowAlt;

      OrigFilter.Action = action;

      // The track list is rebuilt from the row ids. Rows still at 0 and ids missing from the
      // global TrackList are dropped. Keying by id merges duplicates, so two rows with id 7 become
      // one entry.
      TrackList trackList = TrackList.GetInstance();
      Dictionary<ushort, TrackListEntry> tracks = new Dictionary<ushort, TrackListEntry>();

      foreach (TrackFilterListItem i in tracks_)
      {
        if (i.Track != 0)
        {
          TrackListEntry e = trackList[i.Track];
          if (e != null)
            tracks[i.Track] = e;
        }
      }

      // The filter's tracks are replaced as a whole rather than merged.
      OrigFilter.ReplaceTracks(tracks.Values);
    }

    #endregion

    #region READ-WRITE PROPERTIES

    public bool Indoor
    {
      get { return indoor; }
      set { SetField<bool>(ref indoor, value); }
    }

    public bool Outdoor
    {
      get { return outdoor; }
      set { SetField<bool>(ref outdoor, value); }
    }

    public bool Covered
    {
      get { return covered; }
      set { SetField<bool>(ref covered, value); }
    }

    public bool HighAlt
    {
      get { return highAlt; }
      set { SetField<bool>(ref highAlt, value); }
    }

    public bool LowAlt
    {
      get { return lowAlt; }
      set { SetField<bool>(ref lowAlt, value); }
    }

    public TrackFilter.FilterAction Action
    {
      get { return action; }
      set { SetField<TrackFilter.FilterAction>(ref action, value); }
    }

    #endregion

    #region READ-ONLY PROPERTIES

    public bool ListFilterSet
    {
      // True for any row, including a blank 0 row. TrackAdd and TrackDelete raise its notification
      // themselves, since collection changes do not.
      get { return tracks_.Count > 0; }
    }

    public ObservableCollection<TrackFilterListItem> Tracks
    {
      get { return tracks_; }
    }

    #endregion

    #region COMMANDS

    public RelayCommand AddCommand { get; private set; }

    public RelayCommand DeleteCommand { get; private set; }

    private void CommandsBind()
    {
      AddCommand = new RelayCommand(Add_Execute, Add_CanExecute);
      DeleteCommand = new RelayCommand(Delete_Execute);
    }

    private bool Add_CanExecute(object p)
    {
      // Adding is disabled while a blank row (Track 0) exists, so there is at most one unchosen
      // row at a time.
      return tracks_.Where<TrackFilterListItem>((TrackFilterListItem t) => { return t.Track == 0; }).Count() == 0;
    }

    private void Add_Execute(object p)
    {
      TrackAdd();
    }

    private void Delete_Execute(object p)
    {
      TrackDelete((IEnumerable<object>)p);
    }

    // Add new track to tracks list.
    private void TrackAdd()
    {
      TrackFilterListItem item = new TrackFilterListItem(0);
      tracks_.Add(item);
      OnPropertyChanged("ListFilterSet");

      // The new row is selected and the grid focused so its track can be picked straight away.
      Control.Tracks.SelectedDataItem = item;
      Control.Tracks.Focus();
    }

    private void TrackDelete(IEnumerable<object> tracks)
    {
      // Entries that are not TrackFilterListItem are skipped.
      foreach(object i in tracks)
      {
        TrackFilterListItem item = (i as TrackFilterListItem);
        if (item != null)
          tracks_.Remove(item);
      }

      OnPropertyChanged("ListFilterSet");
    }

    #endregion
  }

}
