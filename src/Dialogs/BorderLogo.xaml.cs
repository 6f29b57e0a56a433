/*
 * Shows a modal message window whose icon, texts and set of up to five buttons are picked by a key
 * string given to the constructor. It then appends the key and the labels of the visible buttons
 * to a log file. The button handlers and the close handler switch on that key and report the
 * user's choice by writing static fields on Global or Scan before closing, so callers read those
 * fields after ShowDialog returns. Keys without a case fall back to matching the clicked button's
 * label or the title-bar text. Public setters let the saving code update the progress texts, the
 * percentage and the rename box while the window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for BorderLogo.xaml
    /// </summary>
    public partial class BorderLogo : Window
    {
        public System.Drawing.Image SaveDBimg = null;
        /// <summary>
        /// This dialog's own message. Every click handler below branches on it, so a nested dialog
        /// of this class, which overwrites Global.szMessage, does not change what these buttons do.
        /// </summary>
        private string szMessage = "";
        /// <summary>
        /// Configures the window from message in three steps. First it hides the elements that only
        /// some keys use and resets the body width to 380. Next the switch turns on the icon, texts
        /// and buttons that the key needs. Last it logs the key and the labels of the buttons left
        /// visible. A key that matches no case skips the middle step, so the icon, titles, body
        /// text and buttons keep their XAML values, apart from the elements hidden in the first
        /// step.
        /// </summary>
        public BorderLogo(string message)
        {
            // Must run first: it loads the XAML and assigns every named element used below, and
            // those fields are null until it has run.
            InitializeComponent();
            // Global.szMessage stays the shared record of the latest dialog for the callers that
            // read it; the handlers use szMessage.
            Global.szMessage = message;
            szMessage = message;
            // One BitmapImage serves whichever case runs. BeginInit/EndInit may be done only once
            // per instance, and that holds because exactly one case executes. Keys that load no
            // icon leave bit3 unused, and the Image keeps its XAML source or is hidden.
            BitmapImage bit3 = new BitmapImage();
            // Elements that only certain keys show start hidden here, so each case only has to
            // make visible the ones it needs. A case that never mentions them, for example
            // Exit_App, leaves them hidden.
            CircularSave.Visibility = Visibility.Hidden;
            WaitGifImage.Visibility = Visibility.Hidden;
            SaveDBLabel.Visibility = Visibility.Hidden;
            SaveDBLabel1.Visibility = Visibility.Hidden;
            Skltn_Border_Logo_Content_TotalDS.Visibility = Visibility.Hidden;
            Skltn_Border_Logo_Orange_Subtitle.Visibility = Visibility.Hidden;
            // Default body width. Quick_Completed and Bad_Sector widen it to 400 for their longer
            // text, and every other key keeps 380.
            Skltn_Border_Logo_Content.Width = 380;
            Skltn_Border_Logo_Check.Visibility = Visibility.Hidden;

            // Exact, case-sensitive match on the key. Every case sets the visibility of all five
            // buttons, so the log written after the switch reflects only that case's choices. For
            // example, Save_Same_Drive leaves Btn3 and Btn4 visible.
            switch (message)
            {
                // Two-button confirmation. Btn3 (Cancel) sets Global.bSaveConfirm to false and
                // Btn4 (Save) sets it to true. Closing through CommonClose also writes false.
                case "Save_Same_Drive":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    // OnLoad decodes the whole image at EndInit and keeps it in memory, so the
                    // source stream is not held open for the lifetime of the bitmap.
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "You are trying to save data on the same partition/drive from which you are recovering data. To avoid data loss, it is highly advisable to save recovered data on a different drive or partition.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Save";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // The only key that makes the hyperlink element visible. OK (Btn5) only closes and
                // writes no flag.
                case "Contact_Support":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/contact-support-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Support";
                    Skltn_Border_Logo_Title.Text = "Contact support";
                    Skltn_Border_Logo_Content.Text = "Didn't find the data you are looking for?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;
                  

                // Informational key. The single OK button (Btn5) closes without writing any flag,
                // as it does for most one-button keys below.
                case "Cant_Preview":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/preview-not-available-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Preview";
                    Skltn_Border_Logo_Title.Text = "Preview";
                    Skltn_Border_Logo_Content.Text = "Corrupted file, cannot preview.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Progress mode with no static icon. The CircularSave ring, both SaveDB labels and
                // the elapsed, remaining and saved texts are shown, and callers fill them through
                // the Save...TextChange and SavePercentageTextChange methods. Btn5 is Cancel: in
                // Btn5_click it closes the window and calls Global.TreePagexaml.Cancelling_Save.
                // CommonClose instead keeps this window open and stacks a Saving_In_Progress alert
                // on top of it.
                case "Saving_Recovery_Files":
                    // CircularSave starts hidden at the top of the constructor, and this is the
                    // only key that shows it.
                    CircularSave.Visibility = Visibility.Visible;
                    WaitGifImage.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Img.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Top.Text = "Saving recovered files";
                    Skltn_Border_Logo_Title.Text = "Saving in progress, please wait...";
                    Skltn_Border_Logo_Content.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    // Both labels start hidden, and only this key makes them visible.
                    SaveDBLabel.Visibility = Visibility.Visible;
                    SaveDBLabel1.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Cancel";
                    break;

                // Completion screen for file saving. The remaining time is forced to 00:00:00,
                // while the elapsed and saved texts stay visible and show whatever the caller
                // writes through the public setters on this new instance. Both OK and CommonClose
                // clear Global.CalledSaveComp before closing.
                case "Saving_Recovery_Files_Completed":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Artboard 18.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Saving successful";
                    Skltn_Border_Logo_Title.Text = "Saving process completed successfully";
                    Skltn_Border_Logo_Content.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Time_Remaining_Text.Text = "Time Remaining: 00:00:00";
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Notice that the session was saved. OK (Btn5) only closes.
                case "Saving_Completed":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Artboard 18.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Saving completed";
                    Skltn_Border_Logo_Title.Text = "Saving completed";
                    Skltn_Border_Logo_Content.Text = "Current recovery session saved. You will not need to re-scan again. " +
                        "Open this recovery session at a later time and save on scanning time.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Shown for predefined file types. OK (Btn5) only closes.
                case "Cant_Delete_Types":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Information-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Information";
                    Skltn_Border_Logo_Title.Text = "Information";
                    Skltn_Border_Logo_Content.Text = "You can't delete the predefined file types.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // The heading carries the message, and the body text is set to an empty string
                // rather than hidden.
                case "Disk_Image_Complete":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/disk-imaging-completed-successfully-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Disk image";
                    Skltn_Border_Logo_Title.Text = "Disk imaging completed successfully";
                    Skltn_Border_Logo_Content.Text = "";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Same icon and layout as Disk_Image_Complete, with a waiting heading. Its Cancel
                // (Btn5) only closes this window and writes no flag.
                case "Disk_Image_Progress":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/disk-imaging-completed-successfully-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Disk image";
                    Skltn_Border_Logo_Title.Text = "Disk imaging in progress, please wait...";
                    Skltn_Border_Logo_Content.Text = "";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Cancel";
                    break;

                // Exit confirmation. Btn3 (Cancel) sets Global.bMessageresult to false and Btn4
                // (Exit) sets it to true. CommonClose has no case for this key, so it only closes
                // and leaves bMessageresult at whatever value it already held.
                case "Exit_App":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/exit-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Exit";
                    Skltn_Border_Logo_Title.Text = "Exit DalvoVel Software";
                    Skltn_Border_Logo_Content.Text = "Do you want to exit DalvoVel Software?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Exit";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // The only key that uses the text box and four buttons. The choice goes back
                // through Scan.n_renamedialog: Skip (Btn1) gives 4, Skip all (Btn2) gives 7,
                // Rename (Btn4) gives 2 together with Scan.renamedfile taken from the text box,
                // and Rename all (Btn5) gives 8. Nameupdation fills the box with the name passed
                // to it.
                case "File_Rename":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/rename-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Rename";
                    Skltn_Border_Logo_Title.Text = "Rename";
                    Skltn_Border_Logo_Content.Text = "Name already exists, provide new name.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn1_Text.Text = "Skip";
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn2_Text.Text = "Skip all";
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Rename";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Rename all";
                    break;

                // The 200 MB figure is display text only; this class does not check any file size.
                case "Preview_Large":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/preview-not-available-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Preview";
                    Skltn_Border_Logo_Title.Text = "Preview";
                    Skltn_Border_Logo_Content.Text = "File size too large to preview.\r\nMaximum file size limit 200 MB";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                case "Preview_Not_Available":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/preview-not-available-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Preview";
                    Skltn_Border_Logo_Title.Text = "Preview";
                    Skltn_Border_Logo_Content.Text = "Preview is not available for this file type.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Alert saying a scan is running. OK only closes; nothing here stops the scan.
                case "Scanning_In_Progress":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Scan is in progress. Please stop current process.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Besides the usual fields, this key shows the orange subtitle and widens the body
                // from 380 to 400. OK (Btn5) closes the window and then activates the main window.
                case "Quick_Completed":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/select-and-scan-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Quick Scan completed";
                    Skltn_Border_Logo_Title.Text = "Quick Scan completed";
                    // Only Quick_Completed and Saved_Free_Restricted show the orange subtitle.
                    // Every other key keeps it hidden after the constructor's reset.
                    Skltn_Border_Logo_Orange_Subtitle.Text = "Deep Scan started";
                    Skltn_Border_Logo_Orange_Subtitle.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Content.Width = 400;
                    Skltn_Border_Logo_Content.Text = "Complete drive will be scanned for traces of lost files Important: You can Preview / Save while scan is in progress";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;
                // Deep_Completed, Deep_Aborted and Quick_Aborted share one layout and differ only
                // in icon and texts. Each one's OK only closes.
                case "Deep_Completed":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/select-and-scan-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Scanning completed";
                    Skltn_Border_Logo_Title.Text = "Scanning completed";
                    Skltn_Border_Logo_Content.Text = "DalvoVel Software completed the scanning process, select the files to recover.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;
                case "Deep_Aborted":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/abort-scanning-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Deep Scan aborted";
                    Skltn_Border_Logo_Title.Text = "Deep Scan aborted";
                    Skltn_Border_Logo_Content.Text = "DalvoVel Software aborted the deep scanning process, select the files to recover.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;
                case "Quick_Aborted":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/abort-scanning-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Quick Scan aborted";
                    Skltn_Border_Logo_Title.Text = "Quick Scan aborted";
                    Skltn_Border_Logo_Content.Text = "DalvoVel Software aborted the quick scanning process, select the files to recover.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;


                // Cancel (Btn3) and Yes (Btn4) both only close, and neither writes a Global flag
                // in this class.
                case "Delete_File_Type":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/delete-file-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Delete File Type";
                    Skltn_Border_Logo_Title.Text = "Delete File Type";
                    Skltn_Border_Logo_Content.Text = "Do you really want to delete the file type?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Yes";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // As with Delete_File_Type, Cancel and Stop both only close without writing a
                // flag.
                case "Abort_Recovering":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/abort-recovering-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Abort recovering";
                    Skltn_Border_Logo_Title.Text = "Abort recovering";
                    Skltn_Border_Logo_Content.Text = "Do you really want DalvoVel Software to stop the recovering process?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Stop";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // Btn3 (Cancel) sets Global.bAbortScan to false and Btn4 (Stop) sets it to true.
                case "Abort_Scanning":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/abort-scanning-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Abort scanning";
                    Skltn_Border_Logo_Title.Text = "Abort scanning";
                    Skltn_Border_Logo_Content.Text = "Do you really want DalvoVel Software to stop the scanning process?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Stop";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // Reuses the abort-scanning icon. Cancel sets Global.bMessageresult to false and
                // Stop sets it to true.
                case "Abort_Saving":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/abort-scanning-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Abort saving";
                    Skltn_Border_Logo_Title.Text = "Abort saving";
                    Skltn_Border_Logo_Content.Text = "Do you really want DalvoVel Software to stop the saving process?";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn3_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Stop";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Hidden;
                    break;

                // The button roles differ from the other two-button keys: Btn4 is Cancel
                // (bMessageresult false) and Btn5 is Save (bMessageresult true). CommonClose
                // instead sets Global.bCommonClose to true without touching bMessageresult, so a
                // caller can tell a dismissal through CommonClose from either button.
                case "Save_Recovery_Session":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/save-recovery-session-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Save recovery session";
                    Skltn_Border_Logo_Title.Text = "Save recovery session";
                    Skltn_Border_Logo_Content.Text = "Recommended!! Save current recovery session now. You will not need to re-scan again.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Save";
                    break;

                // A separate BitmapImage is loaded from a GIF on disk under Global.imagePath
                // rather than from a pack resource, and is handed to WpfAnimatedGif so it
                // animates. bit3 stays uninitialized for this key. Cancel (Btn5) stops the session
                // save and deletes its file.
                case "Saving_Recovery_Session":
                    BitmapImage CircularBi = new BitmapImage();
                    CircularBi.BeginInit();
                    // Uri(string) needs an absolute path here, so Global.imagePath must be rooted.
                    // A relative value makes the constructor throw UriFormatException before the
                    // window is shown.
                    CircularBi.UriSource = new Uri(Global.imagePath + "\\1-Loading-please-wait_GrayBG.gif");
                    CircularBi.CacheOption = BitmapCacheOption.OnLoad;
                    CircularBi.EndInit();
                    // The animated source is set on WaitGifImage, so WaitGifImage is shown and the static image
                    // and the progress ring are hidden.
                    WpfAnimatedGif.ImageBehavior.SetAnimatedSource(WaitGifImage, CircularBi);

                    WaitGifImage.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Img.Visibility = Visibility.Hidden;
                    CircularSave.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Top.Text = "Saving";
                    Skltn_Border_Logo_Title.Text = "Saving";
                    Skltn_Border_Logo_Content.Text = "DalvoVel Software is saving current recovery session, please wait...";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Cancel";
                    break;

                // Select_Scan and Select_Scan_Physical differ only in their body text. Each one's
                // OK only closes.
                case "Select_Scan":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/select-and-scan-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Select and scan";
                    Skltn_Border_Logo_Title.Text = "Select and scan";
                    Skltn_Border_Logo_Content.Text = "Select a drive or location to \"Scan\"";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;
                case "Select_Scan_Physical":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/select-and-scan-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Select and scan";
                    Skltn_Border_Logo_Title.Text = "Select and scan";
                    Skltn_Border_Logo_Content.Text = "Select a drive to \"Scan\"";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // This is the alert that CommonClose opens over the file-saving window. Its OK
                // closes only this alert.
                case "Saving_In_Progress":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Saving is in progress. Please stop current process.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // Plain alert. OK only closes and writes no flag, the same as
                // Insufficient_Memory_Save below.
                case "Load_Session_No_Disk":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Please check the desired disk is connected or not.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                case "Insufficient_Memory_Save":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Insufficient disk space to store selected data.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // No thanks (Btn4) only closes. Sure (Btn5) looks up a feedback address in the
                // registry and opens it, falling back to Global.OpenLink, and then closes.
                case "Feedback":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/feedback-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Feedback";
                    Skltn_Border_Logo_Title.Text = "Your feedback is welcomed!!";
                    Skltn_Border_Logo_Content.Text = "Thank you for using DalvoVel Software. \r\nWe would love to know how the software \r\nworked out for you.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "No thanks";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Sure";
                    break;

                case "Not_Accessible_Source":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    // The heading reads the drive name text from the tree page, so
                    // Global.TreePagexaml and its TreeViewD must exist when this key is shown.
                    // Otherwise a NullReferenceException escapes the constructor.
                    Skltn_Border_Logo_Title.Text = Global.TreePagexaml.TreeViewD.DriveNameText.Text + " is not accessible";
                    Skltn_Border_Logo_Content.Text = "Make sure that the source disk is connected and try again.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                case "Not_Accessible_Destination":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/alert-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";

                    // Names the drive by the first two characters of the saving path. For example,
                    // SavingPath "E:\Recovered" gives the heading "E: is not accessible". When
                    // SavingPath is empty, Global.szRSCurrentFile is used the same way. With both
                    // empty the heading keeps its XAML text, and a one-character path makes
                    // Substring throw ArgumentOutOfRangeException.
                    if (Global.SavingPath != "")
                        Skltn_Border_Logo_Title.Text = Global.SavingPath.Substring(0, 2) + " is not accessible";
                    else if (Global.szRSCurrentFile != "")
                        Skltn_Border_Logo_Title.Text = Global.szRSCurrentFile.Substring(0, 2) + " is not accessible";

                    Skltn_Border_Logo_Content.Text = "Make sure that the destination disk is connected and try again.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "OK";
                    break;

                // The body is Global.OneGBText. Proceed (Btn4) sets Global.bMessageresult to true.
                // Upgrade Now (Btn5) sets it to false and raises a Click on the main window's Cart
                // button. CommonClose also writes false.
                case "Saved_Free":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Information-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Information";
                    Skltn_Border_Logo_Title.Text = "Information";
                    Skltn_Border_Logo_Content.Text =Global.OneGBText;
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Proceed";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Upgrade Now";
                    // Only Saved_Free and Saved_Free_Restricted set this width; other keys keep
                    // Btn5's XAML width.
                    Skltn_Border_Logo_Btn5.Width = 120;
                    break;

                // Unlike Saved_Free there is no Proceed button. OneGBText moves to the separate
                // TotalDS text block under an orange subtitle, and Upgrade Now (Btn5) raises
                // Cart's Click and closes without writing bMessageresult.
                case "Saved_Free_Restricted":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Information-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Information";
                    Skltn_Border_Logo_Title.Text = "Information";
                    // TotalDS is hidden by the constructor's reset and made visible only for this
                    // key.
                    Skltn_Border_Logo_Content_TotalDS.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Content_TotalDS.Text = Global.OneGBText;
                    Skltn_Border_Logo_Orange_Subtitle.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Orange_Subtitle.Text = "Your selected data size exceeds the free data limit of 1 GB";
                    Skltn_Border_Logo_Content.Text = "Please click \"Upgrade Now\" if you want to recover more than 1 GB of data.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Upgrade Now";
                    Skltn_Border_Logo_Btn5.Width = 120;
                    break;

                // Cancel (Btn4) and CommonClose set Global.bRetryBorder to false, and Retry (Btn5)
                // sets it to true. This is the only key that shows the check box, whose handler
                // writes Global.bDoNotBorder. It also widens the body to 400.
                case "Bad_Sector":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Information-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Hardware issue detected, drive is in bad shape. \r\nWe have disabled retrying of scanning on the bad sections. \r\nWould you like to retry? ";
                    Skltn_Border_Logo_Content.Width = 400;
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Retry";
                    Skltn_Border_Logo_Check.Visibility = Visibility.Visible;
                    break;

                // Same buttons and bRetryBorder results as Bad_Sector, but without the check box
                // and at the default body width.
                case "OD_VD":
                    bit3.BeginInit();
                    bit3.UriSource = new Uri("pack://application:,,,/Images/Information-icon.png");
                    bit3.CacheOption = BitmapCacheOption.OnLoad;
                    bit3.EndInit();
                    Skltn_Border_Logo_Img.Source = bit3;
                    Skltn_Border_Logo_Top.Text = "Alert";
                    Skltn_Border_Logo_Title.Text = "Alert";
                    Skltn_Border_Logo_Content.Text = "Drive selected is inaccessible. \r\nReconnect the drive and retry.";
                    Skltn_Border_Logo_HyperLink.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_TextBox.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Elapsed_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Time_Remaining_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Saved_Text.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn1.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn2.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn3.Visibility = Visibility.Hidden;
                    Skltn_Border_Logo_Btn4.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn4_Text.Text = "Cancel";
                    Skltn_Border_Logo_Btn5.Visibility = Visibility.Visible;
                    Skltn_Border_Logo_Btn5_Text.Text = "Retry";
                    break;
            }
            // The log path is Global.filePathNearExe joined to "logfile.log" by plain
            // concatenation, so that value must end with a directory separator. The true argument
            // opens the file in append mode, and DateTime.Now.ToString() formats the time with the
            // current culture.
            using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
            {
                // Every dialog writes this line first, in the form "timestamp | Msg: key", even
                // when the key has no case.
                file.WriteLine(DateTime.Now.ToString() + " | Msg: " + message);
            }
            // Runs after the switch, so the labels logged are the ones the case just set, one line
            // per visible button. For example, Exit_App adds "Btn3: Cancel" and "Btn4: Exit". Each
            // write opens and closes its own writer, so the file is not kept open while the dialog
            // is shown.
            if (Skltn_Border_Logo_Btn1.Visibility == Visibility.Visible)
            {
                using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + " | Skltn_Border_Logo_Btn1: " + Skltn_Border_Logo_Btn1_Text.Text);
                }
            }
            if (Skltn_Border_Logo_Btn2.Visibility == Visibility.Visible)
            {
                using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + " | Skltn_Border_Logo_Btn2: " + Skltn_Border_Logo_Btn2_Text.Text);
                }
            }
            if (Skltn_Border_Logo_Btn3.Visibility == Visibility.Visible)
            {
                using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + " | Skltn_Border_Logo_Btn3: " + Skltn_Border_Logo_Btn3_Text.Text);
                }
            }
            if (Skltn_Border_Logo_Btn4.Visibility == Visibility.Visible)
            {
                using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + " | Skltn_Border_Logo_Btn4: " + Skltn_Border_Logo_Btn4_Text.Text);
                }
            }
            if (Skltn_Border_Logo_Btn5.Visibility == Visibility.Visible)
            {
                using (StreamWriter file = new StreamWriter(Global.filePathNearExe + "logfile.log", true))
                {
                    file.WriteLine(DateTime.Now.ToString() + " | Skltn_Border_Logo_Btn5: " + Skltn_Border_Logo_Btn5_Text.Text);
                }
            }
        }

        /// <summary>
        /// Close handler shared by every key. Keys whose callers read a flag get the declining
        /// value before closing. Save_Recovery_Session sets bCommonClose instead. The
        /// saving-progress key does not close at all but opens a nested alert.
        /// </summary>
        private void CommonClose_Click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "Save_Same_Drive":
                    Global.bSaveConfirm = false;
                    Close();
                    break;

                case "Save_Recovery_Session":
                    // bMessageresult is left untouched, so a caller needs bCommonClose to know
                    // that neither Cancel nor Save was chosen. This class never sets bCommonClose
                    // back to false.
                    Global.bCommonClose = true;
                    Close();
                    break;

                case "Saving_Recovery_Files":
                    // This window stays open: a second BorderLogo is shown modally over it, and
                    // this handler blocks in ShowDialog until that alert closes. Afterwards
                    // Global.BorderLogoDB refers to the alert instead of whatever it held before,
                    // even once the alert has closed.
                    Global.BorderLogoDB = new BorderLogo("Saving_In_Progress");
                    // Setting Owner before ShowDialog keeps the alert above the main window and
                    // tied to it.
                    Global.BorderLogoDB.Owner = Global.mainWindow;
                    Global.BorderLogoDB.ShowDialog();
                    break;

                case "Saving_Recovery_Files_Completed":
                    // Same effect as OK (Btn5) on this key, so CalledSaveComp is cleared whichever
                    // way the notice is dismissed.
                    Global.CalledSaveComp = false;
                    Close();
                    break;

                case "Saved_Free":
                    // Dismissing through CommonClose counts as not proceeding, the same value that
                    // Upgrade Now writes.
                    Global.bMessageresult = false;
                    Close();
                    break;

                case "Bad_Sector":
                    // Bad_Sector and OD_VD treat this like Cancel, so no retry is requested.
                    Global.bRetryBorder = false;
                    Close();
                    break;

                case "OD_VD":
                    Global.bRetryBorder = false;
                    Close();
                    break;

                default:
                    // A dialog whose message has no case here but whose title bar is the saving
                    // dialog's gets the same alert as the saving dialog.
                    if (Skltn_Border_Logo_Top.Text == "Saving recovered files")
                    {

                        Global.BorderLogoDB = new BorderLogo("Saving_In_Progress");
                        Global.BorderLogoDB.Owner = Global.mainWindow;
                        Global.BorderLogoDB.ShowDialog();
                    }
                    else
                    {
                       
                        Close();
                        Global.mainWindow.Activate();
                    }
                    break;
            }
            // Runs on every path, including after a nested alert returns, so focus goes back to
            // the main window.
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Passes the link's URI string to Process.Start. An exception from Process.Start is not
        /// caught here, and e.Handled is not set.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Btn1 is visible only for File_Rename, where it reads Skip. The choice is returned as
        /// Scan.n_renamedialog = 4, and Scan.renamedfile is left as it was.
        /// </summary>
        private void Skltn_Border_Logo_Btn1_click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "File_Rename":
                    Scan.n_renamedialog = 4;
                    Close();
                    break;

                default:
                    // When the message is empty, the handler falls back to the button's own
                    // label to decide what to do.
                    if (szMessage == "")
                    {
                        // Relies on the button's Content being a TextBlock. Any other content
                        // makes txtblk null, and reading Text then throws NullReferenceException.
                        Button btn = sender as Button;
                        TextBlock txtblk = btn.Content as TextBlock;
                        // Only the label Skip acts. Any other label with an empty key, and any
                        // non-empty key without a case, leaves the window open.
                        if (txtblk.Text == "Skip")
                        {
                            Scan.n_renamedialog = 4;
                            Close();
                        }
                        else
                        {
                        }
                    }
                    else
                    {

                    }

                    break;
            }
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Btn2 is visible only for File_Rename, where it reads Skip all, and returns
        /// Scan.n_renamedialog = 7. With an empty key, the label "Skip all" selects the same
        /// result.
        /// </summary>
        private void Skltn_Border_Logo_Btn2_click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "File_Rename":
                    Scan.n_renamedialog = 7;
                    Close();
                    break;

                default:
                    if (szMessage == "")
                    {
                        Button btn = sender as Button;
                        TextBlock txtblk = btn.Content as TextBlock;
                        if (txtblk.Text == "Skip all")
                        {
                            Scan.n_renamedialog = 7;
                            Close();
                        }
                        else
                        {
                        }
                    }
                    else
                    {

                    }

                    break;
            }
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Btn3 is the Cancel of the Cancel/confirm keys. Each keyed case writes the declining
        /// value of the flag that its confirm button sets; for example, Abort_Scanning sets
        /// bAbortScan to false. Delete_File_Type and Abort_Recovering only close.
        /// </summary>
        private void Skltn_Border_Logo_Btn3_click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "Abort_Saving":
                    Global.bMessageresult = false;
                    Close();
                    break;

                case "Save_Same_Drive":
                    Global.bSaveConfirm = false;
                    Close();
                    break;

                case "Exit_App":
                    Global.bMessageresult = false;
                    Close();
                    break;

                case "File_Rename":
                    Close();
                    break;

                case "Delete_File_Type":
                    Close();
                    break;


                case "Abort_Recovering":
                    Close();
                    break;

                case "Abort_Scanning":
                    Global.bAbortScan = false;
                    Close();
                    break;

                default:
                    // Unlike Btn1 and Btn2, this fallback runs for any unmatched key, empty or
                    // not. The key does not say which flag the caller reads, so a Cancel label
                    // clears bMessageresult, bSaveConfirm and bAbortScan together. Any other label
                    // leaves the window open.
                    Button btn = sender as Button;
                    TextBlock txtblk = btn.Content as TextBlock;
                    if (txtblk.Text == "Cancel")
                    {
                        Global.bMessageresult = false;
                        Global.bSaveConfirm = false;
                        Global.bMessageresult = false;
                        Global.bAbortScan = false;
                        Close();
                    }
                    else
                    {

                    }
                    break;
            }
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Btn4 is the confirm button for most two-button keys. It is the Cancel for
        /// Save_Recovery_Session, Bad_Sector and OD_VD, Proceed for Saved_Free and No thanks for
        /// Feedback. So the value written depends on the key, not on the button's position.
        /// </summary>
        private void Skltn_Border_Logo_Btn4_click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "Save_Same_Drive":
                    Global.bSaveConfirm = true;
                    Close();
                    break;

                case "Exit_App":
                    Global.bMessageresult = true;
                    Close();
                    break;

                case "Abort_Saving":
                    Global.bMessageresult = true;
                    Close();
                    break;

                case "File_Rename":
                    // start the renaming process
                    Scan.n_renamedialog = 2; // single rename
                    // The text box content is taken as is; this handler does not check for an
                    // empty or duplicate name.
                    Scan.renamedfile = Skltn_Border_Logo_TextBox.Text;
                    
                    Close();
                    break;

                case "Delete_File_Type":
                    Close();
                    break;


                case "Abort_Recovering":
                    Close();
                    break;

                case "Abort_Scanning":
                    Global.bAbortScan = true;
                    Close();
                    break;

                case "Save_Recovery_Session":
                    // Btn4 is labelled Cancel for this key, hence false.
                    Global.bMessageresult = false;
                    Close();
                    break;

                case "Feedback":
                    Close();
                    break;

                case "Saved_Free":
                    // Proceed writes true. Upgrade Now and CommonClose write false.
                    Global.bMessageresult = true;
                    Close();
                    break;

                case "Bad_Sector":
                    Global.bRetryBorder = false;
                    Close();
                    break;

                case "OD_VD":
                    Global.bRetryBorder = false;
                    Close();
                    break;

                default:
                    // Same TextBlock-content precondition as the other fallbacks.
                    Button btn = sender as Button;
                    TextBlock txtblk = btn.Content as TextBlock;
                    // The title-bar text tells the two "Stop" prompts apart when the
                    // message does not.
                    string criteria = Skltn_Border_Logo_Top.Text;
                    // Maps the visible label to the flag that the matching keyed case writes. For
                    // example, a Save label behaves like Save_Same_Drive and sets bSaveConfirm to
                    // true. Any label not listed leaves the window open.
                    if (txtblk.Text == "Save")
                    {
                        Global.bSaveConfirm = true;
                        Close();
                    }

                    else if (txtblk.Text == "Exit")
                    {
                        Global.bMessageresult = true;
                        Close();
                    }

                    else if (txtblk.Text == "Stop")
                    {

                        // Abort saving and Abort scanning both label Btn4 Stop, so the title-bar
                        // text picks between bMessageresult and bAbortScan. Any other title only
                        // closes, as Abort_Recovering does.
                        if (criteria == "Abort saving")
                        {
                            Global.bMessageresult = true;
                        }
                        else if (criteria == "Abort scanning")
                        {
                            Global.bAbortScan = true;
                        }
                        // Close runs for any Stop label, whatever the title.
                        Close();
                    }

                    else if (txtblk.Text == "Rename")
                    {
                        Scan.n_renamedialog = 2; // single rename
                        Scan.renamedfile = Skltn_Border_Logo_TextBox.Text;
                        Close();
                    }

                    else if (txtblk.Text == "Yes")
                    {
                        // Yes only closes, matching the Delete_File_Type case.
                        Close();
                    }
                    else if (txtblk.Text == "Save")
                    {
                        Global.bMessageresult = false;
                        Close();
                    }
                    else
                    {

                    }
                    break;
            }
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Btn5 is the single OK for most keys and the second button for some others. The keyed
        /// cases either only close or write a flag before closing. The default falls back to the
        /// label and the title-bar text.
        /// </summary>
        private void Skltn_Border_Logo_Btn5_click(object sender, RoutedEventArgs e)
        {
            switch (szMessage)
            {
                case "File_Rename":
                    // start the renaming process
                    Scan.n_renamedialog = 8; // rename all
                    // Unlike single rename, Scan.renamedfile is not written here.
                    Close();
                    break;

                case "Contact_Support":
                    Close();
                    break;

                case "Cant_Preview":
                    Close();
                    break;

                case "Saving_Recovery_Files":
                    // The window closes first and then the tree page's Cancelling_Save runs, so
                    // Global.TreePagexaml must be set. This differs from CommonClose, which keeps
                    // the window open for this key.
                    Close();
                    Global.TreePagexaml.Cancelling_Save();
                    break;

                case "Saving_Recovery_Files_Completed":
                    // Cleared here as in CommonClose, so every way out of the completion notice
                    // resets it.
                    Global.CalledSaveComp = false;
                    Close();
                    break;

                case "Saving_Completed":
                    Close();
                    break;

                case "Cant_Delete_Types":
                    Close();
                    break;

                case "Disk_Image_Complete":
                    Close();
                    break;

                // Cancel on the imaging progress key only closes this window and writes no flag.
                case "Disk_Image_Progress":
                    Close();
                    break;

                case "Preview_Large":
                    Close();
                    break;

                case "Preview_Not_Available":
                    Close();
                    break;

                case "Scanning_In_Progress":
                    Close();
                    break;
                // Closes only this alert. When CommonClose opened it, the saving window beneath
                // stays open and that handler resumes after its ShowDialog call.
                case "Saving_In_Progress":
                    Close();
                    break;

                case "Quick_Completed":
                    Close();
                    // Activate is called right after Close and again at the end of the handler.
                    Global.mainWindow.Activate();
                    break;

                case "Quick_Aborted":
                    Close();
                    break;

                case "Deep_Aborted":
                    Close();
                    break;

                case "Deep_Completed":
                    Close();
                    break;

                case "Save_Recovery_Session":
                    // Save for this key. Btn4 (Cancel) writes false, and CommonClose sets
                    // bCommonClose instead.
                    Global.bMessageresult = true;
                    Close();
                    break;

                case "Saving_Recovery_Session":
                    // The steps run in this order: the cancel flag is set, Scan.StopSaving(true)
                    // is called, the UI thread sleeps 1000 ms (during which the window does not
                    // respond), and only then is Global.szRSCurrentFile deleted if it exists. An
                    // exception from File.Delete, for example if the file is still open, is not
                    // caught here and leaves the window open.
                    Global.bSRSCancelled = true;
                    Scan.StopSaving(true);
                    Thread.Sleep(1000);
                    if (File.Exists(Global.szRSCurrentFile))
                        File.Delete(Global.szRSCurrentFile);
                    Close();
                    break;

                case "Select_Scan":
                    Close();
                    break;

                case "Select_Scan_Physical":
                    Close();
                    break;

                case "Load_Session_No_Disk":
                    Close();
                    break;

                case "Insufficient_Memory_Save":
                    Close();
                    break;

                case "Feedback":
                    try
                    {
                        // Global.LogFile entries trace each step of the lookup.
                        Global.LogFile(" ", 1463, "Feedback");
                        // Looks for a value named FDB under a subkey of HKEY_LOCAL_MACHINE. If the
                        // value exists it is started with Process.Start; otherwise
                        // Global.OpenLink("IDS_FEEDBACK") opens the fallback link. The using block
                        // disposes the RegistryKey on every path.
                        using (var localkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RennoVo Software\DalvoVel Software [Windows]\303"))
                        {
                            if (localkey != null)
                            {
                                Global.LogFile(" ", 1468, "Feedback");
                                // GetValue returns null when FDB is missing, and that selects
                                // OpenLink.
                                var key = localkey.GetValue("FDB");
                                Global.LogFile(" ", 1470, "Feedback");
                                // A non-string FDB value becomes null through the as cast, so
                                // Process.Start throws and the catch below falls back to OpenLink.
                                if (key != null)
                                { Process.Start(key as string); }
                                else
                                { Global.OpenLink("IDS_FEEDBACK"); }
                            }
                            else
                            {
                                Global.LogFile(" ", 1478, "Feedback");
                                // Reached only when the first subkey is missing. It tries a second
                                // subkey under WOW6432Node, the 32-bit view of HKLM on 64-bit
                                // Windows. When neither subkey exists, the link falls back to
                                // OpenLink.
                                using (var regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\RennoVo Software\DalvoVel Software\303"))
                                { 
                                    if (regkey != null)
                                {
                                    Global.LogFile(" ", 1483, "Feedback");
                                    // Same null and cast handling as in the first lookup.
                                    var key = regkey.GetValue("FDB");
                                    Global.LogFile(" ", 1485, "Feedback");
                                    if (key != null)
                                    { Process.Start(key as string); }
                                    else
                                    { Global.OpenLink("IDS_FEEDBACK"); }
                                }
                                else
                                { Global.OpenLink("IDS_FEEDBACK"); }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the lookup or in Process.Start is logged and replaced by
                        // the fallback link. An exception thrown by OpenLink inside this catch is
                        // not caught, and it skips the Close below.
                        Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "FeedBack_Case");
                        Global.OpenLink("IDS_FEEDBACK");
                    }
                    // Reached on every path that does not throw, so the window closes whether or
                    // not a link opened.
                    Close();
                    break;

                case "Not_Accessible_Source":
                    Close();
                    break;

                case "Not_Accessible_Destination":
                    Close();
                    break;

                case "Saved_Free":
                    Global.bMessageresult = false;
                    // bMessageresult is set to false first. Then Button.ClickEvent is raised on
                    // the main window's Cart, so its Click handlers run while this window is still
                    // open, and only after that does the window close.
                    Global.mainWindow.Cart.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                    Close();
                    break;

                case "Saved_Free_Restricted":
                    // Same as Saved_Free's Upgrade Now, but writes no flag.
                    Global.mainWindow.Cart.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
                    Close();
                    break;

                case "Bad_Sector":
                    // Retry for Bad_Sector and OD_VD. Cancel and CommonClose write false.
                    Global.bRetryBorder = true;
                    Close();
                    break;

                case "OD_VD":
                    Global.bRetryBorder = true;
                    Close();
                    break;

                default:
                    // Fallback for keys with no case. An OK label only closes. Otherwise a
                    // saving-progress title closes and calls SavingCancel_Click, a different
                    // method from the Cancelling_Save the keyed case calls. An empty key then
                    // matches on the clicked button's label and the title text.
                    if (Skltn_Border_Logo_Btn5_Text.Text == "OK")
                    {
                        Close();
                    }

                    else if (Skltn_Border_Logo_Top.Text == "Saving recovered files")
                    {
                        Close();
                        Global.TreePagexaml.SavingCancel_Click();
                    }
                    else if (szMessage == "")
                    {
                        // Same TextBlock precondition as in Btn1_click. The title text picks the
                        // outcome; for example, a Rename title with OK returns n_renamedialog 8,
                        // and a Saving successful title clears CalledSaveComp.
                        Button btn = sender as Button;
                        TextBlock txtblk = btn.Content as TextBlock;
                        string txt = Skltn_Border_Logo_Top.Text;
                        if (txtblk.Text == "OK")
                        {
                            if (txt == "Saving successful")
                            {
                                Global.CalledSaveComp = false;
                                Close();
                            }
                            else if (txt == "Rename")
                            {
                                Scan.n_renamedialog = 8; // rename all
                                Close();
                            }
                            else if (txt == "Quick Scan completed")
                            {
                                Close();
                                Global.mainWindow.Activate();
                            }
                            else
                                Close();
                        }
                        else if (txtblk.Text == "Cancel")
                        {
                            // With an empty key, Cancel acts only on the saving-progress title;
                            // any other title leaves the window open.
                            if (txt == "Saving recovered files")
                            {
                                Close();
                                Global.TreePagexaml.SavingCancel_Click();
                            }
                            else
                            {

                            }
                        }
                        else if (txtblk.Text == "Save")
                        {
                            // A Save label on Btn5 sets bMessageresult to true, matching
                            // Save_Recovery_Session.
                            Global.bMessageresult = true;
                            Close();
                        }
                        else
                        {

                        }
                    }
                    else
                    {

                    }

                    break;
            }
            Global.mainWindow.Activate();
        }

        /// <summary>
        /// Must be called on the UI thread, because it writes a WPF element directly and that
        /// throws InvalidOperationException from another thread. It prefixes the label; for
        /// example, "00:01:05" becomes "Time Elapsed: 00:01:05".
        /// </summary>
        public void SaveElapsedTextChange(string szElapsed)
        {
            szElapsed = "Time Elapsed: " + szElapsed;
            Skltn_Border_Logo_Time_Elapsed_Text.Text = szElapsed;
        }

        /// <summary>
        /// Same pattern and thread rule as SaveElapsedTextChange; for example, "00:00:30" shows as
        /// "Time Remaining: 00:00:30". For Saving_Recovery_Files_Completed the constructor already
        /// wrote 00:00:00, and a later call here replaces it.
        /// </summary>
        public void SaveRemainingTextChange(string szRemaining)
        {
            szRemaining = "Time Remaining: " + szRemaining;
            Skltn_Border_Logo_Time_Remaining_Text.Text = szRemaining;
        }

        /// <summary>
        /// Same thread rule. For example, "120 MB" becomes "Saved: 120 MB"; the value is shown
        /// exactly as given.
        /// </summary>
        public void SaveSavedTextChange(string szSaved)
        {
            szSaved = "Saved: " + szSaved;
            Skltn_Border_Logo_Saved_Text.Text = szSaved;
        }

        /// <summary>
        /// Writes the percentage text and shifts the two SaveDB text blocks according to its
        /// character count: "7" sets both margins to 0, "45" sets -5 and 5, and "100" sets -12 and
        /// 8. Any other length, including empty, leaves the margins as the last call set them. A
        /// null argument throws when Length is read.
        /// </summary>
        public void SavePercentageTextChange(string szPer)
        {
            SaveDBper.Text = szPer;
            if (szPer.Length == 1)
            {
                Thickness margin = SaveDBTB.Margin;
                SaveDBTB.Margin = new Thickness(0, 0, 0, 0);
                Thickness margin1 = SaveDBTB1.Margin;
                SaveDBTB1.Margin = new Thickness(0, 0, 0, 0);
            }
            else if (szPer.Length == 2)
            {
                Thickness margin = SaveDBTB.Margin;
                SaveDBTB.Margin = new Thickness(-5, 0, 0, 0);
                Thickness margin1 = SaveDBTB1.Margin;
                SaveDBTB1.Margin = new Thickness(5, 0, 0, 0);
            }
            else if (szPer.Length == 3)
            {
                Thickness margin = SaveDBTB.Margin;
                SaveDBTB.Margin = new Thickness(-12, 0, 0, 0);
                Thickness margin1 = SaveDBTB1.Margin;
                SaveDBTB1.Margin = new Thickness(8, 0, 0, 0);
            }
        }

        /// <summary>
        /// Can be called from any thread. The update is queued on the application dispatcher with
        /// BeginInvoke and runs later, so the box does not yet hold tempname when this method
        /// returns. A Rename click processed before the queued delegate runs reads the older text.
        /// </summary>
        public void Nameupdation(string tempname)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                Skltn_Border_Logo_TextBox.Text = tempname;
            });
        }

        /// <summary>
        /// Marks Alt and Ctrl key presses as handled in the tunnelling phase, so KeyDown handlers
        /// that ignore handled events do not run for them. Alt combinations such as Alt+F4 arrive
        /// as Key.System and are caught too. Other keys, including typing in the rename box, pass
        /// through.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.System || e.Key == Key.RightAlt || e.Key == Key.LeftAlt) || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                e.Handled = true;
        }

        /// <summary>
        /// Reads IsChecked instead of assuming the box is checked, so the handler writes the right
        /// value whether it fires for checking or unchecking. GetValueOrDefault maps an
        /// indeterminate (null) state to false. Global.bDoNotBorder is written at once, not when
        /// the dialog closes.
        /// </summary>
        private void Skltn_Border_Logo_Check_Checked(object sender, RoutedEventArgs e)
        {
            if (Skltn_Border_Logo_Check.IsChecked.GetValueOrDefault())
            {
                Global.bDoNotBorder = true;
            }
            else
            {
                Global.bDoNotBorder = false;
            }
        }
    }
}
