using System;
using System.ComponentModel;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;

namespace Vitesse.UI
{
    /// <summary>
    /// Joins a SearchBox to a grid: as the search text changes, the first record whose search
    /// field (the box's SearchField, else "Name") starts with the text, ignoring case, becomes
    /// the active and only selected record and is brought into view.
    /// </summary>
    class XamDataGridSearch
    {
        private readonly XamDataGrid grid;
        private readonly SearchBox box;

        public XamDataGridSearch(XamDataGrid grid, SearchBox box)
        {
            this.grid = grid;
            this.box = box;
            box.SearchStringChanged += Box_SearchStringChanged;
        }

        /// <summary>
        /// Empties the search text, so the next search starts afresh.
        /// </summary>
        public void ClearTarget()
        {
            box.SearchString = "";
        }

        public void Detach()
        {
            box.SearchStringChanged -= Box_SearchStringChanged;
        }

        private void Box_SearchStringChanged(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            string fieldName = box.SearchField ?? "Name";
            // A field bound elsewhere (AlternateBinding) is read through its binding path.
            Field field = grid.DefaultFieldLayout.Fields[fieldName];
            Binding binding = field != null ? field.AlternateBinding as Binding : null;
            string path = binding != null && binding.Path != null ? binding.Path.Path : fieldName;

            foreach (Record record in grid.Records)
            {
                DataRecord dataRecord = record as DataRecord;
                if (dataRecord == null)
                    continue;
                object value = PathValue(dataRecord.DataItem, path);
                if (value != null && value.ToString().StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                {
                    grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    grid.ActiveRecord = dataRecord;
                    dataRecord.IsSelected = true;
                    grid.BringRecordIntoView(dataRecord);
                    return;
                }
            }
        }

        /// <summary>
        /// Follows a dotted property path; TypeDescriptor also reads the columns of a DataRowView.
        /// </summary>
        private static object PathValue(object item, string path)
        {
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                    return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
                if (property == null)
                    return null;
                item = property.GetValue(item);
            }
            return item;
        }
    }
}
