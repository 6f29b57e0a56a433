/*
 * Builds and drives a WPF tree of scan results, where Person holds the plain data for one node and
 * PersonViewModel wraps it for binding. The PersonViewModel constructor recurses through
 * Person.Children, creating one view model per node. Each node gets its path string from its
 * parent before that node's children are built. Nodes named "Deleted Files" and "Existing Files"
 * also add their file tallies to Scan.QuickScanFilecount. Most properties forward to the wrapped
 * Person and raise PropertyChanged. Selecting a node logs it, copies its children into
 * Global.qs_nodeDetails and refreshes the page and breadcrumb. Checking a node runs the size, date
 * and extension filters, keeps the selection counters in Scan and Global.SavingNodesHashSet up to
 * date, and spreads the check state down to the children and back up through the ancestors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Windows.Interop;
using Forms = System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.ConstrainedExecution;
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.Security;
using System.Windows.Controls;
using System.Data.SQLite;

namespace DalvoVel
{
    /// <summary>
    /// Plain data for one tree node. PersonViewModel reads and writes these fields directly, and
    /// Global.qs_nodeDetails holds field-by-field copies of them.
    /// </summary>
    public class Person
    {
        public string Name;
        /// <summary>
        /// Backing list for Children. The property returns this same list object, so a change made
        /// through either one shows through both.
        /// </summary>
        public List<Person> _children = new List<Person>();
        public List<Person> _GrandChildren = new List<Person>();
        public List<Person> Children { get { return _children; } }
        /// <summary>
        /// Compared against byte thresholds by the size filters. A zero here together with bStatus
        /// 2 or 3 selects the folder image and the Visible states in the view model.
        /// </summary>
        public UInt64 ullSize { get; set; }
        /// <summary>
        /// True and false come from the user or the filters. Null is stored when VerifyCheckState
        /// finds children whose states differ.
        /// </summary>
        public Nullable<bool> IsChecked { get; set; }
        public Visibility IsVisibility { get; set; }
        public string fType { get; set; }
        public string path { get; set; }
        public ImageSource ListIconTemp { get; set; }

        public IntPtr pNext { get; set; }

        public IntPtr pChild { get; set; }

        public IntPtr pParent { get; set; }
        public UInt32 dwSelfNum { get; set; }
        public UInt32 dwParentNum { get; set; }
        /// <summary>
        /// Key for Global.SavingNodesHashSet in the selection counting. An item whose value is
        /// IntPtr.Zero is never counted.
        /// </summary>
        public IntPtr CurrentAddress { get; set; }
        public UInt16 wAT { get; set; }
        /// <summary>
        /// Items with 0 or 1 are counted as files in the tallies and the selection totals. With
        /// only ShowDeletedFiles on, just 0 passes; with only ShowExistingFiles on, just 1 passes.
        /// Items with 2 or 3 pass every filter.
        /// </summary>
        public Byte bStatus { get; set; }
        public bool IsSelected = false;
        public ImageSource SystemIcon { get; set; }
        public bool IsExpanded = false;
        public int identity { get; set; }
        /// <summary>
        /// Held as text in "dd-MM-yyyy" form. The date filters compare it and parse it in exactly
        /// that form.
        /// </summary>
        public string ModifiedDate { get; set; }
        public DateTime ActualDate { get; set; }
        /// <summary>
        /// The PersonViewModel constructor adds to this only for nodes named "Deleted Files" or
        /// "Existing Files". It adds onto whatever value the field already holds.
        /// </summary>
        public int Count = 0;
        /// <summary>
        /// Written on the children each time their parent is selected: Collapsed when ullSize is
        /// zero, Visible otherwise.
        /// </summary>
        public Visibility FolderVisibilty { get; set; }
        public FontWeight Fontweight { get; set; }
    }

    /// <summary>
    /// There is one view model per Person. The parent link is fixed at construction, and the whole
    /// subtree below a root is built in one pass by the public constructor.
    /// </summary>
    public class PersonViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled once in the constructor from a list copy of _person.Children. Items added to the
        /// Person's list later do not appear here.
        /// </summary>
        public ObservableCollection<PersonViewModel> _children;
        /// <summary>
        /// Refers to the same collection object as _children, not a copy of it.
        /// </summary>
        public ObservableCollection<PersonViewModel> _GrandChildren;
        public PersonViewModel _parent;
        /// <summary>
        /// A separate list copy of _children, taken in the constructor and again on every read of
        /// Children. SetIsChecked walks this copy when it pushes a state down to the children.
        /// </summary>
        public List<PersonViewModel> _child { get; private set; }
        public Person _person;
        public PersonViewModel(Person person)
            : this(person, null)
        {
        }
        private bool? _isChecked = false;
        bool _isExpanded;
        bool _isSelected;
        Visibility _isRequiredInView;
        private Visibility visibility;
        /// <summary>
        /// Per-node flag that makes the tree column nudge alternate between -1 and +1 each time
        /// this node is selected.
        /// </summary>
        bool bWidenNext = false;
        int ChildrenCount = 0;
        int nCount = 0;
        /// <summary>
        /// The order of steps matters here. The tallies and this node's path are set first, and
        /// only then are the child view models built, because each child's constructor reads its
        /// parent's path.
        /// </summary>
        private PersonViewModel(Person person, PersonViewModel parent)
        {
            _person = person;
            _parent = parent;
            ChildrenCount = 0;
            nCount = 0;

            // Tally example with three children. The first has bStatus 0 and Count 0, giving 1.
            // The second has bStatus 1 and Count 0, giving 2. The third has bStatus 2 and Count 5,
            // adding 5 without the extra 1. The result is 7.
            if (_person.Name == "Deleted Files")
            {
                ChildrenCount = _person.Children.Count();
                nCount = 0;
                for (nCount = 0; nCount < ChildrenCount; nCount++)
                {
                    _person.Count += _person.Children[nCount].Count;
                    if (_person.Children[nCount].bStatus == 0 || _person.Children[nCount].bStatus == 1)
                    {
                        _person.Count += 1;
                    }
                }

                // Adds the tally to a static scan-wide total. Each construction of a node with
                // this name adds to it again.
                Scan.QuickScanFilecount += Convert.ToUInt32(_person.Count);
            }
            else if (_person.Name == "Existing Files")
            {
                ChildrenCount = _person.Children.Count();
                nCount = 0;
                for (nCount = 0; nCount < ChildrenCount; nCount++)
                {
                    _person.Count += _person.Children[nCount].Count;
                    if (_person.Children[nCount].bStatus == 0 ||
                    _person.Children[nCount].bStatus == 1)
                    {
                        _person.Count += 1;
                    }
                }

                Scan.QuickScanFilecount += Convert.ToUInt32(_person.Count);
            }

            // A root node takes Global.PathDriveName as its path, whatever its own name is.
            if (_parent == null)
            {
                if (_person.Name != ".")
                {
                    _person.path = Global.PathDriveName;
                }
                else
                {
                    _person.path = Global.PathDriveName;
                }

            }
            else if (_parent != null)
            {
                // The children of a node named "." get only a trailing backslash added to that
                // node's path. The node's own name is not added.
                if (_parent.Name == ".")
                {
                    if (_parent.path == null)
                    {
                        // When the parent has no path yet, the base is the loaded recovery path
                        // during a recovery session, and the drive name otherwise.
                        if (Global.LoadRecoverySession)
                            _person.path = Global.loadRecoveryPathchk + @"\";
                        else
                            _person.path = Global.PathDriveName + @"\";
                    }
                    else
                    {
                        _person.path = _parent.path + @"\";
                    }
                }
                else
                {
                    if (_parent.path == null)
                    {
                        if (Global.LoadRecoverySession)
                            _person.path = Global.loadRecoveryPathchk + _parent.Name + @"\";
                        else
                            _person.path = Global.PathDriveName + _parent.Name + @"\";
                    }
                    else
                    {
                        // Example: if the parent is named "Docs" and its path is "X:\", the
                        // child's path becomes "X:\Docs\".
                        _person.path = _parent.path + _parent.Name + @"\";
                    }
                }
            }
            // A node with children starts out Hidden and becomes Visible if at least one child has
            // ullSize zero and bStatus 2 or 3. A node with no children keeps whatever IsVisibility
            // it already had.
            int nCount1 = _person.Children.Count();
            if (nCount1 > 0) {
                _person.IsVisibility = Visibility.Hidden;
                for (int ntemp = 0; ntemp < nCount1; ntemp++)
                {
                    if (_person.Children[ntemp].ullSize == 0 && (_person.Children[ntemp].bStatus == 2 || _person.Children[ntemp].bStatus == 3))
                        _person.IsVisibility = Visibility.Visible;
                }
            }

            // Each new child runs this same constructor, so the whole subtree is built depth-first
            // before this constructor returns.
            _children = new ObservableCollection<PersonViewModel>(
                               (from child in _person.Children
                                select new PersonViewModel(child, this)).ToList<PersonViewModel>());
            _GrandChildren = _children;
            _child = new List<PersonViewModel>(_children);
        }
        /// <summary>
        /// Every read takes a fresh copy of the collection into _child, so SetIsChecked later works
        /// on the children as they stood at the last read.
        /// </summary>
        public ObservableCollection<PersonViewModel> Children
        {
            get

            {
                _child = new List<PersonViewModel>(_children);
                return _children;
            }
        }
        public string Name
        {
            get { return _person.Name; }
            // Raises PropertyChanged on every assignment, even when the value is the same. Count,
            // IsVisibility and most other setters raise it only when the value changes.
            set
            {
                _person.Name = value;
                OnPropertyChanged("Name");
            }
        }
        public int Count
        {
            get { return _person.Count; }
            set
            {
                if (value != _person.Count)
                {
                    _person.Count = value;
                    OnPropertyChanged("Count");
                }
            }
        }
        public DateTime ActualDate
        {
            get { return _person.ActualDate; }
            set
            {
                _person.ActualDate = value;
                OnPropertyChanged("ActualDate");
            }
        }
        public IntPtr CurrentAddress
        {
            get { return _person.CurrentAddress; }
            // Writes straight through without raising PropertyChanged, so a binding on this
            // property does not refresh.
            set
            {
                _person.CurrentAddress = value;
            }
        }
        public Visibility IsVisibility
        {
            get { return _person.IsVisibility; }
            set
            {
                if (value != _person.IsVisibility)
                {
                    _person.IsVisibility = value;
                    OnPropertyChanged("IsVisibility");
                }
            }
        }
        public string ModifiedDate
        {
            get
            {
                return _person.ModifiedDate;
            }
            set
            {
                if (value != _person.ModifiedDate)
                {
                    _person.ModifiedDate = value;
                    OnPropertyChanged("ModifiedDate");
                }
            }
        }
        /// <summary>
        /// Returns whatever Person.SystemIcon holds. The ListIcon getter overwrites that value on
        /// each of its reads.
        /// </summary>
        public ImageSource SystemIcon
        {
            get
            {
                return _person.SystemIcon;
            }

        }
        /// <summary>
        /// Creates a new icon on every read and stores it in Person.SystemIcon. The folder image is
        /// used only when ullSize is zero and bStatus is 2 or 3; every other item gets the icon
        /// that IconManager finds for its name.
        /// </summary>
        public ImageSource ListIcon
        {

            get
            {
                if (_person.ullSize == 0 && (_person.bStatus == 2 || _person.bStatus == 3))
                {
                    ImageSource path1 = new BitmapImage(
                   new Uri(Global.imagePath + @"//Folder_87x87.png"));
                    // Freeze makes the bitmap read-only, which in WPF lets it be used from threads
                    // other than the one that created it.
                    path1.Freeze();
                    _person.SystemIcon = path1;
                }
                else {
                    ImageSource path = IconManager.FindIconForFilename(_person.Name, false);
                    path.Freeze();
                    _person.SystemIcon = path;
                }

                return _person.SystemIcon ;
            }

        }

        public FontWeight Fontweight
        {
            get
            {
                return _person.Fontweight;
            }
            set
            {

                if (value != _person.Fontweight)
                {
                    _person.Fontweight = value;                    
                    OnPropertyChanged("Fontweight");
                }

            }
        }
        /// <summary>
        /// This property and the ones below it have no setter, so changes made to these Person
        /// fields never raise PropertyChanged.
        /// </summary>
        public UInt64 ullSize
        {
            get { return _person.ullSize; }
        }

        public IntPtr pNext
        {
            get { return _person.pNext; }
        }

        public IntPtr pChild
        {
            get { return _person.pChild; }
        }

        public IntPtr pParent
        {
            get { return _person.pParent; }
        }
        public UInt32 dwSelfNum
        {
            get { return _person.dwSelfNum; }
            set
            {
                if (value != _person.dwSelfNum)
                {
                    _person.dwSelfNum = value;
                    OnPropertyChanged("dwSelfNum");
                }
            }
        }
        public UInt32 dwParentNum
        {
            get { return _person.dwParentNum; }
        }

        public UInt16 wAT
        {
            get { return _person.wAT; }
        }

        public Byte bStatus
        {
            get { return _person.bStatus; }
        }

        public string path
        {
            get { return _person.path; }
            set
            {
                if (value != _person.path)
                {
                    _person.path = value;
                    OnPropertyChanged("path");
                }
            }
        }
        public int identity
        {
            get { return _person.identity; }
        }
        /// <summary>
        /// Expanding a node also expands all of its ancestors, and each node on the way up writes
        /// one log line.
        /// </summary>
        public bool IsExpanded
        {
            get { return _person.IsExpanded; }
            set
            {
                if (value != _person.IsExpanded)
                {
                    // Records only the first node whose expansion changes while
                    // Global.szNameExpanded is empty. Later nodes leave it as it is.
                    if (Global.szNameExpanded == "")
                        Global.szNameExpanded = _person.Name;
                    _person.IsExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                // Setting the parent's IsExpanded runs this same setter on the parent, so the
                // expansion climbs until it reaches a node that has no parent. Each log line has
                // the form "<time> | Exp: name|child count|ullSize|True".
                if (_person.IsExpanded == true && _parent != null)
                {
                    using (StreamWriter sw = new StreamWriter((Global.filePathNearExe + @"logfile.log"), true))
                    {
                        string szlogcond = "";
                        szlogcond = _person.Name;
                        szlogcond += "|" + _person.Children.Count.ToString();
                        szlogcond += "|" + _person.ullSize.ToString();
                        szlogcond += "|" + _person.IsExpanded.ToString();
                        sw.WriteLine(System.DateTime.Now.ToString() + " | Exp: " + szlogcond);
                    }
                    _parent.IsExpanded = true;
                }

            }
        }
        /// <summary>
        /// Needs a parent, because _parent is used without a null check.
        /// </summary>
        public void ExpandThread()
        {
            _parent.IsExpanded = true;
        }
        public Visibility Visibility
        {
            // Computed from the data on every read, and the result is written into the backing
            // field. A value that was set earlier is therefore replaced on the next read.
            get
            {
                if (_person.ullSize == 0 && (_person.bStatus == 2 || _person.bStatus == 3))
                {
                    return visibility = Visibility.Visible;
                }
                else
                {
                    return visibility = Visibility.Collapsed;
                }
            }

            // Compares against the last value read or set, so it raises the change only when the
            // new value differs from that.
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
        /// Builds the breadcrumb list in Global.CurrentItemPathList. CurrentItem is added first,
        /// then each ancestor going up from temp. The list is then reversed, so the outermost
        /// ancestor comes first and CurrentItem comes last. Any exception shows a message box and
        /// leaves the list partly built.
        /// </summary>
        public void SearchParent(PersonViewModel temp, Person CurrentItem)
        {
            try
            {
                Global.CurrentItemPathList = new List<PathPerson>();
                if (CurrentItem != null)
                {
                    PathPerson pathpersonitem1 = new PathPerson();
                    // Names longer than 9 characters are cut to their first 8 and followed by
                    // "...". "Documents", with 9 characters, is kept whole, while "Photographs"
                    // becomes "Photogra...".
                    if (CurrentItem.Name.Length > 9)
                    {
                        pathpersonitem1.Name = CurrentItem.Name.Remove(8) + "...";
                    }
                    else {
                        pathpersonitem1.Name = CurrentItem.Name;
                    }
                    pathpersonitem1.CurrentAddress = CurrentItem.CurrentAddress;
                    pathpersonitem1.dwSelfNum = CurrentItem.dwSelfNum;
                    Global.CurrentItemPathList.Add(pathpersonitem1);
                }
                while (temp != null)
                {
                    PathPerson pathpersonitem = new PathPerson();
                    if (temp.Name.Length > 9)
                    {
                        pathpersonitem.Name = temp.Name.Remove(8) + "...";
                    }
                    else {
                        pathpersonitem.Name = temp.Name;
                    }
                    // Only the ancestor entries get ScanName. The entry made for CurrentItem
                    // leaves it unset.
                    pathpersonitem.ScanName = "QuickScan";                    
                    pathpersonitem.CurrentAddress = temp.CurrentAddress;
                    pathpersonitem.dwSelfNum = temp.dwSelfNum;
                    temp = temp.Parent;
                    // Entries named "." are left out of the breadcrumb, but the walk carries on to
                    // their parents.
                    if (pathpersonitem.Name != ".")
                        Global.CurrentItemPathList.Add(pathpersonitem);
                }

                Global.CurrentItemPathList.Reverse();
                // The page's top path is updated only when at least one entry was collected.
                if (Global.CurrentItemPathList.Count > 0)
                    Global.TreePagexaml.UpdateTopPath(Global.CurrentItemPathList);
            }
            catch (Exception e)
            {
                MessageBox.Show("SearchParent");
            }

        }
        /// <summary>
        /// Selecting a node that has a parent does the following in order: writes a log line, fills
        /// the detail list from the node's children, switches the page to the quick scan list,
        /// rebuilds the breadcrumb, and nudges the tree column width.
        /// </summary>
        public bool IsSelected
        {
            get { return _person.IsSelected; }
            set
            {
                if (value != _person.IsSelected)
                {
                    _person.IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
                if (_person.IsSelected == true && _parent != null)
                {
                    using (StreamWriter sw = new StreamWriter((Global.filePathNearExe + @"logfile.log"), true))
                    {
                        string szlogcond = "";
                        szlogcond = _person.Name;
                        szlogcond += "|" + _person.Children.Count.ToString();
                        szlogcond += "|" + _person.ullSize.ToString();
                        sw.WriteLine(System.DateTime.Now.ToString() + " | Sel: " + szlogcond);
                    }
                    // The check list value is updated before the Quickref work when no preview
                    // window is open, and after it when one is open.
                    if (Global.Preview_Window == null)
                        Global.TreePagexaml.UpdateCheckListValue(_person.IsChecked);
                    #region Quickref
                    try
                    {
                        Global.TreePagexaml.Quickrefer(_person,_parent,_children);
                        string szType = _parent.Name;
                        string szName = _person.Name;
                        int nCount = _person.Children.Count;
                        // Cleared and then refilled with this node's direct children only.
                        // Grandchildren are not included.
                        Global.qs_nodeDetails.Clear();
                        if (nCount > 0)
                        {

                            for (int i = 0; i < nCount; i++)
                            {
                                if (_person.Children[i].ullSize == 0)
                                {
                                    // This writes to the real child Person objects, not only to
                                    // the copies, so the change is also seen by later selections
                                    // and by the view models of those children.
                                    _person.Children[i].FolderVisibilty = Visibility.Collapsed;
                                }
                                else
                                {
                                    _person.Children[i].FolderVisibilty = Visibility.Visible;
                                }
                                // Each copy is a new Person carrying only the listed fields. Its
                                // Children list starts empty and its Count is zero.
                                Global.qs_nodeDetails.Add(new Person
                                {
                                    Name = _person.Children[i].Name,
                                    wAT = _person.Children[i].wAT,
                                    path = _person.Children[i].path,
                                    fType = _person.Children[i].fType,
                                    ullSize = _person.Children[i].ullSize,
                                    SystemIcon = _person.Children[i].SystemIcon,
                                    IsChecked = _person.Children[i].IsChecked,
                                    dwSelfNum = _person.Children[i].dwSelfNum,
                                    identity = _person.Children[i].identity,
                                    IsVisibility = _person.Children[i].IsVisibility,
                                    ModifiedDate = _person.Children[i].ModifiedDate,
                                    ActualDate = _person.Children[i].ActualDate,
                                    CurrentAddress = _person.Children[i].CurrentAddress,
                                    FolderVisibilty = _person.Children[i].FolderVisibilty,
                                    bStatus = _person.Children[i].bStatus
                                });
                            }
                        }
                        // Exactly one of the three view flags is left on: the quick scan view.
                        Global.DriveView = false;
                        Global.DeepScanView = false;
                        Global.QuickScanView = true;
                        Global.TreePagexaml.ListViewQuickScanShow();
                        SearchParent(_parent, _person);
                        Global.TreePagexaml.ListviewPath.Visibility = Visibility.Visible;
                        GridLength gd;
                        // A column width of exactly 1 is first reset to 245. On the first
                        // selection of a node the width then goes to 244, on the next selection of
                        // the same node back to 245, and so on. The width therefore changes on
                        // every selection.
                        if (Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) == 1)
                        {
                            gd = new GridLength(245);
                            Global.TreePagexaml.TreeColumn.Width = gd;
                        }
                        if (!bWidenNext)
                        {
                            gd = new GridLength(Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) - 1);
                        }
                        else
                        {
                            gd = new GridLength(Convert.ToInt32(Global.TreePagexaml.TreeColumn.Width.Value) + 1);
                        }
                        bWidenNext = !bWidenNext;
                        Global.TreePagexaml.TreeColumn.Width = gd;


                        if (Global.Preview_Window != null)
                            Global.TreePagexaml.UpdateCheckListValue(_person.IsChecked);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("_person.IsSelected");
                    }
                   #endregion
                }
            }
        }

        /// <summary>
        /// Uses the folder image whenever the size is zero, whatever bStatus is. ListIcon also
        /// requires bStatus 2 or 3. The image here is not frozen.
        /// </summary>
        public ImageSource IconSelection(UInt64 tempullsize, string tempname)
        {
            ImageSource temppath  ;
            if (tempullsize == 0)
            {
                temppath = new BitmapImage(
               new Uri(Global.imagePath + @"//Folder_87x87.png"));
            }
            else
                temppath = IconManager.FindIconForFilename(tempname, false);

            return temppath;
        }
        /// <summary>
        /// Everything after SetIsChecked runs on every assignment, including the log line and the
        /// refresh of the totals and panels, even when SetIsChecked returned early because the
        /// value was unchanged.
        /// </summary>
        public Nullable<bool> IsChecked
        {
            get { return _person.IsChecked; }
            set
            {
                SetIsChecked(value, true, true);
                using (StreamWriter sw = new StreamWriter((Global.filePathNearExe + @"logfile.log"), true))
                {
                    string szlogcond = "";
                    szlogcond = _person.Name;
                    szlogcond += "|" + _person.Children.Count.ToString();
                    szlogcond += "|" + _person.ullSize.ToString();
                    szlogcond += "|" + _person.IsChecked.ToString();
                    sw.WriteLine(System.DateTime.Now.ToString() + " | Chk: " + szlogcond);
                }
                // SavingNodesList is a fresh list copy of the set's addresses, taken after this
                // node and its subtree have updated the set.
                Global.SavingNodesList = Global.SavingNodesHashSet.ToList();
                Global.TreePagexaml.SelectedFilesize();
                // The recover button and the selected-files panel follow SelectedFileCount. Both
                // are on when it is non-zero and both are off when it is zero.
                if (Scan.SelectedFileCount != 0)
                {
                    Global.TreeViewPageVisible = true;
                    Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = true;
                    Global.TreePagexaml.SelectedFilesPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    Global.TreeViewPageVisible = false;
                    Global.TreePagexaml.SelectedFilesPanel.Visibility = Visibility.Hidden;
                    Global.TreePagexaml.RecoverSaveOriginal.IsEnabled = false;
                }
                Global.TreePagexaml.DriveCheckBoxSecond();
                // The quick list is refreshed for items whose bStatus is not 0 or 1, or whenever a
                // preview window is open.
                if (!(_person.bStatus == 0 || _person.bStatus == 1) || Global.Preview_Window != null)
                    Global.TreePagexaml.QuickListviewUpdation();
                if (Global.DriveView)
                {
                    Global.TreePagexaml.DriveSelectionview();
                    Global.TreePagexaml.UpdateCheckListValue(Global.TreePagexaml.TreeViewD.DriveCheckBox.IsChecked);
                }
            }
        }

        /// <summary>
        /// Used when the AllFiles box is on. Items with bStatus 2 or 3 return true without any
        /// filter being applied. Any other item must pass the size filter and the date filter, and
        /// then the show flags: both on lets it through, only ShowExistingFiles needs bStatus 1,
        /// only ShowDeletedFiles needs bStatus 0, and neither on rejects it.
        /// </summary>
        public bool AllfilesChecked(Person person)
        {            
            bool bflag = true;
            if (!(person.bStatus == 2 || person.bStatus == 3))
            {
                bflag = PassesSizeFilter(person);
                bflag = PassesDateFilter(person, bflag);
            }
            if (person.bStatus == 2 || person.bStatus == 3)
                return true;
            else if (bflag)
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
        /// With no filter flags at all every item passes. Any exception inside, including a failing
        /// date parse, also lets the item pass.
        /// </summary>
        public bool FiltersCheck(Person person)
        {
            int FilterListCount = Global.FilterLists.Count();
            int FilterBoolCount = Global.FilterBoolValue.Count();
            try
            {
                if (FilterBoolCount > 0)
                {
                    string szName = person.Name;
                    // The extension comes from the lowercased name and includes the dot. A file
                    // named "A.JPG" gives ".jpg", which matches a filter entry "jpg" because
                    // Contains tests for a substring.
                    string extension = Path.GetExtension(szName.ToLower());
                    bool temp_isContained = false;
                    // The loop stops at the first enabled list that both matches the extension and
                    // passes the size and date filters. Disabled lists leave the result unchanged.
                    for (int i = 0; i < FilterListCount; i++)
                    {
                        if (Global.FilterBoolValue[i])
                        {
                            temp_isContained = Global.FilterLists[i].Any(x => extension.Contains(x));
                            if (temp_isContained)
                            {
                                temp_isContained = PassesSizeFilter(person);
                                temp_isContained = PassesDateFilter(person, temp_isContained);
                            }
                        }
                        if (temp_isContained)
                            break;
                    }
                    // After the extension test, the same rules as AllfilesChecked apply: bStatus 2
                    // and 3 pass outright, and other items must match the show flags.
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
        /// The preset boxes are tried in order: under 1 MB, under 100 MB, under 1 GB. Each is a
        /// strict less-than test, and the first one passed returns true at once. For example, a 50
        /// MB item with the 1 MB and 100 MB boxes checked fails the first test and returns true on
        /// the second. With no box checked at all, the method returns true.
        /// </summary>
        public bool PassesSizeFilter(Person person)
        {
            bool temp_isContained = true;
            if (Global.advancefiltertab.b_Onemb_checked)
            {
                if (person.ullSize < 1048576)
                {
                    return temp_isContained = true;
                }
                else
                    temp_isContained = false;
            }
            if (Global.advancefiltertab.b_HundrMb_checked)
            {
                if (person.ullSize < (1048576 * 100))
                {
                    return temp_isContained = true;
                }
                else
                    temp_isContained = false;
            }
            if (Global.advancefiltertab.b_OneGb_checked)
            {
                if (person.ullSize < (1048576 * 1024))
                {
                    return temp_isContained = true;
                }
                else
                    temp_isContained = false;
            }
            // Range bounds are inclusive. Combo index 0 means bytes, 1 KB, 2 MB and 3 GB, each
            // step a factor of 1024. Example: From 10 with index 1 gives 10240 bytes. A size box
            // that does not hold a whole non-negative number leaves the range out, so the preset
            // result stands.
            if (Global.advancefiltertab.b_Range_checked)
            {
                int FromSizeSelecttedIndex = Global.advancefiltertab.FromSize.SelectedIndex;
                int ToSizeSelecttedIndex = Global.advancefiltertab.ToSize.SelectedIndex;
                UInt64 From, To;
                if (!UInt64.TryParse(Global.advancefiltertab.SizeTextF.Text, out From) || !UInt64.TryParse(Global.advancefiltertab.SizeTextT.Text, out To))
                    return temp_isContained;
                UInt64 tempsize = person.ullSize;
                // The lower-bound test overwrites whatever the presets decided, so a match on the
                // range can let through an item that every checked preset rejected. A combo index
                // outside 0 to 3, such as -1 when nothing is selected, leaves the value as it was.
                switch (FromSizeSelecttedIndex)
                {
                    case 0:
                        if (tempsize >= From)
                        {
                            temp_isContained = true;
                        }                        
                        else
                            temp_isContained = false;
                        break;
                    case 1: // KB
                        if (tempsize >= (From * 1024))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                    case 2:// MB
                        if (tempsize >= (From * 1048576))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                    case 3://GB
                        if (tempsize >= (From * 1048576 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                }
                // The upper bound is checked only after the lower bound has passed. Failing it
                // gives false.
                if (temp_isContained)
                {
                    switch (ToSizeSelecttedIndex)
                    {
                        case 0:
                            if (tempsize <= To)
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                        case 1:
                            if (tempsize <= (To * 1024))
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                        case 2:
                            if (tempsize <= (To * 1048576))
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                        case 3:
                            if (tempsize <= (To * 1048576 * 1024))
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                    }
                }

            }
            return temp_isContained;
        }

        /// <summary>
        /// Does nothing unless the incoming result is already true. Each checked option is tried in
        /// the order Today, Yesterday, month, seven days, custom. The first one that matches
        /// returns true, and any that fails sets false. The dates are read from this view model's
        /// own item; SetIsChecked passes that same item as the argument.
        /// </summary>
        public bool PassesDateFilter(Person person, bool temp_isContained)
        {
            if (temp_isContained)
            {
                if (Global.advancefiltertab.b_Today_checked)
                {
                    // The '-' in a custom date format is a literal character, so this string
                    // comparison does not depend on the culture's date separator.
                    if (DateTime.Now.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;
                    }
                    else
                        temp_isContained = false;
                }
                if (Global.advancefiltertab.b_Yesterday_checked)
                {
                    // DateTime.Today is midnight of the current day, so Yesterday is midnight of
                    // the previous day. Formatting it drops the time, which leaves the comparison
                    // on the date alone.
                    DateTime Yesterday = DateTime.Today.AddDays(-1);
                    if (Yesterday.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;
                    }
                    else
                        temp_isContained = false;
                }
                // The month and seven-day windows run from midnight of the first day up to the
                // current time, both ends inclusive. ModifiedDate is stored as "dd-MM-yyyy" and
                // read in that form whatever the culture.
                if (Global.advancefiltertab.b_Onemnth_checked)
                {
                    DateTime Beforemnth = DateTime.Today.AddMonths(-1);
                    DateTime Today = DateTime.Now;
                    DateTime temp = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (temp <= Today && temp >= Beforemnth)
                    {
                        return temp_isContained = true;
                    }
                    else
                        temp_isContained = false;
                }
                if (Global.advancefiltertab.b_LastSvnDays_checked)
                {
                    // An item modified 20 days ago passes the one-month window but not this one.
                    // If both boxes are checked, the month test returns first.
                    DateTime WeekaBefore = DateTime.Today.AddDays(-7);
                    DateTime Today = DateTime.Now;
                    DateTime temp = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (temp <= Today && temp >= WeekaBefore)
                    {
                        return temp_isContained = true;
                    }
                    else
                        temp_isContained = false;
                }
                if (Global.advancefiltertab.b_CustomDays_checked)
                {
                    // The parsed date is midnight of its day, and both FromDays and ToDays are
                    // inclusive bounds.
                    DateTime tempdate = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (Global.advancefiltertab.FromDays <= tempdate && Global.advancefiltertab.ToDays >= tempdate)
                    {
                        return temp_isContained = true;
                    }
                    else
                        temp_isContained = false;
                }
            }
            return temp_isContained;

        }

        /// <summary>
        /// The central check routine. It filters the requested state, updates the selection
        /// counters, pushes the state down to the children and then asks the parent to recompute
        /// its own state. An unchanged value returns at once, before any of these steps, which also
        /// stops the recursion between parents and children.
        /// </summary>
        private void SetIsChecked(Nullable<bool> value, bool updateChildren, bool updateParent)
        {
            if (value == _person.IsChecked)
            {
                return;
            }
            // A request for true can be stored as false when the item fails the active filters. In
            // the search view it is stored as given. False and null are always stored as given.
            if (value == true)
            {
                if (Global.TreePagexaml.SearchView.Visibility == Visibility.Visible)
                {
                    _person.IsChecked = value;
                }
                else
                {
                    if (Global.TreePagexaml.AllFiles.IsChecked)
                    {
                        _person.IsChecked = AllfilesChecked(_person);
                    }
                    else
                    {
                        _person.IsChecked = FiltersCheck(_person);
                    }
                }
            }
            else
            {               
                _person.IsChecked = value;
            }

            if (_person.IsChecked == true)
            {
                // The address set prevents double counting. Checking a file with bStatus 0, a
                // non-zero address and ullSize 500 adds 1 to each count and 500 to the size, but
                // only if its address is not in the set yet. Unchecking it, or moving it to null,
                // takes them back off.
                if (!Global.SavingNodesHashSet.Contains(_person.CurrentAddress) && (_person.bStatus == 0 || _person.bStatus == 1))
                    if (_person.CurrentAddress != IntPtr.Zero)
                    {
                                Scan.SelectedFileCount += 1;
                                Scan.SelectedFileCounttoCore += 1;
                                Scan.SelectedFilesSize += _person.ullSize;
                                Global.SavingNodesHashSet.Add(_person.CurrentAddress);
                    }                
            }
            if (_person.IsChecked == false || _person.IsChecked == null)
            {
                if (Global.SavingNodesHashSet.Contains(_person.CurrentAddress) && (_person.bStatus == 0 || _person.bStatus == 1))
                    if (_person.CurrentAddress != IntPtr.Zero)
                    {
                                Scan.SelectedFileCount -= 1;
                                Scan.SelectedFileCounttoCore -= 1;
                                Scan.SelectedFilesSize -= _person.ullSize;
                                Global.SavingNodesHashSet.Remove(_person.CurrentAddress);
                    }
                    
            }
            // A null state is never pushed down. Each child is set with updateParent false, so the
            // parent is not recomputed once per child; it is recomputed a single time below.
            if (updateChildren && _person.IsChecked.HasValue)
            {
                for (int i = 0; i < _child.Count; i++)
                    _child[i].SetIsChecked(_person.IsChecked, true, false);
            }
            // Calls VerifyCheckState on the parent, which can change the parent and then its own
            // parent, up to the root.
            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Works out this node's state from its children: the common value if every child agrees,
        /// and null if they differ or if there are no children. For example, children that are true
        /// and false give null. The result is then set without being pushed down again, and
        /// continues upward to the parent.
        /// </summary>
        private void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }
        /// <summary>
        /// Returns every descendant of nodePar whose IsChecked is true, in depth-first pre-order.
        /// nodePar itself is not included.
        /// </summary>
        private IEnumerable<PersonViewModel> GetCheckedItems(Person nodePer, PersonViewModel nodePar)
        {
            List<PersonViewModel> list = new List<PersonViewModel>();
            ProcessNode(nodePer, list, nodePar);
            return list;
        }

        private void ProcessNode(Person node, List<PersonViewModel> checkedItems, PersonViewModel nodePar)
        {
            foreach (PersonViewModel n in nodePar.Children)
            {
                // GetValueOrDefault treats null as false, so nodes in the mixed state are skipped
                // while their descendants are still visited.
                if (n.IsChecked.GetValueOrDefault()) checkedItems.Add(n);
                ProcessNode(node, checkedItems, n);
            }
        }

        /// <summary>
        /// Case-insensitive substring test using the invariant culture. An empty or null text, or
        /// an empty or null name, gives false.
        /// </summary>
        public bool NameContainsText(string text)
        {
            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(Name))
                return false;
            return Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        public PersonViewModel Parent
        {
            get { return _parent; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
