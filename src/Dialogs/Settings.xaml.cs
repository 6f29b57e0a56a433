/*
 * Shows a tree of file-type signatures grouped into categories, lets the user tick which types are
 * selected, and saves those choices. SignatureAdding copies the global tagFTNList into settings
 * nodes, wraps them in a SettingsViewModel whose top-level children are categories, and binds that
 * to FileTypeTree. Two flat snapshot lists, indexed category by category over the first 12
 * categories, record the checked state at the last Apply and at the Apply before it.
 * ParentCheckStart compares the live tree against the first list to enable Apply, and Clear
 * restores the second. Apply copies the tree's checks back into tagFTNList by extension and writes
 * the config file through WriteSltDat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using static DalvoVel.Global;
using static DalvoVel.FileReading;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {

        /// <summary>
        /// Turns the flat Global.SettingsList into the tree that SignatureAdding passes to
        /// SettingsViewModel.
        /// </summary>
        public Database db = new Database();

        /// <summary>
        /// Root of the bound tree. Its ChildrenList holds the category nodes, each with file-type
        /// children, and the code below indexes categories 0 to 11, so there must be at least 12.
        /// </summary>
        public SettingsViewModel _settingsViewModel;

        private Invisible invi = new Invisible();
        /// <summary>
        /// Item acted on by CheckUncheck and RemoveFromList; it must be assigned before either
        /// runs.
        /// </summary>
        public SettingsViewModel _selectedItem;

        /// <summary>
        /// Checked state of every file-type child as of the last Apply, flattened category by
        /// category: all children of category 0, then those of category 1, and so on.
        /// ParentCheckStart compares against it and Apply overwrites it.
        /// </summary>
        private List<bool?> _appliedChecks = new List<bool?>();

        /// <summary>
        /// Checked state from before the latest Apply; Clear reverts to these values. Uses the same
        /// flat indexing as _appliedChecks.
        /// </summary>
        private List<bool?> _clearChecks = new List<bool?>();

        /// <summary>
        /// Scratch results of parentcheck and parentcheckStatus: whether any item is checked and
        /// whether all of them are.
        /// </summary>
        public bool oneItemChecked = false;

        public bool AllItemChecked = false;

        public bool? ISparentChek = false;

        public SettingsNode _selectedNode;
        /// <summary>
        /// nOldCount starts as the total number of signatures and afterwards holds the checked
        /// count from the last parentcheckStatus call; nNewCount is that call's fresh count.
        /// </summary>
        public int nOldCount = 0, nNewCount = 0;
        public CollectionView viewTemp;
        /// <summary>
        /// Builds the tree first. When no config file exists at sltWritePath yet, it raises Click
        /// on the Apply button so Apply's handler writes one from the loaded selections.
        /// ParentCheckStart runs last so the parent box and the Apply button reflect the loaded
        /// state.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            SignatureAdding();

            if (!System.IO.File.Exists(Global.sltWritePath)) //Add Config Value
                Apply.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            ParentCheckStart();
            
        }
        public void check()
        {
        }
        /// <summary>
        /// Sets the selected item's state and writes the config file at once, leaving the Apply
        /// snapshots untouched. _selectedItem must not be null.
        /// </summary>
        public void CheckUncheck(bool? tempcheck)
        {

            _selectedItem.IsChecked = tempcheck;

            WriteSltDat(Global.sltWritePath);
        }

        /// <summary>
        /// Only user-added types, those with FileUserType not 0, can be removed. The entry is
        /// removed from tagFTNList by Sno, then from the category node whose FileName equals the
        /// item's FileTitle. The snapshots are rebuilt afterwards because removing a child shifts
        /// the flat indexing.
        /// </summary>
        public void RemoveFromList()
        {
            if (_selectedItem == null) return;
            if (_selectedItem.FileUserType == 0) return;

            try
            {               
                // Single throws when no entry, or more than one, has this Sno. The catch logs the
                // message, and any removal already done stays done.
                tagFTNList.Remove(tagFTNList.Single(S => S.Sno == _selectedItem.Sno));
                var x = _settingsViewModel._childrenList.Single(X => X.FileName == _selectedItem.FileTitle);
                x._childrenList.Remove(x._childrenList.Single(S => S.Sno == _selectedItem.Sno)); //Filetype List                      
                FillSnapshots();
                WriteSltDat(Global.sltWritePath);
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "RemoveFromList_FileType");
            }
        }

        /// <summary>
        /// Maps the stored m_bIsSelected code to a tri-state check: 1 gives true, 2 gives null
        /// (partial), and any other value, such as 0 or 5, gives false.
        /// </summary>
        public bool? ConversionforCheckValue(int temp)
        {
            if (temp == 1)
                return (true);
            else if (temp == 2)
                return (null);
            else
                return (false);
        }

        /// <summary>
        /// Rebuilds Global.SettingsList from tagFTNList, one node per entry in the same order, and
        /// rebinds the tree. FileTitle holds the category name from FileCategory, which is how
        /// RemoveFromList later finds an item's category.
        /// </summary>
        public void SignatureAdding()
        {

            int CountValue = tagFTNList.Count();
            Global.SettingsList.Clear();
            for (int i = 0; i < CountValue; i++) //patterns checking
            {
                Global.SettingsList.Add(new SettingsNode
                {
                    FileCategory = tagFTNList[i].m_nCategory,
                    FileExtension = tagFTNList[i].m_szExtension,
                    FileFallsinCat = tagFTNList[i].m_blFallsInCat,
                    IsChecked = ConversionforCheckValue(tagFTNList[i].m_bIsSelected),
                    FileName = tagFTNList[i].m_szFileTypeDescription,
                    FileDescription = tagFTNList[i].m_szFileTypeDescription,
                    FileOffset = tagFTNList[i].m_nSigOffset,
                    FileScanner = tagFTNList[i].m_dwScanner,
                    FileSize = tagFTNList[i].m_ullFileSize_DFL,
                    FileTitle = FileCategory(tagFTNList[i].m_nCategory),
                    FileUserType = tagFTNList[i].m_bIsUserType,
                    IsCheck = false,
                    Sno = tagFTNList[i].Sno
                });
            }
            // nOldCount starts at the number of entries, not the number checked, and
            // parentcheckStatus compares its checked count against it.
            this.nOldCount = CountValue;
            _settingsViewModel = new SettingsViewModel(db.SettingsList(Global.SettingsList));

            FileTypeTree.ItemsSource = _settingsViewModel.ChildrenList;
            // The snapshots must be refilled whenever the tree is rebuilt so that their indexes
            // line up with the children.
            FillSnapshots();
        }

        /// <summary>
        /// Fills both snapshot lists from the tree as it stands, so they hold one entry per child.
        /// </summary>
        private void FillSnapshots()
        {
            _clearChecks.Clear();
            _appliedChecks.Clear();
            // Only categories 0 to 11 are walked. Categories past index 11 get no entries, and
            // fewer than 12 categories would throw.
            for (int j = 0; j < 12; j++)
            {
                for (int i = 0; i < _settingsViewModel.ChildrenList[j].ChildrenList.Count; i++)
                {
                    _clearChecks.Add(_settingsViewModel.ChildrenList[j].ChildrenList[i].IsChecked);
                    _appliedChecks.Add(_settingsViewModel.ChildrenList[j].ChildrenList[i].IsChecked);
                }
            }
        }

        /// <summary>
        /// Returns the name for a category number by scanning Catagories, or an empty string when
        /// nothing matches. Convert.ToInt32 throws OverflowException for a number outside the int
        /// range.
        /// </summary>
        public string FileCategory(long CatoegoryNo)
        {
            int CountValue = FileReading.Catagories.Count();

            string CatoegoryName = "";
            foreach (KeyValuePair<int, string> entry in FileReading.Catagories)
            {
             
                if (entry.Key == Convert.ToInt32(CatoegoryNo))
                {
                    CatoegoryName = entry.Value;
                }
            }
            return CatoegoryName;

        }

        /// <summary>
        /// ShowDialog blocks until the add dialog closes.
        /// </summary>
        private void AddFileType_Click(object sender, RoutedEventArgs e)
        {
            var w = new AddFileType();
            w.ShowDialog();
        }

        private void DeleteFileType_Click(object sender, RoutedEventArgs e)
        {
            RemoveFromList();
        }

        /// <summary>
        /// Restores each child from _clearChecks, the state before the latest Apply, walking in the
        /// same flat order. A null (partial) snapshot becomes false, because only true is copied as
        /// true.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            int j = 0;
            int o = 0;
            o = 0;
            for (int i = 0; i < 12; i++)
            {
                foreach (var child in _settingsViewModel.ChildrenList[i].ChildrenList)
                {
                    if (_clearChecks[o] == true) child.IsChecked = true;
                    else child.IsChecked = false;
                    o = o + 1;
                }
            }
        }

        /// <summary>
        /// Sets Global.Useredited and disables Apply until ParentCheckStart sees a new difference.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            Global.Useredited = true;
            var temp = new tagFTN();
            this.Apply.IsEnabled = false;
            int j = 0;
            int o = 0;
            o = 0;
            // First the old applied state moves into _clearChecks so Clear can return to it. This
            // order matters, since the next loop overwrites _appliedChecks.
            for (int i = 0; i < 12; i++)
            {
                for (int c = 0; c < _settingsViewModel.ChildrenList[i].ChildrenList.Count; c++)
                {
                    _clearChecks[o] = _appliedChecks[o];
                    o = o + 1;
                }
            }

            // Then each child's current state becomes the applied state and is pushed into
            // tagFTNList. Every entry whose extension equals the child's is set to 1 when the
            // child is checked and 0 otherwise, a null state included, so 2 is never written here.
            // If two children share an extension, the later one in the walk decides.
            for (int i = 0; i < 12; i++)
            {
                for (int r = 0; r < _settingsViewModel.ChildrenList[i].ChildrenList.Count; r++)
                {
                    _appliedChecks[j] = _settingsViewModel.ChildrenList[i].ChildrenList[r].IsChecked;
                    if (_settingsViewModel.ChildrenList[i].ChildrenList[r].IsChecked == true)
                    {
                        for (int c = 0; c < tagFTNList.Count; c++)
                        {
                            if (tagFTNList[c].m_szExtension == _settingsViewModel.ChildrenList[i].ChildrenList[r].FileExtension)
                            {
                                // The entry is read, changed and stored back at the same index.
                                temp = tagFTNList[c];
                                temp.m_bIsSelected = 1;
                                tagFTNList[c] = temp;
                            }
                        }
                    }
                    else
                    {
                        for (int c = 0; c < tagFTNList.Count; c++)
                        {
                            if (tagFTNList[c].m_szExtension == _settingsViewModel.ChildrenList[i].ChildrenList[r].FileExtension)
                            {
                                temp = tagFTNList[c];
                                temp.m_bIsSelected = 0;
                                tagFTNList[c] = temp;
                            }
                        }
                    }
                    j = j + 1;
                }
            }

            //Writing AppData file.
            FileReading.WriteSltDat(Global.sltWritePath);
        }

        private void searchbutton_Click(object sender, RoutedEventArgs e)
        {
            SettingSearchProcess();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus turns the text black and clears it, including any search already typed;
            // LostFocus turns it back to grey.
            SearchtextBox.Foreground=new BrushConverter().ConvertFrom("#000000") as SolidColorBrush;
            SearchtextBox.Text = "";
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same window and its state can be shown again.
            Hide();
        }

        /// <summary>
        /// The title bar's X takes the path of the dialog's own X while it is shown; a hidden
        /// dialog closes with the program.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsVisible) return;
            e.Cancel = true;
            Close_Click(sender, null);
        }

        public void uncheck()
        {
        }
        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles checkbox clicks bubbling up from the tree by inspecting e.OriginalSource.
        /// </summary>
        private void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {

            CheckBox clickedBox = e.OriginalSource as CheckBox;
            if (clickedBox != null && clickedBox.Name == "GridHeaderCheckBox")
            {

            }
            // A group box's DataContext is the CollectionViewGroup it heads, and every item in
            // that group takes the group box's state. IsChecked.Value throws when the box is
            // indeterminate, so this assumes the click left it true or false.
            if (clickedBox != null && clickedBox.Name == "CheckBoxGroup")
            {
                CollectionViewGroup collectionViewGroup = (CollectionViewGroup)clickedBox.DataContext;
                foreach (SettingsViewModel sa in collectionViewGroup.Items)
                {
                    sa.IsChecked = clickedBox.IsChecked.Value;
                }
            }
            else if (clickedBox != null && clickedBox.Tag != null && clickedBox.Tag.ToString() == "")
            {
                // An item box with an empty Tag: the group box inside its enclosing Expander is
                // recomputed from the group's items by parentcheck.
                Expander myExpander = FindParent<Expander>(clickedBox);
                CheckBox myGridHeaderCheckBox = myExpander.FindName("CheckBoxGroup") as CheckBox;
                CollectionViewGroup collectionViewGroup = (CollectionViewGroup)myExpander.DataContext;
                myGridHeaderCheckBox.IsChecked = parentcheck(collectionViewGroup);
            }

            // Apply is enabled when any child differs from its state at the last Apply, which
            // ParentCheckStart compares child by child.
            ParentCheckStart();
        }

        /// <summary>
        /// Lazily walks the visual tree depth first, yielding each matching node before its
        /// descendants. For example, if A has children B and C, B has child D, and all match, the
        /// order is B, D, C.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
      where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match in that depth-first order, or null when there is none.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
          where childItem : DependencyObject
        {
            foreach (childItem child in FindVisualChildren<childItem>(obj))
            {
                return child;
            }

            return null;
        }
        /// <summary>
        /// Tri-state summary of a group: true when every item is checked, null when only some are,
        /// and false when none are or the group is empty. A null item counts as unchecked, so items
        /// true and null give null. The results are also left in oneItemChecked and AllItemChecked.
        /// </summary>
        public bool? parentcheck(CollectionViewGroup TempGroup)
        {
            bool? hasValue = null;
            oneItemChecked = false;
            AllItemChecked = true;

            IEnumerable<SettingsViewModel> ss = TempGroup.Items.OfType<SettingsViewModel>();
            foreach (SettingsViewModel objView in ss)
            {
                if (objView.IsChecked == true)
                {
                    oneItemChecked = true;
                }
                else
                {
                    AllItemChecked = false;
                }
            }

            if (oneItemChecked && AllItemChecked)
            {
                hasValue = true;
            }
            else if (oneItemChecked && !AllItemChecked)
            {
                hasValue = null;
            }
            else
            {
                hasValue = false;
            }

            return hasValue;
        }
        /// <summary>
        /// Climbs visual parents, starting above the given object, and returns the nearest one of
        /// type T, or null at the root.
        /// </summary>
        private static T FindParent<T>(DependencyObject dependencyObject)
     where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(dependencyObject);
            if (parent == null) return null;

            var parentT = parent as T;
            return parentT ?? FindParent<T>(parent);
        }

        /// <summary>
        /// Sets only the category nodes, the top level of the tree.
        /// </summary>
        private void GridHeaderCheckBox_Checked(object sender, RoutedEventArgs e)
        {

            foreach (SettingsViewModel item in _settingsViewModel.ChildrenList)
            {
                item.IsChecked = true;
            }
        }

        private void GridHeaderCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

            foreach (SettingsViewModel item in _settingsViewModel.ChildrenList)
            {
                item.IsChecked = false;
            }
        }

        private void GridHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Applies the same tri-state rule as parentcheck to the category nodes and also counts the
        /// checked ones. Apply is enabled only when that count differs from nOldCount, which then
        /// takes the new count. For example, with nOldCount 5 and 3 checked, Apply is enabled and 3
        /// is stored; an immediate second call disables it.
        /// </summary>
        public bool? parentcheckStatus()
        {
            bool? hasValue = null;
            oneItemChecked = false;
            AllItemChecked = true;
            nNewCount = 0;
            foreach (SettingsViewModel objView in _settingsViewModel.ChildrenList)
            {
                if (objView.IsChecked == true)
                {
                    oneItemChecked = true; nNewCount += 1;
                }
                else
                {
                    AllItemChecked = false;
                }
            }

            if (oneItemChecked && AllItemChecked)
            {
                hasValue = true;
            }
            else if (oneItemChecked && !AllItemChecked)
            {
                hasValue = null;
            }
            else
            {
                hasValue = false;
            }

            if (nOldCount != nNewCount) { Apply.IsEnabled = true; nOldCount = nNewCount; }
            else Apply.IsEnabled = false;
            return hasValue;
        }

        private void checkBoxGroup_Click(object sender, RoutedEventArgs e)
        {

        }

        private void checkBoxGroup_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBoxGroup_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Enter runs the same search as the search button.
        /// </summary>
        private void SearchtextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SettingSearchProcess();
            }
        }


        public void SelectedItem()
        {
            int j = 0;
            for (int i = 0; i < 12; i++)
            {
                foreach (var child in _settingsViewModel.ChildrenList[i].ChildrenList)
                {
                    if (child.IsSelected)
                    {
                        j = j + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the parent box from the category nodes: any null node, or a mix of checked and
        /// unchecked, gives null; all checked gives true; none checked gives false. It then enables
        /// Apply at the first child whose state differs from _appliedChecks, walking in the same
        /// flat order; with no children, Apply keeps its state.
        /// </summary>
        public void ParentCheckStart()
        {
            int j = 0;
            int k = 0;
            foreach (var item in _settingsViewModel.ChildrenList)
            {

                if (item.IsChecked == true)
                {
                    j++;
                }
                if (item.IsChecked == null)
                {
                    k++;
                }
            }

            if (k > 0)
            {
                ParentCheckBox.IsChecked = null;
            }
            else
            {
                if (j == _settingsViewModel.ChildrenList.Count)
                {
                    ParentCheckBox.IsChecked = true;
                }
                else if (j == 0)
                {
                    ParentCheckBox.IsChecked = false;
                }
                else
                {
                    ParentCheckBox.IsChecked = null;
                }
            }

            int nCount = 0;
            for (int i = 0; i < 12; i++)
            {
                for (int c = 0; c < _settingsViewModel.ChildrenList[i].ChildrenList.Count; c++)
                {
                    // Example: if only the third child of category 0 differs, the first two
                    // children set Apply to false, and the third sets it to true and breaks out of
                    // the inner loop.
                    if (_appliedChecks[nCount] == _settingsViewModel.ChildrenList[i].ChildrenList[c].IsChecked)
                    {
                        Apply.IsEnabled = false;
                    }
                    else { Apply.IsEnabled = true; break; }
                    nCount = nCount + 1;
                }

                // Without this break, a later category would set Apply back to false.
                if (Apply.IsEnabled == true) break;
            }
        }


        /// <summary>
        /// Copies the root view model's state onto the parent box.
        /// </summary>
        public void ParentCheck()
        {
            if (_settingsViewModel != null)
                ParentCheckBox.IsChecked = _settingsViewModel.IsChecked;
        }

        /// <summary>
        /// Pushes the parent box's state to the root view model. This handler and the Unchecked one
        /// cover only true and false.
        /// </summary>
        private void ParentCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_settingsViewModel != null)
                _settingsViewModel.IsChecked = true;
        }

        private void ParentCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_settingsViewModel != null)
                _settingsViewModel.IsChecked = false;
        }

        private void SearchtextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Grey text marks the search box as unfocused.
            SearchtextBox.Foreground = new BrushConverter().ConvertFrom("#9c9c9c") as SolidColorBrush;
        }

        /// <summary>
        /// A click here or on the text block turns FileTypeText black.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileTypeText.Foreground = new BrushConverter().ConvertFrom("#000000") as SolidColorBrush;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileTypeText.Foreground = new BrushConverter().ConvertFrom("#000000") as SolidColorBrush;
        }

        /// <summary>
        /// Marks matches without clearing earlier ones. A category whose FileName contains the text
        /// is checked, expanded and selected, and its children are not checked one by one;
        /// otherwise each matching child is checked and selected and its category expanded.
        /// Contains is case-sensitive, so "JPG" does not match "jpg".
        /// </summary>
        private void SettingSearchProcess()
        {
            String s = "";
            s = SearchtextBox.Text;
            // Any "*" causes the first character to be dropped, expecting a leading wildcard, e.g.
            // "*jpg" becomes "jpg". An empty search (or a lone "*") would match every name, so it
            // changes nothing.
            if (s.Contains("*"))
            {

                s = s.Substring(1);
            }
            if (s == "") return;
            foreach (SettingsViewModel item in _settingsViewModel.ChildrenList)
            {

                if (item.FileName.Contains(s))
                {
                    item.IsChecked = true;
                    item.IsExpanded = true;
                    item.IsSelected = true;
                }
                else
                {
                    int c = item.ChildrenList.Count();
                    for (int i = 0; i < c; i++)
                    {
                        if (item.ChildrenList[i].FileName.Contains(s))
                        {
                            item.IsExpanded = true;
                            item.ChildrenList[i].IsChecked = true;
                            item.ChildrenList[i].IsSelected = true;
                        }
                    }
                }
            }
        }
    }


}
