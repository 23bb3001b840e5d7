/*
 * A worksheet named "Info" whose Write adds nothing beyond what the base Worksheet.Write puts on
 * the sheet.
 */
using OfficeOpenXml;

namespace Vitesse.Reports.XLS
{
   internal class PlaceholderWorksheet : Worksheet
   {
      public PlaceholderWorksheet(
         ExcelPackage          package,
         CompetitionInfo       competition,
         string                generated )
         : base( package, competition, generated, "Info" )
      {
      }

      public override void Write()
      {
         base.Write();
      }
   }
}
