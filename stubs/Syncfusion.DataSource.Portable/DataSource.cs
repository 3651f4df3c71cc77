// Stand-in for Syncfusion.DataSource.Portable: the sort descriptors a list view orders its items by.
using System.Collections.ObjectModel;

namespace Syncfusion.DataSource
{
    public enum ListSortDirection
    {
        Ascending, Descending
    }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public class DataSource
    {
        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();
    }
}
