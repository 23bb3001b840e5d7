/*
 * Provides the shared save flow for report writers. A subclass's Save calls SelectFile to show a
 * save dialog and get a path and format, then OpenFile to remove any existing file at that path
 * before it generates the report. SelectFile builds the dialog's filter list through the nested
 * DialogFilter, which maps the dialog's 1-based filter indexes back to formats. The static
 * LastFileFormat is shared by every writer, so a format picked in one unrestricted save becomes
 * the preselected format for the next.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Vitesse.Competition;
using Vitesse.UI;


namespace Vitesse.Reports
{
    abstract class ReportWriter
    {
        public enum FileFormat
        {
            [System.ComponentModel.Description("PDF")]
            PDF = 1,
            [System.ComponentModel.Description("Excel 2007 (xlsx)")]
            Excel = 2
        }

        /// <summary>
        /// FileExtensions and FilterStrings need an entry for each FileFormat that can be offered,
        /// because SelectFile and DialogFilter index them directly.
        /// </summary>
        protected static Dictionary<FileFormat, string> FileExtensions = new Dictionary<FileFormat, string>()
        {
            { FileFormat.PDF, ".pdf" },
            { FileFormat.Excel, ".xlsx" }
        };

        protected static Dictionary<FileFormat, string> FilterStrings = new Dictionary<FileFormat, string>()
        {
            { FileFormat.PDF, "PDF (*.pdf)|*.pdf" },
            { FileFormat.Excel, "Excel 2007 (*.xlsx)|*.xlsx" }
        };

        protected static List<FileFormat> AllFileFormats = new List<FileFormat>() { FileFormat.PDF, FileFormat.Excel};

        /// <summary>
        /// Used only when SelectFile gets no defaultFileFormat, and updated by SelectFile only when
        /// the caller passed neither a default nor an allowed list.
        /// </summary>
        protected static FileFormat LastFileFormat = FileFormat.PDF;

        public abstract void Save(FileFormat? defaultFileFormat = null);

        public Competition.Competition Competition { get; private set; }

        public ReportWriter(Competition.Competition competition)
        {
            Competition = competition;
        }

        /// <summary>
        /// Returns the chosen path and format, or null when the user cancels the dialog; a null
        /// allowedFileFormats means every format in AllFileFormats is offered.
        /// </summary>
        protected Tuple<string, FileFormat> SelectFile(string defaultFileName = null, FileFormat? defaultFileFormat = null, List<FileFormat> allowedFileFormats = null, string suffix = null)
        {
            string filename = null;

            if (!String.IsNullOrWhiteSpace(defaultFileName))
                filename = defaultFileName;
            else
            {
                // Without a default name, the competition's own file name is used, or a generated
                // default, and everything from the last '.' is cut off; for example, "Meet.vit"
                // with suffix "Final" becomes "Meet_Final".
                filename = Competition.FileName.Name != null ? Competition.FileName.Name : CompetitionFileName.CompetitionDefaultName(Competition);
                // Trim any file extensions
                filename = filename.Substring(0, filename.Length - (filename.Length- filename.LastIndexOf('.'))) + (suffix != null ? "_" + suffix : "");
            }


            string directory = Competition.FileName.Path;
            FileFormat currentFileFormat;

            // An explicit default wins over the remembered LastFileFormat, and either one is
            // replaced by the first allowed format when it is not in the allowed list, so a given
            // list must have at least one entry.
            if (defaultFileFormat != null)
                currentFileFormat = (FileFormat)defaultFileFormat;
            else 
                currentFileFormat = LastFileFormat;

            // Make sure it's an allowed file format
            if (allowedFileFormats != null && !allowedFileFormats.Contains(currentFileFormat))
                currentFileFormat = allowedFileFormats[0];

            var dialogFilter = new DialogFilter(currentFileFormat, allowedFileFormats);

            var dialog = new SaveFileDialog();

            if (directory != null)
                dialog.InitialDirectory = directory;

            dialog.FileName = filename;
            dialog.AddExtension = true;
            dialog.DefaultExt = FileExtensions[currentFileFormat];
            dialog.Filter = dialogFilter.FilterString;
            dialog.FilterIndex = dialogFilter.FilterIndex;
            dialog.CheckPathExists = true;

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                filename = dialog.FileName;
                // The format comes from the filter the user ended on, not from the extension typed
                // in the name.
                currentFileFormat = dialogFilter.SelectedFormat(dialog.FilterIndex);

                // A call that forces or restricts the format leaves the shared default untouched.
                if (defaultFileFormat == null && allowedFileFormats == null)
                    LastFileFormat = currentFileFormat;

                return new Tuple<string, FileFormat>(filename, currentFileFormat);
            }

            return null;

        }


        /// <summary>
        /// Deletes any existing file at the path and returns a FileInfo for it. If the delete
        /// fails, it shows an InfoBox and returns null, and callers then skip generation.
        /// </summary>
        protected FileInfo OpenFile(string filename)
        {
            FileInfo file = new FileInfo(filename);

            if (file.Exists)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    var infobox = new InfoBox("File Error", "Unable to save file", e.Message);
                    infobox.ShowDialog();
                    return null;
                }

                // The FileInfo is created again because the old instance may still report the file
                // as existing after the delete.
                file = new FileInfo(filename);
            }

            return file;
        }


        /// <summary>
        /// Joins the filter strings with '|' in list order and records the 1-based index each
        /// format received, matching SaveFileDialog's FilterIndex numbering.
        /// </summary>
        private class DialogFilter
        {
            public string FilterString { get; private set; }
            public int FilterIndex { get; private set; }

            private Dictionary<int, FileFormat> indexToFormat = new Dictionary<int, FileFormat>();

            public DialogFilter(FileFormat preferredFormat, List<FileFormat> allowedFormats)
            {
                FilterString = "";
                // FilterIndex stays at 1 when the preferred format is not among the allowed
                // formats.
                FilterIndex = 1;

                if (allowedFormats == null)
                    allowedFormats = AllFileFormats;


                int index = 1;
                foreach (FileFormat format in allowedFormats)
                {
                    // For example, with all formats this produces "PDF (*.pdf)|*.pdf|Excel 2007
                    // (*.xlsx)|*.xlsx", with PDF at index 1 and Excel at index 2.
                    if (!FilterString.Equals(String.Empty))
                        FilterString += "|";

                    FilterString += FilterStrings[format];

                    if (format == preferredFormat)
                        FilterIndex = index;

                    indexToFormat.Add(index, format);
                    index++;
                }

            }

            /// <summary>
            /// An index that was never recorded falls back to the format of the first filter.
            /// </summary>
            public FileFormat SelectedFormat(int index)
            {
                if (indexToFormat.ContainsKey(index))
                    return indexToFormat[index];

                return indexToFormat[1];
            }

        }
    }
}
