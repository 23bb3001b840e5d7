/*
 * Keeps the folder and the file name under which a competition is saved, and can split a full path
 * into these two parts. PathChanged is raised whenever the folder changes. Static helpers build a
 * default file name and a file dialog filter for the .ssrv extension.
 */
using System;
using Vitesse.Lib;

namespace Vitesse.Competition
{
    class CompetitionFileName
    {
        private string filename;
        private string filepath;

        public static string FileExtension = ".ssrv";

        public CompetitionFileName()
        {
        }

        public string Name
        {
            get { return filename; }
            set
            {
                // A null name is ignored and the previous one is kept. Any other name has invalid
                // file name characters replaced.
                if (value != null)
                {
                    filename = FileNames.ReplaceInvalidChars(value);
                }
            }
        }

        public string Path
        {
            get { return filepath; }
            set
            {
                if (filepath == null || !filepath.Equals(value))
                {
                    filepath = value;
                    OnPathChanged(filepath);
                }
            }
        }

        public string FullName
        {
            get
            {
                return Path + Name;
            }
            set
            {
                // The split is at the last backslash, and the backslash stays in Path:
                // "C:\dir\a.ssrv" gives Path "C:\dir\" and Name "a.ssrv". With no backslash,
                // LastIndexOf gives -1, so Path becomes "" and Name is the whole string.
                Path = value.Substring(0, value.LastIndexOf("\\") + 1);
                Name = value.Substring(value.LastIndexOf("\\") + 1);
            }
        }

        public delegate void PathChangedHandler(string newPath);
        public event PathChangedHandler PathChanged;
        protected virtual void OnPathChanged(string newPath)
        {
            PathChanged?.Invoke(newPath);
        }

        public static string CompetitionDefaultName(Competition c)
        {
            // Built as the formatted start date, an underscore, the competition name with invalid
            // characters replaced, and the extension.
            return DateFormatter.FileNameDate(c.StartDate) + "_" + FileNames.ReplaceInvalidChars(c.Name) + FileExtension;
        }

        public static string FileDialogFilter
        {
            get
            {
                // Uses the file dialog filter format of description and pattern pairs separated by
                // bars.
                return "Competition Files (*" + FileExtension + ")|*" + FileExtension + "|All files (*.*)|*.*";
            }
        }
    }
}
