/*
 * Fills the results page's preview pane from a selected quick-scan or deep-scan node, runs the
 * pane's Preview/Open button, resumes a paused scan, and handles the Back button. The two preview
 * methods store the chosen node in _previewPerson or _PreviewDeepscanNodes, and
 * PreviewButton_Click reads those fields to decide which tree and list to act on. Back_Click has
 * two outcomes. While a scan is still live it rebuilds the scanning page. Once the scan is
 * aborted, a deep scan is complete or a session was loaded, it may save a recovery session and
 * then starts StopScan on its own thread, which clears scanner state and the Global counters and
 * returns the main window to drive selection. The two drive-checkbox helpers copy check state
 * between the drive checkbox and the tree roots, one in each direction.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;
using Microsoft.Win32;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Threading.Tasks;
using DalvoVel.Dialogs;
using System.Windows.Threading;
using System.Windows.Shell;
using System.Management;
using System.Net.NetworkInformation;

namespace DalvoVel
{
    public partial class TreePagexaml : Page
    {
        #region preview Update
        /// <summary>
        /// A bStatus of 0 or 1 takes the file branch, which shows a thumbnail or icon, size, date
        /// and type, with the button reading Preview. Any other status takes the folder branch,
        /// with the button reading Open. Both branches store the node in _previewPerson, which
        /// PreviewButton_Click tests before it looks at the deep-scan field.
        /// </summary>
        public void PreviewUpdateQuick(Person NodeDetails)
        {
            try
            {
                if (NodeDetails.bStatus == 0 || NodeDetails.bStatus == 1)
                {
                    _previewPerson = NodeDetails;

                    PreviewbuttonText.Text = "Preview";

                    bool foundimg = false;
                    string ext = System.IO.Path.GetExtension(NodeDetails.Name.ToLower());
                    // A thumbnail is tried only when the lowered extension contains one of the
                    // supported image filters and the whole lowered name contains no "tif".
                    // Because the tif test runs on the full name and not only the extension, a
                    // name such as "motif.png" also gets the large icon.
                    if (Global.ImagesFilterSupported.Any(x => ext.Contains(x)) && (!NodeDetails.Name.ToLower().Contains("tif") && !NodeDetails.Name.ToLower().Contains("tiff")))
                    {
                        // This flag is set before the request because ByteToImage returns null
                        // whenever it is false. Without it, every thumbnail would fall back to the
                        // icon.
                        Global.LoadThumbnail = true;
                        // The scanner is given the node's address first, so that GetThumbnail then
                        // fills the RawImage for that same file. The order of these two calls
                        // matters.
                        Scan.SendFileForPreview(NodeDetails.CurrentAddress);

                        Scan.RawImage ri = new Scan.RawImage();
                        Scan.GetThumbnail(ref ri);

                        // The copy length is the node's full ullSize, so the buffer at pBitmap is
                        // read as the whole file's bytes. A size above int.MaxValue wraps in the
                        // unchecked int cast, and Marshal.Copy then throws, which the outer catch
                        // logs.
                        byte[] value = new byte[NodeDetails.ullSize];
                        Marshal.Copy(ri.pBitmap, value, 0, (int)NodeDetails.ullSize);

                        // The copied bytes are passed to MakeThumbnail with 127 and 88. The result
                        // is decoded by ByteToImage, and a null result falls back to the file-type
                        // icon.
                        byte[] img = Scan.MakeThumbnail(value, 127, 88);
                        ImageSource image = ByteToImage(img);
                        if (image != null)
                        {
                            // Freezing makes the bitmap read-only, so WPF can share it with
                            // rendering without further change tracking.
                            image.Freeze();
                            PreviewImage.Source = image;
                        }
                        else
                            PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }
                    else
                    {
                        PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }

                    PreviewName.Text = NodeDetails.Name;
                    // The size is shown as a long, so files of 4 GB and more are shown too.
                    PreviewSize.Content = Scan.SizeSuffix((long)NodeDetails.ullSize, 2);
                    PreviewDM.Content = NodeDetails.ModifiedDate;
                    PreviewTextSize.Visibility = Visibility.Visible;
                    PreviewDMText.Visibility = Visibility.Visible;
                    PreviewSize.Visibility = Visibility.Visible;
                    PreviewDM.Visibility = Visibility.Visible;
                    // GetExtension keeps the leading dot, so Remove(0, 1) turns ".jpg" into "jpg".
                    // A file with no extension at all is labelled "Folder" here, even though it
                    // took the file branch.
                    if (ext != "")
                        ext = ext.Remove(0, 1);
                    else
                        ext = "Folder";
                    PreviewType.Content = ext;
                    PreviewPath.Text = NodeDetails.path;
                }
                else
                {
                    // Folder branch: there is no thumbnail work, the shared folder image is shown,
                    // and the size and date rows are collapsed so that they take no space.
                    _previewPerson = NodeDetails;

                    PreviewbuttonText.Text = "Open";
                    PreviewImage.Source = Global.CommonFolderImage;
                    PreviewName.Text = NodeDetails.Name;
                    PreviewTextSize.Visibility = Visibility.Collapsed;
                    PreviewDMText.Visibility = Visibility.Collapsed;
                    PreviewSize.Visibility = Visibility.Collapsed;
                    PreviewDM.Visibility = Visibility.Collapsed;
                    PreviewType.Content = "Folder";
                    PreviewPath.Text = NodeDetails.path;
                }


            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "PreviewUpdateQuick");
            }

        }

        /// <summary>
        /// This mirrors PreviewUpdateQuick for deep-scan nodes, and keeps the selection in
        /// _PreviewDeepscanNodes instead of _previewPerson, which it clears so that Preview/Open
        /// acts on this node.
        /// </summary>
        public void PreviewUpdateDeep(DeepScanNodes NodeDetails)
        {
            try
            {
                _previewPerson = null;
                if (NodeDetails.bStatus == 0 || NodeDetails.bStatus == 1)
                {
                    // Only this field changes in the file branch, and _previewPerson was already
                    // nulled above. This is how PreviewButton_Click picks the deep-scan path.
                    _PreviewDeepscanNodes = NodeDetails;

                    PreviewbuttonText.Text = "Preview";

                    bool foundimg = false;
                    string ext = System.IO.Path.GetExtension(NodeDetails.Name.ToLower());
                    // The same image test and thumbnail sequence as the quick-scan version,
                    // including the tif exclusion on the whole name.
                    if (Global.ImagesFilterSupported.Any(x => ext.Contains(x)) && (!NodeDetails.Name.ToLower().Contains("tif") && !NodeDetails.Name.ToLower().Contains("tiff")))
                    {
                        Global.LoadThumbnail = true;
                        Scan.SendFileForPreview(NodeDetails.CurrentAddress);

                        Scan.RawImage ri = new Scan.RawImage();
                        Scan.GetThumbnail(ref ri);

                        // As in the quick version, the whole ullSize is copied from pBitmap, and
                        // an oversized value throws into the catch below.
                        byte[] value = new byte[NodeDetails.ullSize];
                        Marshal.Copy(ri.pBitmap, value, 0, (int)NodeDetails.ullSize);

                        byte[] img = Scan.MakeThumbnail(value, 127, 88);
                        ImageSource image = ByteToImage(img);
                        if (image != null)
                        {
                            image.Freeze();
                            PreviewImage.Source = image;
                        }
                        else
                            PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }
                    else
                    {
                        PreviewImage.Source = IconManager.GetLargeIcon(NodeDetails.Name, false, false);
                    }

                    PreviewName.Text = NodeDetails.Name;
                    PreviewSize.Content = Scan.SizeSuffix((long)NodeDetails.ullSize, 2);
                    PreviewDM.Content = NodeDetails.ModifiedDate;
                    PreviewTextSize.Visibility = Visibility.Visible;
                    PreviewDMText.Visibility = Visibility.Visible;
                    PreviewSize.Visibility = Visibility.Visible;
                    PreviewDM.Visibility = Visibility.Visible;
                    // The dot is stripped the same way, so ".png" becomes "png", and a name with
                    // no extension is labelled "Folder".
                    if (ext != "")
                        ext = ext.Remove(0, 1);
                    else
                        ext = "Folder";
                    PreviewType.Content = ext;
                    PreviewPath.Text = NodeDetails.path;
                }
                else
                {
                    _PreviewDeepscanNodes = NodeDetails;

                    PreviewbuttonText.Text = "Open";
                    PreviewImage.Source = Global.CommonFolderImage;
                    PreviewName.Text = NodeDetails.Name;
                    PreviewTextSize.Visibility = Visibility.Collapsed;
                    PreviewDMText.Visibility = Visibility.Collapsed;
                    PreviewSize.Visibility = Visibility.Collapsed;
                    PreviewDM.Visibility = Visibility.Collapsed;
                    PreviewType.Content = "Folder";
                    PreviewPath.Text = NodeDetails.path;
                }


            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "QuickScanWorker_DoWork");
            }

        }

        #endregion

        /// <summary>
        /// A non-null _previewPerson means the last preview came from the quick-scan tree, because
        /// PreviewUpdateDeep nulls it. The button text set by the preview methods then chooses
        /// between launching the previewer ("Preview") and opening the folder ("Open").
        /// </summary>
        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(_previewPerson != null)
                {
                    // When the quick-scan list object exists, it handles the action directly.
                    // Otherwise the node is located in the tree under the first quick-scan root.
                    if (_familyTreeList != null)
                    {
                        if (PreviewbuttonText.Text == "Preview")
                            _familyTreeList.LaunchPreviewer(_previewPerson);
                        else
                            _familyTreeList.FolderTraverse(_previewPerson);
                    }
                    else
                    {
                        // Indexing _quickscan[0] throws if that list is empty. The exception is
                        // caught and logged, so nothing else happens.
                        if (Global.TreePagexaml._familyTree._quickscan[0] != null)
                        {
                            // GnodeDetails is cleared and GotNode is reset before
                            // IsselectedFromIndex searches the root's children for the node, so
                            // the search starts from empty state. RefreshQuickScanList then
                            // redraws the list.
                            Global.GnodeDetails.Clear();
                            Global.TreePagexaml.GotNode = false;
                            Global.TreePagexaml.IsselectedFromIndex(Global.TreePagexaml._familyTree._quickscan[0]._children, _previewPerson);
                            Global.TreePagexaml.RefreshQuickScanList();
                        }
                    }
                    
                }
                else
                {
                    // Deep-scan path: the node comes from _PreviewDeepscanNodes, with the same
                    // text test and the same tree-search fallback through the first deep-scan
                    // root.
                    if (_dsfamilyTreeList != null)
                    {
                        if (PreviewbuttonText.Text == "Preview")
                            _dsfamilyTreeList.LaunchPreviewer(_PreviewDeepscanNodes);
                        else
                            _dsfamilyTreeList.FolderTraverse(_PreviewDeepscanNodes);
                    }
                    else
                    {
                        if (Global.TreePagexaml._familyTreeDeepSCan._roots[0] != null)
                        {
                            // This clears the deep-scan counterpart of the node details before
                            // IsselectedFromIndexDeep searches _ChildrenDeep, mirroring the
                            // quick-scan steps above.
                            Global.ds_GnodeDetails.Clear();
                            Global.TreePagexaml.GotNode = false;
                            Global.TreePagexaml.IsselectedFromIndexDeep(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, _PreviewDeepscanNodes);
                            Global.TreePagexaml.RefreshDeepScanList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "PreviewButton_Click");
            }
        }

        /// <summary>
        /// Resumes a paused scan. ChangeText is started before the try, so an exception there is
        /// not logged by this method.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            //Text change also
            ChangeText.Start();
            try
            {
                Global.PauseClick = false;
                Global.PlayClick = true;
                // PauseResumeScanning(false) resumes the scanner after the Pause/Play flags are
                // set. The Play and Pause buttons are then swapped so that only Pause shows.
                Scan.PauseResumeScanning(false);
                Pause.IsEnabled = true;
                Play.Visibility = Visibility.Hidden;
                Pause.Visibility = Visibility.Visible;
                //Taskbar progress
                Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.Normal;
                // The taskbar returns to Normal at the value saved on pause
                // (TaskbarProgressOnPause), so the bar continues from where it stopped.
                Global.mainWindow.TaskBarProgress.ProgressValue = Global.TaskbarProgressOnPause;
                //progress bar color also set to default
                TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
                // Any title that reads as deep scan, paused or running, becomes "Deep Scan in
                // progress...". Every other title becomes the quick-scan text.
                if (ScanName.Text.Equals("Deep Scan paused") || ScanName.Text.Equals("Deep Scan in progress..."))
                {
                    ScanName.Text = "Deep Scan in progress...";
                }
                else
                {
                    ScanName.Text = "Quick Scan in progress...";
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Play_Click");
            }

        }

        /// <summary>
        /// Back has three outcomes. It can leave search mode, return to the live scanning page, or,
        /// once the scan is finished, aborted or loaded from a session, offer to save and then tear
        /// the results down through StopScan.
        /// </summary>
        private async void Back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the tree page exists, no saving-completed page is set and the search view
                // is not visible, a scan that is still running (none of abort, deep-complete or
                // session-loading set) only shows the modal "Scanning_In_Progress" notice and
                // leaves.
                if (Global.TreePagexaml != null && Global.SavingCompletedPageObj == null && SearchView.Visibility != Visibility.Visible)
                {
                    if (Global.bAbortScan || Global.bDeepCompleted || Global.b_LoadingSession)
                    {
                        
                    }
                    else
                    {
                        Global.BorderLogoDB = new BorderLogo("Scanning_In_Progress");
                        Global.BorderLogoDB.Owner = Global.mainWindow;
                        Global.BorderLogoDB.ShowDialog();
                        return;
                    }
                }

                Scan.MinimizeFootprint();
                Global.BackClick = true;
                // A hidden TreeGrid means search results are showing, so Back leaves search mode
                // instead of the results page.
                if (TreeGrid.Visibility == Visibility.Hidden)
                {
                    // After a double-click from search results, the earlier search text is
                    // restored and the search button's click is raised, which reruns that search
                    // rather than closing it.
                    if (Global.DoubleClickedSearch)
                    {
                        Global.DoubleClickedSearch = false;
                        SearchtextBox.Text = searchtext;
                        Global.TreePagexaml.searchbutton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else
                    {
                       
                        //Stop the search
                        searchstop = true;

                        if (Global._SearchViewModel != null)
                        {
                            int Count = Global._SearchViewModel.ChildrenList.Count();
                            if (Count > 0)
                            {
                                Global._SearchViewModel.ChildrenList.Clear();
                            }
                        }

                        //Reset the value - colour and text
                        SearchtextBox.Text = " Search files or folders";
                        TreeGrid.Visibility = Visibility.Visible;
                        SearchView.Visibility = Visibility.Hidden;
                        ListviewPath.Visibility = Visibility.Visible;
                        SearchReultText.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Scan still live here: the results page hands back to a new ScanningPage,
                    // which receives the current counters. The three flags are the same ones
                    // tested by the guard at the top of the method.
                    if (!Global.bAbortScan && !Global.bDeepCompleted && !Global.b_LoadingSession)
                    {
                        Tree_Tooltip.Visibility = Visibility.Collapsed;

                        //As scanning page object is static, need to clear all its previous content
                        Global.ScanningPageObj = null;
                        // The old page reference is dropped and collected before a new
                        // ScanningPage is built, so the static slot holds a fresh page with no
                        // earlier content.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        Global.ScanningPageObj = new ScanningPage();
                        // The page copies the found-files size, the elapsed and remaining times
                        // and the percentage from this page. The nested Dispatcher.Invoke calls
                        // below come from the dispatcher's own thread, so WPF runs them inline at
                        // once.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            Global.ScanningPageObj.Scan_Tooltip_1.Visibility = Visibility.Hidden;
                            Global.ScanningPageObj.Scan_Tooltip_2.Visibility = Visibility.Hidden;
                            Global.ScanningPageObj.Scan_Tooltip_2_Triangle.Visibility = Visibility.Hidden;
                            Global.ScanningPageObj.ScanningFoundFiles.Content = FilesSize.Text;
                            Global.ScanningPageObj.ScanningElapsedTime.Text = ElapsedTime.Text;
                            Global.ScanningPageObj.ScanningRemainingTime.Text = RemainingTime.Text;
                            // The last character of the percentage text is dropped, so "45%"
                            // becomes "45". An empty text would make Remove throw, and the outer
                            // catch would log it.
                            Global.ScanningPageObj.Scanpercentage.Text = percentage.Text.Remove(percentage.Text.Length - 1, 1);
                            string SelectedDriveRecover = "";
                            // The drive label is "Physical Disk (...)" for a physical scan, "Local
                            // Disk (...)" when no special folder is set (SelectedSpecialFolder is
                            // ""), and otherwise the special folder's name itself.
                            if (Global.PhysicalDriveScan)
                            {
                                SelectedDriveRecover = "Physical Disk (" + Global.PathDriveName + ")";
                                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    Global.ScanningPageObj.ScanningDriveName.Text = "Scanning: " + SelectedDriveRecover; Global.ScanningPageObj.ScanningSelectedDriveName.Text = "Selected: " + SelectedDriveRecover;
                                }));

                            }
                            else if (Global.SelectedSpecialFolder == "")
                            {
                                SelectedDriveRecover = "Local Disk (" + Global.PathDriveName + ")";
                                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    Global.ScanningPageObj.ScanningDriveName.Text = "Scanning: " + SelectedDriveRecover; Global.ScanningPageObj.ScanningSelectedDriveName.Text = "Selected: " + SelectedDriveRecover;
                                }));
                                    
                            }
                            else
                            {
                                SelectedDriveRecover = Global.SelectedSpecialFolder;
                                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    Global.ScanningPageObj.ScanningDriveName.Text = "Scanning: " + Global.SelectedSpecialFolder; Global.ScanningPageObj.ScanningSelectedDriveName.Text = "Selected: " + Global.SelectedSpecialFolder;
                                }));
                                    
                            }

                            var percentageDBMargin = Global.ScanningPageObj.ScanningPercentage.Margin;
                            var percentageDBMargin1 = Global.ScanningPageObj.ScanpercentageTB1.Margin;
                            // The two percentage text blocks are offset by value: "0" gives left
                            // margins of 10 and 0, "100" gives 0 and 11, and any other value gives
                            // 7 and 8.
                            if (Global.ScanningPageObj.Scanpercentage.Text == "0")
                            {
                                Global.ScanningPageObj.ScanpercentageTB.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                                Global.ScanningPageObj.ScanpercentageTB1.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                            }
                            else if (Global.ScanningPageObj.Scanpercentage.Text == "100")
                            {
                                Global.ScanningPageObj.ScanpercentageTB.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                                Global.ScanningPageObj.ScanpercentageTB1.Margin = new System.Windows.Thickness(11, 0, 0, 0);
                            }
                            else
                            {
                                Global.ScanningPageObj.ScanpercentageTB.Margin = new System.Windows.Thickness(7, 0, 0, 0);
                                Global.ScanningPageObj.ScanpercentageTB1.Margin = new System.Windows.Thickness(8, 0, 0, 0);
                            }
                        }));

                        // The scanning page goes into the NoTreePage frame, and the tree frame is
                        // collapsed so that only the scanning page shows.
                        Global.mainWindow.NoTreePage.Content = Global.ScanningPageObj;

                        //Frame Setting
                        Global.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                        Global.mainWindow.NoTreePage.Visibility = Visibility.Visible;

                        // Animation runs on a separate thread for the scanning grid, so this
                        // handler can return at once.
                        Thread DGThread = new Thread(() => Animation(Global.ScanningPageObj.ScanningGrid, "ScanningGrid"));
                        DGThread.Start();
                    }
                    else
                    {
                        // Finished, aborted or loaded scan. Unless a session is being loaded or
                        // has already been saved, the "Save_Recovery_Session" dialog asks about
                        // saving, and bCommonClose set by that dialog cancels Back entirely.
                        if (!Global.b_LoadingSession && !Global.bAlreadySaved)
                        {
                            Global.BorderLogoDB = new BorderLogo("Save_Recovery_Session");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
                            if (Global.bCommonClose)
                            {
                                Global.bCommonClose = false;
                                return;
                            }
                        }
                        else
                        {
                            // Loaded or already saved sessions skip the question. bMessageresult
                            // is forced false here, so the save branch below cannot run.
                            Global.bMessageresult = false;
                            Global.PhysicalDriveScan = false;
                            Global.loadRecoveryPathchk = "";
                        }

                        // The save branch runs only when bMessageresult is true and nothing is
                        // saved yet. If the file dialog is cancelled, the code still falls through
                        // to StopScan and Dinitialize, so the results are left without saving.
                        if (Global.bMessageresult && !Global.bAlreadySaved)
                        {
                            SaveFileDialog dlg = new SaveFileDialog();
                            dlg.DefaultExt = ".sfrs";
                            dlg.Filter = "DalvoVel Software Session Files (.sfrs) | *.sfrs";
                            // The default name carries the day, date and time. Hours, minutes and
                            // seconds are separated by spaces, which keeps colons, not allowed in
                            // Windows file names, out of it.
                            var curdate = DateTime.Now.ToString(" # ddd, dd-MMM-yyyy[HH mm ss]");
                            dlg.FileName = "DalvoVel2.0_RecoverySession" + curdate + "";

                            if (dlg.ShowDialog() == true)
                            {
                                // Saving onto the drive being scanned is warned about. For a
                                // physical scan, the key is the scan drive name, a space and the
                                // first two characters of the chosen path, for example "D:". That
                                // key is compared with the first 100 entries of szDriveLogPhy, so
                                // that array must hold at least 100 entries.
                                if (Global.PhysicalDriveScan)
                                {
                                    for (int i = 0; i < 100; i++)
                                    {
                                        string szcompare = Global.szScanDriveName + " " + dlg.FileName.Substring(0, 2);
                                        if (Global.szDriveLogPhy[i] == szcompare)
                                        {
                                            Global.BorderLogoDB = new BorderLogo("Save_Same_Drive");
                                            Global.BorderLogoDB.Owner = Global.mainWindow;
                                            Global.BorderLogoDB.ShowDialog();
                                            // bSaveConfirm false means the user declined saving on
                                            // the same drive. It is reset to true for the next
                                            // time, and Back stops here without leaving the page.
                                            if (!Global.bSaveConfirm)
                                            {
                                                Global.bSaveConfirm = true;
                                                return;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For a logical scan, a chosen path that contains the scanned
                                    // drive name as a substring gets the same same-drive warning.
                                    if (Global.szScanDriveName != null)
                                    {
                                        if (dlg.FileName.Contains(Global.szScanDriveName))
                                        {
                                            Global.BorderLogoDB = new BorderLogo("Save_Same_Drive");
                                            Global.BorderLogoDB.Owner = Global.mainWindow;
                                            Global.BorderLogoDB.ShowDialog();
                                            if (!Global.bSaveConfirm)
                                            {
                                                Global.bSaveConfirm = true;
                                                return;
                                            }
                                        }
                                    }
                                }
                                // CallSavingSession is started on its own thread before the save
                                // starts. szRSCurrentFile records the chosen path for the rest of
                                // the program.
                                Thread callSavingRSthread = new Thread(() => MainWindow.CallSavingSession());
                                callSavingRSthread.Start();
                                string filename = dlg.FileName;
                                Global.szRSCurrentFile = filename;
                                // bSavingRS is true only while the save runs, and is cleared even
                                // if the save throws, because the exception is caught just below.
                                Global.bSavingRS = true;
                                bool bSessionSaved = false;
                                try
                                {
                                    // Task.Run keeps the save off the UI thread. The await then
                                    // resumes on the UI thread, so the MessageBox and dialog calls
                                    // below run on the UI thread. bSessionSaved is set inside the
                                    // lambda and read after the await.
                                    await Task.Run(() =>
                                    {
                                        bSessionSaved = Scan.SaveRecoverySession(dlg.FileName);
                                    });
                                }
                                catch (Exception ex)
                                {
                                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Back_Click");
                                }
                                Global.bSavingRS = false;
                                // A failed save that the user did not cancel is reported, and the
                                // results page stays so the scan is not lost.
                                if (!bSessionSaved && !Global.bSRSCancelled)
                                {
                                    if (Global.BorderLogoDB != null)
                                        Global.BorderLogoDB.Close();
                                    MessageBox.Show("The recovery session could not be saved to " + filename + ".", "Alert", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    return;
                                }
                            }
                            // This is reached after a successful or cancelled save, or after the
                            // file dialog is dismissed. StopScan runs on its own thread, and
                            // Dinitialize runs here on the UI thread right after it starts.
                            StopScanThread = new Thread(() => StopScan());
                            StopScanThread.Start();
                            if (Global.BorderLogoDB != null)
                                Global.BorderLogoDB.Close();
                            bool bResult1 = Scan.Dinitialize();
                        }
                        else
                        {
                            // No save was wanted. CallReturningGif and StopScan each start on
                            // their own thread, any please-wait dialog from loading a session is
                            // closed, and the results frame and Global.TreePagexaml are released
                            // before the forced collection.
                            Thread callReturnthread = new Thread(() => MainWindow.CallReturningGif());
                            callReturnthread.Start();
                            StopScanThread = new Thread(() => StopScan());
                            StopScanThread.Start();

                            //If loading recovery sesison, close the dialog 
                            if (Global.pleasewaitDialog != null)
                            {
                                Global.pleasewaitDialog.Close();
                                Global.pleasewaitDialog = null;
                            }

                            bool bResult1 = Scan.Dinitialize();
                            Global.mainWindow.TreePageFrame.Content = null;
                            //Frame Setting
                            Global.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                            Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();

                        }

                        //Common Set Value
                        Global.DetailView = true;
                        Global.PreviewView = false;
                        Global.LargeView = false;
                        DetailView.IsChecked = true;
                        PreviewView.IsChecked = false;
                        LargeView.IsChecked = false;
                        //Taskbar Thumbnail progress
                        Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.None;

                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Back_Click");
            }
        }

        /// <summary>
        /// Back_Click starts this on a new thread. It stops scanning, releases the tree and stops
        /// any save. Only when the scan was aborted, deep-completed or loaded from a session does
        /// it also reset Global state and the main window through the UI dispatcher.
        /// </summary>
        public async void StopScan()
        {
            Global.StopClick = true;
            Scan.StopScanning(true);
            Scan.ReleaseTree(true);
            Scan.g_bCloseWindow = true;
            Scan.StopSaving(true);
            // The later clean-up needs one of these three flags. A live scan gets only the stop
            // calls above and the reset of bDeepCompleted at the end.
            if (Global.bAbortScan || Global.bDeepCompleted || Global.b_LoadingSession)
            {
                if (Global.BorderLogoDB != null)
                {
                    // While a dialog is open and szMessage still reads "Feedback", this thread
                    // polls every 500 ms. It waits for that message to change before clearing
                    // anything, and it blocks only this worker thread, not the UI.
                    while (Global.szMessage == "Feedback")
                    {
                        Thread.Sleep(500);
                    }
                }

                if (Global.bDeepCompleted)
                    Global.bDeepCompleted = false;

                if (Global.b_LoadingSession)
                    Global.b_LoadingSession = false;

                // Every size and count used by the results page is zeroed, so a later scan starts
                // its totals from 0.
                Global.GnodeDetails.Clear();

                Global.Commontree = new NODE();
                db = null;
                Global.TreePagexaml = null;
                Global.nTempCalculate = 0;
                Global.nTempOldCalculate = 0;
                Scan.DeepScanFileSize = 0;
                Global.nExistingSize = 0;
                Global.nDeletedSize = 0;
                Global.nExistingCount = 0;
                Global.nDeletedCount = 0;
                Scan.DeepScanFilecount = 0;

                // The forced collection is passed to the UI thread with Dispatcher.Invoke, which
                // waits until it has run.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }));


                // Application.Current is checked because this runs off the UI thread and the
                // dispatcher is reached through it.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {

                        if (Global.pleasewaitDialog != null)
                        {
                            Global.pleasewaitDialog.Close();
                            Global.pleasewaitDialog = null;
                        }

                        // After a session save, "Saving_Completed" is shown modally unless the
                        // save was cancelled. In that case only the cancel flag is reset, so the
                        // next save starts clear.
                        if (Global.szMessage == "Saving_Recovery_Session")
                        {

                            if (Global.BorderLogoDB != null)
                                Global.BorderLogoDB.Close();
                            if (!Global.bSRSCancelled)
                            {
                                Global.BorderLogoDBSaving = new BorderLogo("Saving_Completed");
                                Global.BorderLogoDBSaving.Owner = Global.mainWindow;
                                Global.BorderLogoDBSaving.ShowDialog();
                            }
                            else
                            {
                                Global.bSRSCancelled = false;
                            }
                        }
                        else
                        {
                            if (Global.BorderLogoDB != null)
                                Global.BorderLogoDB.Close();
                        }


                        // The main window returns to its home state: settings and the open-session
                        // button are enabled again, and the home and scan flags are updated.
                        Global.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
                        Global.mainWindow.Setting.IsEnabled = true;
                        Global.mainWindow.OpenRecoverySession.ToolTip = "Open recovery session";
                        Global.mainWindow.OpenRecoverySession.IsEnabled = true;
                        Global.HomeButtonClicked = true;
                        Global.bScanClicked = false;

                        // Every page reference is dropped, and both frames get fresh empty Frame
                        // objects before the collection, so no old page stays reachable from the
                        // window.
                        Global.mainWindow.NoTreePage.Content = null;
                        Global.mainWindow.TreePageFrame.Content = null;
                        if (Global.ConnectingDrivePageObj != null) Global.ConnectingDrivePageObj = null;
                        if (Global.ScanningPageObj != null) Global.ScanningPageObj = null;
                        if (Global.TreePagexaml != null) Global.TreePagexaml = null;
                        if (Global.SavingCompletedPageObj != null) Global.SavingCompletedPageObj = null;
                        Global.mainWindow.NoTreePage.Content = null;
                        Global.mainWindow.TreePageFrame.Content = null;
                        Global.mainWindow.NoTreePage.Content = new Frame();
                        Global.mainWindow.TreePageFrame.Content = new Frame();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();


                        Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                        // When the application is closing, a window with a fixed title gets
                        // WM_CLOSE (0x0010). If that window is not found, processes with a fixed
                        // name are asked to close and killed if still running. The current process
                        // is then killed, so nothing after this block runs.
                        if (Global.CloseApplication)
                        {
                            int WM_CLOSE = 0x0010;
                            IntPtr hWindow = FindWindow(null, "RennoVo Error Report");

                            if (hWindow == IntPtr.Zero)
                            {
                                string processName = "ralnozo";

                                Process[] processList = Process.GetProcessesByName(processName);
                                foreach (Process process in processList)
                                {
                                    // HasExited is checked right after CloseMainWindow with no
                                    // wait, so any process that has not already exited at that
                                    // moment is killed.
                                    process.CloseMainWindow();

                                    if (!process.HasExited)
                                    {
                                        process.Kill();
                                    }
                                }
                            }

                            if (hWindow != IntPtr.Zero)
                                SendMessage(hWindow, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);

                            Process.GetCurrentProcess().Kill();
                        }
                        // When the application is not closing, the pause, abort and saved flags
                        // are cleared, and the Load_Drive click is raised to show the drive list
                        // again.
                        Global.PauseClick = false;
                        Global.bAbortScan = false;
                        Global.bAlreadySaved = false;

                        Global.mainWindow.Load_Drive.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                    }));
                }
            }
            // This runs on every path, including a live scan stopped without the clean-up block.
            Global.bDeepCompleted = false;
        }

        /// <summary>
        /// Copies the drive checkbox state (true, false or null) into the tree roots after
        /// UpdateCheckListValue has run. A physical scan has only the deep-scan root. Otherwise
        /// both roots are set, and only when both trees exist.
        /// </summary>
        public void DriveCheckBox(bool? temp)
        {
            try
            {
                Global.TreePagexaml.UpdateCheckListValue(temp);
                if (Global.PhysicalDriveScan)
                {
                    if (Global.TreePagexaml._familyTreeDeepSCan != null)
                    {
                        //Change drive
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            // The tree fields are checked again inside the dispatcher call because
                            // they can be nulled between the outer test and the moment this runs.
                            if (Global.TreePagexaml._familyTreeDeepSCan != null)
                            {
                                Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked = temp;
                            }
                        }));

                    }
                }
                else
                {
                    if (Global.TreePagexaml._familyTree != null)
                    {
                        //Change drive
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            if (Global.TreePagexaml._familyTree != null && Global.TreePagexaml._familyTreeDeepSCan != null)
                            {
                                Global.TreePagexaml._familyTree._quickscan[0].IsChecked = temp;
                                Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked = temp;
                            }
                        }));

                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DriveCheckBox");
            }
        }

        /// <summary>
        /// Reverse of DriveCheckBox: derives the drive checkbox from the tree roots. For a physical
        /// scan it copies the deep-scan root's state directly.
        /// </summary>
        public void DriveCheckBoxSecond()//From Treeviews
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (Global.PhysicalDriveScan)
                    {
                        if (Global.TreePagexaml._familyTreeDeepSCan != null)
                        {
                            if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == true)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = true;
                            }
                            else if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == false)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = false;
                            }
                            else if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == null)
                                TreeViewD.DriveCheckBox.IsChecked  = null;
                        }
                    }
                    else
                    {
                        if (Global.TreePagexaml._familyTreeDeepSCan != null && Global.TreePagexaml._familyTree != null)
                        {
                            // For a logical scan the checkbox is true only when both roots are
                            // true and false only when both are false. It becomes null when either
                            // root is null. One true and one false root matches no branch, and the
                            // checkbox keeps its previous state.
                            if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == true && Global.TreePagexaml._familyTree._quickscan[0].IsChecked == true)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = true;
                            }
                            else if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == false && Global.TreePagexaml._familyTree._quickscan[0].IsChecked == false)
                            {
                                TreeViewD.DriveCheckBox.IsChecked = false;
                            }
                            else if (Global.TreePagexaml._familyTreeDeepSCan._roots[0].IsChecked == null || Global.TreePagexaml._familyTree._quickscan[0].IsChecked == null)
                                TreeViewD.DriveCheckBox.IsChecked = null;
                        }
                    }
                }));

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DriveCheckBoxSecond");
            }
        }

        #region ExtraThread
        /// <summary>
        /// Decodes raw image bytes into a BitmapImage. It returns null when LoadThumbnail is false
        /// or when decoding throws, and both preview methods then fall back to the file-type icon.
        /// </summary>
        public ImageSource ByteToImage(byte[] imageData)
        {
            try
            {
                if (!Global.LoadThumbnail)
                {
                    return null;
                }
                BitmapImage biImg = new BitmapImage();
                // The MemoryStream is left open as the StreamSource and is not disposed here.
                MemoryStream ms = new MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();

                return biImg;
            }
            catch (Exception)
            {
                return null;
            }

        }

        #endregion

        /// <summary>
        /// Each scroll change of the list calls ShowVisibleItems with the scrolled control.
        /// </summary>
        private void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ShowVisibleItems(sender);
        }

        private void Scan_TooltipClick(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns the main window to drive selection: the taskbar progress is cleared,
        /// ChangeDriveSelected and HomeButtonClicked are set, settings and open-session are enabled
        /// again, and the NoTreePage frame is hidden.
        /// </summary>
        private void ChangeDrive_Click(object sender, RoutedEventArgs e)
        {
            Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            Global.ChangeDriveSelected = true;
            Global.mainWindow.Setting.IsEnabled = true;
            Global.mainWindow.OpenRecoverySession.IsEnabled = true;
            Global.HomeButtonClicked = true;
            Global.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
        }
    }
}
