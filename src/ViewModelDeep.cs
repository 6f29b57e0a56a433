/*
 * Wraps deep scan nodes (DeepScanNodes) as bindable view-model objects for the deep scan tree and
 * list, building one ViewModelDeep per node and, recursively, one for each of its children at
 * construction. Most properties forward straight to the wrapped node. IsVisibility decides whether
 * a row shows by combining the file-type filter lists, the size and date options on
 * Global.advancefiltertab, and the show-deleted and show-existing flags. Setting IsChecked or
 * IsSelected reaches into Global.TreePagexaml and Global.Preview_Window, and a double click
 * through SubmitCommand either moves into a folder entry or opens a modal Previewer. All shared
 * state lives in Global static fields, so Global.TreePagexaml and Global.advancefiltertab must be
 * set before bindings read these objects, and Global.Preview_Window before the preview paths run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Input;
using System.IO;
using System.Management;
using System.Windows.Shell;
using DalvoVel.Dialogs;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime;
using System.Globalization;

namespace DalvoVel
{
    /// <summary>
    /// One instance per deep scan node; the instance raises PropertyChanged only from the
    /// IsChecked, IsSelected and ListIconTemp setters and from ChildrenList_CollectionChanged.
    /// </summary>
    public class ViewModelDeep : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled once in the constructor from a copy of the node's ChildrenDeep, so nodes added to
        /// ChildrenDeep later do not appear in this collection.
        /// </summary>
        public ObservableCollection<ViewModelDeep> _ChildrenDeepList;
        /// <summary>
        /// The private constructor sets it to the enclosing view model, and it is null for a root
        /// built through the public constructor.
        /// </summary>
        private readonly ViewModelDeep _parent;
        /// <summary>
        /// The wrapped node is shared with the rest of the program, so writes made through this
        /// view model, such as IsChecked, IsSelected or the size reset in Type, change that node
        /// itself.
        /// </summary>
        public DeepScanNodes _DeepScanNodes;
        public System.Windows.Media.ImageSource TempSysIcon;
        /// <summary>
        /// Created on first read of SubmitCommand and reused afterwards.
        /// </summary>
        private ICommand _SubmitCommand;
        public IntPtr CurrentAddress
        {
            get { return _DeepScanNodes.CurrentAddress; }
        }
        /// <summary>
        /// The new state is stored on the node and announced first. Then, for true or false, the
        /// change is pushed through the whole deep tree by DeepScanCheckBox. A null value skips
        /// that call. The two non-null branches do the same work.
        /// </summary>
        public bool? IsChecked
        {
            get { return _DeepScanNodes.IsChecked; }
            set
            {
                _DeepScanNodes.IsChecked = value;
                NotifyPropertyChanged("IsChecked");

                if (_DeepScanNodes.IsChecked == true)
                {
                    // GotNode is cleared before the tree search so a flag left over from an
                    // earlier search does not affect this one.
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.DeepScanCheckBox(Global.TreePagexaml._ChildrenDeep, _DeepScanNodes);
                }
                else if (_DeepScanNodes.IsChecked == false)
                {
                    Global.TreePagexaml.GotNode = false;
                    Global.TreePagexaml.DeepScanCheckBox(Global.TreePagexaml._ChildrenDeep, _DeepScanNodes);
                }

                // The header check box is found by name in the GridView header template, so that
                // template must already be applied. _ChildrenDeep must also hold at least one
                // entry with a Parent, because both are dereferenced here.
                System.Windows.Controls.CheckBox HeaderCheckBox = (System.Windows.Controls.CheckBox)Global.TreePagexaml.HeaderNameGridViewDS.Template.FindName("CheckallName", Global.TreePagexaml.HeaderNameGridViewDS);
                // The header box is only written when it differs from the tree root's state, so it
                // mirrors the root after every change, including a null (mixed) state.
                if (HeaderCheckBox.IsChecked != Global.TreePagexaml._ChildrenDeep[0].Parent.IsChecked)
                    HeaderCheckBox.IsChecked = Global.TreePagexaml._ChildrenDeep[0].Parent.IsChecked;

            }
        }
        
        /// <summary>
        /// With AllFiles on and no date or size filter, every row is Visible. With a filter on,
        /// status 0 and 1 entries go through AllfilesChecked, and every other status stays Visible.
        /// With AllFiles off, FiltersCheck decides for all statuses.
        /// </summary>
        public System.Windows.Visibility IsVisibility
        {
            get
            {
                if (Global.TreePagexaml.AllFiles.IsChecked)
                {
                    if (Global.bDateOrSizeFilterOn == false)
                    {
                        return System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                        {
                            Visibility temp_isContained = AllfilesChecked(_DeepScanNodes);
                            return temp_isContained;
                        }
                        else
                        {
                            return System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    Visibility temp_isContained = FiltersCheck(_DeepScanNodes);
                    return temp_isContained;
                }
                
            }                  
        }

        /// <summary>
        /// The size test runs first, and its result gates the date test, so an entry must pass
        /// both. Statuses 2 and 3 are Visible whatever the filters say. The show flags then decide,
        /// as in the table at the if below.
        /// </summary>
        public Visibility AllfilesChecked(DeepScanNodes person)
        {
            bool temp_isContained = true;
            temp_isContained = PassesSizeFilter(person);

            temp_isContained = PassesDateFilter(person, temp_isContained);
            

            if (person.bStatus == 2 || person.bStatus == 3)
                return Visibility.Visible;


            if (temp_isContained == true)
            {
                // Both flags on shows everything, only ShowExistingFiles shows status 1, and only
                // ShowDeletedFiles shows status 0. With both flags off, nothing shows. For
                // example, with only ShowDeletedFiles on, a status 1 entry that passes every
                // filter is still Collapsed.
                if ((Global.ShowDeletedFiles) && (Global.ShowExistingFiles))
                {
                    return System.Windows.Visibility.Visible;
                }
                else if ((!Global.ShowDeletedFiles) && (Global.ShowExistingFiles))
                {
                    if (person.bStatus == 1)
                        return System.Windows.Visibility.Visible;
                    else
                        return System.Windows.Visibility.Collapsed;
                }
                else if ((Global.ShowDeletedFiles) && (!Global.ShowExistingFiles))
                {
                    if (person.bStatus == 0)
                        return System.Windows.Visibility.Visible;
                    else
                        return System.Windows.Visibility.Collapsed;
                }
                else
                    return System.Windows.Visibility.Collapsed;
            }
            else
                return System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Index i of FilterBoolValue turns on the category whose extensions are in FilterLists[i].
        /// The row shows if any turned-on category matches and that match passes the size and date
        /// tests. An empty FilterBoolValue makes every row Visible.
        /// </summary>
        public Visibility FiltersCheck(DeepScanNodes person)
        {
            try
            {
                // The loop runs over FilterLists and indexes FilterBoolValue with the same i. Any
                // exception in the method, such as one from FilterBoolValue holding fewer entries
                // than FilterLists or a null Name, ends in the catch and returns Visible.
                int size = Global.FilterLists.Count();

                int boolSize = Global.FilterBoolValue.Count();

                if (boolSize > 0)
                {
                    string nameString = person.Name;
                    // The extension is taken from the lower-cased name, so "Photo.JPG" yields
                    // ".jpg" and lists are matched in lower case.
                    string sExtension = System.IO.Path.GetExtension(nameString.ToLower());
                    bool temp_isContained = false;

                    for (int i = 0; i < size; i++)
                    {
                        if (Global.FilterBoolValue[i])
                        {
                            // The match is a substring test on the extension, so a list entry
                            // ".doc" also matches ".docx", and ".tif" matches ".tiff".
                            temp_isContained = Global.FilterLists[i].Any(x => sExtension.Contains(x));
                            if (temp_isContained)
                            {
                                temp_isContained = PassesSizeFilter(person);
                                temp_isContained = PassesDateFilter(person, temp_isContained);
                            }
                        }
                        // The loop stops at the first category that matches and passes size and
                        // date. A turned-off category leaves temp_isContained unchanged, and it
                        // can only be false at that point, because a true value would already have
                        // ended the loop.
                        if (temp_isContained)
                        {
                            break;
                        }
                    }
                    // Statuses 2 and 3 show even when no category matched, after the filters have
                    // been evaluated.
                    if (person.bStatus == 2 || person.bStatus == 3)
                        return Visibility.Visible;


                    if (temp_isContained == true)
                    {
                        if ((Global.ShowDeletedFiles) && (Global.ShowExistingFiles))
                        {
                            return System.Windows.Visibility.Visible;
                        }
                        else if ((!Global.ShowDeletedFiles) && (Global.ShowExistingFiles))
                        {
                            if (person.bStatus == 1)
                                return System.Windows.Visibility.Visible;
                            else
                                return System.Windows.Visibility.Collapsed;
                        }
                        else if ((Global.ShowDeletedFiles) && (!Global.ShowExistingFiles))
                        {
                            if (person.bStatus == 0)
                                return System.Windows.Visibility.Visible;
                            else
                                return System.Windows.Visibility.Collapsed;
                        }
                        else
                            return System.Windows.Visibility.Collapsed;
                    }
                    else
                        return System.Windows.Visibility.Collapsed;
                }
                else
                    return Visibility.Visible;
            }
            catch (Exception)
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Each checked preset is an "under this size" test. The first one passed returns true at
        /// once, while a failed one only sets false and lets later checks run, so passing any one
        /// checked preset is enough. For example, a 50 MB file with both the 1 MB and 100 MB
        /// presets checked fails the first and passes the second. With nothing checked, the result
        /// is true.
        /// </summary>
        public bool PassesSizeFilter(DeepScanNodes person)
        {
            bool temp_isContained = true;
            if (Global.advancefiltertab.b_Onemb_checked)
            {
                // 1048576 is 1024², 104857600 is 100 × 1024², and 1073741824 is 1024³ bytes.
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

            // The range is reached only if no checked preset has already returned true, and its
            // result overwrites the preset result rather than adding to it. Each selected unit
            // index multiplies the typed number by 1024 once per step: index 0 is bytes and index
            // 3 is 1024³.
            if (Global.advancefiltertab.b_Range_checked)
            {
                int from = Global.advancefiltertab.FromSize.SelectedIndex;
                int to = Global.advancefiltertab.ToSize.SelectedIndex;
                // A box left empty or not holding a whole number leaves the range out, so the
                // preset result stands.
                ulong a, b;
                if (!ulong.TryParse(Global.advancefiltertab.SizeTextF.Text, out a) || !ulong.TryParse(Global.advancefiltertab.SizeTextT.Text, out b))
                    return temp_isContained;
                ulong c = person.ullSize;
                // A lower-bound index outside 0 to 3, such as -1 with nothing selected, matches no
                // case and keeps the preset result. Example: index 2 with a = 5 gives a bound of 5
                // × 1048576 = 5242880, so a 7340032-byte file passes.
                switch (from)
                {
                    case 0:
                        {
                            if (c >= a)
                            {
                                temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                        }
                        break;

                    case 1:
                        {
                            if (c >= (a * 1024))
                            {
                                temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                        }
                        break;

                    case 2:
                        {
                            if (c >= (a * 1024 * 1024))
                            {
                                temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                        }
                        break;

                    case 3:
                        {
                            if (c >= (a * 1024 * 1024 * 1024))
                            {
                                temp_isContained = true;
                            }
                            else
                                temp_isContained = false;
                        }
                        break;
                }
                // The upper bound is tested only after the lower bound passes, and both ends are
                // inclusive. Example: index 2 with b = 10 gives 10485760, so the 7340032-byte file
                // returns true. An index outside 0 to 3 keeps the lower-bound result.
                if (temp_isContained)
                {                    
                    switch (to)
                    {
                        case 0:
                            {
                                if (c <= b)
                                {
                                    return temp_isContained = true;
                                }
                                temp_isContained = false;
                            }
                            break;

                        case 1:
                            {
                                if (c <= (b * 1024))
                                {
                                    return temp_isContained = true;
                                }
                                temp_isContained = false;
                            }
                            break;

                        case 2:
                            {
                                if (c <= (b * 1024 * 1024))
                                {
                                    return temp_isContained = true;
                                }
                                temp_isContained = false;
                            }
                            break;

                        case 3:
                            {
                                if (c <= (b * 1024 * 1024 * 1024))
                                {
                                    return temp_isContained = true;
                                }
                                temp_isContained = false;
                            }
                            break;
                    }
                }
            }
            // This is reached when no preset or range check returned true early, and it carries
            // the last test's outcome.
            return temp_isContained;
        }

        public Visibility FolderVisibilty
        {
            get
            {
                return _DeepScanNodes.FolderVisibilty;
            }
        }

        /// <summary>
        /// The incoming value is the size result, and a false value is returned unchanged without
        /// looking at dates. Otherwise each checked date option is tried in turn, and passing any
        /// one returns true at once. With no option checked, the size result stands.
        /// </summary>
        public bool PassesDateFilter(DeepScanNodes person, bool temp_isContained)
        {
            bool dateCompare = temp_isContained;
            if (dateCompare)
            {
                if (Global.advancefiltertab.b_Today_checked)
                {
                    // Today and Yesterday compare text. The '-' in the format is a literal
                    // character, so the strings match ModifiedDate's dd-MM-yyyy form exactly when
                    // the days are equal.
                    if (DateTime.Now.ToString("dd-MM-yyyy") == person.ModifiedDate)
                    {
                        return dateCompare = true;
                    }
                    dateCompare = false;
                }
                if (Global.advancefiltertab.b_Yesterday_checked)
                {
                    DateTime yesterday = DateTime.Today.AddDays(-1);
                    if (yesterday.ToString("dd-MM-yyyy") == person.ModifiedDate)
                    {
                        return dateCompare = true;
                    }
                    dateCompare = false;
                }
                if (Global.advancefiltertab.b_Onemnth_checked)
                {
                    DateTime lastMonth = DateTime.Today.AddMonths(-1);
                    DateTime now = DateTime.Now;
                    // ModifiedDate is parsed in its own dd-MM-yyyy form, whatever the culture.
                    // The window runs from midnight one month ago up to the present moment, both
                    // ends inclusive.
                    DateTime result = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    // The parsed date has a time of midnight, so any past day satisfies the upper
                    // end. Only the lower end, midnight of the same day one month back, excludes
                    // anything.
                    if ((result <= now) && (result >= lastMonth))
                    {
                        return dateCompare = true;
                    }
                    dateCompare = false;
                }
                if (Global.advancefiltertab.b_LastSvnDays_checked)
                {
                    DateTime lastSevenDays = DateTime.Today.AddDays(-7);
                    DateTime now = DateTime.Now;
                    // A ModifiedDate not in dd-MM-yyyy form makes ParseExact throw. When this is
                    // called from FiltersCheck, that exception ends in its catch and the row
                    // shows. With the lower bound at midnight seven days back, a file dated
                    // exactly seven days ago counts.
                    DateTime result = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    if ((result <= now) && (result >= lastSevenDays))
                    {
                        return dateCompare = true;
                    }
                    dateCompare = false;
                }
                if (Global.advancefiltertab.b_CustomDays_checked)
                {
                    DateTime result = DateTime.ParseExact(person.ModifiedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    // FromDays and ToDays are both inclusive and are compared against the midnight
                    // value of the parsed date.
                    if ((Global.advancefiltertab.FromDays <= result) && (Global.advancefiltertab.ToDays >= result))
                    {
                        return dateCompare = true;
                    }
                    dateCompare = false;
                }
            }
            return dateCompare;
        }


        public string ModifiedDate
        {
            get
            {
                return _DeepScanNodes.ModifiedDate;
            }
        }

        public DateTime ActualDate
        {
            get { return _DeepScanNodes.ActualDate; }
        }

        /// <summary>
        /// The node is written, and the change announced, only when the value differs.
        /// </summary>
        public bool IsSelected
        {
            get { return _DeepScanNodes.IsSelected; }
            set
            {
                if (value != _DeepScanNodes.IsSelected)
                {
                    _DeepScanNodes.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
                // After the block above, the node holds the assigned value, so this block runs on
                // deselection too. It clears _previewPerson and refreshes the inline preview when
                // no modal previewer is open and PreviewView is on.
                if (value == _DeepScanNodes.IsSelected)
                {
                    Global.TreePagexaml._previewPerson = null;
                    if (!Global.PreviewLaunched && Global.PreviewView == true)
                        Global.TreePagexaml.PreviewUpdateDeep(_DeepScanNodes);
                }

                // Selecting a row while the modal previewer is open retargets that window to this
                // node. Files are classified in the same order LaunchPreviewer uses: images other
                // than .arw, then media, then documents other than .dbf, then everything else.
                if (_DeepScanNodes.IsSelected)
                {
                    if (Global.PreviewLaunched)
                    {
                        try
                        {
                            // These two flags record that the open previewer now shows a deep scan
                            // item rather than a quick scan one.
                            Global.DS_PreviewLaunched = true;
                            Global.QS_PreviewLaunched = false;
                            Global.Preview_Window.CurrentFileName.Content = _DeepScanNodes.Name;
                            bool temp_isContained = false;
                            string sExtension = System.IO.Path.GetExtension(_DeepScanNodes.Name.ToLower());

                            temp_isContained = Global.ImagesFilterSupported.Any(x => sExtension.Contains(x)) && (sExtension != ".arw");
                            if (temp_isContained)
                            {
                                Global.TreePagexaml.StartFilePreview("Images", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else
                            {
                                bool isPlayableMedia = false;
                                // 31457280 is 30 × 1024² bytes, and a larger file skips both list
                                // lookups because of the && short-circuit. Unlike LaunchPreviewer,
                                // media extensions are matched here by substring.
                                if ((_DeepScanNodes.ullSize <= 31457280) && ((temp_isContained = Global.VideoFilter.Any(x => sExtension.Contains(x))) == true || (temp_isContained = Global.AudioFilter.Any(x => sExtension.Contains(x))) == true))
                                {
                                    isPlayableMedia = true;
                                }
                                else
                                    isPlayableMedia = false;
                                if (isPlayableMedia)
                                {
                                    Global.TreePagexaml.StartFilePreview("Media", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                }
                                else
                                {
                                    temp_isContained = (Global.DocumentFilter.Any(x => sExtension.Contains(x)) == true) && (!sExtension.Equals(".dbf"));
                                    if (temp_isContained)
                                    {
                                        // All three Office branches pass "OfficeFiles", so
                                        // StartFilePreview can only tell Word, PowerPoint and
                                        // spreadsheet files apart by the sExtension argument.
                                        if ((sExtension.Equals(".doc") || sExtension.Equals(".docx")) || sExtension.Equals(".rtf"))
                                        {
                                            Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                        }
                                        else if (sExtension.Equals(".ppt") || sExtension.Equals(".pptx"))
                                        {
                                            Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                        }
                                        else if ((sExtension.Equals(".xls") || sExtension.Equals(".xlsx")) || sExtension.Equals(".csv"))
                                        {
                                            Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                        }
                                        else if (sExtension.Equals(".pdf"))
                                        {
                                            Global.TreePagexaml.StartFilePreview("PDF", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                        }
                                        else
                                        {
                                            Global.TreePagexaml.StartFilePreview("Documents", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                                        }
                                    }
                                    else
                                    {
                                        // Playing media is stopped by raising Click on the Stop
                                        // button, so its handler runs before the media panel is
                                        // hidden below.
                                        if (Global.Preview_Window.MediaElement_Stack.Visibility == System.Windows.Visibility.Visible)
                                        {
                                            Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                                        }

                                        // Every preview panel is hidden first, so only the one
                                        // chosen next, UnsuportedStack1 or TooLargePreview, stays
                                        // on screen.
                                        Global.Preview_Window.MediaElement_Stack.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.CorruptedStack.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.SelectedImage.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.DocumentPreview.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.PDFPreviewer.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.PreviewerGif.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack1.Visibility = System.Windows.Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = System.Windows.Visibility.Hidden;
                                        bool isTooLargeMedia;
                                        // 20971520 is 20 × 1024² bytes, and this test uses exact
                                        // extension equality. For example, a 40 × 1024² byte file
                                        // whose extension is in VideoFilter fails the 30 MiB
                                        // playable test above and is shown here as too large.
                                        if ((_DeepScanNodes.ullSize >= 20971520) && ((temp_isContained = Global.VideoFilter.Any(x => sExtension == x)) == true || (temp_isContained = Global.AudioFilter.Any(x => sExtension == x)) == true))
                                        {
                                            // 20MB

                                            isTooLargeMedia = true;
                                        }
                                        else
                                            isTooLargeMedia = false;
                                        if (isTooLargeMedia)
                                        {
                                            Global.Preview_Window.UnsuportedStack1.Visibility = System.Windows.Visibility.Hidden;
                                            Global.Preview_Window.TooLargePreview.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        else
                                        {
                                            Global.Preview_Window.UnsuportedStack1.Visibility = System.Windows.Visibility.Visible;
                                            Global.Preview_Window.TooLargePreview.Visibility = System.Windows.Visibility.Hidden;
                                        }

                                        System.Windows.Media.ImageSource hImage = null;

                                        // Status 0 and 1 entries get the shell's large icon for
                                        // their name, and every other status gets the shared
                                        // folder image.
                                        if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                                            hImage = IconManager.GetLargeIcon(_DeepScanNodes.Name, false, false);
                                        else
                                            hImage = Global.CommonFolderImage;
                                        Global.Preview_Window.UnsupImage.Source = hImage;
                                        Global.Preview_Window.UnsupName.Content = _DeepScanNodes.Name;
                                        Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_DeepScanNodes.ullSize, 2);
                                        Global.Preview_Window.UnsupDM.Content = _DeepScanNodes.ModifiedDate;
                                        // The extension is taken again from the name with its
                                        // original case, and its dot is dropped, so "notes.XYZ"
                                        // shows "XYZ". A name without an extension shows "Folder",
                                        // even for a file.
                                        sExtension = System.IO.Path.GetExtension(_DeepScanNodes.Name);
                                        if (sExtension != "")
                                        {
                                            sExtension = sExtension.Remove(0, 1);
                                        }
                                        else
                                            sExtension = "Folder";
                                        Global.Preview_Window.UnsupType.Content = sExtension;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The selection has already been stored on the node, so a failure here
                            // affects only the preview window contents.
                            Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsSelected");
                        }
                    }
                }
            }
        }

        public string Name
        {
            get
            {
                return _DeepScanNodes.Name;
            }
        }

        public uint SelfNum
        {
            get
            {
                return _DeepScanNodes.dwSelfNum;
            }
        }

        /// <summary>
        /// The empty text applies only to zero-size status 2 and 3 entries. A zero-byte status 0 or
        /// 1 file still goes through SizeSuffix.
        /// </summary>
        public string Size
        {
            get
            {
                long sizeBytes = (long)_DeepScanNodes.ullSize;
                if (_DeepScanNodes.ullSize == 0 && (_DeepScanNodes.bStatus == 2 || _DeepScanNodes.bStatus == 3))
                    return "";
                else
                    return Scan.SizeSuffix(sizeBytes, 2);
            }
        }
        
        public ushort DateModified
        {
            get
            {
                return _DeepScanNodes.wAT;
            }
        }
        /// <summary>
        /// Status 0 and 1 entries show their extension without the dot, so "photo.jpg" gives "jpg".
        /// A name without a dot keeps the empty string.
        /// </summary>
        public string Type
        {
            get
            {
                string sType = "";
                if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                {
                    try
                    {
                        if (_DeepScanNodes.Name.Contains("."))
                            sType = System.IO.Path.GetExtension(_DeepScanNodes.Name);
                        if (sType.Length > 1)
                            if (sType != "" || sType!=null)
                                sType = sType.Remove(0, 1);
                    }
                    catch (Exception ex)
                    {
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "TypeinDSRV");
                    }
                }
                else
                {
                    // Reading Type for any other status also sets the node's ullSize to 0. For
                    // statuses 2 and 3, Size then returns an empty string.
                    _DeepScanNodes.ullSize = 0;
                    sType = "Folder";
                }
                return sType;
            }
        }
        public string Path
        {
            get
            {
                return _DeepScanNodes.path;
            }
        }
        /// <summary>
        /// PropertyChanged is raised only when a different image is assigned.
        /// </summary>
        public System.Windows.Media.ImageSource ListIconTemp
        {
            get { return _DeepScanNodes.SystemIcon; }
            set
            {
                if (value != _DeepScanNodes.SystemIcon)
                {
                    _DeepScanNodes.SystemIcon = value;
                    NotifyPropertyChanged("ListIconTemp");
                }
            }
        }

        /// <summary>
        /// Any zero size gets the folder picture loaded from Global.imagePath, a zero-byte file
        /// included, and other sizes get the icon for the name. Freezing makes each ImageSource
        /// immutable and usable from threads other than the one that made it.
        /// </summary>
        public System.Windows.Media.ImageSource ListImage(ulong TullSize, string Tname)
        {
            System.Windows.Media.ImageSource ImageSource = null;
            if (TullSize == 0)
            {

                ImageSource = new BitmapImage(new Uri(Global.imagePath + "//Folder_87x87.png"));
                ImageSource.Freeze();
            }
            else
            {
                ImageSource = IconManager.FindIconForFilename(Tname, false);
                ImageSource.Freeze();
            }
            return ImageSource;
        }

        public ObservableCollection<ViewModelDeep> ChildrenList
        {
            get { return _ChildrenDeepList; }
        }

        public ViewModelDeep(DeepScanNodes DeepScanNodes)
            : this(DeepScanNodes, null)
        {
        }
        /// <summary>
        /// The whole subtree is wrapped eagerly and recursively here, so building a root costs one
        /// ViewModelDeep per node in the deep scan tree.
        /// </summary>
        private ViewModelDeep(DeepScanNodes DeepScanNodes, ViewModelDeep parent)
        {
            _DeepScanNodes = DeepScanNodes;
            _parent = parent;
            _ChildrenDeepList = new ObservableCollection<ViewModelDeep>(
                (from child in _DeepScanNodes.ChildrenDeep
                 select new ViewModelDeep(child, this))
                .ToList<ViewModelDeep>());
        }


        /// <summary>
        /// When attached to a collection's CollectionChanged event, this re-raises the change as a
        /// ChildrenList property change so bindings read the collection again.
        /// </summary>
        public void ChildrenList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ChildrenList");
        }

        /// <summary>
        /// bSkipDoubleClick swallows exactly one call: it is cleared here, so the next double click
        /// acts normally. Statuses 2 and 3 navigate into the entry through FolderTraverse, and
        /// every other status opens the modal previewer.
        /// </summary>
        public void DoubleClickMethod()
        {
            if (Global.bSkipDoubleClick)
            {
                Global.bSkipDoubleClick = false;
            }
            else
            {
                switch (_DeepScanNodes.bStatus)
                {
                    case 2:
                        {
                            FolderTraverse(_DeepScanNodes);
                            break;
                        }
                    case 3:
                        {
                            FolderTraverse(_DeepScanNodes);
                            break;
                        }
                    default:
                        {
                            LaunchPreviewer(_DeepScanNodes);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name. The search starts from the first root's
        /// children, so _roots needs at least one entry; ds_GnodeDetails and GotNode are reset
        /// so an earlier search does not carry over.
        /// </summary>
        public void FolderTraverse(DeepScanNodes _DeepScanNodes)
        {
            Global.ds_GnodeDetails.Clear();
            Global.TreePagexaml.GotNode = false;
            Global.TreePagexaml.IsselectedFromIndexDeep(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep, _DeepScanNodes);
        }

        /// <summary>
        /// A new Previewer is created on each call, owned by the main window and centred on it. It
        /// is filled for this node and then shown modally, and any exception is logged instead of
        /// propagating.
        /// </summary>
        public void LaunchPreviewer(DeepScanNodes _DeepScanNodes)
        {
            try
            {
                Global.PreviewLaunched = true;
                Global.DS_PreviewLaunched = true;
                Global.QS_PreviewLaunched = false;
                Global.Preview_Window = new DalvoVel.Dialogs.Previewer();
                Global.Preview_Window.Owner = Global.mainWindow;
                Global.Preview_Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // The window is the screen height minus 37 when that is under 731, or 630
                // otherwise. For example, a 768-pixel screen gives 731, which is not under 731, so
                // the height is 630. A 700-pixel screen gives 663, taller than 630.
                if ((SystemParameters.PrimaryScreenHeight - 37) < 731)
                {
                    Global.Preview_Window.Height = (SystemParameters.PrimaryScreenHeight - 37);
                }
                else
                {
                    Global.Preview_Window.Height = 630;
                }

                // The loading animation stays visible until a preview path hides it. The
                // unsupported branch below hides it itself.
                Global.Preview_Window.PreviewerGif.Visibility = System.Windows.Visibility.Visible;
         
                bool temp_isContained = false;
                string sExtension = System.IO.Path.GetExtension(_DeepScanNodes.Name.ToLower());
                temp_isContained = Global.ImagesFilterSupported.Any(x => sExtension.Contains(x)) && (sExtension != ".arw");
                if (temp_isContained)
                {
                    Global.TreePagexaml.StartFilePreview("Images", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                }
                else
                {
                    bool isPlayableMedia = false;
                    // Here media extensions must equal a list entry exactly, while the IsSelected
                    // path matches by substring.
                    if ((_DeepScanNodes.ullSize <= 31457280) && ((temp_isContained = Global.VideoFilter.Any(x => sExtension == x)) == true || (temp_isContained = Global.AudioFilter.Any(x => sExtension == x)) == true))
                    {
                        isPlayableMedia = true;
                    }
                    else
                        isPlayableMedia = false;
                    if (isPlayableMedia)
                    {
                        Global.TreePagexaml.StartFilePreview("Media", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                    }
                    else
                    {
                        temp_isContained = (Global.DocumentFilter.Any(x => sExtension.Contains(x)) == true) && (!sExtension.Equals(".dbf"));
                        if (temp_isContained)
                        {
                            if ((sExtension.Equals(".doc") || sExtension.Equals(".docx")) || sExtension.Equals(".rtf"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if (sExtension.Equals(".ppt") || sExtension.Equals(".pptx"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if ((sExtension.Equals(".xls") || sExtension.Equals(".xlsx")) || sExtension.Equals(".csv"))
                            {
                                Global.TreePagexaml.StartFilePreview("OfficeFiles", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else if (sExtension.Equals(".pdf"))
                            {
                                Global.TreePagexaml.StartFilePreview("PDF", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                            else
                            {
                                Global.TreePagexaml.StartFilePreview("Documents", sExtension, _DeepScanNodes.CurrentAddress, _DeepScanNodes.Name, _DeepScanNodes.ullSize);
                            }
                        }
                        else
                        {
                            // For unsupported files, playback is stopped first, every panel is
                            // hidden, and then exactly one of UnsuportedStack1 or TooLargePreview
                            // is shown.
                            if (Global.Preview_Window.MediaElement_Stack.Visibility == System.Windows.Visibility.Visible)
                            {
                                Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                            }
                            Global.Preview_Window.UnsuportedStack.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.CorruptedStack.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.SelectedImage.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.TextPreviewScroll.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.DocumentPreview.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.PDFPreviewer.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.PreviewerGif.Visibility = System.Windows.Visibility.Hidden;
                            Global.Preview_Window.MediaElement_Stack.Visibility = System.Windows.Visibility.Hidden;
                            bool isTooLargeMedia;
                            if ((_DeepScanNodes.ullSize >= 20971520) && ((temp_isContained = Global.VideoFilter.Any(x => sExtension == x)) == true || (temp_isContained = Global.AudioFilter.Any(x => sExtension == x)) == true))
                            {
                                // 20MB

                                isTooLargeMedia = true;
                            }
                            else
                                isTooLargeMedia = false;
                            if (isTooLargeMedia)
                            {
                                Global.Preview_Window.UnsuportedStack1.Visibility = System.Windows.Visibility.Hidden;
                                Global.Preview_Window.TooLargePreview.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                Global.Preview_Window.UnsuportedStack1.Visibility = System.Windows.Visibility.Visible;
                                Global.Preview_Window.TooLargePreview.Visibility = System.Windows.Visibility.Hidden;
                            }

                            System.Windows.Media.ImageSource hImage = null;

                            if (_DeepScanNodes.bStatus == 0 || _DeepScanNodes.bStatus == 1)
                                hImage = IconManager.GetLargeIcon(_DeepScanNodes.Name, false, false);
                            else
                                hImage = Global.CommonFolderImage;
                            Global.Preview_Window.UnsupImage.Source = hImage;
                            Global.Preview_Window.UnsupName.Content = _DeepScanNodes.Name;
                            Global.Preview_Window.UnsupSize.Content = Scan.SizeSuffix((long)_DeepScanNodes.ullSize, 2);
                            Global.Preview_Window.UnsupDM.Content = _DeepScanNodes.ModifiedDate;
                            sExtension = System.IO.Path.GetExtension(_DeepScanNodes.Name);
                            if (sExtension != "")
                            {
                                sExtension = sExtension.Remove(0, 1);
                            }
                            else
                                sExtension = "Folder";
                            Global.Preview_Window.UnsupType.Content = sExtension;
                        }
                    }
                }
                // The file name and PreviewUpdate are applied before ShowDialog because ShowDialog
                // blocks until the window closes. Anything placed after it would run only then.
                Global.Preview_Window.CurrentFileName.Content = _DeepScanNodes.Name;

                Global.TreePagexaml.PreviewUpdate(_DeepScanNodes.CurrentAddress);

                Global.Preview_Window.ShowDialog();

            }
            catch (Exception ex)
            {
                // If the exception comes before ShowDialog, the window is never shown, though
                // PreviewLaunched has already been set to true.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "LaunchPreviewer");
            }
        }

        public void Submit()
        {
            DoubleClickMethod();
        }
        /// <summary>
        /// The command ignores its parameter and runs the same double-click logic. The instance is
        /// built once and the same one is returned on every read.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                if (_SubmitCommand == null)
                {
                    _SubmitCommand = new RelayCommand(param => this.Submit());
                }
                return _SubmitCommand;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read once per check and raised with this instance as sender.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Holds one ViewModelDeep for the deep scan root inside a one-item collection, so a tree
    /// control bound to QuickScanList shows that root as its single top item and its wrapped
    /// children beneath it.
    /// </summary>
    public class FamilyTreeViewModelDeepList
    {
        private readonly ObservableCollection<ViewModelDeep> _quickscanList;
        private readonly ViewModelDeep _rootDeepScanNodes;
        public FamilyTreeViewModelDeepList(DeepScanNodes rootDeepScanNodes)
        {
            // Wrapping the root also wraps its whole subtree through the recursive private
            // constructor.
            _rootDeepScanNodes = new ViewModelDeep(rootDeepScanNodes);
            _quickscanList = new ObservableCollection<ViewModelDeep>() { _rootDeepScanNodes };
        }

        /// <summary>
        /// The same one-item collection is returned on every read and is never changed by this
        /// class.
        /// </summary>
        public ObservableCollection<ViewModelDeep> QuickScanList
        {
            get { return _quickscanList; }
        }
    }
}
