/*
 * Shows which disk or folder is being connected, counts down from 5 to 1 on a background thread,
 * and then either hands control to the scanning and tree pages or discards them if the user chose
 * to change drive. StartConnecting fills the text and creates Global.ScanningPageObj and
 * Global.TreePagexaml, and RunCountdown later shows or clears them. The click handler and the
 * countdown share Global.ChangeDriveSelected: the handler sets it, and the countdown checks it
 * once per second to stop early.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for ConnectingDrivePage.xaml
    /// </summary>
    public partial class ConnectingDrivePage : Page
    {
        public ConnectingDrivePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting ChangeDriveSelected stops the countdown thread at its next check, at most about
        /// one second later, and makes it null out the prepared pages instead of starting a scan.
        /// This handler also clears the taskbar progress and re-enables Setting and
        /// OpenRecoverySession.
        /// </summary>
        private void ChangeDrive_Click_ConnectingDrive(object sender, RoutedEventArgs e)
        {
            Global.mainWindow.TaskBarProgress.ProgressState = TaskbarItemProgressState.None;
            Global.ChangeDriveSelected = true;
            Global.mainWindow.Setting.IsEnabled = true;
            Global.mainWindow.OpenRecoverySession.IsEnabled = true;
            Global.HomeButtonClicked = true;
            Global.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
        }
        public void StartConnecting()
        {
            // When a recovery session is being loaded, the grid is only collapsed: no countdown
            // thread starts and no pages are created.
            if (Global.LoadRecoverySession == true)
            {
                ConnectingDriveFullGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                string SelectedSystem = "";
                if (Global.PhysicalDriveScan == true)
                {
                    SelectedSystem = "Physical Disk (" + Global.PathDriveName + ")";
                    ConnectingDrive.Text = "Connecting Drive (" + Global.PathDriveName + ")";
                    SelectedslctDrive.Text = "Selected: " + SelectedSystem;
                    ConnectingDriveFullGrid.Visibility = Visibility.Visible;
                    ConnectingDriveGrid.Visibility = Visibility.Visible;
                    // The countdown sleeps between steps, so it runs on its own thread and posts
                    // every text change through the Dispatcher.
                    System.Threading.Thread ImgThread = new System.Threading.Thread(() => RunCountdown());
                    ImgThread.Start();
                }
                else
                {
                    // An empty SelectedSpecialFolder means a plain local drive, labelled with
                    // PathDriveName. Otherwise SelectedFolder picks between the "Connecting
                    // Folder" and "Connecting" wording.
                    if (Global.SelectedSpecialFolder == "")
                    {
                        SelectedSystem = "Local Disk (" + Global.PathDriveName + ")";
                        ConnectingDrive.Text = "Connecting Drive (" + Global.PathDriveName + ")";
                        SelectedslctDrive.Text = "Selected: " + SelectedSystem;
                    }
                    else
                    {
                        if (Global.SelectedFolder == true)
                        {
                            ConnectingDrive.Text = "Connecting Folder " + Global.SelectedSpecialFolder;
                        }
                        else
                        {
                            ConnectingDrive.Text = "Connecting " + Global.SelectedSpecialFolder;
                        }
                        SelectedslctDrive.Text = "Selected: " + Global.SelectedSpecialFolder;
                    }
                    ConnectingDriveFullGrid.Visibility = Visibility.Visible;
                    ConnectingDriveGrid.Visibility = Visibility.Visible;
                    System.Threading.Thread ImgThread = new System.Threading.Thread(() => RunCountdown());
                    ImgThread.Start();
                }
                // Both pages are created here while the countdown runs. An existing TreePagexaml
                // is reused, and RunCountdown sets both to null if a drive change was requested.
                Global.ScanningPageObj = new ScanningPage();
                if (Global.TreePagexaml == null)
                    Global.TreePagexaml = new TreePagexaml();
            }
        }
        /// <summary>
        /// Counts 5, 4, 3, 2, 1 at one-second steps and checks ChangeDriveSelected before each
        /// step. It then starts the scan or drops the pages.
        /// </summary>
        public void RunCountdown()
        {
            int i;
            for (i = 5; i >= 1; i--)
            {
                if (Global.ChangeDriveSelected)
                {
                    break;
                }
                // Invoke is synchronous, so the lambda reads the loop's captured i before the loop
                // decrements it.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CountdownText.Text = i.ToString();
                    // Each digit gets its own left margin, picked by the current value of i.
                    if (i == 5)
                    {
                        CountdownText.Margin = new Thickness(-5, 2, 0, 0);
                    }
                    else if (i == 4)
                    {
                        CountdownText.Margin = new Thickness(-8, 2, 0, 0);
                    }
                    else if (i == 3)
                    {
                        CountdownText.Margin = new Thickness(-3, 2, 0, 0);
                    }
                    else if (i == 2)
                    {
                        CountdownText.Margin = new Thickness(3, 2, 0, 0);
                    }
                    else if (i == 1)
                    {
                        CountdownText.Margin = new Thickness(-8, 2, 0, 0);
                    }
                }));
                System.Threading.Thread.Sleep(1000);
            }
            // True whether the change was requested before or during the countdown.
            if (Global.ChangeDriveSelected)
            {
                Global.ScanningPageObj = null;
                Global.TreePagexaml = null;
            }
            else
            {
                // Frame content and StartTreepage must run on the UI thread. StartScanning is
                // called after Invoke returns, so the scan itself runs on this background thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Global.mainWindow.NoTreePage.Content = Global.ScanningPageObj;
                    Global.mainWindow.NoTreePage.Visibility = Visibility.Visible;
                    Global.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                    Global.mainWindow.TreePageFrame.Content = Global.TreePagexaml;
                    Global.TreePagexaml.StartTreepage();
                }));
                Global.ScanningPageObj.StartScanning();
            }
            // Drops the global reference to this page and forces a full collection, with
            // finalizers run between the two passes.
            Global.ConnectingDrivePageObj = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            
        }
    }
}
