/*
 * Wraps scan-result nodes for a WPF tree of search results. Each SearchViewModel reads and writes
 * the fields of one SearchNodes object, and when it is constructed it builds child view models for
 * that node's ChildrenDeep entries. Check-box changes go to the tree page's quick-scan or
 * deep-scan check handler, chosen by the node's identity. A double-click or the submit command
 * either hands the node to the tree page for navigation or opens a modal preview window. While
 * that window is open, selecting another node redraws the same window for the new file.
 * FamilyTreeSearchViewModelList holds the root as a one-item collection for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;

namespace DalvoVel
{
    public class SearchViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Child view models, filled once by the constructor from the node's ChildrenDeep;
        /// ChildrenList returns this same collection.
        /// </summary>
        public ObservableCollection<SearchViewModel> _ChildrenDeepList;
        /// <summary>
        /// Set by the private constructor while it builds children; it is null for a root made
        /// through the public constructor.
        /// </summary>
        private readonly SearchViewModel _parent;
        /// <summary>
        /// The wrapped node: the properties below read from or write to it, so two view models over
        /// one node see the same state.
        /// </summary>
        public SearchNodes _SearchNodes;

        
        public System.Windows.Media.ImageSource TempSysIcon = null;

       
        /// <summary>
        /// A null (indeterminate) value is only stored and announced. True or false also resets the
        /// tree page's seearchnodechild flag and passes this node to a check handler, given the
        /// children of the first root of the matching tree, so that tree must hold at least one
        /// root.
        /// </summary>
        public Nullable<bool> IsChecked 
        {
            get 
            {
                return _SearchNodes.IsChecked; 
            }
            set
            {
                _SearchNodes.IsChecked = value;
                NotifyPropertyChanged("IsChecked");
                if (_SearchNodes.IsChecked == true)
                {
                   
                    
                    Global.TreePagexaml.seearchnodechild = false;

                    // Identity 1 sends the node to the quick-scan tree's handler; any other value
                    // goes to the deep-scan tree's handler.
                    if (_SearchNodes.identity == 1)
                    {
                        Global.TreePagexaml.CheckBoxForQuickscan(Global.TreePagexaml._familyTree._quickscan[0]._children,_SearchNodes);
                    }
                    else
                    {
                        Global.TreePagexaml.CheckBoxForDeepscan(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, _SearchNodes);
                    }
                    
                   
                    
                }
                else if (_SearchNodes.IsChecked == false)
                {


                    
                    Global.TreePagexaml.seearchnodechild = false;
                    {
                        if (_SearchNodes.identity == 1)
                        {
                            Global.TreePagexaml.CheckBoxForQuickscan(Global.TreePagexaml._familyTree._quickscan[0]._children, _SearchNodes);
                        }
                        else
                        {
                            Global.TreePagexaml.CheckBoxForDeepscan(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, _SearchNodes);
                        }
                       
                        
                    }
                }
               
                
            }
        }

        /// <summary>
        /// Notifies only on a real change, but the preview step below runs on every set, because
        /// the stored flag equals value afterwards either way. When the node is selected and a
        /// preview has been launched, the open Global.Preview_Window is reused to show this file,
        /// and any exception in that work is logged, not rethrown.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _SearchNodes.IsSelected;
            }
            set
            {
                if (value != _SearchNodes.IsSelected)
                {
                    _SearchNodes.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                if (value == _SearchNodes.IsSelected)
                {
                    try
                    {
                        if (this._SearchNodes.IsSelected && Global.PreviewLaunched)
                        {
                            // Both scan-specific preview flags are cleared before the window is
                            // redrawn, as LaunchPreviewer also does.
                            Global.DS_PreviewLaunched = false;
                            Global.QS_PreviewLaunched = false;

                            Global.Preview_Window.CurrentFileName.Content = _SearchNodes.Name;
                            {
                                bool test = false;
                                // The name is lower-cased before its extension is taken. A filter
                                // entry matches when it occurs anywhere inside the extension, not
                                // only when the two are equal.
                                var extension = System.IO.Path.GetExtension(_SearchNodes.Name.ToLower());


                                // Images are tried first; .arw is kept out of this branch even
                                // when an image filter matches it, so it falls through to the
                                // later checks.
                                if (Global.ImagesFilterSupported.Any(x => extension.Contains(x)) && extension != ".arw")
                                {
                                    test = true;
                                    Global.TreePagexaml.StartFilePreview("Images", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                }
                                else if (_SearchNodes.ullSize <= 31457280 && ((test = Global.VideoFilter.Any(x => extension.Contains(x))) || Global.AudioFilter.Any(x => extension.Contains(x))))
                                {
                                    // Reached for video or audio of at most 31457280 bytes (30 ×
                                    // 1024 × 1024, 30 MiB). For example, a 25 MiB file whose
                                    // extension matches a video filter previews here, while a 40
                                    // MiB one goes on to the later checks.
                                    Global.TreePagexaml.StartFilePreview("Media", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                }
                                else if ((test = Global.DocumentFilter.Any(x => extension.Contains(x))) && !extension.Equals(".dbf"))
                                {
                                    // Document-filter matches other than .dbf are split by
                                    // extension: Word-type, PowerPoint and spreadsheet types go to
                                    // the OfficeFiles previewer, .pdf goes to PDF, and the rest go
                                    // to Documents.
                                    if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                                    {

                                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                    }
                                    else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                                    {
                                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                       

                                    }
                                    else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                                    {
                                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                       

                                    }
                                    else if (extension.Equals(".pdf"))
                                    {
                                        Global.TreePagexaml.StartFilePreview("PDF", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);

                                    }
                                    else
                                    {
                                        Global.TreePagexaml.StartFilePreview("Documents", extension, _SearchNodes.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                                    }
                                }
                                else
                                {
                                    // Fallback for files that no previewer takes: playback is
                                    // stopped if the media panel is showing, then every panel is
                                    // hidden before one notice is chosen.
                                    if (Global.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                                    {
                                        // Raising Click on the stop button runs its handler as if
                                        // the user had pressed it.
                                        Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                                    }

                                    Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;

                                    // Media at or above 20971520 bytes (20 MiB) gets the too-large
                                    // notice. An exact match here also passes the Contains test
                                    // above, so such a file of 30 MiB or less would already have
                                    // gone to the Media branch; in practice this notice covers
                                    // media over 30 MiB.
                                    if (_SearchNodes.ullSize >= 20971520 && ((test = Global.VideoFilter.Any(x => x == extension)) || Global.AudioFilter.Any(x => x == extension)))
                                    {
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Visible;

                                    }
                                    else
                                    {
                                        // Every other file gets the generic unsupported notice.
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        

                                    }
                                    // The notice shows this file's icon, name, size, modified date
                                    // and type, as LaunchPreviewer fills it.
                                    Global.Preview_Window.UnsupImage.Source = ListImage(_SearchNodes.ullSize, _SearchNodes.Name);
                                    Global.Preview_Window.UnsupName.Content = _SearchNodes.Name;
                                    Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_SearchNodes.ullSize, 2);
                                    Global.Preview_Window.UnsupDM.Content = _SearchNodes.ModifiedDate;
                                    Global.Preview_Window.UnsupType.Content = FType;
                                    


                                }

                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // The method name is logged together with the message and line, so the log
                        // shows which handler failed.
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsSelected");
                    }
                }
            }
        }

        public string Name
        {
            get
            {
                return _SearchNodes.Name; 
            }
        }



        public IntPtr CurrentAddress
        {
            get
            {
                return _SearchNodes.CurrentAddress;
            }
        }
        /// <summary>
        /// Shares the node's SystemIcon with ListIconTemp and raises its change notification under
        /// the name ListIconTemp.
        /// </summary>
        public System.Windows.Media.ImageSource ListIconTempS
        {
            get
            {
                return _SearchNodes.SystemIcon;
            }
            set
            {
                if (value != _SearchNodes.SystemIcon)
                {
                    _SearchNodes.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");

                }
            }
        }
        public uint SelfNum
        {
            get
            {
                return _SearchNodes.dwSelfNum;
            }
        }

        /// <summary>
        /// Returns an empty string for a zero-size node with bStatus 2 or 3, the statuses
        /// DoubleClickMethod opens in the tree. Any other node, including a zero-size file, is
        /// formatted by Scan.SizeSuffix.
        /// </summary>
        public string Size
        {
            get
            {
                long sizeInBytes = (long)_SearchNodes.ullSize;
                if (_SearchNodes.ullSize == 0 && (_SearchNodes.bStatus == 2 || _SearchNodes.bStatus == 3))
                    return "";
                else
                    return Scan.SizeSuffix(sizeInBytes, 2);
            }
        }

        public ushort DateModified
        {
            get
            {
                return _SearchNodes.wAT;
            }
        }

        public DateTime ActualDate
        {
            get
            {
                return _SearchNodes.ActualDate;

            }
        }

        /// <summary>
        /// For status 0 or 1, returns the extension without its dot, keeping the name's case:
        /// "Report.PDF" gives "PDF", and a name with no extension gives "Folder". Every other
        /// status gives "Folder".
        /// </summary>
        public string FType
        {
            get
            {
                var ext = "";
                if (_SearchNodes.bStatus == 0 || _SearchNodes.bStatus == 1)  
                {
                    ext = System.IO.Path.GetExtension(_SearchNodes.Name);
                    if (ext != "")
                        ext = ext.Remove(0, 1);
                    else
                        ext = "Folder";
                    
                }
                else
                {
                    
                    ext = "Folder";
                }
                return ext;
            }
        }

        public string Path
        {
            get
            {
                return _SearchNodes.path;
            }
        }
        public string ModifiedDate
        {
            get
            {
                return _SearchNodes.ModifiedDate;
            }
        }
        public System.Windows.Media.ImageSource ListIconTemp
        {
            get
            {
                return _SearchNodes.SystemIcon;
            }
            set
            {
                if (value != _SearchNodes.SystemIcon)
                {
                    _SearchNodes.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");

                }
            }
        }

        /// <summary>
        /// A zero size is treated as a folder and gets the bundled folder image; any other size
        /// gets the icon IconManager finds for the name. Either image is frozen, which makes the
        /// WPF image read-only and usable from other threads.
        /// </summary>
        public System.Windows.Media.ImageSource ListImage(ulong TullSize, string Tname)
        {
            System.Windows.Media.ImageSource source = null;

            if (TullSize == 0)
            {

                source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                source.Freeze();
            }
            else
            {
                source = IconManager.FindIconForFilename(Tname, false);
                source.Freeze();
            }

            return source;
        }
        
        public ObservableCollection<SearchViewModel> ChildrenList
        {
            get { return _ChildrenDeepList; }
        }

        /// <summary>
        /// Public entry point for the root. The private overload recurses into every descendant
        /// during construction, so a whole result tree is wrapped at once.
        /// </summary>
        public SearchViewModel(SearchNodes SearchNodes)
            : this(SearchNodes, null)
        {

        }

        private SearchViewModel(SearchNodes SearchNodes, SearchViewModel parent)
        {
            _SearchNodes = SearchNodes;
            _parent = parent;
            // This is a new collection built from ChildrenDeep at this moment, so nodes added to
            // ChildrenDeep later do not show up in it.
            _ChildrenDeepList = new ObservableCollection<SearchViewModel>(_SearchNodes.ChildrenDeep.Select(child => new SearchViewModel(child, this)
                ).ToList());
        }

        /// <summary>
        /// Has the event-handler signature so it can be attached to a collection's
        /// CollectionChanged event; it re-raises ChildrenList so bindings read it again.
        /// </summary>
        public void ChildrenList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ChildrenList");
        }
       
        /// <summary>
        /// A set bSkipDoubleClick swallows exactly one double-click and is then cleared. Otherwise,
        /// a node with bStatus 2 or 3 sets DoubleClickedSearch and is handed to the tree page's
        /// quick-scan or deep-scan double-click handler, chosen by identity as in IsChecked. Every
        /// other node opens the previewer.
        /// </summary>
        public void DoubleClickMethod()
        {
            if (Global.bSkipDoubleClick)
            {
                Global.bSkipDoubleClick = false;
                return;
            }
            else
            {
                if (_SearchNodes.bStatus == 2 || _SearchNodes.bStatus == 3)
                {
                    
                    
                    Global.TreePagexaml.seearchnodechild = false;

                    if (_SearchNodes.identity == 1)
                    {
                        Global.DoubleClickedSearch = true;
                        Global.TreePagexaml.IsDoubleClickFromQuickScanNode(Global.TreePagexaml._familyTree._quickscan[0]._children, _SearchNodes);
                    }
                    else
                    {
                        Global.DoubleClickedSearch = true;
                        Global.TreePagexaml.IsDoubleClickFromDeepScanNode(Global.TreePagexaml._familyTreeDeepSCan._roots[0].ChildrenDeep, _SearchNodes);
                    }
                }
                else
                {
                    LaunchPreviewer(_SearchNodes);
                }
            }
        }

            /// <summary>
            /// Routes the file by extension the same way IsSelected does, except that a media match
            /// here needs an exactly equal extension. For files with no previewer it fills the
            /// notice, then asks the tree page to update for the node's address and opens the
            /// window modally. Any exception is logged and the preview is marked closed.
            /// </summary>
            public void LaunchPreviewer(SearchNodes _person)
        {
            try
            {
                // Set before the window exists, so from here on IsSelected redraws this window
                // instead of ignoring selections.
                Global.PreviewLaunched = true;
                Global.DS_PreviewLaunched = false;
                Global.QS_PreviewLaunched = false;
                // A new window is created on every launch, and Global.Preview_Window points at it;
                // IsSelected writes into this window afterwards.
                Global.Preview_Window = new DalvoVel.Dialogs.Previewer();
                Global.Preview_Window.Owner = Global.mainWindow;
                // The loading animation is shown at once, and the fallback branch below hides it
                // again.
                Global.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                bool test = false;
                var extension = System.IO.Path.GetExtension(_person.Name.ToLower());


                if (Global.ImagesFilterSupported.Any(x => extension.Contains(x)) && extension != ".arw")
                {
                    test = true;
                    Global.TreePagexaml.StartFilePreview("Images", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                }
                else if (_person.ullSize <= 31457280 && ((test = Global.VideoFilter.Any(x => extension == x)) || Global.AudioFilter.Any(x => extension == x)))
                {
                    Global.TreePagexaml.StartFilePreview("Media", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                }
                else if ((test = Global.DocumentFilter.Any(x => extension.Contains(x))) && !extension.Equals(".dbf"))
                {
                    if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                    {
                        //Document Type
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                    }
                    else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                    {
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);

                    }
                    else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                    {
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);

                    }
                    else if (extension.Equals(".pdf"))
                    {
                        Global.TreePagexaml.StartFilePreview("PDF", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);


                    }
                    else
                    {
                        Global.TreePagexaml.StartFilePreview("Documents", extension, _person.CurrentAddress, _SearchNodes.Name, _SearchNodes.ullSize);
                    }
                }
                else
                {
                    if (Global.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                    {
                        Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }

                    Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                    Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                    Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                    Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                    Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                    Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;

                    if (_person.ullSize >= 20971520 && ((test = Global.VideoFilter.Any(x => x == extension)) || Global.AudioFilter.Any(x => x == extension)))
                    {
                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                       
                    }

                    Global.Preview_Window.UnsupImage.Source = ListImage(_person.ullSize, _person.Name);
                    Global.Preview_Window.UnsupName.Content = _person.Name;
                    Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_person.ullSize, 2);
                    Global.Preview_Window.UnsupDM.Content = _person.ModifiedDate;


                    // Same type-label rule as FType, applied to the node that was passed in.
                    if (_person.bStatus == 0 || _person.bStatus == 1)
                    {
                        extension = System.IO.Path.GetExtension(_person.Name);
                        if (extension != "")
                            extension = extension.Remove(0, 1);
                        else
                            extension = "Folder";
                    }
                    else
                    {

                        extension = "Folder";
                    }
                    Global.Preview_Window.UnsupType.Content = extension;
                }
                Global.Preview_Window.CurrentFileName.Content = _person.Name;
                // Must run before ShowDialog, because ShowDialog does not return until the window
                // is closed.
                Global.TreePagexaml.PreviewUpdate(_person.CurrentAddress);
                
					Global.Preview_Window.ShowDialog();
			}
            catch (Exception e)
            {
                // The preview did not open, so later selections must not be routed to it.
                Global.PreviewLaunched = false;
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "LaunchPreviewer");
            }
        }

        public void Submit()
        {
            DoubleClickMethod();
        }
        #region SubmitCommand
        private ICommand _SubmitCommand;
        /// <summary>
        /// Created on first read and reused after that; running it ignores the parameter and calls
        /// Submit, which takes the double-click path.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                if (_SubmitCommand == null)
                {
                    _SubmitCommand = new RelayCommand(param => Submit());
                }
                return _SubmitCommand;
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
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
    /// Puts the root into a one-item collection, so a tree control bound to QuickScanList shows the
    /// root itself as its top item.
    /// </summary>
    public class FamilyTreeSearchViewModelList
    {
        private readonly ObservableCollection<SearchViewModel> _quickscanList;
        private readonly SearchViewModel _rootSearchNodes;

        public FamilyTreeSearchViewModelList(SearchNodes rootSearchNodes)
        {
            // Building the root view model also builds view models for all of its descendants.
            _rootSearchNodes = new SearchViewModel(rootSearchNodes);
            _quickscanList = new ObservableCollection<SearchViewModel>(new SearchViewModel[] { _rootSearchNodes });
            
        }

        public ObservableCollection<SearchViewModel> QuickScanList
        {
            get { return _quickscanList; }
        }
    }
} 
