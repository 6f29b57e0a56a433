/*
 * Collects file-type, deleted/existing status, date and size filter choices for the tree view and
 * publishes them to shared lists on Global. Each checkbox handler copies its box into a matching
 * public bool field, so the boxes change only these fields until Apply, apart from the status
 * handlers and Email's uncheck branch, which write to Global straight away. apply_Click packs the
 * fields into FilterBoolValue, DateFilters and FilesizeFilter, plus a flat 21-entry snapshot in
 * OldBoolValue. AF_Close reads that snapshot back by position to undo unapplied edits when the
 * dialog is dismissed. Apply and dismiss both hide the window rather than close it, so one
 * instance and its fields carry over between showings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for AdvancedFilter.xaml
    /// </summary>
    public partial class AdvancedFilter : Window
    {
        /// <summary>
        /// Flags mirror the dialog's checkboxes and are the values copied into the Global lists;
        /// all start false. No handler in this class sets b_Document_checked, so it changes only
        /// through AF_Close or code outside this class.
        /// </summary>
        public bool b_DeletedFIles_checked = false;
        public bool b_ExistingFiles_checked = false;
        public bool b_Word_checked = false;
        public bool b_Excel_checked = false;
        public bool b_PPT_checked = false;
        public bool b_PDF_checked = false;
        public bool b_Images_checked = false;
        public bool b_Audio_checked = false;
        public bool b_Video_checked = false;
        public bool b_Email_checked = false;
        public bool b_Others_checked = false;
        public bool b_Today_checked = false;
        public bool b_Yesterday_checked = false;
        public bool b_Onemnth_checked = false;
        public bool b_LastSvnDays_checked = false;
        public bool b_CustomDays_checked = false;
        public bool b_Onemb_checked = false;
        public bool b_HundrMb_checked = false;
        public bool b_OneGb_checked = false;
        public bool b_Range_checked = false;
        public bool b_Document_checked = false;
        /// <summary>
        /// Filled from the two date pickers only inside apply_Click; between applies they keep
        /// their last values even if the pickers change.
        /// </summary>
        public DateTime FromDays;
        public DateTime ToDays;
        public AdvancedFilter()
        {
            // InitializeComponent creates the named controls, so it has to run before the picker
            // assignments below touch FromDate and ToDate.
            InitializeComponent();
            ListAdd();
            // DateTime.Today carries a midnight time, so FromDays and ToDays both equal today's
            // midnight until the user picks other dates and applies.
            FromDate.SelectedDate = DateTime.Today;
            ToDate.SelectedDate = DateTime.Today;
        }
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches one or more characters outside 0–9; setting Handled to true
            // drops the typed text. Example: "7" has no match and is accepted, while "a" or "-"
            // matches and is rejected. Empty text also has no match and passes.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Appends the ten category lists in the same order as the first ten entries of
        /// FilterBoolValue (images, audio, video, other, Word, Excel, PPT, PDF, document, email),
        /// so position i in one lines up with position i in the other. Nothing is cleared first, so
        /// each call adds ten more entries. Exceptions are swallowed, which can leave the list
        /// partly filled.
        /// </summary>
        public void ListAdd()
        {
            try
            {
                Global.FilterLists.Add(Global.ImagesFilter);
                Global.FilterLists.Add(Global.AudioFilter);
                Global.FilterLists.Add(Global.VideoFilter);
                Global.FilterLists.Add(Global.OtherFilter);
                Global.FilterLists.Add(Global.Word);
                Global.FilterLists.Add(Global.Excel);
                Global.FilterLists.Add(Global.PPT);
                Global.FilterLists.Add(Global.PDF);
                Global.FilterLists.Add(Global.DocumentFilter);
                Global.FilterLists.Add(Global.EmailFilter);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Publishes the current fields without reading the date pickers, touching the tree page or
        /// hiding the window; it performs the same publishing steps as apply_Click and nothing
        /// else. FilterBoolValue gets 12 values, DateFilters 5 and FilesizeFilter 4, and each list
        /// is copied into OldBoolValue right after it is filled. The result is 21 snapshot entries
        /// at indices 0–11, 12–16 and 17–20.
        /// </summary>
        public void filterboolvalueUpdate()
        {
            try
            {
                // OldBoolValue is emptied and then rebuilt purely by appending, so its layout
                // depends on this exact fill order; AF_Close reads it by fixed index.
                Global.OldBoolValue.Clear();
                // The clear is skipped only when the list is already empty; either way the list
                // ends up holding just the twelve values added below.
                int j = (from r in Global.FilterBoolValue select r).Count();
                if (j > 0)
                {
                    Global.FilterBoolValue.Clear();
                }
                Global.FilterBoolValue.Add(b_Images_checked);
                Global.FilterBoolValue.Add(b_Audio_checked);
                Global.FilterBoolValue.Add(b_Video_checked);
                Global.FilterBoolValue.Add(b_Others_checked);
                Global.FilterBoolValue.Add(b_Word_checked);
                Global.FilterBoolValue.Add(b_Excel_checked);
                Global.FilterBoolValue.Add(b_PPT_checked);
                Global.FilterBoolValue.Add(b_PDF_checked);
                Global.FilterBoolValue.Add(b_Document_checked);
                Global.FilterBoolValue.Add(b_Email_checked);
                Global.FilterBoolValue.Add(b_DeletedFIles_checked);
                Global.FilterBoolValue.Add(b_ExistingFiles_checked);
                // Copies all twelve entries, so OldBoolValue[0..11] equals FilterBoolValue in the
                // same order.
                for (int i = 0; i < Global.FilterBoolValue.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.FilterBoolValue[i]);
                }
                if (Global.DateFilters.Count > 0)
                {
                    Global.DateFilters.Clear();
                }
                Global.DateFilters.Add(b_Today_checked);
                Global.DateFilters.Add(b_Yesterday_checked);
                Global.DateFilters.Add(b_Onemnth_checked);
                Global.DateFilters.Add(b_LastSvnDays_checked);
                Global.DateFilters.Add(b_CustomDays_checked);
                for (int i = 0; i < Global.DateFilters.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.DateFilters[i]);
                }
                if (Global.FilesizeFilter.Count > 0)
                {
                    Global.FilesizeFilter.Clear();
                }
                Global.FilesizeFilter.Add(b_Onemb_checked);
                Global.FilesizeFilter.Add(b_HundrMb_checked);
                Global.FilesizeFilter.Add(b_OneGb_checked);
                Global.FilesizeFilter.Add(b_Range_checked);
                for (int i = 0; i < Global.FilesizeFilter.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.FilesizeFilter[i]);
                }
            }
            catch (Exception er)
            {

            }

        }
        /// <summary>
        /// Apply button: sets AllFiles on the tree page, makes sure some deleted/existing choice is
        /// on, reads the date pickers, publishes every flag, works out bDateOrSizeFilterOn,
        /// refreshes the tree selection and hides the dialog. Any exception is swallowed, so a
        /// failure skips the remaining steps and leaves the window shown.
        /// </summary>
        private void apply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // AllFiles is turned off as soon as any category is picked on the tree page or in
                // this dialog. Example: tree Images checked and every dialog box clear; the tree
                // group is not all false, the negation is true, and AllFiles becomes false.
                if (!(Global.TreePagexaml.Audio.IsChecked == false
                    && Global.TreePagexaml.Video.IsChecked == false
                    && Global.TreePagexaml.Documents.IsChecked == false
                    && Global.TreePagexaml.Email.IsChecked == false
                    && Global.TreePagexaml.Images.IsChecked == false
                    && Global.TreePagexaml.Other.IsChecked == false)
                    || (Word.IsChecked == true
                    || Audio.IsChecked == true
                    || Video.IsChecked == true
                    || Excel.IsChecked == true
                    || Ppt.IsChecked == true
                    || PDF.IsChecked == true
                    || Images.IsChecked == true
                    || Email.IsChecked == true
                    || Others.IsChecked == true))
                {
                    Global.TreePagexaml.AllFiles.IsChecked = false;
                }
                // The opposite case: AllFiles is turned on only when every tree category and every
                // dialog type box is exactly false. A dialog box left in the null state, with
                // everything else false, meets neither test, so AllFiles keeps its previous value.
                if ((Global.TreePagexaml.Audio.IsChecked == false
                    && Global.TreePagexaml.Video.IsChecked == false
                    && Global.TreePagexaml.Documents.IsChecked == false
                    && Global.TreePagexaml.Email.IsChecked == false
                    && Global.TreePagexaml.Images.IsChecked == false
                    && Global.TreePagexaml.Other.IsChecked == false)
                    && (Word.IsChecked == false
                    && Audio.IsChecked == false
                    && Video.IsChecked == false
                    && Excel.IsChecked == false
                    && Ppt.IsChecked == false
                    && PDF.IsChecked == false
                    && Images.IsChecked == false
                    && Email.IsChecked == false
                    && Others.IsChecked == false))
                {
                    Global.TreePagexaml.AllFiles.IsChecked = true;
                }
                // When both status globals are off, both status boxes are checked again, which is
                // the same state clear_Click sets.
                if (Global.ShowDeletedFiles == false
                    && Global.ShowExistingFiles == false)
                {
                    ExistingFiels.IsChecked = true;
                    DeletedFiles.IsChecked = true;
                }
                // Repeats the steps of filterboolvalueUpdate; both copies have to keep the same
                // order because AF_Close reads OldBoolValue by position.
                Global.OldBoolValue.Clear();
                int j = (from r in Global.FilterBoolValue select r).Count();
                if (j > 0)
                {
                    Global.FilterBoolValue.Clear();
                }
                // SelectedDate is nullable; an empty picker boxes to null, which
                // Convert.ToDateTime turns into DateTime.MinValue instead of throwing.
                FromDays = Convert.ToDateTime(FromDate.SelectedDate);
                ToDays = Convert.ToDateTime(ToDate.SelectedDate);
                // These fields hold whatever the handlers last wrote; a box whose handler has not
                // fired since the last restore still contributes its earlier value.
                Global.FilterBoolValue.Add(b_Images_checked);
                Global.FilterBoolValue.Add(b_Audio_checked);
                Global.FilterBoolValue.Add(b_Video_checked);
                Global.FilterBoolValue.Add(b_Others_checked);
                Global.FilterBoolValue.Add(b_Word_checked);
                Global.FilterBoolValue.Add(b_Excel_checked);
                Global.FilterBoolValue.Add(b_PPT_checked);
                Global.FilterBoolValue.Add(b_PDF_checked);
                Global.FilterBoolValue.Add(b_Document_checked);
                Global.FilterBoolValue.Add(b_Email_checked);
                Global.FilterBoolValue.Add(b_DeletedFIles_checked);
                Global.FilterBoolValue.Add(b_ExistingFiles_checked);
                for (int i = 0; i < Global.FilterBoolValue.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.FilterBoolValue[i]);
                }
                if (Global.DateFilters.Count > 0)
                {
                    Global.DateFilters.Clear();
                }
                Global.DateFilters.Add(b_Today_checked);
                Global.DateFilters.Add(b_Yesterday_checked);
                Global.DateFilters.Add(b_Onemnth_checked);
                Global.DateFilters.Add(b_LastSvnDays_checked);
                Global.DateFilters.Add(b_CustomDays_checked);
                for (int i = 0; i < Global.DateFilters.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.DateFilters[i]);
                }
                if (Global.FilesizeFilter.Count > 0)
                {
                    Global.FilesizeFilter.Clear();
                }
                Global.FilesizeFilter.Add(b_Onemb_checked);
                Global.FilesizeFilter.Add(b_HundrMb_checked);
                Global.FilesizeFilter.Add(b_OneGb_checked);
                Global.FilesizeFilter.Add(b_Range_checked);
                for (int i = 0; i < Global.FilesizeFilter.Count(); i++)
                {
                    Global.OldBoolValue.Add(Global.FilesizeFilter[i]);
                }
                // bDateOrSizeFilterOn is true only when at least one date or size option is on. Type and
                // status flags alone leave it false. The size list is scanned only if no date flag
                // was set.
                Global.bDateOrSizeFilterOn = false;
                for (int i = 0; i < Global.DateFilters.Count(); i++)
                {
                    if (Global.DateFilters[i])
                    {
                        Global.bDateOrSizeFilterOn = true;
                        break;
                    }
                }
                if (!Global.bDateOrSizeFilterOn)
                {
                    for (int i = 0; i < Global.FilesizeFilter.Count(); i++)
                    {
                        if (Global.FilesizeFilter[i])
                        {
                            Global.bDateOrSizeFilterOn = true;
                            break;
                        }
                    }
                }
                // Quick-scan nodes take priority; the deep-scan update runs only when
                // q_DeepScanNodes is null and DeepScanNodes is set, and if both are null the tree
                // is not refreshed.
                if (Global.TreePagexaml.q_DeepScanNodes != null)
                {
                    Global.TreePagexaml.updateIsselectedQuick(Global.TreePagexaml.q_DeepScanNodes, Global.TreePagexaml.q_parent.Children);
                }
                else if (Global.TreePagexaml.DeepScanNodes != null)
                {
                    Global.TreePagexaml.updateIsselectedDeep(Global.TreePagexaml.parent.ChildrenDeep, Global.TreePagexaml.DeepScanNodes);
                    // After the deep update, the deep-scan node itself is marked selected; the
                    // quick path does no such step.
                    Global.TreePagexaml.DeepScanNodes.IsSelected = true;
                }
                // Hides the window held in Global.advancefiltertab rather than calling Hide on
                // this, then the instance stays alive for the next showing.
                Global.advancefiltertab.Hide();
            }
            catch (Exception ef)
            {

            }
        }
        /// <summary>
        /// Mirrors Word into b_Word_checked; the else branch sends both false and the null state to
        /// false. The handlers for Excel, Ppt and PDF below follow the same rule.
        /// </summary>
        private void Word_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Word.IsChecked == true)
                {
                    b_Word_checked = true;
                }
                else
                    b_Word_checked = false;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern as Word_Checked for the Excel box and b_Excel_checked.
        /// </summary>
        private void Excel_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Excel.IsChecked == true)
                {
                    b_Excel_checked = true;
                }
                else
                    b_Excel_checked = false;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern as Word_Checked for the Ppt box and b_PPT_checked.
        /// </summary>
        private void Ppt_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Ppt.IsChecked == true)
                {
                    b_PPT_checked = true;
                }
                else
                    b_PPT_checked = false;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern as Word_Checked for the PDF box and b_PDF_checked.
        /// </summary>
        private void PDF_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PDF.IsChecked == true)
                {
                    b_PDF_checked = true;
                }
                else
                    b_PDF_checked = false;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Mirrors Images into b_Images_checked; null counts as unchecked. Audio, Video and Others
        /// below follow the same rule.
        /// </summary>
        private void Images_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Images.IsChecked == true)
                {
                    b_Images_checked = true;
                }
                else
                {
                    b_Images_checked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern as Images_Checked for the Audio box.
        /// </summary>
        private void Audio_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Audio.IsChecked == true)
                {
                    b_Audio_checked = true;
                }
                else
                {
                    b_Audio_checked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same pattern as Images_Checked for the Video box.
        /// </summary>
        private void Video_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Video.IsChecked == true)
                {
                    b_Video_checked = true;
                }
                else
                {
                    b_Video_checked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Unlike the other type handlers, unchecking Email here also unchecks Email on the tree
        /// page at once, without waiting for Apply; checking it leaves the tree box alone.
        /// </summary>
        private void Email_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Email.IsChecked == true)
                {
                    b_Email_checked = true;
                }
                else
                {
                    b_Email_checked = false;
                    Global.TreePagexaml.Email.IsChecked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void Others_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Others.IsChecked == true)
                {
                    b_Others_checked = true;
                }
                else
                {
                    b_Others_checked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shows StackRange and sets b_Range_checked when checked, hides it and clears the flag
        /// when unchecked. A null state hits neither branch and leaves both unchanged.
        /// Visibility.Hidden keeps the panel's layout space, unlike Collapsed.
        /// </summary>
        private void Range_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RangeCheck.IsChecked == true)
                {
                    StackRange.Visibility = Visibility.Visible;
                    b_Range_checked = true;
                }
                else if (RangeCheck.IsChecked == false)
                {
                    StackRange.Visibility = Visibility.Hidden;
                    b_Range_checked = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same show and hide logic as Range_Selected, for StackRangeOne and b_CustomDays_checked;
        /// a null state changes nothing.
        /// </summary>
        private void CustomCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CustomCheck.IsChecked == true)
                {
                    StackRangeOne.Visibility = Visibility.Visible;
                    b_CustomDays_checked = true;
                }
                else if (CustomCheck.IsChecked == false)
                {
                    StackRangeOne.Visibility = Visibility.Hidden;
                    b_CustomDays_checked = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Mirrors OneGB into b_OneGb_checked, with null counting as unchecked; the other date and
        /// size handlers below follow the same pattern.
        /// </summary>
        private void OneGB_Checked_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OneGB.IsChecked == true)
                    b_OneGb_checked = true;
                else
                    b_OneGb_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for the Today box and b_Today_checked.
        /// </summary>
        private void Today_Checked_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Today.IsChecked == true)
                {
                    b_Today_checked = true;
                }
                else
                {
                    b_Today_checked = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for the Yesterday box and b_Yesterday_checked.
        /// </summary>
        private void Yesterday_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Yesterday.IsChecked == true)
                    b_Yesterday_checked = true;
                else
                    b_Yesterday_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for LastSvnDays and b_LastSvnDays_checked.
        /// </summary>
        private void LastSvnDays_Checked_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LastSvnDays.IsChecked == true)
                    b_LastSvnDays_checked = true;
                else
                    b_LastSvnDays_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for LastOneMnth, which feeds b_Onemnth_checked.
        /// </summary>
        private void LastOneMnth_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (LastOneMnth.IsChecked == true)
                    b_Onemnth_checked = true;
                else
                    b_Onemnth_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for OneMb and b_Onemb_checked.
        /// </summary>
        private void OneMb_Checked_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OneMb.IsChecked == true)
                    b_Onemb_checked = true;
                else
                    b_Onemb_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern for HundMB and b_HundrMb_checked.
        /// </summary>
        private void HundMB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HundMB.IsChecked == true)
                    b_HundrMb_checked = true;
                else
                    b_HundrMb_checked = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resets the dialog: every type, date and size box off, both status boxes on, and the
        /// fields to match. The Global lists and OldBoolValue are left alone until Apply, so
        /// dismissing right after Clear restores the last applied state through AF_Close. The date
        /// pickers and b_Document_checked are not reset here.
        /// </summary>
        private void clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Word.IsChecked = false;
                Audio.IsChecked = false;
                Video.IsChecked = false;
                Excel.IsChecked = false;
                Ppt.IsChecked = false;
                PDF.IsChecked = false;
                Images.IsChecked = false;
                Email.IsChecked = false;
                Others.IsChecked = false;
                Today.IsChecked = false;
                Yesterday.IsChecked = false;
                LastSvnDays.IsChecked = false;
                LastOneMnth.IsChecked = false;
                CustomCheck.IsChecked = false;
                OneMb.IsChecked = false;
                HundMB.IsChecked = false;
                OneGB.IsChecked = false;
                RangeCheck.IsChecked = false;
                // Both status boxes on is the default, and it matches the fallback apply_Click
                // uses when both status globals are off.
                DeletedFiles.IsChecked = true;
                ExistingFiels.IsChecked = true;
                b_DeletedFIles_checked = true;
                b_ExistingFiles_checked = true;
                b_Word_checked = false;
                b_Excel_checked = false;
                b_PPT_checked = false;
                b_PDF_checked = false;
                b_Images_checked = false;
                b_Audio_checked = false;
                b_Video_checked = false;
                b_Email_checked = false;
                b_Others_checked = false;
                b_Today_checked = false;
                b_Yesterday_checked = false;
                b_LastSvnDays_checked = false;
                b_Onemnth_checked = false;
                b_CustomDays_checked = false;
                b_Onemb_checked = false;
                b_HundrMb_checked = false;
                b_OneGb_checked = false;
                b_Range_checked = false;
            }
            catch (Exception ef)
            {

            }
        }

        /// <summary>
        /// Unlike the type handlers, this writes Global.ShowDeletedFiles immediately rather than at
        /// Apply; apply_Click's status check reads that global.
        /// </summary>
        private void DeletedFiles_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DeletedFiles.IsChecked == true)
                {
                    b_DeletedFIles_checked = true;
                    Global.ShowDeletedFiles = true;
                }
                else
                {
                    b_DeletedFIles_checked = false;
                    Global.ShowDeletedFiles = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same immediate global write as DeletedFiles_Checked, here for Global.ShowExistingFiles.
        /// </summary>
        private void ExistingFiels_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ExistingFiels.IsChecked == true)
                {
                    b_ExistingFiles_checked = true;
                    Global.ShowExistingFiles = true;

                }
                else
                {
                    b_ExistingFiles_checked = false;
                    Global.ShowExistingFiles = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Takes no action; this class reads no size range values, only b_Range_checked.
        /// </summary>
        private void FromSize_Selected(object sender, RoutedEventArgs e)
        {
        }

        private void ToSize_Selected(object sender, RoutedEventArgs e)
        {
        }

        private void FromSize_Selected_1(object sender, RoutedEventArgs e)
        {

        }

        private void ToSize_Selected_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Dismiss path. Fields are restored from OldBoolValue by fixed position: 0–9 types, 10–11
        /// deleted and existing, 12–16 date, 17–20 size. Then they are appended to the Global
        /// lists, the boxes are set back, and the window is hidden. There is no try block, and the
        /// indexing needs all 21 entries, which exist only after apply_Click or
        /// filterboolvalueUpdate has run. Example: the user checks PDF and then closes;
        /// OldBoolValue[7] is still false from the last Apply, so b_PDF_checked and the PDF box
        /// return to false.
        /// </summary>
        private void AF_Close(object sender, RoutedEventArgs e)
        {
            b_Images_checked = Global.OldBoolValue[0];
            b_Audio_checked = Global.OldBoolValue[1];
            b_Video_checked = Global.OldBoolValue[2];
            b_Others_checked = Global.OldBoolValue[3];
            b_Word_checked = Global.OldBoolValue[4]; ;
            b_Excel_checked = Global.OldBoolValue[5];
            b_PPT_checked = Global.OldBoolValue[6];
            b_PDF_checked = Global.OldBoolValue[7];
            b_Document_checked = Global.OldBoolValue[8];
            b_Email_checked = Global.OldBoolValue[9];
            b_DeletedFIles_checked = Global.OldBoolValue[10];
            b_ExistingFiles_checked = Global.OldBoolValue[11];
            b_Today_checked = Global.OldBoolValue[12];
            b_Yesterday_checked = Global.OldBoolValue[13];
            b_Onemnth_checked = Global.OldBoolValue[14];
            b_LastSvnDays_checked = Global.OldBoolValue[15];
            b_CustomDays_checked = Global.OldBoolValue[16];
            b_Onemb_checked = Global.OldBoolValue[17];
            b_HundrMb_checked = Global.OldBoolValue[18];
            b_OneGb_checked = Global.OldBoolValue[19];
            b_Range_checked = Global.OldBoolValue[20];

            // These Adds append to the shared lists without clearing them first, whereas
            // apply_Click and filterboolvalueUpdate clear each list before refilling it.
            Global.FilterBoolValue.Add(b_Images_checked);
            Global.FilterBoolValue.Add(b_Audio_checked);
            Global.FilterBoolValue.Add(b_Video_checked);
            Global.FilterBoolValue.Add(b_Others_checked);
            Global.FilterBoolValue.Add(b_Word_checked);
            Global.FilterBoolValue.Add(b_Excel_checked);
            Global.FilterBoolValue.Add(b_PPT_checked);
            Global.FilterBoolValue.Add(b_PDF_checked);
            Global.FilterBoolValue.Add(b_Document_checked);
            Global.FilterBoolValue.Add(b_Email_checked);
            Global.FilterBoolValue.Add(b_DeletedFIles_checked);
            Global.FilterBoolValue.Add(b_ExistingFiles_checked);
            Global.DateFilters.Add(b_Today_checked);
            Global.DateFilters.Add(b_Yesterday_checked);
            Global.DateFilters.Add(b_Onemnth_checked);
            Global.DateFilters.Add(b_LastSvnDays_checked);
            Global.DateFilters.Add(b_CustomDays_checked);
            Global.FilesizeFilter.Add(b_Onemb_checked);
            Global.FilesizeFilter.Add(b_HundrMb_checked);
            Global.FilesizeFilter.Add(b_OneGb_checked);
            Global.FilesizeFilter.Add(b_Range_checked);
            // Boxes are set from the restored fields so the dialog shows the last applied choices
            // the next time it is shown.
            Word.IsChecked = b_Word_checked;
            Audio.IsChecked = b_Audio_checked;
            Video.IsChecked = b_Video_checked;
            Excel.IsChecked = b_Excel_checked;
            Ppt.IsChecked = b_PPT_checked;
            PDF.IsChecked = b_PDF_checked;
            Images.IsChecked = b_Images_checked;
            Email.IsChecked = b_Email_checked;
            Others.IsChecked = b_Others_checked;
            Today.IsChecked = b_Today_checked;
            Yesterday.IsChecked = b_Yesterday_checked;
            LastSvnDays.IsChecked = b_LastSvnDays_checked;
            LastOneMnth.IsChecked = b_Onemnth_checked;
            CustomCheck.IsChecked = b_CustomDays_checked;
            OneMb.IsChecked = b_Onemb_checked;
            HundMB.IsChecked = b_HundrMb_checked;
            OneGB.IsChecked = b_OneGb_checked;
            RangeCheck.IsChecked = b_Range_checked;
            DeletedFiles.IsChecked = b_DeletedFIles_checked;
            ExistingFiels.IsChecked = b_ExistingFiles_checked;
            // Hides instead of closing, so the instance and its restored fields stay available for
            // reuse.
            this.Hide();
        }

        /// <summary>
        /// The title bar's X takes the path of the window's own X while it is shown; a hidden
        /// window closes with the program.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsVisible) return;
            e.Cancel = true;
            // AF_Close does not read its event args, so passing null is accepted here.
            AF_Close(sender, null);
        }
    }
}
