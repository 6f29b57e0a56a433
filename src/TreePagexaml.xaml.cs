/*
 * Drives the scan-results page. StartTreepage sets the labels and which panels show for one of
 * three cases: loading a saved recovery session, a deep scan of a physical disk, or a quick scan
 * of a drive or folder. Animationcall then starts the one-second elapsed timer and, two seconds
 * later, calls ProcessStart on the UI thread. ProcessStart binds the tree and list views and
 * launches a BackgroundWorker for the chosen scan, and for quick scans also a thread that advances
 * an estimated percentage. File preview runs on its own thread, where TakeMemory either has the
 * scan engine save the node into a folder and reads the file back, or copies a thumbnail bitmap
 * that Scan returns. Most state is shared through static Global and Scan members, and background
 * threads reach the controls through Application.Current.Dispatcher.Invoke.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using WpfAnimatedGif;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {

        #region "Global Objects and Variables"

        #region "Objects"
        /// <summary>
        /// Bound as the DataContext of TreeViewD each time ProcessStart runs.
        /// </summary>
        public FamilyTreeViewModel _familyTree;
        public BackgroundWorker SearchWrk;
        public DeepScanFamilyModel _familyTreeDeepSCan;
        /// <summary>
        /// Bound as the DataContext of ListViewQuick in ProcessStart and cleared when a recovery
        /// session is loaded.
        /// </summary>
        public ViewModel _familyTreeList;
        public ViewModelDeep _dsfamilyTreeList;
        public Person tempperson = new Person();
        /// <summary>
        /// Recreated from a fresh DriveSelectionNodes on every ProcessStart call and bound to
        /// ListViewDriveSelection.
        /// </summary>
        public DriveSelectionViewModel _driveSelectionViewModel;
        public bool onetime = false;
        public Person rootPerson;
        public DeepScanNodes ds_TemprootPerson;
        public Person _previewPerson;
        public DeepScanNodes _PreviewDeepscanNodes;
        public DeepScanNodes DeepScanNodes;
        public DeepScanViewModel parent;
        public ObservableCollection<DeepScanViewModel> _ChildrenDeep;
        public Person q_DeepScanNodes;
        public PersonViewModel q_parent;
        public ObservableCollection<PersonViewModel> q_ChildrenDeep;
        /// <summary>
        /// Rebuilt by StartTreepage from an empty PathPerson root; its ChildrenList is the
        /// ItemsSource of ListviewPath.
        /// </summary>
        public PathViewModel pathViewModel;
        /// <summary>
        /// Standard user32 imports: FindWindow returns the handle of a top-level window matching a
        /// class name or title, or IntPtr.Zero if none matches, and SendMessage delivers a message
        /// to a window and waits until it is handled.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr handle, int Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region "Global Variables"
        /// <summary>
        /// Reset to false by StartTreepage and again just before each preview save thread is
        /// started.
        /// </summary>
        public bool b_SavingCancel = false;
        private double percentageVdeep = 0;
        private short perdeep = 0;
        private short oldPerdeep = 0;
        public int tempperdeep = 0;
        public DispatcherTimer PercentageDeepTimer = new DispatcherTimer();
        private DispatcherTimer SavingElapsedTimer = new DispatcherTimer();
        public string gTotalfile;
        #endregion

        #region "Thread Variables"
        /// <summary>
        /// Runs Scan.SavingBufferCallback during a preview save; TakeMemory aborts any earlier
        /// instance before assigning a new one.
        /// </summary>
        public Thread SavingThread;
        public Thread SavingThreadUIUpdate;
        /// <summary>
        /// Runs SavingFilebyFile alongside SavingThread during a preview save and is replaced in
        /// the same way.
        /// </summary>
        public Thread SavingFilebyFileThread;
        /// <summary>
        /// Holds the current preview worker; StartFilePreview aborts it while alive, so a new
        /// selection replaces a preview still running.
        /// </summary>
        public Thread ThreadForFilePreviwe;
        public Thread ImageThread;
        /// <summary>
        /// Runs LoadSessionTreePage when StartTreepage takes the recovery-session branch.
        /// </summary>
        public Thread LoadSessionThread;
        public Thread StopScanThread;
        #endregion

        #region "Size Variables"
        private System.Drawing.SizeF Lastsize;
        private System.Drawing.SizeF NewSize;
        private System.Drawing.SizeF OldBigsize;

        #endregion

        #endregion

        #region "Section Variables"
        public string searchtext = "";
        private Database db = new Database();
        BindingListCollectionView blcv;

        public int Identity = 0;
        public bool GotNode = false;
        public bool seearchnodechild = false;
        public int LostPartitioncount = 0;
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        #region  Time Calculation Variables
        /// <summary>
        /// Local variables for recording the time values
        /// </summary>
        private DateTime startTime = new DateTime();
        private DateTime pausetime = new DateTime();
        private DateTime SavestartTime = new DateTime();
        private DateTime emptytime = new DateTime();
        private DateTime SectorStarttime = new DateTime();
        private DateTime SectorEndtime = new DateTime();
        private TimeSpan Sectortimegap = new TimeSpan(0, 0, 0);
        private TimeSpan OldSectortimegap = new TimeSpan(0, 0, 0);
        private TimeSpan SectortimegapSave = new TimeSpan(0, 0, 0);
        private TimeSpan OldSectortimegapSave = new TimeSpan(0, 0, 0);
        private TimeSpan elapsedTime = new TimeSpan(0, 0, 0);
        private TimeSpan pauseElapsedTime = new TimeSpan(0, 0, 0);
        private TimeSpan temppauseElapsedTime = new TimeSpan(0, 0, 0);
        /// <summary>
        /// Timer for updating elapsed time text block in Scanning
        /// </summary>
        public DispatcherTimer dt = new DispatcherTimer();
        /// <summary>
        /// Timer for update remaining time in left side panel
        /// </summary>
        public DispatcherTimer dtRemaining = new DispatcherTimer();
        public DispatcherTimer DynamicAlignTimer = new DispatcherTimer();
        /// <summary>
        /// Timer to call collecting GC in another thread
        /// </summary>
        public DispatcherTimer CollectingGCTimer = new DispatcherTimer();
        public DispatcherTimer ChangeText = new DispatcherTimer();
        #endregion
        public bool searchstop = false;
        /// <summary>
        /// Gates only the UI refresh in TimerforPercentage; the percentage itself is still
        /// incremented while this is false.
        /// </summary>
        public bool quickscanstart = false;
        /// <summary>
        /// Setting either of these two flags makes TimerforPercentage return at its next check.
        /// </summary>
        public bool quickscanGotFullNode = false;
        public bool quickscanGotFullTree = false;
        /// <summary>
        /// The loops in TimerforPercentage and TakeMemory declare their own local i, so neither
        /// reads or changes this field.
        /// </summary>
        private int i = 0;
        private TimeSpan temprtRemain = new TimeSpan(0, 0, 0);
        private string strrtRemain = "";
        /// <summary>
        /// A Graphics made over a 1x1 bitmap gives a drawing context that does not depend on any
        /// window or control.
        /// </summary>
        System.Drawing.Graphics graphicsK = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
        System.Drawing.FontFamily ff = new System.Drawing.FontFamily("Verdana");
        /// <summary>
        /// Cleared by StartTreepage and set to true once ProcessStart launches the quick-scan
        /// worker.
        /// </summary>
        public bool updateGiff = false;
        private string tmpcheck = "";
        #endregion

        public bool bStopDAT = false;
        /// <summary>
        /// Only loads the XAML; no scan state is prepared until StartTreepage is called.
        /// </summary>
        public TreePagexaml()
        {
            InitializeComponent();
        }
        public void StartTreepage()
        {

            // A PathDriveName longer than three characters is taken as a special-folder path. For
            // example "C:\" has three characters, so it is shown as "Physical Disk (C:\)".
            if (Global.PhysicalDriveScan)
            {
                if (Global.PathDriveName.Length > 3)
                {
                    TreeViewD.DriveNameText.Text = Global.SelectedSpecialFolder;
                }
                else
                {
                    TreeViewD.DriveNameText.Text = "Physical Disk (" + Global.PathDriveName + ")";
                }
            }
            // Rebuilt on every call, so the path list always starts from an empty root.
            PathPerson _rootfolder = new PathPerson();
            pathViewModel = new PathViewModel(_rootfolder);
            // Dispatcher.Invoke runs the delegate on the UI thread and blocks until it finishes;
            // when the caller is already on that thread, it runs directly.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
            (Action)delegate ()
            {
                ListviewPath.ItemsSource = pathViewModel.ChildrenList;
            });
            b_SavingCancel = false;
            updateGiff = false;
            // The recovery-session branch clears the three list bindings and zeroes the scan
            // counters before the session is loaded, so no results from an earlier scan stay
            // bound.
            if (Global.LoadRecoverySession)
            {
                ListViewDriveSelection.DataContext = null;
                ListViewQuick.DataContext = null;
                ListViewDeep.DataContext = null;
                resetQuickscanPercentage();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                (Action)delegate ()
                {
                    FilesFoundStack.Visibility = Visibility.Collapsed;
                });
                // The loader runs concurrently with the rest of this block, which hides the
                // scanning widgets and disables RecoverSaveOriginal while it works.
                LoadSessionThread = new Thread(() => LoadSessionTreePage());
                LoadSessionThread.Start();

                GiffStackPanel.Visibility = Visibility.Hidden;
                ScanningButtonStack.Visibility = Visibility.Hidden;
                ScanName.Visibility = Visibility.Collapsed;
                TimePanel.Visibility = Visibility.Hidden;
                Global.TreeViewPageVisible = true;
                RecoverSaveOriginal.IsEnabled = false;
            }
            else
            {
                // A physical-disk deep scan shows the deep-scan tree and sets the taskbar to
                // indeterminate, because no percentage is known at this point.
                if (Global.PhysicalDriveScan)
                {
                    resetQuickscanPercentage();
                    Global.ChangeDriveSelected = false;
                    GiffStackPanel.Visibility = Visibility.Visible;
                    ScanningButtonStack.Visibility = Visibility.Visible;
                    ScanName.Visibility = Visibility.Visible;
                    TimePanel.Visibility = Visibility.Visible;
                    TreeViewD.QuickScanTree.Visibility = Visibility.Collapsed;
                    string drive = "";
                    Global.StopClick = false;
                    drive = "Physical Disk (" + Global.PathDriveName + ")";
                    PathDriveName.Text = drive;
                    Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

                    ScanName.Text = "Deep Scan in progress...";
                    Tree_Tooltip.Visibility = Visibility.Visible;
                    TreeViewD.DeepScanTree.Visibility = Visibility.Visible;
                }
                else
                {
                    // Logical drive or folder scan: this branch hides the deep-scan tree, and
                    // ProcessStart later runs the quick-scan worker for it.
                    resetQuickscanPercentage();
                    Global.ChangeDriveSelected = false;
                    GiffStackPanel.Visibility = Visibility.Visible;
                    ScanningButtonStack.Visibility = Visibility.Visible;
                    ScanName.Visibility = Visibility.Visible;
                    TimePanel.Visibility = Visibility.Visible;
                    string drive = "";
                    Global.StopClick = false;
                    // An empty SelectedSpecialFolder means a whole drive, labelled "Local Disk
                    // (X)"; otherwise the folder path itself becomes the label.
                    if (Global.SelectedSpecialFolder == "")
                    {
                        drive = "Local Disk (" + Global.PathDriveName + ")";
                        PathDriveName.Text = drive;
                    }
                    else
                    {
                        drive = Global.SelectedSpecialFolder;
                        PathDriveName.Text = Global.SelectedSpecialFolder;
                    }
                    Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                    Thread t1 = new Thread(() => ImageTimeUpdate());
                    t1.Start();
                    TreeViewD.DeepScanTree.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Clears the abort and close flags and zeroes every file count and size in Scan, so totals
        /// from a previous run do not carry into the next scan or session load.
        /// </summary>
        public void resetQuickscanPercentage()
        {
            Scan.g_bCloseWindow = false;
            Global.bAbortScan = false;
            Scan.TotalScanFilecount = 0;
            Scan.QuickScanFilecount = 0;
            Scan.DeepScanFilecount = 0;
            Scan.DeepScanFileSize = 0;
            Scan.QuickScanFileSize = 0;
        }


        public void ImageTimeUpdate()
        {
            dispatcherTimer_Tick();
        }
        /// <summary>
        /// Runs on its own thread and fakes progress for the quick scan. It takes at most 18 steps
        /// of 10 seconds, each adding one to Global.QuickScanPercent, so it adds at most 18 points
        /// over about three minutes. It returns early once either full-tree flag is set, checking
        /// before and after each sleep.
        /// </summary>
        public void TimerforPercentage()
        {
            // The tooltips are shown only once, because the flag is cleared first. The second
            // tooltip appears two seconds after the first.
            if (Global.bShowTooltip)
            {
                Global.bShowTooltip = false;
                if (Global.ScanningPageObj != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                     (Action)delegate ()
                     {
                         Global.ScanningPageObj.Scan_Tooltip_1.Visibility = Visibility.Visible;
                     });

                }
                Thread.Sleep(2000);
                if (Global.ScanningPageObj != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                     (Action)delegate ()
                     {
                         Global.ScanningPageObj.Scan_Tooltip_2.Visibility = Visibility.Visible;
                         Global.ScanningPageObj.Scan_Tooltip_2_Triangle.Visibility = Visibility.Visible;
                     });
                }
            }
            for (int i = 0; i < 18; i++)
            {
                if (quickscanGotFullNode || quickscanGotFullTree)
                {
                    return;
                }
                Thread.Sleep(10000);
                if (quickscanGotFullNode || quickscanGotFullTree)
                {
                    return;
                }
                // The increment happens whether or not quickscanstart is set; only the UI update
                // below depends on that flag.
                Global.QuickScanPercent++;
                if (quickscanstart)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                    (Action)delegate ()
                    {
                        if (Global.ScanningPageObj != null)
                        {
                            // Multiplying by 3.6 maps 0–100 percent onto 0–360 degrees of the arc,
                            // so 25 percent gives 90 degrees. The taskbar expects a value from 0
                            // to 1, hence the division by 100, giving 0.25.
                            Global.ScanningPageObj.ScanningPageProgress.EndAngle = Global.QuickScanPercent * 3.6;
                        }
                        TreePageProgress.EndAngle = Global.QuickScanPercent * 3.6;
                        Global.mainWindow.TaskBarProgress.ProgressValue = ((double)Global.QuickScanPercent / 100);
                        percentage.Text = Global.QuickScanPercent.ToString() + "%";
                        Thickness tick = percentageTB.Margin;
                        Thickness tick1 = percentageTB1.Margin;
                        percentageTB.Margin = new Thickness(10, 0, 0, 0);
                        percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                        if (Global.ScanningPageObj != null)
                        {
                            Global.ScanningPageObj.Scanpercentage.Text = Global.QuickScanPercent.ToString();
                            Global.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                            Global.ScanningPageObj.Scanpercentage.FontSize = 20;
                            Global.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#c6c6c6");

                        }
                        // The margins are chosen by digit count. Below 10, both text blocks use a
                        // left margin of 10. From 10 up, this page uses 5 and 16 and the scanning
                        // page uses 5 and 8.
                        if (Global.QuickScanPercent < 10)
                        {
                            percentageTB.Margin = new Thickness(10, 0, 0, 0);
                            percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                            if (Global.ScanningPageObj != null)
                                Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                        }
                        else
                        {
                            percentageTB.Margin = new Thickness(5, 0, 0, 0);
                            percentageTB1.Margin = new Thickness(16, 0, 0, 0);
                            if (Global.ScanningPageObj != null)
                            {
                                Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(5, 0, 0, 0);
                                Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                            }
                        }
                    });
                }
                if (quickscanGotFullNode || quickscanGotFullTree)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, since Animationcall invokes it through the dispatcher. It binds
        /// the views and then starts the worker that matches the scan type.
        /// </summary>
        public void ProcessStart()
        {
            Global.DetailView = true;
            AllFiles.IsChecked = true;
            TreeViewD.DataContext = _familyTree;
            // Applies the same labelling rule as StartTreepage: a PathDriveName longer than three
            // characters is shown as the special-folder path.
            if (Global.PathDriveName.Length > 3)
            {
                TreeViewD.DriveNameText.Text = Global.SelectedSpecialFolder;
            }
            else
            {
                if (Global.PhysicalDriveScan)
                {
                    TreeViewD.DriveNameText.Text = "Physical Disk (" + Global.PathDriveName + ")";
                }
                else
                {
                    TreeViewD.DriveNameText.Text = "Local Disk (" + Global.PathDriveName + ")";
                }
            }

            ListViewQuick.DataContext = _familyTreeList;
            DriveSelectionNodes Driveselectionnodes = new DriveSelectionNodes();
            _driveSelectionViewModel = new DriveSelectionViewModel(Driveselectionnodes);
            ListViewDriveSelection.DataContext = _driveSelectionViewModel;

            // A quick scan gets a worker plus the TimerforPercentage thread, while a deep scan
            // gets only its worker. TreeViewPageVisible is cleared in both cases.
            if (!Global.PhysicalDriveScan)
            {
                Global.TreeViewPageVisible = false;
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.DoWork += QuickScanWorker_DoWork;
                worker.RunWorkerCompleted += QuickScanWorker_RunWorkerCompleted;
                // RunWorkerAsync runs DoWork on a thread-pool thread. RunWorkerCompleted is raised
                // through the synchronization context captured here, which is the UI thread's.
                worker.RunWorkerAsync();
                updateGiff = true;
                Thread t2 = new Thread(() => TimerforPercentage());
                t2.Start();
            }
            else
            {
                Global.TreeViewPageVisible = false;
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.DoWork += DeepScanWorker_DoWork;
                worker.RunWorkerCompleted += DeepScanWorker_RunWorkerCompleted;
                worker.RunWorkerAsync();
            }
        }


        /// <summary>
        /// The total is the scanned tree's figures plus the existing and deleted figures. For
        /// example, 100 + 20 + 5 files gives the label "125 files (...)" on this page and
        /// "125(...)" on the scanning page.
        /// </summary>
        public void CallFileCalculation()
        {
            Global.nTotCalculateCount = Global.Commontree.ullFilesCount + Global.nExistingCount + Global.nDeletedCount;
            Global.nTotCalculateSize = Global.Commontree.ullSize + Global.nExistingSize + Global.nDeletedSize;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                     (Action)delegate ()
                     {
                         if (Global.ScanningPageObj != null)
                             Global.ScanningPageObj.ScanningFoundFiles.Content = Global.nTotCalculateCount.ToString() + "(" + FormatBytes(Global.nTotCalculateSize) + ")";
                         TreeViewD.TotalFileCount.Text = "(" + Global.nTotCalculateCount.ToString() + ")";
                         FilesSize.Text = Global.nTotCalculateCount.ToString() + " files (" + FormatBytes(Global.nTotCalculateSize) + ")";
                     });
        }
        public void dispatcherTimer_Tick()
        {
        }

        /// <summary>
        /// Blocks its calling thread for at least two seconds. It runs Animation, forces a full
        /// collection, starts the one-second elapsed timer and records startTime on the UI thread,
        /// then calls ProcessStart there.
        /// </summary>
        public void Animationcall(Grid GridUI, string GridName)
        {
            Animation(GridUI, GridName);
            // The second Collect reclaims objects released by the finalizers that
            // WaitForPendingFinalizers just let run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
            (Action)delegate ()
            {
                dt.Interval = TimeSpan.FromSeconds(1);
                dt.Tick += new EventHandler(dtTicker);
                dt.Start();
                // Set on the UI thread right after the timer starts, so dtTicker measures elapsed
                // time from this moment.
                startTime = System.DateTime.Now;
            });
            Thread.Sleep(2000);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
            (Action)delegate ()
            {
                ProcessStart();
            });
        }

        #region Quick Scan Background Thread Functions
        /// <summary>
        /// Exceptions are logged and swallowed here, so the worker always completes without an
        /// error in its completed-event arguments.
        /// </summary>
        private void QuickScanWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                RunQuickScan();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "QuickScanWorker_DoWork");
            }
        }

        /// <summary>
        /// Wraps QUickScanProcess in the same log-and-continue handling, so a failure ends the scan
        /// quietly rather than propagating.
        /// </summary>
        public void RunQuickScan()
        {
            try
            {
                QUickScanProcess();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "RunQuickScan");
            }
        }
        #endregion


        /// <summary>
        /// Image Viewer Function to view selected files from the tree view control
        /// </summary>
        public void StartFilePreview(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            try
            {
                // A preview thread that is still alive is aborted before the next one starts, so
                // at most one preview worker is held in ThreadForFilePreviwe.
                if (ThreadForFilePreviwe != null)
                {
                    if (ThreadForFilePreviwe.IsAlive)
                    {
                        ThreadForFilePreviwe.Abort();
                    }
                }
                // The lambda captures the arguments, so the new thread works on this selection's
                // values.
                ThreadForFilePreviwe = new Thread(() => ShowFilePreview(FileType, extension, CurrentAddress, Filename, nBytesize));
                ThreadForFilePreviwe.Start();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "StartFilePreview");
            }
        }

        /// <summary>
        /// To take the Memory mapping  of the Thumbnail shellitem of different file formats for file preview
        /// </summary>
        public byte[] TakeMemory(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            // Stays null when an exception is caught and logged, so callers receive null on
            // failure.
            byte[] bytes = null;
            try
            {

                // Media files and the listed document types are saved to disk by the scan engine
                // and read back; every other type goes through Scan's thumbnail call.
                // String.Equals is ordinal and case-sensitive, so ".DOC" takes the thumbnail
                // route.
                if ((FileType.Equals("Media") || extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf") || extension.Equals(".ppt") || extension.Equals(".pptx") || extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv") || extension.Equals(".pdf")))
                {
                    Global.SavingPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\~RennoVo";
                    // Unless FileType is "Images", this releases the previous preview file and
                    // leaves SavingPath as an empty folder before the new save.
                    if (!FileType.Equals("Images")) ClearSavedFiles(FileType, extension);
                    // If an earlier preview save is still flagged, this waits one fixed two-second
                    // period; it does not loop until that save ends.
                    if (Global.bSavingPreviewing)
                    {
                        Thread.Sleep(2000);
                    }
                    // Marks a preview save as in progress and not complete, and queues this node's
                    // address for the saver.
                    Global.bSavingPreviewing = true;
                    Global.bPreviewSavingCompleted = false;
                    Global.SavingPreviewNodesList.Add(CurrentAddress);
                    Scan.Dll_UI_Filecount = 0;
                    Scan.Dll_UI_sectorno = 0;

                    // Scan is configured before the saving threads start: node checking is on, the
                    // stop flags are cleared, and the destination is SavingPath.
                    Scan.SaveNodeCheck(true);
                    Scan.StopScanning(false);
                    Scan.StopSaving(false);

                    Scan.SetDestinationPath(Global.SavingPath);

                    if (SavingThread != null)
                    {
                        SavingThread.Abort();
                    }
                    b_SavingCancel = false;
                    // SavingBufferCallback and SavingFilebyFile run concurrently and share the
                    // Scan state set above.
                    SavingThread = new Thread(() => Scan.SavingBufferCallback());
                    SavingThread.Start();

                    if (SavingFilebyFileThread != null)
                    {
                        SavingFilebyFileThread.Abort();
                    }
                    SavingFilebyFileThread = new Thread(() => SavingFilebyFile());
                    SavingFilebyFileThread.Start();

                    // After a one-second head start, this polls every 10 ms until
                    // bPreviewSavingCompleted is set. There is no timeout, so this thread waits as
                    // long as the save takes.
                    Thread.Sleep(1000);
                    while (!Global.bPreviewSavingCompleted)
                    {

                        Thread.Sleep(10);
                    }
                    // Searches every file under SavingPath for the first whose full path contains
                    // Filename as a substring. If none matches, pathSource keeps its previous
                    // value.
                    string[] allfiles = Directory.GetFiles(Global.SavingPath, "*", SearchOption.AllDirectories);
                    int length = allfiles.Length;
                    for (int i = 0; i < length; i++)
                    {
                        if (allfiles[i].Contains(Filename))
                        {
                            Global.pathSource = allfiles[i];
                            break;
                        }
                    }
                    using (FileStream stream = new FileStream(Global.pathSource, FileMode.Open, FileAccess.Read))
                    {
                        Microsoft.Win32.SafeHandles.SafeFileHandle fh = stream.SafeFileHandle;
                        // The buffer is sized by nBytesize, and the loop keeps reading because
                        // Read may return fewer bytes than asked. If the file is shorter, the tail
                        // stays zero. For example, with nBytesize 4096 and a 3000-byte file, the
                        // second read returns 0 and the last 1096 bytes stay zero.
                        byte[] _buffer = new byte[nBytesize];

                        int length1 = (int)nBytesize;    // total number of bytes to read
                        int totalRead = 0;
                        while (length1 > 0)
                        {
                            int read = stream.Read(_buffer, totalRead, length1);
                            if (read == 0)
                            {
                                break;
                            }
                            totalRead += read;
                            length1 -= read;
                        }

                        bytes = _buffer;
                        stream.Close();
                    }
                }
                else
                {
                    // The thumbnail route waits two seconds, hands the node address to Scan, and
                    // receives a RawImage. It copies the smaller of nsize and nBytesize from
                    // pBitmap, so a 3000-byte image with nBytesize 5000 yields 3000 bytes.
                    Thread.Sleep(2000);
                    Scan.SendFileForPreview(CurrentAddress);
                    Scan.RawImage rawimg = new Scan.RawImage();
                    Scan.GetThumbnail(ref rawimg);

                    if (rawimg.nsize < (int)nBytesize)
                    {
                        nBytesize = rawimg.nsize;
                    }
                    bytes = new byte[nBytesize];
                    System.Runtime.InteropServices.Marshal.Copy(rawimg.pBitmap, bytes, 0, (int)nBytesize);
                }
            }
            catch (Exception ex)
            {

                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "TakeMemory");
            }
            return bytes;
        }
        /// <summary>
        /// This function will 
        /// 1)Save all the files based on the click in the the live preview for other file formats
        //  2)Saving path deletion and recreation of the saving path after preview
        /// </summary>
        /// <param name="FileType"></param>
        public void ClearSavedFiles(string FileType, string extension)
        {
            // The outer try/finally always clears the queued preview nodes and resets Scan's
            // saving values, even when the inner catch has logged a failure.
            try
            {
                try
                {
                    // The player is stopped and its Source cleared inside a dispatcher call,
                    // because the MediaElement belongs to the UI thread.
                    if (FileType.Equals("Media"))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (Global.Preview_Window.mePlayer.Source != null)
                            {
                                Global.Preview_Window.mePlayer.Stop();
                                Global.Preview_Window.mePlayer.Source = null;
                            }
                        });
                    }
                    else if (!extension.Equals(".pdf"))
                    {
                        if (System.IO.File.Exists(Global.pathSource))
                        {
                            // Quits and releases any Excel COM instance before deleting the
                            // previous file; the forced collection and finalizer wait then let
                            // remaining COM wrappers be cleaned up.
                            if (Global.excelapplication != null)
                            {
                                Global.excelapplication.Quit();
                                Marshal.ReleaseComObject(Global.excelapplication);
                                Global.excelapplication = null;
                            }
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            System.IO.File.Delete(Global.pathSource);
                        }

                    }
                    else if (extension.Equals(".pdf"))
                    {

                        // For PDFs, the viewer's path is cleared on the UI thread first, and the
                        // previous file is deleted only when pathSource is non-empty.
                        if (Global.Preview_Window != null)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Global.Preview_Window.PDFPreviewer.PdfPath = "";
                            });
                        }
                        if (Global.pathSource != "")
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            System.IO.File.Delete(Global.pathSource);
                        }
                    }
                    // A missing folder is simply created. An existing one has its attributes reset
                    // first, because a recursive Directory.Delete fails on read-only entries; it
                    // is then deleted and recreated, leaving it empty.
                    if (!Directory.Exists(Global.SavingPath))
                        Directory.CreateDirectory(Global.SavingPath);
                    else
                    {
                        DirectoryInfo directory = new DirectoryInfo(Global.SavingPath);
                        setAttributesNormal(directory);
                        if (FileType.Equals("Media"))
                        {
                            // BeginInvoke queues this stop without waiting for it, unlike the
                            // Invoke used earlier in this method.
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                if (Global.Preview_Window.mePlayer.Source != null)
                                {
                                    Global.Preview_Window.mePlayer.Stop();
                                    Global.Preview_Window.mePlayer.Source = null;
                                }
                            }), null);
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        directory.Delete(true);
                        System.IO.Directory.CreateDirectory(Global.SavingPath);
                    }
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ClearSavedFiles");
                }
            }
            finally
            {
                if (Global.SavingPreviewNodesList.Count > 0)
                {
                    Global.SavingPreviewNodesList.Clear();
                }
                Scan.ResetSavingValues();
            }
        }
        /// <summary>
        /// Function to set the attributes for the folder as normal
        /// </summary>
        /// <param name="dir"></param>
        public void setAttributesNormal(DirectoryInfo dir)
        {
            // Recurses depth-first: each subdirectory is set to Normal and then processed, and
            // then the files at this level are. The attributes of dir itself are not changed.
            foreach (System.IO.DirectoryInfo subDir in dir.GetDirectories())
            {
                subDir.Attributes = FileAttributes.Normal;
                setAttributesNormal(subDir);
            }
            foreach (System.IO.FileInfo file in dir.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
            }
        }
    }
}
