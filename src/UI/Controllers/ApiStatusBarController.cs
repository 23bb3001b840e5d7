using System.Timers;
using System.Windows;
using Vitesse.SsrcApiAsync;

namespace Vitesse.UI.Controllers
{
  /// <summary>
  /// Status bar for the results service. Shows messages and a progress bar, and clears timed
  /// messages once they expire.
  /// </summary>
  class ApiStatusBarController : UIController<ApiStatusBar>, IStatus
  {
    #region PRIVATE MEMBERS

    private string message;

    private bool showProgress;

    private object _lock = new object();

    private Timer timer;

    private string timerMsg = null;

    private const string connectMessage = "Connecting to SpeedskatingResults.com";

    #endregion

    #region CONSTUCTOR

    public ApiStatusBarController(ApiStatusBar control, Connection connection)
      : base(control)
    {
      // One-shot timer that is restarted for each timed message.
      timer = new Timer();
      timer.AutoReset = false;
      timer.Elapsed += Timer_Elapsed;

      // API Connection indicator.
      new ApiConnectionController(control.ApiConnection, connection);

      // Connect/disconnect event handling.
      connection.Connected += Connection_Connected;
      connection.Disconnected += Connection_Disconnected;
      connection.Connecting += Connection_Connecting;

      // Query server running state
      new CompServStatusController(control.ServerStatus);
    }

    #endregion

    #region READ-WRITE PROPERTIES

    /// <summary>
    /// Status bar message.
    /// </summary>
    public string Message
    {
      get { return message; }
      private set { SetField<string>(ref message, value); }
    }

    /// <summary>
    /// Show indefinite progess bar.
    /// </summary>
    public bool ShowProgress
    {
      get { return showProgress; }
      private set { SetField<bool>(ref showProgress, value); }
    }

    #endregion

    #region SET, CLEAR STATUS METHODS

    private void SetTimeout(string message, uint timeout)
    {
      if (timer.Enabled)
        timer.Stop();

      timerMsg = message;

      // The timeout is in seconds. For example, 5 gives 5000 ms.
      timer.Interval = timeout * 1000;
      timer.Start();
    }

    /// <summary>
    /// Runs on a timer thread. The message is cleared only if no newer message has replaced it in
    /// the meantime.
    /// </summary>
    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // If status bar message hasn't changed since time message
      // will then clear status bar.
      if (Message == timerMsg)
        Update(null, false);

      timerMsg = null;
    }

    public void Update(string message, bool showProgress = false, uint? timeout = null)
    {
      // This routine is not reentrant on Connected/Disconnected event fired on another thread.
      // Ensure only one thread lock event handler.
      lock(_lock)
      {
        Message = message;
        ShowProgress = showProgress;

        if (timeout != null)
          SetTimeout(message, (uint)timeout);
      }
    }

    /// <summary>
    /// Clear status bar, hide progress indicator.
    /// </summary>
    public void Clear()
    {
      Update(null, false);
    }

    #endregion

    #region CONNECTION STATE CHANGE EVENT HANDLER


    private void Connection_Connecting()
    {
      Update(connectMessage, true);
    }

      private void Connection_Disconnected()
    {
      // Only change status message if initial API connection fails.
      // Otherwise ignore.
      if (Message == connectMessage)
        Update("Could not connect to SpeedskatingResults.com", false);
    }

    private void Connection_Connected()
    {
      // Again, only change status message if user actually initiated
      // connection. DB updates may also trigger event handling.
      if (Message == connectMessage)
        Update("Connected to SpeedskatingResults.com", false, 5);
    }

    #endregion
  }

}
