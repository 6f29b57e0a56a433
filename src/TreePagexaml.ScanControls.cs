/*
 * Handles sorting, scan control, timer and view switching for the scan results page, which holds a
 * quick-scan list and a deep-scan list. Sorting by date rebuilds the bound children list in date
 * order, while sorting by type uses the collection view's SortDescriptions. Both kinds of sort
 * share listViewSortCol and listViewSortAdorner, which hold the single header currently showing a
 * sort arrow across both lists. The elapsed-time ticker reads Global.PauseClick, which Pause_Click
 * and Stop_Click set, and uses it to leave paused intervals out of the displayed time. Stop_Click
 * first pauses the scan, then lets Global.bAbortScan decide whether to tear the scan down or
 * resume it.
 */
namespace DalvoVel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading;
    using System.ComponentModel;
    using System.Windows.Threading;
    using System.Globalization;
    using Microsoft.Win32;
    using System.Windows.Media.Effects;
    using System.Security;
    using System.Windows.Shell;
    using System.Management;
    using System.Linq;
    using System.Windows.Media.Media3D;

    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Sorts whichever list is visible by modified date. Rather than adding a SortDescription,
        /// it rebuilds the bound ChildrenList in sorted order. Clicking toggles the direction: the
        /// first click on this header, or a click after another header, sorts ascending. A second
        /// click while ascending sorts descending, and a third click returns to ascending because
        /// the adorner then reports Descending.
        /// </summary>
        private void ListViewDate_Sort(object sender, RoutedEventArgs e)
        {

            if (ListViewQuick.Visibility == Visibility.Visible)
            {
                GridViewColumnHeader headerDate = HeaderDateGridviewQS;

                // The old arrow is removed and any SortDescriptions are cleared, such as those
                // left by a type sort. Otherwise the collection view would re-sort the rebuilt
                // list on top of the date order.
                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    ListViewQuick.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // The direction is read from the adorner that is still stored, even though it has
                // just been removed from the layer. Example: the stored header is this one and it
                // shows Ascending, so newDir becomes Descending. If the stored header is a
                // different one, newDir stays Ascending.
                if (listViewSortCol == headerDate && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                    ObservableCollection<ViewModel> ItemssSource = new ObservableCollection<ViewModel>();
                    // Items are copied in the view's current order into a separate collection
                    // before ChildrenList is cleared, so the sort input does not depend on the
                    // list that is about to be refilled.
                    for (int i = 0; i < ListViewQuick.Items.Count; i++)
                    {
                        ItemssSource.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    // Dates are converted with the en-IN culture, whose short dates are read day
                    // first, so the sort is chronological under that culture's day-month-year
                    // reading.
                    CultureInfo cultureInfo = new CultureInfo("en-IN");
                    var sortedListDate = from V in ItemssSource orderby Convert.ToDateTime(V._person.ModifiedDate, cultureInfo) descending select V;
                    ObservableCollection<ViewModel> ViewModelList = new ObservableCollection<ViewModel>(sortedListDate);
                    // The existing ChildrenList instance is cleared and refilled rather than
                    // replaced. Anything bound to that instance therefore sees the new order
                    // through the ObservableCollection change notifications.
                    _familyTreeList.ChildrenList.Clear();
                    for (int j = 0; j < ViewModelList.Count; j++)
                    {
                        _familyTreeList.ChildrenList.Add(ViewModelList[j]);
                    }
                    ListViewQuick.DataContext = _familyTreeList;
                }
                else
                {
                    ObservableCollection<ViewModel> ItemssSource = new ObservableCollection<ViewModel>();
                    for (int i = 0; i < ListViewQuick.Items.Count; i++)
                    {
                        ItemssSource.Add((ViewModel)ListViewQuick.Items[i]);
                    }
                    CultureInfo cultureInfo = new CultureInfo("en-IN");
                    // Without "descending", LINQ orderby sorts ascending. OrderBy is stable, so
                    // items with equal dates keep their previous relative order.
                    var sortedListDate = from V in ItemssSource orderby Convert.ToDateTime(V._person.ModifiedDate, cultureInfo) select V;
                    ObservableCollection<ViewModel> ViewModelList = new ObservableCollection<ViewModel>(sortedListDate);

                    _familyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ViewModelList.Count; i++)
                    {
                        _familyTreeList.ChildrenList.Add(ViewModelList[i]);
                    }
                    ListViewQuick.DataContext = _familyTreeList;
                }
                // The header and the new adorner are stored so the next click on any header can
                // compare against them and remove this arrow.
                listViewSortCol = headerDate;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
            }
            else if (ListViewDeep.Visibility == Visibility.Visible)
            {
                // Mirrors the quick-scan branch using ViewModelDeep items,
                // _DeepScanNodes.ModifiedDate and _dsfamilyTreeList. Because listViewSortCol is
                // shared, a header from the quick list that is still stored has its arrow removed
                // here, and the deep list starts ascending.
                GridViewColumnHeader headerDate = HeaderDateGridviewDS;


                if (listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                if (listViewSortCol == headerDate && listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                    ObservableCollection<ViewModelDeep> ItemssSource = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++)
                    {
                        ItemssSource.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    CultureInfo cultureInfo = new CultureInfo("en-IN");
                    var sortedListDate = from V in ItemssSource orderby Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, cultureInfo) descending select V;
                    ObservableCollection<ViewModelDeep> ViewModelList = new ObservableCollection<ViewModelDeep>(sortedListDate);
                    _dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ViewModelList.Count; i++)
                    {
                        _dsfamilyTreeList.ChildrenList.Add(ViewModelList[i]);
                    }
                    ListViewDeep.DataContext = _dsfamilyTreeList;
                }
                else
                {
                    ObservableCollection<ViewModelDeep> ItemssSource = new ObservableCollection<ViewModelDeep>();
                    for (int i = 0; i < ListViewDeep.Items.Count; i++)
                    {
                        ItemssSource.Add((ViewModelDeep)ListViewDeep.Items[i]);
                    }
                    CultureInfo cultureInfo = new CultureInfo("en-IN");
                    var sortedListDate = from V in ItemssSource orderby Convert.ToDateTime(V._DeepScanNodes.ModifiedDate, cultureInfo) select V;
                    ObservableCollection<ViewModelDeep> ViewModelList = new ObservableCollection<ViewModelDeep>(sortedListDate);
                    _dsfamilyTreeList.ChildrenList.Clear();
                    for (int i = 0; i < ViewModelList.Count; i++)
                    {
                        _dsfamilyTreeList.ChildrenList.Add(ViewModelList[i]);
                    }
                    ListViewDeep.DataContext = _dsfamilyTreeList;
                }
                listViewSortCol = headerDate;
                listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
            }

        }

        /// <summary>
        /// Sorts the visible list by the property named in the type header's Tag through the
        /// collection view's SortDescriptions. The Tag must therefore name a property on the item
        /// type. A missing Tag throws on ToString, and that exception is caught and logged. The
        /// direction toggles in the same way as the date sort.
        /// </summary>
        private void ListviewType_Sort(object sender, RoutedEventArgs e)
        {
            try
            {

                if (ListViewQuick.Visibility == Visibility.Visible)
                {
                    GridViewColumnHeader headerType = HeaderTypeGridview;

                    String field = headerType.Tag.ToString();

                    if (listViewSortCol != null)
                    {
                        AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                        ListViewQuick.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    // Descending is chosen only when this same header is already showing
                    // Ascending. Otherwise the sort is ascending.
                    if (listViewSortCol == headerType && listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    listViewSortCol = headerType;
                    listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                    // Adding the SortDescription after the Clear makes the view re-sort by this
                    // single key.
                    ListViewQuick.Items.SortDescriptions.Add(new SortDescription(field, newDir));
                }
                else if (ListViewDeep.Visibility == Visibility.Visible)
                {
                    GridViewColumnHeader headerType = HeaderTypeGridviewDS;

                    String field = headerType.Tag.ToString();

                    if (listViewSortCol != null)
                    {
                        AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                        ListViewDeep.Items.SortDescriptions.Clear();
                    }

                    ListSortDirection newDir = ListSortDirection.Ascending;
                    if (listViewSortCol == headerType && listViewSortAdorner.Direction == newDir)
                        newDir = ListSortDirection.Descending;

                    listViewSortCol = headerType;
                    listViewSortAdorner = new SortAdorner(listViewSortCol, newDir);
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                    ListViewDeep.Items.SortDescriptions.Add(new SortDescription(field, newDir));
                }
            }
            catch (Exception expt)
            {
                // Exceptions are logged with a handler name and the line number that
                // ExceptionHelper extracts, and the page keeps running.
                Global.LogFile(expt.Message, ExceptionHelper.LineNumber(expt), "ListViewSort");
            }
        }
        /// <summary>
        /// Runs on each timer tick to keep the elapsed time and the found-file totals current.
        /// While paused, pausetime holds the moment the pause began, with emptytime meaning not
        /// paused, and pauseElapsedTime grows. On the first tick after resuming, that pause length
        /// is added once to temppauseElapsedTime. Example: the scan starts at 0 s, pauses at 60 s
        /// and resumes at 90 s, so 30 s is added and a tick at 100 s shows 00:01:10.
        /// </summary>
        private void dtTicker(object sender, EventArgs e)
        {

            i++;

            // While paused, only the pause duration is tracked. The time text and the read-failure
            // check are skipped until the scan resumes.
            if (Global.PauseClick)
            {
                if (pausetime == emptytime)
                {
                    pausetime = DateTime.Now;
                }
                pauseElapsedTime = DateTime.Now - pausetime;
            }
            else
            {
                if (pausetime != emptytime)
                {
                    pausetime = emptytime;
                    temppauseElapsedTime += pauseElapsedTime;
                }
                elapsedTime = DateTime.Now - startTime - temppauseElapsedTime;
                // The hh specifier is the hours part of the TimeSpan, from 0 to 23, without days.
                // A run of 25 hours therefore shows as 01:00:00.
                ElapsedTime.Text = elapsedTime.ToString(@"hh\:mm\:ss");
                if (Global.ScanningPageObj != null)
                    Global.ScanningPageObj.ScanningElapsedTime.Text = ElapsedTime.Text;

                // When read failures are reported and the retry prompt is enabled, the scan is
                // paused by raising Click on the Pause button, which runs Pause_Click. The
                // Bad_Sector dialog is then shown modally. After it closes, Global.bRetryBorder is
                // read again and decides between Stop and Play.
                if (Scan.GetReadFailureIssues())
                {
                    if (Global.bRetryBorder && !Global.bDoNotBorder)
                    {
                        Global.TreePagexaml.Pause.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                        if (!Global.bDoNotBorder)
                        {
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Bad_Sector");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();


                            if (!Global.bRetryBorder)
                            {
                                Global.TreePagexaml.Stop.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                            else
                            {
                                // The failure state is reset after resuming so the next tick does
                                // not prompt again for the same failures.
                                Global.TreePagexaml.Play.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                Scan.ResetReadFailureIssues();
                            }
                        }
                    }
                }
            }
            // The total is existing plus deleted plus deep-scan file counts, and the labels are
            // refreshed only when it differs from Global.nTotCalculateCount. The total size is the
            // matching sum of sizes, formatted by FormatBytes.
            if (Global.nTotCalculateCount != (Global.nExistingCount + Global.nDeletedCount + Scan.DeepScanFilecount))
            {
                Scan.TotalScanFilecount = (Global.nExistingCount + Global.nDeletedCount + Scan.DeepScanFilecount);
                string filesize = FormatBytes(Scan.DeepScanFileSize + Global.nExistingSize + Global.nDeletedSize);
                string fileCount = (Global.nExistingCount + Global.nDeletedCount + Scan.DeepScanFilecount).ToString() + " files ";
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The count is summed again inside the dispatcher call. The text is built as
                    // "N files (size)", and the tree header shows "(N)".
                    ulong nFoundFileCount = Global.nExistingCount + Global.nDeletedCount + Scan.DeepScanFilecount;
                    TreeViewD.TotalFileCount.Text = "(" + nFoundFileCount.ToString() + ")";
                    FilesSize.Text = fileCount + "(" + filesize + ")";

                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.ScanningFoundFiles.Content = FilesSize.Text;
                    }
                }));
            }

        }
        /// <summary>
        /// Forces blocking collections: generation 2 first, which covers every generation, then
        /// generations 0 and 1 again.
        /// </summary>
        public void CollectingGCFunc(object sender, EventArgs e)
        {
            GC.Collect(2, GCCollectionMode.Forced);
            GC.Collect(0, GCCollectionMode.Forced);
            GC.Collect(1, GCCollectionMode.Forced);
        }
        /// <summary>
        /// Acts as a one-shot handler because ChangeText is stopped at the end whatever the flags
        /// are. The wait text replaces the scan name only while the scan is neither aborted nor
        /// finished as a deep scan. Pause_Click restores the scan name label.
        /// </summary>
        public void ChangeProgressText(object sender, EventArgs e)
        {
            if (!Global.bAbortScan && !Global.bDeepCompleted)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Be patience, we are still scanning...";
                    }
                    ScanNameLabel.Visibility = Visibility.Collapsed;
                    WaitLabel.Visibility = Visibility.Visible;
                }));
            }
            ChangeText.Stop();
        }

        #region Graphical effects
        /// <summary>
        /// Resizes TreeColumn to fit the widest "Name (Count)" label among the children of the
        /// first deep-scan root. Each label is measured with GDI+ through graphicsK at 14 px bold.
        /// OldBigsize is only ever raised here, so the column follows the widest label seen across
        /// all ticks. When bStopDAT is set, the timer is stopped instead.
        /// </summary>
        public void DynamicAlignTicker(object sender, EventArgs e)
        {
            if (bStopDAT)
            {
                DynamicAlignTimer.Stop();
            }
            else
            {
                if (Global.TreePagexaml != null)
                {
                    if (Global.TreePagexaml._familyTreeDeepSCan != null)
                    {
                        if (Global.TreePagexaml._familyTreeDeepSCan._roots[0] != null)
                        {
                            for (int i = 0; i < Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep.Count; i++)
                            {
                                tmpcheck = Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[i].Name + " (" + Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[i].Count.ToString() + ")";
                                // A Font is created and disposed for each label. MeasureString
                                // returns a SizeF in pixels because GraphicsUnit.Pixel is used.
                                using (Font labelFont = new Font(ff, 14f, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel))
                                {
                                    NewSize = graphicsK.MeasureString(tmpcheck, labelFont);
                                }
                                if (NewSize.Width > OldBigsize.Width)
                                    OldBigsize = NewSize;
                            }
                            // Labels up to 140 px wide keep a fixed column width of 245. Wider
                            // labels get their width plus 90.
                            if (OldBigsize.Width <= 140f)
                            {
                                GridLength gl = new GridLength(245);
                                TreeColumn.Width = gl;
                            }
                            else
                            {
                                // The early return skips setting an unchanged width on every tick.
                                // Example: a widest label of 200.4 gives 200 + 90 = 290, and a
                                // column of 290.4 rounds to 290, so nothing is set.
                                if (Convert.ToInt32(OldBigsize.Width) + 90 == Convert.ToInt32(TreeColumn.Width.Value))
                                    return;
                                Lastsize = OldBigsize;
                                GridLength gl = new GridLength(OldBigsize.Width + 90);
                                TreeColumn.Width = gl;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Shows the shared advanced-filter window modally, owned by the main window. Any exception
        /// from opening it is logged instead of being raised.
        /// </summary>
        private void AdvancedFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Global.advancefiltertab.Owner = Global.mainWindow;
                Global.advancefiltertab.ShowDialog();
            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "AdvancedFilter_Click");
            }

        }

        /// <summary>
        /// Pauses the scan and switches the controls to the paused state. Global.PauseClick is what
        /// dtTicker uses to stop counting elapsed time. Pause is disabled and hidden, and Play is
        /// shown. The taskbar progress value is saved in TaskbarProgressOnPause so resuming can
        /// restore it.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Scan.MinimizeFootprint();
                Global.PauseClick = true;
                Pause.IsEnabled = false;
                Scan.PauseResumeScanning(true);
                Pause.Visibility = Visibility.Hidden;
                Play.Visibility = Visibility.Visible;
                Global.TaskbarProgressOnPause = Global.mainWindow.TaskBarProgress.ProgressValue;
                Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Paused;
                // Stopping ChangeText keeps the "still scanning" text from appearing while paused.
                // The labels below put the scan name back in place of the wait text.
                ChangeText.Stop();

                if (Global.ScanningPageObj != null)
                {
                    Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    Global.ScanningPageObj.ScanningPageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");
                }
                TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");
                ScanNameLabel.Visibility = Visibility.Visible;
                WaitLabel.Visibility = Visibility.Collapsed;
                // Only the exact deep-scan running text becomes "Deep Scan paused". Any other text
                // becomes "Quick Scan paused".
                if (ScanName.Text.Equals("Deep Scan in progress..."))
                {
                    ScanName.Text = "Deep Scan paused";
                }
                else
                {
                    ScanName.Text = "Quick Scan paused";
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Pause_Click");
            }

        }

        /// <summary>
        /// Pauses the scan, then either aborts it or resumes it. When Global.bRetryBorder is false,
        /// the abort is immediate. Otherwise the Abort_Scanning dialog is shown modally, and
        /// Global.bAbortScan, read after it closes, picks the branch. The resume branch does the
        /// same work as Play: it clears the pause flags and restores the running visuals.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Global.PauseClick = true;
                Global.TreeViewPageVisible = true;
                Pause.IsEnabled = false;
                Scan.PauseResumeScanning(true);
                Play.Visibility = Visibility.Visible;
                Pause.Visibility = Visibility.Hidden;
                Stop.Visibility = Visibility.Visible;
                // Saved like Pause does, so a declined abort restores the current value.
                Global.TaskbarProgressOnPause = Global.mainWindow.TaskBarProgress.ProgressValue;
                Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Paused;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {


                    // The paused deep text is also accepted because Stop can be clicked while the
                    // scan is already paused.
                    if (ScanName.Text.Equals("Deep Scan in progress...") || ScanName.Text.Equals("Deep Scan paused"))
                    {
                        ScanName.Text = "Deep Scan paused";
                    }
                    else
                    {
                        ScanName.Text = "Quick Scan paused";
                    }
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.ScanningPageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");
                    }
                    TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#f98600");
                }));

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanPause_Cancel");
            }

            if (!Global.bRetryBorder)
            {
                Global.bAbortScan = true;
            }
            else
            {
                Global.BorderLogoDB = new Dialogs.BorderLogo("Abort_Scanning");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
            }

            if (Global.bAbortScan)
            {
                try
                {
                    dt.Stop();

                    // Scanning is stopped before the end-of-scan dialog thread starts and before
                    // Global.StopClick is set.
                    Scan.StopScanning(true);

                    Global.bOrgShow = true;

                    // ShowScanEndDialog runs on its own thread so the dispatcher stays free.
                    Thread t = new Thread(Scan.ShowScanEndDialog);
                    t.Start();

                    Play.Visibility = Visibility.Visible;
                    Global.StopClick = true;

                    // BeginInvoke queues the abort visuals to run after this handler returns,
                    // rather than blocking as Invoke would.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Global.TreeViewPageVisible = true;

                        percentageLabel.Visibility = Visibility.Collapsed;
                        percentageLabel1.Visibility = Visibility.Collapsed;
                        // BitmapCacheOption.OnLoad makes EndInit load the whole image into memory
                        // at once.
                        BitmapImage src = new BitmapImage();
                        src.BeginInit();
                        src.UriSource = new System.Uri("pack://application:,,,/Images/Scan aborted.png");
                        src.CacheOption = BitmapCacheOption.OnLoad;
                        src.EndInit();
                        ScanAborted.Source = src;                        
                        ScanAborted.Visibility = Visibility.Visible;
                        Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
                        Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
                        Play.Visibility = Visibility.Collapsed;
                        Pause.Visibility = Visibility.Collapsed;
                        Stop.Visibility = Visibility.Collapsed;
                        // A progress value of 1 fills the taskbar bar completely, and the Error
                        // state marks it as aborted.
                        Global.mainWindow.TaskBarProgress.ProgressValue = 1;
                        Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Error;
                        // Recover/save stays enabled only when at least one file is selected.
                        if (Scan.SelectedFileCount == 0)
                        {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                        }
                        else
                        {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }
                        
                        // A deep abort is chosen when the scan was a paused deep scan or a
                        // physical-drive scan. Only the quick-abort path shows its own
                        // Quick_Aborted dialog.
                        if (ScanName.Text == "Deep Scan paused" || Global.PhysicalDriveScan)
                        {
                            ScanName.Text = "Deep Scan aborted";
                            Tree_Tooltip.Visibility = Visibility.Collapsed;
                            TreeViewD.DeepClock.Visibility = Visibility.Collapsed;
                            TreeViewD.DeepTick.Visibility = Visibility.Collapsed;
                            TreeViewD.DeepAborted.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            TreeViewD.QuickClock.Visibility = Visibility.Collapsed;
                            TreeViewD.QuickTick.Visibility = Visibility.Collapsed;
                            TreeViewD.QuickAborted.Visibility = Visibility.Visible;
                            ScanName.Text = "Quick Scan aborted";
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Quick_Aborted");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
                        }

                    }));
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Stop_Click");
                }
            }
            else
            {
                try
                {
                    // Clearing PauseClick lets the next dtTicker tick add this pause's duration to
                    // the paused total and resume counting.
                    Global.TreeViewPageVisible = false;
                    Global.PauseClick = false;
                    Global.PlayClick = true;
                    Scan.PauseResumeScanning(false);
                    Pause.IsEnabled = true;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The progress fill returns from the pause colour set above to the running
                        // colour.
                        TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
                        if (Pause.Visibility == Visibility.Hidden)
                        {
                            Pause.Visibility = Visibility.Visible;
                        }
                        Play.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Visible;
                        Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;
                        // This restores the progress value stored in TaskbarProgressOnPause above.
                        Global.mainWindow.TaskBarProgress.ProgressValue = Global.TaskbarProgressOnPause;
                        if (ScanName.Text.Equals("Deep Scan paused") || ScanName.Text.Equals("Deep Scan in progress..."))
                        {
                            ScanName.Text = "Deep Scan in progress...";
                        }
                        else
                        {
                            ScanName.Text = "Quick Scan in progress...";
                        }
                    }));
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanPlay_Cancel");
                }
            }
        }

        private void TextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Measures text with WPF at font size 14 bold, using the default font family because none
        /// is set. Measuring against infinite space makes DesiredSize the natural size of the text.
        /// Null or empty text, and any exception, return 0 × 0, and the exception is logged.
        /// </summary>
        public System.Windows.Size MeasureString(string s)
        {
            try
            {
                if (string.IsNullOrEmpty(s))
                {
                    return new System.Windows.Size(0, 0);
                }
                TextBlock tb = new TextBlock() { Text = s, FontSize = 14, FontWeight = FontWeights.Bold };
                tb.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity)); //make the size as large as possible so that it is going to be 'desired' size rather than 'given' size
                return new System.Windows.Size(tb.DesiredSize.Width, tb.DesiredSize.Height);
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "MeasureString");
                return new System.Windows.Size(0, 0);
            }
        }

        /// <summary>
        /// Keeps a column from shrinking to 80 or below. Example: dragging it to 60 sets it back to
        /// 80. Marking the event handled stops other handlers on its route from acting on it.
        /// </summary>
        private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                if (sizeChangedEventArgs.NewSize.Width <= 80)
                {
                    sizeChangedEventArgs.Handled = true;
                    ((GridViewColumnHeader)sender).Column.Width = 80;
                }
            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "GridViewColumnHeader_SizeChanged");
            }
        }

        /// <summary>
        /// Date columns have a higher minimum of 123. The test is strictly less than, so a width of
        /// exactly 123 is left alone.
        /// </summary>
        private void GridViewColumnHeader_SizeChangedDate(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                if (sizeChangedEventArgs.NewSize.Width < 123)
                {
                    sizeChangedEventArgs.Handled = true;
                    ((GridViewColumnHeader)sender).Column.Width = 123;
                }
            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "GridViewColumnHeader_SizeChangedDate");
            }
        }

        /// <summary>
        /// Aligns the tree header panel's width and the moving item's left margin with the
        /// splitter's horizontal offset from its visual parent, so both follow the splitter as it
        /// moves.
        /// </summary>
        private void ListViewDriveSelection_SizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            try
            {
                Thickness margin = ListViewQuick.Margin;
                Vector offset = VisualTreeHelper.GetOffset(this.gridsplitter);
                double x = offset.X;
                TreeViewD.HeaderStackPanel.Width = x;
                TreeViewD.Movingitem.Margin = new Thickness(x, 5, 0, 0);
            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "ListViewDriveSelection_SizeChanged");
            }
        }

        /// <summary>
        /// Shared by the three view menu items. The checked item wins: it sets its icon and the
        /// Global view flags, and unchecks the other two. Preview also sets Global.DetailView
        /// because it is shown alongside the detail list. A sender that is not a MenuItem throws a
        /// NullReferenceException, which is logged.
        /// </summary>
        private void DetailView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mnuitem = sender as MenuItem;
                if (mnuitem.Name == "DetailView" && mnuitem.IsChecked == true)
                {
                    BitmapImage src = new BitmapImage();
                    src.BeginInit();
                    src.UriSource = new System.Uri("pack://application:,,,/Images/Details.png");
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.EndInit();
                    ViewIcon.Source = src;

                    Global.DetailView = true;
                    Global.PreviewView = false;
                    Global.LargeView = false;
                    PreviewView.IsChecked = false;
                    LargeView.IsChecked = false;
                }
                else if (mnuitem.Name == "PreviewView" && mnuitem.IsChecked == true)
                {
                    BitmapImage src = new BitmapImage();
                    src.BeginInit();
                    src.UriSource = new System.Uri("pack://application:,,,/Images/Preview pane.png");
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.EndInit();
                    ViewIcon.Source = src;

                    Global.DetailView = true;
                    Global.PreviewView = true;
                    Global.LargeView = false;
                    LargeView.IsChecked = false;
                    DetailView.IsChecked = false;

                    // Preview refreshes the visible list right away, chosen by control visibility,
                    // before the general redraw below runs.
                    if (ListViewDriveSelection.Visibility == Visibility.Visible)
                        DriveSelectionview();
                    else if (ListViewQuick.Visibility == Visibility.Visible)
                    {
                        RefreshQuickScanList();
                    }
                    else if (ListViewDeep.Visibility == Visibility.Visible)
                        RefreshDeepScanList();
                }
                else if (mnuitem.Name == "LargeView" && mnuitem.IsChecked == true)
                {
                    BitmapImage src = new BitmapImage();
                    src.BeginInit();
                    src.UriSource = new System.Uri("pack://application:,,,/Images/Large icons.png");
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.EndInit();
                    ViewIcon.Source = src;

                    Global.DetailView = false;
                    Global.PreviewView = false;
                    Global.LargeView = true;
                    PreviewView.IsChecked = false;
                    DetailView.IsChecked = false;
                }
                else if (PreviewView.IsChecked == false && DetailView.IsChecked == false && LargeView.IsChecked == false)
                {
                    Global.DetailView = true;
                    Global.PreviewView = false;
                    Global.LargeView = false;
                    DetailView.IsChecked = true;
                }


                // The redraw follows the Global scan-view flags rather than control visibility.
                // The first flag that is set decides which view is shown.
                if (Global.QuickScanView)
                {
                    Global.TreePagexaml.ListViewQuickScanShow();
                }
                else if (Global.DeepScanView)
                {
                    Global.TreePagexaml.ListViewDeepScanShow();
                }
                else if (Global.DriveView)
                {
                    Global.TreePagexaml.DriveSelectionview();
                }
            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "DetailView_Click");
            }
        }

        /// <summary>
        /// Picks the preview picture for an entry. Size zero is the only test, so any zero-size
        /// entry gets the folder image from Global.imagePath. Other entries get the icon that
        /// IconManager finds for the name. If loading throws, the error is logged and null is
        /// returned unless an image was already assigned.
        /// </summary>
        public ImageSource ImageForPreview(System.UInt64 TullSize, string Tname)
        {
            ImageSource index = null;

            try
            {
                if (TullSize == 0)
                {
                    index = new BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                }
                else
                    index = IconManager.FindIconForFilename(Tname, false);


            }
            catch (Exception Ex)
            {
                Global.LogFile(Ex.Message, ExceptionHelper.LineNumber(Ex), "ImageForPreview");
                return index;
            }
            return index;

        }
    }
}
