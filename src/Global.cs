/*
 * Holds the program's shared state as public static fields that pages, dialogs and engine
 * callbacks read and write directly: windows, paths, scan progress, view and filter settings, and
 * saving. The code here does no locking around these fields, so ordering between threads is left
 * to the callers, and only bThreadWaittoDone is volatile. Some initialisers run when the class is
 * first used, among them two calls to Database for images. LogFile appends a line to a log file
 * and drops any error. OpenLink only logs the id it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Media;
using DalvoVel.Dialogs;

namespace DalvoVel
{
    /// <summary>
    /// Program-wide state shared by the pages, dialogs and the engine callbacks.
    /// </summary>
    public static class Global
    {
        #region "Windows, pages and dialogs"
        /// <summary>
        /// The MainWindow constructor sets this. Activation and the wait dialogs use it as their
        /// owner, so it has to be set before any of them open.
        /// </summary>
        public static MainWindow mainWindow;
        /// <summary>
        /// Null until a scan or session opens the results page. Load_Drive_Click,
        /// OpenRecoverySession_Click and Window_Closing test it for null to tell home apart from an
        /// open results page.
        /// </summary>
        public static TreePagexaml TreePagexaml;
        public static ScanningPage ScanningPageObj;
        public static ConnectingDrivePage ConnectingDrivePageObj;
        public static SavingCompletedPage SavingCompletedPageObj;
        public static AdvancedFilter advancefiltertab;
        public static Settings settingsWindow;
        public static Previewer Preview_Window;
        public static PleaseWait pleasewaitDialog;
        /// <summary>
        /// Each message MainWindow shows, and the saving-session notice, replaces this, so it
        /// refers only to the latest one.
        /// </summary>
        public static BorderLogo BorderLogoDB;
        public static BorderLogo BorderLogoDBSaving;
        public static SearchViewModel _SearchViewModel;
        public static DeepScanViewModel LastInsertedDeepFolder;
        public static Microsoft.Office.Interop.Excel.Application excelapplication;
        public static Microsoft.Office.Interop.Excel.Workbook excelWorkbookApp;
        public static Microsoft.Office.Interop.Word.Application wordapplication;
        public static Thread Scanningbufferthread;
        #endregion

        #region "Paths"
        /// <summary>
        /// LogFile appends "logfile.log" with no separator, so this must be empty or end in a
        /// separator. While it is empty, the log lands in the current working directory.
        /// </summary>
        public static string filePathNearExe = "";
        public static string appdataPath = "";
        public static string cltPath = "";
        public static string sltPath = "";
        public static string sltWritePath = "";
        public static string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
        /// <summary>
        /// Scan_Click sets this to "D:" for a drive, to the system drive plus "\$Recycle.Bin" for
        /// the Recycle Bin, to the chosen path for Select Folder, or to the disk number, such as
        /// "1", for a physical disk. OpenSession leaves it empty.
        /// </summary>
        public static string PathDriveName = "";
        public static string SelectedSpecialFolder = "";
        public static string szScanDriveName = "";
        public static string SavingPath = "";
        public static string pathSource = "";
        public static string oldpathSourcepdf = "";
        /// <summary>
        /// OpenSession only stores this when its first two characters name an existing drive root,
        /// for example "E:" for "E:\Photos".
        /// </summary>
        public static string loadRecoveryPathchk = "";
        public static string szTmpText = "";

        /// <summary>
        /// One entry per physical disk and volume, "disk number" space "drive letter:", filled by
        /// the main window.
        /// </summary>
        public static string[] szDriveLogPhy = new string[100];
        #endregion

        #region "Scan state"
        /// <summary>
        /// Set true only by OpenSession after it accepts a file. Scan_Click clears it, and
        /// StartConnecting reads it to open the results page at once.
        /// </summary>
        public static bool LoadRecoverySession;
        public static bool b_LoadingSession;
        public static bool PhysicalDriveScan;
        public static bool SelectedFolder;
        public static bool ChangeDriveSelected;
        public static bool HomeButtonClicked;
        public static bool QuickScanStarted;
        public static bool bDeepCompleted;
        /// <summary>
        /// Window_Closing sets this and CloseApplication together before it calls
        /// TreePagexaml.StopScan.
        /// </summary>
        public static bool bAbortScan;
        public static bool PauseClick;
        public static bool PlayClick;
        public static bool StopClick;
        public static bool BackClick;
        public static bool bScanClicked;
        public static bool bOrgShow;
        public static bool bRetryBorder = true;
        public static bool bDoNotBorder;
        public static bool bCurSecequal;
        public static bool GotLostPartitionStatictree;
        public static bool TreeViewPageVisible;
        public static bool CloseApplication;
        public static bool IsProgramRegistered;
        public static int QuickScanPercent;
        public static double TaskbarProgressOnPause;
        public static double nTempCalculate;
        public static double nTempOldCalculate;
        public static ulong nQSCount;
        public static ulong nTotCalculateCount;
        public static ulong nTotCalculateSize;
        public static ulong nDeletedCount;
        public static ulong nDeletedSize;
        public static ulong nExistingCount;
        public static ulong nExistingSize;
        /// <summary>
        /// StartConnecting resets this to 0 and LastInsertedDeepFolder to null at the start of each
        /// scan.
        /// </summary>
        public static uint nDSselfnum;
        public static uint nLastInstertedFolder;
        public static string NTP_ParentName = "";
        public static string PNV_StrNode;
        public static string szNameExpanded = "";
        public static NODE Commontree;
        public static NODE DeletedTree;
        public static NODE ms2;
        public static NODE ds_ms2;
        public static NODE NTP_ParentNode;
        public static NODE PNV_PtrNode;
        #endregion

        #region "Views, filters and search"
        public static bool QuickScanView;
        public static bool DeepScanView;
        public static bool DriveView;
        public static bool LargeView;
        public static bool DetailView;
        public static bool PreviewView;
        public static bool ShowDeletedFiles = true;
        public static bool ShowExistingFiles = true;
        public static bool bDateOrSizeFilterOn;
        public static bool GlobalFiles;
        public static bool SearchStatus;
        public static bool DoubleClickedSearch;
        public static bool bSkipDoubleClick;
        public static bool bShowTooltip;
        public static bool TopPathValue;
        public static bool PreviewLaunched;
        public static bool QS_PreviewLaunched;
        public static bool DS_PreviewLaunched;
        public static bool LoadThumbnail;
        /// <summary>
        /// Marked volatile, so reads on one thread are not served from a cached value and see
        /// writes made on another thread.
        /// </summary>
        public static volatile bool bThreadWaittoDone;
        public static bool bClickPreviewcheck;
        public static bool bCorruptedfile;
        /// <summary>
        /// PdfViewer sets this when a file cannot be rendered and never clears it, so it stays true
        /// until other code resets it.
        /// </summary>
        public static bool bPDFError;
        public static bool bSavingPreviewing;
        public static bool bPreviewSavingCompleted;
        public static List<bool> FilterBoolValue = new List<bool>();
        public static List<bool> OldBoolValue = new List<bool>();
        public static List<bool> DateFilters = new List<bool>();
        public static List<bool> FilesizeFilter = new List<bool>();
        public static List<List<string>> FilterLists = new List<List<string>>();
        public static List<string> FileTypeDefault = new List<string>();
        /// <summary>
        /// Entries are lower case with a leading dot, the form FileReading.ReadSelectedFile builds
        /// with ToLowerInvariant. ImagesFilterSupported below is the subset running from .jpg to
        /// .png.
        /// </summary>
        public static List<string> ImagesFilter = new List<string> { ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".png", ".psd", ".arw", ".cr2", ".cr3", ".crw", ".dcr", ".dng", ".k2g", ".kdc", ".mrw", ".nef", ".nrw", ".orf", ".pef", ".raf", ".raw", ".sr2", ".srf", ".x3f" };
        public static List<string> ImagesFilterSupported = new List<string> { ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".png" };
        public static List<string> AudioFilter = new List<string> { ".mp3", ".wav", ".wma", ".amr", ".m4a", ".m4b", ".aiff", ".mid", ".midi", ".ra", ".ram" };
        public static List<string> VideoFilter = new List<string> { ".mp4", ".avi", ".mov", ".wmv", ".mpg", ".asf", ".m4v", ".3gp", ".divx", ".xvid", ".qt", ".rm" };
        public static List<string> Word = new List<string> { ".doc", ".docx" };
        public static List<string> Excel = new List<string> { ".xls", ".xlsx" };
        public static List<string> PPT = new List<string> { ".ppt", ".pptx" };
        public static List<string> PDF = new List<string> { ".pdf" };
        /// <summary>
        /// Contains every entry of Word, Excel, PPT and PDF, so an extension such as ".docx"
        /// matches both Word and this list.
        /// </summary>
        public static List<string> DocumentFilter = new List<string> { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".dbf", ".rtf", ".csv", ".txt" };
        public static List<string> EmailFilter = new List<string> { ".pst" };
        public static List<string> OtherFilter = new List<string> { ".zip", ".7z", ".arj", ".mdb", ".mny", ".m3d" };
        public static List<Person> GnodeDetails = new List<Person>();
        public static List<Person> qs_nodeDetails = new List<Person>();
        public static List<DeepScanNodes> ds_GnodeDetails = new List<DeepScanNodes>();
        public static List<DeepScanNodes> ds_nodeDetails = new List<DeepScanNodes>();
        public static List<SearchNodes> SearchNodeList = new List<SearchNodes>();
        public static List<PathPerson> CurrentItemPathList = new List<PathPerson>();
        public static List<SettingsNode> SettingsList = new List<SettingsNode>();
        public static int SettingTotalItem;
        public static bool Useredited;
        public static bool AppDataSlt;
        /// <summary>
        /// These calls run in Global's static initialiser, so an exception in either would surface
        /// as a TypeInitializationException on the first use of any Global member.
        /// </summary>
        public static ImageSource CommonFolderImage = Database.FolderImage();
        public static ImageSource CommonLostParitionImage = Database.LostPartitionImage();
        #endregion

        #region "Saving"
        /// <summary>
        /// StartConnecting clears this, TempSavingNodesHashSet, DeepScanCheckBoxRetain and
        /// SavingNodesList at each scan start. It does not clear DeepScanCheckBoxRetainList or
        /// SavingPreviewNodesList. A HashSet keeps a pointer that is added twice only once.
        /// </summary>
        public static HashSet<IntPtr> SavingNodesHashSet = new HashSet<IntPtr>();
        public static HashSet<IntPtr> TempSavingNodesHashSet = new HashSet<IntPtr>();
        public static HashSet<IntPtr> DeepScanCheckBoxRetain = new HashSet<IntPtr>();
        public static List<IntPtr> DeepScanCheckBoxRetainList = new List<IntPtr>();
        public static List<IntPtr> SavingNodesList = new List<IntPtr>();
        public static List<IntPtr> SavingPreviewNodesList = new List<IntPtr>();
        public static bool b_FirstTimeSave;
        public static bool bAlreadySaved;
        public static bool bCurSecequalSave;
        public static bool bSaveCompleted;
        public static bool bSaveConfirm;
        public static bool bSaveDialogRunning;
        public static bool bSaveStop;
        public static bool bSaveTwo;
        public static bool bSavingRS;
        public static bool bSRSCancelled;
        public static bool bMessageresult;
        public static bool bCommonClose;
        public static bool bCheckedActkey;
        public static bool CalledSaveComp;
        public static ulong CurrentSaveSize;
        public static ulong nCurSaveFile;
        public static ulong ncurerrorfile;
        public static double nTempCalculateSave;
        public static double nTempOldCalculateSave;
        /// <summary>
        /// Equals 1024 x 1024 x 1024, the same divisor GetTotalFreeSpace uses. It is a static field
        /// rather than a const, so code can overwrite it.
        /// </summary>
        public static ulong OneGB = 1073741824;
        public static string OneGBText = "";
        public static string NoofFilesSaved = "";
        public static string szlastElapsed = "";
        public static string szlastText = "";
        public static string szMessage = "";
        public static string szRSCurrentFile = "";
        #endregion

        /// <summary>
        /// Appends one line to logfile.log beside the executable: time | Log: function|line|message.
        /// </summary>
        public static void LogFile(string msg, int line, string func)
        {
            // Any failure, such as an unwritable path, is dropped, so a call to LogFile does not
            // throw.
            try
            {
                // The file is opened in append mode and closed after each line, so every message
                // is on disk before LogFile returns.
                using (StreamWriter sw = new StreamWriter((Global.filePathNearExe + @"logfile.log"), true))
                {
                    // For example, LogFile("no disk", 12, "Scan") writes the current time in the
                    // current culture's format followed by " | Log: Scan|12|no disk".
                    sw.WriteLine(System.DateTime.Now.ToString() + " | Log: " + func + "|" + line.ToString() + "|" + msg);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The IDS_ link ids stand for links this program keeps hidden: the id is recorded and no
        /// link is opened.
        /// </summary>
        public static void OpenLink(string id)
        {
            LogFile(id, 0, "OpenLink");
        }
    }
}
