/*
 * Wraps each scanned Person record in a bindable ViewModel that the tree and list views display,
 * and routes user actions on an entry to the shared Global page and preview window. The private
 * constructor wraps the whole child hierarchy at once, so one public construction over a root, as
 * FamilyTreeViewModelList does, yields a ViewModel for every descendant. Getters read straight
 * from the wrapped Person, and setters write back to it and raise PropertyChanged. IsVisibility
 * combines the extension, size, date and deleted/existing switches held in Global to show or hide
 * a row, while selecting or double-clicking an entry drives the previewer. RelayCommand lets a
 * binding run the double-click path through SubmitCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using DalvoVel.Dialogs;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.Eventing.Reader;

namespace DalvoVel
{
    /// <summary>
    /// Keeps no copy of the Person's data: each getter reads the wrapped Person when called, so a
    /// change made to the Person elsewhere shows on the next read, but only the setters here raise
    /// PropertyChanged.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Filled by the constructor with one ViewModel per child of the Person; only assignment
        /// through ChildrenList raises a change notice.
        /// </summary>
        public ObservableCollection<ViewModel> _childrenList;
        /// <summary>
        /// Set by the private constructor for child entries; it is null for a root built through
        /// the public constructor.
        /// </summary>
        private readonly ViewModel _parent;
        /// <summary>
        /// The record that every property reads and writes; it is assigned once, in the
        /// constructor.
        /// </summary>
        public Person _person;
        public ImageSource TempSysIcon;
        #region Commands

        /// <summary>
        /// Built lazily by SubmitCommand on first read and reused on every later read.
        /// </summary>
        private ICommand _SubmitCommand;
        #endregion
        /// <summary>
        /// Nullable so a checkbox can show a mixed third state; the value lives on the Person.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return _person.IsChecked;
            }
            set
            {
               
                // The Person is updated before the scan below, so QuickScanCheckBox is handed a
                // Person that already carries the new state.
                _person.IsChecked = value;
                NotifyPropertyChanged("IsChecked");
                // Convert.ToBoolean of a null bool? returns false, and null is also not equal to
                // false, so a null value skips both branches and no rescan runs; true and false
                // each reset GotNode and rerun QuickScanCheckBox over q_ChildrenDeep with this
                // Person.
                if (Convert.ToBoolean(_person.IsChecked))
                {
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.QuickScanCheckBox(Global.TreePagexaml.q_ChildrenDeep, _person);                    
                }
                else if (_person.IsChecked == false)
                {
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.QuickScanCheckBox(Global.TreePagexaml.q_ChildrenDeep, _person);                                       
                }
                // Looks up the check-all box inside the header column's template by name; FindName
                // returns null when the template holds no element of that name.
                System.Windows.Controls.CheckBox cbox_allfiles = (CheckBox)Global.TreePagexaml.HeaderNameGridView.Template.FindName("CheckallName", Global.TreePagexaml.HeaderNameGridView);
                // Copies the check state of the first deep child's parent onto the header box,
                // writing only when the two differ; q_ChildrenDeep must hold at least one entry
                // here or the [0] index throws.
                if (cbox_allfiles.IsChecked != Global.TreePagexaml.q_ChildrenDeep[0].Parent.IsChecked)
                cbox_allfiles.IsChecked = Global.TreePagexaml.q_ChildrenDeep[0].Parent.IsChecked;
            }
        }
        /// <summary>
        /// Setting this does more than store the flag: it refreshes the quick preview pane and,
        /// while the preview window is open, shows the newly selected item in that window.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _person.IsSelected;
            }

            set
            {
                // The Person is written and PropertyChanged raised only when the value actually
                // changes.
                if (value != _person.IsSelected)
                {
                    _person.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                if (value == _person.IsSelected)
                {
                    // The cached deep-scan preview nodes are dropped first; the quick preview is
                    // then refreshed only when the preview pane is on and no preview window is
                    // open.
                    Global.TreePagexaml._PreviewDeepscanNodes = null;
                    if(!Global.PreviewLaunched && Global.PreviewView)
                     Global.TreePagexaml.PreviewUpdateQuick(_person);
                }

                // With the preview window open, the selection retargets that window instead of
                // opening a new one, using the same routing as LaunchPreviewer with one
                // difference: media are previewed here only up to 20971520 bytes, against 31457280
                // there.
                if (_person.IsSelected == true && Global.PreviewLaunched)
                {
                    try
                    {
                        Global.DS_PreviewLaunched = false;
                        Global.QS_PreviewLaunched = true;
                        Global.Preview_Window.CurrentFileName.Content = _person.Name;
                        bool bool_t = false;
                        // The name is lowercased before the extension is taken, so ".JPG" and
                        // ".jpg" hit the same filters; GetExtension gives an empty string for a
                        // name with no dot.
                        string ext1 = System.IO.Path.GetExtension(_person.Name.ToLower());
                        // Because = binds looser than &&, bool_t receives the whole test; image
                        // filters use Contains, so any entry that is a substring of the extension
                        // matches, and .arw is held out even when it matches and falls through to
                        // the later tests.
                        if (bool_t = Global.ImagesFilterSupported.Any(x => ext1.Contains(x)) && ext1 != ".arw")                        
                        {
                            Global.TreePagexaml.StartFilePreview("Images", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                        }
                        else if (_person.ullSize <= 20971520 && (bool_t = Global.VideoFilter.Any(x => ext1 == x) || Global.AudioFilter.Any(x => ext1 == x)))
                        {
                            // Reached only for files of at most 20971520 bytes (20 × 1024 × 1024)
                            // whose extension equals a video or audio filter entry exactly; larger
                            // media fall through to the later branches.
                            Global.TreePagexaml.StartFilePreview("Media", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                        }
                        else if(bool_t = Global.DocumentFilter.Any(x => ext1.Contains(x)) && !ext1.Equals(".dbf"))
                        {
                            // Word, PowerPoint and spreadsheet extensions all use the one
                            // "OfficeFiles" handler with the extension passed along; .pdf has its
                            // own handler, and any other document-filter match except .dbf goes to
                            // "Documents".
                            if (ext1.Equals(".doc") || ext1.Equals(".docx") || ext1.Equals(".rtf"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                            }
                            else if (ext1.Equals(".ppt") || ext1.Equals(".pptx"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                            }
                            else if (ext1.Equals(".xls") || ext1.Equals(".xlsx") || ext1.Equals(".csv"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                            }
                            else if (ext1.Equals(".pdf"))
                            {
                                Global.TreePagexaml.StartFilePreview("PDF", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                            }
                            else
                            {
                                Global.TreePagexaml.StartFilePreview("Documents", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                            }
                        }
                        else
                        {
                            // No handler matched: any playing media is stopped by raising the Stop
                            // button's Click, then every preview panel is collapsed so that only
                            // the fallback panel chosen below shows.
                            if(Global.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                            {
                                Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;
                            // A media extension reaches this point only above 20971520 bytes,
                            // since smaller media took the branch above, so this test gives those
                            // files the too-large panel and every other file the unsupported
                            // panel.
                            if (_person.ullSize >= 20971520 && (bool_t = Global.VideoFilter.Any(x => ext1 == x) || Global.AudioFilter.Any(x => ext1 == x)))
                            {
                                Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                                Global.Preview_Window.TooLargePreview.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                                Global.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;
                            }

                            // Fills the fallback panel with icon, name, formatted size, modified
                            // date and type; ListImage loads the icon on the UI thread and returns
                            // it ready to use.
                            Global.Preview_Window.UnsupImage.Source = ListImage(_person.ullSize, _person.Name);
                            Global.Preview_Window.UnsupName.Content = _person.Name;
                            Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_person.ullSize, 2);
                            Global.Preview_Window.UnsupDM.Content = _person.ModifiedDate;
                            // The extension is read again from the name as stored, so the type
                            // keeps its original case minus the dot, e.g. "Report.PDF" shows
                            // "PDF"; a name without an extension is labelled "Folder".
                            ext1 = System.IO.Path.GetExtension(_person.Name);
                            if (ext1 != "")
                                ext1 = ext1.Remove(0, 1);
                            else
                                ext1 = "Folder";
                            Global.Preview_Window.UnsupType.Content = ext1;
                        }
                    }
                    catch (Exception ex) { }
                }
            }
        }

        /// <summary>
        /// Writes the Person and notifies only when the new name differs from the current one.
        /// </summary>
        public string Name
        {
            get
            {
                return _person.Name;
            }
            set
            {
                if (value != _person.Name)
                {
                    _person.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public IntPtr CurrentAddress
        {
            get
            {
                return _person.CurrentAddress;
            }
        }

        public uint SelfNum
        {
            get
            {
                return _person.dwSelfNum;
            }
        }
        public Visibility FolderVisibilty
        {
            get
            {
                return _person.FolderVisibilty;
            }
        }
        /// <summary>
        /// Formatted through Scan.SizeSuffix with two decimals.
        /// </summary>
        public string Size
        {
            get
            {
                long num = (long)_person.ullSize;
                // A zero size on a folder entry (status 2 or 3) shows blank instead of a formatted
                // zero, while a zero-byte file still shows its size; the single & evaluates both
                // sides but gives the same result here as &&.
                if (_person.ullSize == 0 & (_person.bStatus == 2 || _person.bStatus == 3))
                    return "";
                else
                return Scan.SizeSuffix(num, 2);
            }
        }

        public string ModifiedDate
        {
            get
            {
                return _person.ModifiedDate;
            }
        }

        public DateTime ActualDate
        {
            get
            {
                return _person.ActualDate;
            }
        }

        /// <summary>
        /// Files (status 0 or 1) show their extension without the dot, e.g. "photo.jpeg" gives
        /// "jpeg"; a file with no extension gives an empty string, and any other status gives
        /// "Folder".
        /// </summary>
        public string Type
        {
            get
            {
                string _type = "";
                if (_person.bStatus == 0 || _person.bStatus == 1)
                {
                    _type = System.IO.Path.GetExtension(_person.Name);
                    // A length above one means at least one character follows the dot.
                    if (_type.Length > 1)
                        if (_type != "" || _type != null)
                            _type = _type.Remove(0, 1);
                }
                else
                {
                    _type = "Folder";
                }
                return _type;
            }
        }

        public byte Status
        {
            get
            {
                return _person.bStatus;
            }
        }
        public string Path
        {
            get
            {
                return _person.path;
            }
        }
        /// <summary>
        /// Decides whether a row shows: with AllFiles ticked and no date or size filter on, every
        /// row shows; with such a filter on, files go through AllfilesChecked and other entries
        /// stay visible; with AllFiles unticked, FiltersCheck adds the extension test.
        /// </summary>
        public Visibility IsVisibility
        {
            get
            {
               
                if (Global.TreePagexaml.AllFiles.IsChecked)
                {
                    
                    if (!Global.bDateOrSizeFilterOn)
                        return Visibility.Visible;
                    else
                    {
                        if (_person.bStatus == 0 || _person.bStatus == 1)
                            return AllfilesChecked(_person);
                        else
                            return Visibility.Visible;
                    }
                }
                else
                {
                        return FiltersCheck(_person);
                }
            }
        }

        /// <summary>
        /// Same rules as FiltersCheck without the extension test. Size must be tested before date,
        /// because PassesDateFilter returns a failed size result untouched.
        /// </summary>
        public Visibility AllfilesChecked(Person person)
        {
            // Starts as passing so that, with no size option ticked, the size and date checks
            // leave the file accepted.
            bool temp_isContained = true;
            temp_isContained = PassesSizeFilter(person);
            temp_isContained = PassesDateFilter(person, temp_isContained);
            // Entries of status 2 or 3 are shown whatever the filters decided, even though the
            // filter result was computed first.
            if (person.bStatus == 2 || person.bStatus == 3)
                return Visibility.Visible;
            else if (temp_isContained)
            { 
                // Among files that pass, the two switches decide: both on shows every status,
                // existing only shows status 1, deleted only shows status 0, and neither shows
                // nothing.
                if (Global.ShowDeletedFiles && Global.ShowExistingFiles)
                {
                    return Visibility.Visible;
                }
                else if (!Global.ShowDeletedFiles && Global.ShowExistingFiles)
                {
                    if (person.bStatus == 1)
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                else if (Global.ShowDeletedFiles && !Global.ShowExistingFiles)
                {
                    if (person.bStatus == 0)
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                else
                    return Visibility.Collapsed;
            }
            else
                return Visibility.Collapsed;
        }

        /// <summary>
        /// Shows a file only if its extension matches at least one enabled category in
        /// Global.FilterLists and it passes the size and date filters, then applies the same
        /// deleted/existing switches as AllfilesChecked; with FilterBoolValue empty, or on any
        /// exception, the row is visible.
        /// </summary>
        public Visibility FiltersCheck(Person person)
        {
            // The loop counts over FilterLists but indexes FilterBoolValue with the same index, so
            // FilterBoolValue must be at least as long as FilterLists and kept in step with it.
            int count = Global.FilterLists.Count();
            int Boolcount = Global.FilterBoolValue.Count();
            try
            {
                if (Boolcount > 0)
                {
                    string sTempWord = person.Name;
                    string extd = System.IO.Path.GetExtension(sTempWord.ToLower());
                    bool temp_isContained = false;
                    // Stops at the first enabled category that matches the extension and passes
                    // size and date, e.g. with [.jpg, .png] and [.pdf] both enabled, "a.PDF"
                    // lowercases to ".pdf", misses the first list and matches the second; a
                    // category that matches but fails size or date leaves the flag false and the
                    // loop goes on.
                    for (int i = 0; i < count; i++)
                    {
                        if (Global.FilterBoolValue[i] == true)
                        {
                            // Contains checks whether each entry is a substring of the extension,
                            // so an entry ".doc" also accepts ".docx".
                            temp_isContained = Global.FilterLists[i].Any(x => extd.Contains(x));
                            if (temp_isContained)
                            {
                                temp_isContained = PassesSizeFilter(person);
                                temp_isContained = PassesDateFilter(person, temp_isContained);
                            }
                        }
                        if (temp_isContained)
                            break;
                    }
                    // Entries of status 2 or 3 stay visible whatever the filter outcome.
                    if (person.bStatus == 2 || person.bStatus == 3)
                        return Visibility.Visible;
                    else if (temp_isContained == true)
                    {
                        if (Global.ShowDeletedFiles && Global.ShowExistingFiles)
                        {
                            return Visibility.Visible;
                        }
                        else if (!Global.ShowDeletedFiles && Global.ShowExistingFiles)
                        {
                            if (person.bStatus == 1)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        }
                        else if (Global.ShowDeletedFiles && !Global.ShowExistingFiles)
                        {
                            if (person.bStatus == 0)
                                return Visibility.Visible;
                            else
                                return Visibility.Collapsed;
                        }
                        else
                            return Visibility.Collapsed;
                    }
                    else
                        return Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
            catch (Exception ex) { return Visibility.Visible;}
        }

        /// <summary>
        /// Tries the size presets in order and returns true at the first ticked preset the file is
        /// under; a ticked preset it exceeds sets false but lets a later preset or the range still
        /// accept it, e.g. with 1 MB and 100 MB ticked, a 5 MB file fails the first and passes the
        /// second. A ticked range with both boxes parsed replaces any preset result with its own
        /// test.
        /// </summary>
        public bool PassesSizeFilter(Person person)
        {
            bool temp_isContained = true;
            if (Global.advancefiltertab.b_Onemb_checked)
            {
                // 1048576 is 1024 × 1024 bytes, and the test is strict, so a file of exactly that
                // size fails this preset.
                if (person.ullSize < 1048576)
                {
                    return temp_isContained = true;
                }
                temp_isContained = false;
            }
            if (Global.advancefiltertab.b_HundrMb_checked)
            {
                if (person.ullSize < 104857600)
                {
                    return temp_isContained = true;
                }
                temp_isContained = false;
            }
            if (Global.advancefiltertab.b_OneGb_checked)
            {
                if (person.ullSize < 1073741824)
                {
                    return temp_isContained = true;
                }
                temp_isContained = false;
            }
            if (Global.advancefiltertab.b_Range_checked)
            {
                // Each unit index picks a multiplier for its bound: 0 is bytes, 1 is ×1024, 2 is
                // ×1024², 3 is ×1024³; an index outside 0 to 3 matches no case and leaves the
                // result from before that bound unchanged.
                int from = Global.advancefiltertab.FromSize.SelectedIndex;
                int to = Global.advancefiltertab.ToSize.SelectedIndex;
                // A box left empty or not holding a whole number leaves the range out, so the
                // preset result stands.
                UInt64 TempFrom, TempTo;
                if (!UInt64.TryParse(Global.advancefiltertab.SizeTextF.Text, out TempFrom) || !UInt64.TryParse(Global.advancefiltertab.SizeTextT.Text, out TempTo))
                    return temp_isContained;
                UInt64 TempLength = person.ullSize;


                // Both ends are inclusive, e.g. From "2" and To "10" both at index 2: a 5 MB file
                // of 5242880 bytes is at least 2097152 and at most 10485760, so it passes.
                switch (from)
                {
                    case 0:
                        if (TempLength >= TempFrom)
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                    case 1:
                        if (TempLength >= (TempFrom * 1024))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                    case 2:
                        if (TempLength >= (TempFrom * 1024 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;

                    case 3:
                        if (TempLength >= (TempFrom * 1024 * 1024 * 1024))
                        {
                            temp_isContained = true;
                        }
                        else
                            temp_isContained = false;
                        break;
                }
                // The upper bound is tested only once the lower bound has passed.
                if (temp_isContained)
                {
                    switch (to)
                    {
                        case 0:
                            if (TempLength <= TempTo)
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                        case 1:
                            if (TempLength <= (TempTo * 1024))
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;
                        case 2:
                            if (TempLength <= (TempTo * 1024 * 1024))
                            {
                                return temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                            break;

                        case 3:
                            if (TempLength <= (TempTo * 1024 * 1024 * 1024))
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
        /// Runs only when the size test passed, and a false input comes back unchanged; like the
        /// size presets, the first ticked date option the modified date falls in returns true,
        /// while a ticked option it misses sets false for a later option to overturn.
        /// </summary>
        public bool PassesDateFilter(Person person, bool temp_isContained)
        {
            if (temp_isContained)
            {

                if (Global.advancefiltertab.b_Today_checked)
                {
                    // Today and Yesterday compare strings, so ModifiedDate must match "dd-MM-yyyy"
                    // exactly, with zero-padded day and month and dashes as separators.
                    if (DateTime.Now.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;
                    }
                    temp_isContained = false;
                }
                if (Global.advancefiltertab.b_Yesterday_checked)
                {
                    var yesterday = DateTime.Today.AddDays(-1);
                    if (yesterday.ToString("dd-MM-yyyy") == _person.ModifiedDate)
                    {
                        return temp_isContained = true;
                    }
                    temp_isContained = false;
                }
                if (Global.advancefiltertab.b_Onemnth_checked)
                {
                    // The window runs from midnight one month back up to the current moment, both
                    // ends inclusive, so the whole first day counts. ModifiedDate is stored as
                    // "dd-MM-yyyy" and read in that form whatever the culture.
                    DateTime Lmonth = DateTime.Today.AddMonths(-1);
                    DateTime Todaytime = DateTime.Now;

                    // ParseExact throws a FormatException when ModifiedDate is not in this form,
                    // and this method does not catch it.
                    DateTime TempModifiedDate = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (TempModifiedDate <= Todaytime && TempModifiedDate >= Lmonth)
                    {
                        return temp_isContained = true;
                    }
                    temp_isContained = false;
                }
                if (Global.advancefiltertab.b_LastSvnDays_checked)
                {
                    // The parsed date carries no time of day, so the window reaches back to
                    // midnight seven days ago inclusive, e.g. run on day 10 of a month, modified
                    // days 3 through 10 pass.
                    DateTime last7Days = DateTime.Today.AddDays(-7);
                    DateTime Todaytime = DateTime.Now;
                    DateTime TempModifiedDate = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if (TempModifiedDate <= Todaytime && TempModifiedDate >= last7Days)
                    {
                        return temp_isContained = true;
                    }
                    temp_isContained = false;
                }
                if (Global.advancefiltertab.b_CustomDays_checked)
                {
                    DateTime TempModifiedDate = DateTime.ParseExact(_person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    // The parsed date sits at midnight and is compared directly with FromDays and
                    // ToDays from the filter tab, both ends inclusive.
                    if (Global.advancefiltertab.FromDays <= TempModifiedDate && Global.advancefiltertab.ToDays >= TempModifiedDate)
                    {
                        return temp_isContained = true;
                    }
                    temp_isContained = false;
                }
            }
            return temp_isContained;
        }


        /// <summary>
        /// Reads and writes the Person's SystemIcon and notifies only when a different object is
        /// assigned.
        /// </summary>
        public ImageSource ListIconTemp
        {
            get {return _person.SystemIcon;}
            set
            {
                if (value != _person.SystemIcon)
                {
                    _person.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");
                }
            }
        }
        /// <summary>
        /// Builds a frozen icon for the fallback panel: size zero gets the folder picture from
        /// Global.imagePath, so a zero-byte file does too, and any other size gets the system icon
        /// for the name. Dispatcher.Invoke blocks until the UI thread has run the work, so the
        /// result is set before it is returned, and freezing lets the image be used from other
        /// threads.
        /// </summary>
        public ImageSource ListImage(UInt64 TullSize,string Tname)
        {
            ImageSource ListIconTemp1 = null;
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                if (TullSize == 0)
                {
                    // The URI is Global.imagePath followed by "//Folder_87x87.png".
                    ImageSource TempImageSourceFolderImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                    TempImageSourceFolderImage.Freeze();
                    ListIconTemp1 = TempImageSourceFolderImage;
                }
                else
                {
                    ImageSource TempImageSourceSystemIcon = IconManager.FindIconForFilename(Tname, false);

                    TempImageSourceSystemIcon.Freeze();
                    ListIconTemp1 = TempImageSourceSystemIcon;
                }
            }));
           
            return ListIconTemp1;
        
        }
        /// <summary>
        /// The setter replaces the whole collection and notifies; changes inside the collection
        /// raise its own CollectionChanged, which ChildrenList_CollectionChanged re-raises as a
        /// ChildrenList change wherever it is subscribed.
        /// </summary>
        public ObservableCollection<ViewModel> ChildrenList
        {
            get
            {
                return _childrenList;
            }
            set
            {
                if (value != _childrenList)
                {
                    _childrenList = value;
                    NotifyPropertyChanged("ChildrenList");
                }
            }
        }
        #region constructor

        /// <summary>
        /// Entry point for a root, which has no parent.
        /// </summary>
        public ViewModel(Person person)
            : this(person, null)
        { }

        /// <summary>
        /// Recursively wraps every child with this instance as its parent, so building a root wraps
        /// the whole tree up front, one ViewModel per Person.
        /// </summary>
        private ViewModel(Person person, ViewModel parent)
        {
            _person = person;
            _parent = parent;
            _childrenList = new ObservableCollection<ViewModel>(
           _person.Children.Select(child => new ViewModel(child, this)).ToList());
        }
        
        public void ChildrenList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ChildrenList");
        }
        /// <summary>
        /// bSkipDoubleClick is a one-shot flag: when it is set, this double-click is dropped and
        /// the flag cleared, so only the next one acts.
        /// </summary>
        public void DoubleClickMethod()
        {
            if (Global.bSkipDoubleClick)
            {
                Global.bSkipDoubleClick = false;
            }
            else
            {
                UInt64 n = _person.ullSize;
                // Folders (status 2 or 3) are navigated into; files, empty ones too, open the
                // previewer.
                if (_person.bStatus == 2 || _person.bStatus == 3)
                {
                    FolderTraverse(_person);
                }
                else
                {
                    LaunchPreviewer(_person);
                }
            }
        }
        #endregion
        /// <summary>
        /// The parameter hides the _person field, so the Person passed in is the one searched for;
        /// node details and GotNode are cleared before the page looks for it among the children of
        /// the first quick-scan root.
        /// </summary>
        public void FolderTraverse(Person _person)
        {
            Global.GnodeDetails.Clear();
            Global.TreePagexaml.GotNode = false;
            
                Global.TreePagexaml.IsselectedFromIndex(Global.TreePagexaml._familyTree._quickscan[0]._children, _person);
        }
        /// <summary>
        /// Opens a new modal preview window for a file: sets the flags, sizes the window, routes
        /// the file by extension to a preview handler or the fallback panel, then shows it. Setting
        /// PreviewLaunched first makes IsSelected retarget this window rather than refresh the
        /// quick preview pane.
        /// </summary>
        public void LaunchPreviewer(Person _person)
        {
            try
            {
                Global.PreviewLaunched = true;
                Global.DS_PreviewLaunched = false;
                Global.QS_PreviewLaunched = true;
                Global.Preview_Window = new Previewer();
                Global.Preview_Window.Owner = Global.mainWindow;
                Global.Preview_Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // E.g. a screen height of 720 gives 683, below 731, so the window takes 683; a
                // height of 1080 gives 1043, so the fixed 630 is used.
                if (SystemParameters.PrimaryScreenHeight - 37 < 731)
                {
                    Global.Preview_Window.Height = SystemParameters.PrimaryScreenHeight - 37;
                }
                else
                {
                    Global.Preview_Window.Height = 630;
                }
                // The loading animation shows from the start; the fallback branch below collapses
                // it again.
                Global.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                bool bool_t = false;
                string ext1 = System.IO.Path.GetExtension(_person.Name.ToLower());
                if (bool_t = Global.ImagesFilterSupported.Any(x => ext1.Contains(x)) && ext1 != ".arw")
                {
                    // Images also start thumbnail loading before their preview.
                    Global.TreePagexaml.StartLoadThumbnails();
                    Global.TreePagexaml.StartFilePreview("Images", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                }
                else if (_person.ullSize <= 31457280 && (bool_t = Global.VideoFilter.Any(x => ext1 == x) || Global.AudioFilter.Any(x => ext1 == x)))
                {
                    // The media limit here is 31457280 bytes (30 × 1024 × 1024), so a media file
                    // between 20971520 and 31457280 bytes previews when opened this way but gets
                    // the too-large panel when selected with the window already open.
                    Global.TreePagexaml.StartFilePreview("Media", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                }
                else if(bool_t = Global.DocumentFilter.Any(x => ext1.Contains(x)) && !ext1.Equals(".dbf"))
                {
                    if (ext1.Equals(".doc") || ext1.Equals(".docx") || ext1.Equals(".rtf"))
                    {
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                    }
                    else if (ext1.Equals(".ppt") || ext1.Equals(".pptx"))
                    {
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                    }
                    else if (ext1.Equals(".xls") || ext1.Equals(".xlsx") || ext1.Equals(".csv"))
                    {
                        Global.TreePagexaml.StartFilePreview("OfficeFiles", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                    }
                    else if (ext1.Equals(".pdf"))
                    {
                        Global.TreePagexaml.StartFilePreview("PDF", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                    }
                    else
                    {
                        Global.TreePagexaml.StartFilePreview("Documents", ext1, _person.CurrentAddress, _person.Name, _person.ullSize);
                    }
                }
                else
                {
                    if (Global.Preview_Window.MediaElement_Stack.Visibility == Visibility.Visible)
                    {
                        Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.CorruptedStack.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.SelectedImage.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.DocumentPreview.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.PreviewerGif.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;
                    // Only media above 31457280 bytes reach this branch, and all of them clear
                    // this 20971520 test, so they get the too-large panel.
                    if (_person.ullSize >= 20971520 && (bool_t = Global.VideoFilter.Any(x => ext1 == x) || Global.AudioFilter.Any(x => ext1 == x)))
                    {
                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Collapsed;
                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Collapsed;
                    }

                    Global.Preview_Window.UnsupImage.Source = ListImage(_person.ullSize, _person.Name);
                    Global.Preview_Window.UnsupName.Content = _person.Name;
                    Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_person.ullSize, 2);
                    Global.Preview_Window.UnsupDM.Content = _person.ModifiedDate;
                    ext1 = System.IO.Path.GetExtension(_person.Name);
                    if (ext1 != "")
                        ext1 = ext1.Remove(0, 1);
                    else
                        ext1 = "Folder";
                    Global.Preview_Window.UnsupType.Content = ext1;
                }
                // Name and PreviewUpdate are applied on every route before the window opens.
                Global.Preview_Window.CurrentFileName.Content = _person.Name;
                Global.TreePagexaml.PreviewUpdate(_person.CurrentAddress);
                // ShowDialog blocks here until the window is closed.
                Global.Preview_Window.ShowDialog();
            }
            catch (Exception ex)
            {
                // The preview did not open, so later selections must not be routed to it.
                Global.PreviewLaunched = false;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "LaunchPreviewer");
            }
        }
        #region Commands
        /// <summary>
        /// The action behind SubmitCommand, so a binding runs the same path as a double-click.
        /// </summary>
        public void Submit()
        {
            DoubleClickMethod();
        }

        #endregion
        /// <summary>
        /// No CanExecute predicate is given, so the command can run at any time.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                
                if (_SubmitCommand == null)
                {
                    _SubmitCommand = new RelayCommand(param => this.Submit(), null);
                }
                return _SubmitCommand;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match the
        /// property name for bindings to refresh.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }       
    }

    /// <summary>
    /// Wraps a root Person in a ViewModel, which wraps the whole subtree, and exposes it as a
    /// one-item collection for a tree control to bind to.
    /// </summary>
    public class FamilyTreeViewModelList
    {
        readonly ObservableCollection<ViewModel> _quickscanList;
        readonly ViewModel _rootPerson;
        
        public FamilyTreeViewModelList(Person rootPerson)
        {
            
            _rootPerson = new ViewModel(rootPerson);
            _quickscanList = new ObservableCollection<ViewModel>(new ViewModel[]{_rootPerson});
        }

        public ObservableCollection<ViewModel> QuickScanList
        {
            get { return _quickscanList; }
        }       
    }
    /// <summary>
    /// Adapts a delegate, and an optional predicate, to ICommand.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region Constructors

        public RelayCommand(Action<object> execute)
          : this(execute, null)
        {
        }

        /// <summary>
        /// A null execute is rejected here so that Execute can call it without a check; canExecute
        /// may be null.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion // Constructors

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
        /// triggers, such as focus or input changes, instead of this class raising the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion // ICommand Members
    }
   
    
}
