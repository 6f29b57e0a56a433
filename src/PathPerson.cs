/*
 * PathPerson is a plain data node holding a name, size, sector, pointer-sized and numeric fields,
 * and a list of child nodes. PathViewModel wraps one PathPerson for WPF binding and, at
 * construction, recursively builds a matching tree of view models from Children. Its setters write
 * through to the wrapped PathPerson and raise PropertyChanged only when the value changes.
 * Selecting a view model searches the tree page's quick-scan or deep-scan tree through
 * Global.TreePagexaml, using this node's name, dwSelfNum and CurrentAddress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalvoVel
{
    /// <summary>
    /// Raises no change notifications, so a value written directly here is not seen by a bound view
    /// until it is set through PathViewModel.
    /// </summary>
    public class PathPerson
    {
        public IntPtr selfaddress;

        #region Variables
        public string Name;
        public string ScanName;
        /// <summary>
        /// Children returns this same list. PathViewModel reads it only in its constructor, so
        /// nodes added later do not appear in an already built ChildrenList.
        /// </summary>
        public List<PathPerson> _children = new List<PathPerson>();

        public List<PathPerson> _GrandChildren = new List<PathPerson>();
        public List<PathPerson> Children
        {
            get
            {
                return _children;
            }
        }
        public List<PathPerson> GrandChildren
        {
            get
            {
                return _GrandChildren;
            }
        }
        public ulong ullSector
        {
            get;
            set;
        }
        public ulong ullSize
        {
            get;
            set;
        }
        public bool? IsChecked
        {
            get;
            set;
        }
        public Visibility IsVisibility
        {
            get;
            set;
        }
        public string fType
        {
            get;
            set;
        }
        public string path
        {
            get;
            set;
        }
        public ImageSource ListIconTemp
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as raw IntPtr values; nothing in this class dereferences them.
        /// </summary>
        public IntPtr pNext
        {
            get;
            set;
        }
        public IntPtr pChild
        {
            get;
            set;
        }
        public IntPtr pParent
        {
            get;
            set;
        }
        public uint dwID
        {
            get;
            set;
        }
        public uint dwSelfNum
        {
            get;
            set;
        }
        public uint dwParentNum
        {
            get;
            set;
        }
        public IntPtr pwcName
        {
            get;
            set;
        }
        public IntPtr CurrentAddress
        {
            get;
            set;
        }

        public ushort wCT
        {
            get;
            set;
        }
        public ushort wAT
        {
            get;
            set;
        }
        public byte bStatus
        {
            get;
            set;
        }
        public byte bMarked
        {
            get;
            set;
        }
        public byte bNameLength
        {
            get;
            set;
        }
        /// <summary>
        /// Plain fields that back PathViewModel.IsSelected, so the selection state lives on the
        /// data node and survives rebuilding the view model.
        /// </summary>
        public bool IsSelected = false;
        public bool IsExpanded = false;
        public ImageSource SystemIcon { get; set; }
        public int identity { get; set; }
        public int Count = 0;
        public string ModifiedDate
        {
            get;
            set;
        }
        public DateTime ActualDate
        {
            get;
            set;
        }
        public Visibility FolderVisibilty
        {
            get;
            set;
        }
        public FontWeight Fontweight
        {
            get;
            set;
        }
        #endregion
    }
    /// <summary>
    /// Binding wrapper around one PathPerson, with a link to its parent view model and its own
    /// child view models.
    /// </summary>
    public class PathViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<PathViewModel> _childrenList;
        readonly PathViewModel _parent;
        public PathPerson _PathPerson;
        public ImageSource TempSysIcon;
        ICommand _SubmitCommand;
        DeepScanNodes topPath;

        public bool IsSelected
        {
            get { return _PathPerson.IsSelected; }
            set
            {
                // PropertyChanged is raised only on an actual change, and a failure in a handler
                // is caught here.
                if (value != _PathPerson.IsSelected)
                {
                    try
                    {
                        _PathPerson.IsSelected = value;
                        NotifyPropertyChanged("IsSelected");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("");
                    }
                }
                // Runs on every call while the node is selected, even if the value did not change,
                // so setting true again repeats the search.
                if (_PathPerson.IsSelected == true)
                {
                    try
                    {
                        Global.TopPathValue = true;
                        // ScanName picks the tree to search: "QuickScan" searches the first
                        // quick-scan root's _children with a Person probe, and "DeepScan" searches
                        // the first deep root's _ChildrenDeep with a DeepScanNodes probe. Any
                        // other value only sets TopPathValue.
                        if (_PathPerson.ScanName == "QuickScan")
                        {
                            // GnodeDetails and GotNode are reset before each search. The probe
                            // receives only Name, dwSelfNum and CurrentAddress, and its other
                            // fields keep their defaults.
                            Global.GnodeDetails.Clear();
                            Person tempNode = new Person();
                            tempNode.Name = _PathPerson.Name;
                            tempNode.dwSelfNum = _PathPerson.dwSelfNum;
                            tempNode.CurrentAddress = _PathPerson.CurrentAddress;
                            Global.TreePagexaml.GotNode = false;
                            // Indexing [0] throws on an empty root collection, and the catch below
                            // then shows a message box.
                            Global.TreePagexaml.IsselectedFromIndex(Global.TreePagexaml._familyTree._quickscan[0]._children, tempNode);
                        }
                        else if (_PathPerson.ScanName == "DeepScan")
                        {
                            Global.GnodeDetails.Clear();
                            DeepScanNodes tempNode = new DeepScanNodes();
                            tempNode.Name = _PathPerson.Name;
                            tempNode.dwSelfNum = _PathPerson.dwSelfNum;
                            tempNode.CurrentAddress = _PathPerson.CurrentAddress;
                            Global.TreePagexaml.GotNode = false;
                            Global.TreePagexaml.IsselectedFromIndexDeep(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, tempNode);
                        }
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show("_PathPerson.IsSelected");
                    }
                }
            }
        }
        public string Name
        {
            get { return _PathPerson.Name; }
            set
            {
                if (value != _PathPerson.Name)
                {
                    _PathPerson.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public Visibility IsVisibility
        {
            get { return _PathPerson.IsVisibility; }
            set
            {
                if (value != _PathPerson.IsVisibility)
                {
                    _PathPerson.IsVisibility = value;
                    NotifyPropertyChanged("IsVisibility");
                }
            }
        }
        public string ScanName
        {
            get { return _PathPerson.ScanName; }
            set
            {
                if (value != _PathPerson.ScanName)
                {
                    _PathPerson.ScanName = value;
                    NotifyPropertyChanged("ScanName");
                }
            }
        }
        /// <summary>
        /// Read-only pass-throughs with no notification; they change only when the wrapped
        /// PathPerson does.
        /// </summary>
        public IntPtr CurrentAddress
        {
            get { return _PathPerson.CurrentAddress; }
        }
        public uint SelfNum
        {
            get { return _PathPerson.dwSelfNum; }
        }
        public string Path
        {
            get { return _PathPerson.path; }
        }

        public PathViewModel(PathPerson PathPerson) : this(PathPerson, null)
        { }

        public ObservableCollection<PathViewModel> ChildrenList
        {
            get { return _childrenList; }
        }

        /// <summary>
        /// Builds the subtree eagerly: each child PathPerson gets a view model whose parent is this
        /// one, down to the leaves. The public constructor passes a null parent for the root.
        /// </summary>
        private PathViewModel(PathPerson PathPerson, PathViewModel parent)
        {
            _PathPerson = PathPerson;
            _parent = parent;
            _childrenList = new ObservableCollection<PathViewModel>(
                (from child in _PathPerson.Children
                 select new PathViewModel(child, this))
                .ToList<PathViewModel>());
        }

        /// <summary>
        /// Raises a ChildrenList change for whichever collection this handler is attached to.
        /// </summary>
        public void ChildrenList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ChildrenList");
        }

        public void DoubleClickMethod()
        {
            ulong SubBytes = _PathPerson.ullSize;
        }

        /// <summary>
        /// The RelayCommand is created on first access and the same instance is returned
        /// afterwards.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                if (_SubmitCommand == null)
                {

                    _SubmitCommand = new RelayCommand(param => Submit(), null);
                }
                return _SubmitCommand;

            }
        }

        public void Submit()
        {
        }
        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so it is checked before raising.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
