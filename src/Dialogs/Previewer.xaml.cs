/*
 * Shows a preview of a recovered file chosen from one of three lists (deep scan, quick scan or
 * search results) and keeps a three-state "mark all" checkbox and the Recover button in step with
 * those lists. Office files arrive as byte arrays. Each one is written into a temp folder under
 * the common application data folder, converted to XPS through a PPT converter, Word or Excel, and
 * opened into DocumentPreview. The open package is kept in ShownXps until the next folder reset or
 * until the window closes. Video bytes go to the same folder and play in mePlayer, with a
 * one-second DispatcherTimer moving the progress slider. Scrolling the list starts a worker thread
 * that fetches thumbnails from Scan for the visible image items; a new scroll clears
 * Global.LoadThumbnail and waits on Global.bThreadWaittoDone before replacing that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;
using _Document = Microsoft.Office.Interop.Word._Document;

namespace DalvoVel.Dialogs
{
    /// <summary>
    ///     Interaction logic for Previewer.xaml
    /// </summary>
    public partial class Previewer : Window
    {
        /// <summary>
        /// Set true once Play loads and starts a file, and false after Stop; Pause leaves it set.
        /// Play_Media_Click reads it to choose between resuming and reloading.
        /// </summary>
        private bool mediaPlayerIsPlaying;

        /// <summary>
        /// True between the slider's DragStarted and DragCompleted. While it is set, timer_Tick
        /// leaves the slider alone so the timer does not pull the thumb back to the playback
        /// position.
        /// </summary>
        private bool userIsDraggingSlider;

        /// <summary>
        /// The current thumbnail loader. ShowVisibleItems replaces it after the previous loader has
        /// signalled done and been aborted.
        /// </summary>
        public Thread ImageThread;


        /// <summary>
        /// Play_Media_Click builds a Uri from this value, so it must hold an absolute path or URI
        /// when Play is clicked; the Uri constructor throws on the empty default.
        /// </summary>
        public string MediaFileName = "";

        /// <summary>
        /// Temp folder for converted and media files. CreateDirectory and videoFile delete it and
        /// create it again, so a file written here lasts only until the next preview resets it.
        /// </summary>
        public string Commonpath = "";

        /// <summary>
        /// Path of the last source file written, built as Commonpath\Filename + Global.szTmpText +
        /// extension. MsPowerPointPreview reads the old value to delete the previous preview's
        /// files before it overwrites this.
        /// </summary>
        public string CommonFileName = "";

        /// <summary>
        /// Updates the media slider; stopped in Window_Closed so it no longer holds the window.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// The XPS package behind the document on show. The viewer loads pages from it while
        /// scrolling, so it stays open until the next document preview clears the temp folder or
        /// the window closes.
        /// </summary>
        private XpsDocument ShownXps;

        /// <summary>
        /// Picks the source list from the Global launch flags, counts its eligible items and the
        /// checked ones, and sets the mark-all checkbox and Recover button from the two counts.
        /// </summary>
        public Previewer()
        {
            InitializeComponent();
            Commonpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\~RennoVo";

            Activate();
            // The timer runs on the UI thread and keeps ticking for the window's lifetime;
            // Window_Closed stops it.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
            // iCount counts checked eligible items and iDivCount counts all eligible items; both
            // passes below use the same eligibility test for each mode.
            int iCount = 0;
            int iDivCount = 0;

            // Deep scan and search items are eligible when Size is neither "0.00 bytes" nor empty.
            // Quick scan items are eligible when Status is 0 or 1.
            if (Global.DS_PreviewLaunched)
            {
                foreach (var item in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                {
                    if (item.Size != "0.00 bytes" && item.Size != "")
                    {
                        iDivCount++;
                    }
                }
            }

            else if (Global.QS_PreviewLaunched)
            {
                foreach (var item in Global.TreePagexaml._familyTreeList.ChildrenList)
                {
                    if ((item.Status == 0 || item.Status == 1))
                    {
                        iDivCount++;
                    }
                }
            }

            else
            {
                var item = Global._SearchViewModel;
                foreach (var x in item.ChildrenList)
                {
                    if (x.Size != "0.00 bytes" && x.Size != "")
                    {
                        iDivCount++;
                    }
                }
            }

            // Second pass over the same list, counting only the eligible items whose IsChecked is
            // true (null counts as unchecked).
            if (Global.DS_PreviewLaunched)
            {
                foreach (var item in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                {
                    if (item.IsChecked == true && (item.Size != "0.00 bytes" && item.Size != ""))
                    {
                        iCount++;
                    }
                }
            }
            else if (Global.QS_PreviewLaunched)
            {
                foreach (var item in Global.TreePagexaml._familyTreeList.ChildrenList)
                {
                    if (item.IsChecked == true && ((item.Status == 0 || item.Status == 1)))
                    {
                        iCount++;
                    }
                }
            }
            else
            {
                foreach (var x in Global._SearchViewModel.ChildrenList)
                {
                    if (x.IsChecked == true && x.Size != "0.00 bytes" && x.Size != "")
                    {
                        iCount++;
                    }
                }
            }


            // Example: with 5 eligible items, 5 checked gives true, 0 checked gives false and 2
            // checked gives null (indeterminate). With no eligible items both counts are 0, so the
            // first branch wins: the box is checked and Recover is enabled.
            if (iDivCount == iCount)
            {
                MarkallCheck.IsChecked = true;
                RecoverButton.IsEnabled = true;
            }
            else if (iCount == 0)
            {
                MarkallCheck.IsChecked = false;
                RecoverButton.IsEnabled = false;
            }
            else
            {
                MarkallCheck.IsChecked = null;
                RecoverButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Empties the temp folder by deleting it and creating it again. Any failure is swallowed,
        /// so the folder can keep old files and the caller is not told.
        /// </summary>
        public void CreateDirectory()
        {
            try
            {
                // The shown XPS package holds its file inside Commonpath open, so it has to be
                // closed before the recursive delete.
                ReleaseShownXps();
                if (!Directory.Exists(Commonpath))
                {
                    var table = Directory.CreateDirectory(Commonpath);
                }
                else
                {
                    // Runs the finalizers of unreachable objects first, so any that still hold
                    // handles to files in the folder let them go before the delete.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Directory.Delete(Commonpath, true);
                    var table = Directory.CreateDirectory(Commonpath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the shown document's package, which holds its XPS file in the temp folder open.
        /// </summary>
        private void ReleaseShownXps()
        {
            // Clearing the field makes a second call do nothing. CreateDirectory, videoFile and
            // Window_Closed all call this.
            if (ShownXps != null)
            {
                ShownXps.Close();
                ShownXps = null;
            }
        }

        /// <summary>
        /// Stops the player and clears its source before CreateDirectory, so mePlayer lets go of a
        /// video in the temp folder before the folder is deleted.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Scan.MinimizeFootprint();
            Global.PreviewLaunched = false;
            mePlayer.Stop();
            mePlayer.Source = null;
            CreateDirectory(); 
            // Closes through the global reference when it is set, and closes this window directly
            // otherwise; Window_Closed runs in either case.
            if (Global.Preview_Window != null)
            {
                Global.Preview_Window.Close();
                Global.Preview_Window = null;
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Also runs when the window is closed other than through Close_Click (title bar, or
        /// TreePagexaml.SavingCall), so selections no longer route to a closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
            ReleaseShownXps();
            Global.PreviewLaunched = false;
            // Clears the global only when it still points at this instance, so closing another
            // Previewer does not drop a newer window's reference.
            if (Global.Preview_Window == this)
            {
                Global.Preview_Window = null;
            }
        }

        /// <summary>
        /// Hands recovery to TreePagexaml.SavingCall; this handler changes none of the window's own
        /// state.
        /// </summary>
        private void RecoverButton_Click(object sender, RoutedEventArgs e)
        {
            Global.TreePagexaml.SavingCall();            
        }

        /// <summary>
        /// Applies the checkbox's new state to the eligible items of two lists: the root list held
        /// in Global and the list bound as ImageListbox.DataContext. Global.bClickPreviewcheck is
        /// set before the items change and is still set afterwards. When IsChecked is null, neither
        /// branch runs and nothing changes.
        /// </summary>
        private void MarkallCheck_Click(object sender, RoutedEventArgs e)
        {
            Global.bClickPreviewcheck = true;
            if (MarkallCheck.IsChecked == true)
            {
                if (Global.DS_PreviewLaunched)
                {
                    //root
                    foreach (var item in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = true;
                        }
                    }
                    // preview window
                    var familyTreeList = (ViewModelDeep)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = true;
                        }
                    }
                }
                else if (Global.QS_PreviewLaunched)
                {
                    //root
                    foreach (var item in Global.TreePagexaml._familyTreeList.ChildrenList)
                    {
                        if (item.Status == 0 || item.Status == 1)
                        {
                            item.IsChecked = true;
                        }
                    }
                    // preview window
                    var familyTreeList = (ViewModel)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Status == 0 || item.Status == 1)
                        {
                            item.IsChecked = true;
                        }
                    }
                }
                else
                {
                    //root
                    foreach (var item in Global._SearchViewModel.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = true;
                        }
                    }
                    // preview window
                    var familyTreeList = (SearchViewModel)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = true;
                        }
                    }
                }
                // Checking all items enables Recover and clearing all disables it, matching the
                // rule the constructor applies to the counts.
                RecoverButton.IsEnabled = true;
            }
            else if (MarkallCheck.IsChecked == false)
            {
                if (Global.DS_PreviewLaunched)
                {
                    // root
                    foreach (var item in Global.TreePagexaml._dsfamilyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = false;
                        }
                    }
                    // preview window
                    var familyTreeList = (ViewModelDeep)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                else if (Global.QS_PreviewLaunched)
                {
                    // root
                    foreach (var item in Global.TreePagexaml._familyTreeList.ChildrenList)
                    {
                        if (item.Status == 0 || item.Status == 1)
                        {
                            item.IsChecked = false;
                        }
                    }
                    // preview window
                    var familyTreeList = (ViewModel)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Status == 0 || item.Status == 1)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                else
                {
                    //root
                    foreach (var item in Global._SearchViewModel.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = false;
                        }
                    }
                    // preview window
                    var familyTreeList = (SearchViewModel)ImageListbox.DataContext;
                    foreach (var item in familyTreeList.ChildrenList)
                    {
                        if (item.Size != "0.00 bytes" && item.Size != "")
                        {
                            item.IsChecked = false;
                        }
                    }
                }

                RecoverButton.IsEnabled = false;
            }
        }

        private void MarkallCheck_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs both UI updates synchronously through the dispatcher, one after the other: the
        /// first shows the spinner and hides every other panel, and the second at once swaps in
        /// PDFPreviewer on Global.pathSource.
        /// </summary>
        public void PDFPreview(byte[] temp)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PreviewerGif.Visibility = Visibility.Visible;
                    PDFPreviewer.Visibility = Visibility.Hidden;
                    SelectedImage.Visibility = Visibility.Hidden;
                    TextPreview.Visibility = Visibility.Hidden;
                    UnsuportedStack.Visibility = Visibility.Hidden;
                    UnsuportedStack1.Visibility = Visibility.Hidden;
                    CorruptedStack.Visibility = Visibility.Hidden;
                    MediaElement_Stack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                }));
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PreviewerGif.Visibility = Visibility.Hidden;
                    PDFPreviewer.Visibility = Visibility.Visible;
                    PDFPreviewer.PdfPath = Global.pathSource;
                    if (File.Exists(Global.pathSource))
                    {
                        var filestream1 = new WinApiFile(Global.pathSource, WinApiFile.DesiredAccess.GENERIC_WRITE);
                        filestream1.Close();
                    }
                    // When the shown path changes, the previous PDF is deleted after finalizers
                    // run and the new path is recorded, so this method leaves at most one earlier
                    // PDF behind. Exceptions are swallowed.
                    if (Global.oldpathSourcepdf != Global.pathSource)
                    {
                        if (File.Exists(Global.oldpathSourcepdf))
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            File.Delete(Global.oldpathSourcepdf);
                        } 
                        Global.oldpathSourcepdf = Global.pathSource;
                    }
                }));
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Shows the spinner, deletes the previous preview's files, resets the temp folder, writes
        /// the bytes, converts them to XPS and opens the result through PptPreview. Nothing here
        /// catches exceptions, so a failure in any step passes to the caller.
        /// </summary>
        public void MsPowerPointPreview(byte[] temp, string extension, string Filename)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DocumentPreview.Visibility = Visibility.Hidden;
                PreviewerGif.Visibility = Visibility.Visible;
                SelectedImage.Visibility = Visibility.Hidden;
                PDFPreviewer.Visibility = Visibility.Hidden;
                TextPreview.Visibility = Visibility.Hidden;
                UnsuportedStack.Visibility = Visibility.Hidden;
                UnsuportedStack1.Visibility = Visibility.Hidden;
                CorruptedStack.Visibility = Visibility.Hidden;
                MediaElement_Stack.Visibility = Visibility.Hidden;
                Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
            }));
            // Removes the files left by the previous preview: the source copy and the same name
            // with the trailing extension stripped, so "a.ppt.ppt" with ".ppt" becomes "a.ppt".
            if (CommonFileName != "")
            {
                var pptfilename = CommonFileName.EndsWith(extension, StringComparison.Ordinal) ? CommonFileName.Substring(0, CommonFileName.Length - extension.Length) : CommonFileName;
                if (File.Exists(CommonFileName))
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(CommonFileName);
                }
                if (File.Exists(pptfilename))
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(pptfilename);
                }
            } 
            // Example: with Filename "slides" and extension ".pptx", the source becomes
            // Commonpath\slides + szTmpText + ".pptx" and the XPS opened below is
            // Commonpath\slides + szTmpText + ".xps".
            CreateDirectory();
            CommonFileName = Commonpath + "\\" + Filename + Global.szTmpText + extension;
            // The file is first created empty and closed; the WinApiFile handle is then opened for
            // write and given all temp.Length bytes.
            var filestream = File.Create(CommonFileName);
            filestream.Close();
            var bytes1 = (uint)temp.Length;
            var filestream1 = new WinApiFile(CommonFileName, WinApiFile.DesiredAccess.GENERIC_READ);
            filestream1.Close();
            filestream1.Open(WinApiFile.DesiredAccess.GENERIC_WRITE);
            filestream1.Write(temp, bytes1);
            filestream1.Close();
            // PptPreview opens the .xps path built from the same Filename and szTmpText, so the
            // converter's output has to land at that path.
            Ppt2XpsConverter.PrintFileAsXps(CommonFileName, 1, CommonFileName.Length);

            PptPreview(Commonpath + "\\" + Filename + Global.szTmpText + ".xps");
        }

        /// <summary>
        /// Opens the XPS on the calling thread and hands the fixed document sequence to the viewer.
        /// On success the package stays open as ShownXps, since the viewer loads the later pages
        /// from it; on failure it is closed.
        /// </summary>
        public void PptPreview(string FileName)
        {
            // The package is opened on the calling thread, and only the viewer assignment runs on
            // the UI thread through Invoke.
            var xpsPackage = new XpsDocument(FileName, FileAccess.ReadWrite,
                System.IO.Packaging.CompressionOption.NotCompressed);
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    PreviewerGif.Visibility = Visibility.Hidden;
                    DocumentPreview.Visibility = Visibility.Visible;
                    DocumentPreview.Document = xpsPackage.GetFixedDocumentSequence();
                    ShownXps = xpsPackage;
                }
                catch (Exception)
                {
                    xpsPackage.Close();
                }
            }));

        }

        /// <summary>
        /// Same pipeline as the PowerPoint preview, with Word doing the conversion. A failed
        /// conversion deletes the source and shows the corrupted panel. A NullReferenceException is
        /// logged; other exceptions are swallowed.
        /// </summary>
        public void MsWordPreview(byte[] temp, string extension, string Filename)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DocumentPreview.Visibility = Visibility.Hidden;
                    PreviewerGif.Visibility = Visibility.Visible;
                    SelectedImage.Visibility = Visibility.Hidden;
                    PDFPreviewer.Visibility = Visibility.Hidden;
                    TextPreview.Visibility = Visibility.Hidden;
                    UnsuportedStack.Visibility = Visibility.Hidden;
                    UnsuportedStack1.Visibility = Visibility.Hidden;
                    CorruptedStack.Visibility = Visibility.Hidden;
                    MediaElement_Stack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                }));
                CreateDirectory();
                CommonFileName = Commonpath + "\\" + Filename + Global.szTmpText + extension;
                // CreateDirectory has just emptied the folder, so this file exists only if that
                // delete failed. Word is then quit to release its hold before the delete is tried
                // again.
                if (File.Exists(CommonFileName))
                {
                    if (Global.wordapplication != null)
                    {
                        Global.wordapplication.Quit(Type.Missing, Type.Missing, Type.Missing);
                    }
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(CommonFileName);
                }
                var filestream = File.Create(CommonFileName);
                filestream.Close();
                var bytes1 = (uint)temp.Length;
                var filestream1 = new WinApiFile(CommonFileName, WinApiFile.DesiredAccess.GENERIC_READ);
                filestream1.Close();
                filestream1.Open(WinApiFile.DesiredAccess.GENERIC_WRITE);
                filestream1.Write(temp, bytes1);
                filestream1.Close();

                var docpath1 = Commonpath + "\\" + Filename + Global.szTmpText + ".xps";
                {
                    // A null result means the Word conversion failed; ConvertWordDocToXPSDoc has
                    // already quit Word in that case.
                    var Document = ConvertWordDocToXPSDoc(CommonFileName, docpath1);
                    if (Document != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                PreviewerGif.Visibility = Visibility.Hidden;
                                DocumentPreview.Visibility = Visibility.Visible;
                                DocumentPreview.Document = Document.GetFixedDocumentSequence();
                                ShownXps = Document;
                            }
                            catch (Exception)
                            {
                                Document.Close();
                            }
                        }));
                    }
                    else
                    {
                        // These panel updates run on the calling thread, unlike the success
                        // branch. The caller must be on the UI thread for them to apply; from
                        // another thread WPF throws, and the general catch below swallows it.
                        if (File.Exists(CommonFileName))
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            File.Delete(CommonFileName);
                        }
                        Global.bCorruptedfile = true;
                        DocumentPreview.Visibility = Visibility.Hidden;
                        PreviewerGif.Visibility = Visibility.Hidden;
                        PDFPreviewer.Visibility = Visibility.Hidden;
                        SelectedImage.Visibility = Visibility.Hidden;
                        TextPreview.Visibility = Visibility.Hidden;
                        UnsuportedStack.Visibility = Visibility.Hidden;
                        UnsuportedStack1.Visibility = Visibility.Hidden;
                        CorruptedStack.Visibility = Visibility.Visible;
                        MediaElement_Stack.Visibility = Visibility.Hidden;
                        Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                    }

                }

            }
            catch (NullReferenceException ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "NullReferenceException");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Starts a new Word instance held in Global.wordapplication, saves the file as XPS at
        /// xpsDocName, quits Word and opens the XPS as a package. Returns null on any failure after
        /// trying to quit Word.
        /// </summary>
        private XpsDocument ConvertWordDocToXPSDoc(string wordDocName, string xpsDocName)
        {
            try
            {
                Global.wordapplication = new Microsoft.Office.Interop.Word.Application();
                Microsoft.Office.Interop.Word.Documents documents = Global.wordapplication.Documents;
                object readOnly = (object)wordDocName;
                object isVisible = Type.Missing;
                object missing = Type.Missing;
                object myMissing = Type.Missing;
                // The first argument of Documents.Add is the template, so Word creates a new
                // document based on the temp file, and ActiveDocument is that new document.
                documents.Add(ref readOnly, ref isVisible, ref missing, ref myMissing);
                var doc = Global.wordapplication.ActiveDocument;
                // The locals are reused as SaveAs arguments by position: myMissing now carries the
                // output file name and missing the XPS format. Every other argument stays
                // Type.Missing so Word uses its defaults.
                myMissing = xpsDocName;
                missing = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
                isVisible = Type.Missing;
                readOnly = Type.Missing;
                object Nothing = Type.Missing;
                object password = Type.Missing;
                object ReadOnlyRecommended = Type.Missing;
                object ensureReadOnlyRecommended = Type.Missing;
                object AllowSubstitutions = Type.Missing;
                object localeId = Type.Missing;
                object addToRecentFiles = Type.Missing;
                object ignoreConsecutiveBlankLines = Type.Missing;
                object updateLinksAtOpen = Type.Missing;
                object noEncodingDialog = Type.Missing;
                object Converter = Type.Missing;
                object lineStyleOnSave = Type.Missing;
                ((_Document)doc).SaveAs(ref myMissing, ref missing, ref isVisible, ref readOnly, ref Nothing, ref password, ref ReadOnlyRecommended, ref ensureReadOnlyRecommended, ref AllowSubstitutions, ref localeId, ref addToRecentFiles, ref ignoreConsecutiveBlankLines, ref updateLinksAtOpen, ref noEncodingDialog, ref Converter, ref lineStyleOnSave);
                // Close the Word Application
                object saveOption = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                object oOriginalFormat = System.Reflection.Missing.Value;
                object oRouteDocument = System.Reflection.Missing.Value;
                // Quits without saving the new document, so Word exits without prompting before
                // the XPS file is opened.
                Global.wordapplication.Quit(ref saveOption, ref oOriginalFormat, ref oRouteDocument);
                //Open XPS Document
                return new XpsDocument(xpsDocName, FileAccess.ReadWrite);
            }
            catch (Exception exfirst)
            {
                // On failure Word is quit if it was started, and the method returns null, which
                // MsWordPreview treats as a corrupted file.
                if (Global.wordapplication != null)
                {
                    //Close the Word Application
                    object oMissing = Type.Missing;
                    Global.wordapplication.Quit(ref oMissing, ref oMissing, ref oMissing);
                }
                var message = exfirst.Message;
            }
            return null;
        }

        /// <summary>
        /// Excel version of the same pipeline: reset the folder, write the bytes, export to XPS and
        /// show the package. Every exception is swallowed, leaving the panels as the last step set
        /// them.
        /// </summary>
        public void MsExcelPreview(byte[] temp, string extension, string Filename)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    DocumentPreview.Visibility = Visibility.Hidden;
                    PreviewerGif.Visibility = Visibility.Visible;
                    PDFPreviewer.Visibility = Visibility.Hidden;
                    SelectedImage.Visibility = Visibility.Hidden;
                    TextPreview.Visibility = Visibility.Hidden;
                    UnsuportedStack.Visibility = Visibility.Hidden;
                    UnsuportedStack1.Visibility = Visibility.Hidden;
                    CorruptedStack.Visibility = Visibility.Hidden;
                    MediaElement_Stack.Visibility = Visibility.Hidden;
                    Global.Preview_Window.TooLargePreview.Visibility = Visibility.Hidden;
                }));
                CreateDirectory();
                CommonFileName = Commonpath + "\\" + Filename + Global.szTmpText + extension;
                var bytes1 = (uint)temp.Length;
                try
                {
                    // A leftover file here means the folder reset failed. Any running Excel
                    // instance is quit and released so it lets go of the file before the delete.
                    if (File.Exists(CommonFileName))
                    {
                        if (Global.excelapplication != null)
                        {
                            Global.excelapplication.Quit();
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(Global.excelapplication);
                            Global.excelapplication = null;
                        }
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        File.Delete(CommonFileName);
                    }

                }
                catch (Exception)
                {
                    // If the delete fails, the stored Excel instance is quit and released, a fresh
                    // instance is started and quit, and the delete is tried once more; a second
                    // failure goes to the outer catch and ends the preview.
                    Global.excelapplication.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Global.excelapplication);
                    Global.excelapplication = null;
                    var excelapplication = new Microsoft.Office.Interop.Excel.Application();
                    excelapplication.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(excelapplication);
                    excelapplication = null;
                    File.Delete(CommonFileName);
                }
                var filestream = File.Create(CommonFileName);
                filestream.Close();
                var filestream1 = new WinApiFile(CommonFileName, WinApiFile.DesiredAccess.GENERIC_WRITE);
                filestream1.Close();
                filestream1.Open(WinApiFile.DesiredAccess.GENERIC_WRITE);
                filestream1.Write(temp, bytes1);
                filestream1.Close();

                var xlpath1 = Commonpath + "\\" + Filename + Global.szTmpText + ".xps";
                // ConvertXlsxToXPSDoc swallows its own errors and returns nothing, so the next
                // step opens whatever is at xlpath1.
                ConvertXlsxToXPSDoc(CommonFileName, xlpath1);
                var xpsPackage = new XpsDocument(xlpath1,
                    FileAccess.ReadWrite, System.IO.Packaging.CompressionOption.NotCompressed);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        DocumentPreview.Document = xpsPackage.GetFixedDocumentSequence();
                        // A null document sequence marks the file as corrupted through
                        // Global.bCorruptedfile, but the package is still stored as ShownXps.
                        if (DocumentPreview.Document == null)
                            Global.bCorruptedfile = true;
                        ShownXps = xpsPackage;
                        PreviewerGif.Visibility = Visibility.Hidden;
                    }
                    catch (Exception)
                    {
                        xpsPackage.Close();
                    }
                }));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs hidden with alerts off so no Excel dialog can block the call. The Excel instance is
        /// quit and released on both success and failure, and the field is nulled so
        /// MsExcelPreview's checks skip it.
        /// </summary>
        private void ConvertXlsxToXPSDoc(string wordDocName, string xpsDocName)
        {
            try
            {
                Global.excelapplication = new Microsoft.Office.Interop.Excel.Application();
                Global.excelapplication.DisplayAlerts = false;
                Global.excelapplication.Visible = false;

                Global.excelWorkbookApp = Global.excelapplication.Workbooks.Open(wordDocName, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                // The false in the eighth position is OpenAfterPublish, so Excel does not open the
                // exported XPS in a viewer.
                Global.excelWorkbookApp.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS, xpsDocName,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false, Type.Missing);
                // Closing with false discards changes to the workbook, so Quit does not stop to
                // prompt.
                Global.excelWorkbookApp.Close(false, null, null);
                // Close the Excel application
                Global.excelapplication.Quit();
                // Releasing the COM reference after Quit lets the Excel process exit instead of
                // being kept alive by this runtime reference.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Global.excelapplication);
                Global.excelapplication = null;
            }
            catch (Exception)
            {
                if (Global.excelapplication != null)
                {
                    Global.excelapplication.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Global.excelapplication);
                    Global.excelapplication = null;
                }
            }
        }

        /// <summary>
        /// Writes the media bytes into a freshly emptied temp folder and returns the written path,
        /// or "" when any step throws.
        /// </summary>
        public string videoFile(byte[] temp, string extension, string Filename)
        {
            try
            {
                var bytes1 = (uint)temp.Length;
                // The shown XPS is released first because its package file sits in the folder
                // deleted next.
                ReleaseShownXps();
                if (Directory.Exists(Commonpath))
                {
                    Directory.Delete(Commonpath, true);
                }
                // Commonpath is tested as a file here. When no file has that name, the folder just
                // deleted is created again.
                if (File.Exists(Commonpath))
                {
                    if (File.Exists(CommonFileName))
                    {
                        File.Delete(CommonFileName);
                    }
                }
                else
                {
                    Directory.CreateDirectory(Commonpath);
                }
                CommonFileName = Commonpath + "\\" + Filename + Global.szTmpText + extension;
                var filestream = File.Create(CommonFileName);
                filestream.Close();
                var filestream1 = new WinApiFile(CommonFileName, WinApiFile.DesiredAccess.GENERIC_READ);
                filestream1.Close();
                filestream1.Open(WinApiFile.DesiredAccess.GENERIC_WRITE);
                filestream1.Write(temp, bytes1);
                filestream1.Close();
                return CommonFileName;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Runs once a second on the UI thread. It does nothing until a source is loaded and its
        /// duration is known (NaturalDuration has no TimeSpan before the media opens) or while the
        /// user drags the slider.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (mePlayer.Source != null && mePlayer.NaturalDuration.HasTimeSpan && !userIsDraggingSlider)
            {
                sliProgress.Minimum = 0;
                // Example: a 90-second clip at 45 seconds gives Maximum 90 and Value 45. Setting
                // Value raises ValueChanged, which updates the time label.
                sliProgress.Maximum = mePlayer.NaturalDuration.TimeSpan.TotalSeconds;
                sliProgress.Value = mePlayer.Position.TotalSeconds;
                // At the end of playback the Play button returns in place of Pause.
                if (sliProgress.Value == sliProgress.Maximum)
                {
                    if (Play_Media.Visibility != Visibility.Visible)
                    {
                        Play_Media.Visibility = Visibility.Visible;
                        Pause_Media.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Pause_Media is Collapsed at start (from XAML) and after Pause; then the first branch
        /// resumes a paused file from its position, or loads MediaFileName if nothing has played.
        /// After Stop (also raised for each new file) or at the end of playback it is Hidden, and
        /// the else branch reloads MediaFileName and plays from the start.
        /// </summary>
        private void Play_Media_Click(object sender, RoutedEventArgs e)
        {
            if (Pause_Media.Visibility == Visibility.Collapsed)
            {
                if (mediaPlayerIsPlaying)
                {
                    mePlayer.Play();
                    Play_Media.Visibility = Visibility.Hidden;
                    Pause_Media.Visibility = Visibility.Visible;
                }
                else
                {
                    // The player is stopped and its source cleared first, so it lets go of the
                    // file it had open before the new Uri is set.
                    if (mePlayer.Source != null)
                    {
                        mePlayer.Stop();
                        mePlayer.Source = null;
                    }
                    mePlayer.Source = new Uri(MediaFileName);
                    mePlayer.Play();
                    mediaPlayerIsPlaying = true;
                    Play_Media.Visibility = Visibility.Hidden;
                    Pause_Media.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (mePlayer.Source != null)
                {
                    mePlayer.Stop();
                    mePlayer.Source = null;
                }
                mePlayer.Source = new Uri(MediaFileName);
                mePlayer.Play();
                mediaPlayerIsPlaying = true;
                Play_Media.Visibility = Visibility.Hidden;
                Pause_Media.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapsed, not Hidden, is the marker Play_Media_Click reads to resume from the current
        /// position instead of reloading.
        /// </summary>
        private void Pause_Media_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Pause();
            Play_Media.Visibility = Visibility.Visible;
            Pause_Media.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hidden plus a cleared mediaPlayerIsPlaying sends the next Play through the reload
        /// branch, which starts from the beginning.
        /// </summary>
        private void Stop_Media_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Stop();
            mediaPlayerIsPlaying = false;
            Play_Media.Visibility = Visibility.Visible;
            Pause_Media.Visibility = Visibility.Hidden;
        }

        private void sliProgress_DragStarted(object sender, DragStartedEventArgs e)
        {
            userIsDraggingSlider = true;
        }

        private void sliProgress_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            userIsDraggingSlider = false;
            // The player seeks only when the drag ends, so dragging does not seek at each step;
            // timer updates resume from the new position.
            mePlayer.Position = TimeSpan.FromSeconds(sliProgress.Value);
        }

        private void sliProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Example: 3725 seconds shows as "01:02:05". The hh format starts again at 00 after 24
            // hours.
            lblProgressStatus.Text = TimeSpan.FromSeconds(sliProgress.Value).ToString(@"hh\:mm\:ss");
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves the volume by 0.1 whatever the size of Delta; for example 0.5
            // becomes 0.6 on a scroll up.
            mePlayer.Volume += (e.Delta > 0) ? 0.1 : -0.1;
        }


        private void ImageListbox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        { 
            ShowVisibleItems(sender);
        }

        /// <summary>
        /// Chooses the mode: a hidden TreeGrid means search results, otherwise the QuickScanView or
        /// DeepScanView flag. The item type in each foreach must match what ImageListbox holds, or
        /// the cast throws into the catch below.
        /// </summary>
        private void ShowVisibleItems(object sender)
        {
            try
            {
                if (Global.TreePagexaml.TreeGrid.Visibility == Visibility.Hidden)
                {
                    var scrollViewer = (FrameworkElement)sender;

                    bool visible = false;
                    bool Isvisible = false;
                    List<SearchViewModel> ItemLists = new List<SearchViewModel>();
                    // Walks the items in order. After a visible run, the first invisible item sets
                    // Isvisible and the rest are skipped without a visibility test. Example: with
                    // items 3 to 6 on screen, 0 to 6 are tested, 7 ends the run, and 8 onward are
                    // not tested.
                    foreach (SearchViewModel item in ImageListbox.Items)
                    {
                        // Items without a generated container give null here;
                        // IsFullyOrPartiallyVisible then returns false from its catch.
                        var container = ImageListbox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (!Isvisible && IsFullyOrPartiallyVisible(container, scrollViewer))
                        {
                            bool Flag = false;
                            var fileextension = Path.GetExtension(item.Name.ToLower());
                            // An item qualifies when its size is neither "0.00 Bytes" nor empty
                            // and its lowercased extension contains any entry of
                            // Global.ImagesFilter. The test is a substring match, not an equality
                            // match.
                            if (item.Size != "0.00 Bytes" && item.Size != "" && Global.ImagesFilter.Any(x => fileextension.Contains(x)))
                            {
                                Flag = true;
                            }
                            if (Flag)
                            {
                                ItemLists.Add(item);
                            }
                            visible = true; // parent is intersected with screen
                        }
                        else if (visible)
                        {
                            Isvisible = true; // parent is not intersected with screen
                        }
                    }
                    if (ItemLists.Count > 0)
                    {
                        // Clearing LoadThumbnail tells a running loader to stop at its next item
                        // check. The loop below then spins until that loader sets
                        // bThreadWaittoDone, which is volatile so each pass sees the loader's
                        // write.
                        Global.LoadThumbnail = false;
                        // The wait runs on the UI thread inside the scroll handler. It ends once
                        // the running loader reaches a point that sets bThreadWaittoDone.
                        if (ImageThread != null)
                        {
                            while (true)
                            {
                                if (Global.bThreadWaittoDone)
                                {
                                    break;
                                }
                            }
                            ImageThread.Abort();
                        }
                        // Cleared before the new thread starts, so the next scroll waits for this
                        // loader.
                        Global.bThreadWaittoDone = false;
                        ImageThread = new Thread(() => ThumbnailLoadSearch(ItemLists, ItemLists.Count));
                        ImageThread.Start();
                    }
                }
                else if (Global.QuickScanView)
                {
                    var scrollViewer = (FrameworkElement)sender;

                    bool visible = false;
                    bool Isvisible = false;
                    List<ViewModel> ItemLists = new List<ViewModel>();
                    foreach (ViewModel item in ImageListbox.Items)
                    {
                        var container = ImageListbox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (!Isvisible && IsFullyOrPartiallyVisible(container, scrollViewer))
                        {
                            bool Flag = false;
                            var fileextension = Path.GetExtension(item.Name.ToLower());
                            if (item.Size != "0.00 Bytes" && item.Size != "" && Global.ImagesFilter.Any(x => fileextension.Contains(x)))
                            {
                                Flag = true;
                            }
                            if (Flag)
                            {
                                ItemLists.Add(item);
                            }
                            visible = true; // parent is intersected with screen
                        }
                        else if (visible)
                        {
                            Isvisible = true; // parent is not intersected with screen
                        }
                    }
                    if (ItemLists.Count > 0)
                    {
                        // Same stop, wait and restart handshake as the search branch, running
                        // ThumbnailLoad for quick scan items.
                        Global.LoadThumbnail = false;
                        if (ImageThread != null)
                        {
                            while (true)
                            {
                                if (Global.bThreadWaittoDone)
                                {
                                    break;
                                }
                            }
                            ImageThread.Abort();
                        }
                        Global.bThreadWaittoDone = false;
                        ImageThread = new Thread(() => ThumbnailLoad(ItemLists, ItemLists.Count));
                        ImageThread.Start();
                    }
                }
                else if (Global.DeepScanView)
                {
                    var scrollViewer = (FrameworkElement)sender;
                    bool visible = false;
                    bool Isvisible = false;
                    List<ViewModelDeep> ItemLists = new List<ViewModelDeep>();
                    foreach (ViewModelDeep item in ImageListbox.Items)
                    {
                        var container = ImageListbox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (!Isvisible && IsFullyOrPartiallyVisible(container, scrollViewer))
                        {
                            bool Flag = false;
                            var fileextension = Path.GetExtension(item.Name.ToLower());
                            if (item.Size != "0.00 Bytes" && item.Size != "" && Global.ImagesFilter.Any(x => fileextension.Contains(x)))
                            {
                                Flag = true;
                            }
                            if (Flag)
                            {
                                ItemLists.Add(item);
                            }
                            visible = true; // parent is intersected with screen
                        }
                        else if (visible)
                        {
                            Isvisible = true; // parent is not intersected with screen
                        }
                    }
                    if (ItemLists.Count > 0)
                    {
                        // Same handshake again, running ThumbnailLoadDeep for deep scan items.
                        Global.LoadThumbnail = false;
                        if (ImageThread != null)
                        {
                            while (true)
                            {
                                if (Global.bThreadWaittoDone)
                                {
                                    break;
                                }
                            }
                            ImageThread.Abort();
                        }
                        Global.bThreadWaittoDone = false;
                        ImageThread = new Thread(() => ThumbnailLoadDeep(ItemLists, ItemLists.Count));
                        ImageThread.Start();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the worker thread started by ShowVisibleItems. It fetches raw data for each
        /// visible image that still shows its default icon, decodes it, shrinks large images and
        /// stores a frozen thumbnail in ListIconTemp. It sets bThreadWaittoDone when it finishes or
        /// fails; on ThreadAbortException the flag is left unchanged.
        /// </summary>
        public void ThumbnailLoad(List<ViewModel> item, int FileCount)
        {
            // The flag is armed again at start, so a later ShowVisibleItems can stop this loop by
            // clearing it.
            Global.LoadThumbnail = true;
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    // Only items still showing the default large icon and at most 10 MB (1024 *
                    // 1024 * 10 = 10,485,760 bytes) are fetched. The stop check sits inside this
                    // test, so items that fail it are passed over without checking the flag.
                    if (item[i].ListIconTemp == IconManager.GetLargeIcon(item[i].Name, false, false) && item[i]._person.ullSize <= 1024 * 1024 * 10)
                    {
                        if (!Global.LoadThumbnail)
                        {
                            break;
                        }
                        if (item[i].Name.Contains(".arw"))
                        {
                            continue;
                        }
                        // A 100 ms pause between fetches, one file per Scan request.
                        Thread.Sleep(100);
                        // SendFileForPreview picks the file by address, and GetThumbnail then
                        // fills nRaw with a pointer and a byte count.
                        Scan.SendFileForPreview(item[i].CurrentAddress);
                        Scan.RawImage nRaw = default(Scan.RawImage);
                        Scan.GetThumbnail(ref nRaw);
                        // Data is copied only when the returned buffer holds at least the file's
                        // size, and exactly ullSize bytes are copied. Example: ullSize 204800 with
                        // nsize 204800 copies 204800 bytes; nsize 1000 skips the item.
                        if (nRaw.nsize >= (uint)item[i]._person.ullSize)
                        {
                            var data = new byte[item[i]._person.ullSize];
                            
                            System.Runtime.InteropServices.Marshal.Copy(nRaw.pBitmap, data, 0, (int)item[i]._person.ullSize);
                            ImageSource newimage = ByteToImage(data);
                            byte[] Temp = null;
                            if (newimage != null)
                            {
                                // Images at least 127 wide and 88 tall are shrunk through
                                // MakeThumbnail with those values and decoded again; smaller ones
                                // are kept as decoded.
                                if (newimage.Height >= 88 && newimage.Width >= 127)
                                {
                                    Temp = Scan.MakeThumbnail(data, 127, 88);
                                    newimage = null;
                                    newimage = ByteToImage(Temp);
                                }
                            }
                            if (newimage != null)
                            {
                                // A frozen image can be used by the UI thread even though this
                                // worker thread created it.
                                newimage.Freeze();
                                item[i].ListIconTemp = newimage;
                            }
                            Temp = null;
                            data = null;
                        }
                        nRaw = default(Scan.RawImage);
                    }
                }
                // Tells a waiting ShowVisibleItems that this loader has finished, so it can abort
                // it and start the next.
                Global.bThreadWaittoDone = true;
            }
            catch (AccessViolationException ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread_Previewer");
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread_Previewer");
            }

        }

        /// <summary>
        /// Same loop as ThumbnailLoad, with the size limit and copy length taken from
        /// _DeepScanNodes.ullSize.
        /// </summary>
        public void ThumbnailLoadDeep(List<ViewModelDeep> item, int FileCount)
        {
            Global.LoadThumbnail = true;
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    if (item[i].ListIconTemp == IconManager.GetLargeIcon(item[i].Name, false, false) &&
                        item[i]._DeepScanNodes.ullSize <= 1024 * 1024 * 10)
                    {
                        if (!Global.LoadThumbnail)
                        {
                            break;
                        }
                        if (item[i].Name.Contains(".arw"))
                        {
                            continue;
                        }
                        Thread.Sleep(100);
                        Scan.SendFileForPreview(item[i].CurrentAddress);
                        Scan.RawImage nRaw = default(Scan.RawImage);
                        Scan.GetThumbnail(ref nRaw);
                        // The size check and copy use the deep scan node's size; example: a 5 MB
                        // node needs nsize of at least 5,242,880.
                        if (nRaw.nsize >= (uint)item[i]._DeepScanNodes.ullSize)
                        {
                            var data = new byte[item[i]._DeepScanNodes.ullSize];

                            System.Runtime.InteropServices.Marshal.Copy(nRaw.pBitmap, data, 0, (int)item[i]._DeepScanNodes.ullSize);
                            ImageSource newimage = ByteToImage(data);
                            byte[] Temp = null;
                            if (newimage != null)
                            {
                                if (newimage.Height >= 88 && newimage.Width >= 127)
                                {
                                    Temp = Scan.MakeThumbnail(data, 127, 88);
                                    newimage = null;
                                    newimage = ByteToImage(Temp);
                                }
                            }
                            if (newimage != null)
                            {
                                newimage.Freeze();
                                item[i].ListIconTemp = newimage;
                            }
                            Temp = null;
                            data = null;
                        }
                        nRaw = default(Scan.RawImage);
                    }
                }
                Global.bThreadWaittoDone = true;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread_Previewer");
            }
        }

        /// <summary>
        /// Same loop as ThumbnailLoad, with sizes taken from _SearchNodes.ullSize for search
        /// results.
        /// </summary>
        public void ThumbnailLoadSearch(List<SearchViewModel> item, int FileCount)
        {
            Global.LoadThumbnail = true;
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    if (item[i].ListIconTemp == IconManager.GetLargeIcon(item[i].Name, false, false) && item[i]._SearchNodes.ullSize <= 1024 * 1024 * 10)
                    {
                        if (!Global.LoadThumbnail)
                        {
                            break;
                        }
                        if (item[i].Name.Contains(".arw"))
                        {
                            continue;
                        }
                        Thread.Sleep(100);
                        Scan.SendFileForPreview(item[i].CurrentAddress);
                        Scan.RawImage nRaw = default(Scan.RawImage);
                        Scan.GetThumbnail(ref nRaw);
                        // As in the other loaders, nothing is copied when Scan returns fewer bytes
                        // than the node's size.
                        if (nRaw.nsize >= (uint)item[i]._SearchNodes.ullSize)
                        {
                            var data = new byte[item[i]._SearchNodes.ullSize];

                            System.Runtime.InteropServices.Marshal.Copy(nRaw.pBitmap, data, 0, (int)item[i]._SearchNodes.ullSize);
                            ImageSource newimage = ByteToImage(data);
                            byte[] Temp = null;
                            if (newimage != null)
                            {
                                if (newimage.Height >= 88 && newimage.Width >= 127)
                                {
                                    Temp = Scan.MakeThumbnail(data, 127, 88);
                                    newimage = null;
                                    newimage = ByteToImage(Temp);                                    
                                }
                            }
                            if (newimage != null)
                            {
                                newimage.Freeze();
                                item[i].ListIconTemp = newimage;
                            }
                            Temp = null;
                            data = null;
                        }
                        nRaw = default(Scan.RawImage);
                    }
                }
                Global.bThreadWaittoDone = true;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread_Previewer");
            }
        }


        /// <summary>
        /// Decodes the bytes through a MemoryStream. Any failure is logged and returns null; for
        /// example a null array makes the MemoryStream constructor throw, so the loaders' null
        /// checks skip that item.
        /// </summary>
        public ImageSource ByteToImage(byte[] imageData)
        {
            var biImg = new BitmapImage();
            try
            {
                var ms = new MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();
                return biImg;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ByteToImagePreviewer");
                return null;
            }
        }

        /// <summary>
        /// Maps the child's bounds into the scroll viewer's coordinates and tests them against the
        /// viewer's own rectangle from the origin. Rect.IntersectsWith counts touching edges, so an
        /// item whose top edge lies exactly on the viewer's bottom counts as visible. A null child,
        /// or one that is not a descendant, throws and gives false.
        /// </summary>
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            try
            {
                GeneralTransform transform = child.TransformToAncestor(scrollViewer);

                Rect rect = transform.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));

                Rect result = new Rect(new Point(0.0, 0.0), scrollViewer.RenderSize);

                return result.IntersectsWith(rect);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #region Hover Buttons

        /// <summary>
        /// Loads the hover image from the application's resources. OnLoad reads the whole image at
        /// EndInit, so the image keeps no stream open afterwards.
        /// </summary>
        private void Play_Media_MouseEnter(object sender, MouseEventArgs e)
        {
            // Get a reference to the image to use as the button's content.
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/Play_Mouse Hover.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Play_Media_Image.Source = btnImageSource;
        }

        /// <summary>
        /// Restores the normal Play image when the pointer leaves.
        /// </summary>
        private void Play_Media_MouseLeave(object sender, MouseEventArgs e)
        {
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/Play.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Play_Media_Image.Source = btnImageSource;
        }

        /// <summary>
        /// Same swap for the Pause button's hover image.
        /// </summary>
        private void Pause_Media_MouseEnter(object sender, MouseEventArgs e)
        {
            // Get a reference to the image to use as the button's content.
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/Pause_Mouse Hover.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Pause_Media_Image.Source = btnImageSource;
        }

        private void Pause_Media_MouseLeave(object sender, MouseEventArgs e)
        {
            // Get a reference to the image to use as the button's content.
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/pause.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Pause_Media_Image.Source = btnImageSource;
        }

        /// <summary>
        /// Same swap for the Stop button's hover image.
        /// </summary>
        private void Stop_Media_MouseEnter(object sender, MouseEventArgs e)
        {
            // Get a reference to the image to use as the button's content.
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/Stop_Mouse Hover.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Stop_Media_Image.Source = btnImageSource;
        }

        private void Stop_Media_MouseLeave(object sender, MouseEventArgs e)
        {
            // Get a reference to the image to use as the button's content.
            var btnImageSource = new BitmapImage();
            btnImageSource.BeginInit();
            btnImageSource.UriSource = new System.Uri("pack://application:,,,/Images/stop.png");
            btnImageSource.CacheOption = BitmapCacheOption.OnLoad;
            btnImageSource.EndInit();
            Stop_Media_Image.Source = btnImageSource;
        }

        #endregion
        #region Text Preview
        private void DocumentPreview_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.C) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
            }
        }

        #endregion
        /// <summary>
        /// Closes the context menu as it opens, so a right-click on the document shows no menu.
        /// </summary>
        private void DocumentPreview_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DocumentPreview.ContextMenu.IsOpen = false;
        }
    }
}
