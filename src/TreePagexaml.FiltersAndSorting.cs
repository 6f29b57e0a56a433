/*
 * Keeps the page's file lists, the preview window and the file-type filter checkboxes in step with
 * each other. PreviewUpdate binds the active list (deep scan, quick scan or search results) into
 * the preview window's list box and selects the entry whose address matches. RefreshDeepScanList
 * rebuilds the deep-scan list from Global.ds_GnodeDetails and reapplies any size or date order.
 * The sort handlers share listViewSortCol and listViewSortAdorner, which record the last sorted
 * column and direction; RefreshDeepScanList reads them back after a rebuild. The category checkbox
 * handlers copy their state into Global.advancefiltertab, recompute its filter with
 * filterboolvalueUpdate, and then reapply selection to the current quick or deep node.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Data.SQLite;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Runs its work on the UI thread through a blocking Dispatcher.Invoke, so a worker thread
        /// can call it and it returns only after the preview window is updated. The Global flags
        /// pick the list: deep-scan preview wins over quick-scan preview, and search results are
        /// used when neither flag is set. CurAdd identifies the item to select by its
        /// CurrentAddress.
        /// </summary>
        public void PreviewUpdate(IntPtr CurAdd)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                 {
                     if (Global.DS_PreviewLaunched)
                     {
                         // Items whose Size text is "0.00 bytes" or empty count as having no
                         // content and are left out of the number shown in the preview window.
                         int _childvisibleCount = 0;
                         // j ends as the match's index within the whole ChildrenList, zero-size
                         // items included, because it is incremented for every item passed over
                         // and not only for counted ones. For sizes ["0.00 bytes", "1.2 KB", "3
                         // MB"] with the third matching, j goes 0, 1, 2 and the loop breaks at 2.
                         int j = 0;
                         foreach (ViewModelDeep o in _dsfamilyTreeList.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 _childvisibleCount++;
                             }
                         }
                         Global.Preview_Window.CountSelecteditem.Content = _childvisibleCount.ToString();
                         Global.Preview_Window.ImageListbox.DataContext = _dsfamilyTreeList;
                         foreach (ViewModelDeep o in _dsfamilyTreeList.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 // A zero-size item never matches, even when its address equals
                                 // CurAdd, so the search moves past it.
                                 if (CurAdd == o.CurrentAddress)
                                 {
                                     break;
                                 }
                             }
                             j =j + 1;

                         }
                         // SelectedItem and SelectedValue are both set to the same object. The
                         // list box is then focused and scrolled so the selected entry comes into
                         // view.
                         Global.Preview_Window.ImageListbox.SelectedItem = _dsfamilyTreeList.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.SelectedValue = _dsfamilyTreeList.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.Focus();
                         Global.Preview_Window.ImageListbox.ScrollIntoView(Global.Preview_Window.ImageListbox.SelectedValue);
                     }
                     else if (Global.QS_PreviewLaunched)
                     {

                         // Same steps as the deep-scan branch, applied to the quick-scan view
                         // models held in _familyTreeList.
                         int _childvisibleCount = 0;
                         int j = 0;
                         foreach (ViewModel o in _familyTreeList.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 _childvisibleCount++;
                             }
                         }
                         Global.Preview_Window.CountSelecteditem.Content = _childvisibleCount.ToString();
                         Global.Preview_Window.ImageListbox.DataContext = _familyTreeList;
                         foreach (ViewModel o in _familyTreeList.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 if (CurAdd == o.CurrentAddress)
                                 {
                                     break;
                                 }
                             }
                             j =j + 1;

                         }
                         Global.Preview_Window.ImageListbox.SelectedItem = _familyTreeList.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.SelectedValue = _familyTreeList.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.Focus();
                         Global.Preview_Window.ImageListbox.ScrollIntoView(Global.Preview_Window.ImageListbox.SelectedValue);
                     }
                     else
                     {
                         // Search-result branch, used when neither preview flag is set. It reads
                         // from the shared Global._SearchViewModel.
                         int _childvisibleCount = 0;
                         int j = 0;
                         foreach (SearchViewModel o in Global._SearchViewModel.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 _childvisibleCount++;
                             }
                         }
                         Global.Preview_Window.CountSelecteditem.Content = _childvisibleCount.ToString();
                         // The list box here is not bound to Global._SearchViewModel itself. It
                         // gets a new SearchViewModel that holds only the items with a non-empty
                         // size.
                         SearchNodes data = new SearchNodes();
                         SearchViewModel eve = new SearchViewModel(data);
                         foreach (SearchViewModel o in Global._SearchViewModel.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 eve.ChildrenList.Add(o);
                             }
                         }
                         Global.Preview_Window.ImageListbox.DataContext = eve;
                         // The index is still taken over the full Global._SearchViewModel list and
                         // not over eve. The object at that index is the same instance that was
                         // added to eve, so it can be selected in the filtered list.
                         foreach (SearchViewModel o in Global._SearchViewModel.ChildrenList)
                         {
                             if (o.Size != "0.00 bytes" && o.Size != "")
                             {
                                 if (CurAdd == o.CurrentAddress)
                                 {
                                     break;
                                 }
                             }
                             j =j + 1;
                         }
                         Global.Preview_Window.ImageListbox.SelectedItem = Global._SearchViewModel.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.SelectedValue = Global._SearchViewModel.ChildrenList[j];
                         Global.Preview_Window.ImageListbox.Focus();
                         Global.Preview_Window.ImageListbox.ScrollIntoView(Global.Preview_Window.ImageListbox.SelectedValue);
                     }
                 }));
            }
            catch (Exception e)
            {
                // Exceptions thrown inside the dispatched action pass out of Invoke and are logged
                // here under this method's name.
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "PreviewUpdate");
            }
        }
        /// <summary>
        /// Rebuilds the deep-scan list from Global.ds_GnodeDetails and rebinds it. When the list
        /// view (not the large view) is showing, it reapplies the current size or date order. Each
        /// call replaces _dsfamilyTreeList with a new ViewModelDeep, so anything holding the old
        /// instance no longer reflects what is on screen.
        /// </summary>
        public void RefreshDeepScanList()
        {
            try
            {
                // While the preview is shown, some node must be selected. If none is, the first
                // one is selected and previewed. The Count check keeps index 0 valid.
                if (Global.ds_GnodeDetails.Count != 0 && Global.PreviewView)
                {
                    int i = 0;
                    for (i = 0; i < Global.ds_GnodeDetails.Count; i++)
                    {
                        if (Global.ds_GnodeDetails[i].IsSelected == true)
                            break;
                    }
                    // The loop leaves i equal to Count only when no node had IsSelected set.
                    if (i == Global.ds_GnodeDetails.Count)
                    {
                        Global.ds_GnodeDetails[0].IsSelected = true;
                        PreviewUpdateDeep(Global.ds_GnodeDetails[0]);
                    }
                }

                // db.RightTreeDeep turns the node details into the data wrapped by the new view
                // model.
                DeepScanNodes data = db.RightTreeDeep(Global.ds_GnodeDetails);
               
                _dsfamilyTreeList = new ViewModelDeep(data);
                // The size and date sorts bind ListViewDeep themselves, so the binding below is
                // needed only for other sort columns or when the large view is visible. In the
                // large view no size or date order is reapplied.
                if (listViewSortCol == HeaderDateGridviewDS && QuickScanLargeView.Visibility != System.Windows.Visibility.Visible)
                {
                    SortDateDeepNodes(_dsfamilyTreeList);
                }
                else if (listViewSortCol == HeaderSizeGridViewDS && QuickScanLargeView.Visibility != System.Windows.Visibility.Visible)
                {
                    SortSizeDeepNodes(_dsfamilyTreeList);
                }
                else
                {                    
                    // This binding goes through the dispatcher. The sort paths above set
                    // ListViewDeep.DataContext on the calling thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             if (QuickScanLargeView.Visibility == System.Windows.Visibility.Visible)
                             {
                                 QuickScanLargeView.DataContext = _dsfamilyTreeList;
                             }
                             else
                             {
                                 ListViewDeep.DataContext = _dsfamilyTreeList;
                             }
                         }));
                }

                // In detail view with the preview on, the pane is hidden first. The first child
                // whose IsVisibility is Visible is then selected and the pane is shown again.
                if (Global.DetailView && Global.PreviewView)
                {
                    PreviewPane.Visibility = System.Windows.Visibility.Hidden;
                    foreach (ViewModelDeep item in _dsfamilyTreeList.ChildrenList)
                    {
                        if (item.IsVisibility == System.Windows.Visibility.Visible)
                        {
                            item.IsSelected = true;
                            PreviewPane.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                        // Only items before the first visible one are deselected; items after the
                        // break keep their IsSelected value. If no item is visible, every selected
                        // child is cleared and the pane stays hidden.
                        if (item.IsSelected)
                            item.IsSelected = false;
                    }
                }
            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "RefreshDeepScanList");
            }
        }
        
        /// <summary>
        /// Reorders the deep-scan children by _DeepScanNodes.ullSize in the direction already held
        /// by listViewSortAdorner, without toggling it; RefreshDeepScanList uses it to restore the
        /// size order after a rebuild. It does nothing unless the size column is the current sort
        /// column. It reads from node but writes into _dsfamilyTreeList; RefreshDeepScanList passes
        /// _dsfamilyTreeList as node, so both name the same list.
        /// </summary>
        private void SortSizeDeepNodes(ViewModelDeep node)
        {
            if (listViewSortCol == HeaderSizeGridViewDS)
            {
                ObservableCollection<ViewModelDeep> columncollections = new ObservableCollection<ViewModelDeep>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    columncollections.Add(node.ChildrenList[i]);
                }
                ObservableCollection<ViewModelDeep> itemsource = null;


                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                     // The ObservableCollection constructor runs the query at once, so itemsource
                     // is complete before ChildrenList is cleared below. OrderBy is stable, so
                     // items of equal size keep their previous relative order.
                     itemsource = new ObservableCollection<ViewModelDeep>(from V in columncollections
                                                                                 orderby V._DeepScanNodes.ullSize
                                                                                 select V);
                }
                else
                {
                    itemsource = new ObservableCollection<ViewModelDeep>(from V in columncollections
                                    orderby V._DeepScanNodes.ullSize descending
                                                                                 select V);
                }

                
               // Clear and each Add raise change notifications on the existing ChildrenList, so
               // bindings to that collection see the new order.
               _dsfamilyTreeList.ChildrenList.Clear();
                        for (int i = 0; i < itemsource.Count; i++)
                        {
                            _dsfamilyTreeList.ChildrenList.Add(itemsource[i]);
                        }

                        ListViewDeep.DataContext = _dsfamilyTreeList;

            }
        }
        /// <summary>
        /// Same pattern as SortSizeDeepNodes, but it orders by the ModifiedDate text parsed as a
        /// date, and it does nothing unless the date column is the current sort column.
        /// </summary>
        private void SortDateDeepNodes(ViewModelDeep node)
        {

            if (listViewSortCol == HeaderDateGridviewDS)
            {
                ObservableCollection<ViewModelDeep> columncollections = new ObservableCollection<ViewModelDeep>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    columncollections.Add(node.ChildrenList[i]);
                }
                ObservableCollection<ViewModelDeep> itemsource = null;
                // ModifiedDate is parsed with the en-IN culture, which reads numeric dates day
                // first: "03/04/2020" becomes 3 April 2020, not 4 March. If a string doesn't
                // parse, Convert.ToDateTime throws FormatException while itemsource is being
                // built. The list is then left unchanged, and the exception reaches
                // RefreshDeepScanList's handler.
                CultureInfo cultures = new CultureInfo("en-IN");

                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                    itemsource = new ObservableCollection<ViewModelDeep>(from V in columncollections
                                                                                 orderby Convert.ToDateTime(V._DeepScanNodes.ModifiedDate,cultures) 
                                                                                 select V);
                }
                else
                {
                    itemsource = new ObservableCollection<ViewModelDeep>(from V in columncollections
                                orderby Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, cultures) descending
                                                                                 select V);
                }


                _dsfamilyTreeList.ChildrenList.Clear();
                for (int i = 0; i < itemsource.Count; i++)
                {
                    _dsfamilyTreeList.ChildrenList.Add(itemsource[i]);
                }

                ListViewDeep.DataContext = _dsfamilyTreeList;

            }
        }

        /// <summary>
        /// Handles the Audio category checkbox in both directions; the else branch runs when the
        /// box has just been unchecked. Checking it clears All Files. The state is copied to both
        /// the flag and the checkbox on Global.advancefiltertab before filterboolvalueUpdate
        /// recomputes the filter. Any exception is discarded without logging.
        /// </summary>
        private void Audio_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Audio.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Audio_checked = true;
                    Global.advancefiltertab.Audio.IsChecked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    // Selection is reapplied so the new filter takes effect. The quick-scan node
                    // takes precedence. On the deep-scan path, DeepScanNodes is selected again
                    // after updateIsselectedDeep.
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    // If this uncheck leaves all six categories off, All Files is checked again so
                    // that one filter choice always stays on.
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Audio_checked = false;
                    Global.advancefiltertab.Audio.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same as Audio_Checked, but for the Video category and the matching flag and checkbox on
        /// Global.advancefiltertab.
        /// </summary>
        private void Video_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Video.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Video_checked = true;
                    Global.advancefiltertab.Video.IsChecked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Video_checked = false;
                    Global.advancefiltertab.Video.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Follows Audio_Checked, except that only b_Document_checked is written on
        /// Global.advancefiltertab. No checkbox there is changed, so its Word, Excel, Ppt and PDF
        /// boxes keep their state.
        /// </summary>
        private void Documents_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

                if (Documents.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Document_checked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Document_checked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();

                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same as Audio_Checked, but for the Email category and the matching flag and checkbox on
        /// Global.advancefiltertab.
        /// </summary>
        private void Email_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Email.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Email_checked = true;
                    Global.advancefiltertab.Email.IsChecked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Email_checked = false;
                    Global.advancefiltertab.Email.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same as Audio_Checked, but for the Images category and the matching flag and checkbox on
        /// Global.advancefiltertab.
        /// </summary>
        private void Images_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Images.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Images_checked = true;
                    Global.advancefiltertab.Images.IsChecked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Images_checked = false;
                    Global.advancefiltertab.Images.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                   if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Follows Audio_Checked for the Other box, which maps to b_Others_checked and the Others
        /// checkbox on Global.advancefiltertab.
        /// </summary>
        private void Other_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Other.IsChecked == true)
                {
                    AllFiles.IsChecked = false;
                    Global.advancefiltertab.b_Others_checked = true;
                    Global.advancefiltertab.Others.IsChecked = true;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    // In this checked branch the deep-scan refresh is a separate if, not an else.
                    // When q_DeepScanNodes and DeepScanNodes are both set, both refreshes run
                    // here, while the unchecked branch below runs only the quick one.
                    if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
                else
                {
                    if (Audio.IsChecked == false && Video.IsChecked == false && Documents.IsChecked == false && Email.IsChecked == false && Images.IsChecked == false && Other.IsChecked == false)
                    {
                        AllFiles.IsChecked = true;
                    }
                    Global.advancefiltertab.b_Others_checked = false;
                    Global.advancefiltertab.Others.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Checking All Files clears the six category boxes on this page and nine type boxes on
        /// Global.advancefiltertab, then recomputes the filter. Any exception is discarded without
        /// logging.
        /// </summary>
        private void AllFiles_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AllFiles.IsChecked == true)
                {
                    Audio.IsChecked = false;
                    Video.IsChecked = false;
                    Documents.IsChecked = false;
                    Email.IsChecked = false;
                    Images.IsChecked = false;
                    Other.IsChecked = false;

                    Global.advancefiltertab.Word.IsChecked = false;
                    Global.advancefiltertab.Audio.IsChecked = false;
                    Global.advancefiltertab.Video.IsChecked = false;
                    Global.advancefiltertab.Excel.IsChecked = false;
                    Global.advancefiltertab.Ppt.IsChecked = false;
                    Global.advancefiltertab.PDF.IsChecked = false;
                    Global.advancefiltertab.Images.IsChecked = false;
                    Global.advancefiltertab.Email.IsChecked = false;
                    Global.advancefiltertab.Others.IsChecked = false;
                    Global.advancefiltertab.filterboolvalueUpdate();
                    // On the checked path, selection is reapplied only when q_ChildrenDeep is set.
                    // The unchecked path below reapplies it without that check.
                    if (q_ChildrenDeep != null)
                    {
                        if (q_DeepScanNodes != null)
                            updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                        else if (DeepScanNodes != null)
                        {
                            updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                            DeepScanNodes.IsSelected = true;
                        }
                    }
                }
                else
                {

                    // Unchecking All Files changes no other box. It recomputes the filter from the
                    // flags as they stand and reapplies the selection.
                    Global.advancefiltertab.filterboolvalueUpdate();
                    if (q_DeepScanNodes != null)
                        updateIsselectedQuick(q_DeepScanNodes, q_parent.Children);
                    else if (DeepScanNodes != null)
                    {
                        updateIsselectedDeep(parent.ChildrenDeep, DeepScanNodes);
                        DeepScanNodes.IsSelected = true;
                    }
                }
            }
            catch (Exception)
            { }
        }

        private void Filter_UnChecked(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Sorts whichever of ListViewQuick and ListViewDeep is visible by its name column. It adds
        /// a SortDescription to the list's item view instead of reordering the source collection as
        /// the size sorts do. Clicking the same column again toggles the direction: Ascending, then
        /// Descending, then Ascending.
        /// </summary>
        private void ListViewSort(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ListViewQuick.Visibility == System.Windows.Visibility.Visible)
                {


                    GridViewColumnHeader column = HeaderNameGridView;
                    // The header's Tag holds the property name passed to SortDescription. A header
                    // without a Tag throws here, and the handler below logs it.
                    string sortBy = column.Tag.ToString();
                    if (listViewSortCol != null)
                    {
                        // The previous arrow adorner is removed from whichever header held it,
                        // which may be a different column. The old SortDescriptions are dropped so
                        // that only one sort applies.
                        AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                        ListViewQuick.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    // Descending is chosen only when this same header is already sorted ascending.
                    // Any other state, including a first click or a previous descending sort,
                    // gives Ascending.
                    if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    listViewSortCol = column;
                    listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                    // The view orders its items by this property until another sort clears the
                    // SortDescriptions.
                    ListViewQuick.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                }
                else if (ListViewDeep.Visibility == System.Windows.Visibility.Visible)
                {
                    // Deep-scan counterpart, using the DS name header and ListViewDeep.
                    GridViewColumnHeader column = HeaderNameGridViewDS;
                    string sortBy = column.Tag.ToString();
                    if (listViewSortCol != null)
                    {
                        AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                        ListViewDeep.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    listViewSortCol = column;
                    listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);


                    AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
                }
            }
            catch (Exception e1)
            {
                Global.LogFile(e1.Message, ExceptionHelper.LineNumber(e1), "ListViewSort");
            }
        }

        /// <summary>
        /// Sorts the visible list by size by refilling its source collection in the new order, not
        /// by adding a SortDescription. Direction toggles as in ListViewSort. It has no try/catch,
        /// so an exception propagates out of the click handler.
        /// </summary>
        private void ListViewSize_Sort(object sender, RoutedEventArgs e)
        {
            if (ListViewQuick.Visibility == System.Windows.Visibility.Visible)
            {
                GridViewColumnHeader column = HeaderSizeDataGridView;
                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    // SortDescriptions are cleared so that a name sort still on the view cannot
                    // override the order written into the source below.
                    ListViewQuick.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;

                    // Items are copied from ListViewQuick.Items, the view's current order, into a
                    // separate collection before _familyTreeList.ChildrenList is cleared. Clearing
                    // the source also empties the view.
                    ObservableCollection<ViewModel> columncollections = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++)
                    {
                        columncollections.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    // Ordered by _person.ullSize of the underlying record rather than by the
                    // formatted Size text.
                    var sorted = from V in columncollections
                                 orderby V._person.ullSize descending
                                 select V;
                    ObservableCollection<ViewModel> itemsource = new ObservableCollection<ViewModel>(sorted);
                    _familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < itemsource.Count; i++)
                    {
                        _familyTreeList.ChildrenList.Add(itemsource[i]);
                    }

                    // DataContext is set to the same _familyTreeList instance again. The new order
                    // comes from the refilled ChildrenList.
                    ListViewQuick.DataContext = _familyTreeList;


                }
                else
                {
                    // A first click, or a switch from another column, sorts ascending by size.
                    ObservableCollection<ViewModel> columncollections = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++)
                    {
                        columncollections.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    var sorted = from V in columncollections
                                 orderby V._person.ullSize
                                 select V;
                    ObservableCollection<ViewModel> itemsource = new ObservableCollection<ViewModel>(sorted);
                    _familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < itemsource.Count; i++)
                    {
                        _familyTreeList.ChildrenList.Add(itemsource[i]);
                    }

                    ListViewQuick.DataContext = _familyTreeList;

                }

                // The sort state is recorded only after the reorder, so the direction check above
                // compared against the previous column and direction.
                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
            }
            else if (ListViewDeep.Visibility == System.Windows.Visibility.Visible)
            {
                // Deep-scan counterpart over ListViewDeep and _dsfamilyTreeList, ordering by
                // _DeepScanNodes.ullSize.
                GridViewColumnHeader column = HeaderSizeGridViewDS;
                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Clear();
                }

                // Same toggle rule as the quick branch: Descending only when this header is
                // already sorted ascending.
                ListSortDirection newDir = ListSortDirection.Ascending;
                if (listViewSortCol == column && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;

                    // Copied out of the view before _dsfamilyTreeList.ChildrenList is cleared, for
                    // the same reason as in the quick branch.
                    ObservableCollection<ViewModelDeep> columncollections = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++)
                    {
                        columncollections.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    var sorted = from V in columncollections
                                 orderby V._DeepScanNodes.ullSize descending
                                 select V;
                    ObservableCollection<ViewModelDeep> itemsource = new ObservableCollection<ViewModelDeep>(sorted);
                    _dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < itemsource.Count; i++)
                    {
                        _dsfamilyTreeList.ChildrenList.Add(itemsource[i]);
                    }

                    ListViewDeep.DataContext = _dsfamilyTreeList;


                }
                else
                {
                    ObservableCollection<ViewModelDeep> columncollections = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++)
                    {
                        columncollections.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    var sorted = from V in columncollections
                                 orderby V._DeepScanNodes.ullSize
                                 select V;
                    ObservableCollection<ViewModelDeep> itemsource = new ObservableCollection<ViewModelDeep>(sorted);
                    _dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < itemsource.Count; i++)
                    {
                        _dsfamilyTreeList.ChildrenList.Add(itemsource[i]);
                    }

                    ListViewDeep.DataContext = _dsfamilyTreeList;

                }

                // Recording HeaderSizeGridViewDS here is what makes a later RefreshDeepScanList
                // call SortSizeDeepNodes with this direction after it rebuilds the list.
                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
            }
        }
    }
}
