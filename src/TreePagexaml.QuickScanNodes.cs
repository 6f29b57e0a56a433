/*
 * Builds the quick-scan tree from native NODE records and keeps related views in step with it.
 * NodetoPersonQuickScan wraps each record in a Person and a PersonViewModel, then picks one of the
 * two top-level branches under _familyTree._quickscan[0] by allocation status.
 * ParentAddingQuickScan then attaches the node to that branch directly, or through the recursive
 * AddToParentFolderQuickScan to the descendant whose dwSelfNum equals the parent record's. Every
 * tree change runs on the UI dispatcher, and a successful attach signals Scan.GotNodeQS(true). The
 * other members switch the quick-scan list views, mirror nodes into the drive selection list,
 * format sizes, run deep-scan background work and re-check deep-scan nodes listed in
 * Global.TempSavingNodesHashSet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices.WindowsRuntime;

namespace DalvoVel
{
    public partial class TreePagexaml : System.Windows.Controls.Page
    {

        /*
         *  Creation of Node and Adding to Quick Scan View
         * Creation Arguments 
         * 1.NODE _DynamicNode               - Details of Nodeprovided by DLL
         * 2.string _dynamicnodeName         - Name of the Node
         * 3.IntPtr CurrentAddress           - CurrentAddress of node
         */
        public unsafe void NodetoPersonQuickScan(NODE _DynamicNode, String _dynamicnodeName, IntPtr CurrentAddress)
        {
            try
            {
                // The Person copies the native record's fields; IsChecked starts false, identity
                // marks it as quick scan, and CurrentAddress keeps the record's native address.
                var Persons = new Person();
                Persons.Name = _dynamicnodeName;
                Persons.ullSize = _DynamicNode.ullSize;
                Persons.IsChecked = false;
                Persons.dwSelfNum = _DynamicNode.dwSelfNum;
                Persons.dwParentNum = _DynamicNode.dwParentNum;
                Persons.bStatus = _DynamicNode.bStatus;
                // The parent pointer is kept as an IntPtr so ParentAddingQuickScan can later read
                // the parent record with Marshal.PtrToStructure; it must still point to valid
                // memory then.
                Persons.pParent = (IntPtr)_DynamicNode.pParent;
                Persons.identity = (int)WTypes.QuickScan;
                Persons.CurrentAddress = CurrentAddress;
                // A deleted entry with no size takes its dates from wCT. Every other entry takes
                // them from wAT, and gets today's date when wAT is zero.
                if (Persons.ullSize == 0 && (Persons.bStatus == (byte)DriverStatus.AllocatedDeleted || Persons.bStatus == (byte)DriverStatus.NotAllocatedDeleted))
                {
                    // When the chosen date field is zero, ModifiedDate shows today's date as
                    // dd-MM-yyyy, but ActualDate below is still converted from the zero value, so
                    // the two can differ.
                    if (_DynamicNode.wCT == 0)
                    {
                        Persons.ModifiedDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                    }
                    else
                        Persons.ModifiedDate = Database.DosDateToText(_DynamicNode.wCT);
                    Persons.ActualDate = Database.DosDateToDateTime(_DynamicNode.wCT);

                }
                else
                {
                    if (_DynamicNode.wAT == 0)
                    {
                        Persons.ModifiedDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                    }
                    else
                        Persons.ModifiedDate = Database.DosDateToText(_DynamicNode.wAT);
                    Persons.ActualDate = Database.DosDateToDateTime(_DynamicNode.wAT);
                }
                if (Persons != null)
                {
                    // Placeholder records with these two names produce no tree node at all.
                    if (_dynamicnodeName != "No-QuickScan-DATA" && _dynamicnodeName != "No-DeepScan-DATA")
                    {
                        // The size is zeroed only after the date branch above has run, so that
                        // branch saw the record's original size.
                        if (Persons.bStatus == 7 || Persons.bStatus == (byte)DriverStatus.AllocatedDeleted)
                            Persons.ullSize = 0;
                        /* To binding Node using Viewmodel */
                        PersonViewModel Temp2 = new PersonViewModel(Persons);
                        NODE Dparent;
                        string nameparent = string.Empty;
                        if (Persons.pParent != IntPtr.Zero)
                        {
                            Dparent = (NODE)Marshal.PtrToStructure(Persons.pParent, typeof(NODE));
                            nameparent = Marshal.PtrToStringAuto(Dparent.pwcName);
                        }
                        // The "." record carries the number of the directory it belongs to;
                        // copying it into both branches lets ParentAddingQuickScan attach later
                        // nodes directly to a branch, because it compares the branch's dwSelfNum
                        // with the parent record's. The "." record itself is not added.
                        if (_dynamicnodeName == ".")
                        {
                            _familyTree._quickscan[0].Children[1].dwSelfNum = _DynamicNode.dwSelfNum;
                            _familyTree._quickscan[0].Children[0].dwSelfNum = _DynamicNode.dwSelfNum;
                            Scan.GotNodeQS(true);
                            return;
                        }
                        // Example: an AllocatedDeleted record goes to Children[1]; only
                        // NotAllocatedDeleted and NotAllocated go to Children[0].
                        if (_DynamicNode.bStatus != (byte)DriverStatus.NotAllocatedDeleted && _DynamicNode.bStatus != (byte)DriverStatus.NotAllocated)
                        {
                            ParentAddingQuickScan(_familyTree._quickscan[0].Children[1], Temp2);
                        }
                        else
                        {
                            ParentAddingQuickScan(_familyTree._quickscan[0].Children[0], Temp2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as reading a bad pointer or _quickscan[0] having fewer than
                // two children, is only logged, so that node is left out of the tree.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "NodetoPersonQuickScan");
            }
        }

        /*
                 * Basic one level PareantAdding 
                 * Deleted Files and NO folder  are directly placed here
                 * if dwparentnum of childnode  matches to  directly with dwselfnum of deleted files or no folder
                 * Arguments
                 * 1.PersonViewModel Parent  - entire folderpath of tempparent file/pointingObject
                 * 2.PersonViewModel Temp2   - entire folderpath of SelfAddress  file/pointedObject */
        /* Basic one level PareantAdding */
        private void ParentAddingQuickScan(PersonViewModel Parent, PersonViewModel Temp2)
        {
            // A node without a parent pointer is dropped with no GotNodeQS signal.
            if (Temp2.pParent == IntPtr.Zero)
                return;
            try
            {
                // The parent record is read from unmanaged memory; its dwSelfNum is the key used
                // to find where the node belongs.
                NODE Dparent = (NODE)Marshal.PtrToStructure(Temp2.pParent, typeof(NODE));
                var Persons = new Person();
                string nameparent = Marshal.PtrToStringAuto(Dparent.pwcName);
                Persons.Name = nameparent;
                Persons.identity = (int)WTypes.QuickScan;
                Persons.ullSize = Dparent.ullSize;
                Persons.IsChecked = false;
                PersonViewModel TCMTemp2 = new PersonViewModel(Persons);
                string name = Marshal.PtrToStringAuto(Dparent.pwcName);
                // A match here means the parent is the branch itself, as set up by the "." record
                // handling in NodetoPersonQuickScan.
                if (Parent.dwSelfNum == Dparent.dwSelfNum)
                {
                    // Invoke is synchronous, so the scanning thread waits until the UI thread has
                    // added the child; collections bound to the UI are changed only on the
                    // dispatcher thread.
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate ()
                    {
                        Temp2._parent = Parent;
                        // Example: with PathDriveName "D:" and a branch named "Root", the node's
                        // path becomes "D:\Root\".
                        Temp2.path = Global.PathDriveName + "\\" + Parent.Name + "\\";
                        Parent.Children.Add(Temp2);
                        // Both the Person and its view model get the new child count, so either
                        // one can be read for it.
                        int Nodecount = Parent.Children.Count;
                        Parent._person.Count = Nodecount;
                        Parent.Count = Nodecount;
                        if (Nodecount > 0)
                        {
                            // GlobalFiles is shared state: it is cleared, addingQuickScanchildren
                            // runs, and the flag is then read to set visibility, all inside one
                            // dispatcher delegate so other dispatcher work cannot interleave.
                            Global.GlobalFiles = false;
                            addingQuickScanchildren(Parent, Parent._person._children);
                            if (Global.GlobalFiles)
                                Parent.IsVisibility = Visibility.Visible;
                            else
                                Parent.IsVisibility = Visibility.Hidden;
                            // If the branch is selected and is the node's direct parent by number,
                            // the new node is passed to nodeaddingqs along with the parent's
                            // number.
                            if (Parent.IsSelected && Parent.dwSelfNum == Temp2.dwParentNum)
                            {
                                nodeaddingqs(Temp2, Parent.dwSelfNum);
                            }
                        }
                        Scan.GotNodeQS(true);
                    });
                }
                else if (Parent.Children != null)
                    AddToParentFolderQuickScan(Parent.Children, Temp2);
            }
            catch (Exception e)
            {
                // The node name is logged with the error so a dropped node can be identified.
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "ParentAdding " + Temp2.Name);
            }
        }
        /*
             * Parent Function - One level Parentadding function called, if not Directly(Deleted files and No folder)
             * child node are added onto the right parent
             * Arguments
             * 1.ObservableCollection<PersonViewModel> Temp  - collection of nodes 
             * 2.PersonViewModel Temp2                       - entire folderpath of SelfAddress  file/pointedObject */
        private void AddToParentFolderQuickScan(ObservableCollection<PersonViewModel> Temp, PersonViewModel Temp2)
        {
            try
            {
                // The lock is taken on each collection in turn as the recursion goes deeper;
                // Monitor locks are reentrant, so the same thread can lock a collection it already
                // holds.
                lock (Temp)
                {
                    ObservableCollection<PersonViewModel> list = new ObservableCollection<PersonViewModel>();
                    list = Temp;
                    // ToList enumerates a snapshot, so children added during the walk do not
                    // invalidate the foreach.
                    foreach (var items in list.ToList())
                    {
                        // The same parent record is read again on every iteration; its dwSelfNum
                        // is the value compared against each item.
                        NODE Dparent = (NODE)Marshal.PtrToStructure(Temp2.pParent, typeof(NODE));
                        var Persons = new Person();
                        string nameparent = Marshal.PtrToStringAuto(Dparent.pwcName);
                        Persons.Name = nameparent;
                        Persons.identity = (int)WTypes.QuickScan;
                        Persons.ullSize = Dparent.ullSize;
                        Persons.IsChecked = false;
                        PersonViewModel TCMTemp2 = new PersonViewModel(Persons);
                        string name = Marshal.PtrToStringAuto(Dparent.pwcName);
                        /*Copied pointed object is added to its objects*/
                        if (items.dwSelfNum == Dparent.dwSelfNum)
                        {
                            // Same attach steps as in ParentAddingQuickScan, except the path is
                            // built from the matching folder rather than from the drive name.
                            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate ()
                            {
                                Temp2._parent = items;

                                // Example: for an item with path "D:\Root" and name "Docs", the
                                // node's path becomes "D:\Root\Docs".
                                Temp2.path = items.path + "\\" + items.Name;
                                items.Children.Add(Temp2);
                                int Nodecount = items.Children.Count;
                                items._person.Count = Nodecount;
                                items.Count = Nodecount;
                                if (Nodecount > 0)
                                {
                                    Global.GlobalFiles = false;
                                    addingQuickScanchildren(items, items._person._children);
                                    if (Global.GlobalFiles)
                                        items.IsVisibility = Visibility.Visible;
                                    else
                                        items.IsVisibility = Visibility.Hidden;
                                    if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum)
                                    {
                                        nodeaddingqs(Temp2, items.dwSelfNum);
                                    }
                                }
                                Scan.GotNodeQS(true);
                            });
                            // Returning ends the scan of this collection only; an enclosing call
                            // that recursed here carries on with its remaining items.
                            return;
                        }
                        else if (name == ".")
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate ()
                            {
                                Temp2._parent = items;
                                items._children.Add(Temp2);
                                items.IsVisibility = Visibility.Hidden;
                                int Nodecount = items._children.Count;
                                if (Nodecount > 0)
                                {
                                    Global.GlobalFiles = false;
                                    addingQuickScanchildren(items, items._person._children);
                                    if (Global.GlobalFiles)
                                        items.IsVisibility = Visibility.Visible;
                                    else
                                        items.IsVisibility = Visibility.Hidden;
                                    if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum)
                                    {
                                        nodeaddingqs(Temp2, items.dwSelfNum);
                                    }
                                }
                                Scan.GotNodeQS(true);
                            });
                            return;
                        }
                        else if (items._children != null) AddToParentFolderQuickScan(items._children, Temp2);

                    }
                }
            }
            catch (Exception e)
            {
                // The node name is logged with the error; the node is not added anywhere.
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "AddToParentFolderQuickScan " + Temp2.Name);
            }
        }
        /*
                 * Quick scan process are done here in async
                 * Calling callbackQS()
                 */
        private void CallBackgroundQS(object sender, DoWorkEventArgs e)
        {
            try
            {/*Callback */
                // callbackQS runs on the BackgroundWorker thread; catching here means its errors
                // are logged instead of being passed on to the worker's completion event.
                callbackQS();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "CallBackgroundQS");
            }
        }
        /* 
         * Reset Slectednode in Quick scan View 
         * if previously selected node in quikc scan view is unselected in driveselectionview
         */
        public void QuickScanNodeSlectionChange(ObservableCollection<PersonViewModel> Temp)
        {
            try
            {
                ObservableCollection<PersonViewModel> filteredcoll = Temp;
                // Matching is by Name, not by number. The break ends only the current level, so a
                // same-named item in a branch visited earlier is cleared as well.
                foreach (var itemt in filteredcoll)
                {
                    if (itemt.Name == q_DeepScanNodes.Name)
                    {
                        itemt.IsSelected = false;
                        break;
                    }
                    else if (itemt.Children != null) QuickScanNodeSlectionChange(itemt.Children);
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "QuickScanNodeSlectionChange");
            }
        }
        /* 
         *to show the treeviewlist in large,previewview or list view
         */
        public void ListViewQuickScanShow()
        {
            // All work runs on the UI thread because it changes control properties.
            Application.Current.Dispatcher.Invoke((Action)delegate ()
            {
                try
                {
                    // LargeView takes priority over PreviewView; preview shows PreviewPane
                    // together with ListViewQuick, and the default shows ListViewQuick alone. The
                    // deep-scan and drive-selection lists are collapsed in every case.
                    if (Global.LargeView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Visible;
                        PreviewPane.Visibility = Visibility.Collapsed;
                        ListViewQuick.Visibility = Visibility.Collapsed;
                        ListViewDeep.Visibility = Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    else if (Global.PreviewView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Collapsed;
                        PreviewPane.Visibility = Visibility.Visible;
                        ListViewQuick.Visibility = Visibility.Visible;
                        ListViewDeep.Visibility = Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ListViewQuick.Visibility = Visibility.Visible;
                        QuickScanLargeView.Visibility = Visibility.Collapsed;
                        PreviewPane.Visibility = Visibility.Collapsed;
                        ListViewDeep.Visibility = Visibility.Collapsed;
                        ListViewDriveSelection.Visibility = Visibility.Collapsed;
                    }
                    // The shared GnodeDetails is pointed at the quick-scan details before the
                    // quick-scan list is refreshed.
                    Global.GnodeDetails = Global.qs_nodeDetails;
                    Global.TreePagexaml.RefreshQuickScanList();
                }
                catch (Exception ex)
                {
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ListViewQuickScanShow");
                }
            });
        }
        /*
                 * Binding of Node Using Viewmodel in Driveselectionview
                 * by reference of node inside quickscan view
                 */
        public void DriveQuickscanNodeAdding(PersonViewModel temp)
        {
            try
            {
                // Only these fields go into the drive selection entry; dwParentNum, pParent and
                // ActualDate are not carried over.
                DriveSelectionNodes Persons = new DriveSelectionNodes();
                Persons.Name = temp.Name;
                Persons.ullSize = temp.ullSize;
                Persons.dwSelfNum = temp.dwSelfNum;
                Persons.IsChecked = temp.IsChecked;
                Persons.SystemIcon = temp.SystemIcon;
                Persons.path = temp.path;
                Persons.ModifiedDate = temp.ModifiedDate;
                Persons.bStatus = temp.bStatus;
                Persons.Identity = (int)WTypes.QuickScan;
                Persons.CurrentAddress = temp.CurrentAddress;
                var viewModel = new DriveSelectionViewModel(Persons);
                // The add runs on the dispatcher because ChildrenList is changed there, while the
                // selection check below runs on the calling thread.
                Application.Current.Dispatcher.Invoke((Action)delegate ()
                {
                    _driveSelectionViewModel.ChildrenList.Add(viewModel);
                });
                // In preview view, this makes sure something is selected. Example: with three
                // entries and none selected, j ends at 3, equal to Count, and the first entry is
                // selected if it is named "Deleted Files".
                if (Global.PreviewView)
                {
                    int j = 0;
                    for (j = 0; j < _driveSelectionViewModel.ChildrenList.Count; j++)
                    {
                        if (_driveSelectionViewModel.ChildrenList[j].IsSelected)
                        {
                            break;
                        }
                    }
                    if (j == _driveSelectionViewModel.ChildrenList.Count)
                    {
                        if (_driveSelectionViewModel.ChildrenList[0].Name == "Deleted Files")
                        {
                            _driveSelectionViewModel.ChildrenList[0].IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DriveQuickscanNodeAdding");
            }
        }


        /* returns a byte count as a readable size text */
        static string FormatBytes(ulong bytes)
        {
            // Each loop step divides by 1024 and moves one suffix up. Example: 1572864 gives 1536
            // after the first step and 1.5 after the second, so the result is "1.5 MB"; 1536 gives
            // "1.5 KB"; 0 gives "0 Bytes".
            string[] Suffix = { "Bytes", "KB", "MB", "GB", "TB", "PB" };
            int i;
            double doubleBytes = bytes;

            for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                // The fraction comes from the integer value before the truncating divide, so only
                // the last step's remainder shows, formatted to at most two decimals.
                doubleBytes = bytes / 1024.0;
            }

            return String.Format("{0:0.##} {1}", doubleBytes, Suffix[i]);
        }
        /*Deep Scan WOrker*/
        private void DeepScanWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // StopClick is checked only once, before DeepScanProcess starts on the worker
                // thread.
                if (!Global.StopClick)
                {
                    /*Deepscan process called*/
                    DeepScanProcess();
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DeepScanWorker_DoWork");
            }
        }
        private void DeepScanWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        /*Deep Scan User Checked Nodes Thrugh Multithreading */
        public async void SetCheckChecked(DeepScanViewModel droot)
        {

            // Task.Run only hands off to a synchronous Invoke, so the loop itself runs on the UI
            // thread. Each recursive call is another async void call that is not awaited, so a
            // child's subtree is handled in a later dispatcher call, not inside this loop.
            await Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // An empty set means nothing is left to re-check.
                    if (Global.TempSavingNodesHashSet.Count == 0)
                        return;
                    /*Normal Childrens*/
                    if (droot.ChildrenDeep.Count > 0)
                    {
                        for (int i = 0; i < droot.ChildrenDeep.Count; i++)
                        {
                            // Only Allocated or NotAllocated nodes are checked. A matched node's
                            // address is removed so each address is used once, and a matched
                            // node's own children are not visited. Deleted nodes are always
                            // searched deeper, even if their address is in the set.
                            if (Global.TempSavingNodesHashSet.Contains(droot.ChildrenDeep[i].CurrentAddress) && (droot.ChildrenDeep[i].bStatus == (byte)DriverStatus.Allocated || droot.ChildrenDeep[i].bStatus == (byte)DriverStatus.NotAllocated))
                            {
                                droot.ChildrenDeep[i].IsChecked = true;
                                Global.TempSavingNodesHashSet.Remove(droot.ChildrenDeep[i].CurrentAddress);
                            }
                            else
                                SetCheckChecked(droot.ChildrenDeep[i]);
                            // The scan stops early once every saved address has been used, but
                            // this sees only removals already made, since child calls run later.
                            if (Global.TempSavingNodesHashSet.Count == 0)
                                return;

                        }
                    }
                });
            });
        }

    }
}
