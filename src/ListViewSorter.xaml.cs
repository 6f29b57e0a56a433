/*
 * Gives a ListView click-to-sort columns. A header click reads the clicked column's binding path,
 * hands it to one shared comparer, and installs that comparer as the view's custom sort. The
 * comparer reads the named property from both items by reflection and keeps a direction for each
 * property name, flipping it every time that name is set. Clicking the same header again reverses
 * the order, and each column keeps its own last direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for ListViewSorter.xaml
    /// </summary>
    public partial class ListViewSorter : ListView
    {
        #region Properties
        CustomSorter _customSorter = new CustomSorter();
        ListSortDirection _sortDirection = ListSortDirection.Ascending;
        #endregion Properties
        #region Commands
        #endregion Commands
        #region Methods

        public class CustomSorter : IComparer
        {
            #region Private Members
            /// <summary>
            /// Holds one direction per property name and keeps it when the user switches columns,
            /// so returning to a column flips that column's stored direction rather than starting
            /// fresh.
            /// </summary>
            Dictionary<string, ListSortDirection> _dictOfSortDirections = new Dictionary<string, ListSortDirection>();
            #endregion Private Members
            #region IComparer Members
            public int Compare(object x, object y)
            {
                // The property is looked up on x's runtime type and then read from y as well, so
                // all items must share that property. If the property is missing, every pair
                // compares equal and the order is left to the view.
                PropertyInfo pi = x.GetType().GetProperty(_sortPropertyName);
                if (pi != null)
                {
                    object xValue = pi.GetValue(x);
                    object yValue = pi.GetValue(y);
                    // A null value is not IComparable, so a pair where either side is null or not
                    // comparable counts as equal.
                    if ((!(xValue is IComparable)) || (!(yValue is IComparable)))
                        return 0;
                    // Descending order is produced by swapping the operands rather than by
                    // negating the result.
                    if (_dictOfSortDirections[_sortPropertyName] == ListSortDirection.Ascending)
                        return ((IComparable)xValue).CompareTo(yValue);
                    else
                        return ((IComparable)yValue).CompareTo(xValue);
                }
                return 0;
            }
            #endregion IComparer Members
            #region Properties
            private string _sortPropertyName;
            public string SortPropertyName
            {
                get { return _sortPropertyName; }
                set
                {
                    _sortPropertyName = value;
                    if (!_dictOfSortDirections.ContainsKey(_sortPropertyName))
                    {
                        _dictOfSortDirections.Add(_sortPropertyName, ListSortDirection.Ascending);
                    }
                    // Example: the first time "Size" is set, it is added as Ascending and then
                    // flipped, so the first click sorts Descending and the second sorts Ascending.
                    _dictOfSortDirections[_sortPropertyName] = _dictOfSortDirections[_sortPropertyName] == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
            }
            #endregion Properties
        }
        #endregion Methods
        #region Events
        #endregion Events
        #region View events
        #endregion View events

        #region Constructor
        public ListViewSorter()
        {
            InitializeComponent();
        }
        #endregion Constructor

        void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // Clicks that bubble up from anything other than a column header are ignored.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null)
                return;

            {
                Sort(headerClicked);
            }
        }

        private void Sort(GridViewColumnHeader columnHeader)
        {
            // Only columns with a DisplayMemberBinding sort. Its path, such as "Size", becomes the
            // property name. Columns that only have a CellTemplate are skipped, and so is the
            // padding header right of the last column, which has no column.
            Binding columnBinding = columnHeader.Column?.DisplayMemberBinding as Binding;
            if (columnBinding != null)
            {
                // The cast needs the default view of ItemsSource to be a ListCollectionView, which
                // WPF creates for IList sources. Any other view type throws here.
                ListCollectionView lstView = (ListCollectionView)CollectionViewSource.GetDefaultView(this.ItemsSource);
                _customSorter.SortPropertyName = columnBinding.Path.Path;
                // Assigning CustomSort refreshes the view. The same comparer instance is assigned
                // on every click, and the refresh applies the direction that was just flipped.
                lstView.CustomSort = _customSorter;
            }
        }
    }
}
