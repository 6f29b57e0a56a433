using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using DalvoVel.Dialogs;
using Microsoft.Win32;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the drive list, the tool buttons and the two frames
    /// that hold the scanning pages and the results page.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The drives first, then exactly four entries that are not drives: Recycle Bin, Select
        /// Folder, Physical Disk and Recovery Session.
        /// </summary>
        public List<Drives> DriveListItems = new List<Drives>();

        /// <summary>
        /// The physical disk of the entry being scanned.
        /// </summary>
        public Disk ScanDisk;

        private List<Disk> diskList;
        private static readonly string systemDrive = Path.GetPathRoot(Environment.SystemDirectory).Substring(0, 2);
        private Dictionary<string, Disk> diskOfDrive = new Dictionary<string, Disk>();

        public MainWindow()
        {
            InitializeComponent();
            Global.mainWindow = this;
            LoadDrives();
        }

        /// <summary>
        /// Lists the physical disks from WMI, fills Global.szDriveLogPhy with "disk number" space
        /// "drive letter" entries (a disk with no volume gets its number alone), then lists the
        /// ready fixed and removable drives and the four other entries.
        /// </summary>
        public void LoadDrives()
        {
            DriveListItems = new List<Drives>();
            diskList = new List<Disk>();
            diskOfDrive.Clear();
            int k = 0;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    Disk disk = new Disk();
                    disk.Name = Convert.ToString(wmi_HD["Caption"]);
                    disk.DeiviceId = Convert.ToString(wmi_HD["DeviceID"]);
                    disk.Drivespace = Scan.SizeSuffix(Convert.ToInt64(wmi_HD["Size"]));
                    disk.Drivetype = DiskType(wmi_HD, DiskNumber(disk));
                    diskList.Add(disk);
                    bool hasVolume = false;
                    string partitionQuery = string.Format("associators of {{{0}}} where AssocClass = Win32_DiskDriveToDiskPartition", wmi_HD.Path.RelativePath);
                    foreach (ManagementObject partition in new ManagementObjectSearcher(partitionQuery).Get())
                    {
                        string volumeQuery = string.Format("associators of {{{0}}} where AssocClass = Win32_LogicalDiskToPartition", partition.Path.RelativePath);
                        foreach (ManagementObject volume in new ManagementObjectSearcher(volumeQuery).Get())
                        {
                            string letter = Convert.ToString(volume["Name"]);
                            diskOfDrive[letter] = disk;
                            hasVolume = true;
                            if (k < 100) Global.szDriveLogPhy[k++] = DiskNumber(disk) + " " + letter;
                        }
                    }
                    if (!hasVolume && k < 100) Global.szDriveLogPhy[k++] = DiskNumber(disk);
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "LoadDrives");
            }
            for (; k < 100; k++)
            {
                Global.szDriveLogPhy[k] = "";
            }

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady || (drive.DriveType != DriveType.Fixed && drive.DriveType != DriveType.Removable))
                    continue;
                string letter = drive.Name.Substring(0, 2);
                string type = DiskOf(letter).Drivetype ?? (drive.DriveType == DriveType.Removable ? "USB" : "HDD");
                DriveListItems.Add(new Drives
                {
                    DriveName = letter,
                    Name = (drive.VolumeLabel == "" ? "Local Disk" : drive.VolumeLabel) + " (" + letter + ")",
                    Heading = (type == "USB" || type == "SD") ? "External Drives" : "Select Drive",
                    Drivetype = type,
                    Drivespace = Scan.SizeSuffix(drive.TotalFreeSpace) + " free of " + Scan.SizeSuffix(drive.TotalSize),
                    progressvalue = drive.TotalSize > 0 ? (int)(100 - drive.TotalFreeSpace * 100 / drive.TotalSize) : 0,
                    Oslabel = letter == systemDrive ? "Windows" : ""
                });
            }
            DriveListItems.Add(new Drives { Name = "Recycle Bin" });
            DriveListItems.Add(new Drives { Name = "Select Folder" });
            DriveListItems.Add(new Drives { Name = "Physical Disk" });
            DriveListItems.Add(new Drives { Name = "Recovery Session", Heading = "Recovery Session" });
            DriveList.ItemsSource = DriveListItems;
            PhysicalDiskList.ItemsSource = diskList;
        }

        /// <summary>
        /// The disk number is the digits of the DeviceID, "\\.\PHYSICALDRIVE1" gives "1".
        /// </summary>
        private static string DiskNumber(Disk disk)
        {
            return new string(disk.DeiviceId.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Removable media is "SD" when its caption says SD or MMC, else "USB"; a hard disk with a
        /// spindle speed is "HDD", without one "SSD".
        /// </summary>
        private static string DiskType(ManagementObject wmi_HD, string number)
        {
            string caption = Convert.ToString(wmi_HD["Caption"]);
            string media = Convert.ToString(wmi_HD["MediaType"]);
            if (media == "Removable Media" || Convert.ToString(wmi_HD["InterfaceType"]) == "USB")
                return (caption.Contains("SD") || caption.Contains("MMC")) ? "SD" : "USB";
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"\\localhost\ROOT\Microsoft\Windows\Storage",
                    string.Format("SELECT SpindleSpeed FROM MSFT_PhysicalDisk WHERE DeviceID='{0}'", number)))
                {
                    foreach (ManagementBaseObject wmiObj in searcher.Get())
                    {
                        return Convert.ToUInt32(wmiObj["SpindleSpeed"]) > 0 ? "HDD" : "SSD";
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DiskType");
            }
            return "HDD";
        }

        /// <summary>
        /// The physical disk that holds a drive such as "C:", or an empty Disk when WMI did not
        /// list it.
        /// </summary>
        private Disk DiskOf(string letter)
        {
            Disk disk;
            return diskOfDrive.TryGetValue(letter, out disk) ? disk : new Disk();
        }

        private void Load_Drive_Click(object sender, RoutedEventArgs e)
        {
            LoadDrives();
            // With no results page open (after StopScan) both frames are cleared off the drive list.
            if (Global.TreePagexaml == null)
            {
                NoTreePage.Visibility = Visibility.Collapsed;
                TreePageFrame.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets what the scan pages read for the chosen entry and starts the countdown page.
        /// </summary>
        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            Drives item = DriveList.SelectedItem as Drives;
            if (item == null)
            {
                ShowMessage("Select_Scan");
                return;
            }
            if (item.Heading == "Recovery Session")
            {
                OpenSession();
                return;
            }
            Global.LoadRecoverySession = false;
            Global.PhysicalDriveScan = false;
            Global.SelectedFolder = false;
            Global.SelectedSpecialFolder = "";
            if (item.Drivetype != null)
            {
                Global.PathDriveName = item.DriveName;
                Global.szScanDriveName = item.DriveName;
                ScanDisk = DiskOf(item.DriveName);
            }
            else if (item.Name == "Recycle Bin")
            {
                Global.SelectedSpecialFolder = item.Name;
                Global.PathDriveName = systemDrive + "\\$Recycle.Bin";
                Global.szScanDriveName = systemDrive;
                ScanDisk = DiskOf(systemDrive);
            }
            else if (item.Name == "Select Folder")
            {
                System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
                if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK || folder.SelectedPath == "")
                    return;
                Global.SelectedSpecialFolder = folder.SelectedPath;
                Global.SelectedFolder = true;
                Global.PathDriveName = folder.SelectedPath;
                Global.szScanDriveName = folder.SelectedPath.Substring(0, 2);
                ScanDisk = DiskOf(folder.SelectedPath.Substring(0, 2));
            }
            else
            {
                Disk disk = PhysicalDiskList.SelectedItem as Disk;
                if (disk == null)
                {
                    ShowMessage("Select_Scan_Physical");
                    return;
                }
                Global.PhysicalDriveScan = true;
                Global.PathDriveName = DiskNumber(disk);
                Global.szScanDriveName = DiskNumber(disk);
                ScanDisk = disk;
            }
            StartConnecting();
        }

        /// <summary>
        /// Puts a new ConnectingDrivePage in NoTreePage and starts it. For a recovery session the
        /// page stays hidden and the results page is started at once.
        /// </summary>
        private void StartConnecting()
        {
            Global.ChangeDriveSelected = false;
            Global.HomeButtonClicked = false;
            Global.bScanClicked = true;
            Global.bRetryBorder = true;
            Global.QuickScanPercent = 0;
            Global.bOrgShow = false;
            Global.nDSselfnum = 0;
            Global.LastInsertedDeepFolder = null;
            Scan.SelectedFileCount = 0;
            Scan.SelectedFileCounttoCore = 0;
            Scan.SelectedFilesSize = 0;
            Global.SavingNodesHashSet.Clear();
            Global.TempSavingNodesHashSet.Clear();
            Global.DeepScanCheckBoxRetain.Clear();
            Global.SavingNodesList.Clear();
            Setting.IsEnabled = false;
            OpenRecoverySession.IsEnabled = false;
            Global.ConnectingDrivePageObj = new ConnectingDrivePage();
            NoTreePage.Content = Global.ConnectingDrivePageObj;
            NoTreePage.Visibility = Visibility.Visible;
            Global.ConnectingDrivePageObj.StartConnecting();
            if (Global.LoadRecoverySession)
            {
                Global.TreePagexaml = new TreePagexaml();
                TreePageFrame.Content = Global.TreePagexaml;
                NoTreePage.Visibility = Visibility.Collapsed;
                TreePageFrame.Visibility = Visibility.Visible;
                Global.TreePagexaml.StartTreepage();
            }
        }

        /// <summary>
        /// At home this opens a saved session; once a scan has ended the button saves the session
        /// instead, through the results page's Back, which offers the save.
        /// </summary>
        private void OpenRecoverySession_Click(object sender, RoutedEventArgs e)
        {
            if (Global.TreePagexaml != null)
                Global.TreePagexaml.Back.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            else
                OpenSession();
        }

        /// <summary>
        /// Reads a .sfrs file into the engine. The session's scanned drive must be connected.
        /// </summary>
        private void OpenSession()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".sfrs";
            dlg.Filter = "DalvoVel Software Session Files (.sfrs) | *.sfrs";
            if (dlg.ShowDialog() != true)
                return;
            try
            {
                Scan.initialize();
                string scannedPath = Scan.ReadRecoverySession(dlg.FileName) ? Scan.GetScannedPath() : "";
                if (scannedPath.Length < 2 || !Directory.Exists(scannedPath.Substring(0, 2) + "\\"))
                {
                    ShowMessage("Load_Session_No_Disk");
                    return;
                }
                Global.LoadRecoverySession = true;
                Global.b_LoadingSession = true;
                Global.loadRecoveryPathchk = scannedPath;
                Global.PhysicalDriveScan = false;
                Global.SelectedFolder = false;
                Global.SelectedSpecialFolder = "";
                Global.PathDriveName = "";
                Global.szScanDriveName = "";
                ScanDisk = DiskOf(scannedPath.Substring(0, 2));
                StartConnecting();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "OpenSession");
            }
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            Global.settingsWindow.Owner = this;
            Global.settingsWindow.ShowDialog();
        }

        private void Cart_Click(object sender, RoutedEventArgs e)
        {
            Activation.LaunchActKey(false);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AboutDialog about = new AboutDialog();
                about.Owner = this;
                about.ShowDialog();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "About_Click");
            }
        }

        /// <summary>
        /// Asks before exiting. With a results page open, the scan is abandoned and the page's
        /// own stop ends the program; at home the window simply closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The dialog's own close leaves bMessageresult as it was, so a true left by an
            // earlier dialog must not count as Exit.
            Global.bMessageresult = false;
            ShowMessage("Exit_App");
            if (!Global.bMessageresult)
            {
                e.Cancel = true;
                return;
            }
            if (Global.TreePagexaml != null)
            {
                e.Cancel = true;
                Global.CloseApplication = true;
                Global.bAbortScan = true;
                Global.TreePagexaml.StopScan();
            }
        }

        private void ShowMessage(string message)
        {
            Global.BorderLogoDB = new BorderLogo(message);
            Global.BorderLogoDB.Owner = this;
            Global.BorderLogoDB.ShowDialog();
        }

        /// <summary>
        /// Free space of a drive root such as "D:\" in GiB, or -1 when the drive is not ready.
        /// </summary>
        public double GetTotalFreeSpace(string driveName)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                    return drive.TotalFreeSpace / (1024.0 * 1024 * 1024);
            }
            return -1;
        }

        /// <summary>
        /// The free-allowance record is hidden content that this program does not decode; it reads
        /// as empty, so no free allowance is granted.
        /// </summary>
        public string DecryptString(string encrypted)
        {
            return "";
        }

        /// <summary>
        /// The wait dialogs are modal, so callers start these on their own threads.
        /// </summary>
        public static void CallLoadingGif()
        {
            ShowPleaseWait("Loading");
        }

        public static void CallReturningGif()
        {
            ShowPleaseWait("Return_Home");
        }

        public static void CallSavingSession()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Global.BorderLogoDB = new BorderLogo("Saving_Recovery_Session");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
            }));
        }

        private static void ShowPleaseWait(string message)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Global.pleasewaitDialog = new PleaseWait(message);
                Global.pleasewaitDialog.Owner = Global.mainWindow;
                Global.pleasewaitDialog.ShowDialog();
            }));
        }
    }
}
