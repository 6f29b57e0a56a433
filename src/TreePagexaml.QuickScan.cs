/*
 * Runs the quick-scan stage of a drive scan and drives the preview pane for a selected file.
 * QUickScanProcess sets up the database and scan engine and runs the quick scan. It then moves the
 * progress display to 19% and, unless stop was clicked, calls setQuickscanStaticTree. That call
 * builds the quick tree with its deleted entries and shows 20%, and the deep scan then starts on a
 * background worker. LoadSessionTreePage rebuilds both trees from a session the engine already
 * holds and reuses setQuickscanStaticTree for the quick one. ShowFilePreview reads a file's bytes
 * and switches the shared preview window's panels by file type. The methods share state through
 * Global fields such as Commontree, DeletedTree and several flags, which have to be set before the
 * methods read them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using WpfAnimatedGif;
using System.Management;
using System.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Management.Instrumentation;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using DalvoVel.Dialogs;
using System.Windows.Controls.Primitives;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {

        #region File Preview

        /// <summary>
        /// Funcion to update preview window when a file is selected
        /// </summary>
        public void ShowFilePreview(string FileType, string extension, IntPtr CurrentAddress, string Filename, ulong nBytesize)
        {
            // Any exception anywhere in the preview reaches the outer catch, which logs it and
            // clears the busy flag as the normal end does.
            try
            {
                // Every preview step tests Global.Preview_Window for null, so with no preview
                // window open only TakeMemory and the flag reset at the end do anything.
                if (Global.Preview_Window != null)
                {
                    // Invoke, not BeginInvoke, so this reset of the panels finishes on the UI
                    // thread before the bytes are read and the type-specific step queues its own
                    // changes.
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // A zero address shows the corrupted-file panel at once. The type switch
                        // below still runs and may replace it.
                        if (CurrentAddress == IntPtr.Zero)
                        {
                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // Otherwise the animated loading image is the only visible panel while
                            // the content is read.
                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Visible;
                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                        }
                    }));
                }

                byte[] byteContents = null;
                // TakeMemory receives all the arguments and returns the bytes that every case
                // below works from.
                byteContents = TakeMemory(FileType, extension, CurrentAddress, Filename, nBytesize);

                // FileType picks the branch by exact string match. Any other value falls to the
                // default case.
                switch (FileType)
                {
                    #region media FILES
                    case "Media":
                        try
                        {
                            if (Global.Preview_Window != null)
                            {
                                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    // The stop click is raised before the panels change and the
                                    // play click after, so the player stops before the new file
                                    // name is set and starts with it.
                                    Global.Preview_Window.Stop_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                    Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    // The media case plays from Global.pathSource rather than from
                                    // byteContents, so that path has to name the selected file by
                                    // the time this queued action runs.
                                    Global.Preview_Window.MediaFileName = Global.pathSource;
                                    Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Visible;
                                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.Play_Media.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }));
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                        break;
                    #endregion

                    #region OfficeFILES
                    case "OfficeFiles":
                        if (Global.Preview_Window != null)
                        {
                            // Only the trailing extension is stripped. For example, "a.doc.doc"
                            // with ".doc" becomes "a.doc".
                            if (Filename.EndsWith(extension, StringComparison.Ordinal))
                                Filename = Filename.Substring(0, Filename.Length - extension.Length);
                            // Extensions are compared with exact, case-sensitive Equals, so
                            // ".DOCX" reaches none of the three previews. The document panel below
                            // is still made visible when no corruption flag is set.
                            if (extension.Equals(".doc") || extension.Equals(".docx") || extension.Equals(".rtf"))
                            {
                                // The Office previews are called on the calling thread, not
                                // through the dispatcher, and finish before Global.bCorruptedfile
                                // is read below.
                                Global.Preview_Window.MsWordPreview(byteContents, extension, Filename);
                            }
                            else if (extension.Equals(".ppt") || extension.Equals(".pptx"))
                            {
                                Global.Preview_Window.MsPowerPointPreview(byteContents, extension, Filename);
                            }
                            else if (extension.Equals(".xls") || extension.Equals(".xlsx") || extension.Equals(".csv"))
                            {
                                Global.Preview_Window.MsExcelPreview(byteContents, extension, Filename);
                            }

                            try
                            {
                                // bCorruptedfile is read after the preview call, so a failure
                                // reported through it selects the corrupted panel instead of the
                                // document panel.
                                if (!Global.bCorruptedfile)
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        if (Global.Preview_Window != null)
                                        {
                                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Visible;
                                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }

                                    }));
                                }
                                else
                                {
                                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        if (Global.Preview_Window != null)
                                        {
                                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }

                                    }));
                                    // The flag is cleared here on the calling thread, so the next
                                    // file starts without it. The queued panel change above does
                                    // not read the flag.
                                    Global.bCorruptedfile = false;

                                }

                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        break;
                    #endregion

                    #region DocFILES
                    case "Documents":
                        if (Global.Preview_Window != null)
                        {
                            // The whole byte array is decoded as UTF-8 with no size limit. Invalid
                            // sequences become replacement characters, and a null array throws
                            // ArgumentNullException, which the outer catch logs.
                            string txt = System.Text.Encoding.UTF8.GetString(byteContents);

                            try
                            {
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                    {
                                        // The text is assigned inside the queued action because
                                        // TextPreview is a UI element. txt was decoded beforehand
                                        // on the calling thread.
                                        Global.Preview_Window.TextPreview.Text = txt;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Visible;
                                        Global.Preview_Window.TextPreview.Visibility = Visibility.Visible;
                                        Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Visible;
                                        Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        break;
                    #endregion

                    #region PDF FILES
                    case "PDF":
                        if (Global.Preview_Window != null)
                        {
                            // PDFPreview runs on the calling thread and may set Global.bPDFError,
                            // which the queued action below reads.
                            Global.Preview_Window.PDFPreview(byteContents);
                            try
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    // The flag is read when the queued action runs on the UI
                                    // thread, not when it is queued. It is reset after use so a
                                    // later PDF starts clear.
                                    if (!Global.bPDFError)
                                    {
                                        Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Visible;
                                        Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                    else
                                    {
                                        Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                        Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        Global.bPDFError = false;
                                    }
                                }));
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                        break;
                    #endregion

                    #region IMAGE FILES
                    case "Images":
                        try
                        {
                            if (Global.Preview_Window != null)
                            {
                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    // The image is decoded inside Invoke on the UI thread, so the
                                    // BitmapImage is created on the same thread that assigns it to
                                    // SelectedImage.
                                    BitmapImage _bmpImage = Scan.LoadImage(byteContents);
                                    if (_bmpImage == null)
                                    {
                                        // A null result with the exact lowercase ".arw" extension
                                        // shows the second unsupported panel. Any other null
                                        // result shows the corrupted panel.
                                        if (extension == ".arw")
                                        {
                                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Visible;
                                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }
                                        else
                                        {
                                            Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                            Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                            Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                        }
                                    }
                                    else
                                    {
                                        // Only a decoded image reaches this branch, and it becomes
                                        // the source before its panel is made visible.
                                        Global.Preview_Window.SelectedImage.Source = _bmpImage;
                                        Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.SelectedImage.Visibility = Visibility.Visible;
                                        Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.CorruptedStack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Dispatcher.Invoke rethrows an exception from its action, so a
                            // failure while loading the image lands here and the corrupted panel
                            // is shown with a second Invoke.
                            if (Global.Preview_Window != null)
                            {
                                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    Global.Preview_Window.PreviewerGif.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.SelectedImage.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.TextPreviewScroll.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.UnsuportedStack1.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.CorruptedStack.Visibility = Visibility.Visible;
                                    Global.Preview_Window.DocumentPreview.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.PDFPreviewer.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.MediaElement_Stack.Visibility = Visibility.Hidden;
                                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                                }));
                            }
                        }
                        break;
                    #endregion

                    #region UNSUPORTED FILES
                    // Any other FileType changes nothing more, so the panels set in the first step
                    // stay as they are.
                    default:
                        break;
                    #endregion
                }

                // Reached after every case, including those whose inner catch took an exception,
                // since those catches do not rethrow.
                Global.bSavingPreviewing = false;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ShowFilePreview");
                Global.bSavingPreviewing = false;
            }
        }
        #endregion

        /// <summary>
        /// The body is empty, so a completion raised to this handler has no effect. The steps after
        /// the quick scan all run inside QUickScanProcess.
        /// </summary>
        private void QuickScanWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs the quick scan from start to finish on the calling thread: engine set-up, the
        /// Scan.QuicKScan call and the 19% progress update. Unless Global.StopClick is set, it then
        /// builds the tree, runs the totals, starts the deep-scan worker and shows the completion
        /// dialog. UI work goes through the dispatcher, and an exception at any step is logged and
        /// ends the method.
        /// </summary>
        public void QUickScanProcess()
        {
            try
            {
                // Starts CollectingGCFunc on a 5-second interval before any scan work begins.
                Global.TreePagexaml.CollectingGCTimer.Interval = TimeSpan.FromSeconds(5);
                Global.TreePagexaml.CollectingGCTimer.Tick += Global.TreePagexaml.CollectingGCFunc;
                Global.TreePagexaml.CollectingGCTimer.Start();

                // quickscanstart stays true until Scan.QuicKScan returns. Global.QuickScanStarted
                // stays false until the quick tree is built after that.
                quickscanstart = true;
                Global.QuickScanStarted = false;

                // Pause and Stop are disabled and the quick-scan clock is shown. BeginInvoke lets
                // the set-up below continue without waiting for the UI.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Pause.IsEnabled = false;
                    Stop.IsEnabled = false;
                    TreeViewD.QuickClock.Visibility = Visibility.Visible;
                }));
                tempperson = null;
                
                db.initialize();

                // An empty NODE and a null tempperson give an initial tree that is bound to
                // QuickScanTree before scanning starts. The tree is filled in later by
                // setQuickscanStaticTree.
                rootPerson = db.GetQuickScan(new NODE(), tempperson);
                db.Deinitialize();

                _familyTree = new FamilyTreeViewModel(rootPerson);

                

                // The engine is initialised and StopScanning(false) is called before the device
                // type and disk number are set and before QuicKScan runs.
                Scan.initialize();

                Scan.StopScanning(false);
                // Each drive type string maps to the number passed to SetDeviceType: "HDD" to 1,
                // "SSD" to 6, "USB" to 9 and "SD" to 12. The comparison is exact, and any other
                // value sets no device type.
                if (Global.mainWindow.ScanDisk.Drivetype == "HDD")
                {
                    Scan.SetDeviceType(1);
                }
                else if (Global.mainWindow.ScanDisk.Drivetype == "SSD")
                {
                    Scan.SetDeviceType(6);
                }
                else if (Global.mainWindow.ScanDisk.Drivetype == "USB")
                {
                    Scan.SetDeviceType(9);
                }
                else if (Global.mainWindow.ScanDisk.Drivetype == "SD")
                {
                    Scan.SetDeviceType(12);
                }
                // Only the first 100 entries of szDriveLogPhy are checked, and the first entry
                // whose text contains PathDriveName is used. Because this is a substring test, a
                // drive name inside a longer entry also matches. With no match no disk number is
                // set.
                for (int i = 0; i < 100; i++)
                {
                    if (Global.szDriveLogPhy[i].Contains(Global.PathDriveName))
                    {
                        // The disk number is the matching entry's text before its first
                        // space, so "12 D:" gives 12.
                        string driveName = Global.szDriveLogPhy[i].Split(' ')[0];
                        // Convert.ToUInt16 throws on text that is not a whole number from 0 to
                        // 65535. The outer catch then logs it and QuicKScan is never reached.
                        Scan.SetPhysicalDiskNumber(Convert.ToUInt16(driveName));
                        break;
                    }
                }

                // The tree is bound with Invoke, so the binding is in place before the scan call
                // starts.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    TreeViewD.QuickScanTree.DataContext = _familyTree._quickscan;
                }));

                Scan.QuicKScan(Global.PathDriveName);

                // After the scan returns, MinimizeFootprint is called, quickscanstart is cleared
                // and quickscanGotFullNode is set until the tree is built.
                Scan.MinimizeFootprint();

                quickscanstart = false;

                quickscanGotFullNode = true;

                #region UI Changes
                // Invoke waits for these UI updates before the StopClick test below.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    // The progress-text timer is always stopped first. It is restarted only when
                    // no session is loading, the scan is not aborted and the deep scan is not
                    // complete.
                    Global.TreePagexaml.ChangeText.Stop();

                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    }
                    ScanNameLabel.Visibility = Visibility.Visible;
                    WaitLabel.Visibility = Visibility.Hidden;
                    if (!Global.b_LoadingSession)
                    {
                        if (!Global.bAbortScan)
                        {
                            if (!Global.bDeepCompleted)
                            {
                                Global.TreePagexaml.ChangeText.Interval = TimeSpan.FromMinutes(5);
                                // Removing the handler before adding it keeps ChangeProgressText
                                // attached once, however many times this block runs.
                                Global.TreePagexaml.ChangeText.Tick -= Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Tick += Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Start();

                            }
                        }
                    }

                    if (Global.ScanningPageObj != null)
                    {
                        // 68.4 degrees is 19% of a full 360-degree turn, matching the "19%" text
                        // and the 0.19 taskbar value below.
                        Global.ScanningPageObj.ScanningPageProgress.EndAngle = 68.4;
                    }
                    #region Progress

                    TreePageProgress.EndAngle = 68.4;
                    percentage.Text = 19.ToString() + "%";
                    Global.mainWindow.TaskBarProgress.ProgressValue = 0.19;

                    // ALIGNING The Percentage text to Progress Bar
                    percentageTB.Margin = new Thickness(5, 0, 0, 0);

                    // These margins are the same as the ones setQuickscanStaticTree uses at 20%.
                    percentageTB1.Margin = new Thickness(16, 0, 0, 0);

                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scanpercentage.Text = 19.ToString();
                        Global.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                        Global.ScanningPageObj.Scanpercentage.FontSize = 20;
                        // The grey brush is parsed from its hex string through BrushConverter on
                        // each update.
                        Global.ScanningPageObj.Scanpercentage.Foreground =(System.Windows.Media.Brush)(new BrushConverter().ConvertFrom("#c6c6c6"));

                        // ALIGNING The Percentage text to Progress Bar
                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);

                        Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                    }
                    #endregion
                }));
                #endregion

                // With Global.StopClick set, the method ends here after the 19% update: no tree is
                // built, QuickScanStarted stays false and no deep scan starts.
                if (!Global.StopClick)
                {
                    // setQuickscanStaticTree reads the current Global.Commontree and
                    // Global.DeletedTree. Both are replaced with empty nodes right after, so the
                    // tree is built from whatever they hold at this point.
                    setQuickscanStaticTree();
                    // quickscanGotFullNode is true only from the end of QuicKScan until this
                    // point.
                    quickscanGotFullNode = false;
                    Global.QuickScanStarted = true;

                    #region Cleanup

                    Global.Commontree = new NODE();
                    Global.DeletedTree = new NODE();

                    // The trees are replaced first so that the forced full collection can reclaim
                    // what they held, if nothing else refers to it.
                    GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
                    #endregion

                    CallFileCalculation();

                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        TreeViewD.DeepScanTree.Visibility = Visibility.Visible;
                    }));

                    // The deep scan runs on a new BackgroundWorker with DeepScanWorker_DoWork and
                    // DeepScanWorker_RunWorkerCompleted. RunWorkerAsync returns at once, so this
                    // method does not wait for the deep scan.
                    BackgroundWorker DeepScanWorker = new BackgroundWorker();
                    DeepScanWorker.WorkerReportsProgress = true;
                    DeepScanWorker.DoWork += new DoWorkEventHandler(DeepScanWorker_DoWork);
                    DeepScanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DeepScanWorker_RunWorkerCompleted);
                    DeepScanWorker.RunWorkerAsync();

                    // ShowDialog inside Invoke keeps this method from returning until the
                    // "Quick_Completed" dialog closes, while the deep-scan worker keeps running.
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        #region UI Change
                        TreeViewD.QuickClock.Visibility = Visibility.Hidden;
                        TreeViewD.QuickTick.Visibility = Visibility.Visible;
                        #endregion
                        Global.BorderLogoDB = new BorderLogo("Quick_Completed");
                        Global.BorderLogoDB.Owner = Global.mainWindow;
                        Global.BorderLogoDB.ShowDialog();
                    }));
            }
            }
            catch (Exception ex)
            {
                // Failures are logged under the name "ScanProcess" rather than under this method's
                // name.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ScanProcess");
            }
        }

        /// <summary>
        /// Makes two engine calls in order, GotNodeQS(true) then QuickScanCallBackUpdate. A failure
        /// is logged rather than thrown to the caller.
        /// </summary>
        public void callbackQS()
        {
            try
            {
                Scan.GotNodeQS(true);
                Scan.QuickScanCallBackUpdate();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "callbackQS");
            }
        }

        /// <summary>
        /// Builds both trees of a saved session, which Scan.ReadRecoverySession has already read
        /// into the engine, with the steps that end a scan: the quick tree through
        /// setQuickscanStaticTree, then the deep tree, the totals and the drive view. The
        /// "Loading_Recovery_Session" wait is shown meanwhile.
        /// </summary>
        public void LoadSessionTreePage()
        {
            // BeginInvoke, because ShowDialog would block this thread. The dialog's own loop runs
            // the dispatcher calls made below.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Global.pleasewaitDialog = new PleaseWait("Loading_Recovery_Session");
                Global.pleasewaitDialog.Owner = Global.mainWindow;
                Global.pleasewaitDialog.ShowDialog();
            }));
            try
            {
                // The list set-up of ProcessStart, without starting a scan.
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    Global.DetailView = true;
                    AllFiles.IsChecked = true;
                    _driveSelectionViewModel = new DriveSelectionViewModel(new DriveSelectionNodes());
                    ListViewDriveSelection.DataContext = _driveSelectionViewModel;
                }));

                // setQuickscanStaticTree builds from Global.Commontree and Global.DeletedTree, so
                // both are filled from the engine's quick and deleted roots before it is called.
                NODE quickRootNode = new NODE();
                NODE deletedRootNode = new NODE();
                Scan.GetQuickRootNode(ref quickRootNode);
                Scan.GetDeletedRootNode(ref deletedRootNode);
                Global.Commontree = quickRootNode;
                Global.DeletedTree = deletedRootNode;
                setQuickscanStaticTree();

                // Commontree is then reused for the deep root. The totals are reset before
                // GetDeepScanTree builds from it.
                NODE deepRootNode = new NODE();
                Scan.GetDeepRootNode(ref deepRootNode);
                Global.Commontree = deepRootNode;
                ResetDeepFileCountadndSize();
                ds_TemprootPerson = db.GetDeepScanTree(Global.Commontree, null);
                db.Deinitialize();
                _familyTreeDeepSCan = new DeepScanFamilyModel(ds_TemprootPerson);
                CallFileCalculation();
                // Once the model holds the tree, Commontree is set to default(NODE) and the
                // temporary root is dropped, so neither field keeps the deep tree.
                Global.Commontree = default(NODE);
                ds_TemprootPerson = null;

                // This view switch is queued ahead of the dialog's close action below. Both use
                // BeginInvoke at the same priority, so the switch runs first.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    TreeViewD.DeepScanTree.DataContext = _familyTreeDeepSCan._roots;
                    TreeViewD.DeepScanTree.Visibility = Visibility.Visible;
                    TreeViewD.QuickTick.Visibility = Visibility.Visible;
                    TreeViewD.DeepTick.Visibility = Visibility.Visible;
                    // Only DriveView is left true, with the deep and quick views off, before
                    // DriveSelectionview is called.
                    Global.DriveView = true;
                    Global.DeepScanView = false;
                    Global.QuickScanView = false;
                    DriveSelectionview();
                }));
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "LoadSessionTreePage");
            }
            // Queued after the dialog's BeginInvoke, so it cannot run before the dialog is shown.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (Global.pleasewaitDialog != null)
                {
                    Global.pleasewaitDialog.Close();
                    Global.pleasewaitDialog = null;
                }
            }));
        }

        /// <summary>
        /// Builds the quick tree from Global.Commontree, adds the deleted entries from
        /// Global.DeletedTree under it, binds it to QuickScanTree and moves the progress display to
        /// 20%. When a recovery session is loaded, it also labels the scanned drive.
        /// </summary>
        public void setQuickscanStaticTree()
        {
            try
            {
#region UI Change

                // When Global.LoadRecoverySession is false, this method leaves DriveNameText
                // unchanged.
                if (Global.LoadRecoverySession)
                {
                    string ScannedDriveName = "";

                    // A stored recovery path, when not empty, takes precedence over the path the
                    // engine reports.
                    if (Global.loadRecoveryPathchk != "")
                        ScannedDriveName = Global.loadRecoveryPathchk;
                    else
                        ScannedDriveName = Scan.GetScannedPath();

                    // A drive root is cut to two characters, for example "D:\\" becomes "D:".
                    // A longer path such as a folder or the recycle bin is kept whole.
                    if (ScannedDriveName.EndsWith(":\\"))
                        ScannedDriveName = ScannedDriveName.Substring(0, 2);

                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (!Global.PhysicalDriveScan)
                        {
                            // "D:" gives "Local Disk (D:)", "C:\$Recycle.Bin" gives "Recycle Bin",
                            // and any other longer path is shown as it is. A physical-disk scan
                            // always shows "Physical Disk (...)", whatever the length.
                            if (ScannedDriveName.Length > 2)
                            {
                                if (ScannedDriveName.EndsWith("$Recycle.Bin"))
                                    ScannedDriveName = "Recycle Bin";

                                TreeViewD.DriveNameText.Text = ScannedDriveName;
                            }
                            else
                            {
                                TreeViewD.DriveNameText.Text = "Local Disk (" + ScannedDriveName + ")";
                            }
                        }
                        else
                            TreeViewD.DriveNameText.Text = "Physical Disk (" + ScannedDriveName + ")";
                    }));
                }


#endregion

                tempperson = null;
                db.initialize();
                // GetQuickScan receives Global.Commontree and a null tempperson and returns the
                // root Person of the quick tree.
                rootPerson = db.GetQuickScan(Global.Commontree, tempperson);
                // DinitializeQuickScan is skipped when b_LoadingSession is set.
                if(!Global.b_LoadingSession)
                    Scan.DinitializeQuickScan();
                db.Deinitialize();


                // GetQuickDeleted builds a separate Person tree from Global.DeletedTree.
                Person deletetree = db.GetQuickDeleted(Global.DeletedTree, tempperson);
                tempperson = null;
                // The count is taken once, and each deleted child is added under
                // rootPerson.Children[0]. If rootPerson has no child, that index throws and the
                // outer catch logs it before anything is bound. The same Person objects then
                // belong to both collections.
                int count = deletetree.Children.Count();
             
                for (int j = 0; j < count; j++)
                {
                    rootPerson.Children[0].Children.Add(deletetree.Children[j]);
                }

                db.Deinitialize();

                _familyTree = new FamilyTreeViewModel(rootPerson);
                // A collection, then a wait for pending finalizers, then a forced full collection,
                // so objects released by finalizers are also reclaimed before the tree is bound.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);


                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    // quickscanGotFullTree is set on the UI thread at the same moment the full
                    // tree is bound.
                    TreeViewD.QuickScanTree.DataContext = _familyTree._quickscan;
                    quickscanGotFullTree = true;
                    #region UI FILLING
                   
                    Global.TreePagexaml.ChangeText.Stop();

                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scan_in_Progress_Text.Content = "Scanning in progress, please wait...";
                    }
                    ScanNameLabel.Visibility = Visibility.Visible;
                    WaitLabel.Visibility = Visibility.Hidden;
                    if (!Global.b_LoadingSession)
                    {
                        if (!Global.bAbortScan)
                        {
                            if (!Global.bDeepCompleted)
                            {
                                Global.TreePagexaml.ChangeText.Interval = TimeSpan.FromMinutes(5);
                                Global.TreePagexaml.ChangeText.Tick -= Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Tick += Global.TreePagexaml.ChangeProgressText;
                                Global.TreePagexaml.ChangeText.Start();

                            }
                        }
                    }

                    if (Global.ScanningPageObj != null)
                    {
                        // 72 degrees is 20% of 360, matching the "20%" text and the 0.20 taskbar
                        // value below.
                        Global.ScanningPageObj.ScanningPageProgress.EndAngle = 72;
                    }

                    TreePageProgress.EndAngle = 72;
                    percentage.Text = 20.ToString() + "%";
                    Global.mainWindow.TaskBarProgress.ProgressValue = 0.20;

                    // ALIGNING The Percentage text to Progress Bar
                    percentageTB.Margin = new Thickness(5, 0, 0, 0);

                    percentageTB1.Margin = new Thickness(16, 0, 0, 0);

                    if (Global.ScanningPageObj != null)
                    {
                        Global.ScanningPageObj.Scanpercentage.Text = 20.ToString();
                        Global.ScanningPageObj.Scanpercentage.FontWeight = FontWeights.Regular;
                        Global.ScanningPageObj.Scanpercentage.FontSize = 20;
                        Global.ScanningPageObj.Scanpercentage.Foreground =(System.Windows.Media.Brush)(new BrushConverter().ConvertFrom("#c6c6c6"));

                        // ALIGNING The Percentage text to Progress Bar
                        Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(7, 0, 0, 0);

                        Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(8, 0, 0, 0);
                    }
                    #endregion
                }));
                // Runs only after the UI update above has finished, because Invoke waited for it.
                Scan.MinimizeFootprint();

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "setQuickscanStaticTree");
            }
        }

        #region Memory_Release
        /// <summary>
        /// Walks the Person tree depth first. A child whose bStatus is 2 or 3 is descended into and
        /// kept, and any other child is replaced by null in its slot. The Children count never
        /// changes, so the nulls remain as entries, and the root itself is never cleared. A root
        /// with no children returns at once.
        /// </summary>
        public void ClearTreeMemoryPerson(Person root)
        {
            if (root.Children.Count > 0)
            {
                for (int i = 0; i < root.Children.Count; i++)
                {
                    if ((root.Children[i].bStatus == 2) || (root.Children[i].bStatus == 3))
                    {
                        ClearTreeMemoryPerson(root.Children[i]);
                    }
                    else
                    {
                        root.Children[i] = null;
                    }
                }
                
            }
        }
#endregion
    }
}
