/*
 * A report of personal bests. It hands its base class the output file, the competition, a title
 * looked up under "prs", and a lambda returning each participant's PRs.
 */
using System.IO;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Options;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;

namespace Vitesse.Reports.XLS
{
   internal class PRsReport : SkaterBestsReport
   {
      /// <summary>
      /// Personal bests of each participant.
      /// </summary>
      public PRsReport( FileInfo outFile, Competition.Competition competition )
         : base( outFile, competition, Language.GetInstance()[ "prs" ], (participant) => { return participant.PRs; } )
      {
      }
   }
}
