using System.Windows;
using Vitesse.SsrcApiAsync;

namespace Vitesse.UI.Controllers
{
  /// <summary>
  /// Drives the three-state connect toggle: true is connected, false is disconnected, null is
  /// connecting.
  /// </summary>
  class ApiConnectionController : UIController<ApiConnection>
  {
    #region PRIVATE MEMBERS

    private Connection Connection { get; set; }

    #endregion

    #region CONSTRUCTOR

    public ApiConnectionController(ApiConnection control, Connection connection) :
      base(control)
    {
      Connection = connection;

      connection.Connected += Connection_StateChange;
      connection.Disconnected += Connection_StateChange;
      connection.Connecting += Connection_StateChange;
    }

    #endregion

    #region READ-WRITE METHODS

    /// <summary>
    /// Connection state. To connect to or disconnect from contest server.
    /// </summary>
    public bool? IsConnected
    {
      // Null while connecting shows the toggle's indeterminate state.
      get { return Connection.IsConnecting ? ((bool?)null) : Connection.IsConnected; }

      set
      {
        // Start connection cycle unless one is already in progress.
        if (!Connection.IsConnecting)
        {
          if (Connection.IsConnected)
            Connection.Disconnect();
          else
            Connection.Connect();

          // Property updates when connection state changes.
          OnPropertyChanged("IsConnected");
        }
      }
    }

    #endregion

    #region CONNECTION STATE CHANGE EVENT HANDLER

    private void Connection_StateChange()
    {
      OnPropertyChanged("IsConnected");
    }

    #endregion

  }

}
