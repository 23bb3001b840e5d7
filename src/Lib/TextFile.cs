/*
 * Lets the user pick a text file and keeps it open as a StreamReader until ReaderClose is called.
 * The dialog's folder and filter choice are static, so every instance starts its next dialog where
 * the last successful one ended.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace Vitesse.Lib {

    internal class TextFile {

        /// <summary>
        /// FilterIndex is 1-based over fileFilter, so 1 selects "*.txt".
        /// </summary>
        private static int    FilterIndex { get; set; } = 1;
        private static string InitialPath { get; set; } = null;
        private const string fileFilter = "Text files (*.txt)|*.txt|CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        private const string defaultExt = "*.txt";

        public StreamReader Reader { get; private set; }

        public TextFile() {
            ;
        }

        /// <summary>
        /// Any reader still open is closed first, so each instance owns at most one open reader.
        /// </summary>
        public StreamReader ReaderOpen(Window owner) {
            if (Reader!=null) { ReaderClose(); }
            string filename = null;
            OpenFileDialog dlg = new OpenFileDialog();
            if (InitialPath!=null && Directory.Exists(InitialPath)) { dlg.InitialDirectory = InitialPath; }
            dlg.AddExtension     = true;
            dlg.DefaultExt       = defaultExt;
            dlg.Filter           = fileFilter;
            dlg.FilterIndex      = FilterIndex;
            dlg.CheckPathExists  = true;
            dlg.CheckFileExists  = true;
            bool? response       = dlg.ShowDialog(owner);
            // When the dialog is cancelled, no reader is returned and the remembered folder and
            // filter stay unchanged.
            if (response == true) {
                filename = dlg.FileName;
                Reader   = new StreamReader(filename);
                // Keeps the folder including its trailing backslash. For example, "C:\data\x.txt"
                // gives "C:\data\".
                InitialPath = filename.Substring(0, filename.LastIndexOf(@"\") + 1);
                FilterIndex = dlg.FilterIndex;
            }
            return Reader;
        }

        public void ReaderClose() {
            // Setting Reader to null after closing lets ReaderOpen and repeat calls skip the
            // reader.
            if (Reader != null) { Reader.Close(); Reader = null; }
        }
    }
}
