/*
 * Describes how a delimited text file of skaters is laid out: a separator, a string of comment
 * characters, a name order and an ordered list of columns. Each column is tagged with the kind of
 * data it holds. The order of Columns gives each entry's 1-based ColNum, and specialCols maps
 * every kind except Ignore to the single column holding it, so ColumnIndex needs no scan. Each
 * added column is subscribed to, and ColumnTypesCheck reruns whenever its ColType changes. That
 * check keeps each kind on at most one column and keeps Name apart from FamilyName and GivenName.
 * ToJson and FromJson round-trip the settings and the column kinds in order.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Vitesse.Lib;
using Vitesse.Json;
using System.Runtime.CompilerServices;

namespace Vitesse.Competition.Skaters
{
    public class ImportFormat : INotifyPropertyChanged 
    {
        /// <summary>
        /// One column of the layout: its kind and its 1-based position. ColNum stays 0 until
        /// ColumnAdd numbers it, and changes raise PropertyChanged, which the owning ImportFormat
        /// listens to.
        /// </summary>
        public class ColumnInfo : INotifyPropertyChanged
        {
            private int colNum;
            private ColumnType colType;

            public ColumnInfo(ColumnType colType = ColumnType.Ignore, int colNum = 0)
            {
                ColType = colType;
                ColNum = colNum;
            }

            public int ColNum { get { return colNum; } set { SetField(ref colNum, value); } }
            public ColumnType ColType { get { return colType; } set { SetField(ref colType, value); } }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
            {
                // Equal values return false and raise no event, so giving a column the kind it
                // already has does not rerun the owner's type check.
                if (EqualityComparer<T>.Default.Equals(field, value)) return false;
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
        }

        public enum ColumnType
        {
            [Description("Ignore")] Ignore,
            [Description("Name")] Name,
            [Description("Family Name")] FamilyName,
            [Description("Given Name")] GivenName,
            [Description("Age Class")] AgeClass,
            [Description("Country")] IOC,
            [Description("Number")] RaceNumber,
            [Description("Organization")] Club,
        }

        public static EnumDescriptions<ColumnType> ColumnTypeDescriptions = new EnumDescriptions<ColumnType>();

        /// <summary>
        /// Order here is the file order; ColumnsRenumber keeps each ColNum equal to its position
        /// plus one after removals and moves.
        /// </summary>
        public ObservableCollection<ColumnInfo> Columns { get; private set; } = new ObservableCollection<ColumnInfo>();
        private string name;
        private char separator;
        private bool familyNameFirst;
        private string commentChars = "";

        /// <summary>
        /// Returned by ColumnIndex for Ignore and for kinds that no column holds.
        /// </summary>
        public const int ColNotPresent = -1;

        private const char defaultSeparator = '\t';
        private const string key_name = "name";
        private const string key_columns = "columns";
        private const string key_comments = "comments";
        private const string key_nameOrder = "nameorder";
        private const string key_separator = "separator";

        /// <summary>
        /// Holds one entry per kind except Ignore, each either null or the column carrying that
        /// kind. Looking up Ignore would throw KeyNotFoundException, which is why callers test for
        /// Ignore first.
        /// </summary>
        private Dictionary<ColumnType, ColumnInfo> specialCols = new Dictionary<ColumnType, ColumnInfo>()
        {
            { ColumnType.Name, null }, { ColumnType.FamilyName, null } , { ColumnType.GivenName, null }, { ColumnType.IOC, null },
            { ColumnType.AgeClass, null }, { ColumnType.RaceNumber, null }, { ColumnType.Club, null }
        };

        public ImportFormat(string name)
        {
            Name = name;
            Separator = defaultSeparator;
            // The flag only counts while a Name column exists; otherwise FamilyNameFirst is
            // computed from the column positions.
            familyNameFirst = true;
        }

        public ImportFormat(JToken o)
        {
            FromJson(o);
        }

        public string Name 
        { 
            get { return name; } 
            set
            {
                // A null or blank name is refused and the old name kept, but PropertyChanged still
                // fires for Name, so a bound editor can reread it and show the kept value.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    SetField(ref name, value);
                }
                else OnPropertyChanged();
            }
        }
        public char Separator { get { return separator; } set { SetField(ref separator, value); } }
        /// <summary>
        /// With separate name columns the answer comes from their positions. FamilyName at index 2
        /// and GivenName at index 0 gives 2 &lt;= 0, so false. A missing column counts as -1, so
        /// with neither present the result is true.
        /// </summary>
        public bool FamilyNameFirst
        {
            get 
            {
                // If Name column exists, it determines the order
                if (specialCols[ColumnType.Name] != null) return familyNameFirst;

                // Otherwise, which comes first, FamilyName or GivenName
                if (ColumnIndex(ColumnType.FamilyName) <= ColumnIndex(ColumnType.GivenName)) return true;
                else return false;
            }
            // Only the stored flag changes, and the getter uses it just while a Name column
            // exists.
            set { SetField(ref familyNameFirst, value); }
        }
        public string CommentChars { get { return commentChars; } set { SetField(ref commentChars, value); } }

        /// <summary>
        /// Converts the 1-based ColNum to a 0-based index, e.g. ColNum 3 gives 2.
        /// </summary>
        public int ColumnIndex(ColumnType type)
        {
            if (type == ColumnType.Ignore) return ColNotPresent;

            ColumnInfo info = specialCols[type];
            if (info != null) return info.ColNum - 1;
            return ColNotPresent;
        }
        public bool ColumnPresent(ColumnType type) { return ColumnIndex(type) != ColNotPresent; }

        public void ColumnAdd(ColumnInfo column)
        {
            if (!Columns.Contains(column))
            {
                // New columns always go last, so the next 1-based number is the current count plus
                // one.
                column.ColNum = Columns.Count + 1;
                Columns.Add(column);
                column.PropertyChanged += Column_PropertyChanged;
                // Runs here because the column's kind was set before it was subscribed, so no
                // change event carried it.
                ColumnTypesCheck(column);
                // The FamilyNameFirst getter switches its source when a Name column appears, so
                // listeners are told to reread it.
                if (column.ColType == ColumnType.Name) OnPropertyChanged("FamilyNameFirst");
            }
        }

        public void ColumnRemove(ColumnInfo column)
        {
            if (Columns.Contains(column))
            {
                column.PropertyChanged -= Column_PropertyChanged;
                Columns.Remove(column);
                // Frees the kind for another column; guarded because specialCols has no Ignore
                // key.
                if (column.ColType != ColumnType.Ignore) specialCols[column.ColType] = null;
                if (column.ColType == ColumnType.Name) OnPropertyChanged("FamilyNameFirst");
                // Closes the gap so later columns move up one number.
                ColumnsRenumber();
            }
        }

        public void ColumnMove(ColumnInfo column, int newIndex)
        {
            if (Columns.Contains(column))
            {
                int oldIndex = Columns.IndexOf(column);
                // Out-of-range targets are clamped, e.g. 10 with four columns becomes 3, and -2
                // becomes 0.
                if (oldIndex != newIndex)
                {
                    if (newIndex < 0) newIndex = 0;
                    else if (newIndex >= Columns.Count) newIndex = Columns.Count - 1;
                }
                Columns.Move(oldIndex, newIndex);
                ColumnsRenumber();
            }
        }

        /// <summary>
        /// specialCols entries are reset along with the list, so FromJson can rebuild both from
        /// nothing.
        /// </summary>
        public void ColumnsClear()
        {
            Columns.Clear();
            specialCols[ColumnType.Name] = null;
            specialCols[ColumnType.FamilyName] = null;
            specialCols[ColumnType.GivenName] = null;
            specialCols[ColumnType.IOC] = null;
            specialCols[ColumnType.AgeClass] = null;
            specialCols[ColumnType.RaceNumber] = null;
            specialCols[ColumnType.Club] = null;
        }

        private void ColumnsRenumber()
        {
            int num = 1;
            foreach (ColumnInfo c in Columns) c.ColNum = num++;
        }

        /// <summary>
        /// Brings specialCols in line after col gets a kind, whether from ColumnAdd or from a
        /// ColType change.
        /// </summary>
        private void ColumnTypesCheck(ColumnInfo col)
        {
            // Loops over a copied key list so entries can be reassigned inside the loop. This
            // first pass drops any kind col held before its kind changed.
            foreach (ColumnType t in specialCols.Keys.ToList())
            {
                if (t != col.ColType && specialCols[t] == col) specialCols[t] = null;
            }
            // Nothing more is needed for Ignore or when col already owns its kind.
            if (col.ColType != ColumnType.Ignore && specialCols[col.ColType] != col)
            {
                if (specialCols[col.ColType] != null)
                {
                    // The map points at col before the previous owner is set to Ignore. That
                    // assignment raises a change event that reenters this method for the previous
                    // owner, which then finds no entry still naming it.
                    ColumnInfo alreadySelected = specialCols[col.ColType];
                    specialCols[col.ColType] = col;
                    alreadySelected.ColType = ColumnType.Ignore;
                }
                else
                {
                    specialCols[col.ColType] = col;
                }
                // When setting name set others to null
                if (col.ColType == ColumnType.Name)
                {
                    // Name and the separate name kinds exclude each other, so existing FamilyName
                    // and GivenName columns are reset to Ignore. Again the map is cleared first.
                    if (specialCols[ColumnType.FamilyName] is ColumnInfo ff)
                    {
                        specialCols[ColumnType.FamilyName] = null;
                        ff.ColType = ColumnType.Ignore;
                    }
                    if (specialCols[ColumnType.GivenName] is ColumnInfo fg)
                    {
                        specialCols[ColumnType.GivenName] = null;
                        fg.ColType = ColumnType.Ignore;
                    }
                }
                // Else set name to null
                else if (col.ColType == ColumnType.FamilyName || col.ColType == ColumnType.GivenName)
                {
                    // Choosing either separate name kind retires a Name column in the same way.
                    if (specialCols[ColumnType.Name] is ColumnInfo fn)
                    {
                        specialCols[ColumnType.Name] = null;
                        fn.ColType = ColumnType.Ignore;
                    }
                }
            }
        }

        private void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ColType changes matter; ColNum changes from renumbering are ignored.
            if (e.PropertyName.Equals("ColType")) ColumnTypesCheck((ColumnInfo)sender);
        }

        /// <summary>
        /// Returns a message for the first problem found, or null when the name columns are usable:
        /// either a Name column, or both FamilyName and GivenName.
        /// </summary>
        public string HasErrors()
        {
            if (specialCols[ColumnType.Name] == null && specialCols[ColumnType.FamilyName] == null && specialCols[ColumnType.GivenName] == null) return "No name column";
            if (specialCols[ColumnType.FamilyName] != null && specialCols[ColumnType.GivenName] == null) return "No given name column";
            if (specialCols[ColumnType.GivenName] != null && specialCols[ColumnType.FamilyName] == null) return "No family name column";
            return null;
        }

        public JObject ToJson()
        {
            // nameorder stores the computed FamilyNameFirst, so with separate name columns it
            // records their order rather than the stored flag.
            JObject o = new JObject(
                new JProperty(key_name, Name),
                new JProperty(key_separator, Separator.ToString()),
                new JProperty(key_nameOrder, FamilyNameFirst),
                new JProperty(key_comments, CommentChars)
                );

            JArray a = new JArray();
            foreach (ColumnInfo c in Columns)
            {
                // Only the kinds are written, by enum name; position in the array stands for the
                // column number.
                a.Add(c.ColType.ToString());
            }
            o.Add(new JProperty(key_columns, a));

            return o;
        }

        private void FromJson(JToken o)
        {
            Name = JsonParser.GetString(o, key_name, null, null);
            // Only the first character of the stored string is used as the separator.
            Separator = JsonParser.GetString(o, key_separator, null, defaultSeparator.ToString())[0];
            FamilyNameFirst = JsonParser.GetBool(o, key_nameOrder, null, true);
            CommentChars = JsonParser.GetString(o, key_comments, null, "");

            // Columns are rebuilt through ColumnAdd, so numbering, subscriptions and type checks
            // run as they do for manual edits.
            ColumnsClear();
            IEnumerable<JToken> columns = JsonParser.GetArray(o, key_columns);
            foreach (JToken e in columns)
            {
                // Enum.Parse expects the enum names that ToJson writes and throws on any other
                // text.
                ColumnType columnType = (ColumnType)Enum.Parse(typeof(ColumnType), e.ToString());
                ColumnInfo info = new ColumnInfo(columnType);
                ColumnAdd(info);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
