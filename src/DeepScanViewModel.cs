/*
 * Wraps a tree of DeepScanNodes in a matching tree of view models for WPF binding. The private
 * constructor recurses over each node's children: it works out every node's folder path from its
 * parent's and adds file counts into Scan. Most properties forward to the wrapped node and raise
 * PropertyChanged. Checking a node runs it through the size, date, extension and deleted/existing
 * filters and records the chosen file addresses in Global.SavingNodesHashSet, with running totals
 * in Scan. The new state is pushed down to the children and the parent's three-state value is
 * worked out again. Selecting a node fills Global.ds_nodeDetails with its children, builds the
 * breadcrumb and drives the page held in Global.TreePagexaml, while expand, select and check
 * changes each add a line to logfile.log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace DalvoVel
{
    /// <summary>
    /// Each instance wraps one DeepScanNodes and owns the view models of that node's children. The
    /// _parent link lets expansion, breadcrumbs and check states travel up toward the root.
    /// </summary>
    public class DeepScanViewModel : INotifyPropertyChanged
    {
        private Nullable<bool> _isChecked = false;  

        /// <summary>
        /// A List copy of _ChildrenDeep, taken at the end of the constructor and taken again on
        /// every read of ChildrenDeep.
        /// </summary>
        public List<DeepScanViewModel> _child { get; private set; }
        /// <summary>
        /// View models for _DeepScanNodes.ChildrenDeep, built once in the constructor, one per
        /// child and in the same order.
        /// </summary>
        public ObservableCollection<DeepScanViewModel> _ChildrenDeep;
        /// <summary>
        /// After construction this is the same collection object as _ChildrenDeep, not a copy. If
        /// the ChildrenDeep setter later swaps in a new collection, this field keeps the old one.
        /// </summary>
        public ObservableCollection<DeepScanViewModel> _GrandChildrenDeep;
        /// <summary>
        /// Null only for a root built through the public constructor. Path building, IsExpanded,
        /// IsSelected and VerifyCheckState all read it.
        /// </summary>
        public DeepScanViewModel _parent;
        public string _count;
        /// <summary>
        /// The wrapped model that holds the real state. Most properties below read and write its
        /// fields directly, so two view models over one node would share that state.
        /// </summary>
        public DeepScanNodes _DeepScanNodes;
        #region Construction

        /// <summary>
        /// Builds a root view model and, through the recursion in the private constructor, the
        /// whole subtree beneath it in one go.
        /// </summary>
        public DeepScanViewModel(DeepScanNodes DeepScanNodes)
            : this(DeepScanNodes, null)
        {
        }

        private bool _isExpanded;
        private bool _isSelected;
        private Visibility _isRequiredInView;

        /// <summary>
        /// Flips on every selection handled by IsSelected, so this node's selections move the tree
        /// column width by -1 and +1 in turn.
        /// </summary>
        bool bWidenNext = false;

        /// <summary>
        /// Sets this node's path before any child is built, because each child's constructor reads
        /// its parent's path and name. The child view models are then created recursively.
        /// </summary>
        private DeepScanViewModel(DeepScanNodes DeepScanNodes, DeepScanViewModel parent)
        {
            _DeepScanNodes = DeepScanNodes;
            _parent = parent;

            // A root gets Global.PathDriveName as its path whatever its name is.
            if (_parent == null)
            {
                if (_DeepScanNodes.Name != ".")
                {
                    _DeepScanNodes.path = Global.PathDriveName;
                }
                else
                {
                    _DeepScanNodes.path = Global.PathDriveName;
                }

            }
            else if (_parent != null)
            {
                // Under a parent named "." the child takes the parent's path plus a backslash, and
                // the "." itself is not added.
                if (_parent.Name == ".")
                {
                    _DeepScanNodes.path = _parent.path + "\\";
                }
                else
                {
                    if (_parent.path == null)
                    {
                        if (_parent.Name == "Deep Scan" && _parent.path == null && _parent.CurrentAddress == null)

                        {
                            if (Global.LoadRecoverySession)
                                _DeepScanNodes.path = Global.loadRecoveryPathchk + "\\";
                            else
                                _DeepScanNodes.path = Global.PathDriveName + "\\";
                        }
                        else
                        {
                            // With no parent path, the base is the recovery path while a recovery
                            // session is loading, and the drive name otherwise. The parent's name
                            // and a closing backslash come next. For example, a base "E:\Rec" and
                            // a parent "Photos" give "E:\Rec\Photos\". A separator is added only
                            // when the base does not already end in one.
                            if (Global.LoadRecoverySession)
                            {
                                if (Global.loadRecoveryPathchk.EndsWith("\\"))
                                {
                                    _DeepScanNodes.path = Global.loadRecoveryPathchk + _parent.Name + "\\";
                                }
                                else
                                {
                                    _DeepScanNodes.path = Global.loadRecoveryPathchk + "\\" + _parent.Name + "\\";
                                }
                            }
                            else
                                _DeepScanNodes.path = Global.PathDriveName + "\\" + _parent.Name + "\\";
                        }
                    }
                    else
                    {
                        if (_parent.Name == "Deep Scan" && _parent.path == null && _parent.CurrentAddress == null)

                        {
                            if (Global.LoadRecoverySession)
                                _DeepScanNodes.path = Global.loadRecoveryPathchk + "\\";
                            else
                                _DeepScanNodes.path = Global.PathDriveName + "\\";
                        }
                        else
                        {
                            // Adds the parent's name and a backslash to the parent's path. For
                            // example, "C:\Data\" and "Docs" give "C:\Data\Docs\", and "C:\Data"
                            // gives the same result because the missing separator is inserted.
                            if (_parent.path.EndsWith("\\"))
                                _DeepScanNodes.path = _parent.path + _parent.Name + "\\";
                            else
                                _DeepScanNodes.path = _parent.path + "\\" + _parent.Name + "\\";
                        }


                    }
                }
            }

            // A node with children starts Hidden. It turns Visible as soon as any child has size 0
            // together with status 2 or 3.
            var childCount = _DeepScanNodes.ChildrenDeep.Count();

            if (childCount > 0)
            {
                _DeepScanNodes.IsVisibility = Visibility.Hidden;
                for (int icheck = 0; icheck < childCount; icheck++)
                {
                    if (_DeepScanNodes.ChildrenDeep[icheck].ullSize == 0 && (_DeepScanNodes.ChildrenDeep[icheck].bStatus == 2 || _DeepScanNodes.ChildrenDeep[icheck].bStatus == 3))
                        _DeepScanNodes.IsVisibility= Visibility.Visible;
                   
                   
                    // Each child with status 0 or 1 counts once toward Scan.DeepScanFilecount,
                    // unless this node is the "No-DeepScan-DATA" placeholder. These counters only
                    // ever grow here, so building the same tree again raises them again.
                    if ((_DeepScanNodes.ChildrenDeep[icheck].bStatus == 0 || _DeepScanNodes.ChildrenDeep[icheck].bStatus == 1) && _DeepScanNodes.Name != "No-DeepScan-DATA")
                    {
                        Scan.DeepScanFilecount++;

                        if (Global.b_LoadingSession)
                            Scan.DeepScanFileSize += _DeepScanNodes.ullSize;
                    }

                }
            }
            // Creating each child with this as its parent is what recurses down the tree. It has
            // to come after the path assignment above, since each child builds its own path from
            // this one.
            _ChildrenDeep = new ObservableCollection<DeepScanViewModel>(_DeepScanNodes.ChildrenDeep
                                                                  .Select(child => new DeepScanViewModel(child, this)).ToList());

            // The same collection object, so an item added to one shows in the other.
            _GrandChildrenDeep = _ChildrenDeep;

            var _childList = new List<DeepScanViewModel>(_ChildrenDeep);
            _child = _childList;
        }

        #endregion



        /// <summary>
        /// Every read also refreshes the _child copy. Setting a different collection replaces
        /// _ChildrenDeep and notifies the binding, but _child is refreshed only on the next read.
        /// </summary>
        public ObservableCollection<DeepScanViewModel> ChildrenDeep
        {
            get
            {
                var _childList = new List<DeepScanViewModel>(_ChildrenDeep);
                _child = _childList;
                return _ChildrenDeep;
            }
            set
            {
                if (value != _ChildrenDeep)
                {
                    _ChildrenDeep = value;
                    OnPropertyChanged("ChildrenDeep");
                }
            }
        }

        /// <summary>
        /// Returns the collection made in the constructor, even after ChildrenDeep has been given a
        /// new one.
        /// </summary>
        public ObservableCollection<DeepScanViewModel> GrandChildrenDeep
        {

            get
            {


                return _GrandChildrenDeep;

            }
        }



        /// <summary>
        /// This and the properties that follow pass straight through to the wrapped node. Setters
        /// with an equality test raise PropertyChanged only when the value really changes.
        /// </summary>
        public byte IsThisRAWFolderFile
        {

            get { return _DeepScanNodes.IsThisRAWFolderFile; }
            set
            {
                if (value != _DeepScanNodes.IsThisRAWFolderFile)
                {
                    _DeepScanNodes.IsThisRAWFolderFile = value;
                    OnPropertyChanged("IsThisRAWFolderFile");
                }
            }

        }

        public System.Windows.FontWeight Fontweight
        {

            get { return _DeepScanNodes.Fontweight; }
            set
            {
                if (value != _DeepScanNodes.Fontweight)
                {
                    _DeepScanNodes.Fontweight = value;
                    OnPropertyChanged("Fontweight");
                }
            }

        }

        /// <summary>
        /// Raises the notification on every set, even when the value is the same. The date filters
        /// expect this text in "dd-MM-yyyy" form.
        /// </summary>
        public string ModifiedDate
        {
            get { return _DeepScanNodes.ModifiedDate; }
            set
            {
                _DeepScanNodes.ModifiedDate = value;
                OnPropertyChanged("ModifiedDate");
            }
        }



        /// <summary>
        /// Like ModifiedDate, this notifies on every assignment without comparing values.
        /// </summary>
        public DateTime ActualDate
        {
            get { return _DeepScanNodes.ActualDate; }
            set
            {
                _DeepScanNodes.ActualDate = value;
                OnPropertyChanged("ActualDate");
            }
        }


        public string Name
        {
            get { return _DeepScanNodes.Name; }
            set
            {
                _DeepScanNodes.Name = value;
                OnPropertyChanged("Name");
            }

        }

        public int Count
        {
            get { return _DeepScanNodes.Count; }
            set
            {
                _DeepScanNodes.Count = value;
                OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// Changing the address raises no notification. The address is the key used in
        /// Global.SavingNodesHashSet and in the breadcrumb entries.
        /// </summary>
        public IntPtr CurrentAddress
        {
            get { return _DeepScanNodes.CurrentAddress; }
            set
            {
                _DeepScanNodes.CurrentAddress = value;
            }
        }

        public Visibility IsVisibility
        {
            get { return _DeepScanNodes.IsVisibility; }
            set
            {
                if (value != _DeepScanNodes.IsVisibility)
                {
                    _DeepScanNodes.IsVisibility = value;
                    OnPropertyChanged("IsVisibility");
                }
            }
        }

        public ImageSource SystemIcon
        {
            get
            {
                return _DeepScanNodes.SystemIcon;
            }
        }

        /// <summary>
        /// Returns the same SystemIcon image as the property above.
        /// </summary>
        public ImageSource ListIcon
        {
            get
            {
                return _DeepScanNodes.SystemIcon;
            }
        }



        /// <summary>
        /// This and the read-only properties after it expose node fields without notification. A
        /// change made directly on the node does not reach the binding through them.
        /// </summary>
        public ulong ullSector
        {
            get
            {
                return _DeepScanNodes.ullSector;
            }
        }

        public ulong ullSize
        {
            get
            {
                return _DeepScanNodes.ullSize;
            }

        }

        public string path
        {
            get
            {
                return _DeepScanNodes.path;
            }
            set
            {
                if (value != _DeepScanNodes.path)
                {
                    _DeepScanNodes.path = value;
                    OnPropertyChanged("path");
                }
            }
        }

        public IntPtr pNext
        {
            get
            {
                return _DeepScanNodes.pNext;
            }
        }

        public IntPtr pChild
        {
            get
            {
                return _DeepScanNodes.pChild;
            }
        }

        public IntPtr pParent
        {
            get
            {
                return _DeepScanNodes.pParent;
            }
        }

        public IntPtr pPartInfo
        {
            get
            {
                return _DeepScanNodes.pPartInfo;
            }
        }

        public uint dwSelfNum
        {
            get
            {
                return _DeepScanNodes.dwSelfNum;
            }
        }

        public uint dwParentNum
        {
            get
            {
                return _DeepScanNodes.dwParentNum;
            }
        }

        public IntPtr pwcName
        {
            get
            {
                return _DeepScanNodes.pwcName;
            }
        }

        public ushort wCT
        {
            get
            {
                return _DeepScanNodes.wCT;
            }
        }

        public ushort wAT
        {
            get
            {
                return _DeepScanNodes.wAT;
            }
        }

        /// <summary>
        /// Across this class, statuses 0 and 1 are the ones counted and tracked as files. Statuses
        /// 2 and 3 skip the filters and control the Visibility getter.
        /// </summary>
        public byte bStatus
        {
            get
            {
                return _DeepScanNodes.bStatus;
            }
        }

        public int Identity
        {
            get
            {
                return _DeepScanNodes.Identity;
            }
        }
        /// <summary>
        /// A change is logged first and only then applied, so the logged flag is the old state.
        /// Whenever the node is expanded, even with no change, it sets IsExpanded on its parent as
        /// well. That climbs until an ancestor is already expanded or the root is reached.
        /// Collapsing does not travel upward.
        /// </summary>
        public bool IsExpanded
        {
            get { return _DeepScanNodes.IsExpanded; }
            set
            {
                if (value != _DeepScanNodes.IsExpanded)
                {
                    // The log line holds the node name, its child count, its size and its
                    // expansion state before the change, separated by '|'.
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(Global.filePathNearExe + @"logfile.log", true))
                    {
                        string details = "";
                        details = _DeepScanNodes.Name;
                        details = details + "|" + _DeepScanNodes.ChildrenDeep.Count.ToString();
                        details = details + "|" + _DeepScanNodes.ullSize.ToString();
                        details = details + "|" + _DeepScanNodes.IsExpanded.ToString();
                        writer.WriteLine(DateTime.Now.ToString() + " | Exp: " + details);
                    }
                    _DeepScanNodes.IsExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                if (_DeepScanNodes.IsExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }
            }
        }

        private Visibility visibility;

        /// <summary>
        /// The getter works out the value from bStatus on each read: Visible for status 2 or 3,
        /// Collapsed for any other status. It also stores that value in the backing field.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (_DeepScanNodes.bStatus == 2 || _DeepScanNodes.bStatus == 3)
                {

                    visibility = Visibility.Visible;
                    return Visibility.Visible;
                }
                else
                {
                    visibility = Visibility.Collapsed;
                    return Visibility.Collapsed;
                }




            }


            set
            {

                if (value != visibility)
                {

                    visibility = value;


                    OnPropertyChanged("Visibility");
                }

            }



        }


        /// <summary>
        /// IsSelected sets this on each child of the selected node, depending on whether the
        /// child's size is zero.
        /// </summary>
        public Visibility FolderVisibilty
        {
            get { return _DeepScanNodes.FolderVisibilty; }
            set
            {

                if (value != _DeepScanNodes.FolderVisibilty)
                {

                    _DeepScanNodes.FolderVisibilty = value;


                    OnPropertyChanged("FolderVisibilty");
                }

            }

        }

        /// <summary>
        /// Searches a view-model collection and all of its descendants for nodes whose dwSelfNum
        /// equals that of _DeepScanNodesTemp. For a match with children, it clears
        /// Global.ds_nodeDetails and refills it with copies of those children. The recursion goes
        /// on past a match, so a later match with children replaces the details of an earlier one.
        /// A match with no children leaves the list as it was.
        /// </summary>
        public void checkdetails(ObservableCollection<DeepScanViewModel> _parentTemp, DeepScanNodes _DeepScanNodesTemp)
        {
            // Each level locks its own collection object. Monitor locks can be re-entered on the
            // same thread, so the recursive calls do not block themselves.
            lock (_parentTemp)
            {
                ObservableCollection<DeepScanViewModel> _parentcheck = new ObservableCollection<DeepScanViewModel>();
                // This makes _parentcheck the very same object as _parentTemp. The empty
                // collection created just before it is thrown away.
                _parentcheck = _parentTemp;


                // Iterating over a ToList copy keeps the loop running over a fixed set of items.
                foreach (var p in _parentcheck.ToList())
                {
                    if (p.dwSelfNum == _DeepScanNodesTemp.dwSelfNum)
                    {
                        // Going through ChildrenDeep here also refreshes p._child.
                        int childitemcount = p.ChildrenDeep.Count;
                        if (childitemcount > 0)
                        {
                            Global.ds_nodeDetails.Clear();
                            for (int ischildpdateall = 0; ischildpdateall < childitemcount; ischildpdateall++)
                            {

                                // These copies carry fewer fields than the ones IsSelected builds,
                                // so they have no path, address, Identity, date value or status.
                                Global.ds_nodeDetails.Add(new DeepScanNodes
                                {
                                    Name = p.ChildrenDeep[ischildpdateall].Name,
                                    wAT = p.ChildrenDeep[ischildpdateall].wAT,
                                    ullSize = p.ChildrenDeep[ischildpdateall].ullSize,
                                    SystemIcon = p.ChildrenDeep[ischildpdateall].SystemIcon,
                                    IsChecked = p.ChildrenDeep[ischildpdateall].IsChecked,
                                    dwSelfNum = p.ChildrenDeep[ischildpdateall].dwSelfNum,
                                    IsVisibility = p.ChildrenDeep[ischildpdateall].IsVisibility,
                                    ModifiedDate = p.ChildrenDeep[ischildpdateall].ModifiedDate
                                });
                            }
                        }
                    }
                    if (p._ChildrenDeep != null)
                        checkdetails(p._ChildrenDeep, _DeepScanNodesTemp);
                }
            }

        }

        /// <summary>
        /// Rebuilds Global.CurrentItemPathList from scratch. It adds CurrentItem first, then walks
        /// from temp up through each parent, and finally reverses the list so the root comes first.
        /// A name longer than 9 characters is cut to its first 8 plus "...", so "Documents2024"
        /// becomes "Document...". A 9-character name is kept whole.
        /// </summary>
        public void SearchParent(DeepScanViewModel temp, DeepScanNodes CurrentItem)
        {
            Global.CurrentItemPathList = new List<PathPerson>();

            if (CurrentItem != null)
            {
                // The entry for the current item gets no ScanName, unlike the ancestor entries
                // added below.
                PathPerson nodepath = new PathPerson();
                if (CurrentItem.Name.Length > 9)
                {
                    nodepath.Name = CurrentItem.Name.Remove(8) + "...";

                }
                else
                {
                    nodepath.Name = CurrentItem.Name;
                }

                nodepath.CurrentAddress = CurrentItem.CurrentAddress;
                nodepath.dwSelfNum = CurrentItem.dwSelfNum;
                Global.CurrentItemPathList.Add(nodepath);
            }

            while (temp != null)
            {
                PathPerson nodepath = new PathPerson();
                if (temp.Name.Length > 9)
                {
                    nodepath.Name = temp.Name.Remove(8) + "...";

                }
                else
                {
                    nodepath.Name = temp.Name;
                }

                nodepath.ScanName = "DeepScan";
                nodepath.dwSelfNum = temp.dwSelfNum;
                nodepath.CurrentAddress = temp.CurrentAddress;

                temp = temp.Parent;
                // The "Deep Scan" top item is exactly 9 characters long, so it is never shortened
                // and the name test sees it unchanged. When its path is null and its address is
                // zero, it is left out of the breadcrumb.
                if (nodepath.Name == "Deep Scan" && nodepath.path == null && nodepath.CurrentAddress == IntPtr.Zero)
                {

                }
                else
                {
                    Global.CurrentItemPathList.Add(nodepath);
                }
            }

            // Reversing puts the root first. The page is updated only when at least one entry
            // exists, so an empty walk leaves the shown breadcrumb as it was.
            Global.CurrentItemPathList.Reverse();
            if (Global.CurrentItemPathList.Count > 0)
                Global.TreePagexaml.UpdateTopPath(Global.CurrentItemPathList);
        }

        /// <summary>
        /// The refresh below runs whenever the node ends up selected and has a parent, even if it
        /// was already selected. A root never drives the list view.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _DeepScanNodes.IsSelected;
            }
            set
            {
                if (value != _DeepScanNodes.IsSelected)
                {
                    _DeepScanNodes.IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }

                if (_DeepScanNodes.IsSelected && _parent != null)
                {
                    // Unlike IsExpanded, this log line is written only when the node is selected,
                    // and it leaves out the expansion flag.
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(Global.filePathNearExe + @"logfile.log", true))
                    {
                        string details = "";
                        details = _DeepScanNodes.Name;
                        details = details + "|" + _DeepScanNodes.ChildrenDeep.Count.ToString();
                        details = details + "|" + _DeepScanNodes.ullSize.ToString();
                        writer.WriteLine(DateTime.Now.ToString() + " | Sel: " + details);
                    }
                    // Without a preview window the check-list value is updated before the list
                    // refreshes. With one, it is updated at the end, after the column width
                    // change.
                    if (Global.Preview_Window == null)
                        Global.TreePagexaml.UpdateCheckListValue(_DeepScanNodes.IsChecked);
                    Global.TreePagexaml.Deeprefer(_DeepScanNodes, Parent, _ChildrenDeep);
                   

                    var childCount = _ChildrenDeep.Count;

                    // The details list is cleared even when there are no children, so selecting an
                    // empty node shows an empty list.
                    Global.ds_nodeDetails.Clear();
                    if (childCount > 0)
                    {

                        for (int iupdateall = 0; iupdateall < childCount; iupdateall++)
                        {
                            // A zero-size child gets FolderVisibilty Collapsed and any other child
                            // gets Visible. This is set before the copy below, which carries the
                            // value along.
                            if (_ChildrenDeep[iupdateall].ullSize == 0)
                            {
                                _ChildrenDeep[iupdateall].FolderVisibilty = Visibility.Collapsed;

                            }
                            else
                            {
                                _ChildrenDeep[iupdateall].FolderVisibilty = Visibility.Visible;
                            }

                            // Stores detached DeepScanNodes copies rather than the view models, so
                            // later edits to a child do not show in this list.
                            Global.ds_nodeDetails.Add(new DeepScanNodes
                            {
                                Name = _ChildrenDeep[iupdateall].Name,
                                wAT = _ChildrenDeep[iupdateall].wAT,
                                ullSize = _ChildrenDeep[iupdateall].ullSize,
                                SystemIcon = _ChildrenDeep[iupdateall].SystemIcon,
                                IsChecked = _ChildrenDeep[iupdateall].IsChecked,
                                dwSelfNum = _ChildrenDeep[iupdateall].dwSelfNum,
                                Identity = _ChildrenDeep[iupdateall].Identity,
                                IsVisibility = _ChildrenDeep[iupdateall].IsVisibility,
                                ModifiedDate = _ChildrenDeep[iupdateall].ModifiedDate,
                                CurrentAddress = _ChildrenDeep[iupdateall].CurrentAddress,
                                ActualDate = _ChildrenDeep[iupdateall].ActualDate,
                                path = _ChildrenDeep[iupdateall].path,
                                FolderVisibilty = _ChildrenDeep[iupdateall].FolderVisibilty,
                                bStatus = _ChildrenDeep[iupdateall].bStatus
                            });
                        }
                    }

                    // Exactly one of the three view flags is set to true: the deep scan view.
                    Global.DriveView = false;
                    Global.DeepScanView = true;
                    Global.QuickScanView = false;
                    Global.TreePagexaml.ListViewDeepScanShow();
                    SearchParent(_parent, _DeepScanNodes);
                    Global.TreePagexaml.ListviewPath.Visibility = System.Windows.Visibility.Visible;



                    // A width of 1 is treated as a collapsed column and put back to 245 before the
                    // nudge below.
                    if (Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) == 1)
                    {
                        Global.TreePagexaml.TreeColumn.Width = new GridLength(245);

                    }

                    GridLength columnWidth;

                    if (bWidenNext == false)
                    {
                        // The width moves by one pixel, and the direction changes on each
                        // selection of this node. Starting from 245, the first selection gives 244
                        // and the next gives 245 again.
                        columnWidth = new GridLength(Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) - 1);

                    }
                    else
                    {

                        columnWidth = new GridLength(Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) + 1);
                    }

                    bWidenNext = !bWidenNext;
                    Global.TreePagexaml.TreeColumn.Width = columnWidth;

                    if (Global.Preview_Window != null)
                        Global.TreePagexaml.UpdateCheckListValue(_DeepScanNodes.IsChecked);
                }

            }

        }


        /// <summary>
        /// A size of 0 gets the folder image from Global.imagePath. Any other size gets the icon
        /// IconManager finds for the file name.
        /// </summary>
        public ImageSource IconSelection(ulong tempullsize, string tempname)
        {
            ImageSource iconImage;
            if (tempullsize == 0)
            {
                iconImage = new BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));


            }
            else
                iconImage = IconManager.FindIconForFilename(tempname, false);
            return iconImage;
        }

        /// <summary>
        /// Logs the old state and then calls SetIsChecked so the change travels both down and up.
        /// The selection totals and panels are refreshed after that. The refresh runs even when the
        /// value is unchanged, because only SetIsChecked returns early.
        /// </summary>
        public Nullable<bool> IsChecked
        {
            get { return _DeepScanNodes.IsChecked; }
            set
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(Global.filePathNearExe + @"logfile.log", true))
                {
                    string details = "";
                    details = _DeepScanNodes.Name;
                    details = details + "|" + _DeepScanNodes.ChildrenDeep.Count.ToString();
                    details = details + "|" + _DeepScanNodes.ullSize.ToString();
                    details = details + "|" + _DeepScanNodes.IsChecked.ToString();
                    writer.WriteLine(DateTime.Now.ToString() + " | Chk: " + details);
                }
                SetIsChecked(value, true, true);

                // The list is rebuilt from the hash set after every change, so its order is the
                // order the set enumerates in.
                Global.SavingNodesList = Global.SavingNodesHashSet.ToList();
                Global.TreePagexaml.SelectedFilesize();

                // Any selected file shows the selected-files panel and enables the recover button.
                // A count of zero hides the panel and disables the button.
                if (Scan.SelectedFileCount != 0)
                {
                    Global.TreeViewPageVisible = true;
                    Global.TreePagexaml.SelectedFilesPanel.Visibility = System.Windows.Visibility.Visible;
                    Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                }
                else
                {

                    Global.TreeViewPageVisible = false;
                    Global.TreePagexaml.SelectedFilesPanel.Visibility = System.Windows.Visibility.Hidden;
                    Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;

                }
                Global.TreePagexaml.DriveCheckBoxSecond();

                // The deep scan list is refreshed for nodes that are not status 0 or 1, or
                // whenever a preview window is open.
                if (!(_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1) || Global.Preview_Window != null)
                    Global.TreePagexaml.DeepScanListviewUpdation();

                if (Global.DriveView)
                {
                    Global.TreePagexaml.DriveSelectionview();
                    Global.TreePagexaml.UpdateCheckListValue(Global.TreePagexaml.TreeViewD.DriveCheckBox.IsChecked);
                }

            }
        }


        /// <summary>
        /// Used when the all-files option is on. Status 2 and 3 nodes pass without any filter.
        /// Other nodes must pass the size filter and then the date filter. After that, both show
        /// options on keeps everything, existing-only keeps status 1, deleted-only keeps status 0,
        /// and neither keeps nothing. For example, a 5 MB status-0 file with only the 1 MB preset
        /// checked fails the size filter and is refused.
        /// </summary>
        public bool AllfilesChecked(DeepScanNodes person)
        {
            bool temp_isContained = true;
            if (person.bStatus != 2 && person.bStatus != 3)
            {
                temp_isContained = PassesSizeFilter(person);
                temp_isContained = PassesDateFilter(person, temp_isContained);
            }


            if (person.bStatus == 2 || person.bStatus == 3)
                return true;

            else if (temp_isContained)
            {

                if (Global.ShowDeletedFiles && Global.ShowExistingFiles)
                {
                    return true;
                }
                else if (!Global.ShowDeletedFiles && Global.ShowExistingFiles)
                {
                    if (person.bStatus == 1)
                        return true;
                    else
                        return false;
                }
                else if (Global.ShowDeletedFiles && !Global.ShowExistingFiles)
                {
                    if (person.bStatus == 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true when FilterBoolValue is empty. Otherwise a node passes if some enabled
        /// extension group matches it and it also passes the size and date filters. The
        /// show-deleted and show-existing flags are then applied as in AllfilesChecked. Any
        /// exception, including a ModifiedDate that does not parse, makes the node pass.
        /// </summary>
        public bool FiltersCheck(DeepScanNodes person)
        {


            int count = Global.FilterLists.Count();
            int count2 = Global.FilterBoolValue.Count();
            try
            {


                if (count2 > 0)
                {

                    // The extension is lowercased with its dot, so "IMG.JPG" gives ".jpg". A list
                    // entry matches when it occurs anywhere inside that text, so "jpg" matches
                    // ".jpg".
                    string extension = System.IO.Path.GetExtension(person.Name.ToLower());

                    bool isContained = false;

                    for (int i = 0; i < count; i++)
                    {
                        if (Global.FilterBoolValue[i])
                        {
                            isContained = Global.FilterLists[i].Any(x => extension.Contains(x));
                            if (isContained)
                            {
                                isContained = PassesSizeFilter(person);

                                isContained = PassesDateFilter(person, isContained);
                            }




                        }
                        // Stops at the first enabled group that matches and passes the size and
                        // date tests.
                        if (isContained)
                        {
                            break;
                        }
                    }
                    // Status 2 and 3 nodes pass here even when no group matched.
                    if (person.bStatus == 2 || person.bStatus == 3)
                        return true;

                    else if (isContained)
                    {


                        if (Global.ShowDeletedFiles && Global.ShowExistingFiles)
                        {
                            return true;
                        }
                        else if (!Global.ShowDeletedFiles && Global.ShowExistingFiles)
                        {
                            if (person.bStatus == 1)
                                return true;
                            else
                                return false;
                        }
                        else if (Global.ShowDeletedFiles && !Global.ShowExistingFiles)
                        {
                            if (person.bStatus == 0)
                                return true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;

                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                return true;
            }

        }


        /// <summary>
        /// The presets are tried in order: 1 MB, then 100 MB, then 1 GB. The first preset the size
        /// falls below returns true. A preset the size reaches sets false and checking moves on.
        /// For example, a 50 MB file with the 1 MB and 100 MB presets checked fails the first and
        /// passes the second. The custom range is looked at only when no preset has already passed,
        /// and its result replaces any earlier false.
        /// </summary>
        public bool PassesSizeFilter(DeepScanNodes person)
        {
            bool temp_isContained = true;
            if (Global.advancefiltertab.b_Onemb_checked)
            {
                if (person.ullSize < (ulong)1 * 1024 * 1024)
                {
                    return temp_isContained = true;

                }
                temp_isContained = false;
            }
            if (Global.advancefiltertab.b_HundrMb_checked)
            {
                if (person.ullSize < (ulong)100 * 1024 * 1024)
                {
                    return temp_isContained = true;

                }

                temp_isContained = false;
            }
            if (Global.advancefiltertab.b_OneGb_checked)
            {
                if (person.ullSize < (ulong)1 * 1024 * 1024 * 1024)
                {
                    return temp_isContained = true;

                }

                temp_isContained = false;
            }

            if (Global.advancefiltertab.b_Range_checked)
            {
                int fromsizeidx = Global.advancefiltertab.FromSize.SelectedIndex;
                int tosizeidx = Global.advancefiltertab.ToSize.SelectedIndex;
                // A box left empty or not holding a whole number leaves the range out, so the
                // preset result stands.
                ulong textboxvalue1, textboxvalue2;
                if (!ulong.TryParse(Global.advancefiltertab.SizeTextF.Text, out textboxvalue1) || !ulong.TryParse(Global.advancefiltertab.SizeTextT.Text, out textboxvalue2))
                    return temp_isContained;


                ulong _tempsize = person.ullSize;
                //String selected from
                switch (fromsizeidx)
                {
                    case 0:
                        if (_tempsize >= textboxvalue1)
                        {
                            temp_isContained = true;
                        }
                        else temp_isContained = false;
                        break;
                    case 1:
                        if (_tempsize >= (textboxvalue1 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else temp_isContained = false;
                        break;
                    case 2:
                        if (_tempsize >= (textboxvalue1 * 1024 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else temp_isContained = false;
                        break;
                    case 3:
                        if (_tempsize >= (textboxvalue1 * 1024 * 1024 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else temp_isContained = false;
                        break;
                }

                // The upper bound is tested only after the lower bound has passed.
                if (temp_isContained)
                    //String selected to 
                    switch (tosizeidx)
                    {
                        case 0:
                            if (_tempsize <= textboxvalue2)
                                return temp_isContained = true;
                            temp_isContained = false;
                            break;
                        case 1:
                            if (_tempsize <= textboxvalue2 * 1024)
                                return temp_isContained = true;
                            temp_isContained = false;
                            break;
                        case 2:
                            if (_tempsize <= textboxvalue2 * 1024 * 1024)
                                return temp_isContained = true;
                            temp_isContained = false;
                            break;
                        case 3:
                            if (_tempsize <= textboxvalue2 * 1024 * 1024 * 1024)
                                return temp_isContained = true;
                            temp_isContained = false;
                            break;
                    }
            }
            return temp_isContained;
        }

        /// <summary>
        /// Returns false straight away if the size stage has already failed. Each checked option
        /// returns true on a match. A miss sets false and the next option is tried, so any one
        /// matching option is enough.
        /// </summary>
        public bool PassesDateFilter(DeepScanNodes _person, bool temp_isContained)
        {
            if (temp_isContained)
            {
                // Today and Yesterday compare text with ModifiedDate in "dd-MM-yyyy" form, so any
                // other form never matches.
                if (Global.advancefiltertab.b_Today_checked)
                {


                    if (System.DateTime.Now.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;

                    }
                    temp_isContained = false;
                }

                if (Global.advancefiltertab.b_Yesterday_checked)
                {
                    DateTime _tempdate = DateTime.Today.AddDays(-1);
                    if (_tempdate.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;

                    }
                    temp_isContained = false;
                }

                if (Global.advancefiltertab.b_Onemnth_checked)
                {
                    DateTime windowStart = DateTime.Today.AddMonths(-1);
                    DateTime now = DateTime.Now;
                    // ModifiedDate is stored as "dd-MM-yyyy" and read in that form whatever the
                    // culture. The window runs from midnight one month back up to the present
                    // moment.
                    DateTime Date = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (Date <= now && Date >= windowStart)
                    {
                        return temp_isContained = true;

                    }
                    temp_isContained = false;
                }

                // ParseExact gives midnight of the stored day. A file dated exactly seven days
                // back therefore equals windowStart and passes. ParseExact throws FormatException
                // for other forms; FiltersCheck turns that into a pass, but AllfilesChecked lets
                // it propagate.
                if (Global.advancefiltertab.b_LastSvnDays_checked)
                {
                    DateTime windowStart = DateTime.Today.AddDays(-7);
                    DateTime now = DateTime.Now;
                    DateTime Date = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (Date <= now && Date >= windowStart)
                    {
                        return temp_isContained = true;

                    }
                    temp_isContained = false;
                }
                // Both ends of the custom range are inclusive, and the stored date is compared as
                // midnight.
                if (Global.advancefiltertab.b_CustomDays_checked)
                {
                    DateTime Date = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (Global.advancefiltertab.FromDays <= Date && Global.advancefiltertab.ToDays >= Date)
                    {
                        return temp_isContained = true;

                    }
                    temp_isContained = false;
                }



            }
            else return temp_isContained;


            return temp_isContained;
        }

        /// <summary>
        /// Returns early when the value is unchanged, which also ends the upward chain through
        /// VerifyCheckState. A request for true outside search view goes through the filters, so
        /// the stored result can be false. The hash set and the Scan totals are updated only for
        /// status 0 and 1 nodes with a nonzero address. The Contains tests stop a node from being
        /// counted twice.
        /// </summary>
        private void SetIsChecked(Nullable<bool> value, bool updateChildrenDeep, bool updateParent)
        {
            if (value == _DeepScanNodes.IsChecked) return;

            if (value == true)
            {
                if (Global.TreePagexaml.SearchView.Visibility == System.Windows.Visibility.Visible)
                {
                    _DeepScanNodes.IsChecked = value;
                }
                else
                {
                    if (Global.TreePagexaml.AllFiles.IsChecked)
                    {
                        _DeepScanNodes.IsChecked = AllfilesChecked(_DeepScanNodes);
                    }
                    else
                    {
                        _DeepScanNodes.IsChecked = FiltersCheck(_DeepScanNodes);

                    }
                }
            }
            else
            {
                _DeepScanNodes.IsChecked = value;
            }


            // Adding the address to both sets keeps it chosen for saving and remembers its
            // checkbox state.
            if (_DeepScanNodes.IsChecked == true)
            {

                if (!Global.SavingNodesHashSet.Contains(_DeepScanNodes.CurrentAddress) && (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1))
                {
                    if (_DeepScanNodes.CurrentAddress != IntPtr.Zero)
                    {
                        Scan.SelectedFileCount++;
                        Scan.SelectedFileCounttoCore++;
                        Scan.SelectedFilesSize += _DeepScanNodes.ullSize;

                        Global.SavingNodesHashSet.Add(_DeepScanNodes.CurrentAddress); //add to list for targeting
                        Global.DeepScanCheckBoxRetain.Add(_DeepScanNodes.CurrentAddress);
                    }
                }
            }

            // False and the null mixed state both remove the node from the saving set.
            if (_DeepScanNodes.IsChecked == false || _DeepScanNodes.IsChecked == null)
            {
                if (Global.SavingNodesHashSet.Contains(_DeepScanNodes.CurrentAddress) && (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1))
                {
                    if (_DeepScanNodes.CurrentAddress != IntPtr.Zero)
                    {
                        Scan.SelectedFileCount--;
                        Scan.SelectedFileCounttoCore--;
                        Scan.SelectedFilesSize -= _DeepScanNodes.ullSize;

                        Global.SavingNodesHashSet.Remove(_DeepScanNodes.CurrentAddress); //remove from Targeting Queue
                        Global.DeepScanCheckBoxRetain.Remove(_DeepScanNodes.CurrentAddress);
                    }

                }
            }

            // Children get this node's final result and are each filtered on their own. Checking a
            // folder therefore checks only the children that pass. They are told not to update
            // their parent, so the parent is worked out once here rather than once per child.
            if (updateChildrenDeep && !(_DeepScanNodes.IsChecked == null))
                _ChildrenDeep.ToList().ForEach(c => c.SetIsChecked(_DeepScanNodes.IsChecked, true, false));
            if (updateParent && _parent != null) _parent.VerifyCheckState();
            OnPropertyChanged("IsChecked");
        }



        /// <summary>
        /// Only a child calls this, so the loop sees at least one child. The state is the common
        /// value of all children, or null as soon as two differ. For example, true, true, false
        /// gives null.
        /// </summary>
        private void VerifyCheckState()
        {
            Nullable<bool> state = null;
            bool first = false;
            foreach (DeepScanViewModel child in ChildrenDeep)
            {
                Nullable<bool> current = child.IsChecked;
                if (!first)
                {
                    state = current;
                    first = true;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // The recomputed state is applied without pushing it back down, and it keeps
            // travelling upward.
            SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Collects every checked view model under nodePar, depth first and in child order. nodePar
        /// itself is not included.
        /// </summary>
        private IEnumerable<DeepScanViewModel> GetCheckedItems(DeepScanNodes nodePer, DeepScanViewModel nodePar)
        {
            var checkedItems = new List<DeepScanViewModel>();
            ProcessNode(nodePer, checkedItems, nodePar);
            return checkedItems;
        }

        private void ProcessNode(DeepScanNodes node, List<DeepScanViewModel> checkedItems, DeepScanViewModel nodePar)
        {

            foreach (var item in nodePar.ChildrenDeep)
            {
                if (item.IsChecked == true) checkedItems.Add(item);
                ProcessNode(node, checkedItems, item);
            }
        }

        /// <summary>
        /// Case-insensitive substring match using the invariant culture. Returns false when either
        /// the text or the name is null or empty.
        /// </summary>
        public bool NameContainsText(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Name))
                return false;

            return Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }


        public DeepScanViewModel Parent
        {
            get { return _parent; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
