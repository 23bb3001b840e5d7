namespace Vitesse.Reports.PDF
{
	/// <summary>
	/// The font styles the reports ask GetFont for, valued as iText's font style ints.
	/// </summary>
	internal enum FontStyle
	{
		Normal = iTextSharp.text.Font.NORMAL,
		Bold = iTextSharp.text.Font.BOLD,
		Italic = iTextSharp.text.Font.ITALIC
	}
}
