/*
 * The season-bests twin of the personal-bests report. Its base class gets a title looked up under
 * "sbs" and a lambda returning each participant's SBs.
 */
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
      /// Season bests of each participant.
      /// </summary>
      public SBsReport( FileInfo outFile, Competition.Competition competition )
         : base( outFile, competition, Language.GetInstance()[ "sbs" ], (participant) => { return participant.SBs; } )
      {
      }
   }
}
