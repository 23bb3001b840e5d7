/*
 * Base for JSON exporters. It holds the competition, shows a save dialog fixed to the JSON format,
 * and prepares the target path. DialogFilter builds the dialog filter string and the 1-based
 * preferred index from the static tables keyed by FileFormat, and each format needs entries in
 * both FilterStrings and FileExtensions. Subclasses call SelectFile, then OpenFile, then write to
 * the FileInfo they get back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Vitesse.UI;

namespace Vitesse.Export.Json
{
    abstract class JsonexWriter
    {
        protected enum FileFormat
        {
            [System.ComponentModel.Description("JSON (json)")]
            JSON = 1
        }

        /// <summary>
        /// Builds the filter string and index for the save dialog, whose FilterIndex is 1-based,
        /// and maps each index back to its format.
        /// </summary>
        private class DialogFilter
        {
            public string FilterString { get; private set; }
            public int FilterIndex { get; private set; }

            private Dictionary<int, FileFormat> indexToFormat = new Dictionary<int, FileFormat>();

            /// <summary>
            /// With no allowed list, only the preferred format is offered and FilterIndex stays 1.
            /// </summary>
            public DialogFilter(FileFormat preferredFormat, List<FileFormat> allowedFormats = null)
            {
                FilterString = "";
                FilterIndex = 1;

                if (allowedFormats == null)
                {
                    allowedFormats = new List<FileFormat> { preferredFormat };
                }

                int index = 1;
                foreach (var f in allowedFormats)
                {
                    // Entries are joined with "|". A second format would follow the first entry's
                    // pattern, and if it were preferred, FilterIndex would become 2.
                    if (!FilterString.Equals(string.Empty))
                    {
                        FilterString += "|";
                    }
                    FilterString += FilterStrings[f];

                    if (f == preferredFormat)
                    {
                        FilterIndex = index;
                    }

                    // Records the format for each dialog index so that SelectedFormat can map the
                    // chosen filter back.
                    indexToFormat.Add(index, f);

                    index++;
                }
            }

            /// <summary>
            /// An index that is not known falls back to the format at index 1.
            /// </summary>
            public FileFormat SelectedFormat(int index)
            {
                if (indexToFormat.ContainsKey(index))
                {
                    return indexToFormat[index];
                }
                else
                {
                    return indexToFormat[1];
                }
            }
        }


        protected static Dictionary<FileFormat, string> FileExtensions = new Dictionary<FileFormat, string>
        {
            { FileFormat.JSON, ".json" }
        };

        /// <summary>
        /// Each value is a description and a pattern separated by "|", the pair form that the
        /// dialog's Filter expects.
        /// </summary>
        protected static Dictionary<FileFormat, string> FilterStrings = new Dictionary<FileFormat, string>
        {
            { FileFormat.JSON, "JSON (*.json)|*.json" }
        };

        public Competition.Competition Competition { get; private set; }

        public JsonexWriter(Competition.Competition competition)
        {
            Competition = competition;
        }

        public abstract void Save();

        // No extension in parameter
        protected string? SelectFile(string defaultFilename)
        {
            // Always JSON: callers pick no format, so the dialog offers only the JSON filter.
            FileFormat preferredFormat = FileFormat.JSON;

            string filename = defaultFilename;
            // The dialog opens in the competition file's folder when that path is known.
            string? initialDirectory = Competition.FileName.Path;

            var dialogFilter = new DialogFilter(preferredFormat, null);

            var SaveDialog = new Microsoft.Win32.SaveFileDialog();

            if (initialDirectory != null)
            {
                SaveDialog.InitialDirectory = initialDirectory;
            }

            SaveDialog.FileName = filename;
            // With AddExtension and DefaultExt, a name typed without an extension gets ".json"
            // added.
            SaveDialog.AddExtension = true;

            SaveDialog.DefaultExt = FileExtensions[preferredFormat];
            SaveDialog.Filter = dialogFilter.FilterString;
            SaveDialog.FilterIndex = dialogFilter.FilterIndex;

            SaveDialog.CheckPathExists = true;

            // Only an explicit confirmation gives true. Cancel or close returns null, and the
            // caller then writes nothing.
            bool? dialogResult = SaveDialog.ShowDialog();
            if(dialogResult == true)
            {
                filename = SaveDialog.FileName;
                return filename;
            }
            else
            {
                return null;
            }
        }

        protected System.IO.FileInfo? OpenFile(string filename)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            // If the delete fails, an InfoBox shows the exception message and null tells the
            // caller to skip writing.
            if (fileInfo.Exists == true)
            {
                try
                {
                    // overwrite just creates stale data at the end of the file
                    fileInfo.Delete();
                }
                catch (Exception ex)
                {
                    var infoBox = new InfoBox("File Error", "Unable to save file", ex.Message);
                    infoBox.ShowDialog();
                    return null;
                }

                // A new FileInfo, so that its cached Exists matches the file system after the
                // delete.
                fileInfo = new System.IO.FileInfo(filename);
            }

            return fileInfo;
        }
    }
}
