/*
 * Drives the page that shows progress while a drive, physical disk or special folder is scanned,
 * and hands control back to the tree page when the user leaves or aborts. StartScanning builds a
 * fresh path view model for the tree page and sets labels and panel visibility on the UI
 * dispatcher. Unless a recovery session is being loaded, it then starts a worker thread that runs
 * ApplyLayoutAndAnimate, which places the text for the window state and DPI and starts the tree
 * page's animation on yet another thread. The cancel button pauses the scan and asks in a dialog
 * whether to abort, then either stops the scan or resumes it. State is shared through static
 * Global fields and the tree page's ScanName text, which also serves as the record of whether a
 * deep scan is running.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Threading;
using Microsoft.Expression.Shapes;
using System.Windows;
using System.Management;
using System.Windows.Interop;
using Microsoft.Win32;
using DalvoVel.Dialogs;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Data.SQLite;

namespace DalvoVel
{
	/// <summary>
	/// Interaction logic for ScanningPage.xaml
	/// </summary>
	public partial class ScanningPage : Page
    {
        /// <summary>
        /// Copies the progress arc's end angle from the tree page so this page starts its arc where
        /// that page left off. Cancel is enabled only when ScanName holds one of the two deep scan
        /// strings; any other text, such as a quick scan's, leaves the button as the XAML defines
        /// it.
        /// </summary>
        public ScanningPage()
        {
            InitializeComponent();
            if (Global.TreePagexaml != null)
                this.ScanningPageProgress.EndAngle = Global.TreePagexaml.TreePageProgress.EndAngle;
            if (Global.TreePagexaml != null)
            {
                if (Global.TreePagexaml.ScanName.Text == "Deep Scan in progress..." || Global.TreePagexaml.ScanName.Text == "Deep Scan paused")
                {
                    this.ScanningCancel.IsEnabled = true;
                    if (Global.TreePagexaml.ScanName.Text == "Deep Scan paused")
                    {
                    }
                }
            }
        }

        /// <summary>
        /// All UI work goes through Dispatcher.Invoke, so this method can run off the UI thread.
        /// Invoke blocks until each block finishes, so the labels and panels are set before the
        /// worker thread starts.
        /// </summary>
        public  void StartScanning()
        {
            if (Global.PhysicalDriveScan)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // A value longer than three characters is taken as a folder path rather than a
                    // drive root. For example, "C:\" has length 3 and shows as "Physical Disk
                    // (C:\)", while a longer path shows SelectedSpecialFolder instead.
                    if (Global.PathDriveName.Length > 3)
                    {
                        Global.TreePagexaml.TreeViewD.DriveNameText.Text = Global.SelectedSpecialFolder;
                    }
                    else
                    {
                        Global.TreePagexaml.TreeViewD.DriveNameText.Text = "Physical Disk (" + Global.PathDriveName + ")";
                    }
                }));
            }

            // A new PathViewModel replaces any earlier one on every call, and ListviewPath is
            // rebound to its ChildrenList so the list starts from the new model.
            PathPerson pathPerson = new PathPerson();
            Global.TreePagexaml.pathViewModel = new PathViewModel(pathPerson);
            Application.Current.Dispatcher.Invoke(new Action(() => {
                Global.TreePagexaml.ListviewPath.ItemsSource = Global.TreePagexaml.pathViewModel.ChildrenList;
            }));

            // Both tree page flags are cleared at every scan start, including when a recovery
            // session is loaded.
            Global.TreePagexaml.b_SavingCancel = false;
            Global.TreePagexaml.updateGiff = false;

            // When a recovery session is being loaded, none of the labels, panels or worker
            // threads below are touched; only the view model and the two flags above are reset.
            if (!Global.LoadRecoverySession)
            {
                if (Global.PhysicalDriveScan)
                {
                    // ChangeDriveSelected is cleared before the thread starts because
                    // ApplyLayoutAndAnimate does nothing while it is true.
                    Global.ChangeDriveSelected = false;
                    // An abort in Scan_CancelClick_Scanning sets StopClick to true; clearing it
                    // here starts the new scan without that state.
                    Global.StopClick = false;
                    // The lambda captures this local and assigns it on the UI thread; Invoke has
                    // returned before the value could be read afterwards.
                    string SelectedDriveRecover = "";
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        SelectedDriveRecover = "Physical Disk (" + Global.PathDriveName + ")";
                        ScanningDriveName.Text = "Scanning: " + SelectedDriveRecover;
                        ScanningSelectedDriveName.Text = "Selected: " + SelectedDriveRecover;
                        Global.TreePagexaml.PathDriveName.Text = SelectedDriveRecover;

                        Global.TreePagexaml.GiffStackPanel.Visibility = Visibility.Visible;
                        Global.TreePagexaml.ScanningButtonStack.Visibility = Visibility.Visible;
                        Global.TreePagexaml.ScanName.Visibility = Visibility.Visible;
                        Global.TreePagexaml.TimePanel.Visibility = Visibility.Visible;
                        Global.TreePagexaml.TreeViewD.QuickScanTree.Visibility = Visibility.Collapsed;

                        Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                        // The constructor and the cancel handler compare against this exact text
                        // to recognise a deep scan, so a change here must be made in both places
                        // too.
                        Global.TreePagexaml.ScanName.Text = "Deep Scan in progress...";
                        Global.TreePagexaml.Tree_Tooltip.Visibility = Visibility.Visible;

                        Global.TreePagexaml.TreeViewD.DeepScanTree.Visibility = Visibility.Visible;

                    }));

                    // ApplyLayoutAndAnimate does its UI work through the dispatcher itself, so it
                    // is safe to start it from here on a plain thread.
                    Thread t = new Thread(() => ApplyLayoutAndAnimate());
                    t.Start();
                }
                else
                {
                    // The quick-scan branch resets the tree page's percentage and clears
                    // ChangeDriveSelected for the same reason as the physical branch: the worker
                    // would otherwise do nothing.
                    Global.TreePagexaml.resetQuickscanPercentage();
                    Global.ChangeDriveSelected = false;
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        Global.TreePagexaml.GiffStackPanel.Visibility = Visibility.Visible;
                        Global.TreePagexaml.ScanningButtonStack.Visibility = Visibility.Visible;
                        Global.TreePagexaml.ScanName.Visibility = Visibility.Visible;
                        Global.TreePagexaml.TimePanel.Visibility = Visibility.Visible;
                    }));
                    string SelectedDriveRecover = "";

                    Global.StopClick = false;
                    // An empty SelectedSpecialFolder means a whole drive, labelled "Local Disk
                    // (X)"; otherwise the folder text is shown as it is.
                    if (Global.SelectedSpecialFolder == "")
                    {
                        SelectedDriveRecover = "Local Disk (" + Global.PathDriveName + ")";
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            Global.TreePagexaml.PathDriveName.Text = SelectedDriveRecover;
                            ScanningDriveName.Text = "Scanning: " + SelectedDriveRecover;
                            ScanningSelectedDriveName.Text = "Selected: " + SelectedDriveRecover;
                        }));
                    }
                    else
                    {
                        SelectedDriveRecover = Global.SelectedSpecialFolder;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Global.TreePagexaml.PathDriveName.Text = Global.SelectedSpecialFolder;
                            ScanningDriveName.Text = "Scanning: " + Global.SelectedSpecialFolder;
                            ScanningSelectedDriveName.Text = "Selected: " + Global.SelectedSpecialFolder;

                        }));

                    }
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                        // The deep scan tree is hidden on this path, which the physical branch
                        // instead makes visible.
                        Global.TreePagexaml.TreeViewD.DeepScanTree.Visibility = Visibility.Collapsed;
                    }));

                    Thread t_Sess = new Thread(() => ApplyLayoutAndAnimate());
                    t_Sess.Start();

                }

            }
        }
        private void Scan_Tooltip_1Click(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip_1.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The triangle belongs to the second tooltip and is hidden along with it.
        /// </summary>
        private void Scan_Tooltip_2_Click(object sender, RoutedEventArgs e)
        {
            Scan_Tooltip_2.Visibility = Visibility.Hidden;
            Scan_Tooltip_2_Triangle.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The scan is always paused first. The abort dialog appears only for a deep scan, running
        /// or paused, or for a physical disk scan. Example: with ScanName set to "Quick Scan in
        /// progress..." and PhysicalDriveScan false, the empty branch is taken and the scan stays
        /// paused with Play shown.
        /// </summary>
        private void Scan_CancelClick_Scanning(object sender, RoutedEventArgs e)
        {
            // A failure during the pause steps is logged under its tag, and the handler still goes
            // on to the dialog check.
            try
            {
                Global.PauseClick = true;
                Global.TreeViewPageVisible = true;
                Global.TreePagexaml.Pause.IsEnabled = false;
                Scan.PauseResumeScanning(true);
                Global.TreePagexaml.Play.Visibility = Visibility.Visible;
                Global.TreePagexaml.Stop.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanPause_Cancel");
            }

            if (Global.TreePagexaml.ScanName.Text != "Deep Scan in progress..." && !Global.PhysicalDriveScan && Global.TreePagexaml.ScanName.Text != "Deep Scan paused")
            {
            }
            else
            {

                // ShowDialog blocks until the dialog closes; the choice is then read from
                // Global.bAbortScan.
                Global.BorderLogoDB = new BorderLogo("Abort_Scanning");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
                if (Global.bAbortScan)
                {
                    try
                    {
                        Scan.StopScanning(true);
                        Global.TreePagexaml.TimePanel.Visibility = Visibility.Hidden;
                        Global.TreePagexaml.Play.Visibility = Visibility.Visible;
                        Global.StopClick = true;

                        // The handler runs on the UI thread, so this queued block runs only after
                        // the handler returns, that is, after the frame swap below.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Global.TreePagexaml.percentageLabel.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml.percentageLabel1.Visibility = Visibility.Collapsed;
                            BitmapImage abortedImage = new BitmapImage();
                            abortedImage.BeginInit();
                            abortedImage.UriSource = new Uri(@"pack://application:,,,/Images/Scan aborted.png");
                            abortedImage.CacheOption = BitmapCacheOption.OnLoad;
                            abortedImage.EndInit();
                            Global.TreePagexaml.ScanAborted.Source = abortedImage;
                            Global.TreePagexaml.ScanAborted.Visibility = Visibility.Visible;
                            Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml.Play.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml.Pause.Visibility = Visibility.Collapsed;
                            Global.TreePagexaml.Stop.Visibility = Visibility.Collapsed;
                            // Recover stays disabled when no file is selected; any count above
                            // zero enables it.
                            if (Scan.SelectedFileCount == 0)
                            {
                                Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                            }
                            else
                            {
                                Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                            }

                        }));
                    }
                    catch (Exception ex)
                    {
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanStop_Click");
                    }
                    // Runs even if the stop steps threw, since it sits outside the try. The page
                    // is dropped by replacing NoTreePage's content with an empty Frame and
                    // clearing Global.ScanningPageObj. Collect, then WaitForPendingFinalizers,
                    // then Collect again also reclaims objects whose finalizers ran in the first
                    // pass.
                    Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
                    Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
                    Global.mainWindow.NoTreePage.Content = null;
                    Global.mainWindow.NoTreePage.Content = new Frame();
                    Global.ScanningPageObj = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();


                }
                else
                {
                    // Declining the abort reverses the pause: the flags are flipped back, the scan
                    // resumes, the progress fill returns to green, and the taskbar value saved at
                    // pause time is restored.
                    try
                    {
                            Global.TreeViewPageVisible = false;
                            Global.PauseClick = false;
                            Global.PlayClick = true;
                            Scan.PauseResumeScanning(false);
                            Global.TreePagexaml.Pause.IsEnabled = true;
                            Application.Current.Dispatcher.Invoke(new Action(() => {
                                Global.TreePagexaml.TreePageProgress.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#3bc475");
                                if (Global.TreePagexaml.Pause.Visibility == Visibility.Hidden)
                                {
                                    Global.TreePagexaml.Pause.Visibility = Visibility.Visible;
                                }
                                Global.TreePagexaml.Play.Visibility = Visibility.Hidden;
                                Global.TreePagexaml.Stop.Visibility = Visibility.Visible;
                                Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                                Global.mainWindow.TaskBarProgress.ProgressValue = Global.TaskbarProgressOnPause;

                                // Either deep scan string becomes "Deep Scan in progress..."; any
                                // other text becomes the quick scan text. A physical scan showing
                                // quick scan text therefore stays a quick scan.
                                if (Global.TreePagexaml.ScanName.Text.Equals("Deep Scan paused") || Global.TreePagexaml.ScanName.Text.Equals("Deep Scan in progress..."))
                                {
                                    Global.TreePagexaml.ScanName.Text = "Deep Scan in progress...";
                                }
                                else
                                {
                                    Global.TreePagexaml.ScanName.Text = "Quick Scan in progress...";
                                }

                            }));
                    }
                    catch (Exception ex)
                    {
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanPlay_Cancel");
                    }
                }
            }
        }

        /// <summary>
        /// Starts the tree page's align timer at a one-second interval, then shows the tree page.
        /// The page is released and memory collected in the same way as after an abort.
        /// </summary>
        private void ScanningFullView_Click(object sender, RoutedEventArgs e)
        {
            Global.TreePagexaml.bStopDAT = false;
            Global.TreePagexaml.DynamicAlignTimer.Interval = TimeSpan.FromSeconds(1);
            // The ticker is attached on every click.
            Global.TreePagexaml.DynamicAlignTimer.Tick += Global.TreePagexaml.DynamicAlignTicker;
            Global.TreePagexaml.DynamicAlignTimer.Start();
            Global.mainWindow.NoTreePage.Visibility = Visibility.Collapsed;
            Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
            Scan_Tooltip_1.Visibility = Visibility.Collapsed;
            Scan_Tooltip_2.Visibility = Visibility.Collapsed;
            Scan_Tooltip_2_Triangle.Visibility = Visibility.Collapsed;
            Global.mainWindow.NoTreePage.Content = null;
            Global.mainWindow.NoTreePage.Content = new Frame();
            Global.ScanningPageObj = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private void TreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            // With OnLoad caching the image is read fully at EndInit, so the bitmap holds no open
            // stream.
            BitmapImage treeViewImage = new BitmapImage();
            treeViewImage.BeginInit();
            treeViewImage.UriSource = new Uri(@"pack://application:,,,/Images/Tree View_W.png");
            treeViewImage.CacheOption = BitmapCacheOption.OnLoad;
            treeViewImage.EndInit();
            Tree_View_Img.Source = treeViewImage;
        }

        private void TreeView_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage treeViewImage = new BitmapImage();
            treeViewImage.BeginInit();
            treeViewImage.UriSource = new Uri(@"pack://application:,,,/Images/Tree View.png");
            treeViewImage.CacheOption = BitmapCacheOption.OnLoad;
            treeViewImage.EndInit();
            Tree_View_Img.Source = treeViewImage;
        }

        /// <summary>
        /// Does nothing while ChangeDriveSelected is true. When the window is not maximized, one
        /// fixed set of margins is used. When it is maximized and both DPI factors lie strictly
        /// between 96 and 126, the text is shifted: at 125% scaling M11 is 1.25, giving 120. Every
        /// other maximized case, such as 96 at 100% or 144 at 150%, gets the third set.
        /// </summary>
        public void ApplyLayoutAndAnimate()
        {

            if(!Global.ChangeDriveSelected)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    PresentationSource source = PresentationSource.FromVisual(Global.mainWindow);
                    // If the window has no PresentationSource, both factors stay 0, so a maximized
                    // window falls through to the last branch.
                    double dpiFactorX = 0, dpiFactorY = 0;
                    if (source != null)
                    {
                        dpiFactorX = 96 * source.CompositionTarget.TransformToDevice.M11;
                        dpiFactorY = 96 * source.CompositionTarget.TransformToDevice.M22;
                    }
                    if (Global.mainWindow.WindowState != System.Windows.WindowState.Maximized)
                    {
                        ScanningSelectedDriveName.Margin = new Thickness(48, 48, 0, 0);
                        ScanningDriveName.Margin = new Thickness(48, 79, 0, 0);
                        Scan_in_Progress_Text.Margin = new Thickness(0, 0, 0, 0);
                        Found_File_Stack.Margin = new Thickness(0, 333, 0, 0);
                        Scan_ERT_Stack.Margin = new Thickness(0, 373, 0, 0);

                    }
                    else if (dpiFactorX > 96 && dpiFactorY > 96 && dpiFactorX < 126 && dpiFactorY < 126)
                    {
                        ScanningSelectedDriveName.Margin = new Thickness(59, 47, 0, 0);
                        ScanningDriveName.Margin = new Thickness(62, 80, 0, 0);
                        Scan_in_Progress_Text.Margin = new Thickness(0, 20, 0, 0);
                        Found_File_Stack.Margin = new Thickness(0, 353, 0, 0);
                        Scan_ERT_Stack.Margin = new Thickness(0, 393, 0, 0);

                    }
                    else
                    {
                        ScanningSelectedDriveName.Margin = new Thickness(50, 40, 0, 0);
                        ScanningDriveName.Margin = new Thickness(53, 75, 0, 0);
                        Scan_in_Progress_Text.Margin = new Thickness(0, 0, 0, 0);
                        Found_File_Stack.Margin = new Thickness(0, 333, 0, 0);
                        Scan_ERT_Stack.Margin = new Thickness(0, 373, 0, 0);
                    }

                    // Replaces the Indeterminate taskbar state set in StartScanning.
                    Global.mainWindow.TaskBarProgress.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
                }));
                // The animation runs on its own thread and is given the grid together with its
                // name.
                Thread ScanningAngle = new Thread(new ThreadStart(() => Global.TreePagexaml.Animationcall(ScanningGrid, "ScanningGrid")));
                ScanningAngle.Start();
            }
           

        }

    }
}
