/*
 * Base for FinishLynx exporters. It holds the competition, shows a save dialog set up for a single
 * file format, and prepares the target path. DialogFilter builds the dialog's filter string and
 * the 1-based index of the preferred format from the static tables keyed by FileFormat. Any format
 * used must have entries in both FilterStrings and FileExtensions. Subclasses call SelectFile,
 * then OpenFile, then write to the FileInfo they get back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Vitesse.UI;

namespace Vitesse.Export.FinishLynx
{
    abstract class LynxWriter
    {
        protected enum FileFormat
        {
            [System.ComponentModel.Description("Participants (ppl)")]
            PPL = 1
        }

        /// <summary>
        /// Builds the filter string and index for the save dialog, whose FilterIndex is 1-based,
        /// and records which format each index stands for.
        /// </summary>
        private class DialogFilter
        {
            public string FilterString { get; private set; }
            public int FilterIndex { get; private set; }

            private Dictionary<int, FileFormat> indexToFormat = new Dictionary<int, FileFormat>();

            /// <summary>
            /// With no allowed list, only the preferred format is offered, so FilterIndex stays 1.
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
                    // Entries are joined with "|". Two formats would give "A (*.a)|*.a|B
                    // (*.b)|*.b", and a preferred second format would set FilterIndex to 2.
                    if (!FilterString.Equals(string.Empty))
                    {
                        FilterString += "|";
                    }
                    FilterString += FilterStrings[f];

                    if (f == preferredFormat)
                    {
                        FilterIndex = index;
                    }

                    // Remembers the format for each dialog index so that SelectedFormat can map
                    // the user's choice back.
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
            { FileFormat.PPL, ".ppl" }
        };

        /// <summary>
        /// Each value is a description and a pattern separated by "|", the pair form that the
        /// dialog's Filter expects.
        /// </summary>
        protected static Dictionary<FileFormat, string> FilterStrings = new Dictionary<FileFormat, string>
        {
            { FileFormat.PPL, "Participants (*.ppl)|*.ppl" }
        };

        public Competition.Competition Competition { get; private set; }

        public LynxWriter(Competition.Competition competition)
        {
            Competition = competition;
        }

        public abstract void Save();

        // No extension in parameter
        protected string? SelectFile(string defaultFilename, FileFormat fileFormat)
        {
            string filename = defaultFilename;
            // Starts the dialog in the competition file's folder when that path is known;
            // otherwise the dialog picks its own folder.
            string? initialDirectory = Competition.FileName.Path;

            var dialogFilter = new DialogFilter(fileFormat, null);

            var SaveDialog = new Microsoft.Win32.SaveFileDialog();

            if (initialDirectory != null)
            {
                SaveDialog.InitialDirectory = initialDirectory;
            }

            SaveDialog.FileName = filename;
            // With AddExtension and DefaultExt, a name typed without an extension gets ".ppl"
            // added.
            SaveDialog.AddExtension = true;

            SaveDialog.DefaultExt = FileExtensions[fileFormat];
            SaveDialog.Filter = dialogFilter.FilterString;
            SaveDialog.FilterIndex = dialogFilter.FilterIndex;

            SaveDialog.CheckPathExists = true;

            // Only an explicit confirmation gives true. Cancel or close gives false or null, and
            // the method returns null.
            bool? dialogResult = SaveDialog.ShowDialog();
            if (dialogResult == true)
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
            if(fileInfo.Exists == true)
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

                // A new FileInfo, so that its cached Exists reflects the deletion.
                fileInfo = new System.IO.FileInfo(filename);
            }

            return fileInfo;
        }

    }
}
