/*
 * Report paper sizes with display text; the values start at one, not zero.
 */
using System.ComponentModel;
using System.Windows;

namespace Vitesse.Reports
{
    enum PaperSize
    {
        [Description("A4")]
        A4 = 1,
        [Description("Letter")]
        Letter = 2
    }
}
