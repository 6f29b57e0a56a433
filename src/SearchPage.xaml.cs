/*
 * Code-behind for a search-results page whose list is bound to a search view model shared through
 * Global. It switches between the results list and an empty-state panel depending on the item
 * count, and it stops two kinds of columns from being resized below fixed minimums. The header
 * check-all box is applied to every result on the UI thread after a background delay, while a wait
 * dialog is shown. Locate walks the selected result's backslash-separated path through the
 * quick-scan or deep-scan tree on the tree page and selects the matching entry in that page's
 * lists.
 */
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using DalvoVel.Properties;
using System.Windows.Threading;
using System.ComponentModel.Design;
using System.Security.Policy;
using System.IO;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace DalvoVel
{
    public partial class SearchPage : Page
    {
        public SearchPage()
        {
            InitializeComponent();
            SearchView.DataContext = Global._SearchViewModel;
        }
        /// <summary>
        /// Shows the empty-state panel in place of the list when the shared result collection has
        /// no items. Otherwise it shows the list and hides the panel.
        /// </summary>
        public void ShowResultsOrEmptyState()
        {
            if (Global._SearchViewModel.ChildrenList.Count == 0)
            {
                SearchView.Visibility = System.Windows.Visibility.Hidden;
                EmptySearch.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                SearchView.Visibility = System.Windows.Visibility.Visible;
                EmptySearch.Visibility = System.Windows.Visibility.Hidden;
            }

        }
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Clamps the column to a 60-pixel minimum. For example, dragging it to 45 snaps it
            // back to 60, and a width of exactly 60 is also reassigned 60.
            if (sizeChangedEventArgs.NewSize.Width <= 60.0)
            {
                sizeChangedEventArgs.Handled = true;
                ((GridViewColumnHeader)sender).Column.Width = 60.0;
            }
        }

        private void GridViewColumnHeader_SizeChangedDate(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Same clamp for the date column, with a 100-pixel minimum.
            if (sizeChangedEventArgs.NewSize.Width <= 100.0)
            {
                sizeChangedEventArgs.Handled = true;
                ((GridViewColumnHeader)sender).Column.Width = 100.0;
            }
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

            // Re-evaluates list versus empty state after a row check box is clicked, using the
            // same rule as ShowResultsOrEmptyState.
            if (Global._SearchViewModel.ChildrenList.Count == 0)
            {
                SearchView.Visibility = System.Windows.Visibility.Hidden;
                EmptySearch.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                SearchView.Visibility = System.Windows.Visibility.Visible;
                EmptySearch.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void CheckallName_Click(object sender, RoutedEventArgs e)
        {
            // Two threads start together: one runs MainWindow.CallLoadingGif and the other runs
            // CheckValue. Neither is joined, so the click handler returns at once.
            Thread myThread = new Thread(() => MainWindow.CallLoadingGif());
            myThread.Start();
            Thread t1 = new Thread(() => CheckValue());
            t1.Start();
        }
        public void CheckValue()
        {

            // Runs on a worker thread, so this two-second wait does not block the UI. Everything
            // that touches controls is marshalled through the dispatcher below.
            System.Threading.Thread.Sleep(2000);

            Application.Current.Dispatcher.Invoke((Action)delegate ()
            {
                // The check-all box lives inside the header's template, so it has to be found by
                // name in that template rather than through a field.
                CheckBox all = (CheckBox)HeaderNameGridViewSearch.Template.FindName("CheckallName", HeaderNameGridViewSearch);
                // IsChecked is a nullable bool, so an indeterminate state counts as unchecked and
                // clears every item.
                if (all.IsChecked == true)
                {

                    for (int i = 0; i < Global._SearchViewModel.ChildrenList.Count; i++)
                    {
                        Global._SearchViewModel.ChildrenList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int i = 0; i < Global._SearchViewModel.ChildrenList.Count; i++)
                    {
                        Global._SearchViewModel.ChildrenList[i].IsChecked = false;
                    }
                }
                if (Global.pleasewaitDialog != null)
                {
                    // The field is set to null after Close so that later code finds no open dialog
                    // to close a second time.
                    Global.pleasewaitDialog.Close();

                    Global.pleasewaitDialog = null;
                }
            }
            );
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void AddfileSearch_click(object sender, RoutedEventArgs e)
        {

            Dialogs.AddFileType dlg = new Dialogs.AddFileType();
            dlg.ShowDialog();
        }
        private void HeaderNameGridViewSearch_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Sets a shared flag in Global when the name header is double-clicked.
            Global.bSkipDoubleClick = true;
        }
        private void Locate_Click(object sender, RoutedEventArgs e)
        {
            // Clears the shared double-click flag before locating. The event is marked handled so
            // it goes no further up the tree.
            Global.DoubleClickedSearch = false;
            if (SearchView.SelectedItem != null)
            {
                LocateOnTree(((SearchViewModel)SearchView.SelectedItem).Name, ((SearchViewModel)SearchView.SelectedItem).Path);
            }
            e.Handled = true;
        }
        private void LocateOnTree(string name, string path)
        {
            // Turns on the tree page's AllFiles option before the walk if it is off.
            if (Global.TreePagexaml.AllFiles.IsChecked == false)
            {
                Global.TreePagexaml.AllFiles.IsChecked = true;
            }
            int i = 1, j = 0, k = 0;
            string[] paths = path.Split('\\');
            // The scan root comes from Global.PathDriveName, or from Scan.GetScannedPath() when
            // that is empty or null. Its segment count is the index of the first segment in the
            // result path that lies below the root.
            string[] driveScan; if (Global.PathDriveName == "" || Global.PathDriveName == null) driveScan = Scan.GetScannedPath().Split('\\'); else driveScan = Global.PathDriveName.Split('\\');
            // Example: a root that splits into two segments sets i to 2, so paths[2] is the first
            // segment after the root. That segment decides between the quick-scan tree and the
            // deep-scan tree.
            i = driveScan.Count();
            {
                if (paths[i] == "Existing Files" || paths[i] == "Deleted Files")
                {
                    ObservableCollection<PersonViewModel> _children = Global.TreePagexaml._familyTree._quickscan[0]._children;
                    Person node = new Person();
                    do
                    {
                        // Each pass of the do loop looks among the current children for the one
                        // named paths[i], descends into it, and moves i to the next segment.
                        foreach (PersonViewModel child in _children)
                        {
                            if (child.Name == paths[i])
                            {
                                // The path is expected to end in a backslash, so its last segment
                                // is empty and Length-2 is the file's parent folder. That folder
                                // is recorded in node so the tree page can select it.
                                if (i == paths.Length - 2)
                                {
                                    node.Name = child.Name;
                                    node.dwSelfNum = child.dwSelfNum;
                                    node.CurrentAddress = child.CurrentAddress;
                                }
                                _children = child._children;
                                i++;
                                break;
                            }
                            else if (child.CurrentAddress == _children[_children.Count - 1].CurrentAddress && child.Name == _children[_children.Count - 1].Name && child.Name != paths[i])
                            {
                                Global.TreePagexaml.GotNode = false;
                                return;
                            }
                        }
                    } while (i < paths.Length && paths[i] != "");
                    Global.qs_nodeDetails.Clear();
                    // Finds the file's position among those children. k counts the non-matching
                    // entries, and j takes k on a match; for children [a, b, c] and name c, j ends
                    // as 2. If nothing matches, j stays 0.
                    foreach (PersonViewModel child in _children)
                    {
                        if (child.Name == name)
                        {
                            j = k;
                        }
                        else
                        {
                            k++;
                        }
                    }
                    // Simulates a click on the tree page's Back button, then selects the recorded
                    // folder through the tree page.
                    Global.TreePagexaml.Back.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.IsselectedFromIndexLocate(Global.TreePagexaml._familyTree._quickscan[0]._children, node);
                    // Selection by index assumes that _familyTreeList.ChildrenList holds the
                    // folder's children in the same order as the tree node that was walked.
                    Global.TreePagexaml.ListViewQuick.SelectedItem = Global.TreePagexaml._familyTreeList.ChildrenList[j];
                    Global.TreePagexaml.ListViewQuick.SelectedValue = Global.TreePagexaml._familyTreeList.ChildrenList[j];
                    // In large view the second list is also selected, focused and scrolled. The
                    // small list gets the same treatment afterwards in every case.
                    if (Global.TreePagexaml.LargeView.IsChecked)
                    {
                        Global.TreePagexaml.QuickScanLargeView.SelectedItem = Global.TreePagexaml._familyTreeList.ChildrenList[j];
                        Global.TreePagexaml.QuickScanLargeView.SelectedValue = Global.TreePagexaml._familyTreeList.ChildrenList[j];
                        Global.TreePagexaml.QuickScanLargeView.Focus();
                        Global.TreePagexaml.QuickScanLargeView.ScrollIntoView(Global.TreePagexaml.QuickScanLargeView.SelectedValue);
                    }
                    Global.TreePagexaml.ListViewQuick.Focus();
                    Global.TreePagexaml.ListViewQuick.ScrollIntoView(Global.TreePagexaml.ListViewQuick.SelectedValue);
                }
                else
                {
                    ObservableCollection<DeepScanViewModel> _childrenDeep = Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep;
                    DeepScanNodes node = new DeepScanNodes();
                    // Deep-scan paths may carry a "Deep Scan" segment at index 1. In that case the
                    // walk starts at index 2 instead of at the root's segment count.
                    if (paths[1] == "Deep Scan") i = 2;
                    do
                    {
                        foreach (DeepScanViewModel child in _childrenDeep)
                        {
                            if (child.Name == paths[i])
                            {
                                if (i == paths.Length - 2)
                                {
                                    node.Name = child.Name;
                                    node.dwSelfNum = child.dwSelfNum;
                                    node.CurrentAddress = child.CurrentAddress;
                                }
                                // The search reads the root's ChildrenDeep but descends through
                                // each child's _ChildrenDeep.
                                _childrenDeep = child._ChildrenDeep;
                                i++;
                                break;
                            }
                            else if (child.CurrentAddress == _childrenDeep[_childrenDeep.Count - 1].CurrentAddress && child.Name == _childrenDeep[_childrenDeep.Count - 1].Name && child.Name != paths[i])
                            {
                                Global.TreePagexaml.GotNode = false;
                                return;
                            }
                        }
                    } while (i < paths.Length && paths[i] != "");
                    Global.ds_nodeDetails.Clear();
                    // Computes the file's index among the deep-scan children in the same way as in
                    // the quick-scan branch.
                    foreach (DeepScanViewModel child in _childrenDeep)
                    {
                        if (child.Name == name)
                        {
                            j = k;
                        }
                        else
                        {
                            k++;
                        }
                    }
                    Global.TreePagexaml.Back.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.IsselectedFromIndexLocateDeep(Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep, node);
                    // Selection is skipped when the deep list has no collection, so the method
                    // then ends with only the tree selection.
                    if (Global.TreePagexaml._dsfamilyTreeList.ChildrenList != null)
                    {
                        Global.TreePagexaml.ListViewDeep.SelectedItem = Global.TreePagexaml._dsfamilyTreeList.ChildrenList[j];
                        Global.TreePagexaml.ListViewDeep.SelectedValue = Global.TreePagexaml._dsfamilyTreeList.ChildrenList[j];
                        if (Global.TreePagexaml.LargeView.IsChecked)
                        {
                            Global.TreePagexaml.QuickScanLargeView.SelectedItem = Global.TreePagexaml._dsfamilyTreeList.ChildrenList[j];
                            Global.TreePagexaml.QuickScanLargeView.SelectedValue = Global.TreePagexaml._dsfamilyTreeList.ChildrenList[j];
                            Global.TreePagexaml.QuickScanLargeView.Focus();
                            Global.TreePagexaml.QuickScanLargeView.ScrollIntoView(Global.TreePagexaml.QuickScanLargeView.SelectedValue);
                        }
                        Global.TreePagexaml.ListViewDeep.Focus();
                        Global.TreePagexaml.ListViewDeep.ScrollIntoView(Global.TreePagexaml.ListViewDeep.SelectedValue);
                    }
                }
            }
        }
    }
}
