/*
 * Builds the file-type settings tree. SettingsNode holds one entry's data and its child entries,
 * SettingsViewModel wraps each node for WPF binding, and SettingsModel puts the root view model
 * into a one-item collection. Check boxes are tri-state: checking a node pushes the value down to
 * every descendant, and each parent then recomputes itself as checked, unchecked or indeterminate
 * from its children. Selection and check changes call back into Global.settingsWindow, which
 * records the selected node and item and refreshes its own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace DalvoVel
{
    public class SettingsNode
    {
        public string FileExtension
        {
            get;
            set;
        }
        public string FileDescription
        {
            get;
            set;
        }
        public int FileOffset
        {
            get;
            set;
        }
        public int FileCategory
        {
            get;
            set;
        }
        public ulong FileSize
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
        public uint FileScanner
        {
            get;
            set;
        }
        public int FileUserType
        {
            get;
            set;
        }
        public int FileFallsinCat
        {
            get;
            set;
        }
        public int FileIsSelected
        {
            get;
            set;
        }
        public string FileTitle
        {
            get;
            set;
        }
        public Nullable<bool> IsChecked
        {
            get;
            set;
        }
        public Nullable<bool> IsCheck
        {
            get;
            set;
        }
        public int Sno
        {
            get;
            set;
        }
        public System.Windows.Media.ImageSource SystemIcon
        {
            get;
            set;
        }
        public bool IsExpanded
        {
            get;
            set;
        }
        /// <summary>
        /// Starts empty, so Children is never null; the view model builds its children from this
        /// list once, in its constructor.
        /// </summary>
        public List<SettingsNode> _children = new List<SettingsNode>();
        public List<SettingsNode> Children
        { get { return _children; } }
        public bool IsSelected = false;
    }
    
    public class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Bindable child view models, created once by the constructor.
        /// </summary>
        public ObservableCollection<SettingsViewModel> _childrenList;

        /// <summary>
        /// A plain-list copy of _childrenList that SetIsChecked walks. Both the constructor and
        /// each read of ChildrenList refresh it, so children added to the observable collection are
        /// included only after ChildrenList is read again.
        /// </summary>
        public List<SettingsViewModel> _child { get; private set; }

        private readonly SettingsViewModel _parent;
        public SettingsNode _person;

        /// <summary>
        /// Adds the extension in brackets when one is set: the name "JPEG Image" with the extension
        /// "jpg" reads as "JPEG Image (jpg)". A null extension gives the bare name.
        /// </summary>
        public string FileName
        {
            get
            {
                if (_person.FileExtension == null)
                {
                    return _person.FileName;
                }
                else
                    return _person.FileName + " (" + _person.FileExtension + ")";
            }
            // Stores the name without the bracketed extension; the getter adds the extension again
            // on the next read.
            set
            {
                _person.FileName = value;
                NotifyPropertyChanged("FileName");
            }
        }
        public string FileDescription
        {
            get
            {

                return _person.FileDescription;
            }
            set
            {
                _person.FileDescription = value;
                NotifyPropertyChanged("FileDescription");
            }
        }
        /// <summary>
        /// Expanding a node also sets IsExpanded on its parent, which repeats the step upward, so
        /// every ancestor up to the root opens. Collapsing does not affect the parent.
        /// </summary>
        public bool IsExpanded
        {
            get { return _person.IsExpanded; }
            set
            {
                if (value != _person.IsExpanded)
                {
                    _person.IsExpanded = value;

                    NotifyPropertyChanged("IsExpanded");
                }

                if (_person.IsExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Loads and freezes a new image on every read and stores it on the node: the folder image
        /// for entries without an extension, and the generic all-files image otherwise.
        /// </summary>
        public System.Windows.Media.ImageSource SystemIcon
        {
            get
            {
                if (_person.FileExtension == null)
                {
                    System.Windows.Media.ImageSource source = new BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                    source.Freeze();

                    _person.SystemIcon = source;
                }
                else
                {
                    System.Windows.Media.ImageSource source = new BitmapImage(new Uri(Global.imagePath + "//All Files.png"));
                    source.Freeze();

                    _person.SystemIcon = source;
                }

                return _person.SystemIcon;
            }
        }
        public Nullable<bool> IsChecked
        {
            get
            {
                return _person.IsChecked;
            }
            set
            {


                SetIsChecked(value, true, true);

            }
        }

        /// <summary>
        /// The early return on an unchanged value ends the recursion. Children are updated with
        /// updateParent false, so they do not call back up, and the parent is then recomputed once.
        /// PropertyChanged and the settings window's ParentCheckStart run for every node whose
        /// value actually changed.
        /// </summary>
        private void SetIsChecked(Nullable<bool> value, bool updateChildren, bool updateParent)
        {
            if (value == _person.IsChecked)
                return;

            _person.IsChecked = value;

            // Null (indeterminate) is never pushed down, so the children keep the mixed states it
            // was derived from.
            if (updateChildren && _person.IsChecked.HasValue)
                _child.ForEach(c => c.SetIsChecked(_person.IsChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.NotifyPropertyChanged("IsChecked");
            if (Global.settingsWindow != null)
                Global.settingsWindow.ParentCheckStart();
        }

        /// <summary>
        /// Takes the first child's state and drops to null at the first child that differs. For
        /// example, with three unchecked children, checking one of them leaves the parent null, and
        /// checking all three makes the parent true.
        /// </summary>
        void VerifyCheckState()
        {
            bool? state = null;
            bool first = false;
            foreach (SettingsViewModel _child in this.ChildrenList)
            {
                bool? current = _child.IsChecked;
                if (!first)
                {
                    state = current;
                    first = true;
                }
                if (state != current)
                {
                    state = null;
                    break;
                }

            }
            // updateChildren is false so recomputing this node does not overwrite the children it
            // was derived from; updateParent is true so the change keeps moving up toward the
            // root.
            SetIsChecked(state, false, true);
        }

        /// <summary>
        /// Records both the raw node and its view model on the settings window, so the window can
        /// act on the current selection.
        /// </summary>
        public void ReferenceOFSelectedNode(SettingsNode person, SettingsViewModel selectedItem)
        {
            Global.settingsWindow._selectedNode = person;
            Global.settingsWindow._selectedItem = selectedItem;

        }
        /// <summary>
        /// On a real change, records this node as the settings window's selection and raises
        /// IsSelected. While the node is selected, the window's delete button is enabled according
        /// to FileUserType. SelectedItem on the window runs on every set.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _person.IsSelected;
            }

            set
            {
                if (value != _person.IsSelected)
                {
                    _person.IsSelected = value;

                    this.ReferenceOFSelectedNode(_person, this);
                    NotifyPropertyChanged("IsSelected");
                }
                if (value == _person.IsSelected)
                {
                }
                if(_person.IsSelected)
                {
                    // FileUserType 0 disables the delete button; any other value enables it.
                    if (_person.FileUserType == 0)
                        Global.settingsWindow.DeleteFileType.IsEnabled = false;
                    else
                        Global.settingsWindow.DeleteFileType.IsEnabled = true;
                }
                if (Global.settingsWindow != null)
                    Global.settingsWindow.SelectedItem();
            }
        }
        public string FileExtension
        {
            get
            {
                return _person.FileExtension;
            }
        }
        public int Sno
        {
            get
            {
                return _person.Sno;
            }
        }
        public int FileOffset
        {
            get
            {
                return _person.FileOffset;
            }
        }
        public int FileCategory
        {
            get
            {
                return _person.FileCategory;
            }
        }
        public ulong FileSize
        {
            get
            {
                return _person.FileSize;
            }
        }
        public uint FileScanner
        {
            get
            {
                return _person.FileScanner;
            }
        }
        public int FileUserType
        {
            get
            {
                return _person.FileUserType;
            }
        }
        public int FileFallsinCat
        {
            get
            {
                return _person.FileFallsinCat;
            }
        }
        public int FileIsSelected
        {
            get
            {
                return _person.FileIsSelected;
            }
        }
        public string FileTitle
        {
            get
            {
                return _person.FileTitle;
            }
        }
        /// <summary>
        /// Reading this property also refreshes the _child copy, so the list that SetIsChecked
        /// walks matches the collection as it is now.
        /// </summary>
        public ObservableCollection<SettingsViewModel> ChildrenList
        {
            get
            {
                List<SettingsViewModel> chil = new List<SettingsViewModel>(_childrenList);
                _child = chil;
                return _childrenList;

            }
        }

        public SettingsViewModel(SettingsNode person)
            : this(person, null)
        {

        }
        /// <summary>
        /// Recursively wraps every child node during construction, passing this node as the parent
        /// that VerifyCheckState and IsExpanded report to.
        /// </summary>
        private SettingsViewModel(SettingsNode person, SettingsViewModel parent)
        {
            this._person = person;
            this._parent = parent;
            this._childrenList = new ObservableCollection<SettingsViewModel>(this._person.Children.Select
            (child => new SettingsViewModel(child, this)).ToList());

            List<SettingsViewModel> chil = new List<SettingsViewModel>(_childrenList);
            _child = chil;
        }
        public void ChildrenList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ChildrenList");
        }
        public void DoubleClickMethod()
        {

        }

        public void Submit()
        {

        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
    /// <summary>
    /// Builds the whole view-model tree from the root node and exposes the root as the only item of
    /// SettingsNodeList for a tree control to bind to.
    /// </summary>
    public class SettingsModel
    {
        private readonly ObservableCollection<SettingsViewModel> _settingsNodeList;
        private readonly SettingsViewModel _rootPerson;

        public SettingsModel(SettingsNode rootPerson)
        {
            _rootPerson = new SettingsViewModel(rootPerson);
            _settingsNodeList = new ObservableCollection<SettingsViewModel>(new SettingsViewModel[] { _rootPerson });
        }

        public ObservableCollection<SettingsViewModel> SettingsNodeList
        {
            get { return _settingsNodeList; }
        }
    }
}
