/*
 * Presents DriveSelectionNodes records as a bindable tree with check boxes, size, type, icon and
 * double-click handling. DriveSelectionViewModel wraps one node and its constructor recursively
 * wraps every child, so the whole view model tree is built up front. Check, select and
 * double-click actions copy a few identifying fields into a new Person or DeepScanNodes and hand
 * it to Global.TreePagexaml. The node's Identity decides whether the quick-scan or deep-scan tree
 * is used. FamilyTreeDriveSelectionViewModelList holds the wrapped root as the single item of
 * QuickScanList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Security.Policy;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;


namespace DalvoVel
{
    /// <summary>
    /// Plain data record for one entry; the view model reads and writes these members directly, so
    /// check and selection state live here rather than in the view model.
    /// </summary>
    public class DriveSelectionNodes

    {
        public IntPtr selfaddress;
        public string Name;
        public List<DriveSelectionNodes> _ChildrenDeep = new List<DriveSelectionNodes>();
        public List<DriveSelectionNodes> _GrandChildrenDeep = new List<DriveSelectionNodes>();

        /// <summary>
        /// Returns the same list instance as _ChildrenDeep, so adding through it changes the node;
        /// the view model constructor reads it once.
        /// </summary>
        public List<DriveSelectionNodes> ChildrenDeep
        {
            get
            {
                return this._ChildrenDeep;
            }
        }
        public List<DriveSelectionNodes> GrandChildrenDeep
        {
            get
            {
                return this._GrandChildrenDeep;
            }
        }

        public ulong ullSector { get; set; }
        public ulong ullSize { get; set; }
        public Nullable<bool> IsChecked { get; set; }
        public Visibility IsVisibility { get; set; }
        /// <summary>
        /// Plain fields rather than properties, written by the view model's IsSelected setter.
        /// </summary>
        public bool IsSelected = false;
        public bool IsExpanded = false;
        public string fType { get; set; }
        public string path { get; set; }
        public ImageSource ListIconTemp { get; set; }
        public IntPtr pNext { get; set; }
        public IntPtr pChild { get; set; }
        public IntPtr pParent { get; set; }
        public IntPtr CurrentAddress { get; set; }
        public uint dwID { get; set; }
        public uint dwSelfNum { get; set; }
        public uint dwParentNum { get; set; }
        public IntPtr pwcName { get; set; }
        public ushort wCT { get; set; }
        public ushort wAT { get; set; }
        public int index { get; set; }
        public byte bStatus { get; set; }
        public byte bMarked { get; set; }
        public byte bNameLength { get; set; }
        public ImageSource SystemIcon { get; set; }
        public int Identity { get; set; }
        public string ModifiedDate { get; set; }
        public DateTime ActualDate { get; set; }
    }
    public class DriveSelectionViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Child view models built once in the constructor; null if reading the node's children
        /// threw.
        /// </summary>
        public ObservableCollection<DriveSelectionViewModel> _ChildrenDeepList;
        private readonly DriveSelectionViewModel _parent;
        public DriveSelectionNodes _DriveSelectionNodes;
        public ImageSource TempSysIcon;
        private ICommand _SubmitCommand;
        public Nullable<bool> IsChecked
        {
            get
            {
                return _DriveSelectionNodes.IsChecked;
            }
            // Stores and notifies even when the value is unchanged, then propagates only true or
            // false; null stops after the notification. Identity 1 updates the quick-scan tree,
            // Identity 2 the deep-scan tree, and any other Identity only reaches
            // UpdateCheckListValue.
            set
            {
                _DriveSelectionNodes.IsChecked = value;
                NotifyPropertyChanged("IsChecked");

                if (_DriveSelectionNodes.IsChecked == true)
                {
                    if (_DriveSelectionNodes.Identity == 1) //for QuickScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        // The new Person carries just four fields for the lookup: self number,
                        // name, check state and address; the original node is not passed.
                        Person l_node = new Person();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        // Searches the children of the first quick-scan root; indexing [0] throws
                        // if that collection is empty.
                        Global.TreePagexaml.QuickScanCheckBox(Global.TreePagexaml._familyTree._quickscan[0].Children, l_node);
                    }
                    else if (_DriveSelectionNodes.Identity == 2) //for DeepScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        DeepScanNodes l_node = new DeepScanNodes();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        // Same lookup against the children of the first deep-scan root, with the
                        // same four fields copied into a DeepScanNodes.
                        Global.TreePagexaml.DeepScanCheckBox(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, l_node);
                    }
                    // Runs after either tree update and also when Identity is neither 1 nor 2; it
                    // passes the drive-level check box state, not this node's value.
                    Global.TreePagexaml.UpdateCheckListValue(Global.TreePagexaml.TreeViewD.DriveCheckBox.IsChecked);
                }
                else
                if (_DriveSelectionNodes.IsChecked == false)
                {
                    Global.TreePagexaml.GotNode = false;
                    if (_DriveSelectionNodes.Identity == 1) //for QuickScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        Person l_node = new Person();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        Global.TreePagexaml.QuickScanCheckBox(Global.TreePagexaml._familyTree._quickscan[0].Children, l_node);
                    }
                    else if (_DriveSelectionNodes.Identity == 2) //for DeepScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        DeepScanNodes l_node = new DeepScanNodes();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        Global.TreePagexaml.DeepScanCheckBox(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, l_node);
                    }
                    Global.TreePagexaml.UpdateCheckListValue(Global.TreePagexaml.TreeViewD.DriveCheckBox.IsChecked);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _DriveSelectionNodes.IsSelected;
            }
            set
            {
                // Only a real change raises IsSelected, but the preview below runs every time true
                // is assigned, even when it was already true.
                if (value != _DriveSelectionNodes.IsSelected)
                {
                    _DriveSelectionNodes.IsSelected = value;
                    this.NotifyPropertyChanged("IsSelected");
                }

                if (_DriveSelectionNodes.IsSelected == true)
                {
                    // Identity 1 goes to the quick preview; every other Identity, not only 2, goes
                    // to the deep preview.
                    if (_DriveSelectionNodes.Identity == 1)
                    {
                        // The preview copy carries name, size, path, status and self number, a
                        // different field set from the check-box copies.
                        Person ListItem_Node = new Person();
                        ListItem_Node.Name = _DriveSelectionNodes.Name;
                        ListItem_Node.ullSize = _DriveSelectionNodes.ullSize;
                        ListItem_Node.path = _DriveSelectionNodes.path;
                        ListItem_Node.bStatus = _DriveSelectionNodes.bStatus;
                        ListItem_Node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        Global.TreePagexaml.PreviewUpdateQuick(ListItem_Node);
                    }
                    else
                    {
                        DeepScanNodes ListItem_Node = new DeepScanNodes();
                        ListItem_Node.Name = _DriveSelectionNodes.Name;
                        ListItem_Node.ullSize = _DriveSelectionNodes.ullSize;
                        ListItem_Node.path = _DriveSelectionNodes.path;
                        ListItem_Node.bStatus = _DriveSelectionNodes.bStatus;
                        ListItem_Node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        Global.TreePagexaml.PreviewUpdateDeep(ListItem_Node);
                    }
                }
            }
        }
        public string Name
        {
            get { return _DriveSelectionNodes.Name; }
        }


        public int Identity
        {
            get { return _DriveSelectionNodes.Identity; }
        }
        public uint SelfNum
        {
            get { return _DriveSelectionNodes.dwSelfNum; }
        }
        public string Size
        {
            get
            {
                Int64 temp = (Int64)_DriveSelectionNodes.ullSize;

                // Returns an empty string only when the size is zero and bStatus is 2 or 3, the
                // statuses DoubleClickMethod acts on; any other node, including a zero-size one
                // with another status, goes through Scan.SizeSuffix.
                if (_DriveSelectionNodes.ullSize == 0 && (_DriveSelectionNodes.bStatus == 2 || _DriveSelectionNodes.bStatus == 3)) return "";
                else return (Scan.SizeSuffix(temp, 2));
            }
        }
        public UInt16 DateModified
        {
            get
            {
                return _DriveSelectionNodes.wAT;
            }
        }

        public string ModifiedDate
        {
            get
            {
                return _DriveSelectionNodes.ModifiedDate;
            }
        }
        public string FType
        {
            get
            {
                // GetExtension keeps the leading dot, so "report.pdf" gives ".pdf", trimmed to
                // "pdf"; a name without an extension, such as "Docs", yields "Folder" whatever its
                // bStatus.
                string temp = System.IO.Path.GetExtension(_DriveSelectionNodes.Name);
                if (temp != "") temp = temp.Remove(0, 1);
                else temp = "Folder";

                return temp;
            }
        }
        public string Path
        {
            get { return _DriveSelectionNodes.path; }
        }

        public ImageSource ListIconTemp
        {
            get
            {
                ImageSource ListIconTemp = null;
                // Runs ListImage synchronously on the application dispatcher so the image is made
                // on the UI thread; ListImage invokes the dispatcher again, which runs inline when
                // already on that thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ListIconTemp = ListImage(_DriveSelectionNodes);
                }));

                return ListIconTemp;
            }
        }
        public ImageSource ListImage(DriveSelectionNodes node)
        {
            ImageSource ListIconTemp = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
          
                // Status Ok or Deleted gets the icon for the file name; any other status gets the
                // folder image under Global.imagePath.
                if (node.bStatus == (byte)NodeType.Ok || node.bStatus == (byte)NodeType.Deleted)
                {
                    ListIconTemp = IconManager.FindIconForFilename(node.Name, false);
                }
                else
                {

                    ListIconTemp = new BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                }
            }));
            return ListIconTemp;
        }
        public ObservableCollection<DriveSelectionViewModel> ChildrenList
        {
            get
            {
                return this._ChildrenDeepList;
            }
        }
        /// <summary>
        /// Entry point for roots: the parent is null, while the private constructor passes this as
        /// the parent of each child.
        /// </summary>
        public DriveSelectionViewModel(DriveSelectionNodes DriveSelectionNodes) : this(DriveSelectionNodes, null) { }

        private DriveSelectionViewModel(DriveSelectionNodes DriveSelectionNodes, DriveSelectionViewModel parent)
        {

            this._DriveSelectionNodes = DriveSelectionNodes;
            this._parent = parent;
            // If reading this node's children fails, the exception is dropped and ChildrenList
            // stays null for this node.
            try
            {
                // Wrapping a child runs this constructor again, so the whole subtree is built
                // before the root constructor returns, one view model per node.
                this._ChildrenDeepList = new ObservableCollection<DriveSelectionViewModel>(
                                                                                 (from child in _DriveSelectionNodes.ChildrenDeep select new DriveSelectionViewModel(child, this))
                                                                                 .ToList<DriveSelectionViewModel>());
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Re-raises ChildrenList so bindings refresh when this handler is attached to a
        /// collection's CollectionChanged event.
        /// </summary>
        public void ChildrenList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("ChildrenList");
        }
        public void DoubleClickMethod()
        {
            // A set skip flag swallows exactly one double click and is then reset, so the
            // following call proceeds normally.
            if (Global.bSkipDoubleClick)
            {
                Global.bSkipDoubleClick = false;
            }
            else
            {

                byte status = _DriveSelectionNodes.bStatus;

                // Only nodes with status 2 or 3 react; for others the double click does nothing.
                if (status == 2 || status == 3)
                {
                    Global.ds_GnodeDetails.Clear();
                  
                    if (_DriveSelectionNodes.Identity == 1)  //for QuickScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        Person l_node = new Person();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        // Same four-field copy and Identity split as the IsChecked setter, but
                        // routed to the index-selection lookups; any other Identity only clears
                        // the details.
                        Global.TreePagexaml.IsselectedFromIndex(Global.TreePagexaml._familyTree._quickscan[0].Children, l_node);
                    }
                    else if (_DriveSelectionNodes.Identity == 2) //for DeepScan
                    {
                        Global.TreePagexaml.GotNode = false;
                        DeepScanNodes l_node = new DeepScanNodes();
                        l_node.dwSelfNum = _DriveSelectionNodes.dwSelfNum;
                        l_node.Name = _DriveSelectionNodes.Name;
                        l_node.IsChecked = _DriveSelectionNodes.IsChecked;
                        l_node.CurrentAddress = _DriveSelectionNodes.CurrentAddress;
                        Global.TreePagexaml.IsselectedFromIndexDeep(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, l_node);
                    }

                }

            }
        }
        public void Submit()
        {
            DoubleClickMethod();
        }
        public ICommand SubmitCommand
        {
            get
            {
                // Created on first read and reused; executing it runs Submit, which goes through
                // DoubleClickMethod and so honours the skip flag.
                if (_SubmitCommand == null)
                {
                    _SubmitCommand = new RelayCommand(param => this.Submit(), null);
                }
                return _SubmitCommand;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one wrapped root as the only item of QuickScanList; both fields are readonly and no
    /// member here adds items.
    /// </summary>
    public class FamilyTreeDriveSelectionViewModelList
    {

        private readonly ObservableCollection<DriveSelectionViewModel> _quickscanList;
        private readonly DriveSelectionViewModel _rootDriveSelectionNodes;

        public FamilyTreeDriveSelectionViewModelList(DriveSelectionNodes rootDriveSelectionNodes)
        {
            _rootDriveSelectionNodes = new DriveSelectionViewModel(rootDriveSelectionNodes);
            _quickscanList = new ObservableCollection<DriveSelectionViewModel>(new DriveSelectionViewModel[] { _rootDriveSelectionNodes });
        }
        public ObservableCollection<DriveSelectionViewModel> QuickScanList
        {
            get { return this._quickscanList; }
        }
    }
}
