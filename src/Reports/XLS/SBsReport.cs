using System.IO;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Options;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;

namespace Vitesse.Reports.XLS
{
   internal class SBsReport : SkaterBestsReport
   {
      /// <summary>
      /// Season bests, written with forceZero off, unlike the personal-best report.
      /// </summary>
      public SBsReport( FileInfo outFile, Competition.Competition competition )
         : base( outFile, competition, Language.GetInstance()[ "sbs" ], (participant) => { return participant.SBs; }, forceZero: false )
      {
      }
   }
}
