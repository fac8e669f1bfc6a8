// Stand-in for Telerik's WPF controls (RadGridView, RadWindow), which no package registry here
// serves: only the members that MIBImport's code and XAML use, over WPF's own DataGrid and Window.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using GridViewColumnCollection = Telerik.Windows.Controls.GridView.GridViewColumnCollection;
using Telerik.Windows.Data;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A grid whose columns are found by UniqueName and whose rows are filtered by FilterDescriptors.
    /// It has no new-item row, and generates no column for a property marked
    /// Display(AutoGenerateField = false).
    /// </summary>
    public class RadGridView : DataGrid
    {
        private readonly GridViewColumnCollection _columns;
        private readonly ObservableCollection<FilterDescriptor> _filterDescriptors = new ObservableCollection<FilterDescriptor>();

        public RadGridView()
        {
            _columns = new GridViewColumnCollection(base.Columns);
            CanUserAddRows = false;
            _filterDescriptors.CollectionChanged += FilterDescriptors_CollectionChanged;
        }

        public new GridViewColumnCollection Columns
        {
            get { return _columns; }
        }

        public ObservableCollection<FilterDescriptor> FilterDescriptors
        {
            get { return _filterDescriptors; }
        }

        public bool ShowGroupPanel { get; set; }

        /// <summary>
        /// The column shown at the given position, or null.
        /// </summary>
        public GridViewColumn ColumnFromDisplayIndex(int displayIndex)
        {
            return _columns.FirstOrDefault(c => c.Column.DisplayIndex == displayIndex);
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            var property = e.PropertyDescriptor as PropertyDescriptor;
            var display = property == null ? null : property.Attributes[typeof(DisplayAttribute)] as DisplayAttribute;
            e.Cancel = display != null && display.GetAutoGenerateField() == false;
            base.OnAutoGeneratingColumn(e);
        }

        private void FilterDescriptors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_filterDescriptors.Count == 0)
                Items.Filter = null;
            else
                Items.Filter = item => _filterDescriptors.All(f => f.Matches(item));
        }
    }

    /// <summary>
    /// A grid column; each wraps the WPF column that shows it.
    /// </summary>
    public abstract class GridViewColumn : DependencyObject
    {
        private string _uniqueName;

        protected GridViewColumn()
        {
            IsFilterable = true;
        }

        public string UniqueName
        {
            get { return _uniqueName; }
            set { _uniqueName = value; Column.Header = value; }
        }

        public bool IsFilterable { get; set; }

        public bool IsReadOnly
        {
            get { return Column.IsReadOnly; }
            set { Column.IsReadOnly = value; }
        }

        public abstract DataGridColumn Column { get; }
    }

    /// <summary>
    /// A column that shows the value its binding reads.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        private readonly DataGridTextColumn _column = new DataGridTextColumn();

        public BindingBase DataMemberBinding
        {
            get { return _column.Binding; }
            set { _column.Binding = value; }
        }

        public override DataGridColumn Column
        {
            get { return _column; }
        }
    }

    /// <summary>
    /// A column whose value is picked from ItemsSource.
    /// </summary>
    public class GridViewComboBoxColumn : GridViewColumn
    {
        private readonly DataGridComboBoxColumn _column = new DataGridComboBoxColumn();

        public BindingBase DataMemberBinding
        {
            get { return _column.SelectedValueBinding; }
            set { _column.SelectedValueBinding = value; }
        }

        public string SelectedValueMemberPath
        {
            get { return _column.SelectedValuePath; }
            set { _column.SelectedValuePath = value; }
        }

        public string DisplayMemberPath
        {
            get { return _column.DisplayMemberPath; }
            set { _column.DisplayMemberPath = value; }
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return _column.ItemsSource; }
            set { _column.ItemsSource = value; }
        }

        public override DataGridColumn Column
        {
            get { return _column; }
        }
    }

    /// <summary>
    /// A window that hosts a control, shown with ShowDialog and closed with Close.
    /// </summary>
    public class RadWindow : Window
    {
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest element of type T above the element, or null.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element;
            do
            {
                parent = (parent is Visual ? VisualTreeHelper.GetParent(parent) : null) ?? LogicalTreeHelper.GetParent(parent);
            }
            while (parent != null && !(parent is T));
            return (T)parent;
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A grid's columns, by position or UniqueName; each added column is shown by the grid.
    /// </summary>
    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        private readonly ObservableCollection<DataGridColumn> _shown;

        public GridViewColumnCollection(ObservableCollection<DataGridColumn> shown)
        {
            _shown = shown;
        }

        public GridViewColumn this[string uniqueName]
        {
            get { return this.FirstOrDefault(c => c.UniqueName == uniqueName); }
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            base.InsertItem(index, item);
            _shown.Insert(index, item.Column);
        }
    }
}

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsEqualTo,
        Contains
    }

    /// <summary>
    /// Keeps the rows whose Member property matches Value by Operator.
    /// </summary>
    public class FilterDescriptor
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool Matches(object item)
        {
            var property = item.GetType().GetProperty(Member);
            string text = Convert.ToString(property == null ? null : property.GetValue(item, null)) ?? "";
            string value = Convert.ToString(Value) ?? "";
            if (Operator == FilterOperator.Contains)
                return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            return string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
