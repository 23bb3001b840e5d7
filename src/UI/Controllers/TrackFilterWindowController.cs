/*
 * Hosts the track filter editor in a dialog. Save writes the edited settings back into the filter
 * and closes with DialogResult true; Cancel closes without saving, leaving the filter as it was.
 */
using Vitesse.Competition.Tracks;

namespace Vitesse.UI.Controllers
{
  class TrackFilterWindowController : UIController<TrackFilterWindow>
  {
    #region READ-ONLY PROPERTIES

    public TrackFilterEditorController EditController { get; private set; }

    #endregion

    #region CONSTRUCTOR

    public TrackFilterWindowController(TrackFilterWindow control, TrackFilter filter)
      : base(control)
    {
      EditController = new TrackFilterEditorController(control.TrackFilter, filter);

      CommandsBind();
    }

    #endregion

    #region COMMANDS

    public RelayCommand SaveCommand { get; private set; }

    public RelayCommand CancelCommand { get; private set; }

    private void CommandsBind()
    {
      SaveCommand = new RelayCommand(Save_Executed);
      CancelCommand = new RelayCommand(Cancel_Executed);
    }

    private void Save_Executed(object p)
    {
      EditController.Save();

      // Callers such as CompetitionInfoController treat a true DialogResult as the signal that the
      // filter was changed.
      Control.DialogResult = true;
      Control.Close();
    }

    private void Cancel_Executed(object p)
    {
      Control.Close();
    }

    #endregion

  }

}
