/*
 * Saves recovered files for the tree page and refreshes the quick and deep scan views.
 * SavingFilebyFile walks the selected native NODE pointers and passes each one to Scan.SaveNode.
 * Savingprocessrunning runs on another thread: it polls shared counters such as
 * Scan.Dll_UI_sectorno and Global.nCurSaveFile and pushes percent and file-count text to the save
 * dialog through the dispatcher. The two share flags: b_SavingCancel stops both loops,
 * Global.bSaveCompleted marks the end of the file loop, and Global.CalledSaveComp ends the
 * progress loop once the completion routine has started. The other methods handle the cancel
 * prompt, reselect list items, sort quick scan results and rebuild the top path bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Management;
using System.Resources;
using System.Windows.Interop;
using System.IO.IsolatedStorage;
using DalvoVel.Dialogs;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for TreePagexaml.xaml
    /// </summary>
    public partial class TreePagexaml : Page
    {
        #region Saving events/functions
        // Added for OTB
        public void Savingprocessrunning(ulong ullTotalFilesSavedfromDLL, ulong ullTotalBufferSavedfromDLL)
        {
            // bInto100 and percentageV are captured by the dispatcher lambdas below.
            // Dispatcher.Invoke waits until the UI thread has run the lambda, so the exit check
            // near the end of the loop sees the values the lambda set.
            bool bInto100 = false;
            int c = 0;
            double percentageV = 0;
            short per = 0;
            long loop = 1;
            // Clears the completion flag from any earlier save before polling starts. Otherwise
            // the completion check could end this save on its first pass.
            Global.bSaveCompleted = false;
            // Each pass of this loop is one progress update. It ends when the window closes, Home
            // is pressed, the completion routine has started, the save is cancelled, or the save
            // reaches 100%.
            while (true)
            {
                if (Scan.g_bCloseWindow || Global.HomeButtonClicked || Global.CalledSaveComp)
                {
                    break;
                }
                // Saving Files Stop while otb issues
                if (!Global.CalledSaveComp)
                {
                    c = 0;
                    // c is never changed, but the break at the end of the body ends this inner
                    // loop after one pass.
                    while (c <= 0)
                    {
                        loop++;
                        System.Diagnostics.Debug.WriteLine(loop);
                        // CurrentSaveSize receives the byte count from the previous pass, or the
                        // passed-in value on the first pass, before the counter is read again. The
                        // 100% text in the small-selection branch reads this lagged value.
                        Global.CurrentSaveSize = ullTotalBufferSavedfromDLL;
                        ullTotalFilesSavedfromDLL = Global.nCurSaveFile;
                        ullTotalBufferSavedfromDLL = Scan.Dll_UI_sectorno;
                        // 1048576 bytes is 1 MB. The MB tracking below runs only once more than
                        // that has been saved.
                        if (ullTotalBufferSavedfromDLL > 1048576)
                        {
                            try
                            {
                                // Converts the byte counter to MB. For example, 3355443 bytes
                                // gives 3.2 MB.
                                Global.nTempCalculateSave = Convert.ToDouble(ullTotalBufferSavedfromDLL) / 1024 / 1024;
                                // Sets the flag each time saved data has grown by at least a whole
                                // MB since the last time it was set. With an old value of 2.0 and
                                // a new value of 3.2, 3.0 <= 3.2 holds, so the old value becomes
                                // 3.2.
                                if ((Global.nTempOldCalculateSave + 1) <= Global.nTempCalculateSave)
                                {
                                    Global.nTempOldCalculateSave = Global.nTempCalculateSave;
                                    Global.bCurSecequalSave = true;
                                }
                            }
                            catch (Exception x)
                            {
                                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "ScanningbufferCallback");
                            }
                        }
                        // Selections over 1 MB show real progress from the byte counter. Smaller
                        // selections take the else branch, which shows fixed 0/25/50/75 steps one
                        // second apart and 100 once SavingFilebyFile has ended.
                        if (Scan.SelectedFilesSize > 1048576)
                        {
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                // A zero counter skips the percentage, so the dialog keeps its
                                // last value until bytes start arriving.
                                if (ullTotalBufferSavedfromDLL != 0 && Scan.SelectedFilesSize >= ullTotalBufferSavedfromDLL)
                                {
                                    Scan.SaveNodeCheck(true);
                                    // The percentage is saved bytes over selected bytes. For
                                    // example, 524288000 of 1048576000 gives 50.
                                    percentageV = Convert.ToDouble(ullTotalBufferSavedfromDLL) / Convert.ToDouble(Scan.SelectedFilesSize) * 100;
                                    per = Convert.ToInt16(percentageV);
                                    if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                    {
                                        Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                        // Multiplying by 3.6 maps 0–100 percent onto 0–360 degrees
                                        // of the progress arc, so 50% draws 180 degrees.
                                        Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                    }
                                }
                                else if(ullTotalBufferSavedfromDLL == Scan.SelectedFilesSize)
                                {
                                    percentageV = 100;
                                    per = Convert.ToInt16(percentageV);
                                    if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                    {
                                        Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                        Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                    }
                                }
                                // Builds text of the form "saved count (saved size) / selected
                                // count (selected size) files", for example 12 of 40 files. The
                                // same text is stored for later redisplay and, while the dialog is
                                // open, shown in it.
                                if (ullTotalFilesSavedfromDLL != 0)
                                {
                                    string str = FormatBytes(ullTotalBufferSavedfromDLL);
                                    string str1 = FormatBytes(Scan.SelectedFilesSize);
                                    Global.NoofFilesSaved = ullTotalFilesSavedfromDLL.ToString() + " (" + str + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str1 + ")" + " files";
                                    // Caches the formatted total size. The small-selection branch
                                    // reuses it in its final text.
                                    gTotalfile = str1;
                                    Global.szlastText = ullTotalFilesSavedfromDLL.ToString() + " (" + str + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str1 + ")" + " files";
                                    if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                    {
                                        Global.BorderLogoDBSaving.SaveSavedTextChange(ullTotalFilesSavedfromDLL.ToString()
                                      + " (" + str + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str1 + ")" + " files");
                                    }
                                }
                                // Before the first file has been counted, a fixed zero size is
                                // shown instead of the byte counter.
                                if (ullTotalFilesSavedfromDLL == 0)
                                {
                                    string str2 = FormatBytes(Scan.SelectedFilesSize);
                                    Global.NoofFilesSaved = "0 (0.00 GB)" + " / " + Scan.SelectedFileCount.ToString() + " (" + str2 + ")" + " files";
                                    if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                    {
                                        Global.BorderLogoDBSaving.SaveSavedTextChange("0 (0.00 GB)" + " / " + Scan.SelectedFileCount.ToString() + " (" + str2 + ")" + " files");
                                    }
                                }
                                // The save counts as complete on 100%, on an exact byte match, or
                                // when the file loop has set bSaveCompleted. The last case lets
                                // the dialog finish even if the byte counter stops short of the
                                // selected size.
                                if (percentageV == 100 || ullTotalBufferSavedfromDLL == Scan.SelectedFilesSize || Global.bSaveCompleted)
                                {
                                    var str6 = FormatBytes(Scan.SelectedFilesSize);
                                    // The final text reports the full selection as saved on both
                                    // sides of the slash, whatever the counters last held.
                                    Global.szlastText = Scan.SelectedFileCount.ToString() + " (" + str6 + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str6 + ")" + " files";
                                    Global.NoofFilesSaved = Scan.SelectedFileCount.ToString() + " (" + str6 + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str6 + ")" + " files";
                                    SavingElapsedTimer.Stop();
                                    // Zeroes the native counters so the next save starts its
                                    // progress from nothing.
                                    Scan.Dll_UI_Filecount = 0;
                                    Scan.Dll_UI_sectorno = 0;
                                    //Added to save datas
                                    string directoryPath1 = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../"));
                                    string FileNamePath1 = directoryPath1 + "FT.txt";
                                    // FT.txt is only inspected when it already exists. If it is
                                    // missing, nothing is created and b_FirstTimeSave is left as
                                    // it was.
                                    if (File.Exists(FileNamePath1))
                                    {
                                        string readText = File.ReadAllText(FileNamePath1);
                                        if (readText.Contains("IDS_FTS"))
                                        {
                                            // File opened successfully with data.
                                            if (!Global.b_FirstTimeSave)
                                                Global.b_FirstTimeSave = false;
                                        }
                                        else
                                        {
                                            //file opened but there is no data
                                            Global.b_FirstTimeSave = true;
                                            // File.CreateText overwrites the file, so it ends up
                                            // holding only the IDS_FTS marker. Later saves then
                                            // take the first branch.
                                            using (StreamWriter sw = File.CreateText(FileNamePath1))
                                            {
                                                sw.WriteLine("IDS_FTS");
                                            }
                                        }
                                    }
                                    // An aborted scan or a recovery session ends through
                                    // savingsucessfull. Otherwise the dialog shows its last
                                    // elapsed and saved text and then closes.
                                    if (ScanAborted.Visibility == Visibility.Visible || Global.LoadRecoverySession)
                                    {
                                        savingsucessfull();
                                    }
                                    else if (Global.BorderLogoDBSaving != null)
                                    {
                                        Global.BorderLogoDBSaving.SaveElapsedTextChange(Global.szlastElapsed);
                                        Global.BorderLogoDBSaving.SaveSavedTextChange(Global.szlastText);
                                        Global.BorderLogoDBSaving.Close();
                                        if (Global.bSaveStop)
                                        {
                                            // The completion routine runs on its own thread.
                                            // Setting CalledSaveComp makes the top of the outer
                                            // loop exit on its next pass.
                                            System.Threading.Thread myThread = new System.Threading.Thread(() => CallSaveCompletedDB());
                                            myThread.Start();
                                            Global.CalledSaveComp = true;
                                        }
                                    }
                                    // Makes the exit check after this Invoke leave the loop. This
                                    // matters when completion came from bSaveCompleted while
                                    // percentageV is below 100.
                                    bInto100 = true;
                                }
                            }));
                        }
                        else
                        {
                            // Selections of 1 MB or less run this branch once. It turns off the
                            // dialog button Skltn_Border_Logo_Btn5 and starts the fixed steps at
                            // 0%.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.Skltn_Border_Logo_Btn5.IsEnabled = false;
                                }
                                percentageV = 0;
                                per = Convert.ToInt16(percentageV);
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                    Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                }
                            }));
                            // Each step holds for one second, so 75% is reached after about three
                            // seconds of sleeping.
                            Thread.Sleep(1000);
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {

                                percentageV = 25; // this line added to find saving file percentage
                                per = Convert.ToInt16(percentageV);
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                    Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                }
                            }));
                            Thread.Sleep(1000);
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {

                                percentageV = 50; // this line added to find saving file percentage
                                per = Convert.ToInt16(percentageV);
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                    Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                }
                            }));
                            Thread.Sleep(1000);
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {

                                percentageV = 75; // this line added to find saving file percentage
                                per = Convert.ToInt16(percentageV);
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                    Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                }
                            }));
                            Thread.Sleep(1000);
                            // 100% waits for the thread that writes the files, so a save that takes
                            // longer than the steps above stays at 75% until its files are written.
                            SavingFilebyFileThread.Join();
                            // A save cancelled meanwhile ends through the cancel check below.
                            if (b_SavingCancel)
                                break;
                            // This final update runs only when the file thread has ended without a
                            // cancel. It shows 100% and the full selection as saved.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {

                                percentageV = 100; // this line added to find saving file percentage
                                per = Convert.ToInt16(percentageV);
                                if (Global.BorderLogoDBSaving != null && Global.bSaveDialogRunning == true)
                                {
                                    Global.BorderLogoDBSaving.SavePercentageTextChange(Convert.ToUInt64(percentageV).ToString());
                                    Global.BorderLogoDBSaving.SaveDialogProgress.EndAngle = percentageV * 3.6;
                                }
                                var str = FormatBytes(Scan.SelectedFilesSize);
                                gTotalfile = str;
                                Global.NoofFilesSaved = Scan.SelectedFileCount.ToString() + " (" + str + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str + ")" + " files";
                                Global.szlastText = Scan.SelectedFileCount.ToString() + " (" + str + ")" + " / " + Scan.SelectedFileCount.ToString() + " (" + str + ")" + " files";
                                SavingElapsedTimer.Stop();
                                Scan.Dll_UI_Filecount = 0;
                                Scan.Dll_UI_sectorno = 0;
                                //Added to save datas
                                string directoryPath1 = Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../"));
                                string FileNamePath1 = directoryPath1 + "FT.txt";
                                if (File.Exists(FileNamePath1))
                                {
                                    string readText = File.ReadAllText(FileNamePath1);
                                    if (readText.Contains("IDS_FTS"))
                                    {
                                        // File opened successfully with data.
                                        if (!Global.b_FirstTimeSave)
                                            Global.b_FirstTimeSave = false;
                                    }
                                    else
                                    {
                                        //file opened but there is no data
                                        Global.b_FirstTimeSave = true;
                                        using (StreamWriter sw = File.CreateText(FileNamePath1))
                                        {

                                            sw.WriteLine("IDS_FTS");
                                        }
                                    }
                                }
                                if (ScanAborted.Visibility == Visibility.Visible || Global.LoadRecoverySession)
                                {
                                    savingsucessfull();
                                }
                                else if (Global.BorderLogoDBSaving != null)
                                {
                                    // The dialog text uses Global.nCurSaveFile and the lagged
                                    // CurrentSaveSize, not the full selection, so it can show
                                    // fewer files than the stored text.
                                    var str2 = FormatBytes(Global.CurrentSaveSize);
                                    Global.BorderLogoDBSaving.SaveElapsedTextChange(Global.szlastElapsed);
                                    Global.BorderLogoDBSaving.SaveSavedTextChange(Global.nCurSaveFile.ToString() + " (" + str2 + ")"
                                    + " / " + Scan.SelectedFileCount.ToString() + " (" + gTotalfile + ")" + " files");
                                    Global.BorderLogoDBSaving.Close();
                                    if (Global.bSaveStop)
                                    {
                                        System.Threading.Thread myThread = new System.Threading.Thread(() => CallSaveCompletedDB());
                                        myThread.Start();
                                        Global.CalledSaveComp = true;
                                    }
                                }
                            }));
                        }
                        // Ends the inner loop after one pass. Control goes on to the exit check.
                        break;
                    }
                    // Leaves the outer loop on 100%, on a cancel, or once the large-selection path
                    // has completed. Before leaving, it zeroes the MB trackers and calls
                    // Scan.StopSaving(true).
                    if ((percentageV == 100 || b_SavingCancel) || bInto100)
                    {
                        Global.nTempCalculateSave = 0;
                        Global.nTempOldCalculateSave = 0;
                        Scan.StopSaving(true);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handles a request to cancel saving. The result of the prompt decides between stopping
        /// the save and resuming it.
        /// </summary>
        public void SavingCancel_Click()
        {
            // When bSaveStop is set, a modal Abort_Saving dialog asks first. ShowDialog blocks
            // until it closes, and the answer is read from Global.bMessageresult. Otherwise the
            // cancel is treated as confirmed.
            if (Global.bSaveStop)
            {
                Global.BorderLogoDB = new DalvoVel.Dialogs.BorderLogo("Abort_Saving");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
            }
            else
            {
                Global.bMessageresult = true;
            }
            if (Global.bMessageresult)
            {

                // Sets the cancel flag on the page in Global.TreePagexaml. SavingFilebyFile,
                // ContinuingSave and Savingprocessrunning poll b_SavingCancel and stop at their
                // next check.
                Global.TreePagexaml.b_SavingCancel = true;
                // With an aborted scan and no save dialog open, the tree frame is swapped for
                // NoTreePage. Otherwise the prompt is closed and the completion routine starts on
                // a new thread.
                if (Global.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && !Global.bSaveDialogRunning)
                {
                    Global.mainWindow.TreePageFrame.Visibility = Visibility.Collapsed;
                    Global.mainWindow.NoTreePage.Visibility = Visibility.Visible;
                    SavingElapsedTimer.Stop();
                }
                else
                {
                    if (Global.BorderLogoDB != null)
                    {
                        Global.BorderLogoDB.Close();
                    }
                    Thread myThread = new Thread(() => Global.TreePagexaml.CallSaveCompletedDB());
                    myThread.Start();
                }
                // The same aborted-scan case, or a recovery session, also runs savingsucessfull.
                // resetSavingView then runs on every confirmed cancel.
                if ((Global.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && !Global.bSaveDialogRunning) || Global.LoadRecoverySession)
                {
                    Global.TreePagexaml.savingsucessfull();
                }
                Global.TreePagexaml.resetSavingView();
            }
            else
            {
                // On a declined cancel, saving resumes through CallSaveDB on a new thread, except
                // when the scan was aborted.
                if (Global.TreePagexaml.ScanAborted.Visibility != Visibility.Visible)
                {
                    if (Global.BorderLogoDB != null)
                    {
                        Global.BorderLogoDB.Close();
                    }
                    Thread myThreads = new Thread(() => Global.TreePagexaml.CallSaveDB());
                    myThreads.Start();
                }
            }
        }
        /// <summary>
        /// BackgroundWorker DoWork handler. It clears the cancel flag before handing control to
        /// Scan.SavingBufferCallback, so a cancel from an earlier save does not stop this one. Any
        /// exception is logged and the worker ends normally.
        /// </summary>
        public void CallSavingbufferWorker(object sender, DoWorkEventArgs e)
        {
            try
            {
                b_SavingCancel = false;
                Scan.SavingBufferCallback();
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "CallSavingbufferWorker");
            }
        }
        /// <summary>
        /// Saves a single preview node first when one is queued. It then saves the main selection
        /// in order, keeping Global.ncurerrorfile current so a failure can resume from the next
        /// node.
        /// </summary>
        public void SavingFilebyFile()
        {
            try
            {
                ulong SavingPreviewCount = Convert.ToUInt64(Global.SavingPreviewNodesList.Count());
                // Preview phase: only index 0 is used. A zero pointer there ends the method before
                // the main list is touched.
                if (SavingPreviewCount != 0)
                {
                    if (Global.SavingPreviewNodesList[0] == IntPtr.Zero)
                    {
                        return;
                    }
                    // The file total is set to 1 so the native side counts this save as one file.
                    Scan.SetTotalFileCount(1);
                    Scan.StopScanning(false);
                    // Index 0 is the only preview node that gets saved.
                    Scan.CurrentFileSizetoSave = ((NODE)Marshal.PtrToStructure(Global.SavingPreviewNodesList[0], typeof(NODE))).ullSize;
                    Scan.eachnodesaved = false;
                    Scan.SaveNode(Global.SavingPreviewNodesList[0], 1);
                    // The preview list is emptied once its node has been saved, so a later call
                    // skips this phase.
                    Global.SavingPreviewNodesList.Clear();
                    Scan.SetDestinationPath(Global.SavingPath);
                    Scan.StopSaving(true);
                    Scan.SetStopSavingCallback(true);
                    // When the native side reports a break, the preview counts as complete and the
                    // main list is not saved in this call.
                    if (Scan.GetBreakSavingCallback())
                    {
                        Global.bPreviewSavingCompleted = true;
                        return;
                    }
                }
                // Waits two seconds before the main save starts.
                Thread.Sleep(2000);
                ulong SavingCount = Convert.ToUInt64(Global.SavingNodesList.Count());
                Global.nCurSaveFile = 0;
                // The loop runs to SelectedFileCounttoCore, not to the list length.
                // SavingNodesList must hold at least that many pointers, or the indexer throws and
                // the catch resumes from ncurerrorfile.
                ulong cnt = Scan.SelectedFileCounttoCore;
                Scan.SetTotalFileCount(Scan.SelectedFileCount); // Added to fix thumbnail file count getting increased
                Scan.StopScanning(false);
                if (SavingCount != 0)
                {
                    for (ulong k = 0; k < cnt; k++)
                    {
                        if (b_SavingCancel)
                        {
                            Scan.StopSaving(true);
                            break;
                        }
                        // ncurerrorfile is the 1-based number of the node being saved. Read as a
                        // 0-based index, it points to the next node, which is where the catch
                        // resumes.
                        Global.ncurerrorfile = k + 1;
                        NODE nodes;
                        // The NODE struct is copied from native memory before SaveNode, so bStatus
                        // is the value from before the save.
                        nodes = (NODE)Marshal.PtrToStructure(Global.SavingNodesList[Convert.ToInt32(k)], typeof(NODE));
                        Scan.CurrentFileSizetoSave = nodes.ullSize;
                        Scan.eachnodesaved = false;
                        Scan.SaveNode(Global.SavingNodesList[Convert.ToInt32(k)], Scan.SelectedFileCounttoCore);
                        // Only nodes with status 0 or 1 add to nCurSaveFile, the saved count the
                        // progress loop displays. For statuses 0, 2 and 1, three nodes are saved
                        // and the count becomes 2.
                        if (((nodes.bStatus == 0)) || ((nodes.bStatus == 1)))
                            Global.nCurSaveFile = Global.nCurSaveFile + 1;
                    }
                    // This is also reached after a cancel break. bSaveCompleted then tells the
                    // progress loop that the file loop has ended.
                    Scan.SetStopSavingCallback(true);
                    Global.bSaveCompleted = true;
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "QuickScanWorker_DoWork");
                // Resumes after the node that threw. For example, a failure at k = 4 sets
                // ncurerrorfile to 5, so saving goes on from index 5 and node 4 is not retried.
                ContinuingSave(Global.ncurerrorfile);
            }
        }
        /// <summary>
        /// Saves main-list nodes from index a up to SelectedFileCounttoCore, with the same cancel
        /// check and per-node setup as SavingFilebyFile. It does not add to nCurSaveFile.
        /// </summary>
        public void ContinuingSave(ulong a)
        {
            try
            {
                ulong cnt = Scan.SelectedFileCounttoCore;
                for (ulong k = a; k < cnt; k++)
                {
                    if (b_SavingCancel)
                    {
                        Scan.StopSaving(true);
                        break;
                    }
                    Global.ncurerrorfile = k + 1;
                    NODE nodes;
                    nodes = (NODE)Marshal.PtrToStructure(Global.SavingNodesList[Convert.ToInt32(k)], typeof(NODE));
                    Scan.CurrentFileSizetoSave = nodes.ullSize;
                    Scan.eachnodesaved = false;
                    Scan.SaveNode(Global.SavingNodesList[Convert.ToInt32(k)], Scan.SelectedFileCounttoCore);
                }
                Scan.SetStopSavingCallback(true);
                Global.bSaveCompleted = true;
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "ContinuingSave");
                // On a further failure it logs and calls itself again from the node after the one
                // that threw. Each failing node adds one level of recursion.
                ContinuingSave(Global.ncurerrorfile);
            }
        }
        /// <summary>
        /// Adds the size of node i to Scan.ns_totalfilesize. The caller must zero the total first.
        /// If the pointer or index is bad, the exception is logged and the total is unchanged.
        /// </summary>
        public void calculatesize(ulong i)
        {
            try
            {
                NODE nodes;
                nodes = (NODE)Marshal.PtrToStructure(Global.SavingNodesList[Convert.ToInt32(i)], typeof(NODE));
                Scan.ns_totalfilesize = Scan.ns_totalfilesize + nodes.ullSize;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "calculatesize");
            }
        }
        #endregion
        #region MoreInfo_Explorer_QuickScan_PreviewUpdaton
        public void QuickListviewUpdation()
        {
            try
            {

                // Resets the flag before searching, so only a match found in this call sets it.
                GotNode = false;
                // Nothing is searched until both the quick scan parent and the target node are
                // set.
                if (q_parent != null && q_DeepScanNodes != null)
                {
                    QuickListviewUpdationCheck(q_parent.Children, q_DeepScanNodes);
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "QuickListviewUpdation");
            }
        }
        public void DeepScanListviewUpdation()
        {
            try
            {

                GotNode = false;
                if (parent != null && DeepScanNodes != null)
                {
                    DeepScanListviewUpdationCheck(parent.ChildrenDeep, DeepScanNodes);
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "DeepScanListviewUpdation");
            }
        }
        /// <summary>
        /// Scans the children for the first entry whose dwSelfNum and Name both match the target,
        /// then stops. GotNode becomes true only if that entry was already selected.
        /// </summary>
        public void DeepScanListviewUpdationCheck(ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                foreach (DeepScanViewModel p in _ChildrenDeepT)
                {
                    if (p.dwSelfNum == person.dwSelfNum && p.Name == person.Name)
                    {
                        if (p.IsSelected)
                        {
                            p.IsSelected = true;
                            GotNode = true;
                        }
                        break;
                    }
                    else
                    {
                        if (GotNode)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "QuickScanCheckBox");
            }
        }


        // Quickscan
        public void QuickListviewUpdationCheck(ObservableCollection<PersonViewModel> _ChildrenDeepT, Person person)//Quickscan
        {
            // Same search as the deep scan check, run over the quick scan PersonViewModel
            // children.
            try
            {
                foreach (PersonViewModel p in _ChildrenDeepT)
                {

                    if (p.dwSelfNum == person.dwSelfNum && p.Name == person.Name)
                    {
                        if (p.IsSelected)
                        {
                            p.IsSelected = true;
                            GotNode = true;
                        }
                        break;
                    }
                    else
                    {
                        if (GotNode)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "QuickScanCheckBox");
            }
        }
        /// <summary>
        /// Selects the first child named exactly "Deleted Files" (case-sensitive) and leaves the
        /// other children unchanged.
        /// </summary>
        public void ForFilterSelection(ObservableCollection<PersonViewModel> _ChildrenDeepT)//Quickscan
        {
            try
            {
                foreach (PersonViewModel p in _ChildrenDeepT)
                {
                    if (p.Name == "Deleted Files")
                    {
                        p.IsSelected = true;
                        break;
                    }
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "QuickScanCheckBox");
            }
        }
        #endregion
        #region TreeViewModel_Person_For_QuickScanResult_And_DeepScanResults
        public void RefreshQuickScanList()
        {
            try
            {
                // With the preview shown and no item selected, the first item is selected and
                // previewed. For three items with none selected, index runs to 3, which equals
                // Count, so item 0 is chosen.
                if (Global.GnodeDetails.Count != 0 && Global.PreviewView == true)//HIGH MEMORY
                {
                    int index = 0;
                    for (index = 0; index < Global.GnodeDetails.Count; index++)
                    {
                        if (Global.GnodeDetails[index].IsSelected == true)
                        {
                            break;
                        }
                    }
                    if (index == Global.GnodeDetails.Count)
                    {
                        Global.GnodeDetails[0].IsSelected = true;
                        PreviewUpdateQuick(Global.GnodeDetails[0]);
                    }
                }

                // The view model is rebuilt from GnodeDetails on every refresh, even when the list
                // is empty.
                Person rootPerson = db.RightTree(Global.GnodeDetails);
                _familyTreeList = new ViewModel(rootPerson);
                // An active date or size sort is applied only in list view, where the sort methods
                // bind the list. The large view is bound unsorted.
                if (listViewSortCol == HeaderDateGridviewQS && QuickScanLargeView.Visibility != Visibility.Visible)//HIGH MEMORY
                {
                    SortDateQuickNodes(_familyTreeList);
                }
                else if (listViewSortCol == HeaderSizeDataGridView && QuickScanLargeView.Visibility != Visibility.Visible)
                {
                    SortSizeQuickNodes(_familyTreeList);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        if (QuickScanLargeView.Visibility == Visibility.Visible)
                        {
                            QuickScanLargeView.DataContext = _familyTreeList;//HIGH MEMORY
                        }
                        else
                            ListViewQuick.DataContext = _familyTreeList;
                    }));
                }

                // Hides the preview pane, then selects the first visible child and shows the pane
                // for it. Selected children passed over before it are deselected. If no child is
                // visible, the pane stays hidden.
                if (Global.DetailView == true && Global.PreviewView == true )
                {
                    // Preview
                    PreviewPane.Visibility = Visibility.Collapsed;
                    foreach (var p in _familyTreeList.ChildrenList)
                    {
                        if (p.IsVisibility == Visibility.Visible)
                        {
                            p.IsSelected = true;
                            PreviewPane.Visibility = Visibility.Visible;
                            break;
                        }
                        else if (p.IsSelected) p.IsSelected = false;
                    }
                }
            }
            catch (Exception x)
            {
                Global.LogFile(x.Message, ExceptionHelper.LineNumber(x), "reset");
            }
        }

        // Sorting the size( Quick Scan nodes )
        private void SortSizeQuickNodes(ViewModel node)
        {
            // Copies the children first, so clearing _familyTreeList.ChildrenList does not lose
            // them when node is that same list. OrderBy is stable, so equal sizes keep their
            // earlier order.
            if (listViewSortCol == HeaderSizeDataGridView)
            {
                ObservableCollection<ViewModel> size = new ObservableCollection<ViewModel>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    size.Add(node.ChildrenList[i]);
                }
                ObservableCollection<ViewModel> SortedSize = null;
                CultureInfo indianCulture = new CultureInfo("en-IN");
                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                    SortedSize = new ObservableCollection<ViewModel>(size.OrderBy(V => V._person.ullSize));
                }
                else
                {
                    SortedSize = new ObservableCollection<ViewModel>(size.OrderByDescending(V => V._person.ullSize));
                }
                _familyTreeList.ChildrenList.Clear();
                for (int i = 0; i < SortedSize.Count; i++)
                {
                    _familyTreeList.ChildrenList.Add(SortedSize[i]);
                }
                ListViewQuick.DataContext = _familyTreeList;
            }
        }

        // Sorting the Date( Quick Scan nodes )
        private void SortDateQuickNodes(ViewModel node)
        {
            // Copies, sorts and refills the children the same way as the size sort. Here the key
            // is ModifiedDate.
            if (listViewSortCol == HeaderDateGridviewQS)
            {
                ObservableCollection<ViewModel> date = new ObservableCollection<ViewModel>();
                for (int i = 0; i < node.ChildrenList.Count; i++)
                {
                    date.Add(node.ChildrenList[i]);
                }
                ObservableCollection<ViewModel> SortedDate = null;
                CultureInfo indianCulture = new CultureInfo("en-IN");
                if (listViewSortAdorner.Direction == ListSortDirection.Ascending)
                {
                    // ModifiedDate is parsed with en-IN rules, so the day comes before the month.
                    // A string that cannot be parsed throws, which ends the refresh in its catch.
                    // A null string parses as DateTime.MinValue and sorts first in ascending
                    // order.
                    SortedDate = new ObservableCollection<ViewModel>(date.OrderBy(V => Convert.ToDateTime(V._person.ModifiedDate, indianCulture)));
                }
                else
                {
                    SortedDate = new ObservableCollection<ViewModel>(date.OrderByDescending(V => Convert.ToDateTime(V._person.ModifiedDate, indianCulture)));
                }
                _familyTreeList.ChildrenList.Clear();
                for (int i = 0; i < SortedDate.Count; i++)
                {
                    _familyTreeList.ChildrenList.Add(SortedDate[i]);
                }
                ListViewQuick.DataContext = _familyTreeList;
            }
        }
        public void UpdateTopPath(List<PathPerson> CurrentItemPathList)
        {
            try
            {
                // Builds a fresh path model from the given list. It is then merged into the one
                // bound to the top path bar.
                PathPerson rootPerson = Database.TopPath(CurrentItemPathList);
                PathViewModel pathViewModel1 = new PathViewModel(rootPerson);
                int Count1to = pathViewModel1.ChildrenList.Count();
                // Without TopPathValue, the bound children are replaced by the new ones.
                if (!Global.TopPathValue)
                {
                    pathViewModel.ChildrenList.Clear();
                    for (int i = 0; i < Count1to; i++)
                    {
                        pathViewModel._childrenList.Add(pathViewModel1.ChildrenList[i]);
                    }
                }
                else
                {
                    int Count1From = pathViewModel._childrenList.Count();
                    int Count = pathViewModel1.ChildrenList.Count();
                    // With TopPathValue, the existing items are kept. Each one is shown if any new
                    // item has the same Name and hidden otherwise. If the new list is empty, the
                    // inner loop does not run and every visibility stays as it was.
                    for (int i = 0; i < Count1From; i++)
                    {
                        for (int j = 0; j < Count; j++)
                        {
                            if (pathViewModel1._childrenList[j].Name == pathViewModel.ChildrenList[i].Name)
                            {
                                pathViewModel._childrenList[i].IsVisibility = Visibility.Visible;
                                break;
                            }
                            else
                                pathViewModel._childrenList[i].IsVisibility = Visibility.Collapsed;
                        }
                    }
                }
                // The flag lasts for one call only. The next call without it set replaces the
                // items again.
                Global.TopPathValue = false;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "UpdateTopPath");
            }
        }
        #endregion

        #region PerformBackgroundTask()
        /// <summary>
        /// Each call creates a new BackgroundWorker, which runs LoadThumbnails on a thread-pool
        /// thread.
        /// </summary>
        public void StartLoadThumbnails()
        {
            BackgroundWorker qs_LoadThumbnailsThread = new BackgroundWorker();
            qs_LoadThumbnailsThread.WorkerReportsProgress = true;
            qs_LoadThumbnailsThread.DoWork += new DoWorkEventHandler(qs_LoadThumbnailsThread_DoWork);
            qs_LoadThumbnailsThread.RunWorkerAsync();
        }
        void qs_LoadThumbnailsThread_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadThumbnails();
        }
        public void LoadThumbnails()
        {
        }
        /// <summary>
        /// Queues 1051 adds (i from 0 to 1050) of one shared child node to ThumbnailsNode, 10 ms
        /// apart. The calling thread sleeps about 10.5 seconds in total, while BeginInvoke returns
        /// without waiting for each add.
        /// </summary>
        public void ForTesting(ViewModel ThumbnailsNode)
        {
            Person GenerateNode = new Person();
            GenerateNode.Name = "AddFolder";
            ViewModel SubThumbnailsNode = new ViewModel(GenerateNode);
            for (int i = 0; i <= 1050; i++)
            {
                Thread.Sleep(10);
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ThumbnailsNode.ChildrenList.Add(SubThumbnailsNode);
                }));
            }
        }
        #endregion
    }
}
