/*
 * Drives a native scan and recovery engine through P/Invoke and turns what it reports into tree
 * items, progress values and preview images for the WPF pages reached through Global. A quick scan
 * runs DeletedRecovery and then reads the regular and deleted root nodes, while
 * QuickScanCallBackUpdate hands each reported node straight to the tree page. A deep scan uses a
 * producer and consumer pair: the engine's node callback only queues node pointers in
 * pListOfNodeVectors, and StartProcessingListOfNodeVector drains that queue in batches on its own
 * thread. Saving sends options through SaveNode, and SavingBufferCallback receives save progress
 * and answers rename prompts. All state is static and shared, including lastNodePtr, which both
 * node callbacks use to drop repeated pointers.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using DalvoVel.Dialogs;
using System.Windows;
using System.Diagnostics;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Automation;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Effects;
using Point = System.Windows.Point;

namespace DalvoVel
{
    public partial class Scan
    {
        #region Variables
        /// <summary>
        /// Per-node saved flag as last reported by the engine; written only by accepted saving
        /// callbacks.
        /// </summary>
        public static bool eachnodesaved = false;
        public static bool Dll_UI_renameDLG = false;
        /// <summary>
        /// This field and Dll_UI_sectorno are copied from each saving callback that passes the
        /// sector and cancel checks in SavingBufferCallback.
        /// </summary>
        public static UInt64 Dll_UI_Filecount = 0;
        public static UInt64 Dll_UI_sectorno = 0;
        /// <summary>
        /// Last node pointer seen by either the quick-scan or deep-scan node callback. A callback
        /// that repeats this pointer is skipped, so the same node is not added to the tree twice.
        /// </summary>
        public static IntPtr lastNodePtr = IntPtr.Zero;
        /// <summary>
        /// Set to true while QuicKScan or DeepScan is inside the engine calls, and set back to
        /// false once those calls return normally.
        /// </summary>
        public static bool ds_Pipe = false;
        public static string _dynamicnodeName = "";
        /// <summary>
        /// TotalSectors is read once per deep scan from GetTotalSectors; CurrentSector is
        /// overwritten by the sector-progress callbacks.
        /// </summary>
        public static UInt64 TotalSectors = 0, CurrentSector = 0;
        public static UInt64 ns_filecount = 0;
        /// <summary>
        /// n_tempSectorno is the sector at which the last rename answer was sent. While it is 0,
        /// every saving callback is accepted, because no rename has happened yet.
        /// </summary>
        public static UInt64 n_tempSectorno = 0, ns_totalfilesize = 0;
        /// <summary>
        /// Existing-file option sent to the engine by SaveNode and after every rename prompt. It
        /// starts at 1 and is set to 2 when a prompt arrives during a preview save.
        /// </summary>
        public static Int16 n_renamedialog = 1;
        /// <summary>
        /// renamedfile is sent through SetRenamedFile after every rename prompt, whatever the
        /// dialog left in it.
        /// </summary>
        public static string renamedfile = "", settinginFilepath;
        public static bool bRenameDialogOpen = false;
        public static UInt64 QuickScanFilecount = 0, DeepScanFilecount = 0, TotalScanFilecount=0;
        public static UInt64 QuickScanFileSize = 0, DeepScanFileSize = 0;
        public static bool QuickScanFullCheck = false;
        public static bool DeepScanFullCheck = false;
        public static bool WholeDriveCheck = false;
        public static bool SelectedNodeCheck = false;
        public static UInt64 SelectedFilesSize = 0;
        public static UInt64 SelectedFileCount = 0;
        public static UInt64 CurrentFileSizetoSave = 0;
        public static bool g_bCloseWindow = false;
        public static bool QuickScanFullSize = false;
        public static SettingIniFile objSettingIniFile;
        public static bool imageLoad = false;
        public static UInt64 SelectedFileCounttoCore = 0;
        public static string tempvalue;
        /// <summary>
        /// Queue of native node pointers shared between the deep-scan callback, which only appends,
        /// and the batch worker, which reads from the front and removes. Every access locks the
        /// list itself.
        /// </summary>
        public static List<IntPtr> pListOfNodeVectors = new List<IntPtr>();
        /// <summary>
        /// True when no batch is being processed. The worker sets it to false before a batch and
        /// back to true after every loop pass, including after an exception.
        /// </summary>
        public static bool bNodeVectorProcessCompleted = true;
        public static Thread threadNodeVector = null;
        public static int threadNodeVectorCount = 0;
        // The engine keeps these callbacks after registration returns, so they are held here
        // where the garbage collector cannot free them.
        private static GetSavingBufferCallback savingBufferCallbackDelegate;
        private static GetScanSectorCallback scanSectorCallbackDelegate;
        #endregion

        #region Callbacktocsharp

            /// <summary>
            /// Converts a FILETIME to the packed MS-DOS date and time words. The FILETIME is passed
            /// as one 64-bit value, whose layout on little-endian Windows matches the low and high
            /// 32-bit halves.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "FileTimeToDosDateTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public static extern int FileTimeToDosDateTime(ref UInt64 fileTimeInfo, out UInt16 dateValue, out UInt16 TimeValue);

            /// <summary>
            /// Reverse of FileTimeToDosDateTime: builds a UFILETIME from the DOS date and time
            /// words.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "DosDateTimeToFileTime")]
            public static extern bool DosDateTimeToFileTime(UInt16 wFatDate, UInt16 wFatTime, out UFILETIME lpFileTime);

            /// <summary>
            /// Starts saving from the node at the given native address. SaveNode calls it only
            /// after the file count and existing-file options have been sent.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SavingNode(IntPtr Currentaddress);

            /// <summary>
            /// Reply to the deep-scan node callback. The callback in this class always sends true,
            /// after queuing a node and also after an error.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GotNode(bool bSendNext);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ScanDrive();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool GetDeepScanCompleted();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool GetBreakSavingCallback();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool DinitializeQuickScan();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool initialize();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool Dinitialize();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern string get_version();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool ValidateEldos([MarshalAs(UnmanagedType.LPWStr)]  string strDriveName);

            /// <summary>
            /// Both scan methods call this and GetPDObject before any scan call.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr GetDLLObject();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr GetPDObject();

            /// <summary>
            /// QuicKScan and DeepScan read root nodes only when this returns a value above 0.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int GetSectorSize();

            /// <summary>
            /// Fills a caller-supplied NODE by reference; callers pass a freshly constructed struct
            /// each time.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetRootNode(ref NODE pRootNode);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool GetDisk(ref NODE strNode);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeletedRecovery([MarshalAs(UnmanagedType.LPWStr)] string strDriveName);

            /// <summary>
            /// DeepScan stops the remaining-time timer and shows 100% right after this returns, so
            /// the whole deep scan is treated as running inside this call.
            /// </summary>
            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool StartDeepScanOnLogicalDisk([MarshalAs(UnmanagedType.LPWStr)] string strDriveName);

            /// <summary>
            /// Registers the deep-scan node callback. The delegate is marshalled as a plain
            /// function pointer.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetFilesFolders([MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallback callbackPointer);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SectorCalculation([MarshalAs(UnmanagedType.FunctionPtr)]GetScanSectorCallback callbackPointer);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void BufferCalculation([MarshalAs(UnmanagedType.FunctionPtr)]GetSavingBufferCallback callbackPointer);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void UpdateBoolValue(bool tempValue);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetStartSector(UInt64 nStartSector);

            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void SetDestinationPath([MarshalAs(UnmanagedType.LPWStr)] string strDriveName);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SaveTree();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void MarkAllQuickScan(bool bQS);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void MarkAllDeepScan(bool bDS);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt64 GetTotalSectors();

            /// <summary>
            /// The import from here to SetNodeSaved is called by SaveNode in the order it lists
            /// them, before SavingNode starts.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetTotalFileCount(UInt64 n_filecount);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SavingAlreadyExistFileOption(Int16 n_filecount);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SaveNodeCheck(bool Saved);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetNodeSaved(bool Saved);

            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void SetRenamedFile([MarshalAs(UnmanagedType.LPWStr)] string fileRenamed);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void StopSaving(bool bStopSaving);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void StopScanning(bool bStopScanning);

            [DllImport("sfdll.dll", EntryPoint = "SetPhysicalDiskNumber", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void SetPhysicalDiskNumber(uint nPhysicalDiskNumber);

            /// <summary>
            /// Quick-scan form of GetFilesFolders; each reported node comes back through
            /// ProgressCallbackQS.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetFilesFoldersQS([MarshalAs(UnmanagedType.FunctionPtr)]ProgressCallbackQS callbackPointer);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SectorCalculationQS([MarshalAs(UnmanagedType.FunctionPtr)]GetScanSectorCallbackQS callbackPointer);

            /// <summary>
            /// Quick-scan handshake: the callback sends false on entry and true when it has
            /// finished with a node.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GotNodeQS(bool bSendNext);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void PauseResumeScanning(bool bPause);


            /// <summary>
            /// Called only when a special folder is selected, or once for each drive's recycle-bin
            /// path.
            /// </summary>
            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void SetCustomPath([MarshalAs(UnmanagedType.LPWStr)] string strDriveName);

            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool ReadRecoverySession([MarshalAs(UnmanagedType.LPWStr)] string OpenSessionPath);

            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool SaveRecoverySession([MarshalAs(UnmanagedType.LPWStr)] string SaveSessionPath);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetDeviceType(uint nDeviceType);
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ConnectDisconnectPipe(bool bConnectPipe);
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SendFileForPreview(IntPtr pNode);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetQuickRootNode(ref NODE pQuickRootNode);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetDeepRootNode(ref NODE pDeepRootNode);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ReleaseTree(bool bReleaseTree);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void ResetSavingValues();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern bool GetNodeSaved();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetNULLforLP(bool bLPSetNULL);

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern bool GetOrganizingFilesFolders();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern bool GetReadFailureIssues();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern void ResetReadFailureIssues();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            public static extern bool GetDiskFailureIssues();

            /// <summary>
            /// Fills the root of the deleted-files tree; QuicKScan stores it in Global.DeletedTree.
            /// </summary>
            [DllImport("sfdll.dll", EntryPoint = "GetDeletedRootNode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
            public static extern void GetDeletedRootNode(ref NODE pDeletedRootNode);

            [DllImport("sfdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.LPWStr)]
            public static extern string GetScannedPath();

            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeleteThumbnail(ref RawImage img);

            /// <summary>
            /// Mirrors a packed native struct: a 32-bit byte count at offset 0, followed with no
            /// padding by a pointer to the image data at offset 4. receivemessage copies exactly
            /// nsize bytes from pBitmap.
            /// </summary>
            [StructLayout(LayoutKind.Explicit, Pack = 1)]
            public struct RawImage
            {
                [FieldOffset(0)]
                public UInt32 nsize;
                [FieldOffset(4)]
                public IntPtr pBitmap;
            };

            /// <summary>
            /// Same layout as the Win32 COPYDATASTRUCT used with WM_COPYDATA; lpData is marshalled
            /// as an ANSI string.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct COPYDATASTRUCT
            {
                public IntPtr dwData; // Any value, which may be used by reciever
                public int cbData; // Size of lpData in bytes
                [MarshalAs(UnmanagedType.LPStr)]
                public string lpData;
            }

            /// <summary>
            /// Same field order as the Win32 FILETIME: the low 32 bits and then the high 32 bits of
            /// a count of 100-nanosecond intervals.
            /// </summary>
            public struct UFILETIME
            {
                public UInt32 dwLowDateTime;
                public UInt32 dwHighDateTime;
            }

            /// <summary>
            /// Fills img with the size and address of the engine's current preview image.
            /// </summary>
            [DllImport("sfdll.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void GetThumbnail(ref RawImage img);

            /// <summary>
            /// Trims the given process's working set; pages that are removed are brought back from
            /// the page file the next time they are touched.
            /// </summary>
            [DllImport("psapi.dll")]
            static extern int EmptyWorkingSet(IntPtr hwProc);
        #endregion

        #region Methods

        [DllImport("sfdll.dll", EntryPoint = "SetStopSavingCallback", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetStopSavingCallback(bool bstopsavingcallback);

        /// <summary>
        /// Sends the total file count, the existing-file option, the save-check flag and a cleared
        /// saved flag before SavingNode starts. Each setting is therefore already in place when the
        /// save from TempCurrentAddress begins.
        /// </summary>
        public static void SaveNode(IntPtr TempCurrentAddress, UInt64 n_filecount)
        {
            SetTotalFileCount(n_filecount);
            SavingAlreadyExistFileOption(n_renamedialog);
            SaveNodeCheck(true);
            SetNodeSaved(false);
            SavingNode(TempCurrentAddress);
        }

        public static void SavingFullTree(bool bQS, bool bDS, UInt64 filecount)
        {
        }

        public static void Savingpath(string SavingPath)
        {
            SetDestinationPath(SavingPath);
        }
        /// <summary>
        /// Calls EmptyWorkingSet on this process. Memory stays allocated; only its resident pages
        /// are released.
        /// </summary>
        public static void MinimizeFootprint()
        {
            EmptyWorkingSet(Process.GetCurrentProcess().Handle);
        }
        /// <summary>
        /// Registers the save-progress callback. A callback is handled only when saving was not
        /// cancelled and at least one of three holds: the sector changed, a rename is requested, or
        /// no rename has been answered yet. For example, once a rename at sector 500 has been
        /// answered, a later callback for sector 500 without a rename request is dropped. Because
        /// n_tempSectorno changes only after a rename, a save with no renames keeps it at 0 and
        /// accepts every callback.
        /// </summary>
        public static void SavingBufferCallback()
        {
            savingBufferCallbackDelegate = new GetSavingBufferCallback(delegate (UInt64 sectorno,
                                UInt64 nFilecount,
                                bool nrenameDialog, string nfilename, bool dll_NodeSaved)
            {
                if (Global.TreePagexaml.b_SavingCancel == false)
                {
                    if (((n_tempSectorno != sectorno) || (nrenameDialog == true)) || (n_tempSectorno == 0))
                    {
                        Dll_UI_Filecount = nFilecount;
                        Dll_UI_sectorno = sectorno;
                        eachnodesaved = dll_NodeSaved;
                        Dll_UI_renameDLG = nrenameDialog;
                        // The bRenameDialogOpen flag stops a second rename dialog from opening while one
                        // is still waiting for an answer; it is cleared only after the answer has
                        // been sent to the engine.
                        if (nrenameDialog && (!bRenameDialogOpen))
                        {
                            bRenameDialogOpen = true;
                            // Invoke is synchronous and ShowDialog is modal, so the engine's
                            // callback thread stays blocked until the user answers and the answer
                            // has been sent.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // During a preview save no dialog is shown; option 2 is sent
                                // directly.
                                if (Global.bSavingPreviewing)
                                {
                                    n_renamedialog = 2;
                                }
                                else
                                {
                                    Global.BorderLogoDB = new BorderLogo("File_Rename");
                                    Global.BorderLogoDB.Nameupdation(nfilename);
                                    Global.BorderLogoDB.Owner = Global.mainWindow;
                                    Global.BorderLogoDB.Topmost = true;
                                    Global.BorderLogoDB.Activate();
                                    // The values sent next are whatever n_renamedialog and
                                    // renamedfile hold when the dialog closes.
                                    Global.BorderLogoDB.ShowDialog();
                                    Global.szMessage = "Saving_Recovery_Files";
                                }
                                SavingAlreadyExistFileOption(n_renamedialog);
                                SetRenamedFile(renamedfile);
                                // Recording the sector makes later callbacks at this sector
                                // without a rename request pass by the filter above.
                                n_tempSectorno = sectorno;
                                bRenameDialogOpen = false;
                            }));
                        }
                    }
                }
            });
            // The delegate is stored in the static field before it is handed over, so it stays
            // reachable for as long as the engine holds it.
            BufferCalculation(savingBufferCallbackDelegate);
        }

        public static void ScanningQuickScanNamedPipe()
        {
        }
        /// <summary>
        /// Keeps CurrentSector equal to the deep scan's latest reported position. DeepScan runs
        /// this on Global.Scanningbufferthread.
        /// </summary>
        public static void ScanningbufferCallback()
        {
            scanSectorCallbackDelegate = new GetScanSectorCallback(delegate (UInt64 ullScannedCurrentLocation)
            {
                CurrentSector = ullScannedCurrentLocation;
            });
            SectorCalculation(scanSectorCallbackDelegate);
        }

        /// <summary>
        /// The callback also receives a total sector count, but keeps only the current position in
        /// CurrentSector.
        /// </summary>
        public static void ScanningbufferCallbackQS()
        {
            GetScanSectorCallbackQS callbackDelegate = new GetScanSectorCallbackQS(delegate (UInt64 ullScannedCurrentLocation, UInt64 ullTotalSectors)
            {
                CurrentSector = ullScannedCurrentLocation; ;
            });
            SectorCalculationQS(callbackDelegate);
        }

        /// <summary>
        /// Registers the quick-scan node callback. Each call first replies false, then skips null
        /// pointers and repeats of lastNodePtr with no further reply. Nodes named "REMO-WAIT" get a
        /// true reply but are neither counted nor added. Every other node is counted, sent to
        /// NodetoPersonQuickScan and then given a true reply.
        /// </summary>
        public static void QuickScanCallBackUpdate()
        {
            try
            {
                ProgressCallbackQS callbackDelegate = new ProgressCallbackQS(delegate (IntPtr strNode)
                {
                    GotNodeQS(false);
                    if (strNode != IntPtr.Zero)
                    {
                        if (lastNodePtr != strNode)
                        {
                            lastNodePtr = strNode;
                            try
                            {
                                NODE pNode = new NODE();
                                int sizef = Marshal.SizeOf(typeof(NODE));
                                // The native NODE is copied into a managed struct, so later fields
                                // are read from the copy and not from the engine's memory.
                                pNode = (NODE)Marshal.PtrToStructure(lastNodePtr, typeof(NODE));
                                string strNodeA = Marshal.PtrToStringAuto(pNode.pwcName);
                                uint fileAttrib = pNode.dwSelfNum;
                                if (strNodeA != "REMO-WAIT")
                                {
                                        // Becomes true at the first real quick-scan node and is
                                        // never reset here.
                                        if (!QuickScanFullSize)
                                        {
                                            QuickScanFullSize = true;
                                        }
                                        QuickScanFilecount++;
                                    Global.TreePagexaml.NodetoPersonQuickScan(pNode, strNodeA, strNode);
                                    pNode = new NODE();
                                    GotNodeQS(true);
                                }
                                if (strNodeA == "REMO-WAIT")
                                {
                                    GotNodeQS(true);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while reading one node is logged, and the engine is
                                // still released, so one bad node cannot stall the scan.
                                GotNodeQS(true);
                                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GotNode");
                            }
                        }
                    }
                });

                GetFilesFoldersQS(callbackDelegate);
            }
            catch (Exception exc)
            {
                Global.LogFile(exc.Message, ExceptionHelper.LineNumber(exc), "QuickScanCallBackUpdate");
            }
        }

        /// <summary>
        /// Copies the native NODE at strNode into Global.PNV_PtrNode and, unless the lost-partition
        /// static tree is active, adds it to the tree through NodetoPerson. A node whose name
        /// pointer gives a null string is skipped. Errors are logged under the "GotNode" tag, so
        /// one bad pointer does not stop the batch.
        /// </summary>
        public static void ProcessNodeVector(IntPtr strNode)
        {
            if (strNode != IntPtr.Zero)
            {
                try
                {
                    Global.PNV_PtrNode = (NODE)Marshal.PtrToStructure(strNode, typeof(NODE));
                    if (!Global.GotLostPartitionStatictree)
                    {
                        Global.PNV_StrNode = Marshal.PtrToStringAuto(Global.PNV_PtrNode.pwcName);
                        if (Global.PNV_StrNode != null)  Global.TreePagexaml.NodetoPerson(Global.PNV_PtrNode, Global.PNV_StrNode, strNode);
                        Global.PNV_PtrNode = new NODE();
                    }
                }
                catch (Exception exc)
                {
                    Global.LogFile(exc.Message, ExceptionHelper.LineNumber(exc), "GotNode");
                }
            }
        }

        /// <summary>
        /// Empties the node queue and starts the batch worker before registering the callback, so
        /// nodes queued by the first callbacks already have a consumer. The callback itself only
        /// queues pointers and replies, which keeps the engine's thread free of tree work.
        /// </summary>
        public static void DeepScanCallBackUpdate()
        {
            try
            {
                lock (pListOfNodeVectors)
                {
                    if (pListOfNodeVectors.Count > 0) pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                }
                Thread ProcessListOfNodeVectors = new Thread(StartProcessingListOfNodeVector);
                ProcessListOfNodeVectors.Start();

                NODE pNode = new NODE();
                ProgressCallback callbackDelegate1 = new ProgressCallback(delegate (IntPtr strNode, IntPtr cb_LPStaticTree)
                {
                    try
                    {
                        // While paused, the engine thread is held here, polling every 50 ms. If an
                        // abort or deep-scan completion arrives during the pause, the queue is
                        // emptied and the wait ends.
                        while (Global.PauseClick)
                        {
                            if (Global.bAbortScan || Global.bDeepCompleted)
                            {
                                lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                                break;
                            }
                            Thread.Sleep(50);
                        }

                        if (lastNodePtr != strNode)
                        {
                            lastNodePtr = strNode;
                            if (lastNodePtr != IntPtr.Zero)
                            {
                                lock (pListOfNodeVectors) pListOfNodeVectors.Add(strNode);
                            }
                        }
                        // The reply is sent for every callback, repeated or new, so the engine can
                        // move on to the next node.
                        GotNode(true);
                    }
                    catch (Exception exce)
                    {
                        GotNode(true);
                        Global.LogFile(exce.Message, ExceptionHelper.LineNumber(exce), "DeepScanCallBackUpdate-Inner");
                    }
                });
                GetFilesFolders(callbackDelegate1);
            }
            catch (Exception exce)
            {
                GotNode(true);
                Global.LogFile(exce.Message, ExceptionHelper.LineNumber(exce), "DeepScanCallBackUpdate");
            }
        }

        /// <summary>
        /// Batch consumer for pListOfNodeVectors that runs until an abort or deep-scan completion.
        /// Each pass takes up to 5000 pointers from the front and processes them only when more
        /// than 2 are queued. For example, 12,000 queued pointers are handled as 5000, 5000 and
        /// 2000, while a tail of 1 or 2 waits until a third arrives.
        /// </summary>
        private static void StartProcessingListOfNodeVector()
        {
            int tempcount = 0;
            uint count;
            bool firstBatch = true;
            while (true)
            {
                try
                {
                    // Same pause wait as in the callback: poll every 50 ms and empty the queue if
                    // the scan ends while paused.
                    while (Global.PauseClick)
                    {
                        if (Global.bAbortScan || Global.bDeepCompleted)
                        {
                            lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, pListOfNodeVectors.Count);
                            break;
                        }
                        Thread.Sleep(50);
                    }
                    // This is the loop's only exit; exceptions are caught below and the loop
                    // carries on.
                    if (Global.bAbortScan || Global.bDeepCompleted)
                    {
                        break;
                    }
                    lock (pListOfNodeVectors)
                    {
                        // count is taken under the lock, and the callback only appends after it,
                        // so indexes 0 to count-1 point to the same items until RemoveRange.
                        if (pListOfNodeVectors.Count >= 5000)
                            count = 5000;
                        else
                            count = (uint)pListOfNodeVectors.Count;
                    }
                    if (bNodeVectorProcessCompleted)
                    {
                        if (count > 2)
                        {
                            bNodeVectorProcessCompleted = false;
                            for (int i = 0; i < count; i++)
                            {
                                // Only the read is locked, so the engine's callback thread is not
                                // held up while the node is turned into a tree item.
                                IntPtr nodeVector;
                                lock (pListOfNodeVectors) nodeVector = pListOfNodeVectors[i];
                                ProcessNodeVector(nodeVector);
                                tempcount++;
                                // A pause ends the batch early. For example, pausing after 1200 of
                                // 5000 items removes only those 1200, and the other 3800 stay at
                                // the front for the next pass.
                                if (Global.PauseClick)
                                    break;
                            }
                            if (tempcount != 0)
                            {
                                // Only the processed items are removed, and always from the front,
                                // so nothing is lost or handled twice.
                                lock (pListOfNodeVectors) pListOfNodeVectors.RemoveRange(0, tempcount);
                                // The first batch alone clears the abort
                                // and home flags and starts the 10 second deep-scan percentage
                                // timer once. The pause flag is left as it is, so a pause pressed
                                // during this batch holds.
                                if (firstBatch)
                                {
                                    firstBatch = false;
                                    g_bCloseWindow = false;
                                    Global.HomeButtonClicked = false;
                                    Global.bAbortScan = false;
                                    Global.TreePagexaml.PercentageDeepTimer.Interval = TimeSpan.FromSeconds(10);
                                    Global.TreePagexaml.PercentageDeepTimer.Tick += Global.TreePagexaml.percentageshowingDeepScan;
                                    Global.TreePagexaml.PercentageDeepTimer.Start();
                                }
                                tempcount = 0;
                            }
                        }
                    }
                    bNodeVectorProcessCompleted = true;
                }
                catch (Exception)
                {
                    bNodeVectorProcessCompleted = true;
                }
            }
        }

        public static void check()
        {
            Global.TreePagexaml.ShowDeepScanEndState();
        }

        /// <summary>
        /// Runs the quick (deleted-file) scan on the engine and stores its results in Global:
        /// nQSCount, Commontree and DeletedTree. All errors are logged and not rethrown.
        /// </summary>
        public static void QuicKScan(string tempdriveName)
        {
            NODE quickscanRootNode = new NODE();
            NODE DeletedRootNode = new NODE();
            try
            {
                IntPtr DLLobj = GetDLLObject();
                IntPtr PDObj = GetPDObject();
                ds_Pipe = true;
                // For the recycle bin, every listed drive except the last four entries is scanned
                // at "<DriveName>\$Recycle.Bin". For example, "C:" becomes "C:\$Recycle.Bin". The
                // loop stops at the first entry with an empty drive type, and it does not run at
                // all when the list has four or fewer entries.
                if (Global.SelectedSpecialFolder == "Recycle Bin")
                {
                    string recycleBinPath = "";
                    for (int i = 0; i < (Global.mainWindow.DriveListItems.Count - 4); i++)
                    {
                        if (Global.mainWindow.DriveListItems[i].Drivetype == null || Global.mainWindow.DriveListItems[i].Drivetype == "")
                        {
                            break;
                        }
                        recycleBinPath = "";
                        recycleBinPath = Global.mainWindow.DriveListItems[i].DriveName + "\\$Recycle.Bin";
                        SetCustomPath(recycleBinPath);
                        DeletedRecovery(recycleBinPath);
                    }
                }
                else
                {
                    // A custom path is set only when a special folder is selected; otherwise only
                    // the drive name is passed to DeletedRecovery.
                    if (Global.SelectedSpecialFolder.Length>0) SetCustomPath(tempdriveName);
                    DeletedRecovery(tempdriveName);
                }
                ds_Pipe = false;
                int ssize = GetSectorSize();
                
                if (ssize > 0)
                {
                    GetDeletedRootNode(ref DeletedRootNode);
                    GetRootNode(ref quickscanRootNode);
                    
                    // The file count is taken from the regular root node, not the deleted-files
                    // root.
                    Global.nQSCount = quickscanRootNode.ullFilesCount;
                    Global.Commontree = quickscanRootNode;
                    Global.DeletedTree = DeletedRootNode;
                    quickscanRootNode = new NODE();
                    DeletedRootNode = new NODE();
                }
            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "QuicKScan");
            }
        }

        /// <summary>
        /// Closes any open rename or status dialog, then shows the aborted or completed message.
        /// Each step uses a blocking Dispatcher.Invoke, so the calling thread waits until the modal
        /// dialog closes; DeepScan calls this on a separate thread so the scan itself is not held
        /// up.
        /// </summary>
        public static void ShowScanEndDialog()
        {
            if (Global.BorderLogoDB != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Global.BorderLogoDB.Close();
                    Global.BorderLogoDB = null;
                }));
            }

            if (Global.bAbortScan)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Global.pleasewaitDialog = new PleaseWait("Scan_Aborted");
                    Global.pleasewaitDialog.Owner = Global.mainWindow;
                    Global.pleasewaitDialog.ShowDialog();
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Global.TreePagexaml.percentageLabel.Visibility = Visibility.Collapsed;
                    Global.TreePagexaml.percentageLabel1.Visibility = Visibility.Collapsed;
                    BitmapImage tempImg1 = new BitmapImage();
                    tempImg1.BeginInit();
                    // Pack URI to an image that is built into the application; OnLoad reads it
                    // fully during EndInit.
                    tempImg1.UriSource = new Uri("pack://application:,,,/Images/Scan Completed.png");
                    tempImg1.CacheOption = BitmapCacheOption.OnLoad;
                    tempImg1.EndInit();
                    Global.TreePagexaml.ScanAborted.Source = tempImg1;
                    Global.TreePagexaml.ScanAborted.Visibility = Visibility.Visible;
                    Global.TreePagexaml.OuterEllipse.Visibility = Visibility.Collapsed;
                    Global.TreePagexaml.TreePageProgress.Visibility = Visibility.Collapsed;
                    Global.pleasewaitDialog = new PleaseWait("Scan_Completed");
                    Global.pleasewaitDialog.Owner = Global.mainWindow;
                    Global.pleasewaitDialog.ShowDialog();

                }));
            }
        }
        #endregion
        /// <summary>
        /// Runs a deep scan and then fills Global.Commontree from the engine's root node. Returns
        /// true on every path, including when Global.StopClick cancels the scan before it starts
        /// and when an error is only logged.
        /// </summary>
        public static unsafe bool DeepScan(string tempdriveName)
        {
            bool bRet = true;
            if (Global.StopClick == true)
            {
                Global.bAbortScan = true;
                return true;
            }

            NODE deepscanRootNode = new NODE();
            try
            {
                if (Global.PhysicalDriveScan)
                { Thread.Sleep(500); }

                IntPtr DLLobj = GetDLLObject();
                IntPtr PDObj = GetPDObject();
                ds_Pipe = true;
                // Only the first one or two characters of the name are validated. For example,
                // "D:\" gives "D:", and a one-character name is used as it is.
                int _length = 1;
                if (tempdriveName.Length >= 2) _length = 2;
                else _length = 1;

                Thread.Sleep(10);
                if (ValidateEldos(tempdriveName.Substring(0, _length)))
                {
                    Thread.Sleep(10);
                    TotalSectors = GetTotalSectors();
                    // An earlier progress thread is aborted before a new one is started, so only
                    // one thread updates CurrentSector.
                    if (Global.Scanningbufferthread != null)
                    {
                        Global.Scanningbufferthread.Abort();
                        Global.Scanningbufferthread = null;
                    }
                    Global.Scanningbufferthread = new Thread(() => ScanningbufferCallback());
                    Global.Scanningbufferthread.Start();
                    // Sends a true reply before any node arrives.
                    GotNode(true);
                    // The remaining-time handler fires every 10 seconds for as long as
                    // StartDeepScanOnLogicalDisk runs.
                    Global.TreePagexaml.dtRemaining.Interval = TimeSpan.FromSeconds(10);
                    Global.TreePagexaml.dtRemaining.Tick += Global.TreePagexaml.dtTickerRemaining;
                    Global.TreePagexaml.dtRemaining.Start();

                    if (Global.SelectedSpecialFolder.Length>0) SetCustomPath(tempdriveName);
                    StartDeepScanOnLogicalDisk(tempdriveName);
                }
                // This stop and the 100% display below run whether or not the drive passed
                // validation.
                Global.TreePagexaml.dtRemaining.Stop();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Global.TreePagexaml.RemainingTime.Text = "00:00:00";
                    if (Global.ScanningPageObj != null) Global.ScanningPageObj.ScanningRemainingTime.Text = "00:00:00";
                });

                ds_Pipe = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Global.TreePagexaml != null)
                    {
                        Global.TreePagexaml.percentage.Text = "100%";
                        Global.TreePagexaml.percentageTB.Margin = new Thickness(-3, 0, 0, 0);
                        Global.TreePagexaml.percentageTB1.Margin = new Thickness(18, 0, 0, 0);
                        if (Global.ScanningPageObj != null)
                        {
                            Global.ScanningPageObj.Scanpercentage.Text = "100";
                            Global.ScanningPageObj.ScanpercentageTB.Margin = new Thickness(0, 0, 0, 0);
                            Global.ScanningPageObj.ScanpercentageTB1.Margin = new Thickness(11, 0, 0, 0);
                        }
                    }
                });
                int ssize = GetSectorSize();
                if (ssize > 0)
                {
                    GetRootNode(ref deepscanRootNode);
                    bool IsDeepScanCompleted = GetDeepScanCompleted();
                    // The end-of-scan dialog is started only once, and only when no please-wait
                    // dialog is already open.
                    if (GetOrganizingFilesFolders())
                    {
                        if ((Global.pleasewaitDialog == null) && (Global.bOrgShow == false))
                        {
                            Global.bOrgShow = true;
                            new Thread(ShowScanEndDialog).Start();
                        }
                    }
                    // The root is stored first and then replaced by the node pNext points to, when
                    // that pointer is not null.
                    Global.Commontree = deepscanRootNode;
                    IntPtr temp1 = (IntPtr)deepscanRootNode.pNext;
                    if (temp1 != IntPtr.Zero)
                    {
                        NODE pNode = (NODE)Marshal.PtrToStructure(temp1, typeof(NODE));
                        Global.Commontree = pNode;
                    }
                    Thread.Sleep(2000);
                }

            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "DeepScan");
            }
            return bRet;
        }

        /// <summary>
        /// Decodes the bytes into a frozen BitmapImage and sets the preview's stretch mode; null or
        /// empty input returns null. OnLoad decodes during EndInit, so the MemoryStream can be
        /// disposed when the using block ends, and Freeze lets the image be used from other
        /// threads.
        /// </summary>
        public static BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            BitmapImage image = new BitmapImage();
            try
            {
                using (var mem = new MemoryStream(imageData))
                {
                    mem.Position = 0;
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = null;
                    image.StreamSource = mem;
                    image.EndInit();
                }

                image.Freeze();

                // Images taller than 320 or wider than 650 are scaled to fit, and smaller ones are
                // shown at natural size. Width and Height are in device-independent units, so the
                // image's DPI affects this choice as well as its pixel size.
                if (image.Height > 320 || image.Width > 650)
                {
                    Global.Preview_Window.SelectedImage.Stretch = Stretch.Uniform;
                }
                else
                {
                    Global.Preview_Window.SelectedImage.Stretch = Stretch.None;
                }
            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "LoadImage");
                return null;
            }
            return image;
        }

        /// <summary>
        /// Reads a preview stream from a local named pipe and then fetches the thumbnail from the
        /// engine, which is scaled to 200x200 and shown on the preview window. The first four
        /// characters are turned back into bytes with the same encoding and read as a little-endian
        /// Int32. That Int32 is then used as a limit on the number of chunk reads, not as a byte
        /// count.
        /// </summary>
        static public unsafe void receivemessage(string FileType)
        {
            try
            {
                char[] ChunkBuffer;
                ChunkBuffer = new char[16384];
                char[] temploc;
                temploc = new char[4];
                byte[] tempimgbuf;
                tempimgbuf = new byte[4];

                Array.Clear(ChunkBuffer, 0, ChunkBuffer.Length);
                var pipeClient = new NamedPipeClientStream(".", "ysrs-2021-HyperPipe", PipeDirection.In);
                // Connect with no timeout waits until the pipe server is available.
                pipeClient.Connect();
                int imagedataRead = 0;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(pipeClient, System.Text.Encoding.Default))
                {
                    sr.Read(temploc, 0, 4);
                    tempimgbuf = System.Text.Encoding.Default.GetBytes(temploc);
                    int length = BitConverter.ToInt32(tempimgbuf, 0);
                    // With a length of 3, up to 4 chunks of 16384 characters are read. Reading
                    // stops early at end of stream or at a chunk that starts with "REMO-END". The
                    // chunk contents are discarded; only imagedataRead counts them.
                    for (long i = 0; i < ((long)length + 1); i++)
                    {
                        Array.Clear(ChunkBuffer, 0, ChunkBuffer.Length);

                        int chunkRead = sr.Read(ChunkBuffer, 0, ChunkBuffer.Length);
                        if (chunkRead <= 0)
                        {
                            break;
                        }
                        imagedataRead += chunkRead;
                        if (ChunkBuffer[0].Equals('R') && ChunkBuffer[1].Equals('E') && ChunkBuffer[2].Equals('M') && ChunkBuffer[3].Equals('O')
                            && ChunkBuffer[4].Equals('-') && ChunkBuffer[5].Equals('E') && ChunkBuffer[6].Equals('N') && ChunkBuffer[7].Equals('D'))
                        {
                            break;
                        }
                    }
                    RawImage img=new RawImage();
                    GetThumbnail(ref img);
                    byte[] bytes = new byte[img.nsize];
                    // nsize bytes are copied into managed memory, so the thumbnail is built from
                    // this copy and not from the native buffer.
                    System.Runtime.InteropServices.Marshal.Copy(img.pBitmap, bytes, 0, (int)img.nsize);
                    byte[] Temp1 = MakeThumbnail(bytes, 200, 200);
                    // BeginInvoke does not wait, so this method returns without waiting for the UI
                    // thread to set the image.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Global.Preview_Window.SelectedImage.Source = ImageFromBuffer(Temp1);
                    }));
                }
            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "receivemessage");
            }
        }

        public static Image byteArrayToImage(byte[] bytesArr)
        {
            // The stream is not disposed, because GDI+ keeps reading it for as long as the Image
            // is used.
            var memstr = new MemoryStream(bytesArr);
            Image img = Image.FromStream(memstr);
            return img;
        }

        /// <summary>
        /// Scales the image to fit width x height, keeping its proportions, and returns it as PNG
        /// bytes. Returns null for data that does not decode; ByteToImage then gives null and
        /// callers show the file icon.
        /// </summary>
        public static byte[] MakeThumbnail(byte[] data, int width, int height)
        {
            try
            {
                // The scale is the smaller of the two ratios, so the result fits both limits. For
                // example, with a 200x200 box, an 800x400 image scales by 0.25 to 200x100. A
                // 100x50 image scales by 2 to 200x100, so small images are enlarged.
                BitmapFrame frame = BitmapFrame.Create(new MemoryStream(data), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                double scale = Math.Min((double)width / frame.PixelWidth, (double)height / frame.PixelHeight);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(new TransformedBitmap(frame, new ScaleTransform(scale, scale))));
                using (MemoryStream thumbnail = new MemoryStream())
                {
                    encoder.Save(thumbnail);
                    return thumbnail.ToArray();
                }
            }
            catch (Exception e)
            {
                Global.LogFile(e.Message, ExceptionHelper.LineNumber(e), "MakeThumbnail");
                return null;
            }
        }

        /// <summary>
        /// The stream is left undisposed and no OnLoad cache option is set, so the decoder can read
        /// from it after this method returns.
        /// </summary>
        public static BitmapImage ImageFromBuffer(Byte[] bytes)
        {
            MemoryStream stream = new MemoryStream(bytes);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();

            return image;
        }
        /// <summary>
        /// Re-encodes the GDI+ bitmap as BMP in memory. OnLoad decodes it during EndInit, so the
        /// returned image no longer needs the stream that the using block disposes.
        /// </summary>
        public static BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapImage1 = new BitmapImage();
                bitmapImage1.BeginInit();
                bitmapImage1.StreamSource = memory;
                bitmapImage1.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage1.EndInit();

                return bitmapImage1;
            }
        }

        /// <summary>
        /// The index is the power of 1024: 0 for bytes, 1 for KB, and so on.
        /// </summary>
        public static readonly string[] SizeSuffixes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        /// <summary>
        /// Formats a byte count with the largest unit that keeps the value below 1000. For example,
        /// 1536 gives mag 1 and 1536/1024 = 1.5, so "1.5 KB". Negative values get a "-" before the
        /// result for their absolute value, and 0 gives "0.0 bytes" in lower case.
        /// </summary>
        public static string SizeSuffix(long value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0)
            {
                throw new ArgumentOutOfRangeException("decimalPlaces");
            }
            if (value < 0)
            {
                return "-" + SizeSuffix(-value, decimalPlaces);
            }
            else if (value == 0)
            {
                return string.Format("{0:n" + decimalPlaces + "} bytes", 0);
            }
            int mag = (int)Math.Log(value, 1024);
            // The shift count is mag * 10, because * binds tighter than <<. For mag 2, the value
            // is divided by 2^20.
            decimal adjustedSize = (decimal)value / (1L << mag * 10);
            // Moves up a unit when rounding reaches 1000. For example, 1,048,000 bytes is
            // 1023.4375 KB, which rounds to 1023.4. It becomes 0.9995 MB and is shown as "1.0 MB".
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                mag += 1;
                adjustedSize /= 1024;
            }
            return string.Format("{0:n" + decimalPlaces + "} {1}", adjustedSize, SizeSuffixes[mag]);
        }
    }
}
