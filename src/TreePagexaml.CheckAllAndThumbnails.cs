/*
 * Drives part of a file-tree page: it swaps button images on hover and focus, and slides named
 * grids by animating their margins. It keeps the visible list's header "check all" box and the
 * preview window's mark-all box and recover button in step. It also cancels or resumes saving and
 * loads thumbnails for the large view on a background thread. Most of the coordination runs
 * through static Global fields such as the view flags, Preview_Window, bClickPreviewcheck,
 * LoadThumbnail and bThreadWaittoDone. For thumbnails, ShowVisibleItems collects the visible image
 * items on the UI thread and clears LoadThumbnail so a running loader stops. It then waits for
 * bThreadWaittoDone and starts a fresh ThumbnailLoad thread, which fetches bytes through Scan,
 * shrinks and freezes each image, and assigns ListIconTemp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using WpfAnimatedGif;
using DalvoVel.Dialogs;

namespace DalvoVel
{
    public partial class TreePagexaml : Page
    {
        #region Exit TreeView events
        /// <summary>
        /// Mouse-over swaps the exit button to its "_W" image; MouseLeave below restores the plain
        /// image, so the pair must stay matched or the button sticks in one state.
        /// </summary>
        private void ExitTreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Exit Tree View_W.png");
            // OnLoad makes the decoder read the whole resource during EndInit, so the bitmap is
            // complete before it is assigned and keeps no stream open afterwards.
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            Exit_Tree_View_Img.Source = logo;
        }
        private void ExitTreeView_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Exit Tree View.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            Exit_Tree_View_Img.Source = logo;
        }
        #endregion
        #region Screen Animation
        /// <summary>
        /// Slides a grid by animating its Margin. The work is wrapped in Dispatcher.Invoke so
        /// callers on worker threads can use it. ScanningGrid moves to a top offset of 10 over 0.3
        /// s, SavingProcessGrid to 79 over 0.5 s, and any other name returns to zero margin over
        /// 0.3 s. updateGiff is cleared for the run, and only the ScanningGrid animation sets it
        /// back, through myanim_Completed.
        /// </summary>
        private void Animation(Grid grd, string gridName)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                updateGiff = false;
                ThicknessAnimation myanim = new ThicknessAnimation();
                // Starting from the grid's current effective margin lets a new animation pick up
                // where an interrupted one left the grid, rather than jumping.
                myanim.From = grd.Margin;
                if (gridName == "ScanningGrid")
                {
                    // Top 10 with bottom -10 shifts the grid down by 10 without shrinking it when
                    // the parent stretches it; the 79/-79 pair below works the same way.
                    myanim.To = new Thickness(0, 10, 0, -10);
                    myanim.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                }
                else if (gridName == "SavingProcessGrid")
                {
                    myanim.To = new Thickness(0, 79, 0, -79);
                    myanim.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                }
                else
                {
                    myanim.To = new Thickness(0, 0, 0, 0);
                    myanim.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                }
                // Each call builds a new ThicknessAnimation, so attaching the handler here never
                // stacks handlers on one object.
                if (gridName == "ScanningGrid")
                    myanim.Completed += new EventHandler(myanim_Completed);
                // Starting a new margin animation on the same property replaces any one still
                // running, so rapid calls do not queue up.
                grd.BeginAnimation(Grid.MarginProperty, myanim);
            }));
        }
        private void myanim_Completed(object sender, EventArgs e)
        {
            // Re-enables the flag that Animation cleared, which happens only after the
            // ScanningGrid slide finishes.
            updateGiff = true;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (ScanName.Text != ("Deep Scan paused"))
                {
                    if (Global.ScanningPageObj != null)
                    {                       
                    }
                }
            }));
        }
        #endregion
        #region Button view for navigation to Drive Selection and search
        /// <summary>
        /// Enter in the search box raises the search button's Click routed event, so keyboard
        /// search goes through the same handlers as a mouse click.
        /// </summary>
        private void SearchtextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                searchbutton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }
        /// <summary>
        /// Switches the shared view flags to drive view (drive on, deep and quick off), asks the
        /// page held in Global.TreePagexaml to show drive selection, then collapses every entry of
        /// pathViewModel._childrenList. Any exception is logged with this method's name, and none
        /// reaches the caller.
        /// </summary>
        private void DrivePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Global.DriveView = true;
                Global.DeepScanView = false;
                Global.QuickScanView = false;
                Global.TreePagexaml.DriveSelectionview();
                // The count is taken once before the loop, so entries added to the list during the
                // loop are not collapsed.
                int childrenCount = pathViewModel._childrenList.Count();
                for (int i = 0; i < childrenCount; i++)
                {
                    // Invoke is synchronous, so the lambda runs before i advances and reads the
                    // intended index.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        pathViewModel._childrenList[i].IsVisibility = Visibility.Collapsed;
                    }));
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DrivePath_Click");
            }
        }
        #endregion
        #region Check the headercheckbox and updatecheckbox
        /// <summary>
        /// Sets IsChecked on the first child whose IsSelected is true and stops. If no child is
        /// selected, nothing changes. For example, with children [unselected, selected, selected]
        /// only index 1 is set. The parent must be non-null here.
        /// </summary>
        public  void CheckFirstSelectedDeepChild(DeepScanViewModel CurrentNodeParent, bool CheckValue)
        {
            int childrenCount = CurrentNodeParent.ChildrenDeep.Count();
            for (int i = 0; i < childrenCount; i++)
            {
                if (CurrentNodeParent.ChildrenDeep[i].IsSelected)
                {
                    CurrentNodeParent.ChildrenDeep[i].IsChecked = CheckValue;
                    break;
                }
            }
        }
        /// <summary>
        /// Same rule as CheckFirstSelectedDeepChild: only the first selected child is changed. A null parent
        /// is ignored.
        /// </summary>
        public void CheckFirstSelectedQuickChild(PersonViewModel CurrentNodeParent, bool CheckValue)
        {
            if (CurrentNodeParent != null)
            {
                int childrenCount = CurrentNodeParent.Children.Count();
                for (int i = 0; i < childrenCount; i++)
                {
                    if (CurrentNodeParent.Children[i].IsSelected)
                    {
                        CurrentNodeParent.Children[i].IsChecked = CheckValue;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Puts UpdatedValue (true, false or null for mixed) into the header "CheckallName" box of
        /// the first visible list, tested in this order: SearchView, ListViewQuick, ListViewDeep,
        /// ListViewDriveSelection, QuickScanLargeView. When a preview window exists, it then
        /// recounts items to set that window's mark-all box and recover button. All counted items
        /// checked gives true and enabled, none gives false and disabled, and some gives null and
        /// enabled. For example, 5 counted and 2 checked gives null with recover enabled.
        /// </summary>
        public void UpdateCheckListValue(bool? UpdatedValue)
        {
            if (SearchView.Visibility == Visibility.Visible)
            {
                // FindName searches the header's control template with the header as templated
                // parent, so the template must already be applied for the checkbox to be found.
                CheckBox quickName = (CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS);
                quickName.IsChecked = UpdatedValue;
                if (Global.Preview_Window != null)
                {
                    // bClickPreviewcheck works as a one-shot skip: when it is set, this call only
                    // clears it and leaves the preview controls alone, and the next call recounts.
                    if(!Global.bClickPreviewcheck)
                    { 
                        int SearchTotalCount = 0, SearchCheckCount = 0;
                        foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                        {
                            // An item counts as recoverable when Size is neither "0.00 bytes" nor
                            // empty; the comparison is exact and case-sensitive.
                            if (Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                            {
                                SearchTotalCount += 1;
                            }
                        }

                        foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                        {
                            if (Searchvmd.IsChecked == true && Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                            {
                                SearchCheckCount += 1;
                            }
                        }

                        // Equality is tested before the zero case, so an empty list (0 counted, 0
                        // checked) lands here and marks all with recover enabled.
                        if (SearchTotalCount == SearchCheckCount) // If SearchTotalCount is equals to SearchCheckCount, Mark all the CheckBox 
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = true;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (SearchCheckCount == 0)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = false;
                            Global.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = null;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        Global.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewQuick.Visibility == Visibility.Visible)
            {
                // The counts in this branch come from one source, picked by which preview was
                // launched. A deep preview uses the deep family list with the size rule, a quick
                // preview uses the quick family list with Status 0 or 1, and otherwise the search
                // list is used. Totals and checked counts always come from the same source, so
                // comparing them is meaningful.
                CheckBox quickName = (CheckBox)HeaderNameGridView.Template.FindName("CheckallName", HeaderNameGridView);
                quickName.IsChecked = UpdatedValue;

                if (Global.Preview_Window != null)
                {
                    if(!Global.bClickPreviewcheck)
                    { 
                        int SearchQuickRecoverTotal = 0, flag = 0;
                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in _dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in _familyTreeList.ChildrenList)
                            {
                                // In the quick list, only items whose Status is 0 or 1 are
                                // counted, both in the total here and in the checked count below.
                                if (fChildren.Status == 0 || fChildren.Status == 1)
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }

                        // The second pass repeats the source choice above and counts only items
                        // that are checked and also pass that source's filter, so flag can never
                        // exceed the total.
                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in _dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in _familyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && (fChildren.Status == 0 || fChildren.Status == 1))
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.IsChecked == true && Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }

                        if (SearchQuickRecoverTotal == flag)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = true;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (flag == 0)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = false;
                            Global.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = null;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        Global.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewDeep.Visibility == Visibility.Visible)
            {
                // Same counting as the quick branch, but the family lists are read through
                // Global.TreePagexaml rather than this instance.
                CheckBox quickScanName = (CheckBox)HeaderNameGridViewDS.Template.FindName("CheckallName", HeaderNameGridViewDS);
                quickScanName.IsChecked = UpdatedValue;

                if (Global.Preview_Window != null)
                {
                    if(!Global.bClickPreviewcheck)
                    { 
                        int SearchQuickRecoverTotal = 0, flag = 0;
                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in Global.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (fChildren.Status == 0 || fChildren.Status == 1)
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    SearchQuickRecoverTotal += 1;
                                }
                            }
                        }

                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in Global.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && (fChildren.Status == 0 || fChildren.Status == 1))
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.IsChecked == true && Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }

                        if (SearchQuickRecoverTotal == flag)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = true;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (flag == 0)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = false;
                            Global.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = null;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        Global.bClickPreviewcheck = false;
                    }
                }
            }
            else if (ListViewDriveSelection.Visibility == Visibility.Visible)
            {
                // For drive selection, the preview's mark-all box copies UpdatedValue directly
                // with no recount, the recover button is left alone, and bClickPreviewcheck is
                // neither read nor cleared.
                CheckBox quickName = (CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS);
                quickName.IsChecked = UpdatedValue;
                if (Global.Preview_Window != null)
                    Global.Preview_Window.MarkallCheck.IsChecked = UpdatedValue;
            }
           else if (QuickScanLargeView.Visibility == Visibility.Visible)
            {
                // The large view has no header checkbox, so only the preview controls are synced,
                // using the same source choice and three-way rule as above.
                if (Global.Preview_Window != null)
                {
                    if (!Global.bClickPreviewcheck)
                    {
                        int SearchQuickLargeTotal = 0, flag = 0;
                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    SearchQuickLargeTotal += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in Global.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (fChildren.Status == 0 || fChildren.Status == 1)
                                {
                                    SearchQuickLargeTotal += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    SearchQuickLargeTotal += 1;
                                }
                            }
                        }

                        if (Global.DS_PreviewLaunched)
                        {
                            foreach (ViewModelDeep fChildren in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && fChildren.Size != "0.00 bytes" && fChildren.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else if (Global.QS_PreviewLaunched)
                        {
                            foreach (ViewModel fChildren in Global.TreePagexaml._familyTreeList.ChildrenList)
                            {
                                if (fChildren.IsChecked == true && (fChildren.Status == 0 || fChildren.Status == 1))
                                {
                                    flag += 1;
                                }
                            }
                        }
                        else
                        {
                            foreach (SearchViewModel Searchvmd in Global._SearchViewModel.ChildrenList)
                            {
                                if (Searchvmd.IsChecked == true && Searchvmd.Size != "0.00 bytes" && Searchvmd.Size != "")
                                {
                                    flag += 1;
                                }
                            }
                        }

                        if (SearchQuickLargeTotal == flag)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = true;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                        else if (flag == 0)
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = false;
                            Global.Preview_Window.RecoverButton.IsEnabled = false;
                        }
                        else
                        {
                            Global.Preview_Window.MarkallCheck.IsChecked = null;
                            Global.Preview_Window.RecoverButton.IsEnabled = true;
                        }
                    }
                    else
                    {
                        Global.bClickPreviewcheck = false;
                    }
                }
            }
        }

        /// <summary>
        /// Routes a header "check all" click to the visible list. Quick and deep lists change only
        /// the first selected child of q_parent or parent. Drive selection sets the first root of
        /// the quick tree and of the deep tree, for whichever exists. Because the test is IsChecked
        /// == true, an unchecked or mixed header both count as false.
        /// </summary>
        private void CheckallName_Click(object sender, RoutedEventArgs e)
        {
            if (ListViewQuick.Visibility == Visibility.Visible)
            {
                CheckBox quickName = (CheckBox)HeaderNameGridView.Template.FindName("CheckallName", HeaderNameGridView);
                if (quickName.IsChecked == true)
                {
                    CheckFirstSelectedQuickChild(q_parent, true);
                }
                else
                {
                    CheckFirstSelectedQuickChild(q_parent, false);
                }
            }
            else if (ListViewDeep.Visibility == Visibility.Visible)
            {
                CheckBox quickScanName = (CheckBox)HeaderNameGridViewDS.Template.FindName("CheckallName", HeaderNameGridViewDS);
                if (quickScanName.IsChecked == true)
                {
                    CheckFirstSelectedDeepChild(parent, true);
                }
                else
                {
                    CheckFirstSelectedDeepChild(parent, false);
                }
            }
            else if (ListViewDriveSelection.Visibility == Visibility.Visible)
            {
                CheckBox DriveName = (CheckBox)HeaderNameGridViewDRS.Template.FindName("CheckallName", HeaderNameGridViewDRS);
                if (DriveName.IsChecked == true)
                {
                    // Index 0 needs at least one root in each existing tree; each tree is checked
                    // for null separately, so either can be absent.
                    if (_familyTree != null)
                        _familyTree._quickscan[0].IsChecked = true;
                    if (_familyTreeDeepSCan != null)
                        _familyTreeDeepSCan._roots[0].IsChecked = true;
                }
                else
                {
                    if (_familyTree != null)
                        _familyTree._quickscan[0].IsChecked = false;
                    if (_familyTreeDeepSCan != null)
                        _familyTreeDeepSCan._roots[0].IsChecked = false;
                }
            }
        }
        #endregion

        #region Canceling the Saving process
        /// <summary>
        /// Confirms and carries out cancelling a save. When bSaveStop is set, a modal
        /// "Abort_Saving" dialog owned by the main window blocks until closed, and its outcome is
        /// read from Global.bMessageresult; otherwise cancelling counts as confirmed. On confirm it
        /// stops saving, closes the dialog, runs CallSaveCompletedDB on a new thread and resets the
        /// saving view. On decline it closes the dialog and runs CallSaveDB on a new thread to
        /// continue.
        /// </summary>
        public void Cancelling_Save()
        {
            if (Global.bSaveStop)
            {
                Global.BorderLogoDB = new BorderLogo("Abort_Saving");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
            }
            else
            {
                Global.bMessageresult = true;
            }

            if (Global.bMessageresult)
            {
                b_SavingCancel = true; // this variable used to display canceling progress            
                // The stop request is issued before the completion thread starts, so
                // CallSaveCompletedDB runs after Scan has been told to stop.
                Scan.StopSaving(true);
                if (Global.BorderLogoDB != null)
                {
                    Global.BorderLogoDB.Close();
                }
                // The completion work runs on its own thread so the UI thread is not blocked.
                // resetSavingView runs right after Start, so the two can overlap.
                Thread tr = new Thread(() => CallSaveCompletedDB());
                tr.Start();
                resetSavingView();
            }
            else
            {
                if (Global.BorderLogoDB != null)
                {
                    Global.BorderLogoDB.Close();
                }
                Thread t = new Thread(() => CallSaveDB());
                t.Start();
            }
        }
        #endregion

        #region TextBox events
        /// <summary>
        /// When focus leaves the search box, the text is always set to the hint colour, and an
        /// empty box gets the placeholder back. The placeholder has a leading space, so comparisons
        /// elsewhere must use the exact string.
        /// </summary>
        private void SearchtextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SearchtextBox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#9c9c9c");
            if (SearchtextBox.Text == "" || SearchtextBox.Text == " Search files or folders")
            {
                SearchtextBox.Text = " Search files or folders";
            }
        }
        #endregion        
        #region Tree_View Tool tip closebutton
        private void Tree_TooltipClick(object sender, RoutedEventArgs e)
        {
            // Closing the tree tooltip only collapses it; nothing here shows it again.
            Tree_Tooltip.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// The Pause, Stop and Play images swap on focus rather than on mouse-over. Each GotFocus
        /// loads the highlighted image, and its LostFocus partner restores the normal one.
        /// </summary>
        private void Pause_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Pause_Mouse Hover.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            PauseImg.Source = logo;
        }

        private void Pause_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/pause.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            PauseImg.Source = logo;
        }

        private void Stop_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Stop_Mouse Hover.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            StopImg.Source = logo;
        }

        private void Stop_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/stop.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            StopImg.Source = logo;
        }

        private void Play_GotFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Play_Mouse Hover.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            PlayImg.Source = logo;
        }

        private void Play_LostFocus(object sender, RoutedEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("pack://application:,,,/Images/Play.png");
            logo.CacheOption = BitmapCacheOption.OnLoad;
            logo.EndInit();
            PlayImg.Source = logo;
        }

        #region Mouse double click on grid header
        //Disable the mouse double click operation on grid view
        void HeaderNameGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // These header handlers only set bSkipDoubleClick; nothing in this code clears it, so
            // whatever reads the flag must reset it.
            Global.bSkipDoubleClick = true;
        }
        void HeaderTypeGridview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Global.bSkipDoubleClick = true;
        }
        void GridViewColumnHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Global.bSkipDoubleClick = true;
        }
        #endregion

        /* To skip resizing column Width by name and type in Grid View while manipulating the grid splitter */
        private void gridsplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Sets bStopDAT when a splitter drag begins; it is not cleared here.
            bStopDAT = true;
        }
        #region UI Reset
        public void resetSavingView()
        {
            // Reset happens first, so SelectedFilesSize and SelectedFileCount are read after Scan
            // resets its saving values.
            Scan.ResetSavingValues();
            string sizetoDisplay = FormatBytes(Scan.SelectedFilesSize);
            // Builds the "saved so far / selected" text with zero saved. With 12 selected files
            // and FormatBytes giving "1.50 GB", this produces "0 (0.00 GB) / 12 (1.50 GB) files".
            Global.NoofFilesSaved = "0 (0.00 GB) / " + Scan.SelectedFileCount.ToString() + " (" + sizetoDisplay + ") files";
            SavingElapsedTimer.Stop();
            Scan.Dll_UI_Filecount = 0;
            Scan.Dll_UI_sectorno = 0;            
        }
        #endregion

        #region Preview functionality

        #region Thumbnailloader
        /// <summary>
        /// Runs on a worker thread and replaces icons with thumbnails for the first FileCount
        /// items, so FileCount must not exceed item.Count. It skips an item whose ListIconTemp
        /// differs from the large icon GetLargeIcon returns for its name, or whose size is over
        /// 10*1024*1024 = 10,485,760 bytes. For each remaining item it fetches the bytes through
        /// Scan, decodes them, shrinks large images to 127x88, freezes the result and assigns it.
        /// bThreadWaittoDone is set on normal completion and on a logged exception, which is what
        /// ShowVisibleItems waits for; a thread abort leaves it unchanged.
        /// </summary>
        public void ThumbnailLoad(List<ViewModel> item, int FileCount)
        {
            Global.LoadThumbnail = true;
            byte[] inArr = null;
            Scan.RawImage rawbitmap = new Scan.RawImage();
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    if ((item[i].ListIconTemp != IconManager.GetLargeIcon(item[i].Name, false, false)) || item[i]._person.ullSize > (10*1024*1024))
                        continue;
                    // This is checked only after the skip test, so clearing LoadThumbnail stops
                    // the loop at the next candidate item. The break still falls through to
                    // setting bThreadWaittoDone.
                    if (!Global.LoadThumbnail) break;
                    // Names containing ".arw" (case-sensitive), ".tif" or ".tiff" get no thumbnail
                    // and keep their icon.
                    if (!(item[i].Name.Contains(".arw")) && !(item[i].Name.ToLower().Contains(".tif")) && !(item[i].Name.ToLower().Contains(".tiff")))
                    {
                        Thread.Sleep(100);

                        // The file is sent for preview first, then GetThumbnail fills rawbitmap
                        // with a pointer and size; the two calls must stay in this order.
                        Scan.SendFileForPreview(item[i].CurrentAddress);
                        Scan.GetThumbnail(ref rawbitmap);
                        // The item is used only when the returned buffer holds at least the file's
                        // size. Because sizes over 10,485,760 bytes were skipped, the uint and int
                        // casts here and below cannot overflow.
                        if (rawbitmap.nsize >= (uint)item[i]._person.ullSize)
                        {
                            inArr = new byte[item[i]._person.ullSize];
                            // Exactly ullSize bytes are copied from the unmanaged buffer into a
                            // managed array before decoding, so any bytes past the file size are
                            // ignored.
                            Marshal.Copy(rawbitmap.pBitmap, inArr, 0, (int)item[i]._person.ullSize);
                            ImageSource imageSource = ByteToImage(inArr);
                            byte[] inmArr = null;
                            // Only images at least 127 wide and 88 high are shrunk. A 640x480
                            // photo is shrunk to 127x88, while a 100x80 image is kept as decoded.
                            if (imageSource != null && imageSource.Height >= 88 && imageSource.Width >= 127) //BitmapFrame from Bitmap.Create would crash
                            {
                                inmArr = Scan.MakeThumbnail(inArr, 127, 88);
                                imageSource = null;
                                imageSource = ByteToImage(inmArr);
                            }
                            if (imageSource != null)
                            {
                                // Freezing lets the image, created on this worker thread, be used
                                // by the UI thread that renders ListIconTemp.
                                imageSource.Freeze();
                                item[i].ListIconTemp = imageSource; // Thumbnail extracted
                            }
                            inmArr = null;
                            inArr = null;
                        }
                        // A fresh RawImage for each processed file keeps one file's pointer and
                        // size from carrying into the next call.
                        rawbitmap = new Scan.RawImage();
                    }
                }
                Global.bThreadWaittoDone = true;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread");
            }
        }
        #endregion

        /// <summary>
        /// Only the large view is handled, in a quick-scan or a deep-scan form. Items are walked in
        /// order and the visible ones are treated as one contiguous run: collecting starts at the
        /// first visible item and stops at the first hidden item after it. For example, with items
        /// A to F where C, D and E are visible, only C to E are considered. Collected items need a
        /// non-empty size and an image extension. Any previous thumbnail thread is stopped before a
        /// new one starts with the collected list.
        /// </summary>
        private void ShowVisibleItems(object sender)
        {
            if (Global.LargeView && Global.QuickScanView)
            {
                FrameworkElement uiElement = (FrameworkElement)sender;
                bool previous = false; bool Completed = false;
                List<ViewModel> ItemLists = new List<ViewModel>();
                foreach (ViewModel item in QuickScanLargeView.Items)
                {
                    // ContainerFromItem returns null for items whose containers have not been
                    // generated, for example under virtualization, and that null is passed on to
                    // the visibility check.
                    FrameworkElement uiElementItem = (FrameworkElement)QuickScanLargeView.ItemContainerGenerator.ContainerFromItem(item);
                    if (Completed == false && IsFullyOrPartiallyVisible(uiElementItem, uiElement))
                    {
                        bool bFilter = false;
                        string extension = System.IO.Path.GetExtension(item.Name.ToLower());
                        if (item.Size != "0.00 Bytes" && item.Size != "")
                        {
                                // Matching uses substring containment, so an extension matches
                                // whenever it contains any filter entry, not only when equal to
                                // one.
                                bFilter = Global.ImagesFilter.Any(x => extension.Contains(x));
                        }
                        if (bFilter)
                        {
                            ItemLists.Add(item);
                        }
                        previous = true;
                    }
                    else if (previous)
                    {
                        Completed = true;
                    }
                    // In the quick branch, every hidden item gets its generic file icon, or the
                    // folder image when its size is empty or zero, back on the UI thread.
                    // Thumbnails that scroll out of view are dropped and pass ThumbnailLoad's icon
                    // test again later.
                    if (!IsFullyOrPartiallyVisible(uiElementItem, uiElement))
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            if (item.Size != "0.00 Bytes" && item.Size != "")
                            {
                                item.ListIconTemp = IconManager.GetLargeIcon(item.Name, false, false);
                            }
                            else
                            {
                                item.ListIconTemp = Global.CommonFolderImage;
                            }
                        }));
                    }
                }
                try
                {
                    if (ItemLists.Count > 0)
                    {
                        Global.LoadThumbnail = false; //to make forthread variable stop extracting thumbnail
                        if (ImageThread != null)
                        {
                            // Spins on this thread until the running ThumbnailLoad sets
                            // bThreadWaittoDone after a break, a finish or a caught exception;
                            // LoadThumbnail was cleared just above to make that happen sooner.
                            while (!Global.bThreadWaittoDone)
                            { //This portion waits for the current Thread to complete its thumbnail generation. Once it completes the generation, then it goes to 'Stop' state.
                            }
                            // In the quick branch, Abort is called only when the old thread is no
                            // longer alive.
                            if (!ImageThread.IsAlive)
                                ImageThread.Abort(); //kills the thumbnail thread if thread suspended.
                        }
                        // Cleared before the new thread starts, so the next call waits for this
                        // new thread to finish.
                        Global.bThreadWaittoDone = false;

                        // The lambda captures this call's own ItemLists, a new list each time, so
                        // later scrolling never changes the list a running thread is reading.
                        ImageThread = new Thread(() => ThumbnailLoad(ItemLists, ItemLists.Count)); //for thumbnail functionality
                        ImageThread.Start();
                    }
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ShowVisible_Tree1");
                }
            }
            else if (Global.LargeView && Global.DeepScanView)
            {
                FrameworkElement uiElement = (FrameworkElement)sender;
                bool previous = false; bool Completed = false;
                List<ViewModelDeep> ItemLists = new List<ViewModelDeep>();
                // The deep-scan large view uses the same contiguous-visible-run selection, but
                // does not reset icons of hidden items.
                foreach (ViewModelDeep item in QuickScanLargeView.Items)
                {
                    FrameworkElement uiElementItem = (FrameworkElement)QuickScanLargeView.ItemContainerGenerator.ContainerFromItem(item);
                    if (Completed == false && IsFullyOrPartiallyVisible(uiElementItem, uiElement))
                    {
                        bool bFilter = false;
                        string extension = "";
                        try
                        {
                            // Folder-type items keep an empty extension, and an ArgumentException
                            // from GetExtension, which .NET Framework throws for invalid path
                            // characters, is swallowed, leaving the extension empty.
                            if (item.Type != "Folder")
                                extension = System.IO.Path.GetExtension(item.Name.ToLower());
                        }
                        catch (ArgumentException)
                        {
                        }
                        if (item.Size != "0.00 Bytes" && item.Size != "")
                        {
                                bFilter = Global.ImagesFilter.Any(x => extension.Contains(x));                                
                        }
                        if (bFilter)
                        {
                            ItemLists.Add(item);
                        }
                        previous = true;
                    }
                    else if (previous)
                    {
                        Completed = true;
                    }
                }
                try
                {
                    if (ItemLists.Count > 0)
                    {
                        Global.LoadThumbnail = false; //to make forthread variable stop extracting thumbnail
                        if (ImageThread != null)
                        {
                            while (!Global.bThreadWaittoDone)
                            { //This portion waits for the current Thread to complete its thumbnail generation. Once it completes the generation, then it goes to 'Stop' state.
                            }
                            // Unlike the quick branch, Abort is called whenever a previous thread
                            // exists, after the wait above.
                            ImageThread.Abort(); //kills the thumbnail thread if thread suspended.
                        }
                        Global.bThreadWaittoDone = false;
                        // The deep list is handed to ThumbnailLoadDeep on a new thread, stored in
                        // the same ImageThread field, so quick and deep loaders never run side by
                        // side through this method.
                        ImageThread = new Thread(() => ThumbnailLoadDeep(ItemLists, ItemLists.Count)); //for thumbnail functionality
                        ImageThread.Start();
                    }
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ShowVisible_Tree1");
                }
            }
        }

        #endregion
    }
}
