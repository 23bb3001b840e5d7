/*
 * Builds the shared skater-bests PDF report titled with the localized "sbs" string, showing each
 * participant's SBs.
 */
using System.IO;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;
using Vitesse.Options;

namespace Vitesse.Reports.PDF
{
  class SBsReport : SkaterBestsReport
  {
    public SBsReport(FileInfo outFile, Competition.Competition competition)
        : base(outFile, competition, Language.GetInstance()["sbs"], (Participant participant) => participant.SBs)
    { }
  }
}
