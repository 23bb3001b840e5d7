/*
 * Contract a skater import grid binds to: name order, a per-row unmatched test, the chosen import
 * format and the available formats, whether race numbers show, and commands to clear, match, show
 * potentials, edit formats and import files.
 */
using System.Windows.Media.Animation;
using Vitesse.Competition.Skaters;

namespace Vitesse.UI.Controllers
{
    interface ISkaterImportGridController
    {
        bool FamilyNameFirst { get; set; }
        bool IsUnmatched(object o);

        ImportFormat ImportFormat { get; set; }
        ImportFormats ImportFormats { get; }

        bool ShowRaceNumber { get; }

        RelayCommand ImportsClearCommand { get; }
        RelayCommand MatchCommand { get; }
        RelayCommand ClearMatchCommand { get; }
        RelayCommand ShowPotentialCommand { get; }
        RelayCommand FormatEditCommand { get; }
        RelayCommand FileImportCommand { get; }
    }
}
