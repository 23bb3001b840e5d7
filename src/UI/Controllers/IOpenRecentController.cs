/*
 * Contract exposing one command, OpenRecentCommand, for the UI to bind to.
 */
namespace Vitesse.UI.Controllers
{
    interface IOpenRecentController
    {
        RelayCommand OpenRecentCommand { get; }
    }
}
