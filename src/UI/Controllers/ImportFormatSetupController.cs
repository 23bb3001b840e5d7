/*
 * Editor for a single skater import format: its name, name order, comment characters, column list
 * and field separator. The Format setter is the entry point. It moves the change subscription from
 * the old format to the new one, syncs the four separator flags through OnFormatChanged, and
 * disables editing for the default format. The separator flags act as radio buttons, and each
 * setter clears the other three. Columns can be added or removed through the commands.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

using Vitesse.Competition.Skaters;

namespace Vitesse.UI.Controllers
{
    internal class ImportFormatSetupController : UIController<ImportFormatSetup>
    {
        public ImportFormatSetupController(ImportFormatSetup control, ImportFormat format) : base(control)
        {
            this.Format = format;
            this.CommandsBind();
        }

        ImportFormat format;
        public ImportFormat Format
        {
            get { return format; }
            set
            {
                // The old format is unsubscribed before SetField replaces the field, while the
                // field still holds the old format.
                if (format != null && format != value)
                {
                    // Unregister PropertyChanged for prior format
                    format.PropertyChanged -= this.Format_PropertyChanged;
                }

                if (this.SetField(ref format, value))
                {
                    // OnFormatChanged runs before the new subscription, so setting the separator
                    // flags does not feed back through Format_PropertyChanged.
                    this.OnFormatChanged();

                    // Register PropertyChanged for new format
                    format.PropertyChanged += this.Format_PropertyChanged;

                    // The default format is shown but cannot be edited, because the whole control
                    // is disabled.
                    if (format == ImportFormats.GetInstance().DefaultFormat)
                    {
                        this.Control.IsEnabled = false;
                    }
                    else
                    {
                        this.Control.IsEnabled = true;
                    }
                }
            }
        }

        public String Name
        {
            get { return this.Format.Name; }
            set
            {
                if (!this.Format.Name.Equals(value))
                {
                    // A name already used by a different format is refused with a message.
                    // Renaming to a name this format already owns passes.
                    ImportFormat f = ImportFormats.GetInstance().FormatFind(value);
                    if (f != null && f != this.Format)
                    {
                        System.Windows.MessageBox.Show("Import format " + value + " already defined"
                            , "Duplicate Import Format"
                            , MessageBoxButton.OK
                            , MessageBoxImage.Hand);
                    }
                    else
                    {
                        this.Format.Name = value;
                    }
                    // Raised even when the rename is refused, so the bound field re-reads and
                    // shows the stored name again.
                    this.OnPropertyChanged();
                }
            }
        }

        public Boolean FamilyNameFirst
        {
            get { return this.Format.FamilyNameFirst; }
            set { this.Format.FamilyNameFirst = value; }
        }

        public Boolean ShowNameOrder
        {
            // The name order option is shown only when the format has a Name column.
            get { return this.Format.ColumnPresent(ImportFormat.ColumnType.Name); }
        }

        public String CommentChars
        {
            get { return this.Format.CommentChars; }
            set
            {
                this.Format.CommentChars = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<ImportFormat.ColumnInfo> Columns
        {
            get { return this.Format.Columns; }
        }

        /// <summary>
        /// The four flags below together record which separator is chosen. After any setter runs,
        /// exactly one of them is true.
        /// </summary>
        bool separatorTab = false;
        public bool SeparatorTab
        {
            get { return this.separatorTab; }
            set
            {
                // The setter ignores the assigned value and always selects tab. The other
                // separator setters behave the same way.
                this.separatorTab = true;
                this.separatorComma = false;
                this.separatorSemicolon = false;
                this.separatorOther = false;
                this.Format.Separator = '\t';
                this.OnSeparatorChanged();
            }
        }

        bool separatorSemicolon = false;
        public bool SeparatorSemicolon
        {
            get { return this.separatorSemicolon; }
            set
            {
                this.separatorTab = false;
                this.separatorComma = false;
                this.separatorSemicolon = true;
                this.separatorOther = false;
                this.Format.Separator = ';';
                this.OnSeparatorChanged();
            }
        }

        bool separatorComma = false;
        public bool SeparatorComma
        {
            get { return this.separatorComma; }
            set
            {
                this.separatorTab = false;
                this.separatorComma = true;
                this.separatorSemicolon = false;
                this.separatorOther = false;
                this.Format.Separator = ',';
                this.OnSeparatorChanged();
            }
        }

        bool separatorOther = false;
        public bool SeparatorOther
        {
            get { return this.separatorOther; }
            set
            {
                this.separatorTab = false;
                this.separatorComma = false;
                this.separatorSemicolon = false;
                this.separatorOther = true;
                // With no custom character entered yet, the format keeps its previous separator.
                if (!String.IsNullOrWhiteSpace(this.separatorChar))
                {
                    this.Format.Separator = this.separatorChar[0];
                }
                this.OnSeparatorChanged();
            }
        }

        String separatorChar = "";
        public String SeparatorChar
        {
            // Reads as empty while another separator is selected, even if a custom character is
            // stored.
            get { return this.SeparatorOther ? this.separatorChar : ""; }
            set
            {
                // A blank entry clears the stored character but leaves Format.Separator unchanged.
                if (String.IsNullOrWhiteSpace(value))
                {
                    this.separatorChar = "";
                }
                else
                {
                    // Only the first character is used. For example, entering "|x" sets the
                    // separator to '|' and stores "|".
                    this.Format.Separator = value[0];
                    this.separatorChar = this.Format.Separator.ToString();
                }
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps the new format's separator onto the flags and then refreshes every bound property
        /// that depends on the format.
        /// </summary>
        private void OnFormatChanged()
        {
            // Cleared first, so a custom character from the previously edited format does not
            // carry over.
            this.separatorChar = "";
            switch (this.Format.Separator)
            {
                case '\t':
                    this.SeparatorTab = true;
                    break;
                case ';':
                    this.SeparatorSemicolon = true;
                    break;
                case ',':
                    this.SeparatorComma = true;
                    break;
                default:
                    // Stored before SeparatorOther is set, because that setter writes the
                    // separator back from separatorChar.
                    this.separatorChar = this.Format.Separator.ToString();
                    this.SeparatorOther = true;
                    break;
            }
            this.OnPropertyChanged(nameof(this.Name));
            this.OnPropertyChanged(nameof(this.FamilyNameFirst));
            this.OnPropertyChanged(nameof(this.ShowNameOrder));
            this.OnPropertyChanged(nameof(this.Columns));
            this.OnPropertyChanged(nameof(this.CommentChars));
        }

        /// <summary>
        /// The flags are written straight to their fields, so every related property is announced
        /// together here.
        /// </summary>
        private void OnSeparatorChanged()
        {
            this.OnPropertyChanged(nameof(this.SeparatorTab));
            this.OnPropertyChanged(nameof(this.SeparatorSemicolon));
            this.OnPropertyChanged(nameof(this.SeparatorComma));
            this.OnPropertyChanged(nameof(this.SeparatorOther));
            this.OnPropertyChanged(nameof(this.SeparatorChar));
        }

        /// <summary>
        /// Only FamilyNameFirst is passed on, and with it ShowNameOrder. Other changes to the
        /// format are not relayed by this handler.
        /// </summary>
        private void Format_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(FamilyNameFirst)))
            {
                this.OnPropertyChanged(nameof(this.FamilyNameFirst));
                this.OnPropertyChanged(nameof(this.ShowNameOrder));
            }
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }

        private void CommandsBind()
        {
            this.AddCommand = new RelayCommand((p) => this.AddCommand_Execute(p), null);
            this.DeleteCommand = new RelayCommand((p) => this.DeleteCommand_Execute(p), (p) => this.DeleteCommand_CanExecute(p));
        }

        private void AddCommand_Execute(object p)
        {
            // New columns start as Ignore columns and are added to the end of the list.
            this.Format.ColumnAdd(new ImportFormat.ColumnInfo(ImportFormat.ColumnType.Ignore, 0));
        }

        private bool DeleteCommand_CanExecute(object p)
        {
            // Enabled only when the command parameter is a column entry.
            return p is ImportFormat.ColumnInfo;
        }

        private void DeleteCommand_Execute(object p)
        {
            this.Format.ColumnRemove((p as ImportFormat.ColumnInfo));
        }
    }
}
