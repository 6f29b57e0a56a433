/*
 * Builds the deep-scan result tree as nodes arrive from the scanner, and drives the deep-scan
 * progress display. Each node is placed either straight under the single root (FirstNodeAdding) or
 * under its folder. The folder is found through the cached Global.LastInsertedDeepFolder, or else
 * by a recursive search in ParentAdding and AddToParentFolder. Every placement updates the
 * view-model and model child lists together on the UI thread, raises ancestor counts and may add
 * to the Scan file totals. When the receiving folder is selected, the node is also copied into
 * _dsfamilyTreeList, and the drive-selection list mirrors the top-level entries. A timer handler
 * turns Scan.CurrentSector / Scan.TotalSectors into a percentage and redraws the rings, text and
 * taskbar until the scan completes, is aborted or the window closes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Microsoft.Win32.SafeHandles;
using System.Windows.Documents;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        #region Deep scan nodes
        /// <summary>
        /// Walks from Parent up through every ancestor via Parent.Parent, adding one to each Count
        /// when the new node is file-like. For example, a file added three folders deep raises by
        /// one the count of its folder, of the two folders above it and of the root. So Count grows
        /// with file-like descendants at any depth, not only direct children. Children itself is
        /// never changed here.
        /// </summary>
        public void UpdateChildrenCount(DeepScanViewModel Parent, DeepScanViewModel Children)
        {
            // here I pass the newly inserted node as child
            while (Parent != null)
            {
                // Only bStatus 0 and 1 are counted here; the same two values decide file count and
                // size in ParentAdding and AddToParentFolder. Statuses 2 and 3 instead make the parent
                // visible, so they are treated as folder-like.
                if (Children.bStatus == 0 || Children.bStatus == 1)
                { Parent.Count += 1;
                
                }
                Parent = Parent.Parent; // stop until the node gets root node and root node will have null includes.
            }
        }
        /// <summary>
        /// Hangs a lost partition (Temp2 / person) directly under the single "Deep Scan" root at
        /// _roots[0]. Both the view-model list and the model list get the item, so they stay
        /// parallel.
        /// </summary>
        public void FirstNodeAdding(ObservableCollection<DeepScanViewModel> Temp, DeepScanViewModel Temp2, DeepScanViewModel Parent, DeepScanNodes person)
        {
            // Dispatcher.Invoke runs synchronously and rethrows what its delegate throws, so
            // errors raised inside the UI-thread block also land in this catch.
            try
            {


                // The tree collections are bound to the TreeView, so they are changed only on the
                // UI thread. Invoke blocks the scanning thread until the add finishes, so later
                // calls already see the new partition.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                { // function place in main thread
                    Temp2._parent = Parent;
                    Temp2._parent._DeepScanNodes.Name = Temp2._parent.Name;
                    // The root model's name is set to the fixed root label each time a lost
                    // partition is added.
                    Temp2._parent._DeepScanNodes.Name = "Deep Scan";

                    // A lost partition sits at the drive root, so its path is only the drive name
                    // plus a backslash. Child paths in ParentAdding and AddToParentFolder are
                    // built by appending folder names to this.
                    Temp2.path = Global.PathDriveName + @"\";
                    Temp2.Fontweight = FontWeights.Bold;


                    // add the lost partition to root node.(root node will be Deepscan)
                    Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep.Add(Temp2);
                    Global.TreePagexaml._familyTreeDeepSCan._roots[0]._DeepScanNodes.ChildrenDeep.Add(person);

                    // Counts partitions hung under the root through this method.
                    LostPartitioncount++;
                    // The drive-selection list is only extended while it is shown. Otherwise
                    // DriveSelectionview rebuilds it from the tree when that view is opened.
                    if (ListViewDriveSelection.Visibility == Visibility.Visible)
                    {
                        DriveDeepscanNodeAdding(Temp2);
                    }

                }));
            }
            catch (Exception NodeAdding)
            {


                // The user sees the message and the error is also logged, unlike the other adders
                // here, which only log.
                MessageBox.Show(NodeAdding.Message);
                Global.LogFile(NodeAdding.Message, ExceptionHelper.LineNumber(NodeAdding), "FirstNodeAdding");
            }
        }
        /// <summary>
        /// Places Temp2 in the tree by its native parent record. If Parent is that parent, Temp2
        /// goes straight under it. Otherwise the last folder that received a node is tried. Failing
        /// that, Parent's whole subtree is searched by AddToParentFolder. Each path adds to both
        /// child lists, may count the node as a file, raises ancestor counts and mirrors the node
        /// into the list when the folder is selected.
        /// </summary>
        private void ParentAdding(DeepScanViewModel Parent, DeepScanViewModel Temp2, DeepScanNodes person)
        {
            // A zero pParent leaves nothing to read the parent from, so the node is dropped
            // without being placed, counted or reported.
            if (Temp2.pParent == IntPtr.Zero) return;

            try
            {
                // Copies the native parent record that pParent points to into a managed NODE. Its
                // dwSelfNum is the folder number matched against the tree below.
                NODE Node = (NODE)Marshal.PtrToStructure(Temp2.pParent, typeof(NODE));

                DeepScanNodes _ParentDeepScanNode = new DeepScanNodes();
                // PtrToStringAuto reads a null-terminated string from the native name pointer.
                _ParentDeepScanNode.Name = Marshal.PtrToStringAuto(Node.pwcName);
                _ParentDeepScanNode.Identity = 2;
                _ParentDeepScanNode.ullSize = Node.ullSize;
                _ParentDeepScanNode.IsChecked = false;

                DeepScanViewModel ParentDeepScanNodeViewModel = new DeepScanViewModel(_ParentDeepScanNode);
              
                // Direct case: the native parent number equals Parent's own number, so no search
                // is needed.
                if (Parent.dwSelfNum == Node.dwSelfNum)
                {

                    Temp2._parent = Parent;
                    // For example, with PathDriveName "D:" and a parent named "Folder1", the path
                    // becomes D:\Folder1\.
                    Temp2.path = Global.PathDriveName + @"\" + Parent.Name + @"\";



                    // this insert can interfere with main thread so do this in main thread
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Parent.ChildrenDeep.Add(Temp2);
                        Parent._DeepScanNodes._ChildrenDeep.Add(person);  // to maintain the list for copy or paste
                    }));
                    // A node counts as a found file only when its status is 0 or 1, its name is
                    // none of the three placeholder names and its size is non-zero. For example, a
                    // status-1 node of 4096 bytes adds 1 to DeepScanFilecount and 4096 to
                    // DeepScanFileSize, while a zero-byte file is placed but not counted. Here
                    // this runs on the calling thread, not inside Invoke.
                    if ((Temp2.bStatus == 0 || Temp2.bStatus == 1) && (Temp2.Name != "No-DeepScan-DATA" && Temp2.Name != "No-QuickScan-DATA" && Temp2.Name != "REMO-WAIT") && Temp2.ullSize != 0)
                    {
                        Scan.DeepScanFilecount = Scan.DeepScanFilecount + 1; Scan.DeepScanFileSize += Temp2.ullSize;
                    }
                    // Counts are raised only after the insert. Only Parent's model Count is then
                    // copied from its view model; the ancestors' model Counts are not touched by
                    // this call.
                    UpdateChildrenCount(Parent, Temp2);
                    Parent._DeepScanNodes.Count = Parent.Count;
                    // A folder-like child (status 2 or 3) makes the parent visible, which
                    // file-like children do not do.
                    if (Temp2.bStatus == 2 || Temp2.bStatus == 3)
                        Parent.IsVisibility = Visibility.Visible;
                    // Parent.Count is above zero only after at least one file-like descendant. If
                    // Parent is selected and is the direct parent, the new node also goes into the
                    // list on the spot.
                    if (Parent.Count > 0)
                    {
                        if (Parent.IsSelected && Parent.dwSelfNum == Temp2.dwParentNum)
                        {
                            nodeadding(Temp2, Parent.dwSelfNum);
                        }

                    }

                }
                else if (Parent._ChildrenDeep != null)
                {

                    if (Global.LastInsertedDeepFolder != null)
                    {

                        // Fast path for consecutive nodes that share a parent. The folder cached
                        // by the last AddToParentFolder match is reused when its number is Temp2's
                        // parent number and it is folder-like (status neither 0 nor 1). This
                        // avoids a full search.
                        if (Global.LastInsertedDeepFolder.dwSelfNum == Temp2.dwParentNum && Global.LastInsertedDeepFolder.bStatus != 0 && Global.LastInsertedDeepFolder.bStatus != 1)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                Temp2._parent = Global.LastInsertedDeepFolder;
                                // The path is the cached folder's path plus its name, so it
                                // deepens one level per folder, e.g. D:\A\ plus "B" gives D:\A\B\.
                                Temp2.path = Global.LastInsertedDeepFolder.path + Global.LastInsertedDeepFolder.Name + @"\";
                                Global.LastInsertedDeepFolder.ChildrenDeep.Add(Temp2);
                                Global.LastInsertedDeepFolder._DeepScanNodes._ChildrenDeep.Add(person);
                                if (Temp2.bStatus == 2 || Temp2.bStatus == 3)
                                    Global.LastInsertedDeepFolder.IsVisibility = Visibility.Visible;
                                // Receives the cached folder's parent number, not its own number.
                                Global.nLastInstertedFolder = Global.LastInsertedDeepFolder.dwParentNum;
                            }));


                            if ((Temp2.bStatus == 0 || Temp2.bStatus == 1) && (Temp2.Name != "No-DeepScan-DATA" && Temp2.Name != "No-QuickScan-DATA" && Temp2.Name != "REMO-WAIT") && Temp2.ullSize != 0)
                            {
                                Scan.DeepScanFilecount = Scan.DeepScanFilecount + 1; Scan.DeepScanFileSize += Temp2.ullSize;
                            }

                            // The count walk starts at the cached folder, which is the real parent
                            // here, so every ancestor up to the root is raised.
                            UpdateChildrenCount(Global.LastInsertedDeepFolder, Temp2);
                            Global.LastInsertedDeepFolder._DeepScanNodes.Count = Global.LastInsertedDeepFolder.Count;
                            if (Global.LastInsertedDeepFolder.Count > 0)
                            {
                                if (Global.LastInsertedDeepFolder.IsSelected && Global.LastInsertedDeepFolder.dwSelfNum == Temp2.dwParentNum)
                                {
                                    nodeadding(Temp2, Global.LastInsertedDeepFolder.dwSelfNum);
                                }

                            }



                            // Reports that this node was placed. AddToParentFolder reports the same thing
                            // whenever it finds the parent, even if the node turned out to be a
                            // duplicate.
                            Scan.GotNode(true);






                        }
                        else
                        {
                            // The cached folder is not the parent or is file-like, so the full
                            // recursive search of Parent's children is done instead.
                            AddToParentFolder(Parent._ChildrenDeep, Temp2, person);
                        }
                    }
                    else
                    {

                        // No folder has been cached yet, so only the full search can place the
                        // node.
                        AddToParentFolder(Parent._ChildrenDeep, Temp2, person);
                    }

                }
            }
            catch (Exception ParentFolder)
            { Global.LogFile(ParentFolder.Message, ExceptionHelper.LineNumber(ParentFolder), "ParentAdding " + Temp2.Name); }

        }
        private void UpdateCountUptoRoot(DeepScanViewModel CurrentNode)
        {
            while (CurrentNode != null)
            {

                CurrentNode = CurrentNode.Parent;
            }
        }
        /// <summary>
        /// Depth-first search of Temp for the folder whose dwSelfNum equals that of Temp2's native
        /// parent. Temp2 is added there unless a child with the same CurrentAddress already exists,
        /// so a repeated report of the same node is not added twice. That folder is then cached as
        /// Global.LastInsertedDeepFolder for the fast path in ParentAdding.
        /// </summary>
        private void AddToParentFolder(ObservableCollection<DeepScanViewModel> Temp, DeepScanViewModel Temp2, DeepScanNodes person)
        {

            // Errors are only logged; a node whose insert throws stays unplaced and sends no
            // GotNode report.
            try
            {
                {


                    //Object used to lock a code block so that only one thread can execute that block at a time.

                    lock (Temp)
                    {
                        ObservableCollection<DeepScanViewModel> _DeepViewModelCloned = new ObservableCollection<DeepScanViewModel>();

                        _DeepViewModelCloned = Temp;
                        // Walks a ToList snapshot of Temp, not Temp itself, so a change to Temp
                        // during the walk cannot break the enumeration.
                        foreach (DeepScanViewModel items in _DeepViewModelCloned.ToList<DeepScanViewModel>())
                        {
                            {
                                // The native parent record is re-read for every item visited; only
                                // its dwSelfNum is compared.
                                NODE Node = (NODE)Marshal.PtrToStructure(Temp2.pParent, typeof(NODE));
                                string ParentName = Marshal.PtrToStringAuto(Node.pwcName);
                                string checkingNameParent = items.Name;

                                int nAddress = 0;
                                // This item is the folder Temp2 belongs to.
                                if (items.dwSelfNum == Node.dwSelfNum)
                                {
                                    bool bNotFound = true;
                                    // Skips the node if a child with the same CurrentAddress is
                                    // already present. For example, a node reported twice with the
                                    // same address is added once, and the second report only
                                    // reaches GotNode.
                                    foreach (DeepScanViewModel items1 in items.ChildrenDeep.ToList<DeepScanViewModel>())
                                    {
                                        if (Temp2.CurrentAddress == items1.CurrentAddress)
                                        {
                                            bNotFound = false;
                                            break;
                                        }
                                    }

                                    if (bNotFound)
                                    {
                                        // The insert, the cache update and the file tally all run
                                        // together on the UI thread. The file rule is the same as
                                        // in ParentAdding.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            checkingNameParent = items.Name;
                                            Temp2._parent = items;

                                            // The child path is the folder's path plus the
                                            // folder's name and a backslash.
                                            Temp2.path = items.path + items.Name + @"\";



                                            items.ChildrenDeep.Add(Temp2);
                                            items._DeepScanNodes._ChildrenDeep.Add(person);
                                            if (Temp2.bStatus == 2 || Temp2.bStatus == 3)
                                                items.IsVisibility = Visibility.Visible;
                                            // Caching this folder lets ParentAdding place its
                                            // following siblings without a search.
                                            Global.LastInsertedDeepFolder = items;
                                            if ((Temp2.bStatus == 0 || Temp2.bStatus == 1) && (Temp2.Name != "No-DeepScan-DATA" && Temp2.Name != "No-QuickScan-DATA" && Temp2.Name != "REMO-WAIT") && Temp2.ullSize != 0)
                                            {
                                                Scan.DeepScanFilecount = Scan.DeepScanFilecount + 1;
                                                Scan.DeepScanFileSize += Temp2.ullSize;
                                            }

                                        }));


                                        // Ancestor counts are raised from the matched folder
                                        // upward, and only this folder's model Count is synced
                                        // afterwards.
                                        UpdateChildrenCount(items, Temp2);
                                        items._DeepScanNodes.Count = items.Count;



                                        // The list copy is only made once the folder has a
                                        // file-like descendant and is both selected and the direct
                                        // parent.
                                        nAddress = items.Count;



                                        if (nAddress > 0)
                                        {
                                            if (items.IsSelected && items.dwSelfNum == Temp2.dwParentNum)
                                            {
                                                nodeadding(Temp2, items.dwSelfNum);
                                            }

                                        }

                                    }
                                    // A match is reported as found even when the node was a
                                    // duplicate. When nothing in the whole subtree matches, this
                                    // method sends no GotNode report.
                                    Scan.GotNode(true);
                                    // The break ends only this level's loop. An outer recursion
                                    // level goes on with its remaining siblings after this call
                                    // returns.
                                    break; //  stop the outer loop therefore new node can be  added till the node found otherwise it will  not be added to the node


                                }
                            }

                            // Children are searched only when the item itself did not match, so
                            // the recursion depth follows the folder depth.
                            if (items._ChildrenDeep != null)
                                AddToParentFolder(items._ChildrenDeep, Temp2, person);
                        }
                    }

                }
            }
            catch (Exception ddelegateParentfolder)
            { Global.LogFile(ddelegateParentfolder.Message, ExceptionHelper.LineNumber(ddelegateParentfolder), "AddToParentFolder " + Temp2.Name); }
        }

        /// <summary>
        /// Zeroes the file count and byte total that the adders above raise.
        /// </summary>
        public void ResetDeepFileCountadndSize()
        {
            // will restart the count
            Scan.DeepScanFilecount = 0;
            Scan.DeepScanFileSize = 0;

        }
        /// <summary>
        /// Builds the whole deep-scan tree at once from a lost-partition record instead of node by
        /// node. The totals are reset first, and the result of db.GetDeepScanTree becomes the root
        /// of a new DeepScanFamilyModel. Saved check marks are reapplied, and the tree is bound on
        /// the UI thread.
        /// </summary>
        public void DeepScanLostPartitionStatic(NODE LostPartion)
        {
            ResetDeepFileCountadndSize();
            DeepScanNodes f = db.GetDeepScanTree(LostPartion, null);
            // db.Deinitialize is called after the tree is obtained and before it is wrapped.
            db.Deinitialize();
           
            Global.TreePagexaml._familyTreeDeepSCan = new DeepScanFamilyModel(f);
            // Check marks are restored before binding, so the tree is shown with them already set.
            RetainCheckboxforDeepScan(_familyTreeDeepSCan);
           
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                TreeViewD.DeepScanTree.DataContext = Global.TreePagexaml._familyTreeDeepSCan._roots;
                // The flag is cleared only after the new roots are bound.
                Global.GotLostPartitionStatictree = false;
            }));
        }
        /// <summary>
        /// Copies the saved checked addresses into a working list, so matched entries can be
        /// removed without touching Global.DeepScanCheckBoxRetain. The walk starts below Roots[0],
        /// so the root's own check state is not restored.
        /// </summary>
        public void RetainCheckboxforDeepScan(DeepScanFamilyModel LostPrtitionRoot)
        {
            Global.DeepScanCheckBoxRetainList = Global.DeepScanCheckBoxRetain.ToList<IntPtr>();

            RetainCheckTrue(LostPrtitionRoot.Roots[0].ChildrenDeep);



        }
        public void RetainCheckTrue(ObservableCollection<DeepScanViewModel> LostPrtitionTree)
        {
            // The lock is on the collection walked at this level, and the recursion takes each
            // child collection's lock in turn.
            lock (LostPrtitionTree)
            {



                ObservableCollection<DeepScanViewModel> _DeepViewModelClone = new ObservableCollection<DeepScanViewModel>();

                _DeepViewModelClone = LostPrtitionTree;
                foreach (DeepScanViewModel items in _DeepViewModelClone.ToList<DeepScanViewModel>())
                {




                    // Each matched address is removed, so one saved address checks at most one
                    // node. For example, when two nodes share an address, only the first one met
                    // depth-first is checked.
                    if (Global.DeepScanCheckBoxRetainList.Contains(items.CurrentAddress))
                    {
                        items.IsChecked = true;
                        Global.DeepScanCheckBoxRetainList.Remove(items.CurrentAddress);

                    }
                    // Parent before children: a folder's own check is set before its subtree is
                    // visited.
                    if (items._ChildrenDeep != null)
                        RetainCheckTrue(items._ChildrenDeep);

                }
            }
        }
        /// <summary>
        /// Copies a quick-scan node's display fields into a new Person with identity 1. Its view
        /// model is appended to _familyTreeList.ChildrenList on the UI thread.
        /// </summary>
        public void nodeaddingqs(PersonViewModel temp, uint ParentNum)
        {
            try
            {
                Person _QuickScanNode = new Person();


                _QuickScanNode.Name = temp.Name;
                _QuickScanNode.ullSize = temp.ullSize;
                _QuickScanNode.dwSelfNum = temp.dwSelfNum;
                _QuickScanNode.dwParentNum = temp.dwParentNum;
                _QuickScanNode.IsChecked = temp.IsChecked;
                _QuickScanNode.SystemIcon = temp.SystemIcon;
                _QuickScanNode.ModifiedDate = temp.ModifiedDate;
                _QuickScanNode.ActualDate = temp.ActualDate;
                _QuickScanNode.identity = 1;
                _QuickScanNode.path = temp.path;

                ViewModel QuickScanNodeViewModel = new ViewModel(_QuickScanNode);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _familyTreeList.ChildrenList.Add(QuickScanNodeViewModel);

                }));

            }
            catch (Exception Quickscannodes)
            { Global.LogFile(Quickscannodes.Message, ExceptionHelper.LineNumber(Quickscannodes), "nodeadding"); }
        }
        /// <summary>
        /// Builds a new DeepScanNodes from the tree node's display fields with Identity 2 and wraps
        /// it in a ViewModelDeep. It is appended to both _dsfamilyTreeList.ChildrenList and that
        /// list's model children, so the two stay parallel. The list entry is a separate object
        /// from the tree node.
        /// </summary>
        public void nodeadding(DeepScanViewModel temp, uint ParentNum)
        {
            try
            {
                DeepScanNodes _DeepScanNode = new DeepScanNodes();

                _DeepScanNode.Name = temp.Name;
                _DeepScanNode.CurrentAddress = temp.CurrentAddress;
              
                if (_DeepScanNode.CurrentAddress == IntPtr.Zero)
                    _DeepScanNode.CurrentAddress = temp.CurrentAddress;
                _DeepScanNode.ullSize = temp.ullSize;
                _DeepScanNode.dwSelfNum = temp.dwSelfNum;
                _DeepScanNode.dwParentNum = temp.dwParentNum;
                _DeepScanNode.IsChecked = temp.IsChecked;
                _DeepScanNode.SystemIcon = temp.SystemIcon;
                _DeepScanNode.ModifiedDate = temp.ModifiedDate;
                _DeepScanNode.ActualDate = temp.ActualDate;
                _DeepScanNode.Identity = 2;
                _DeepScanNode.path = temp.path;
                _DeepScanNode.bStatus = temp.bStatus;

                ViewModelDeep DeepScanNodeViewModel = new ViewModelDeep(_DeepScanNode);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _dsfamilyTreeList.ChildrenList.Add(DeepScanNodeViewModel);
                    _dsfamilyTreeList._DeepScanNodes._ChildrenDeep.Add(_DeepScanNode);
                }));
                // Clearing these locals does not free the entry, because both lists still
                // reference it.
                _DeepScanNode = null;
                DeepScanNodeViewModel = null;
                GC.Collect();
            }
            catch (Exception DeepScanNodes)
            { Global.LogFile(DeepScanNodes.Message, ExceptionHelper.LineNumber(DeepScanNodes), "nodeadding"); }
        }
        /// <summary>
        /// Indexes up to the count taken at the start, so the collection must not shrink during the
        /// loop.
        /// </summary>
        public void DriveListDeepscanNodes(ObservableCollection<DeepScanViewModel> DeepScanNodes)
        {
            try
            {
                int n = Enumerable.Count(DeepScanNodes);
                if (n > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        DriveDeepscanNodeAdding(DeepScanNodes[i]);
                    }
                }

            }
            catch (Exception DriveList)
            { Global.LogFile(DriveList.Message, ExceptionHelper.LineNumber(DriveList), "DriveListDeepscanNodes"); }
        }

        /// <summary>
        /// Copies the node's display fields into a new DriveSelectionNodes with Identity 2. Its
        /// view model is appended to the drive-selection list on the UI thread.
        /// </summary>
        public void DriveDeepscanNodeAdding(DeepScanViewModel temp)
        {
            try
            {
                DriveSelectionNodes _DriveSelectino_DeepScanNode = new DriveSelectionNodes();

                _DriveSelectino_DeepScanNode.Name = temp.Name;
                _DriveSelectino_DeepScanNode.ullSize = temp.ullSize;
                _DriveSelectino_DeepScanNode.dwSelfNum = temp.dwSelfNum;
                _DriveSelectino_DeepScanNode.IsChecked = temp.IsChecked;
                _DriveSelectino_DeepScanNode.SystemIcon = temp.SystemIcon;
                _DriveSelectino_DeepScanNode.Identity = 2;
                _DriveSelectino_DeepScanNode.path = temp.path;
                _DriveSelectino_DeepScanNode.ModifiedDate = temp.ModifiedDate;
                _DriveSelectino_DeepScanNode.ActualDate = temp.ActualDate;
                _DriveSelectino_DeepScanNode.bStatus = temp.bStatus;
                _DriveSelectino_DeepScanNode.CurrentAddress = temp.CurrentAddress;

                DriveSelectionViewModel DriveSelectionNodeViewModel = new DriveSelectionViewModel(_DriveSelectino_DeepScanNode);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _driveSelectionViewModel.ChildrenList.Add(DriveSelectionNodeViewModel);
                    // The large view's DataContext is set again on every add, so it always shows
                    // _driveSelectionViewModel.
                    QuickScanLargeView.DataContext = _driveSelectionViewModel;
                }));

            }
            catch (Exception Drive)
            {
                Global.LogFile(Drive.Message, ExceptionHelper.LineNumber(Drive), "DriveDeepscanNodeAdding");
            }
        }

        /// <summary>
        /// Picks one of three layouts: the large view alone, the drive list with the preview pane,
        /// or the drive list alone. It then runs the selection-change routines for a selected scan
        /// root and rebuilds the drive list from the trees. All of this runs in one UI-thread
        /// block. A nested Dispatcher.Invoke in the called adders runs inline on that same thread.
        /// </summary>
        public void DriveSelectionview()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // LargeView is checked before PreviewView, so it wins when both are set.
                    if (Global.LargeView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Visible;

                        PreviewPane.Visibility = Visibility.Hidden;

                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDeep.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Hidden;

                    }
                    else if (Global.PreviewView)
                    {
                        QuickScanLargeView.Visibility = Visibility.Hidden;


                        PreviewPane.Visibility = Visibility.Visible;
                        ListViewQuick.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Visible;

                        ListViewDeep.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        ListViewQuick.Visibility = Visibility.Hidden;
                        QuickScanLargeView.Visibility = Visibility.Hidden;
                        PreviewPane.Visibility = Visibility.Hidden;
                        ListViewDeep.Visibility = Visibility.Hidden;
                        ListViewDriveSelection.Visibility = Visibility.Visible;
                    }


                    // When the DeepScanNodes element is selected, the deep-scan selection routine
                    // runs over the root's top-level children.
                    if (DeepScanNodes != null)
                    {
                        if (DeepScanNodes.IsSelected)
                        {
                            DeepScanNodeSlectionChange(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep);
                        }
                    }


                    if (q_DeepScanNodes != null)
                    {
                        if (q_DeepScanNodes.IsSelected)
                        {
                            QuickScanNodeSlectionChange(_familyTree._quickscan[0]._children);
                        }
                    }

                    // Clearing first makes each call rebuild the drive list from scratch.
                    // Quick-scan children are added first and deep-scan top-level entries after
                    // them.
                    if (_driveSelectionViewModel != null)
                    {
                        int n = Enumerable.Count(_driveSelectionViewModel.ChildrenList);
                        if (n > 0)
                        {
                            _driveSelectionViewModel.ChildrenList.Clear();
                        }
                    }
                    if (_familyTree != null)
                        DriveListQuickScanNodes(_familyTree._quickscan[0].Children);
                    if (_familyTreeDeepSCan != null)
                        DriveListDeepscanNodes(_familyTreeDeepSCan._roots[0]._ChildrenDeep);

                }));
            }
            catch (Exception drive)
            { Global.LogFile(drive.Message, ExceptionHelper.LineNumber(drive), "DriveSelectionview"); }
        }
        #endregion
       
        #region Deep scan progress
        /// <summary>
        /// Timer tick handler. It stops both timers on close, home, abort, completion or an earlier
        /// 100. Otherwise it fetches the total sector count, starts the buffer thread while no
        /// sector is done and computes perdeep. The display is redrawn only when that value rose.
        /// </summary>
        public void percentageshowingDeepScan(object sender, System.EventArgs e)
        {
            try
            {


                // bStopDAT is set together with stopping dt and PercentageDeepTimer on each exit
                // path.
                if (Scan.g_bCloseWindow || Global.HomeButtonClicked)
                {
                    bStopDAT = true;
                    dt.Stop();
                    PercentageDeepTimer.Stop();
                   
                    return;
                }
                if (Global.bAbortScan || Global.bDeepCompleted)
                {
                    bStopDAT = true;
                    dt.Stop();
                    PercentageDeepTimer.Stop();
                    return;
                }

                // perdeep reached 100 on an earlier tick: the rings are filled, the taskbar is set
                // to full and the timers stop.
                if (perdeep >= 100)
                {
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                    }
                    TreePageProgress.EndAngle = 360;
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        Global.mainWindow.TaskBarProgress.ProgressValue = 1;
                    });
                    bStopDAT = true;
                    dt.Stop();
                    PercentageDeepTimer.Stop();
                   
                    return;

                }


                // GetTotalSectors is asked again on each tick while it returns 0. No percentage is
                // worked out until it is non-zero, which also keeps the division below from
                // dividing by zero.
                if (Scan.TotalSectors == 0)
                {


                    Scan.TotalSectors = Scan.GetTotalSectors();
                }

                if (Scan.TotalSectors != 0 )
                {
                    
                    // While no sector is reported, the buffer thread is restarted on every tick.
                    // Any earlier one is aborted and replaced, so Global.Scanningbufferthread
                    // holds at most one.
                    if (Scan.CurrentSector == 0)
                    {

                        if (Global.Scanningbufferthread != null)
                        {
                            Global.Scanningbufferthread.Abort();
                            Global.Scanningbufferthread = null;
                        }

                        Global.Scanningbufferthread = new Thread(new ThreadStart(() => Scan.ScanningbufferCallback()));
                        Global.Scanningbufferthread.Start();




                    } 


                    // For example, 250,000 of 1,000,000 sectors gives 25.0 and perdeep 25.
                    // Convert.ToInt16 rounds halves to even, so 12.5 becomes 12.
                    percentageVdeep = Convert.ToDouble(Scan.CurrentSector) / Convert.ToDouble(Scan.TotalSectors) * 100;
                    perdeep = Convert.ToInt16(percentageVdeep);

                }


                // A drop in the rounded value leaves both the display and oldPerdeep unchanged.
                if (perdeep != oldPerdeep)
                {
                    if (perdeep > oldPerdeep)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (Global.ScanningPageObj != null)
                            {
                                // UI elements are written inside this Invoke because the timer may
                                // tick off the UI thread.
                                Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                            }
                            ScanNameLabel.Visibility = Visibility.Visible;
                            WaitLabel.Visibility = Visibility.Hidden;


                            if (!Global.bAbortScan && !Global.bDeepCompleted){
                                 // The Tick handler is taken off before it is attached, so
                                 // ChangeProgressText stays attached once however often this runs.
                                 Global.TreePagexaml.ChangeText.Interval = TimeSpan.FromMinutes(5);
                                Global.TreePagexaml.ChangeText.Tick -= Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Tick += Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Start();
                             
                            }
                            // Start-of-scan display. Physical drive scans start at 0%. Other scans
                            // start at 20%, because their progress is mapped into 20–99 below.
                            if (Scan.TotalSectors == 0 || Scan.CurrentSector == 0)
                            {
                                oldPerdeep = perdeep;

                                if (Global.PhysicalDriveScan)
                                {

                                    percentage.Text = "0%";

                                    percentageTB.Margin = new Thickness(10, 0, 0, 0);
                                    percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                                    if (Global.ScanningPageObj != null)
                                    {


                                        Global.ScanningPageObj.Scanpercentage.Text = "0";

                                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);



                                    }
                                }
                                else
                                {
                                    percentage.Text = "20%";
                                    
                                        if (Global.ScanningPageObj != null)
                                        Global.ScanningPageObj.Scanpercentage.Text = "20";

                                  
                                    Thickness currentdeeppercentagepos= this.percentageTB.Margin;
                                    percentageTB.Margin = new Thickness(5, 0, 0, 0);
                                    Thickness currentdeeppercentagepos1 = this.percentageTB1.Margin;
                                    percentageTB1.Margin = new Thickness(16, 0, 0, 0);
                                }
                                if (Global.ScanningPageObj != null)
                                {


                                    
                                    Global.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                                    Global.ScanningPageObj.Scanpercentage.FontSize = 20;
                                    Global.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#c6c6c6"));
                                    Thickness currentdeeppercentagepos2 = Global.ScanningPageObj.ScanningPercentage.Margin;

                                    Thickness currentdeeppercentagepos3 = Global.ScanningPageObj.ScanpercentageTB1.Margin;
                                    // Margins follow the digit count shown: one digit, "100", or
                                    // two digits.
                                    if (Global.ScanningPageObj.Scanpercentage.Text == "0")
                                    {

                                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                                        Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(0, 0, 0, 0);
                                    }
                                    else if (Global.ScanningPageObj.Scanpercentage.Text == "100")
                                    {
                                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0, 0, 0, 0);
                                        Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
                                    }
                                    else
                                    {
                                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);
                                        Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                                    }

                                }
                            }
                            if (Scan.TotalSectors != 0)
                            {
                                // percentageVdeep is the unrounded ratio, so this redraw also runs
                                // at exactly 100.
                                if (percentageVdeep <= 100)
                                {

                                    oldPerdeep = perdeep;

                                    //calculating the percentage
                                    if (Global.PhysicalDriveScan)
                                    {
                                        tempperdeep = perdeep;

                                    }
                                    else
                                    {

                                        // Maps 0–100 into 20–100 with integer arithmetic, e.g. 50
                                        // gives 4000/100 + 20 = 60, and 7 gives 560/100 + 20 = 25.
                                        // A result of 100 is capped to 99, so non-physical scans
                                        // show at most 99% here.
                                        tempperdeep = ((perdeep * 80) / 100) + 20;
                                        if (tempperdeep >= 100)
                                            tempperdeep = 99;

                                    }
                                    // MinimizeFootprint runs when the value is a multiple of 5
                                    // below 85, and on every redraw at 85 or above, where % 1
                                    // always holds for whole values. It runs only on ticks where
                                    // the value rose.
                                    if (tempperdeep % 5 == 0 && tempperdeep < 85)


                                        Scan.MinimizeFootprint();
                                    else
                                        if (tempperdeep % 1 == 0)
                                        if (tempperdeep >= 85)


                                            Scan.MinimizeFootprint();
                                    if (Global.ScanningPageObj != null)
                                    {
                                        // The ring's arc is the percentage times 3.6 degrees, e.g.
                                        // 60 gives 216.
                                        Global.ScanningPageObj.ScanningPageProgress.EndAngle = tempperdeep * 3.6;

                                    }
                                    TreePageProgress.EndAngle = tempperdeep * 3.6;
                                    // The taskbar takes a 0–1 fraction, e.g. 60 gives 0.6.
                                    Global.mainWindow.TaskBarProgress.ProgressValue = (tempperdeep) / 100.0;
                                    percentage.Text = tempperdeep.ToString() + "%";
                                    // Only physical drive scans can reach "100%" here, because the
                                    // other mapping is capped at 99.
                                    if (percentage.Text == "100%")
                                    {
                                        if (Global.ScanningPageObj != null)
                                        {
                                            Global.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                                        }
                                        TreePageProgress.EndAngle = 360;
                                        Global.mainWindow.TaskBarProgress.ProgressValue = 1;
                                    }
                                    if (Global.ScanningPageObj != null)
                                    {
                                        Global.ScanningPageObj.Scanpercentage.Text = tempperdeep.ToString();

                                        Global.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                                        Global.ScanningPageObj.Scanpercentage.FontSize = 20;
                                        Global.ScanningPageObj.Scanpercentage.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#c6c6c6"));
                                        Thickness currentdeeppercentagepos = Global.ScanningPageObj.ScanningPercentage.Margin;
                                    }
                                    Thickness currentdeeppercentagepos4 = this.percentageTB.Margin;
                                    Thickness currentdeeppercentagepos5 = this.percentageTB1.Margin;
                                    // Text margins again follow the digit count: below 10, exactly
                                    // 100, or two digits.
                                    if (tempperdeep < 10)
                                    {
                                        percentageTB.Margin = new Thickness(10, 0, 0, 0);
                                        percentageTB1.Margin = new Thickness(10, 0, 0, 0);
                                        if (Global.ScanningPageObj != null)
                                        {
                                            Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(10, 0, 0, 0);
                                            Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(0, 0, 0, 0);
                                        }
                                    }
                                    else if (percentage.Text == "100%")
                                    {
                                        if (Global.ScanningPageObj != null)
                                        {
                                            Global.ScanningPageObj.ScanningPageProgress.EndAngle = 360;
                                        }
                                        TreePageProgress.EndAngle = 360;
                                        Global.mainWindow.TaskBarProgress.ProgressValue = 1;

                                        percentageTB.Margin = new Thickness(-3, 0, 0, 0);
                                        percentageTB1.Margin = new Thickness(18, 0, 0, 0);
                                        if (Global.ScanningPageObj != null)
                                        {
                                            Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0, 0, 0, 0);
                                            Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        percentageTB.Margin = new Thickness(5, 0, 0, 0);
                                        percentageTB1.Margin = new Thickness(16, 0, 0, 0);
                                        if (Global.ScanningPageObj != null)
                                        {
                                            Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);
                                            Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                                        }
                                    }

                                }
                            }
                           

                           



                        }));
                    }

                }

                // Checked on every tick, outside the rise test. For example, a ratio of 99.6
                // rounds perdeep to 100 but does not stop here; the perdeep >= 100 check stops the
                // timers on the next tick.
                if (percentageVdeep >= 100)
                {
                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.ScanningPageProgress.EndAngle = 360;

                    }
                    TreePageProgress.EndAngle = 360;
                    Global.mainWindow.TaskBarProgress.ProgressValue = 1;
                    bStopDAT = true;
                    dt.Stop();
                    PercentageDeepTimer.Stop();
                   
                }
            }
            catch (Exception percentageshowingDeep)
            {
                Global.LogFile(percentageshowingDeep.Message, ExceptionHelper.LineNumber(percentageshowingDeep), "percentageshowingDeepScan");
            }
        }

        /// <summary>
        /// Once more than 500 sectors are done, it sets bCurSecequal each time a scaled progress
        /// value rises by at least 1. Below 10,000 sectors the raw count is used; from 10,000 on it
        /// is divided by 200,000. For example, 400,000 sectors gives 2. The first scaled value
        /// also sets it and replaces the raw count stored before.
        /// </summary>
        public void CalculationRemaining()
        {
            // Nothing happens for the first 500 sectors, so nTempCalculate and bCurSecequal keep
            // their earlier values.
            if (Scan.CurrentSector > 500)
            {
                try
                {
                        if (Convert.ToDouble(Scan.CurrentSector) < 10000)
                            Global.nTempCalculate = Convert.ToDouble(Scan.CurrentSector);
                        else
                            Global.nTempCalculate = Convert.ToDouble(Scan.CurrentSector) / 200000;
                        // A stored value above the current one is a raw count from below 10,000,
                        // so the first scaled value replaces it.
                        if (Global.nTempOldCalculate + 1 <= Global.nTempCalculate || Global.nTempOldCalculate > Global.nTempCalculate)
                        {

                            // For example, with 2.0 stored, 590,000 sectors gives 2.95 and changes
                            // nothing, while 600,000 gives 3.0, which is stored and sets the flag.
                            // This method only ever sets bCurSecequal to true and never clears it.
                            Global.nTempOldCalculate = Global.nTempCalculate;
                            Global.bCurSecequal = true;
                        }
                    
                }
                catch (Exception Buffercallback)
                {
                    Global.LogFile(Buffercallback.Message, ExceptionHelper.LineNumber(Buffercallback), "ScanningbufferCallback");
                }
            }

        }

        #endregion


    }
}
