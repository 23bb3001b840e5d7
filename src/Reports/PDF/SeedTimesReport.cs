/*
 * Builds the shared skater-bests PDF report under a fixed "Seed Times" title, showing each
 * participant's seed times.
 */
using System.IO;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;

namespace Vitesse.Reports.PDF
{
  class SeedTimesReport : SkaterBestsReport
  {
    public SeedTimesReport(FileInfo outFile, Competition.Competition competition)
        : base(outFile, competition, "Seed Times", (Participant participant) => participant.SeedTimes)
    { }
  }
}
