/*
 * Runs a deep scan of the drive named by Global.PathDriveName and turns the result into the tree
 * that the page's deep scan view binds to. DeepScanProcess builds and binds an initial tree, then
 * starts a BackgroundWorker whose CallBackground runs StartDeepScanCallbacks to set the physical
 * disk number and start callback updates. Meanwhile it blocks in Scan.DeepScan. When that call
 * returns or throws, it stops the timers, rebuilds the tree from Global.Commontree and shows
 * either the completed or the aborted state, chosen by Global.bAbortScan and Global.StopClick.
 * NodetoPerson turns one native NODE into a DeepScanViewModel and files it under the root or one
 * of the root's children, while dtTickerRemaining estimates remaining time from sector progress.
 * State is shared through Global statics, Scan and db.
 */
#pragma warning disable CS1591

namespace DalvoVel
{
    using DalvoVel.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Microsoft.Win32;
    using System.ComponentModel;
    using System.Runtime.ConstrainedExecution;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using System.Threading;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Windows.Threading;//Scan progress

    #region TREEVIEW
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        #region ScanRelatedFunctions

        #region DeepScan
        /// <summary>
        /// Function for deepscanning the tree set up, shows the completed or aborted state to the user and 
        /// disables the recover button if no files were found
        /// </summary>
        public void DeepScanProcess()
        {
            // Every control change below goes through Application.Current.Dispatcher.Invoke, which
            // waits for the UI thread to run the action. When the method is called from a worker
            // thread, Scan.DeepScan therefore blocks that thread rather than the UI. The catch
            // block repeats the finishing steps, so an exception still leaves the page in the
            // completed or aborted state.
            try//#D
            {
                // Clearing the shared tree first means the initial GetDeepScanTree call below
                // starts from a default NODE rather than from a previous scan's result.
                Global.Commontree = default(NODE);
                ds_TemprootPerson = null;
                // db is initialized just for this first read and deinitialized right after it;
                // each later GetDeepScanTree call is followed by Deinitialize.
                db.initialize();
                ds_TemprootPerson = db.GetDeepScanTree(default(NODE), null);
                db.Deinitialize();
                // NodetoPerson adds incoming nodes into this model through _roots[0] and its
                // ChildrenDeep list, so the model has to exist before the scan starts sending
                // nodes.
                Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                //#1445 34*
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Pause, Stop and the scanning page's cancel button are enabled only now,
                    // after the initial tree is in place, and the tree and clock become visible
                    // before the scan starts.
                    Pause.IsEnabled = true;
                    Stop.IsEnabled = true;
                    //#1530
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.ScanningCancel.IsEnabled = true;
                    }
                    // For a physical drive scan, StopScanning is called with false and the quick
                    // scan tree is hidden, so only the deep tree shows; after the deep scan the
                    // same method is called with true.
                    if (Global.PhysicalDriveScan)
                    {
                        Scan.StopScanning(false);
                        TreeViewD.QuickScanTree.Visibility = Visibility.Collapsed;
                    }
                    TreeViewD.DeepScanTree.Visibility = Visibility.Visible;
                    TreeViewD.DeepClock.Visibility = Visibility.Visible;
                    ScanName.Text = "Deep Scan in progress...";
                    // This first binding points at the model built above; after the scan the view
                    // is rebound to a newly built model.
                    TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;
                    Tree_Tooltip.Visibility = Visibility.Visible;
                }));
                // The worker runs StartDeepScanCallbacks at the same time as Scan.DeepScan below. It picks the
                // physical disk and starts the progress updates while the scan itself blocks this
                // thread.
                BackgroundWorker worker = new BackgroundWorker();
                // Only DoWork is attached, so nothing is notified when the worker ends, and its
                // exceptions surface only through the logging in CallBackground and
                // StartDeepScanCallbacks.
                worker.WorkerReportsProgress = true;
                worker.DoWork += new DoWorkEventHandler(CallBackground);
                worker.RunWorkerAsync();
                // Blocks until Scan.DeepScan returns, whether the scan finished or was stopped;
                // the footprint call and all finishing steps run after it.
                Scan.DeepScan(Global.PathDriveName);
                Scan.MinimizeFootprint();//#23
                // dt is stopped and StopScanning(true) is called on the UI thread, while
                // ChangeText and CollectingGCTimer are stopped from this thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    dt.Stop();
                    Scan.StopScanning(true);
                }));
                Global.TreePagexaml.ChangeText.Stop();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (Global.ScanningPageObj != null)
                    {
                        // The scanning page's status label gets its waiting text back and
                        // WaitLabel is swapped for ScanNameLabel, just as in the catch block.
                        Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    }
                    ScanNameLabel.Visibility = Visibility.Visible;
                    WaitLabel.Visibility = Visibility.Collapsed;
                }));
                //#887//#926
                Scan.MinimizeFootprint();//#23
                Global.TreePagexaml.CollectingGCTimer.Stop();
                //TEMP NODE HASH
                List<IntPtr> Temp_storage = new List<IntPtr>();
                // Every pointer in SavingNodesHashSet is added to TempSavingNodesHashSet through a
                // list snapshot of the set, with the set's count bounding the loop.
                Temp_storage = Global.SavingNodesHashSet.ToList();
                for (int i = 0; i < Global.SavingNodesHashSet.Count; i++)
                {
                    Global.TempSavingNodesHashSet.Add(Temp_storage[i]);
                }
                // The completed path runs only when neither Global.bAbortScan nor Global.StopClick
                // is set. Both paths rebuild and bind the tree the same way and differ in the
                // text, buttons, image and dialog they show.
                if (!Global.bAbortScan && !Global.StopClick)   //every thing fine
                {
                    //#426
                    ResetDeepFileCountadndSize();
                    // The tree is rebuilt from Global.Commontree as it stands after the scan, and
                    // the model is replaced so the view can be rebound to fresh roots;
                    // CallFileCalculation then runs against the new model.
                    ds_TemprootPerson = db.GetDeepScanTree(Global.Commontree, null);//#1445 24*
                    db.Deinitialize();
                    Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
                    //#1 memory
                    Global.Commontree = default(NODE);
                    // Once the model holds the tree, Global.Commontree and the temporary root are
                    // cleared so these fields no longer reference it.
                    ds_TemprootPerson = null;
                    // Dispatcher.Invoke waits for this whole action, including the modal dialog
                    // further down, so this thread does not return from DeepScanProcess until the
                    // user closes that dialog.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Rebinding is needed because the view still points at the roots of the
                        // model that existed before the scan.
                        TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;

                        // Checks are set on a separate thread only when files are selected.
                        // Roots[0] is the root entry of the deep scan tree.
                        if (Scan.SelectedFileCount != 0)
                        {
                            // SetCheckChecked runs on its own thread starting at Roots[0], so the
                            // code below does not wait for the check marks to be set.
                            var setchecks = new Thread(() => SetCheckChecked(Global.TreePagexaml._familyTreeDeepSCan.Roots[0]));
                            setchecks.Start();
                        }

                        // The three view flags are set before DriveSelectionview is called.
                        Global.DriveView = true;
                        Global.DeepScanView = false;
                        Global.QuickScanView = false;
                        Global.TreePagexaml.DriveSelectionview();//set deep scan icon on button

                        // Example: a SelectedFileCount of 0 disables RecoverSaveOriginal, and any
                        // other value, such as 12, enables it.
                        if (Scan.SelectedFileCount == 0)
                        {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;//recover button should be disabled if there is no files
                        }
                        else {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }


                        //#1466
                        Global.bDeepCompleted = true;

                        //Quick Access Toolbar issue
                        if (Global.mainWindow.WindowState == System.Windows.WindowState.Minimized)
                        {
                            if (Global.mainWindow.WindowState == System.Windows.WindowState.Maximized)
                            {
                                {
                                    var source = PresentationSource.FromVisual(this);
                                    double dpiX = 0.0, dpiY = 0.0;
                                    if (source != null)
                                    {
                                        dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                                        dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                                    }

                                    Global.mainWindow.MainWindowBorder.Margin = new Thickness(0, 0, 0, 0);
                                    Global.mainWindow.WindowState = System.Windows.WindowState.Maximized;
                                }
                            }
                            else
                            {
                                // A main window that is minimized when the scan completes is
                                // restored to Normal with a margin of 15 on each side of
                                // MainWindowBorder.
                                Global.mainWindow.MainWindowBorder.Margin = new Thickness(15, 15, 15, 15);
                                Global.mainWindow.WindowState = System.Windows.WindowState.Normal;
                            }
                        }
                        // A BorderLogo dialog left open from before is closed here, unless
                        // Global.szMessage already holds the completed message.
                        if (Global.BorderLogoDB != null && Global.szMessage != "Deep_Completed")
                            Global.BorderLogoDB.Close();
                        //#1530
                        if (Global.ScanningPageObj != null)
                        {
                            // ScanningPageObj is dropped, then the GC runs, waits for finalizers
                            // and runs again so objects released by finalizers are reclaimed too.
                            // Only after that does the frame show this page and hide NoTreePage.
                            Global.ScanningPageObj = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            Global.mainWindow.TreePageFrame.Content = Global.TreePagexaml;
                            Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                            Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }
                        Global.bDeepCompleted=true;
                        if (Global.pleasewaitDialog != null)
                        {
                            Global.pleasewaitDialog.Close();
                            Global.pleasewaitDialog = null;
                        }
                        // Taskbar progress values run from 0.0 to 1.0, so this marks the taskbar
                        // progress as full.
                        Global.mainWindow.TaskBarProgress.ProgressValue = 1.0;

                        // Comparing ScanName with the completed text makes these updates run once.
                        // If the label already reads "Deep Scan completed", the clean-up, the
                        // buttons and the tick icon are left as they are.
                        if (ScanName.Text != ("Deep Scan completed"))
                        {
                            ScanName.Text = "Deep Scan completed";
                            Tree_Tooltip.Visibility = Visibility.Collapsed;
                            Global.Commontree = default(NODE);
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            Global.mainWindow.OpenRecoverySession.IsEnabled = true;
                            Global.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                            Global.TreeViewPageVisible = true;//#465

                            //minipanel button
                            Play.Visibility = Visibility.Hidden;
                            Pause.Visibility = Visibility.Hidden;
                            Stop.Visibility = Visibility.Hidden;
                            TreeViewD.DeepClock.Visibility = Visibility.Collapsed;
                            TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        }
                        // The completed dialog is created only when Global.szMessage does not
                        // already equal the completed message, the same test that governs the
                        // close step above.
                        if (Global.szMessage != "Deep_Completed")
                        {   //#D
                            //#1748 Dialog BorderLogo
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Deep_Completed");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            // ShowDialog is modal, so TimePanel is hidden only after the user
                            // closes the dialog.
                            Global.BorderLogoDB.ShowDialog();
                        }
                        // This inner Invoke is made from the UI thread, so WPF runs the action at
                        // once instead of queuing it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));

                    }));
                }
                else
                {
                    // A stopped or aborted scan still rebuilds and binds the tree from
                    // Global.Commontree, so whatever the scan had found is listed and can be
                    // checked.
                    ds_TemprootPerson = db.GetDeepScanTree(Global.Commontree, null);//#1445 24*
                    db.Deinitialize();
                    Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
//#1 memory
Global.Commontree = default(NODE);
ds_TemprootPerson = null;
Application.Current.Dispatcher.Invoke(new Action(() =>
{
    TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;
    if (Scan.SelectedFileCount != 0)
    {
        var setchecks = new Thread(() => SetCheckChecked(Global.TreePagexaml._familyTreeDeepSCan.Roots[0]));
        setchecks.Start();
    }
    Global.DriveView = true;
    Global.DeepScanView = false;
    Global.QuickScanView = false;
    Global.TreePagexaml.DriveSelectionview();//set deep scan icon on button
    //Aborted text
    Tree_Tooltip.Visibility = Visibility.Collapsed;
    // Unlike the completed path, the aborted text and button changes are applied without first
    // comparing ScanName, and RecoverSaveOriginal is left unchanged.
    ScanName.Text = "Deep Scan aborted";
    Tree_Tooltip.Visibility = Visibility.Collapsed;
    Global.mainWindow.OpenRecoverySession.IsEnabled = true;
    Global.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
    //minipanel button
    Play.Visibility = Visibility.Hidden;
    Pause.Visibility = Visibility.Hidden;
    Stop.Visibility = Visibility.Hidden;
    //Aborted image
    percentageLabel.Visibility = Visibility.Collapsed;
    // The percentage labels are hidden, and a fixed image resource takes their place.
    percentageLabel1.Visibility = Visibility.Collapsed;
    // With CacheOption set to OnLoad, the whole image is loaded into memory at EndInit and the
    // stream it came from is not kept open.
    BitmapImage img = new BitmapImage();
    img.BeginInit();
    img.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
    img.CacheOption = BitmapCacheOption.OnLoad;
    img.EndInit();
    ScanAborted.Source = img;
    ScanAborted.Visibility = Visibility.Visible;
    // Hiding the outer ellipse and the progress bar leaves the aborted image as the only progress
    // indicator shown.
    Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
    Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
    if (Global.pleasewaitDialog != null)
    {
        Global.pleasewaitDialog.Close();
        Global.pleasewaitDialog = null;
    }
    //Restore abort dialog 
    Global.BorderLogoDB = new Dialogs.BorderLogo("Deep_Aborted");
    Global.BorderLogoDB.Owner = Global.mainWindow;
    // ShowDialog blocks until the aborted dialog closes, so TimePanel is hidden and the memory
    // cleanup runs only afterwards.
    Global.BorderLogoDB.ShowDialog();
    Application.Current.Dispatcher.Invoke(new Action(() =>
    {
        TimePanel.Visibility = Visibility.Hidden;
    }));
    //#1559 20191027 for Scan ab memory GC@17 29
    Global.Commontree = default(NODE);
    // Global.Commontree is cleared and the GC runs twice around WaitForPendingFinalizers, whether
    // or not the scanning page was open.
    GC.Collect();
    GC.WaitForPendingFinalizers();
    GC.Collect();

    // As in the completed path, an open scanning page is dropped and the frame switches back to
    // this tree page.
    if (Global.ScanningPageObj != null)
    {
        Global.ScanningPageObj = null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Global.mainWindow.TreePageFrame.Content = Global.TreePagexaml;
        Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
        Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
    }
}));
                }
            }
            catch (Exception ex)
            {
                // After logging, the catch block repeats the finishing steps with the same
                // completed and aborted branches. It does not call Scan.StopScanning(true) or
                // Scan.MinimizeFootprint, nor copy SavingNodesHashSet, so those steps run only on
                // the normal path.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    dt.Stop();
                }));
                Global.TreePagexaml.ChangeText.Stop();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    }
                    ScanNameLabel.Visibility = Visibility.Visible;
                    WaitLabel.Visibility = Visibility.Collapsed;
                }));
                //#887//#926
                Global.TreePagexaml.CollectingGCTimer.Stop();
                // The same flags pick the branch here, so an exception during a stopped scan still
                // ends in the aborted state.
                if (!Global.bAbortScan && !Global.StopClick)
                {
                    //#426
                    ResetDeepFileCountadndSize();
                    // The order differs slightly from the normal path: Commontree and the
                    // temporary root are cleared before CallFileCalculation rather than after.
                    ds_TemprootPerson = db.GetDeepScanTree(Global.Commontree, null);
                    db.Deinitialize();
                    Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    //#1 memory
                    Global.Commontree = default(NODE);
                    ds_TemprootPerson = null;
                    CallFileCalculation();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;

                        if (Scan.SelectedFileCount != 0)
                        {
                            var setchecks = new Thread(() => SetCheckChecked(Global.TreePagexaml._familyTreeDeepSCan.Roots[0]));
                            setchecks.Start();
                        }

                        Global.DriveView = true;
                        Global.DeepScanView = false;
                        Global.QuickScanView = false;
                        Global.TreePagexaml.DriveSelectionview();//set deep scan icon on button

                        if (Scan.SelectedFileCount == 0)
                        {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;//recover button should be disabled if there is no files
                        }
                        else {
                            Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                        }


                        //#1466
                        Global.bDeepCompleted = true;

                        //Quick Access Toolbar issue
                        if (Global.mainWindow.WindowState == System.Windows.WindowState.Minimized)
                        {
                            if (Global.mainWindow.WindowState == System.Windows.WindowState.Maximized)
                            {
                                {
                                    var source = PresentationSource.FromVisual(this);
                                    double dpiX = 0.0, dpiY = 0.0;
                                    if (source != null)
                                    {
                                        dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                                        dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                                    }

                                    Global.mainWindow.MainWindowBorder.Margin = new Thickness(0, 0, 0, 0);
                                    Global.mainWindow.WindowState = System.Windows.WindowState.Maximized;
                                }
                            }
                            else
                            {
                                Global.mainWindow.MainWindowBorder.Margin = new Thickness(15, 15, 15, 15);
                                Global.mainWindow.WindowState = System.Windows.WindowState.Normal;
                            }
                        }
                        // Here the taskbar progress is set to full before the earlier dialog is
                        // closed and the scanning page is dropped.
                        Global.mainWindow.TaskBarProgress.ProgressValue = 1.0;
                        if (Global.BorderLogoDB != null && Global.szMessage != "Deep_Completed")
                            Global.BorderLogoDB.Close();
                        //#1530
                        if (Global.ScanningPageObj != null)
                        {
                            Global.ScanningPageObj = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            Global.mainWindow.TreePageFrame.Content = Global.TreePagexaml;
                            Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                            Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                        }
                        Global.bDeepCompleted=true;
                        if (Global.pleasewaitDialog != null)
                        {
                            Global.pleasewaitDialog.Close();
                            Global.pleasewaitDialog = null;
                        }

                        if (ScanName.Text != ("Deep Scan completed"))
                        {
                            ScanName.Text = "Deep Scan completed";
                            Tree_Tooltip.Visibility = Visibility.Collapsed;
                            Global.Commontree = default(NODE);
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            Global.mainWindow.OpenRecoverySession.IsEnabled = true;
                            Global.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
                            Global.TreeViewPageVisible = true;//#465

                            //minipanel button
                            Play.Visibility = Visibility.Hidden;
                            Pause.Visibility = Visibility.Hidden;
                            Stop.Visibility = Visibility.Hidden;
                            TreeViewD.DeepClock.Visibility = Visibility.Collapsed;
                            TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        }
                        if (Global.szMessage != "Deep_Completed")
                        {   //#D
                            //#1748 Dialog BorderLogo
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Deep_Completed");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
                        }
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            TimePanel.Visibility = Visibility.Hidden;
                        }));
                    }));
                }
                else
                {
                    // This aborted branch mirrors the normal one: the tree is rebuilt and bound,
                    // the aborted text, image and dialog are shown, and then the GC runs.
                    ds_TemprootPerson = db.GetDeepScanTree(Global.Commontree, null);
                    db.Deinitialize();
                    Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                    CallFileCalculation();
//#1 memory
Global.Commontree = default(NODE);
ds_TemprootPerson = null;

Application.Current.Dispatcher.Invoke(new Action(() =>
{
    TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;
    if (Scan.SelectedFileCount != 0)
    {
        var setchecks = new Thread(() => SetCheckChecked(Global.TreePagexaml._familyTreeDeepSCan.Roots[0]));
        setchecks.Start();
    }
    Global.DriveView = true;
    Global.DeepScanView = false;
    Global.QuickScanView = false;
    Global.TreePagexaml.DriveSelectionview();//set deep scan icon on button
    //Aborted text
    Tree_Tooltip.Visibility = Visibility.Collapsed;
    ScanName.Text = "Deep Scan aborted";
    Tree_Tooltip.Visibility = Visibility.Collapsed;
    Global.mainWindow.OpenRecoverySession.IsEnabled = true;
    Global.mainWindow.OpenRecoverySession.ToolTip = "Save recovery session";
    //minipanel button
    Play.Visibility = Visibility.Hidden;
    Pause.Visibility = Visibility.Hidden;
    Stop.Visibility = Visibility.Hidden;
    //Aborted image
    percentageLabel.Visibility = Visibility.Collapsed;
    percentageLabel1.Visibility = Visibility.Collapsed;
    BitmapImage img = new BitmapImage();
    img.BeginInit();
    img.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
    img.CacheOption = BitmapCacheOption.OnLoad;
    img.EndInit();
    ScanAborted.Source = img;
    ScanAborted.Visibility = Visibility.Visible;
    Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
    Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
    if (Global.pleasewaitDialog != null)
    {
        Global.pleasewaitDialog.Close();
        Global.pleasewaitDialog = null;
    }
    //Restore abort dialog 
    Global.BorderLogoDB = new Dialogs.BorderLogo("Deep_Aborted");
    Global.BorderLogoDB.Owner = Global.mainWindow;
    Global.BorderLogoDB.ShowDialog();
    Application.Current.Dispatcher.Invoke(new Action(() =>
    {
        TimePanel.Visibility = Visibility.Hidden;
    }));
    //#1559 20191027 for Scan ab memory GC@17 29
    Global.Commontree = default(NODE);
    GC.Collect();
    GC.WaitForPendingFinalizers();
    GC.Collect();

    if (Global.ScanningPageObj != null)
    {
        Global.ScanningPageObj = null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Global.mainWindow.TreePageFrame.Content = Global.TreePagexaml;
        Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
        Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
    }
}));
                }
            }
        }
        #endregion

        #region Timer and ListView & ProgressBar
        /// <summary>
        /// Timer calculation helps to update the remaining time
        /// </summary>
        /// <param name="sender">sender if dtTicker</param>
        /// <param name="e">EventArgs of DateTime</param>
        double elapsedTicks = -1;
        /// <summary>
        /// totSecRemain and timertRemain hold the latest estimate, in seconds and as a TimeSpan,
        /// and elapsedTicks counts only ticks that passed the zero check.
        /// </summary>
        double totSecRemain;
        TimeSpan timertRemain;
        public  void dtTickerRemaining(object sender, EventArgs e)
        {
            // A zero CurrentSector or TotalSectors skips the tick entirely, which also keeps the
            // estimate from dividing by zero.
            if (Scan.CurrentSector == 0 || Scan.TotalSectors == 0)
                return;
            // elapsedTicks starts at -1, so the first counted tick gives zero elapsed time.
            elapsedTicks++;
            //calculate the sec * disk size *remain sec/part 1 sec * (complete disk size - part 1 sector size)
            totSecRemain = (elapsedTicks * 10) / Convert.ToDouble(Scan.CurrentSector) * (Convert.ToDouble(Scan.TotalSectors) - Convert.ToDouble(Scan.CurrentSector));
            // The estimate counts each tick as 10 seconds and scales that time by sectors left per
            // sector read. Example: after 6 ticks with 2,000 of 10,000 sectors read, 60 / 2000 *
            // 8000 = 240 seconds, shown as 00:04:00.
            timertRemain = TimeSpan.FromSeconds(totSecRemain);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The hh:mm:ss format shows only the hours part below a day, so an estimate of 25
                // hours shows as 01:00:00. The same text goes to the scanning page's label when
                // that page exists.
                RemainingTime.Text = timertRemain.ToString(@"hh\:mm\:ss");
                //#1530
                if (Global.ScanningPageObj != null)
                    Global.ScanningPageObj.ScanningRemainingTime.Text = timertRemain.ToString(@"hh\:mm\:ss");
            }));
        }
        #endregion
        #endregion

        /// <summary>
        /// TimePanel is set directly rather than through the dispatcher, so callers must be on the
        /// UI thread.
        /// </summary>
        public void ScanCompletionUIhide()
        {
            TimePanel.Visibility = Visibility.Hidden;
        }

        public void DeepScanNodeSlectionChange(ObservableCollection<DeepScanViewModel> Temp)
        {
            try
            {
                // The walk is depth first, and the name check comes before the recursion, so a
                // matching node's children are not searched. The break ends only the loop at the
                // current level; after a match inside a child collection, the caller carries on
                // with that child's later siblings. An exception is logged by the call that hit it
                // and ends only that level's loop.
                foreach (DeepScanViewModel node in Temp)
                {
                    if (node.Name == DeepScanNodes.Name)
                    {
                        node.IsSelected = false;
                        break;
                    }
                    if (node._ChildrenDeep != null)
                        DeepScanNodeSlectionChange(node._ChildrenDeep);
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
            }
        }
        private void CallBackground(object sender, DoWorkEventArgs e)
        {
            // CallBackground runs on the worker's thread-pool thread, so StartDeepScanCallbacks
            // works alongside the blocking Scan.DeepScan call; any exception it lets through is
            // logged here.
            try
            {
                StartDeepScanCallbacks();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
            }
        }
        /// <summary>
        /// Initializes the scanner for the selected drive and starts the deep scan callback updates
        /// </summary>
        public void StartDeepScanCallbacks()//#1445 15*
        {
            try
            {
                // Scan.GotNode(true) and Scan.initialize are called before the disk number is set,
                // and DeepScanCallBackUpdate is called last.
                Scan.GotNode(true);
                Scan.initialize();
                //get the phisical id no
                for (int j = 0; j < 100; j++)
                {
                    // Only the first 100 entries are checked, and the first entry containing the
                    // drive name wins. Its text before the first space is used as the physical
                    // disk number. A non-number makes the conversion throw, which is caught and
                    // logged below.
                    if (Global.szDriveLogPhy[j].Contains(Global.PathDriveName))
                    {


                        string _PhysicalDriveCount = "";
                        _PhysicalDriveCount = Global.szDriveLogPhy[j];
                        // Example: an entry that contains the drive name and starts with "2 "
                        // splits to "2", giving disk number 2. A number above 65535 makes
                        // Convert.ToUInt16 throw an overflow, which is also caught below.
                        _PhysicalDriveCount = _PhysicalDriveCount.Split(' ')[0];
                        Scan.SetPhysicalDiskNumber(Convert.ToUInt16(_PhysicalDriveCount));
                        break;
                    }
                }
                // When no entry matches, SetPhysicalDiskNumber is not called and
                // DeepScanCallBackUpdate still runs. An index past the end of szDriveLogPhy, or a
                // null entry before a match, throws instead and skips this call.
                Scan.DeepScanCallBackUpdate();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
            }
        }

        public void ListViewDeepScanShow()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // LargeView wins over PreviewView. The preview layout shows ListViewDeep and
                    // PreviewPane together, and the default layout shows ListViewDeep alone.
                    if (Global.LargeView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Collapsed;
                        PreviewPane.Visibility = Visibility.Collapsed;
                        ListViewQuick.Visibility = Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    else if (Global.PreviewView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Collapsed;
                        PreviewPane.Visibility = Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Visible;
                        ListViewQuick.Visibility = Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        QuickScanLargeView.Visibility = Visibility.Collapsed;
                        ListViewQuick.Visibility = Visibility.Collapsed;
                        PreviewPane.Visibility = Visibility.Collapsed;
                        ListViewDeep.Visibility = Visibility.Visible;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    // ds_GnodeDetails is assigned from ds_nodeDetails before RefreshDeepScanList,
                    // inside the same UI-thread action.
                    Global.ds_GnodeDetails = Global.ds_nodeDetails;
                    Global.TreePagexaml.RefreshDeepScanList();
                }));
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
            }
        }

        /// <summary>
        /// Used to assign nodes to the tree view
        /// </summary>
        /// <param name="_DynamicNode">current node</param>
        /// <param name="_dynamicnodeName">current node name</param>
        public unsafe void NodetoPerson(NODE _DynamicNode, string _dynamicnodeName, IntPtr CurrentAddress)
        {
            #region read all nodes
            try
            {
                // Line breaks, tabs, their escaped two-character forms and the backslash-u
                // sequence each become the character '0'. CRLF is replaced as a pair first, so a
                // name of a, CR, LF, b becomes a0b rather than a00b. The escaped forms are
                // replaced before the real control characters.
                if (_dynamicnodeName.Contains("\r\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\r\n", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\\u"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\u", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\\t"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\t", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\n", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\\r"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\\r", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\t"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\t", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\n"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\n", "0");//#1301
                }
                if (_dynamicnodeName.Contains("\r"))
                {
                    _dynamicnodeName = _dynamicnodeName.Replace("\r", "0");//#1301
                }
                #region modified D(4)
                // The DeepScanNodes object takes the NODE's size, numbers, status, parent pointer,
                // partition info and dates, while Identity is 2 and IsChecked is false for every
                // node built here.
                DeepScanNodes node = new DeepScanNodes();
                node.Name = _dynamicnodeName;
                node.ullSize = _DynamicNode.ullSize;//relax
                node.IsChecked = false;//need
                node.dwSelfNum = _DynamicNode.dwSelfNum;//1
                node.dwParentNum = _DynamicNode.dwParentNum;//1
                // Status mapping: 7 becomes 3, 4 and 5 become 0, and any other value is kept, so
                // every later check sees the mapped value.
                if (_DynamicNode.bStatus == 7)
                    node.bStatus = 3;
                else if (_DynamicNode.bStatus == 5 || _DynamicNode.bStatus == 4)
                    node.bStatus = 0;
                else
                node.bStatus = _DynamicNode.bStatus;//2
                // The raw parent pointer is kept so the parent's NODE and name can be read from
                // unmanaged memory further down.
                node.pParent = (IntPtr)(_DynamicNode.pParent);//Pass this instead of dwParentNum
                node.Identity = 2;//1
                node.CurrentAddress = CurrentAddress;
                if (node.CurrentAddress == IntPtr.Zero)
                    node.CurrentAddress = CurrentAddress;
                node.IsVisibility = Visibility.Hidden;//1
                node.pPartInfo = _DynamicNode.pPartInfo;
                // Only status 0 or 1 nodes with a nonzero size and a name other than the three
                // placeholder names get an icon looked up from their name. The rest share one of
                // two images, chosen by whether the name contains "Lost Partition".
                if ((node.bStatus == 0 || node.bStatus == 1) && (node.Name != "No-DeepScan-DATA" && node.Name != "No-QuickScan-DATA" && node.Name != "REMO-WAIT") && node.ullSize != 0)
                    node.SystemIcon = IconManager.GetLargeIcon(_dynamicnodeName, false, false);
                else
                {
                    if (node.Name.Contains("Lost Partition"))
                        node.SystemIcon = Global.CommonLostParitionImage;
                    else
                        node.SystemIcon = Global.CommonFolderImage;
                }
                //#1445 20*(Showing the modified date using the status of the node because the node status got from the quick and deep scan are different)
                if (node.ullSize==0 && (node.bStatus == 2 || node.bStatus == 3))
                {
                    if (_DynamicNode.wCT == 0)
                    {
                        node.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    }
                    else
                        node.ModifiedDate = Database.DosDateToText(_DynamicNode.wCT);

                    node.ActualDate = Database.DosDateToDateTime(_DynamicNode.wCT);
                }
                else
                {
                    if (_DynamicNode.wAT == 0)
                    {
                        node.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    }
                    else
                        node.ModifiedDate = Database.DosDateToText(_DynamicNode.wAT);

                    node.ActualDate = Database.DosDateToDateTime(_DynamicNode.wAT);
                }
                node.IsThisRAWFolderFile = _DynamicNode.bIsThisRAWFolderFile;
                #endregion
                //#943 Filter Deep Scan Popup Started
                //#943 16(9-9-19)
                //#1362
                if (node != null && _dynamicnodeName != "No-QuickScan-DATA" && _dynamicnodeName != "No-DeepScan-DATA")
                {
                    // After the mapping above, status 3 here covers source statuses 3 and 7; such
                    // nodes get size 0 before the view model is built from the node.
                    if (node.bStatus == 7 || node.bStatus == 3)
                        node.ullSize = 0;
                    DeepScanViewModel _parent = new DeepScanViewModel(node);
                    Global.NTP_ParentName = "";
                    // Global.NTP_ParentName is reset first, so a node without a parent pointer
                    // gets an empty parent name. A nonzero pParent must point at a readable NODE
                    // whose pwcName is a string pointer.
                    if (node.pParent != IntPtr.Zero)
                    {
                        Global.NTP_ParentNode = (NODE)Marshal.PtrToStructure(node.pParent, typeof(NODE));
                        Global.NTP_ParentName = Marshal.PtrToStringAuto(Global.NTP_ParentNode.pwcName);
                    }
                    // A node goes to the first level when the parent name is empty or ".", or is
                    // "Deep Scan" with a parent number equal to nDSselfnum or with nDSselfnum
                    // still 0. The first "Lost and Found Files" node seen while nDSselfnum is 0
                    // fixes it to that node's parent number, so later "Deep Scan" children must
                    // carry that number to stay at the first level.
                    if ((Global.NTP_ParentName == "" || Global.NTP_ParentName == ".") || (Global.NTP_ParentName == "Deep Scan" && (Global.nDSselfnum == node.dwParentNum || Global.nDSselfnum == 0)))
                    {
                        //#1449 Adding all three scan nodes of the root first level node
                        if (node.Name.Contains("Lost and Found Files") && Global.nDSselfnum == 0)
                        {
                            Global.nDSselfnum = node.dwParentNum;
                        }
                        FirstNodeAdding(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, _parent, Global.TreePagexaml._familyTreeDeepSCan._roots[0], node);
                    }
                    else
                    {
                        //#1355
                        if (_parent.IsThisRAWFolderFile == 1)
                        {
                            // Other nodes go under fixed children of the root: RAW flag 1 under
                            // ChildrenDeep[0] and flag 2 under ChildrenDeep[1], so these two
                            // children must exist before such nodes arrive.
                            ParentAdding(Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[0], _parent, node);
                        }
                        else if (_parent.IsThisRAWFolderFile == 2)
                        {
                            ParentAdding(Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[1], _parent, node);
                        }
                        else
                        {
                            // Any other node goes under the first root child, from index 2 onward,
                            // whose pPartInfo equals its own; with no match the node is not added
                            // anywhere.
                            for (int PI = 2; PI < Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep.Count; PI++)
                            {//Dedicaterd for Part number
                                if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[PI].pPartInfo == _parent.pPartInfo)
                                {
                                    ParentAdding(Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep[PI], _parent, node);
                                    break;
                                }
                            }
                        }
                    }
                    //#943 Filter Deep Scan Popup Ended
                    Global.NTP_ParentNode = default(NODE);
                    Scan.GotNode(true);
                }
            }
            catch (Exception ex)
            {
                // GotNode(true) is also called after an exception, so a failing node produces the
                // same call as a successful one.
                Scan.GotNode(true);//#1445 15*
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), System.Reflection.MethodBase.GetCurrentMethod().Name); //Error Log
            }
            #endregion
        }
        //#1462 002
        public void UpdateChildrenCountforRawandTags(DeepScanViewModel Parent)
        {
            // Counts are summed post-order: each child is updated from its own subtree before its
            // Count is added to the parent. Example: a parent with Count 0, one child with Count 2
            // and a grandchild with Count 3 ends with the child at 5 and the parent at 5. Counts
            // are added, not reset, so a second call adds the descendants again, and every
            // _ChildrenDeep reached must be non-null.
            int Children_Count = Parent._ChildrenDeep.Count;
            int Children_Subcount=0;
            for (int i = 0; i < Children_Count; i++)
            {
                UpdateChildrenCountforRawandTags(Parent._ChildrenDeep[i]);
                Children_Subcount += Parent._ChildrenDeep[i].Count;
            }
            Parent.Count += Children_Subcount;
        }
    }
}
#endregion
#pragma warning restore CS1591
