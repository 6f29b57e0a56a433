/*
 * Keeps the tree page's labels and tree views in step with background scan, save and search work.
 * Two polling loops turn progress counters and measured interval lengths into hh:mm:ss
 * remaining-time text, and push that text through the WPF dispatcher. Tree lookups find a node by
 * dwSelfNum, some also comparing CurrentAddress or Name, and copy check or selection state onto
 * it. The recursive lookups report a hit mainly through the shared GotNode field. A search starts
 * in Search_Click, runs on a BackgroundWorker and walks both trees in RunSearch, coordinated
 * through searchtext, searchstop and Global.SearchStatus.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace DalvoVel
{
    public partial class TreePagexaml
    {
        /// <summary>
        /// Polls every 10 ms until Scan.TotalSectors is non-zero, then times each progress
        /// interval. Inside an interval it calls CalculationRemaining about once a second until
        /// Global.bCurSecequal is set or the scan finishes or stops. The interval length in whole
        /// seconds then scales the sectors still to go into a remaining time. It blocks with
        /// Thread.Sleep for the whole scan and hands label updates to the dispatcher, so it belongs
        /// on a worker thread. totSecRemain, timertRemain and temprtRemain here are fields, not
        /// locals.
        /// </summary>
        public void TimeshowingRemaining()
        {
            try
            {
                for (;;)
                {
                    System.Threading.Thread.Sleep(10);

                    if (Scan.TotalSectors != 0)
                    {
                        // The start time is taken when an interval begins, so the gap measured
                        // after the inner loop covers the whole wait for the next
                        // Global.bCurSecequal signal.
                        SectorStarttime = DateTime.Now;

                        while (!Global.bCurSecequal)
                        {
                            CalculationRemaining();

                            // The flag is tested both before and right after CalculationRemaining,
                            // so a signal raised during that call ends the wait without another
                            // one-second sleep.
                            if (Global.bCurSecequal)
                                break;

                            if (Global.bAbortScan || Global.bDeepCompleted)
                                break;

                            // The scan counts as finished when the current sector equals the total or
                            // is one short of it. The same test below then shows 00:00:00 and ends
                            // the method.
                            if ((Scan.TotalSectors == Scan.CurrentSector || Scan.TotalSectors == Scan.CurrentSector + 1) && Scan.TotalSectors != 0)
                                break;

                            System.Threading.Thread.Sleep(1000);
                        }

                        // The flag is reset before the next interval, so the next pass waits for a
                        // fresh signal.
                        Global.bCurSecequal = false;
                        SectorEndtime = DateTime.Now;
                        // TimeshowingRemainingSave reads these same two fields, SectorStarttime
                        // and SectorEndtime, to build its own gap.
                        Sectortimegap = SectorEndtime - SectorStarttime;

                        // The gap is counted in whole seconds from TotalSeconds, so a gap of a minute
                        // or more keeps its minutes. A gap under one second, or one more than a
                        // second longer than the last accepted gap, is replaced by the last accepted
                        // gap. This keeps a single slow or empty interval from making the estimate
                        // jump.
                        if ((int)Sectortimegap.TotalSeconds < 1 || ((int)OldSectortimegap.TotalSeconds != 0 && (int)Sectortimegap.TotalSeconds > (int)OldSectortimegap.TotalSeconds + 1))
                        {
                            // temprtRemain keeps the gap that replaced this one. Example: last
                            // accepted gap 3 s, new gap 6 s; 6 > 3 + 1, so the gap becomes 3 s.
                            // With no gap accepted yet (0 s), any gap of 1 s or more is kept, and
                            // a gap under 1 s becomes 0 s.
                            temprtRemain = OldSectortimegap;

                            Sectortimegap = OldSectortimegap;
                        }

                        // No estimate is made before the first sector is counted, and totSecRemain
                        // then keeps its previous value.
                        if (Scan.CurrentSector != 0)
                        {
                            // Remaining seconds are the sectors left divided by 200000, times the
                            // whole seconds of the gap. Example: TotalSectors 1,000,000,
                            // CurrentSector 600,000 and a 3 s gap give 400,000 / 200,000 × 3 = 6
                            // s, shown as 00:00:06.
                            if ((int)Sectortimegap.TotalSeconds != 0)
                                totSecRemain = (Convert.ToDouble(Scan.TotalSectors) - Convert.ToDouble(Scan.CurrentSector)) / 200000 * (int)Sectortimegap.TotalSeconds;
                            else
                            {
                                // A zero gap counts as one second, so the estimate does not drop
                                // to zero. This branch is reached only when the gap was replaced
                                // by a last accepted gap of 0 s, so temprtRemain is also 0 here.
                                totSecRemain = (Convert.ToDouble(Scan.TotalSectors) - Convert.ToDouble(Scan.CurrentSector)) / 200000 * 1;

                                Sectortimegap = temprtRemain;
                            }
                            // The gap kept here is the baseline for the jump test on the next
                            // pass.
                            OldSectortimegap = Sectortimegap;
                        }

                        // The hh\:mm\:ss format pads each part to two digits, so 6 s shows as
                        // 00:00:06.
                        timertRemain = TimeSpan.FromSeconds(totSecRemain);

                        // Invoke blocks this thread until the UI thread has set both labels. The
                        // scanning page label is set only when Global.ScanningPageObj exists.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            RemainingTime.Text = timertRemain.ToString(@"hh\:mm\:ss");
                            if (Global.ScanningPageObj != null) Global.ScanningPageObj.ScanningRemainingTime.Text = timertRemain.ToString(@"hh\:mm\:ss");
                        }));
                    }

                    if ((Scan.TotalSectors == Scan.CurrentSector || Scan.TotalSectors == Scan.CurrentSector + 1) && Scan.TotalSectors != 0)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            RemainingTime.Text = "00:00:00";
                            if (Global.ScanningPageObj != null) Global.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                        }));
                        return;
                    }

                    // An abort or a finished deep scan also zeroes both labels and ends the
                    // method. This check runs even while TotalSectors is still 0.
                    if (Global.bAbortScan || Global.bDeepCompleted)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            RemainingTime.Text = "00:00:00";
                            if (Global.ScanningPageObj != null) Global.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                        }));
                        return;
                    }
                    // Each pass measures one progress interval, and the loop starts the next one. It
                    // ends only through the two finish checks above or through an exception.
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown from the dispatcher calls, ends the loop,
                // and only its message and line are logged.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "TimeshowingRemaining");
            }
        }

        /// <summary>
        /// Estimates the remaining save time from the bytes still to be written, once for each
        /// signal on Global.bCurSecequalSave. It keeps running while Scan.SelectedFilesSize is
        /// non-zero, and checks this only at the top of each pass, after the previous wait for the
        /// flag has ended. The gap it uses is SectorEndtime minus SectorStarttime, fields that
        /// TimeshowingRemaining also writes. The text reaches the saving dialog only while
        /// Global.bSaveDialogRunning is set.
        /// </summary>
        public void TimeshowingRemainingSave()
        {
            try
            {
                // These locals shadow the fields with the same names that TimeshowingRemaining
                // uses, so the two estimates do not overwrite each other's values.
                double totSecRemain = 0;
                TimeSpan timertRemain = new TimeSpan(0, 0, 0);
                TimeSpan temprtRemain = new TimeSpan(0, 0, 0);

                string strrt = "";

                System.Threading.Thread.Sleep(100);

                for (;;)
                {
                    if (Scan.SelectedFilesSize != 0)
                    {
                        // Polls every 50 ms. Nothing inside this loop ends the wait, so the method
                        // moves on only when the flag is raised elsewhere.
                        while (!Global.bCurSecequalSave)
                        {
                            System.Threading.Thread.Sleep(50);
                        }

                        // Clearing the flag at once means the next pass waits for a new signal.
                        Global.bCurSecequalSave = false;
                        SectortimegapSave = SectorEndtime - SectorStarttime;

                        // This test reads the Seconds part of the gap (0–59), not TotalSeconds, so
                        // a 65 s gap counts as 5 s. A gap under 1 s, or more than 1 s above the
                        // last accepted gap, is replaced by the last accepted gap. Example: last 2
                        // s, new 4 s gives 2 s.
                        if (SectortimegapSave.Seconds < 1 || (OldSectortimegapSave.Seconds != 0 && SectortimegapSave.Seconds > OldSectortimegapSave.Seconds + 1))
                        {
                            temprtRemain = OldSectortimegapSave;

                            SectortimegapSave = OldSectortimegapSave;
                        }

                        // Nothing is estimated until Global.CurrentSaveSize is non-zero. Until
                        // then totSecRemain stays at 0, and the dialog shows 00:00:00.
                        if (Global.CurrentSaveSize != 0)
                        {
                            // Remaining seconds are (SelectedFilesSize − CurrentSaveSize) /
                            // 1048576 × the gap's seconds. Example: 10,485,760 selected and
                            // 5,242,880 saved with a 2 s gap gives 5,242,880 / 1,048,576 = 5,
                            // times 2 = 10 s, shown as 00:00:10.
                            if (SectortimegapSave.Seconds != 0)
                                totSecRemain = (Convert.ToDouble(Scan.SelectedFilesSize) - Convert.ToDouble(Global.CurrentSaveSize)) / 1048576 * SectortimegapSave.Seconds;
                            else
                            {
                                // A zero gap counts as one second. This branch is reached only
                                // after the gap was replaced by a last accepted gap whose Seconds
                                // part is 0.
                                totSecRemain = (Convert.ToDouble(Scan.SelectedFilesSize) - Convert.ToDouble(Global.CurrentSaveSize)) / 1048576  * 1;

                                SectortimegapSave = temprtRemain;
                            }
                            OldSectortimegapSave = SectortimegapSave;
                        }

                        timertRemain = TimeSpan.FromSeconds(totSecRemain);
                        // The text is built on this thread. Invoke waits for the UI thread, so the
                        // lambda reads strrt before the next pass can change it.
                        strrt = timertRemain.ToString(@"hh\:mm\:ss");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // When no saving dialog is running, the estimate is computed and then
                            // dropped.
                            if (Global.bSaveDialogRunning)
                            {
                                Global.BorderLogoDBSaving.SaveRemainingTextChange(strrt);
                            }
                        }));
                    }
                    else
                    {
                        // A SelectedFilesSize of 0 ends the method. If it is already 0 on the
                        // first pass, no estimate is made at all.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "TimeshowingRemaining");
            }
        }

        //show count and size of the selected files
        public void SelectedFilesize()
        {
            try
            {
                // Text is set directly, with no dispatcher, so callers must be on the UI thread.
                // When no files are selected, the fixed "0 files (0B)" is shown whatever size is
                // stored.
                string selectedText = Scan.SelectedFileCount.ToString() + " files (" + FormatBytes(Scan.SelectedFilesSize) + ")";

                if (Scan.SelectedFileCount != 0)
                {
                    SelectedFiles.Text = selectedText;
                }
                else
                {
                    SelectedFiles.Text = "0 files (0B)";
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "SelectedFilesize");
            }
        }

        //if deep scan completed show scan completed
        public void ShowDeepScanEndState()
        {
            try
            {
                // Both branches run inside one synchronous Invoke, so the calling thread waits for
                // all the UI work, including any modal dialog below. Neither branch runs after
                // Back or an application close. A scan ended by bAbortScan without StopClick shows
                // no end state here.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Stop was pressed: the title changes, the playback controls and percentages
                    // are hidden, the aborted image goes into ScanAborted, and the progress ring
                    // is hidden.
                    if (Global.StopClick == true && Global.BackClick == false && Global.CloseApplication == false)
                    {
                        Tree_Tooltip.Visibility = Visibility.Collapsed;
                        ScanName.Text = "Deep Scan aborted";
                        Play.Visibility = Visibility.Hidden;
                        Pause.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Hidden;
                        percentageLabel.Visibility = Visibility.Collapsed;
                        percentageLabel1.Visibility = Visibility.Collapsed;
                        System.Windows.Media.Imaging.BitmapImage abortedImage = new System.Windows.Media.Imaging.BitmapImage();
                        abortedImage.BeginInit();
                        abortedImage.UriSource = new Uri("pack://application:,,,/Images/Scan aborted.png");
                        // OnLoad caches the whole image in memory when it loads.
                        abortedImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        abortedImage.EndInit();
                        ScanAborted.Source = abortedImage;
                        ScanAborted.Visibility = Visibility.Visible;
                        Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
                        Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
                    }

                    else if (Global.StopClick == false && !Global.bAbortScan && Global.BackClick == false && Global.CloseApplication == false)
                    {
                        Tree_Tooltip.Visibility = Visibility.Collapsed;
                        if (ScanName.Text != "Deep Scan completed")
                        {
                            ScanName.Text = "Deep Scan completed";
                        }
                        
                        Global.TreeViewPageVisible = true;
                        Play.Visibility = Visibility.Hidden;
                        Pause.Visibility = Visibility.Hidden;
                        Stop.Visibility = Visibility.Hidden;
                        TreeViewD.DeepClock.Visibility = Visibility.Collapsed;
                        TreeViewD.DeepTick.Visibility = Visibility.Visible;
                        percentageLabel.Visibility = Visibility.Collapsed;
                        percentageLabel1.Visibility = Visibility.Collapsed;
                        System.Windows.Media.Imaging.BitmapImage completedImage = new System.Windows.Media.Imaging.BitmapImage();
                        completedImage.BeginInit();
                        completedImage.UriSource = new Uri("pack://application:,,,/Images/Scan Completed.png");
                        completedImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        completedImage.EndInit();
                        ScanAborted.Source = completedImage;
                        ScanAborted.Visibility = Visibility.Visible;
                        Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
                        Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
                        // The completion dialog opens only if Global.szMessage is not already
                        // "Deep_Completed". ShowDialog does not return until the dialog closes, so
                        // the outer Invoke call waits as well.
                        if (Global.szMessage != "Deep_Completed")
                        {
                            Global.BorderLogoDB = new Dialogs.BorderLogo("Deep_Completed");
                            Global.BorderLogoDB.Owner = Global.mainWindow;
                            Global.BorderLogoDB.ShowDialog();
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "ShowDeepScanEndState");
            }
        }

        //update quickScan Nodes
        public void DriveListQuickScanNodes(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> QuickScanNodes)
        {
            try
            {
                // The count is read once before the loop, and nodes go to DriveQuickscanNodeAdding
                // in index order.
                int NodeCount = QuickScanNodes.Count();

                if (NodeCount > 0)
                {
                    for (int i = 0; i < NodeCount; i++)
                    {
                        DriveQuickscanNodeAdding(QuickScanNodes[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DriveListQuickScanNodes");
            }
        }

        //add children to Plain old Caller class
        public async void addingQuickScanchildren(PersonViewModel Temp, System.Collections.Generic.List<Person> people)
        {
            try
            {
                // The method is async but awaits nothing, so it runs to the end on the calling
                // thread. The list is cleared inside the lock, so other code locking the same list
                // never sees it half rebuilt, and a node with no children leaves it empty.
                lock (people)
                {
                    Int32 queueSize = Temp._children.Count();
                    people.Clear();
                    if (queueSize > 0)
                    {
                        for (int i = 0; i <= queueSize - 1; i++)
                        {
                            Person peopletemp = new Person();
                            peopletemp.Name = Temp._children[i].Name;
                            peopletemp.IsChecked = Temp._children[i].IsChecked;
                            peopletemp.ullSize = Temp._children[i].ullSize;
                            peopletemp.dwSelfNum = Temp._children[i].dwSelfNum;
                            peopletemp.dwParentNum = Temp._children[i].dwParentNum;
                            peopletemp.ModifiedDate = Temp._children[i].ModifiedDate;
                            // identity 1 marks a copy taken from the quick scan tree.
                            // addingchildren and the deep scan search walk use 2.
                            peopletemp.identity = 1;
                            peopletemp.path = Temp._children[i].path;
                            people.Add(peopletemp);
                            // Global.GlobalFiles is set when any child has size 0 and bStatus 2 or
                            // 3. Nothing here sets it back to false, so it stays true across later
                            // calls.
                            if (Temp._children[i].ullSize == 0 && (Temp._children[i].bStatus == 2 || Temp._children[i].bStatus == 3))
                            {
                                Global.GlobalFiles = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GotNode");
            }
        }

        //add children to Plain old Caller class
        public async void addingchildren(DeepScanViewModel Temp, System.Collections.Generic.List<DeepScanNodes> people)
        {
            try
            {
                // This is the same rebuild as addingQuickScanchildren, for deep scan nodes, and it
                // also copies Count and SystemIcon. Each Add runs on the UI thread through Invoke
                // while this thread holds the lock on people, so UI code must not lock the same
                // list during a rebuild.
                lock (people)
                {
                    Int32 queueSize = Temp._ChildrenDeep.Count();
                    people.Clear();
                    if (queueSize > 0)
                    {
                        for (int i = 0; i <= queueSize - 1; i++)
                        {
                            DeepScanNodes peopletemp = new DeepScanNodes();
                            peopletemp.Name = Temp._ChildrenDeep[i].Name;
                            peopletemp.IsChecked = Temp._ChildrenDeep[i].IsChecked;
                            peopletemp.ullSize = Temp._ChildrenDeep[i].ullSize;
                            peopletemp.dwSelfNum = Temp._ChildrenDeep[i].dwSelfNum;
                            peopletemp.dwParentNum = Temp._ChildrenDeep[i].dwParentNum;
                            peopletemp.Count = Temp._ChildrenDeep[i].Count;
                            peopletemp.Identity = 2;
                            peopletemp.ModifiedDate = Temp._ChildrenDeep[i].ModifiedDate;
                            peopletemp.path = Temp._ChildrenDeep[i].path;
                            peopletemp.SystemIcon = Temp._ChildrenDeep[i].SystemIcon;
                            // Only the Add is sent to the UI thread. peopletemp is a fresh local
                            // on each pass, so each lambda adds its own copy.
                            Application.Current.Dispatcher.Invoke(new Action(() => { 
                            people.Add(peopletemp);
                            }));
                            if (Temp._ChildrenDeep[i].ullSize == 0 && (Temp._ChildrenDeep[i].bStatus == 2 || Temp._ChildrenDeep[i].bStatus == 3))
                            {
                                Global.GlobalFiles = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GotNode");
            }
        }

        /// <summary>
        /// Depth-first walk that copies IsChecked onto the first node whose dwSelfNum matches,
        /// testing each node before its children. The return value is always false, even when a
        /// child walk found the node, so the hit shows only in GotNode. GotNode must be false
        /// before the outer call, or the walk stops after testing the first node.
        /// </summary>
        public bool CheckfromIndex(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> Temp, Person person)
        {
            try
            {

                foreach (PersonViewModel people in Temp)
                {
                    // Matching uses dwSelfNum alone, whereas the selection lookups also compare
                    // CurrentAddress.
                    if (people.dwSelfNum == person.dwSelfNum)
                    {
                        people.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    // When a child walk sets GotNode, this level breaks on its next pass after
                    // testing the next sibling, so each level unwinds in turn.
                    if (GotNode)
                        break;
                    if (people._children != null)
                        CheckfromIndex(people._children, person);
                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "CheckfromIndex");
            }
            return false;
        }

        /// <summary>
        /// Selects and expands the node whose dwSelfNum and CurrentAddress both match. It returns
        /// true only when the match is in the collection passed in, and a match found by a nested
        /// call reaches the caller only through GotNode.
        /// </summary>
        public bool IsselectedFromIndex(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> Temp, Person person)
        {
            try
            {

                System.Collections.ObjectModel.ObservableCollection<PersonViewModel> temp = new System.Collections.ObjectModel.ObservableCollection<PersonViewModel>();
                temp = Temp;
                // Each nested call locks its own child collection, so the locks stack along the
                // path being walked. Walking a ToList snapshot lets the loop finish even if the
                // live collection changes, but nodes added during the walk are not visited.
                lock (Temp)
                {

                    foreach (PersonViewModel people in temp.ToList())
                        {
                        if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                        {
                            people.IsSelected = true;
                            people.IsExpanded = true;
                            GotNode = true;
                            return true;
                        }
                        if (GotNode)
                            break;
                        if (people._children != null)
                        {
                            IsselectedFromIndex(people._children, person);
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndex");
            }

            return false;
        }

        /// <summary>
        /// Works like IsselectedFromIndex, except that the match is not expanded when it or any
        /// node on its parent chain has a Count above 9999.
        /// </summary>
        public bool IsselectedFromIndexLocate(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> Temp, Person person)
        {
            try
            {

                bool MoreFiles = false;
                System.Collections.ObjectModel.ObservableCollection<PersonViewModel> temp = new System.Collections.ObjectModel.ObservableCollection<PersonViewModel>();
                temp = Temp;
                lock (Temp)
                {

                    foreach (PersonViewModel people in temp.ToList())
                        {
                        if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                        {
                            people.IsSelected = true;
                            PersonViewModel singlePerson = people;
                            // Walks from the match itself up through Parent until it reaches a
                            // node whose CurrentAddress is IntPtr.Zero, and that last node's Count
                            // is not tested. Example: a match with Count 12 under a folder with
                            // Count 15,000 sets MoreFiles, so the match is selected but not
                            // expanded.
                            while (singlePerson.CurrentAddress != IntPtr.Zero)
                            {
                                if (singlePerson.Count > 9999)
                                {
                                    MoreFiles = true;
                                    break;
                                }

                                singlePerson = singlePerson.Parent;
                            }
                            if (!MoreFiles)
                                people.IsExpanded = true;
                            GotNode = true;
                            return true;
                        }
                        if (GotNode)
                            break;
                        if (people._children != null)
                        {
                            IsselectedFromIndexLocate(people._children, person);
                        }

                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndex");
            }

            return false;
        }

        /// <summary>
        /// Deep scan form of CheckfromIndex. It uses the same dwSelfNum-only match and the same
        /// GotNode reporting, and it also always returns false.
        /// </summary>
        public bool CheckfromIndexDeep(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
        {
            try
            {
                foreach (DeepScanViewModel dirr in Temp)
                {
                    if (dirr.dwSelfNum == person.dwSelfNum)
                    {
                        dirr.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    else if (GotNode)
                        break;
                    if (dirr._ChildrenDeep != null)
                        CheckfromIndexDeep(dirr._ChildrenDeep, person);
                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "CheckfromIndexDeep");
            }
            return false;
        }

        /// <summary>
        /// Selects and expands the deep scan node matching both dwSelfNum and CurrentAddress.
        /// Unlike the quick form, it takes no lock, walks the live collection and always returns
        /// false, so GotNode is the only sign of a hit.
        /// </summary>
        public bool IsselectedFromIndexDeep(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
        {
            try
            {
                {

                    foreach (DeepScanViewModel people in Temp)
                    {
                        if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                        {
                            people.IsSelected = true;
                            people.IsExpanded = true;
                            GotNode = true;
                            break;
                        }
                        if (GotNode)
                            break;
                        if (people._ChildrenDeep != null)
                            IsselectedFromIndexDeep(people._ChildrenDeep, person);
                    }
                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndexDeep");
            }
            return false;
        }

        /// <summary>
        /// Deep scan form of IsselectedFromIndexLocate. The same parent-chain test against a Count
        /// of 9999 decides whether the match is expanded. Like IsselectedFromIndexDeep, it uses no
        /// lock or snapshot and returns false.
        /// </summary>
        public bool IsselectedFromIndexLocateDeep(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> Temp, DeepScanNodes person)
        {
            try
            {
                // MoreFiles belongs to this call only, and each nested call starts with its own
                // false.
                bool MoreFiles = false;
                {

                    foreach (DeepScanViewModel people in Temp)
                    {
                        if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                        {
                            people.IsSelected = true;
                            DeepScanViewModel singlePeople = people;
                            while (singlePeople.CurrentAddress != IntPtr.Zero)
                            {
                                if (singlePeople.Count > 9999)
                                {
                                    MoreFiles = true;
                                    break;
                                }
                                
                                singlePeople = singlePeople.Parent;
                            }
                            if (!MoreFiles)
                                people.IsExpanded = true;
                            GotNode = true;
                            break;
                        }
                        if (GotNode)
                            break;
                        if (people._ChildrenDeep != null)
                            IsselectedFromIndexLocateDeep(people._ChildrenDeep, person);
                    }
                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "IsselectedFromIndexDeep");
            }
            return false;
        }

        //for adding global nodedetails
        public void Deeprefer(DeepScanNodes DeepScanNodesT, DeepScanViewModel parentT, System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> _ChildrenDeepT)
        {
            try
            {

                // Stores the deep scan node, its parent and its child collection in fields, and
                // clears q_DeepScanNodes. Quickrefer does the reverse, so after either call only
                // the node field it just set can be non-null. The parent and child fields of the
                // other kind keep their old values.
                q_DeepScanNodes = null;
                DeepScanNodes = DeepScanNodesT;
                parent = parentT;
                _ChildrenDeep = _ChildrenDeepT;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Deeprefer");
            }
        }

        //for adding global nodedetails
        public void Quickrefer(Person DeepScanNodesT, PersonViewModel parentT, System.Collections.ObjectModel.ObservableCollection<PersonViewModel> _ChildrenDeepT)
        {
            try
            {

                DeepScanNodes = null;
                q_DeepScanNodes = DeepScanNodesT;
                // q_parent and q_ChildrenDeep are separate from parent and _ChildrenDeep, so one
                // quick and one deep reference pair can be held at the same time.
                q_parent = parentT;
                q_ChildrenDeep = _ChildrenDeepT;
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Quickrefer");
            }
        }

        //from updating Isselected property to PersonViewModel Datatype
        public void updateIsselectedQuick(Person DeepScanNodesT, System.Collections.ObjectModel.ObservableCollection<PersonViewModel> _ChildrenDeepT)
        {
            try
            {
                // Looks at one level only, with no recursion. The first node whose dwSelfNum and
                // Name both equal the given node's is selected, and with no match nothing changes.
                bool status = false;

                foreach (PersonViewModel people in _ChildrenDeepT)
                {

                    if (people.dwSelfNum == DeepScanNodesT.dwSelfNum && people.Name == DeepScanNodesT.Name)
                    {
                        people.IsSelected = true;
                        status = true;
                        break;
                    }
                    if (status)
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "updateIsselectedQuick");
            }
        }

        //from updating Isselected property to DeepScanViewModel Datatype
        public void updateIsselectedDeep(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                // Looks at one level only and matches on dwSelfNum alone. The first match is
                // selected.
                bool status = false;

                foreach (DeepScanViewModel people in _ChildrenDeepT)
                {
                    if (people.dwSelfNum == person.dwSelfNum)
                    {
                        people.IsSelected = true;
                        status = true;
                        break;
                    }
                    if (status)
                        break;

                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "updateIsselectedDeep");
            }
        }

        //from updating CheckBox property to PersonViewModel Datatype
        public void QuickScanCheckBox(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> _ChildrenDeepT, Person person)
        {
            try
            {
                // Looks at one level only. The first node matching both dwSelfNum and
                // CurrentAddress takes the given IsChecked, and GotNode is set. If GotNode is
                // already true on entry, only the first node is tested.
                foreach (PersonViewModel people in _ChildrenDeepT)
                {

                    if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                    {
                        people.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    if (GotNode)
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "QuickScanCheckBox");
            }
        }

        //from updating CheckBox property to DeepScanViewModel Datatype
        public void DeepScanCheckBox(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> _ChildrenDeepT, DeepScanNodes person)
        {
            try
            {
                // The same one-level check copy for deep scan nodes, with the same GotNode rule on
                // entry.
                foreach (DeepScanViewModel people in _ChildrenDeepT)
                {

                    if (people.dwSelfNum == person.dwSelfNum && people.CurrentAddress == person.CurrentAddress)
                    {
                        people.IsChecked = person.IsChecked;
                        GotNode = true;
                        break;
                    }
                    if (GotNode)
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DeepScanCheckBox");
            }
        }

        // search button is clicked
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While an earlier walk is still running, it compares names against this value
                // until the box text replaces it below.
                searchtext = "!@#$%%^^";

                // It will stop the running search process and clear the search view list.
                if (SearchView.Visibility == Visibility.Visible)
                {
                    // Raising searchstop makes a running walk return at its next node. The list is
                    // cleared and the view model dropped only when it holds results. For a
                    // non-empty query, a fresh view model is made below either way.
                    searchstop = true;
                    if (Global._SearchViewModel != null)
                    {
                        if (Global._SearchViewModel.ChildrenList.Count > 0)
                        {
                            Global._SearchViewModel.ChildrenList.Clear();
                            Global._SearchViewModel = null;
                        }
                    }
                }
                searchtext = SearchtextBox.Text;
                // An empty box or the placeholder restores the placeholder and returns. If
                // searchstop was raised above, it stays raised, so an earlier walk still stops.
                if (searchtext == "" || searchtext == " Search files or folders")
                {
                    SearchtextBox.Text = " Search files or folders";
                    return;
                }
                else
                {
                    // Wildcard input drops its leading '*' and keeps the text up to the next '*'.
                    // For example, "*.jpg" becomes ".jpg", "*abc*def" and "abc*" become "abc".
                    // Matching is by substring, so this acts as a contains search.
                    if (searchtext.Contains("*"))
                    {
                        searchtext = searchtext.TrimStart('*');
                        searchtext = searchtext.Split('*').First();
                    }                   
                    TreeGrid.Visibility = Visibility.Hidden;
                    SearchView.Visibility = Visibility.Visible;
                    // A new SearchViewModel over an empty SearchNodes becomes the global holder
                    // that the walks add results to, and a new SearchPage is shown in SearchView.
                    SearchNodes SearchNodesT = new SearchNodes();
                    Global._SearchViewModel = new SearchViewModel(SearchNodesT);
                    ListviewPath.Visibility = Visibility.Collapsed;
                    SearchReultText.Visibility = Visibility.Visible;
                    SearchPage mys = new SearchPage();
                    SearchView.Content = mys;

                    // CancelAsync only sets CancellationPending on the old worker. Search_DoWork
                    // never reads it, so an earlier walk stops through searchstop instead. Both
                    // branches create a new worker, and RunSearch on it waits until the earlier
                    // run clears Global.SearchStatus.
                    if (SearchWrk != null)
                    {
                        SearchWrk.CancelAsync();
                        SearchWrk = new System.ComponentModel.BackgroundWorker();
                        SearchWrk.WorkerReportsProgress = true;
                        SearchWrk.WorkerSupportsCancellation = true;
                        SearchWrk.DoWork += new System.ComponentModel.DoWorkEventHandler(Search_DoWork);
                        SearchWrk.RunWorkerAsync();
                    }                   
                    else
                    {
                        SearchWrk = new System.ComponentModel.BackgroundWorker();
                        SearchWrk.WorkerReportsProgress = true;
                        SearchWrk.WorkerSupportsCancellation = true;
                        SearchWrk.DoWork += new System.ComponentModel.DoWorkEventHandler(Search_DoWork);
                        SearchWrk.RunWorkerAsync();                        
                    }
                }

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Search_Click");
            }
        }

        //This function will run the search in the background
        private void Search_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // RunSearch runs on the worker thread, so each UI change inside it goes through
                // the dispatcher.
                RunSearch();
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "Search_DoWork");
            }
        }

        // if search text is focused, it will allow to search text
        private void SearchtextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text turns black on focus. The BrushConverter parses the hex colour on each
                // call.
                SearchtextBox.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#000000");
                // Only the placeholder is cleared, so a typed query stays when the box regains
                // focus.
                if (SearchtextBox.Text == " Search files or folders")
                    SearchtextBox.Text = "";
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "SearchtextBox_GotFocus");
            }

        }

        /// <summary>
        /// Runs one search over both trees on the worker thread. The steps run in this order: raise
        /// SearchStatus, clear old results on the UI thread, reset searchstop and pause one second.
        /// Then it walks the quick scan tree, then the deep scan tree, and shows the empty-result
        /// page if nothing matched.
        /// </summary>
        public void RunSearch()
        {
            try
            {
                // This waits until the previous search clears Global.SearchStatus, so two walks do
                // not fill the same result list. The status is raised here for the whole walk.
                while (Global.SearchStatus)
                {
                    System.Threading.Thread.Sleep(10);
                }
                Global.SearchStatus = true;
                
                if(Global._SearchViewModel.ChildrenList.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Global._SearchViewModel.ChildrenList.Clear();
                    }));
                    
                }
                // Global.SearchNodeList is cleared directly on this thread, while ChildrenList is
                // cleared through the dispatcher.
                Global.SearchNodeList.Clear();
                // searchstop is reset only after the wait, so an earlier walk still sees it raised
                // and returns before this run clears it.
                searchstop = false;
                System.Threading.Thread.Sleep(1000);
                // Only the first root of each tree is searched, starting from its children, so the
                // root node itself is never matched. The quick scan tree is walked first, so its
                // matches come first in the list.
                if (_familyTree != null)
                    SearchinquickScan(_familyTree._quickscan[0]._children);

                if (Global.TreePagexaml._familyTreeDeepSCan != null)
                    SearchinDeepScan(Global.TreePagexaml._familyTreeDeepSCan._roots[0]._ChildrenDeep);
                
                // SearchStatus is cleared here, after both walks, and this releases the wait in
                // the next RunSearch.
                Global.SearchStatus = false;               
                // The empty-result page is shown only when both walks added nothing. A new
                // SearchPage replaces the one made in Search_Click and is told to show its empty
                // state.
                if(Global._SearchViewModel != null)
                {
                    if (Global._SearchViewModel.ChildrenList.Count <= 0)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            SearchPage s = new SearchPage();
                            SearchView.Content = s;
                            s.ShowResultsOrEmptyState();
                        }));                        
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "RunSearch");
            }
        }

        //This function will filter the file by its extension
        public bool CheckFilterSearch(string name)
        {
            // Makes a yes or no filter decision for a file name. Example: with flags [false, true]
            // and FilterLists[1] = {".jpg", ".png"}, "Photo.JPG" gives ".jpg", the first set flag
            // is at index 1, and the result is true. If no flag is set or FilterBoolValue is
            // empty, the result is false, and any exception also gives false.
            try
            {
                // m sets the loop length, but the flags are read by the same index.
                // FilterBoolValue therefore needs at least m entries, or the call ends in the
                // catch and returns false.
                int m = Global.FilterLists.Count();
                int s = Global.FilterBoolValue.Count();
                if (s > 0)
                {
                    // Getting file extension
                    string ext = Path.GetExtension(name.ToLower());
                   
                    bool bFilterStatus = false;
                    // Checking with selected extensions in the user set option
                    for (int j = 0; j < m; j++)
                    {
                        //The first selected extension filter decides the result
                        if (Global.FilterBoolValue[j])
                        {
                            // The test is ext.Contains(x), a substring test on the extension, so
                            // an entry ".jp" would also match ".jpg".
                            bFilterStatus = Global.FilterLists[j].Any(x => ext.Contains(x));
                            return bFilterStatus;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        // search quick scan node list if match then it will add that node to search list of view model
        public void SearchinquickScan(System.Collections.ObjectModel.ObservableCollection<PersonViewModel> _ChildrenDeepT)
        {
            // Pre-order depth-first walk in which each node is tested before its children.
            // searchstop is checked before every node at every level, so a stop unwinds the whole
            // recursion within one node per level.
            try
            {
              
                        foreach (PersonViewModel people in (_ChildrenDeepT))
                        {
                            if (searchstop == true)
                                return;

                            // searchtext is the shared field, so a walk reads whatever value
                            // Search_Click last set.
                            if (people.Name.CaseInsensitiveContains(searchtext, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Each match pauses 5 ms, so a search with 1,000 matches spends at
                                // least 5 s in these pauses.
                                System.Threading.Thread.Sleep(5);
                                // SearchStatus is already raised by RunSearch and stays set
                                // until it finishes. A new search waits for it.
                                Global.SearchStatus = true;
                                // The match is copied into a new SearchNodes with identity 1,
                                // marking a quick scan origin, and wrapped in a SearchViewModel on
                                // this thread.
                                SearchNodes search = new SearchNodes();
                                search.Name = people.Name;
                                search.wAT = people.wAT;
                                search.CurrentAddress = people.CurrentAddress;
                                search.ullSize = people.ullSize;
                                search.SystemIcon = people.SystemIcon;
                                search.path = people.path;
                                search.IsChecked = people.IsChecked;
                                search.bStatus = people.bStatus;
                                search.dwSelfNum = people.dwSelfNum;
                                search.identity = 1;
                                search.ModifiedDate = people.ModifiedDate;
                                search.ActualDate = people.ActualDate;
                                search.path = people.path;
                                SearchViewModel sv = new SearchViewModel(search);

                                // The Add runs on the UI thread and checks Global._SearchViewModel
                                // again there, because Search_Click can set it to null while this
                                // walk is still running.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (sv != null)
                                    {
                                        if (Global._SearchViewModel != null)
                                            Global._SearchViewModel.ChildrenList.Add(sv);
                                    }
                                }));
                            }

                            if (people._children != null && people._children.Count != 0)
                                SearchinquickScan(people._children);
                        }                   
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "SearchinquickScan");
            }
        }

        //search deep scan node list if match then it will add that node to search list of view model

        public void SearchinDeepScan(System.Collections.ObjectModel.ObservableCollection<DeepScanViewModel> _ChildrenDeepT)
        {
            // The same walk as SearchinquickScan, over deep scan nodes: pre-order, stopped by
            // searchstop, with matches copied with identity 2 and added on the UI thread.
            try
            {

                    foreach (DeepScanViewModel people in (_ChildrenDeepT))
                    {
                        if (searchstop == true)
                            return;

                        if (people.Name.CaseInsensitiveContains(searchtext, StringComparison.CurrentCultureIgnoreCase))
                        {
                            System.Threading.Thread.Sleep(5);
                            Global.SearchStatus = true;
                            SearchNodes search = new SearchNodes();
                            search.Name = people.Name;
                            search.CurrentAddress = people.CurrentAddress;
                            search.wAT = people.wAT;
                            search.bStatus = people.bStatus;
                            search.ullSize = people.ullSize;
                            search.SystemIcon = people.SystemIcon;
                            search.IsChecked = people.IsChecked;
                            search.path = people.path;
                            search.dwSelfNum = people.dwSelfNum;
                            search.identity = 2;
                            search.ModifiedDate = people.ModifiedDate;
                            search.ActualDate = people.ActualDate;
                            search.path = people.path;
                            SearchViewModel sv = new SearchViewModel(search);

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (sv != null)
                                {
                                    if (Global._SearchViewModel != null)
                                        Global._SearchViewModel.ChildrenList.Add(sv);
                                }
                            }));

                        }
                        // Recursion follows _ChildrenDeep, and a null or empty collection ends
                        // that branch.
                        if (people._ChildrenDeep != null && people._ChildrenDeep.Count != 0)
                            SearchinDeepScan(people._ChildrenDeep);
                    }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "SearchinDeepScan");
            }
        }
    }
}
