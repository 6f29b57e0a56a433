/*
 * Maps a node picked in the search results back into the quick-scan or deep-scan tree, and starts
 * saving recovered files. Recursive pre-order walks find a tree item by dwSelfNum, then either
 * copy its children into Global._SearchViewModel.ChildrenList or copy the result's checkbox state
 * onto it; the shared seearchnodechild field ends the walk once a match is found. The save path
 * checks registration, whether the source drive is reachable (through WMI or DriveInfo), whether
 * the destination is on the scanned drive, and free space. It then shows a modal saving dialog
 * from a background thread that marshals to the UI, restarts an elapsed-time timer and starts
 * three worker threads. Completion closes the dialogs, swaps in SavingCompletedPage and writes the
 * saved-files summary, while unregistered users get the BUYURL or IDS_BUYURL link and the
 * activation prompt instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using DalvoVel.Dialogs;
using System.Net.NetworkInformation;
using System.Windows.Controls.Primitives;
using System.Media;
using System.Windows.Media.Media3D;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media.Effects;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// Depth-first walk of the quick-scan tree for the item whose dwSelfNum equals
        /// person.dwSelfNum; on a match, its Children are copied into the search result list. The
        /// shared seearchnodechild field is what stops the whole recursion. These methods only ever
        /// set it to true, so a caller has to clear it before a new search, or the first
        /// non-matching top-level item ends the walk at once.
        /// </summary>
        public void IsDoubleClickFromQuickScanNode(ObservableCollection<PersonViewModel> Temp, SearchNodes person)
        {
            try
            {
                foreach (PersonViewModel tempchild in Temp)
                {
                    // Only dwSelfNum is compared here, unlike the deep-scan checkbox walk, which
                    // also requires CurrentAddress to match.
                    if (tempchild.dwSelfNum == person.dwSelfNum)
                    {
                        // Uses the Children property, while the recursion below uses the _children
                        // field; a matching item's own subtree is not searched further because the
                        // loop breaks right after.
                        IsDoubleClickAddingForQuickScan(tempchild.Children);
                        seearchnodechild = true;
                        break;
                    }
                    else
                    {
                        // Reached after a recursive call found the match deeper down: the next
                        // sibling sees the flag and stops this level, and each level above unwinds
                        // the same way on its next iteration.
                        if (seearchnodechild)
                            break;
                    }
                    // Recursion happens only after the item's own test, so the order is pre-order:
                    // the item first, then its descendants, then its next sibling.
                    if (tempchild._children != null)
                        IsDoubleClickFromQuickScanNode(tempchild._children, person);

                }
            }
            catch (Exception ex)
            {
                // Errors here are logged under the tag "IsselectedFromIndex", not this method's
                // name, so search the log for that tag.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndex");
            }
        }

        /// <summary>
        /// Replaces the search result list with one SearchViewModel per given child, copying the
        /// listed fields across and setting identity to 1, where the deep-scan copy below uses 2.
        /// </summary>
        public void IsDoubleClickAddingForQuickScan(ObservableCollection<PersonViewModel> ItemChildren)
        {
            try
            {
                // The clear runs directly on the calling thread, while the adds are only queued to
                // the dispatcher. If this runs on the UI thread, the list stays empty until the
                // queued adds run after this method returns.
                Global._SearchViewModel.ChildrenList.Clear();
                // An empty collection leaves the list cleared with nothing added; a null
                // collection throws here and is logged by the catch.
                int ChildLen = ItemChildren.Count();
                for (int i = 0; i < ChildLen; i++)
                {
                    SearchNodes AddNodes = new SearchNodes();
                    AddNodes.Name = ItemChildren[i].Name;
                    AddNodes.ullSize = ItemChildren[i].ullSize;
                    AddNodes.ModifiedDate = ItemChildren[i].ModifiedDate;
                    AddNodes.path = ItemChildren[i].path;
                    AddNodes.CurrentAddress = ItemChildren[i].CurrentAddress;
                    AddNodes.wAT = ItemChildren[i].wAT;
                    AddNodes.bStatus = ItemChildren[i].bStatus;
                    AddNodes.SystemIcon = ItemChildren[i].SystemIcon;
                    AddNodes.IsChecked = ItemChildren[i].IsChecked;
                    AddNodes.dwSelfNum = ItemChildren[i].dwSelfNum;
                    AddNodes.dwParentNum = ItemChildren[i].dwParentNum;
                    AddNodes.identity = 1;
                    AddNodes.ActualDate = ItemChildren[i].ActualDate;

                    // sv is declared inside the loop, so each queued lambda captures its own view
                    // model rather than the last one created.
                    var sv = new SearchViewModel(AddNodes);
                    // BeginInvoke does not wait, so the adds happen later on the UI thread, in the
                    // same order the children were read.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                     {
                         Global._SearchViewModel.ChildrenList.Add(sv);
                     }));

                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsDoubleClickAddingForQuickScan");
            }
        }
        /// <summary>
        /// Same pre-order search as the quick-scan version, but over DeepScanViewModel and its
        /// ChildrenDeep collections, with the same need for seearchnodechild to be false at the
        /// start.
        /// </summary>
        public void IsDoubleClickFromDeepScanNode(ObservableCollection<DeepScanViewModel> Temp, SearchNodes person)
        {
            try
            {
                foreach (DeepScanViewModel tempchild in Temp)
                {
                    if (tempchild.dwSelfNum == person.dwSelfNum)
                    {
                        // On a match the children are copied with identity 2, and the shared flag
                        // stops the walk at every level.
                        IsDoubleClickAddingForDeepScan(tempchild.ChildrenDeep);
                        seearchnodechild = true;
                        break;
                    }
                    else
                    {
                        if (seearchnodechild)
                            break;
                    }
                    // Recursion uses the _ChildrenDeep field, while the copy above reads the
                    // ChildrenDeep property.
                    if (tempchild._ChildrenDeep != null)
                        IsDoubleClickFromDeepScanNode(tempchild._ChildrenDeep, person);
                }
            }
            catch (Exception ex)
            {
                // Logged under the same "IsselectedFromIndex" tag as the quick-scan walk, so the
                // log tag alone does not tell the two apart.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndex");
            }
        }

        /// <summary>
        /// Deep-scan counterpart of IsDoubleClickAddingForQuickScan, with the same field copy and
        /// deferred adds but identity set to 2.
        /// </summary>
        public void IsDoubleClickAddingForDeepScan(ObservableCollection<DeepScanViewModel> ItemChildren)
        {
            try
            {
                // As in the quick-scan version, clearing is immediate while each add is deferred
                // through the dispatcher.
                Global._SearchViewModel.ChildrenList.Clear();
                int ChildLen = ItemChildren.Count();
                for (int i = 0; i < ChildLen; i++)
                {
                    SearchNodes AddNodes = new SearchNodes();
                    AddNodes.Name = ItemChildren[i].Name;
                    AddNodes.ullSize = ItemChildren[i].ullSize;
                    AddNodes.ModifiedDate = ItemChildren[i].ModifiedDate;
                    AddNodes.path = ItemChildren[i].path;
                    AddNodes.CurrentAddress = ItemChildren[i].CurrentAddress;
                    AddNodes.wAT = ItemChildren[i].wAT;
                    AddNodes.bStatus = ItemChildren[i].bStatus;
                    AddNodes.SystemIcon = ItemChildren[i].SystemIcon;
                    AddNodes.IsChecked = ItemChildren[i].IsChecked;
                    AddNodes.dwSelfNum = ItemChildren[i].dwSelfNum;
                    AddNodes.dwParentNum = ItemChildren[i].dwParentNum;
                    AddNodes.ActualDate = ItemChildren[i].ActualDate;
                    AddNodes.identity = 2;

                    var sv = new SearchViewModel(AddNodes);
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Global._SearchViewModel.ChildrenList.Add(sv);
                    }));
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsDoubleClickAddingForDeepScan");
            }
        }
        /// <summary>
        /// Finds the quick-scan tree item matching person.dwSelfNum, copies the search result's
        /// checkbox state onto it and marks it selected. The bool result is always false. Whether a
        /// match was found is reported only through Global.TreePagexaml.seearchnodechild, which has
        /// to be false before the call.
        /// </summary>
        public bool CheckBoxForQuickscan(ObservableCollection<PersonViewModel> Temp, SearchNodes person)
        {
            try
            {
                foreach (PersonViewModel tempchild in Temp)
                {
                    if (tempchild.dwSelfNum == person.dwSelfNum)
                    {
                        tempchild.IsChecked = person.IsChecked;
                        tempchild.IsSelected = true;
                        // Written through Global.TreePagexaml rather than this instance, so the
                        // flag lives on whichever page that global refers to; the break test below
                        // reads the same one.
                        Global.TreePagexaml.seearchnodechild = true;

                        break;
                    }
                    else
                    {
                        if (Global.TreePagexaml.seearchnodechild)
                            break;
                    }
                    // Recursive return values are ignored; a deeper match stops this sibling loop
                    // on its next iteration through the flag.
                    if (tempchild._children != null)
                        CheckBoxForQuickscan(tempchild._children, person);
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "CheckBoxForQuickscan");

            }
            return false;
        }

        /// <summary>
        /// Deep-scan checkbox sync, using the same early-stop flag as the quick-scan version but a
        /// stricter match test.
        /// </summary>
        public bool CheckBoxForDeepscan(ObservableCollection<DeepScanViewModel> Temp, SearchNodes person)
        {
            try
            {
                foreach (DeepScanViewModel tempchild in Temp)
                {
                    // Both dwSelfNum and CurrentAddress must match. For example, with two items
                    // whose dwSelfNum is 7 at different addresses, only the one whose
                    // CurrentAddress equals person.CurrentAddress is updated.
                    if (tempchild.dwSelfNum == person.dwSelfNum && tempchild.CurrentAddress == person.CurrentAddress)
                    {
                        tempchild.IsChecked = person.IsChecked;
                        // Selection is set to true whatever checked state was copied.
                        tempchild.IsSelected=true;
                        Global.TreePagexaml.seearchnodechild = true;
                        break;
                    }
                    else
                    {
                        if (Global.TreePagexaml.seearchnodechild)
                            break;
                    }
                    if (tempchild._ChildrenDeep != null)
                        CheckBoxForDeepscan(tempchild._ChildrenDeep, person);
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "CheckBoxForDeepscan");
            }
            return false;
        }

        /// <summary>
        /// When the tree page is not visible, this only hides the tooltip. Otherwise it picks the
        /// option passed to Scan.SavingAlreadyExistFileOption, clears the save path and runs
        /// SavingCall.
        /// </summary>
        private void Recover_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Global.TreeViewPageVisible == false)
                {
                    Tree_Tooltip.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Option 1 is the default; a selection smaller than 10485760 bytes (10 MiB)
                    // uses 8 instead. For example, 5 MiB selected gives 8, while exactly 10 MiB
                    // keeps 1.
                    Scan.n_renamedialog = 1;
                    if (Scan.SelectedFilesSize < 10485760)
                        Scan.n_renamedialog = 8;

                    Scan.SavingAlreadyExistFileOption(Scan.n_renamedialog);

                    Tree_Tooltip.Visibility = Visibility.Hidden;
                    // Cleared so SavingCall starts with no destination; it is set again from the
                    // folder dialog there.
                    Global.SavingPath = "";
                    SavingCall();
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Recover_Button_Click");
            }
        }

        /// <summary>
        /// Reports whether SourceDsk names a logical disk that is present. It walks WMI from each
        /// Win32_DiskDrive to its partitions, and from each partition to its logical disks. It
        /// returns true when a logical disk's Name equals SourceDsk exactly, so "E:" matches the
        /// volume named "E:".
        /// </summary>
        public bool CheckSource(string SourceDsk)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            try
            {
                foreach (ManagementObject partNode in searcher.Get())
                {
                    var deviceId = partNode.Properties["DeviceId"].Value;

                    // The drive's relative WMI path goes inside braces in an ASSOCIATORS OF query;
                    // the doubled braces in the format string produce literal braces.
                    var wmiQueryString = string.Format("associators of {{{0}}} where AssocClass = Win32_DiskDriveToDiskPartition", partNode.Path.RelativePath);
                    var partitionsSearcher = new ManagementObjectSearcher(wmiQueryString);

                    foreach (ManagementObject partition in partitionsSearcher.Get())
                    {
                        wmiQueryString = string.Format("associators of {{{0}}} where AssocClass = Win32_LogicalDiskToPartition", partition.Path.RelativePath);
                        var volumeSearcher = new ManagementObjectSearcher(wmiQueryString);

                        foreach (ManagementObject volume in volumeSearcher.Get())
                        {
                            // A connection to the storage namespace is made for every logical disk
                            // before the name comparison. Any exception from it, or from the WMI
                            // walk, leads to the DriveInfo fallback below.
                            var scope = new ManagementScope(@"\\.\root\microsoft\windows\storage");
                            var query = new ManagementObjectSearcher("SELECT * FROM MSFT_PhysicalDisk");
                            var mediaType = "";

                            scope.Connect();
                            query.Scope = scope;

                            if (SourceDsk == Convert.ToString(volume.Properties["Name"].Value))
                                return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The fallback matches by substring on drive roots, so "E:" matches "E:\". It runs
                // only after an exception; a WMI walk that finishes without a match returns false
                // directly.
                foreach (var Drive in DriveInfo.GetDrives())
                {
                    if (Drive.Name.Contains(SourceDsk))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Looks for a physical disk whose caption, DeviceID, formatted size and derived media type
        /// all equal those stored in Global.mainWindow.ScanDisk. A disk that differs in caption, DeviceID
        /// or size is skipped and the next disk is checked.
        /// </summary>
        public bool FindPhysical()
        {
            List<Disk> deviceList = new List<Disk>();

            ManagementClass mgmtClass = new ManagementClass("Win32_DiskDrive");
            ManagementObjectCollection drives = mgmtClass.GetInstances();
            string property;
            foreach (ManagementObject share in drives)
            {
                foreach (PropertyData p in share.Properties)
                {

                }
            }

            // Each disk is tested in its own try block. An error on one disk, such as a DeviceID
            // with no digits making int.Parse throw, skips that disk and the search goes on.
            ManagementObjectSearcher Seacherobj = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            foreach (ManagementObject wmi_HD in Seacherobj.Get())
            {
                try
                {
                    string Drivename = "";
                    // A property is compared only when its value is non-null, so a disk reporting
                    // a null Caption, DeviceID or Size is not rejected on that property.
                    if (wmi_HD.Properties["Caption"].Value != null)
                    {
                        Drivename = wmi_HD.Properties["Caption"].Value.ToString();
                        if (Drivename != Global.mainWindow.ScanDisk.Name)
                        {
                            continue;
                        }
                    }
                    string DeiviceId = "";
                    if (wmi_HD.Properties["DeviceID"].Value != null)
                    {
                        DeiviceId = wmi_HD.Properties["DeviceID"].Value.ToString();
                        if (DeiviceId != Global.mainWindow.ScanDisk.DeiviceId)
                        {
                            continue;
                        }
                    }
                    UInt64 Drivespaceint = 0;
                    if (wmi_HD.Properties["Size"].Value != null)
                    {
                        // WMI gives Size as a UInt64, which this unbox expects. The value is then
                        // compared as FormatBytes text, so two sizes that format to the same
                        // string count as equal.
                        Drivespaceint = (UInt64)wmi_HD.Properties["Size"].Value;
                    }
                    string Drivespace = "";
                    if (wmi_HD.Properties["Size"].Value != null)
                    {
                        Drivespace = FormatBytes(Drivespaceint);
                        if (Drivespace != Global.mainWindow.ScanDisk.Drivespace)
                        {
                            continue;
                        }
                    }
                    string Drivetype = "";
                    // Without a MediaType value the disk can never return true, because the type
                    // test lives inside this block.
                    if (wmi_HD.Properties["MediaType"].Value != null)
                    {
                        Drivetype = wmi_HD.Properties["MediaType"].Value.ToString();

                        var RPM = 0;
                        // Keeps only the digits of the DeviceID, so "\\.\PHYSICALDRIVE1" gives 1.
                        // That number looks up the same disk in MSFT_PhysicalDisk.
                        var digitDeviceID = new string((from c in DeiviceId.ToCharArray()
                                                        where char.IsDigit(c)
                                                        select c).ToArray());
                        int deviceNumber = int.Parse(digitDeviceID);

                        try
                        {
                            using (var searcher = new ManagementObjectSearcher(
                            @"\\localhost\ROOT\Microsoft\Windows\Storage",
                            string.Format("SELECT SpindleSpeed FROM MSFT_PhysicalDisk WHERE DeviceID='{0}'", deviceNumber)))
                            {
                                // Single() throws unless exactly one disk matches. That failure,
                                // or any other here, leaves RPM at 0 through the empty catch,
                                // which later makes a fixed or external disk count as SSD.
                                var wmiObj = searcher.Get().Cast<ManagementBaseObject>().Single();
                                RPM = (int)(uint)wmiObj["SpindleSpeed"];
                            }
                        }
                        catch (Exception ex)
                        { }
                        // Removable media is split by caption: a caption containing "SD" or "MMC"
                        // becomes "SD Card", anything else "USB".
                        if (Drivetype == "Removable Media")
                        {
                            if (Drivename.Contains("SD") || Drivename.Contains("MMC"))
                            {
                                Drivetype = "SD Card";
                            }
                            else
                                Drivetype = "USB";
                        }
                        // Final mapping: "SD Card" stays as it is, and fixed or external disks
                        // become "SSD" when RPM is 0 or "HDD" when RPM is positive. Every other
                        // value, including the "USB" set just above, ends as "USB".
                        switch (Drivetype)
                        {
                            case "SD Card":
                                Drivetype = "SD Card";
                                break;
                            case "External hard disk media":
                                if (RPM == 0) { Drivetype = "SSD"; } else { if (RPM > 0) Drivetype = "HDD"; }
                                break;
                            case "Fixed hard disk media":
                                if (RPM == 0) { Drivetype = "SSD"; } else { if (RPM > 0) Drivetype = "HDD"; }
                                break;
                            default:
                                Drivetype = "USB";
                                break;
                        }
                        // Only this exact type match returns true; a disk that passed every other
                        // check but differs in type lets the loop move on to the next disk.
                        if (Drivetype == Global.mainWindow.ScanDisk.Drivetype)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                { }
            }
            return false;
        }

        /// <summary>
        /// Entry point for saving recovered files. Registered users pass source, same-drive and
        /// free-space checks, and the save then starts on worker threads. Unregistered users get
        /// the BUYURL link and the activation prompt instead.
        /// </summary>
        public void SavingCall()
        {
            try
            {
                if (Global.IsProgramRegistered)
                {
                    if (!Global.PhysicalDriveScan)       // Checking through Physical USB drive and SD Card
                    {
                        // SourceLen starts at 1 but is set to 2 before it is used; a source name
                        // shorter than 2 characters skips the source check entirely.
                        Int32 SourceLen = 1;
                        string SrcName = "";

                        // A non-empty Global.PathDriveName takes priority over the path returned
                        // by Scan.GetScannedPath.
                        if (Global.PathDriveName != "" && Global.PathDriveName != null)  // GET THE DRIVE NAME
                            SrcName = Global.PathDriveName;
                        else
                            SrcName = Scan.GetScannedPath();

                        if (SrcName.Length >= 2)
                        {
                            SourceLen = 2;

                            string szScanPath = "";

                            if (Global.PathDriveName == "" || Global.PathDriveName == null)  // GET THE DRIVE NAME
                                szScanPath = Scan.GetScannedPath();
                            else
                                szScanPath = Global.PathDriveName;

                            // Only the first two characters are checked, so "E:\Recovered" becomes
                            // "E:". An unreachable source shows the Not_Accessible_Source dialog
                            // and ends the save here.
                            if (!CheckSource(szScanPath.Substring(0, SourceLen)))
                            {
                                Global.BorderLogoDB = new Dialogs.BorderLogo("Not_Accessible_Source");
                                Global.BorderLogoDB.Owner = Global.mainWindow;
                                Global.BorderLogoDB.ShowDialog();
                                return;
                            }
                        }
                    }

                    // Whether the save goes on depends only on SelectedPath being non-empty after
                    // this dialog closes.
                    System.Windows.Forms.FolderBrowserDialog Folder_Select = new System.Windows.Forms.FolderBrowserDialog();

                    System.Windows.Forms.DialogResult dlgresult = Folder_Select.ShowDialog();
                    Global.SavingPath = Folder_Select.SelectedPath;

                    if (Global.SavingPath != "")
                    {
                        if (Global.PhysicalDriveScan)
                        {
                            // For a physical-drive scan, the first 100 entries of
                            // Global.szDriveLogPhy are compared with the scanned drive name, a
                            // space and the destination's first two characters. For instance, a
                            // drive name "X" and destination "D:\Out" give "X D:". The array must
                            // hold at least 100 entries.
                            for (Int32 k = 0; k < 100; k++)
                            {
                                String TempScan = Global.szScanDriveName + " " + Global.SavingPath.Substring(0, 2);
                                // The loop is not left when the user goes on, so each matching
                                // entry shows its own Save_Same_Drive dialog.
                                if (Global.szDriveLogPhy[k] == TempScan)
                                {
                                    Global.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
                                    Global.BorderLogoDB.Owner = Global.mainWindow;
                                    Global.BorderLogoDB.ShowDialog();
                                    // If Global.bSaveConfirm is false once the dialog closes, the
                                    // save is dropped and the flag is set back to true, so the
                                    // next prompt starts from that default.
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
                            // The scanned drive name is filled in only when empty, from
                            // PathDriveName or the scanned path, with the same priority as the
                            // source check above.
                            if (Global.szScanDriveName == "" || Global.szScanDriveName == null)
                            {
                                if (Global.PathDriveName == "" || Global.PathDriveName == null)
                                    Global.szScanDriveName = Scan.GetScannedPath();
                                else
                                    Global.szScanDriveName = Global.PathDriveName;
                            }

                            if (Global.szScanDriveName != "")
                            {
                                // This is a plain substring test: any destination whose path text
                                // contains the scanned drive name triggers the same-drive warning.
                                if (Global.SavingPath.Contains(Global.szScanDriveName))
                                {
                                    Global.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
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

                        // The free-space check runs only for drive-letter paths such as "D:\Out";
                        // a path whose first two characters hold no colon, such as a network
                        // share, skips it.
                        if (Global.SavingPath.Substring(0, 2).Contains(":"))
                        {
                            double FreeSpaceinGB = Global.mainWindow.GetTotalFreeSpace(Global.SavingPath.Substring(0, 2) + "\\");

                            // The selection size is divided by 1024^3, turning bytes into GiB,
                            // before it is compared with the GetTotalFreeSpace result. For
                            // example, 2147483648 bytes compares as 2.0.
                            if (FreeSpaceinGB < (Scan.SelectedFilesSize / (1024.0 * 1024 * 1024)))   // Memory insufficient
                            {
                                Global.BorderLogoDB = new Dialogs.BorderLogo("Insufficient_Memory_Save");
                                Global.BorderLogoDB.Owner = Global.mainWindow;
                                Global.BorderLogoDB.ShowDialog();
                                return;
                            }
                        }

                        if (Global.Preview_Window != null)
                            Global.Preview_Window.Close();

                        // Before the new save starts, the view is reset, Scan.SaveNodeCheck(true)
                        // is called and any running scan or save is stopped.
                        resetSavingView();
                        Scan.SaveNodeCheck(true);
                        Scan.StopScanning(false);
                        Scan.StopSaving(false);
                        Global.bSaveStop = true;        // If save was presssed at the time of scan the scanning going to be stopped before the saving.

                        // After an aborted scan or a loaded session, opening another session is
                        // disabled while saving. The saving dialog starts only if
                        // Global.BorderLogoDB is already set, or, outside that case, also for a
                        // physical-drive scan.
                        if (ScanAborted.Visibility == Visibility.Visible || Global.LoadRecoverySession == true)
                        {
                            Global.mainWindow.OpenRecoverySession.IsEnabled = false;
                            if (Global.BorderLogoDB != null)
                            {
                                // CallSaveDB marshals to the UI thread with Dispatcher.Invoke and
                                // shows a modal dialog, so this worker thread stays blocked until
                                // that dialog closes while the UI keeps running.
                                Thread blDBSave = new Thread(() => CallSaveDB());
                                blDBSave.Start();     // Call the Saving Window

                                Thread SavingTimeShowingThread = new Thread(() => TimeshowingRemainingSave());
                                SavingTimeShowingThread.Start();
                            }
                        }
                        else
                        {

                            if (Global.BorderLogoDB != null || Global.PhysicalDriveScan)
                            {
                                Thread blDBSave = new Thread(() => CallSaveDB());
                                blDBSave.Start();     // Call the Saving Window

                                Thread SavingTimeShowingThread = new Thread(() => TimeshowingRemainingSave());
                                SavingTimeShowingThread.Start();
                            }
                        }
                        // The destination is handed to Scan before SavingBufferCallback starts,
                        // and SavingTimeStart resets the clock shown in the saving dialog.
                        Scan.SetDestinationPath(Global.SavingPath);
                        SavingTimeStart();
                        // Any earlier save thread is aborted first, so the field always ends up
                        // holding the thread just started.
                        if (SavingThread != null)
                        {
                            SavingThread.Abort();
                        }
                        // Reset before the new save starts; SavingAppearance reads it to choose
                        // between the full and the partial summary text.
                        b_SavingCancel = false;
                        SavingThread = new System.Threading.Thread(new ThreadStart(() => Scan.SavingBufferCallback()));
                        SavingThread.Start();


                        // Both branches start the same progress thread and differ only in aborting
                        // the previous one first; the per-file thread below follows the same
                        // pattern.
                        if (SavingThreadUIUpdate != null)
                        {
                            SavingThreadUIUpdate.Abort();

                            // The selected count and size are read when the thread runs the
                            // lambda, not when the thread object is created.
                            SavingThreadUIUpdate = new System.Threading.Thread(new ThreadStart(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize)));
                            SavingThreadUIUpdate.Start();
                        }
                        else
                        {
                            SavingThreadUIUpdate = new System.Threading.Thread(new System.Threading.ThreadStart(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize)));
                            SavingThreadUIUpdate.Start();
                        }

                        if (SavingFilebyFileThread != null)
                        {
                            SavingFilebyFileThread.Abort();

                            SavingFilebyFileThread = new System.Threading.Thread(new ThreadStart(() => SavingFilebyFile()));
                            SavingFilebyFileThread.Start();
                        }
                        else
                        {
                            SavingFilebyFileThread = new System.Threading.Thread(new System.Threading.ThreadStart(() => SavingFilebyFile()));
                            SavingFilebyFileThread.Start();
                        }
                    }
                }
                else if (!Global.IsProgramRegistered)
                {
                    try
                    {
                        // The LogFile calls numbered 1 to 6 mark how far the registry lookup got.
                        Global.LogFile(" ", 1, "Savingcall");
                        // BUYURL is read from a key under HKLM\SOFTWARE and, if that key is
                        // missing, from a key under WOW6432Node. If the value or both keys are
                        // missing, Global.OpenLink("IDS_BUYURL") is used instead.
                        using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RennoVo Software\DalvoVel Software [Windows]\0"))
                        {
                            if (key != null)
                            {
                                Global.LogFile(" ", 2, "Savingcall");
                                Object BUYURL = key.GetValue("BUYURL");
                                Global.LogFile(" ", 3, "Savingcall");
                                if (BUYURL != null)
                                {
                                    // A value that is not a string becomes null through the as
                                    // cast. Any exception from launching it is logged by the catch
                                    // below, which then falls back to IDS_BUYURL.
                                    System.Diagnostics.Process.Start(BUYURL as string);
                                }
                                else
                                    Global.OpenLink("IDS_BUYURL");
                            }
                            else
                            {
                                Global.LogFile(" ", 4, "Savingcall");
                                using (RegistryKey keywow = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\RennoVo Software\DalvoVel Software\0"))
                                {
                                    if (keywow != null)
                                    {
                                        Global.LogFile(" ", 5, "Savingcall");
                                        Object BUYURL = keywow.GetValue("BUYURL");
                                        Global.LogFile(" ", 6, "Savingcall");
                                        if (BUYURL != null)
                                        {
                                            System.Diagnostics.Process.Start(BUYURL as string);
                                        }
                                        else
                                            Global.OpenLink("IDS_BUYURL");

                                    }
                                    else
                                        Global.OpenLink("IDS_BUYURL");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any registry or launch error still ends with the IDS_BUYURL link being
                        // opened.
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "SavingCall");
                        Global.OpenLink("IDS_BUYURL");

                    }

                    // The activation prompt starts on its own thread whether or not a link was
                    // opened.
                    Thread ActKeySave = new Thread(() => Activation.LaunchActKey(false));
                    ActKeySave.Start();
                }
            }
            catch (Exception ex)
            {
                // Logged under the "Recover_Button_Click" tag rather than this method's name.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Recover_Button_Click");
            }
        }
        /// <summary>
        /// Decides whether the selection fits in an allowance of Global.OneGB bytes, given the
        /// amount already saved, which is kept encrypted in Temp-0.dat under Global.appdataPath. It
        /// returns true, and fills Global.OneGBText with a three-line summary, only when the
        /// selection fits; otherwise the text holds just the total.
        /// </summary>
        public bool CheckOneGB()
        {
            Global.OneGBText = "Total data selected: " + FormatBytes(Scan.SelectedFilesSize);

            // A selection of Global.OneGB bytes or more returns false at once, without reading the
            // file.
            if (Scan.SelectedFilesSize < Global.OneGB)
            {
                UInt64 nTempNo = 0;
                // A missing file or an empty decrypted value returns false. A decrypted value that
                // is not a number makes Convert.ToUInt64 throw, and nothing in this method catches
                // it.
                if (File.Exists(Global.appdataPath + @"\SFWare\LANVAREL\Temp-0.dat"))
                {
                    String fn = Global.appdataPath + @"\SFWare\LANVAREL\Temp-0.dat";

                    using (StreamReader sRead = new StreamReader(fn))
                    {
                        String test1 = sRead.ReadToEnd();
                        String encryuser = Global.mainWindow.DecryptString(test1);
                        if (encryuser != "")
                            nTempNo = Convert.ToUInt64(encryuser);
                        else
                            return false;
                    }
                }
                else
                {
                    return false;
                }
                // Worked case, taking Global.OneGB as 1000 for illustration: 400 already saved
                // leaves 600, so a selection of 500 returns true and one of 700 returns false. A
                // stored amount at or above Global.OneGB always returns false.
                if (nTempNo < Global.OneGB)
                {
                    UInt64 RemainingData = Global.OneGB - nTempNo;
                    if (!(Scan.SelectedFilesSize > RemainingData))
                    {
                        Global.OneGBText = "";
                        // The runs of spaces pad the labels so the three values line up.
                        Global.OneGBText = "Total data selected              : " + FormatBytes(Scan.SelectedFilesSize);
                        Global.OneGBText = Global.OneGBText + "\r\nPreviously saved data          : " + FormatBytes(nTempNo) + "\r\n";
                        Global.OneGBText = Global.OneGBText + "Remaining free data            : " + FormatBytes(RemainingData);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Variant of SavingCall's registered path, with no registration check and no exception
        /// handling, so failures reach the caller. It tests the source with Directory.Exists rather
        /// than CheckSource and always runs the free-space check.
        /// </summary>
        public void TempSaveOneGB()
        {
            if (!Global.PhysicalDriveScan)       // Checking through Physical USB drive and SD Card
            {
                Int32 SourceLen = 1;
                string SrcName = "";

                if (Global.PathDriveName != "" && Global.PathDriveName != null)  // GET THE DRIVE NAME
                    SrcName = Global.PathDriveName;
                else
                    SrcName = Scan.GetScannedPath();

                if (SrcName.Length >= 2)
                {
                    SourceLen = 2;

                    string szScanPath = "";

                    if (Global.PathDriveName == "" || Global.PathDriveName == null)  // GET THE DRIVE NAME
                        szScanPath = Scan.GetScannedPath();
                    else
                        szScanPath = Global.PathDriveName;

                    // Only the drive part is tested, such as "E:" from "E:\Photos"; if it does not
                    // exist, the Not_Accessible_Source dialog is shown and the save ends.
                    if (!System.IO.Directory.Exists(szScanPath.Substring(0, SourceLen)))
                    {
                        Global.BorderLogoDB = new Dialogs.BorderLogo("Not_Accessible_Source");
                        Global.BorderLogoDB.Owner = (Window)Global.mainWindow;
                        Global.BorderLogoDB.ShowDialog();
                        return;
                    }
                }
            }

            System.Windows.Forms.FolderBrowserDialog Folder_Select = new System.Windows.Forms.FolderBrowserDialog();

            System.Windows.Forms.DialogResult dlgresult = Folder_Select.ShowDialog();
            Global.SavingPath = Folder_Select.SelectedPath;

            if (Global.SavingPath != "")
            {
                if (Global.PhysicalDriveScan)
                {
                    for (Int32 k = 0; k < 100; k++)
                    {
                        String TempScan = Global.szScanDriveName + " " + Global.SavingPath.Substring(0, 2);
                        if (Global.szDriveLogPhy[k] == TempScan)
                        {
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
                            Global.BorderLogoDB.Owner = (Window)Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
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
                    // Unlike SavingCall, an empty scanned drive name is not filled in here; the
                    // same-drive test runs only when the name is non-null.
                    if (Global.szScanDriveName != null)
                    {
                        if (Global.SavingPath.Contains(Global.szScanDriveName))
                        {

                            Global.BorderLogoDB = new Dialogs.BorderLogo("Save_Same_Drive");
                            Global.BorderLogoDB.Owner = (Window)Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
                            if (!Global.bSaveConfirm)
                            {
                                Global.bSaveConfirm = true;
                                return;
                            }
                        }
                    }
                }

                // Runs for every destination, taking its first two characters as the drive, and
                // compares the result with the selection size in GiB, as SavingCall does.
                double FreeSpaceinBytes = Global.mainWindow.GetTotalFreeSpace(Global.SavingPath.Substring(0, 2) + "\\");

                if ((double)FreeSpaceinBytes < (Scan.SelectedFilesSize / (1024.0 * 1024 * 1024)))   // Memory insufficient
                {
                    Global.BorderLogoDB = new Dialogs.BorderLogo("Insufficient_Memory_Save");
                    Global.BorderLogoDB.Owner = (Window)Global.mainWindow;
                    Global.BorderLogoDB.ShowDialog();
                    return;
                }
                else
                {
                    if (Global.Preview_Window != null)
                        Global.Preview_Window.Close();

                    resetSavingView();
                    Scan.SaveNodeCheck(true);
                    Scan.StopScanning(false);
                    Scan.StopSaving(false);
                    Global.bSaveStop = true;        // If save was presssed at the time of scan the scanning going to be stopped before the saving.

                    // In the session or aborted-scan case, the saving dialog threads start here
                    // without the Global.BorderLogoDB test that SavingCall applies.
                    if (ScanAborted.Visibility == Visibility.Visible || Global.LoadRecoverySession == true)
                    {
                        Global.mainWindow.OpenRecoverySession.IsEnabled = false;
                        Thread blDBSave = new Thread(() => CallSaveDB());
                        blDBSave.Start();     // Call the Saving Window

                        Thread SavingTimeShowingThread = new Thread(() => TimeshowingRemainingSave());
                        SavingTimeShowingThread.Start();
                    }
                    else
                    {
                        if (Global.BorderLogoDB != null || Global.PhysicalDriveScan)
                        {
                            Thread blDBSave = new Thread(() => CallSaveDB());
                            blDBSave.Start();     // Call the Saving Window

                            Thread SavingTimeShowingThread = new Thread(() => TimeshowingRemainingSave());
                            SavingTimeShowingThread.Start();
                        }
                    }
                    // From here the start-up matches SavingCall: the destination is set, the timer
                    // restarted, and the save, progress and per-file threads are replaced with new
                    // ones.
                    Scan.SetDestinationPath(Global.SavingPath);
                    SavingTimeStart();
                    if (SavingThread != null)
                    {
                        SavingThread.Abort();
                    }
                    b_SavingCancel = false;
                    SavingThread = new System.Threading.Thread(new ThreadStart(() => Scan.SavingBufferCallback()));
                    SavingThread.Start();


                    if (SavingThreadUIUpdate != null)
                    {
                        SavingThreadUIUpdate.Abort();

                        SavingThreadUIUpdate = new System.Threading.Thread(new ThreadStart(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize)));
                        SavingThreadUIUpdate.Start();
                    }
                    else
                    {
                        SavingThreadUIUpdate = new System.Threading.Thread(new System.Threading.ThreadStart(() => Savingprocessrunning(Scan.SelectedFileCount, Scan.SelectedFilesSize)));
                        SavingThreadUIUpdate.Start();
                    }

                    if (SavingFilebyFileThread != null)
                    {
                        SavingFilebyFileThread.Abort();

                        SavingFilebyFileThread = new System.Threading.Thread(new ThreadStart(() => SavingFilebyFile()));
                        SavingFilebyFileThread.Start();
                    }
                    else
                    {
                        SavingFilebyFileThread = new System.Threading.Thread(new System.Threading.ThreadStart(() => SavingFilebyFile()));
                        SavingFilebyFileThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the modal Saving_Recovery_Files dialog on the UI thread. Global.bSaveDialogRunning
        /// is set first so the elapsed-time ticker starts writing into the dialog. When called from
        /// a worker thread, that thread waits until the dialog is closed.
        /// </summary>
        public void CallSaveDB()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Global.bSaveDialogRunning = true;

                Global.BorderLogoDBSaving = new Dialogs.BorderLogo("Saving_Recovery_Files");
                Global.BorderLogoDBSaving.Owner = Global.mainWindow;
                Global.BorderLogoDBSaving.ShowDialog();
            }));
        }

        /// <summary>
        /// Shows the completion dialog with the last elapsed time and the saved-file count. The
        /// timer is stopped before the text is taken, so szlastElapsed is the final value shown.
        /// Once the dialog closes, the save path is cleared and bSaveDialogRunning is reset, so the
        /// ticker stops updating.
        /// </summary>
        public void CallSaveCompletedDB()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Global.BorderLogoDB = new Dialogs.BorderLogo("Saving_Recovery_Files_Completed");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                SavingElapsedTimer.Stop();
                Global.BorderLogoDB.SaveElapsedTextChange(Global.szlastElapsed);

                Global.BorderLogoDB.SaveSavedTextChange(Global.NoofFilesSaved);
                Global.BorderLogoDB.ShowDialog();
                Global.SavingPath = "";
                Global.bSaveDialogRunning = false;
            }));
        }
        /// <summary>
        /// Restarts the one-second elapsed timer. Removing the handler before adding it keeps
        /// exactly one subscription, even when a save is started again.
        /// </summary>
        public void SavingTimeStart()
        {
            SavingElapsedTimer.Interval = TimeSpan.FromSeconds(1);
            SavingElapsedTimer.Tick -= SavingElapsedTimerTicker;
            SavingElapsedTimer.Tick += SavingElapsedTimerTicker;
            SavingElapsedTimer.Start();
            // Every later tick measures elapsed time from this moment.
            SavestartTime = DateTime.Now;
        }
        private void SavingElapsedTimerTicker(object sender, EventArgs e)
        {
            // i counts ticks, but the shown time comes from the clock difference, so a late tick
            // still shows the right elapsed time.
            i++;
            elapsedTime = DateTime.Now - SavestartTime;
            if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning)
            {
                // The "hh\:mm\:ss" format shows only the hours part of the TimeSpan and leaves out
                // days, so 25 hours reads as 01:00:00.
                Global.BorderLogoDBSaving.SaveElapsedTextChange(elapsedTime.ToString(@"hh\:mm\:ss"));
                // Stored only while the saving dialog is up; CallSaveCompletedDB shows this last
                // value.
                Global.szlastElapsed = elapsedTime.ToString(@"hh\:mm\:ss");
            }
        }
        /// <summary>
        /// Switches to the completion view once: Global.bSaveTwo makes later calls return at once
        /// until it is cleared elsewhere. It closes the warning and saving dialogs, puts a new
        /// SavingCompletedPage into NoTreePage in place of the tree frame, and writes its summary.
        /// </summary>
        public void savingsucessfull()
        {
            if (Global.bSaveTwo)
            {
                return;
            }
            else
            {
                if (Global.BorderLogoDB != null)
                {
                    // The reference is cleared after closing because SavingCall tests
                    // Global.BorderLogoDB != null when deciding whether to start the saving
                    // dialog.
                    Global.BorderLogoDB.Close();
                    Global.BorderLogoDB = null;
                }
                if (Global.BorderLogoDBSaving != null)
                {
                    Global.BorderLogoDBSaving.Close();
                }
                Global.SavingCompletedPageObj = new SavingCompletedPage();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Content is set to null before the new page is assigned, so the frame drops
                    // its old content first.
                    Global.mainWindow.NoTreePage.Content = null;
                    Global.mainWindow.NoTreePage.Content = Global.SavingCompletedPageObj;
                    Global.mainWindow.TreePageFrame.Visibility = System.Windows.Visibility.Hidden;
                    Global.mainWindow.NoTreePage.Visibility = System.Windows.Visibility.Visible;
                }));
                // The summary needs Global.SavingCompletedPageObj, which was created just above.
                // bSaveTwo is set only after it, so an exception before this point lets a later
                // call try again.
                SavingAppearance();
                Global.bSaveTwo = true;
            }
        }
        /// <summary>
        /// Writes "saved (size) / selected (size) files" into the completion page. With
        /// b_SavingCancel false, both halves use the full selection, such as "120 (gTotalfile) /
        /// 120 (gTotalfile) files". After a cancel, the first half uses Global.nCurSaveFile and the
        /// formatted Global.CurrentSaveSize, such as 45 of 120 files.
        /// </summary>
        public void SavingAppearance()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (b_SavingCancel == false)
                {
                    Global.SavingCompletedPageObj.SavedFilesinSavingDone.Text = Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ") / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ") files";
                }
                else
                {
                    string sz1 = FormatBytes(Global.CurrentSaveSize);
                    Global.SavingCompletedPageObj.SavedFilesinSavingDone.Text = Global.nCurSaveFile.ToString() + " (" + sz1 + ") / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ") files";
                }
            }));
        }
    }
}
