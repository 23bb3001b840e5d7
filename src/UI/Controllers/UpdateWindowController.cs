/*
 * Drives the update notice window. It shows the running version, the offered version and the
 * release notes from an UpdateCheck. Each of the three buttons records a reminder choice on that
 * UpdateCheck before closing the window.
 */
namespace Vitesse.UI.Controllers
{
  class UpdateWindowController : UIController<UpdateWindow>
  {
    #region PRIVATE MEMBERS

    private UpdateCheck UpdateInfo { get; set; }

    #endregion

    #region CONSTRUCTOR

    public UpdateWindowController(UpdateWindow window, UpdateCheck updateInfo) : base(window)
    {
      UpdateInfo = updateInfo;
      CommandsBind();
    }

    #endregion

    #region READ-ONLY PROPERTIES

    public string VersionCurrent
    {
      get { return Version.Current().ToString(); }
    }

    public string VersionNew
    {
      get { return UpdateInfo.UpdateVersion.ToString(); }
    }

    public string Notes
    {
      get { return UpdateInfo.Notes; }
    }

    #endregion

    #region COMMANDS

    public RelayCommand RemindCommand { get; private set; }

    public RelayCommand SkipCommand { get; private set; }

    public RelayCommand OKCommand { get; private set; }

    private void CommandsBind()
    {
      RemindCommand = new RelayCommand(Remind_Execute);
      SkipCommand = new RelayCommand(Skip_Execute);
      OKCommand = new RelayCommand(OK_Execute);
    }

    /// <summary>
    /// Every button goes through here, so the reminder is recorded before the window closes: Remind
    /// gives OneWeek, Skip gives Never and OK gives OneDay.
    /// </summary>
    private void CloseWindow(UpdateCheck.Reminder reminder)
    {
      UpdateInfo.Remind(reminder);
      Control.Close();
    }

    private void Remind_Execute(object p)
    {
      CloseWindow(UpdateCheck.Reminder.OneWeek);
    }

    private void Skip_Execute(object p)
    {
      CloseWindow(UpdateCheck.Reminder.Never);
    }

    private void OK_Execute(object p)
    {
      CloseWindow(UpdateCheck.Reminder.OneDay);
    }

    #endregion
  }
}
