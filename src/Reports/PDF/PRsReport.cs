/*
 * Builds the shared skater-bests PDF report with the localized "prs" title, taking each
 * participant's PRs as the data shown.
 */
using System.IO;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;
using Vitesse.Options;

namespace Vitesse.Reports.PDF
{
  class PRsReport : SkaterBestsReport
  {
    public PRsReport(FileInfo outFile, Competition.Competition competition)
        : base(outFile, competition, Language.GetInstance()["prs"], (Participant participant) => participant.PRs)
    { }
  }
}
