/*
 * Turns a native tree of NODE records into WPF tree models and supplies the date and list helpers
 * those models use. Each builder starts at a node's pChild pointer and follows pNext through the
 * siblings, copying each record with Marshal.PtrToStructure into a new Person or DeepScanNodes.
 * For every child that has its own children, the builder calls itself with the new model as the
 * parent. The quick-scan builders write into the static root and into Global counters.
 * GetDeepScanTree writes into the static ds_root and Scan.DeepScanFileSize. A top-level call
 * passes a null parent, and root keeps its children between runs, so initialize or Deinitialize is
 * called first to start from an empty tree. The remaining methods wrap a flat list under one new
 * parent node, group settings under fixed headers, or convert times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data.SQLite;


namespace DalvoVel
{
    /// <summary>
    /// Holds its state in static fields even though its builder methods are instance methods. Every
    /// instance therefore reads and writes the same root, ds_root and counters.
    /// </summary>
    public class Database
    {
        //--------------------Stem Path Variables
        public static string rootpathtemp = "";
        /// <summary>
        /// Set to 0 at the start of every GetQuickScan and GetQuickScanOnlyFolders call, including
        /// the recursive ones. It is then incremented once for each sibling visited, so all
        /// recursion levels share one counter.
        /// </summary>
        public static int index = 0;
        public static bool parentbool= false;

        public static string Rootname1;
        public static string RootPath;
        public static string currentparent1;
        public static string strPtr3;
        public static UInt64 TullSector;
        public static UInt64 TullSize;
        public static IntPtr TpNext;
        public static IntPtr TpChild;
        public static IntPtr TpParent;
        public static uint TdwID;
        public static uint TdwSelfNum;
        public static uint TdwParentNum;
        public static IntPtr TpwcName;
        public static UInt16 TwCT;
        public static UInt16 TwAT;
        public static byte TbStatus;
        public static byte TbMarked;
        public static byte TbNameLength;
        public static IntPtr kaliptr;
        public static string strParenttemp;
        public static string strChildren;
        public static string Name;
        public static string strPtr2;
        public static string strParent;
        public static Visibility Isvisibility;
        public ImageSource SystemIcon;

        public static string ds_Rootname1;
        public static string ds_RootPath;
        public static string ds_currentparent1;
        public static string ds_strPtr3;
        public static string ds_strParenttemp;
        public static string ds_strChildren;
        public static string ds_Name;
        public static string ds_strPtr2;
        public static string ds_strParent;
        public ImageSource ds_SystemIcon;
        public static IntPtr CurrentAddress;
        public static IntPtr ParrentAddress;
        public static IntPtr TempAddress;


        /// <summary>
        /// Loads the folder picture from Global.imagePath. Freeze makes the ImageSource read-only,
        /// which lets WPF share the same instance across many tree items and threads.
        /// </summary>
        public static ImageSource FolderImage()
        {
            ImageSource i = new BitmapImage(new Uri(Global.imagePath + @"//Folder_87x87.png"));
            i.Freeze();
            return i;
        }
        /// <summary>
        /// Same pattern as FolderImage for the lost partition picture. The file must exist under
        /// Images at run time, or BitmapImage throws.
        /// </summary>
        public static ImageSource LostPartitionImage()
        {
            ImageSource i = new BitmapImage(new Uri(Global.imagePath + @"//Small_Lost Partition Disk.png"));
            i.Freeze();
            return i;
        }

        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Adds the given number of seconds to the epoch. For example, 86400 gives midnight one day
        /// after the epoch, and a negative count goes back before it.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Reads the uint as seconds after the 1970 start and returns a DateTime with an
        /// unspecified Kind. Because the input is unsigned, the result never falls before the 1970
        /// start. For example, 3600 gives 01:00 on that first day.
        /// </summary>
        public static DateTime FromCtmToDateTime(uint dateTime)
        {
            DateTime yearStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return yearStart.AddSeconds(Convert.ToDouble(dateTime));
        }

        /// <summary>
        /// Returns the whole seconds between dateTime and the 1970 start. Math.Abs makes a time one
        /// day before the start give 86400, the same value as one day after it. Convert.ToUInt32
        /// rounds to the nearest second, with halves going to even. It throws OverflowException
        /// once the span is larger than uint.MaxValue seconds.
        /// </summary>
        public static uint ToDosDateTime(DateTime dateTime)
        {
            DateTime yearStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan subtract = dateTime - yearStart;
            uint dateTimeValue = Convert.ToUInt32(Math.Abs(subtract.TotalSeconds));
            return dateTimeValue;
        }

        /// <summary>
        /// Returns the date word as "dd-MM-yyyy" text, or an empty string if the conversion throws.
        /// The time word passed to Scan.DosDateTimeToFileTime is always 0, so only the date part
        /// affects the result.
        /// </summary>
        public static string DosDateToText(ushort ct) {

            string outValue="";
            try {
                Scan.UFILETIME fileTime;
                Scan.DosDateTimeToFileTime(ct, 0, out fileTime);
                // Rebuilds the 64-bit file-time tick count from its two halves: the high half
                // shifted up 32 bits, plus the low half. For example, high 1 and low 5 give
                // 4294967301.
                long highBits = ((long)fileTime.dwHighDateTime) << 32; long ftVal = highBits + fileTime.dwLowDateTime;
                outValue= DateTime.FromFileTimeUtc(ftVal).ToString("dd-MM-yyyy");
        }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers receive "" for that node's
                // ModifiedDate and the walk goes on.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "DosDateToText");
            }
            return outValue ;
        }

        /// <summary>
        /// Same conversion as DosDateToText but returns the DateTime and has no try/catch. A failure
        /// here goes to the caller's catch, which ends the walk of the current sibling list.
        /// </summary>
        public static DateTime DosDateToDateTime(ushort ct)
        {

            Scan.UFILETIME fileTime;
            Scan.DosDateTimeToFileTime(ct, 0, out fileTime);
            long highBits = ((long)fileTime.dwHighDateTime) << 32; long ftVal = highBits + fileTime.dwLowDateTime;
            // Uses FromFileTimeUtc, so no local-time shift is applied. The Kind is Utc, and the
            // callers store the value unchanged in ActualDate.
            return DateTime.FromFileTimeUtc(ftVal);
        }
        //-------------for testing purpase of tree---
        #region LiveQuickScan

        public unsafe Person TestingQuickScan(NODE pRootNode, Person tempPerson)
        {
            try
            {
                Person Value = new Person();
                Person perName = new Person();
                if (tempPerson == null)
                {
                    string key_child = Marshal.PtrToStringAuto(pRootNode.pwcName);
                    // A top-level call writes into the static root and renames it ".". Children
                    // are appended to whatever root already holds, so a clean result needs
                    // initialize or Deinitialize first.
                    Value = root;
                    Value.Name = ".";
                    Value.IsChecked = false;
                }
                else
                {
                    // On a recursive call, the Person created for the folder one level up becomes
                    // the parent of this level's children.
                    Value = tempPerson;

                }
                // The walk starts at the first child. pNext then links the siblings until a zero
                // pointer ends the list.
                IntPtr ptr = (System.IntPtr)pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;

                while (ptr != System.IntPtr.Zero)
                {

                    NODE ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    // The next sibling's pointer is saved before any other work. The loop can then
                    // advance with mNext after the recursive call below has finished.
                    mNext = (System.IntPtr)ms2.pNext;


                    if (ptr != System.IntPtr.Zero)
                    {

                        string name = Marshal.PtrToStringAuto(ms2.pwcName);
                        IntPtr pParent = (System.IntPtr)ms2.pParent;

                        // A zero pChild means the node has no children, so it is added as a leaf
                        // and not walked further.
                        if ((System.IntPtr)ms2.pChild == System.IntPtr.Zero)
                        {

                            Person tPerson = new Person();
                            tPerson.Name = name;
                            tPerson.pParent = pParent;
                            tPerson.ullSize = ms2.ullSize;
                            tPerson.IsChecked = false;
                            tPerson.dwSelfNum = ms2.dwSelfNum; ;
                            tPerson.dwParentNum = ms2.dwParentNum;
                            Value.Children.Add(tPerson);
                        }
                        else
                        {
                            Person p = new Person();
                            p.Name = name;
                            p.pParent = pParent;
                            p.IsChecked = false;
                            p.ullSize = ms2.ullSize;
                            p.dwSelfNum = ms2.dwSelfNum;
                            p.dwParentNum = ms2.dwParentNum;
                            Value.Children.Add(p);
                            // The same node is marshalled again from ptr, so the recursive call
                            // walks this node's pChild list with p as the parent.
                            TestingQuickScan((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), p);
                        }
                    }

                    ptr = mNext;
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the walk at this level only. Nodes already added stay in
                // root, and the caller's loop continues with its own next sibling.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetDeepScanTree");
            }
            // Returns the static root at every depth. Callers use the return value only from the
            // top-level call.
            return root;
        }





        /// <summary>
        /// Builds the full tree for the deleted view under root. Every node is added, with status,
        /// size, icon and dates. Deleted items are counted into Global.nDeletedCount and
        /// Global.nDeletedSize as the walk goes.
        /// </summary>
        public unsafe Person GetQuickDeleted(NODE pRootNode, Person tempPerson)
        {
            try
            {
                if (tempPerson == null)
                {
                    // The deleted totals are reset only on the top-level call (null parent).
                    // Recursive calls keep adding to them.
                    Global.nDeletedCount = 0;
                    Global.nDeletedSize = 0;
                    Person Value2 = root;
                    Value2.Name = ".";
                    Value2.IsChecked = false;
                    tempPerson = Value2;
                }
                IntPtr ptr = (System.IntPtr)pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;
                string key_child="";
                while (ptr != System.IntPtr.Zero)
                {
                    key_child = "";
                    NODE ms2;
                    ms2 = new NODE();
                    ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    mNext = (System.IntPtr)ms2.pNext;

                    // The native address of this node is kept in CurrentAddress, so the Person can
                    // later be matched back to its NODE record.
                    var temppertr2 = ptr;
                    if (ptr != System.IntPtr.Zero)

                    {
                        key_child = Marshal.PtrToStringAuto(ms2.pwcName);
                        IntPtr pParent = (System.IntPtr)ms2.pParent;

                        if ((System.IntPtr)ms2.pChild == System.IntPtr.Zero)
                        {
                            Person p = new Person();
                            // Maps the raw status: 7 becomes 3, 4 or 5 become 0, and any other
                            // value is kept. For example, a raw 5 becomes 0 and is counted as
                            // deleted below.
                            if (ms2.bStatus == 7)
                                p.bStatus = 3;
                            else if (ms2.bStatus == 5 || ms2.bStatus == 4)
                                p.bStatus = 0;
                            else
                                p.bStatus = ms2.bStatus;

                            p.Name = key_child;

                            p.CurrentAddress = temppertr2;

                            p.pParent = pParent;

                            // Nodes whose mapped status is 2 or 3 get size 0. That includes raw 7,
                            // since it maps to 3. Every other node keeps its native size.
                            if (p.bStatus != 2 && p.bStatus != 3)
                                p.ullSize = ms2.ullSize;
                            else
                                p.ullSize = 0;


                            p.IsChecked = false;
                            p.dwSelfNum = ms2.dwSelfNum;
                            p.dwParentNum = ms2.dwParentNum;
                            p.identity = 1;
                            p.wAT = ms2.wAT;
                            // Convert.ToInt32 throws OverflowException if ullFilesCount is above
                            // int.MaxValue. The outer catch then ends the walk of this sibling
                            // list.
                            p.Count = Convert.ToInt32(ms2.ullFilesCount);

                            // Only mapped status 0 or 1 gets an icon looked up from the node name
                            // through IconManager. Every other status shows the shared folder
                            // image.
                            if (p.bStatus == 0 || p.bStatus == 1)
                            {
                                p.SystemIcon = IconManager.GetLargeIcon(key_child, false, false);
                            }
                            else
                                p.SystemIcon = Global.CommonFolderImage;
                            // The test reads the raw status, not the mapped one. For example, a
                            // raw 7 node with size 0 maps to 3 but still takes its date from wAT,
                            // because 7 is neither 2 nor 3.
                            if (ms2.ullSize == 0 && (ms2.bStatus == 2 || ms2.bStatus == 3))
                            {
                                if (ms2.wCT == 0)
                                {
                                    // A wCT of 0 shows today's date. ActualDate is still computed
                                    // from the raw word below.
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wCT);
                                p.ActualDate = DosDateToDateTime(ms2.wCT);
                            }
                            else
                            {
                                if (ms2.wAT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wAT);
                                p.ActualDate = DosDateToDateTime(ms2.wAT);
                            }

                            // The node is added whatever its status, so the deleted view shows
                            // every node under its parent.
                            tempPerson.Children.Add(p);
                            // Only mapped status 0 counts as deleted. For example, a raw 4 leaf of
                            // 4096 bytes raises the count by 1 and the size by 4096.
                            if (p.bStatus == 0)

                            {
                                Global.nDeletedCount++;
                                Global.nDeletedSize = Global.nDeletedSize + p.ullSize;
                            }
                            // Clears only the local variable. The Person stays in
                            // tempPerson.Children.
                            p = null;
                        }
                        else
                        {
                            Person p = new Person();
                            p.Name = key_child;
                            p.pParent = pParent;
                            p.IsChecked = false;
                            p.CurrentAddress = temppertr2;
                            if (ms2.bStatus == 7)
                                p.bStatus = 3;
                            else if (ms2.bStatus == 5 || ms2.bStatus == 4)
                                p.bStatus = 0;
                            else
                                p.bStatus = ms2.bStatus;

                            if (p.bStatus != 2 && p.bStatus != 3)
                                p.ullSize = ms2.ullSize;
                            else
                                p.ullSize = 0;

                            p.identity = 1;

                            p.dwSelfNum = ms2.dwSelfNum;
                            p.dwParentNum = ms2.dwParentNum;
                            if (p.bStatus == 0 || p.bStatus == 1)
                            {
                                p.SystemIcon = IconManager.GetLargeIcon(key_child, false, false);
                            }
                            else
                                p.SystemIcon = Global.CommonFolderImage;
                            p.Count = Convert.ToInt32(ms2.ullFilesCount);
                            p.wAT = ms2.wAT;
                            if (ms2.ullSize == 0 && (ms2.bStatus == 2 || ms2.bStatus == 3))
                            {
                                if (ms2.wCT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wCT);
                                p.ActualDate = DosDateToDateTime(ms2.wCT);

                            }
                            else
                            {
                                if (ms2.wAT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wAT);
                                p.ActualDate = DosDateToDateTime(ms2.wAT);
                            }
                            tempPerson.Children.Add(p);
                            // A deleted folder raises the deleted count but adds nothing to the
                            // deleted size. Only leaves contribute bytes.
                            if (p.bStatus == 0)

                            {
                                Global.nDeletedCount++;
                            }
                            // The folder is added and counted before its contents are walked, so
                            // totals grow parent first, then children.
                            GetQuickDeleted((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), p);
                            p = null;
                        }
                    }

                    ptr = mNext;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetDeepScanTree");
            }
            return root;
        }



        /// <summary>
        /// Same walk, status mapping and counters as GetQuickDeleted. The difference is that leaf
        /// Persons get only status, address, parent, size and numbers: no name, icon, dates, Count
        /// or identity. Folders are filled in full.
        /// </summary>
        public unsafe Person GetQuickDeletedOnlyFolders(NODE pRootNode, Person tempPerson)
        {
            try
            {
                if (tempPerson == null)
                {
                    Global.nDeletedCount = 0;
                    Global.nDeletedSize = 0;
                    Person Value2 = root;
                    Value2.Name = ".";
                    Value2.IsChecked = false;
                    tempPerson = Value2;
                }
                IntPtr ptr = (System.IntPtr)pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;

                while (ptr != System.IntPtr.Zero)
                {
                    NODE ms2;
                    ms2 = new NODE();
                    ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    mNext = (System.IntPtr)ms2.pNext;

                    var temppertr2 = ptr;
                    if (ptr != System.IntPtr.Zero)

                    {
                        IntPtr pParent = (System.IntPtr)ms2.pParent;

                        // A leaf is still added and still counted toward the deleted totals even
                        // though it carries no name.
                        if ((System.IntPtr)ms2.pChild == System.IntPtr.Zero)
                        {
                            Person p = new Person();
                            if (ms2.bStatus == 7)
                                p.bStatus = 3;
                            else if (ms2.bStatus == 5 || ms2.bStatus == 4)
                                p.bStatus = 0;
                            else
                                p.bStatus = ms2.bStatus;

                            p.CurrentAddress = temppertr2;

                            p.pParent = pParent;

                            if (p.bStatus != 2 && p.bStatus != 3)
                                p.ullSize = ms2.ullSize;
                            else
                                p.ullSize = 0;

                            p.IsChecked = false;
                            p.dwSelfNum = ms2.dwSelfNum;
                            p.dwParentNum = ms2.dwParentNum;
                            tempPerson.Children.Add(p);
                            if (p.bStatus == 0)

                            {
                                Global.nDeletedCount++;
                                Global.nDeletedSize = Global.nDeletedSize + p.ullSize;
                            }
                            p = null;
                        }
                        else
                        {
                            // The name is read only for folders, so the icon lookup below always
                            // has a name to work from.
                            string key_child = Marshal.PtrToStringAuto(ms2.pwcName);
                            Person p = new Person();
                            p.Name = key_child;
                            p.pParent = pParent;
                            p.IsChecked = false;
                            p.CurrentAddress = temppertr2;
                            if (ms2.bStatus == 7)
                                p.bStatus = 3;
                            else if (ms2.bStatus == 5 || ms2.bStatus == 4)
                                p.bStatus = 0;
                            else
                                p.bStatus = ms2.bStatus;

                            if (p.bStatus != 2 && p.bStatus != 3)
                                p.ullSize = ms2.ullSize;
                            else
                                p.ullSize = 0;

                            p.identity = 1;

                            p.dwSelfNum = ms2.dwSelfNum;
                            p.dwParentNum = ms2.dwParentNum;
                            if (p.bStatus == 0 || p.bStatus == 1)
                            {
                                p.SystemIcon = IconManager.GetLargeIcon(p.Name, false, false);
                            }
                            else
                                p.SystemIcon = Global.CommonFolderImage;
                            p.Count = Convert.ToInt32(ms2.ullFilesCount);
                            p.wAT = ms2.wAT;
                            if (ms2.ullSize == 0 && (ms2.bStatus == 2 || ms2.bStatus == 3))
                            {
                                if (ms2.wCT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wCT);
                                p.ActualDate = DosDateToDateTime(ms2.wCT);

                            }
                            else
                            {
                                if (ms2.wAT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(ms2.wAT);
                                p.ActualDate = DosDateToDateTime(ms2.wAT);
                            }
                            tempPerson.Children.Add(p);
                            if (p.bStatus == 0)

                            {
                                Global.nDeletedCount++;
                            }
                            GetQuickDeletedOnlyFolders((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), p);
                            p = null;
                        }
                    }

                    ptr = mNext;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetDeepScanTree");
            }
            return root;
        }

        /// <summary>
        /// Builds the existing-files view. Under root it creates a "Deleted Files" group and an
        /// "Existing Files" group and walks the native tree into the second. Nodes with mapped
        /// status 0 or 2 are left out, along with all of their contents. Status-1 items are counted
        /// into Global.nExistingCount and Global.nExistingSize.
        /// </summary>
        public unsafe Person GetQuickScan(NODE pRootNode, Person tempPerson)

        {

            try
            {
                index = 0;
                if (tempPerson == null)
                {
                    
                    // The groups are appended to the static root on every top-level call. A second
                    // run without initialize or Deinitialize therefore adds another pair of
                    // groups.
                    Person Value2 = root;
                    Value2.Name = ".";
                    Value2.IsChecked = false;

                    Person p4 = new Person();

                    p4.Name = "Deleted Files";
                    p4.IsChecked = false;
                    // The self numbers 4 and 5, together with bStatus 3, mark the two group nodes.
                    // Status 3 also lets the walk below add children to "Existing Files".
                    p4.dwSelfNum = 4;
                    p4.bStatus = 3;
                    p4.SystemIcon = Global.CommonFolderImage;
                    p4.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    p4.Fontweight = FontWeights.Bold;

                    Person p5 = new Person();
                    p5.Name = "Existing Files";
                    p5.Fontweight = FontWeights.Bold;
                    p5.IsChecked = false;
                    p5.dwSelfNum = 5;
                    p5.bStatus = 3;
                    p5.SystemIcon = Global.CommonFolderImage;
                    p5.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    // Both group nodes are added to root here, "Deleted Files" first and
                    // "Existing Files" second. "Existing Files" is the parent that the walk below
                    // fills.
                    Value2.Children.Add(p4);
                    Value2.Children.Add(p5);

                    // Switches the global view flags to the drive view and calls
                    // Global.TreePagexaml.DriveSelectionview before the tree is filled.
                    Global.DriveView = true;
                    Global.DeepScanView = false;
                    Global.QuickScanView = false;
                    Global.TreePagexaml.DriveSelectionview();
                    Global.nExistingCount = 0;
                    // The existing totals are reset only on the top-level call. Recursive calls
                    // add to them.
                    Global.nExistingSize = 0;

                    // With no children the walk is skipped, and root holds the two empty groups.
                    if ((System.IntPtr)pRootNode.pChild == System.IntPtr.Zero)
                    {
                        return Value2;
                    }
                    if (tempPerson == null)
                    {
                        // The top-level walk fills the "Existing Files" group. "Deleted Files"
                        // stays empty in this method.
                        tempPerson = p5;
                    }
                }

                IntPtr ptr = (System.IntPtr)pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;

                while (ptr != System.IntPtr.Zero)
                {
                    if (tempPerson != null)
                    {

                        // A parent with status 0 or 2 gets no children. On the first pass mNext is
                        // still zero, so ptr becomes zero, index rises by one, and the loop ends.
                        // For example, a folder whose raw status is 0 is dropped by its own
                        // caller, and this call then returns without reading any of its children.
                        if (tempPerson.bStatus == 0 || tempPerson.bStatus == 2)
                        {
                            if (ptr != System.IntPtr.Zero)
                            {
                                index++;
                            }
                            ptr = mNext;
                            continue;
                        }
                    }


                    // Global.ms2 is a shared static that the recursive calls overwrite. After
                    // recursion this loop only uses the local ptr and mNext.
                    Global.ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    var temppertr2 = ptr;
                    mNext = (System.IntPtr)Global.ms2.pNext;

                    if (ptr != System.IntPtr.Zero)
                    {
                        IntPtr pParent = (System.IntPtr)Global.ms2.pParent;
                        if ((System.IntPtr)Global.ms2.pChild == System.IntPtr.Zero)
                        {

                            Person p = new Person();
                            p.Name = Marshal.PtrToStringAuto(Global.ms2.pwcName);
                            // Unlike the deleted builders, raw 4 or 5 becomes 1 here, so those
                            // nodes appear and count as existing files.
                            if (Global.ms2.bStatus == 7)
                                p.bStatus = 3;
                            else if (Global.ms2.bStatus == 5 || Global.ms2.bStatus == 4)
                                p.bStatus = 1;
                            else
                                p.bStatus = Global.ms2.bStatus;
                            p.CurrentAddress = temppertr2;
                            p.pParent = pParent;

                            if (p.bStatus != 2 && p.bStatus != 3)
                                p.ullSize = Global.ms2.ullSize;
                            else
                                p.ullSize = 0;


                            p.IsChecked = false;
                            p.dwSelfNum = Global.ms2.dwSelfNum;
                            p.dwParentNum = Global.ms2.dwParentNum;
                            p.identity = 1;
                            p.wAT = Global.ms2.wAT;
                            p.Count = Convert.ToInt32(Global.ms2.ullFilesCount);
                            if (p.bStatus == 0 || p.bStatus == 1)
                            {
                                
                                p.SystemIcon = IconManager.GetLargeIcon(p.Name, false, false);
                           
                            }
                            else
                                p.SystemIcon = Global.CommonFolderImage;
                            if (Global.ms2.ullSize == 0 && (Global.ms2.bStatus == 2 || Global.ms2.bStatus == 3))
                            {
                                if (Global.ms2.wCT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(Global.ms2.wCT);
                                p.ActualDate = DosDateToDateTime(Global.ms2.wCT);

                            }
                            else
                            {
                                if (Global.ms2.wAT == 0)
                                {
                                    p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    p.ModifiedDate = DosDateToText(Global.ms2.wAT);
                                p.ActualDate = DosDateToDateTime(Global.ms2.wAT);
                            }

                            // Mapped status 0 or 2 is not added. The Person is built but left
                            // unattached.
                            if (p.bStatus == 0 || p.bStatus == 2)
                            {
                            }
                            else
                            {
                                tempPerson.Children.Add(p);

                                // Only status 1 counts. For example, a raw 5 leaf of 100 bytes
                                // raises nExistingCount by 1 and nExistingSize by 100, while a
                                // status-3 leaf is added with size 0 and not counted.
                                if (p.bStatus == 1)
                                {
                                    Global.nExistingCount++;
                                    Global.nExistingSize = Global.nExistingSize + p.ullSize;
                                }
                                // The shared record is cleared once the node is attached. Nothing
                                // later in this pass reads it.
                                Global.ms2 = new NODE();
                                p = null;
                            }


                        }
                        else
                        {
                            Person q = new Person();
                            q.Name = Marshal.PtrToStringAuto(Global.ms2.pwcName);
                            q.pParent = pParent;
                            q.IsChecked = false;
                            q.CurrentAddress = temppertr2;
                            if (Global.ms2.bStatus == 7)
                                q.bStatus = 3;
                            else if (Global.ms2.bStatus == 5 || Global.ms2.bStatus == 4)
                                q.bStatus = 1;
                            else
                                q.bStatus = Global.ms2.bStatus;

                            if (q.bStatus != 2 && q.bStatus != 3)
                                q.ullSize = Global.ms2.ullSize;
                            else
                                q.ullSize = 0;

                            q.identity = 1;

                            q.dwSelfNum = Global.ms2.dwSelfNum;
                            q.dwParentNum = Global.ms2.dwParentNum;
                            if (q.bStatus == 0 || q.bStatus == 1)
                            {
                                q.SystemIcon = IconManager.GetLargeIcon(q.Name, false, false);
                            
                            }
                            else
                                q.SystemIcon = Global.CommonFolderImage;
                            q.Count = Convert.ToInt32(Global.ms2.ullFilesCount);
                            q.wAT = Global.ms2.wAT;
                            if (Global.ms2.ullSize == 0 && (Global.ms2.bStatus == 2 || Global.ms2.bStatus == 3))
                            {
                                if (Global.ms2.wCT == 0)
                                {
                                    q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    q.ModifiedDate = DosDateToText(Global.ms2.wCT);
                                q.ActualDate = DosDateToDateTime(Global.ms2.wCT);

                            }
                            else
                            {
                                if (Global.ms2.wAT == 0)
                                {
                                    q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    q.ModifiedDate = DosDateToText(Global.ms2.wAT);
                                q.ActualDate = DosDateToDateTime(Global.ms2.wAT);
                            }

                            if (q.bStatus == 0 || q.bStatus == 2)
                            {
                            }
                            else
                            {
                                tempPerson.Children.Add(q);

                                if (q.bStatus == 1)
                                {
                                    Global.nExistingCount++;
                                    Global.nExistingSize = Global.nExistingSize + q.ullSize;
                                }
                                Global.ms2 = new NODE();
                            }
                            // The node is marshalled again from ptr because Global.ms2 may have
                            // just been replaced with an empty NODE. The recursion runs even for a
                            // q that was not attached, and that call stops at once because q has
                            // status 0 or 2.
                            GetQuickScan((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), q);
                            q = null;
                        }
                        // Counts every sibling processed at this level. The next recursive call
                        // sets the counter back to 0.
                        index++;

                    }


                    ptr = mNext;

                }


            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetQuickScan");
            }

            return root;
        }

        /// <summary>
        /// Same group setup, skipping rule and counters as GetQuickScan, with different handling of
        /// leaves and statuses. Only leaves with raw status 1 are added, and they carry no name,
        /// icon, dates or Count. Only 7 is remapped, to 3, so raw 4 or 5 folders keep those values:
        /// they are added but not counted.
        /// </summary>
        public unsafe Person GetQuickScanOnlyFolders(NODE pRootNode, Person tempPerson)

        {

            try
            {
                index = 0;
                if (tempPerson == null)
                {
                    
                    Person Value2 = root;
                    Value2.Name = ".";
                    Value2.IsChecked = false;

                    Person p4 = new Person();

                    p4.Name = "Deleted Files";
                    p4.IsChecked = false;
                    p4.dwSelfNum = 4;
                    p4.bStatus = 3;
                    p4.SystemIcon = Global.CommonFolderImage;
                    p4.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                    p4.Fontweight = FontWeights.Bold;

                    Person p5 = new Person();
                    p5.Name = "Existing Files";
                    p5.Fontweight = FontWeights.Bold;
                    p5.IsChecked = false;
                    p5.dwSelfNum = 5;
                    p5.bStatus = 3;
                    p5.SystemIcon = Global.CommonFolderImage;
                    p5.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");

                    // The groups are added to the static root each top-level call, so the tree
                    // needs resetting between runs, as in GetQuickScan.
                    Value2.Children.Add(p4);
                    Value2.Children.Add(p5);

                    Global.DriveView = true;
                    Global.DeepScanView = false;
                    Global.QuickScanView = false;
                    Global.TreePagexaml.DriveSelectionview();
                    Global.nExistingCount = 0;
                    Global.nExistingSize = 0;

                    if ((System.IntPtr)pRootNode.pChild == System.IntPtr.Zero)
                    {
                        return Value2;
                    }
                    if (tempPerson == null)
                    {
                        tempPerson = p5;
                       
                    }
                    
                }
                
                IntPtr ptr = (System.IntPtr)pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;

                while (ptr != System.IntPtr.Zero)
                {
                    if (tempPerson != null)
                    {

                        if (tempPerson.bStatus == 0 || tempPerson.bStatus == 2)
                        {
                            if (ptr != System.IntPtr.Zero)
                            {
                                index++;
                               
                            }
                            ptr = mNext;
                            continue;
                        }
                    }


                    Global.ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    var temppertr2 = ptr;
                    mNext = (System.IntPtr)Global.ms2.pNext;

                    if (ptr != System.IntPtr.Zero)
                    {
                        IntPtr pParent = (System.IntPtr)Global.ms2.pParent;
                        if ((System.IntPtr)Global.ms2.pChild == System.IntPtr.Zero)
                        {
                            // Leaves with any raw status other than 0 or 1 are skipped entirely.
                            // The status-0 ones that pass are then dropped by the check below, so
                            // only status 1 remains.
                            if (Global.ms2.bStatus == 0 || Global.ms2.bStatus == 1)
                            {

                                Person p = new Person();
                                if (Global.ms2.bStatus == 7)
                                    p.bStatus = 3;
                                else
                                    p.bStatus = Global.ms2.bStatus;
                                p.CurrentAddress = temppertr2;
                                p.pParent = pParent;

                                if (p.bStatus != 2 && p.bStatus != 3)
                                    p.ullSize = Global.ms2.ullSize;
                                else
                                    p.ullSize = 0;


                                p.IsChecked = false;
                                p.dwSelfNum = Global.ms2.dwSelfNum;
                                p.dwParentNum = Global.ms2.dwParentNum;

                                if (Global.ms2.bStatus == 0 || Global.ms2.bStatus == 2)
                                {
                                }
                                else
                                {
                                    tempPerson.Children.Add(p);

                                    if (Global.ms2.bStatus == 1)
                                    {
                                        Global.nExistingCount++;
                                        // Adds the raw size, which equals p.ullSize here because
                                        // the status is 1.
                                        Global.nExistingSize = Global.nExistingSize + Global.ms2.ullSize;
                                    }
                                    Global.ms2 = new NODE();
                                    p = null;
                                }
                            }


                        }
                        else
                        {
                            Person q = new Person();
                            q.Name = Marshal.PtrToStringAuto(Global.ms2.pwcName);
                            q.pParent = pParent;
                            q.IsChecked = false;
                            q.CurrentAddress = temppertr2;
                            // Raw 4 or 5 stays as is. Such a folder shows the shared folder image,
                            // is attached, is not counted, and its children are still walked
                            // because its status is neither 0 nor 2.
                            if (Global.ms2.bStatus == 7)
                                q.bStatus = 3;
                            else
                                q.bStatus = Global.ms2.bStatus;

                            if (q.bStatus != 2 && q.bStatus != 3)
                                q.ullSize = Global.ms2.ullSize;
                            else
                                q.ullSize = 0;

                            q.identity = 1;

                            q.dwSelfNum = Global.ms2.dwSelfNum;
                            q.dwParentNum = Global.ms2.dwParentNum;
                            if (q.bStatus == 0 || q.bStatus == 1)
                            {
                                q.SystemIcon = IconManager.GetLargeIcon(q.Name, false, false);
                            }
                            else
                                q.SystemIcon = Global.CommonFolderImage;
                            q.Count = Convert.ToInt32(Global.ms2.ullFilesCount);
                            q.wAT = Global.ms2.wAT;
                            if (Global.ms2.ullSize == 0 && (Global.ms2.bStatus == 2 || Global.ms2.bStatus == 3))
                            {
                                if (Global.ms2.wCT == 0)
                                {
                                    q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    q.ModifiedDate = DosDateToText(Global.ms2.wCT);
                                q.ActualDate = DosDateToDateTime(Global.ms2.wCT);

                            }
                            else
                            {
                                if (Global.ms2.wAT == 0)
                                {
                                    q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                }
                                else
                                    q.ModifiedDate = DosDateToText(Global.ms2.wAT);
                                q.ActualDate = DosDateToDateTime(Global.ms2.wAT);
                            }

                            // Folders with status 0 or 2 are built but not attached. The recursive
                            // call below returns at once for them.
                            if (q.bStatus == 0 || q.bStatus == 2)
                            {
                            }
                            else
                            {
                                tempPerson.Children.Add(q);

                                if (q.bStatus == 1)
                                {
                                    Global.nExistingCount++;
                                    Global.nExistingSize = Global.nExistingSize + q.ullSize;
                                }
                                Global.ms2 = new NODE();
                            }
                            // The node is marshalled again from ptr because Global.ms2 may have
                            // been cleared above.
                            GetQuickScanOnlyFolders((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), q);
                            q = null;
                        }
                        index++;
                        
                    }


                    ptr = mNext;

                }


            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetQuickScan");
            }

            return root;
        }
        #endregion LiveQuickScan

        #region LiveDeepScan

        #region DeepScan
        /// <summary>
        /// Builds the deep-scan tree under ds_root. Every node is added whatever its status, and
        /// each keeps its native size. Leaves with status 0 or 1 add their size to
        /// Scan.DeepScanFileSize, which this method only adds to and never resets. Each node is
        /// built inside its own try, so one bad record is skipped and the walk goes on to the next
        /// sibling.
        /// </summary>
        public unsafe DeepScanNodes GetDeepScanTree(NODE ds_pRootNode, DeepScanNodes ds_tempPerson)
        {
            try
            {
                if (ds_tempPerson == null)
                {
                    
                    DeepScanNodes Value2 = new DeepScanNodes();
                    // A top-level call replaces ds_root with a new node named "Deep Scan", so
                    // earlier deep-scan results are dropped. Quick scan, by contrast, reuses root.
                    ds_root = null;
                    
                        ds_root = new DeepScanNodes();
                        Value2 = ds_root;
                    Value2.Name = "Deep Scan";
                    Value2.IsChecked = false;

                    // With no children, the empty "Deep Scan" node is returned at once.
                    if ((System.IntPtr)ds_pRootNode.pChild == System.IntPtr.Zero)
                    {
                        return ds_root;
                    }
                    if (ds_tempPerson == null)
                    {
                        ds_tempPerson = Value2;
                    }
                }

                IntPtr ptr = (System.IntPtr)ds_pRootNode.pChild;
                IntPtr mNext = IntPtr.Zero;

                while (ptr != System.IntPtr.Zero)
                {
                    // Global.ds_ms2 is shared by all recursion levels. Only ptr and mNext, both
                    // local, carry the walk past a recursive call.
                    Global.ds_ms2 = (NODE)Marshal.PtrToStructure(ptr, typeof(NODE));
                    mNext = (System.IntPtr)Global.ds_ms2.pNext;

                    if (ptr != System.IntPtr.Zero)
                    {
                        // mNext is read before this try, so a node that throws here is skipped and
                        // its next sibling is still visited.
                        try
                        {
                            if ((System.IntPtr)Global.ds_ms2.pChild == System.IntPtr.Zero)
                            {
                                DeepScanNodes p = new DeepScanNodes();
                                p.Name = Marshal.PtrToStringAuto(Global.ds_ms2.pwcName);
                                p.pParent = (System.IntPtr)Global.ds_ms2.pParent;
                                p.ullSize = Global.ds_ms2.ullSize;
                                p.IsChecked = false;
                                p.dwSelfNum = Global.ds_ms2.dwSelfNum;
                                p.dwParentNum = Global.ds_ms2.dwParentNum;
                                // Maps 7 to 3 and 4 or 5 to 1. Sizes are not zeroed for any
                                // status, unlike in the quick-scan builders.
                                if (Global.ds_ms2.bStatus == 7)
                                    p.bStatus = 3;
                                else if (Global.ds_ms2.bStatus == 5 || Global.ds_ms2.bStatus == 4)
                                    p.bStatus = 1;
                                else
                                    p.bStatus = Global.ds_ms2.bStatus;
                                p.Count = Convert.ToInt32(Global.ds_ms2.ullFilesCount);
                                if (p.bStatus == 0 || p.bStatus == 1)
                                {
                                    p.SystemIcon = IconManager.GetLargeIcon(p.Name, false, false);
                                }
                                else
                                {
                                    // Names containing "Lost Partition" get the lost-partition
                                    // picture, and all other non-0/1 nodes get the folder picture.
                                    // If pwcName is zero, PtrToStringAuto returns null and this
                                    // call throws, so the inner catch skips that node.
                                    if (p.Name.Contains("Lost Partition"))
                                        p.SystemIcon = Global.CommonLostParitionImage;
                                    else
                                        p.SystemIcon = Global.CommonFolderImage;
                                }
                                if (Global.ds_ms2.ullSize == 0 && (Global.ds_ms2.bStatus == 2 || Global.ds_ms2.bStatus == 3))
                                {
                                    if (Global.ds_ms2.wCT == 0)
                                    {
                                        p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        p.ModifiedDate = DosDateToText(Global.ds_ms2.wCT);
                                    p.ActualDate = DosDateToDateTime(Global.ds_ms2.wCT);

                                }
                                else
                                {
                                    if (Global.ds_ms2.wAT == 0)
                                    {
                                        p.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        p.ModifiedDate = DosDateToText(Global.ds_ms2.wAT);
                                    p.ActualDate = DosDateToDateTime(Global.ds_ms2.wAT);
                                }
                                // The address is set only after the name, icon and dates have been
                                // worked out. A throw in any of those steps leaves the node out of
                                // ChildrenDeep.
                                p.CurrentAddress = ptr;
                                ds_tempPerson.ChildrenDeep.Add(p);
                                // Only leaves add to the deep-scan byte total. Folders add
                                // nothing, so their sizes are never counted twice.
                                if (p.bStatus == 0 || p.bStatus == 1)
                                    Scan.DeepScanFileSize = Scan.DeepScanFileSize + p.ullSize;
                            }
                            else
                            {
                                DeepScanNodes q = new DeepScanNodes();
                                q.Name = Marshal.PtrToStringAuto(Global.ds_ms2.pwcName);
                                q.pParent = (System.IntPtr)Global.ds_ms2.pParent;
                                q.IsChecked = false;
                                q.ullSize = Global.ds_ms2.ullSize;
                                q.dwSelfNum = Global.ds_ms2.dwSelfNum;
                                q.dwParentNum = Global.ds_ms2.dwParentNum;
                                if (Global.ds_ms2.bStatus == 7)
                                    q.bStatus = 3;
                                else if (Global.ds_ms2.bStatus == 5 || Global.ds_ms2.bStatus == 4)
                                    q.bStatus = 1;
                                else
                                    q.bStatus = Global.ds_ms2.bStatus;
                                // Folders directly under ds_root are shown in bold.
                                if (ds_tempPerson == ds_root)
                                    q.Fontweight = FontWeights.Bold;
                                if (q.bStatus == 0 || q.bStatus == 1)
                                {
                                    q.SystemIcon = IconManager.GetLargeIcon(q.Name, false, false);
                                }
                                else
                                {
                                    if (q.Name.Contains("Lost Partition"))
                                        q.SystemIcon = Global.CommonLostParitionImage;
                                    else
                                        q.SystemIcon = Global.CommonFolderImage;
                                }
                                if (Global.ds_ms2.ullSize == 0 && (Global.ds_ms2.bStatus == 2 || Global.ds_ms2.bStatus == 3))
                                {
                                    if (Global.ds_ms2.wCT == 0)
                                    {
                                        q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        q.ModifiedDate = DosDateToText(Global.ds_ms2.wCT);
                                    q.ActualDate = DosDateToDateTime(Global.ds_ms2.wCT);

                                }
                                else
                                {
                                    if (Global.ds_ms2.wAT == 0)
                                    {
                                        q.ModifiedDate = DateTime.Now.ToString("dd-MM-yyyy");
                                    }
                                    else
                                        q.ModifiedDate = DosDateToText(Global.ds_ms2.wAT);
                                    q.ActualDate = DosDateToDateTime(Global.ds_ms2.wAT);
                                }

                                q.Count = Convert.ToInt32(Global.ds_ms2.ullFilesCount);
                                q.CurrentAddress = ptr;
                                ds_tempPerson.ChildrenDeep.Add(q);
                                // Walks this folder's children with q as their parent. Errors
                                // inside that call are caught there, so they do not reach the
                                // inner catch here.
                                GetDeepScanTree((NODE)Marshal.PtrToStructure(ptr, typeof(NODE)), q);


                            }
                        }
                        catch (Exception)
                        {
                            // Lowers the file count on this call's ds_pRootNode value for each
                            // node that failed to build, then the loop moves to mNext.
                            ds_pRootNode.ullFilesCount -= 1;

                        }


                    }
                    ptr = mNext;
                }
            }
            catch (Exception ex)
            {
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "GetDeepScanTree");
            }

            // Returns ds_root at every depth. Only the top-level result is used.
            return ds_root;
        }
        #endregion DeepScan




        #endregion LiveDeepScan

        public static string CurrentPath = "";
        /// <summary>
        /// The parent path starts as the relative current-directory marker ".\".
        /// </summary>
        public static string ParentPath = @".\";
        public static string TempPath = "";

        public static UInt64 ds_TullSector;
        public static UInt64 ds_TullSize;
        public static IntPtr ds_TpNext;
        public static IntPtr ds_TpChild;
        public static IntPtr ds_TpParent;
        public static uint ds_TdwID;
        public static uint ds_TdwSelfNum;
        public static uint ds_TdwParentNum;
        public static IntPtr ds_TpwcName;
        public static UInt16 ds_TwCT;
        public static UInt16 ds_TwAT;
        public static byte ds_TbStatus;
        public static byte ds_TbMarked;
        public static byte ds_TbNameLength;
        public static string ds_rootpathtemp = "";
        public static int ds_index = 0;
        /// <summary>
        /// Replaced by a new node on every top-level GetDeepScanTree call.
        /// </summary>
        public static DeepScanNodes ds_root = new DeepScanNodes();
        public static int i = 0;
        public static string ScannedDriveNameLRS = "";
        /// <summary>
        /// The shared target of all the quick-scan builders. initialize and Deinitialize replace it
        /// with an empty Person, and the builders never reset it themselves.
        /// </summary>
        public static Person root = new Person();
        public static Person parent = new Person();


        /// <summary>
        /// Returns "Folder" when the size is 0, whatever the name. Otherwise it returns the
        /// extension with every character that is not a letter, digit or whitespace removed, which
        /// drops the leading dot. For example, "report.PDF" with size 10 gives "PDF", "a.tar.gz"
        /// gives "gz", and a name with no dot gives an empty string.
        /// </summary>
        public string FileType(ulong TullSize, string Tname)
        {
            string Extension;
            Extension = System.IO.Path.GetExtension(Tname);
            if (TullSize == 0)
            {
                Extension = "Folder";
            }
            else
            {
                // Path.GetExtension returns only the part after the last dot, so only that part is
                // filtered.
                Extension = new string(Extension.Where(c => char.IsWhiteSpace(c) || char.IsLetterOrDigit(c)).ToArray());
            }

            return Extension;
        }

        /// <summary>
        /// Wraps the list under a new parent Person, in list order. The same Person objects are
        /// added, not copies. An empty list gives a parent with no children.
        /// </summary>
        public Person RightTree(List<Person> GnodeDetails)
        {
            Person managedList = new Person();

            int Count = GnodeDetails.Count;

            for (int i = 0; i < Count; i++)
            {

                managedList.Children.Add(GnodeDetails[i]);
            }
            return managedList;
        }
        /// <summary>
        /// Static form of the same wrapping for PathPerson items. The order is kept and the items
        /// are shared with the input list.
        /// </summary>
        public static PathPerson TopPath(List<PathPerson> CurrentItemPth)
        {
            PathPerson managedList = new PathPerson();

            int Count = CurrentItemPth.Count;

            for (int i = 0; i < Count; i++)
            {

                managedList.Children.Add(CurrentItemPth[i]);
            }
            return managedList;

        }




        /// <summary>
        /// Builds a two-level settings tree with one node per fixed header, in the order listed.
        /// Each header collects the input items whose FileTitle equals its text exactly, using
        /// case-sensitive string equality. An item that matches no header is left out. The header's
        /// tri-state IsChecked summarises its children.
        /// </summary>
        public SettingsNode SettingsList(List<SettingsNode> GnodeDetails)
        {
            SettingsNode managedList = new SettingsNode();
            SettingsNode tempSettingsNode = new SettingsNode();
            List<SettingsNode> QueNodeDetails = GnodeDetails;
            List<string> Headerslist = new List<string>();
            Headerslist.Add("Animation");
            Headerslist.Add("Application");
            Headerslist.Add("Archives");
            Headerslist.Add("Database");
            Headerslist.Add("Digital RAW Picture");
            Headerslist.Add("Disk Images");
            Headerslist.Add("Documents and Spreadsheets");
            Headerslist.Add("Email");
            Headerslist.Add("Music and Video");
            Headerslist.Add("Picture");
            Headerslist.Add("Programming");
            Headerslist.Add("Windows");
            String CK = "";

            int GnodeDetailsCount = GnodeDetails.Count;
            // Records the size of the whole input, including items that end up under no header.
            Global.SettingTotalItem = GnodeDetailsCount;

            bool bool1 = false;
           
            int t = 0;
            int j = 0;
            int l = 0;

          

                // The bound 12 must equal the number of headers added above. Adding a header
                // without raising the bound leaves it out, and lowering the header count below the
                // bound makes Headerslist[j] throw.
                for (j = 0; j < 12; j++)
                {
                    tempSettingsNode = new SettingsNode();
                    tempSettingsNode.FileName = Headerslist[j];
                    tempSettingsNode.IsCheck = false;
                    CK = Headerslist[j];
                    managedList.Children.Add(tempSettingsNode);
                    // Scans the whole input once for each header, so the work is 12 times the
                    // number of items.
                    for (int Settings = 0; Settings < GnodeDetailsCount; Settings++)
                    {
                        if (CK == GnodeDetails[Settings].FileTitle)
                        {
                            tempSettingsNode.Children.Add(GnodeDetails[Settings]);
                            if (GnodeDetails[Settings].IsChecked == true)
                            {
                                t = t + 1;
                            }
                        }
                    }
                    // All checked gives true, none gives false, and a mix gives null. For example,
                    // 3 matches with 2 checked gives null. A header with no matches has t 0 equal
                    // to a child count of 0, so the first branch makes it true.
                    if (t == tempSettingsNode.Children.Count)
                    {
                        tempSettingsNode.IsChecked = true;
                    }
                    else if (t == 0)
                    {
                        tempSettingsNode.IsChecked = false;
                    }
                    else
                    {
                        tempSettingsNode.IsChecked = null;
                    }

                    // The checked tally is per header, so it is cleared before the next header.
                    t = 0;
                }
            


            return managedList;
        }
        /// <summary>
        /// Wraps the search results under a new SearchNodes through _ChildrenDeep, keeping their
        /// order and sharing the same items.
        /// </summary>
        public SearchNodes SearchTree(List<SearchNodes> GnodeDetails)
        {
            SearchNodes managedList = new SearchNodes();

            int Count = GnodeDetails.Count;
            for (int i = 0; i < Count; i++)
            {

                managedList._ChildrenDeep.Add(GnodeDetails[i]);
            }
            return managedList;
        }

        /// <summary>
        /// Same wrapping for DeepScanNodes. The new parent is not ds_root, so the deep-scan tree
        /// itself is left unchanged.
        /// </summary>
        public DeepScanNodes RightTreeDeep(List<DeepScanNodes> GnodeDetails)
        {
            DeepScanNodes managedList = new DeepScanNodes();

            int Count = GnodeDetails.Count;

            for (int i = 0; i < Count; i++)
            {

                managedList.ChildrenDeep.Add(GnodeDetails[i]);
            }
            return managedList;
        }

        /// <summary>
        /// Replaces root and parent with empty Persons, so the next quick scan starts with a clean
        /// tree. It then requests a full collection in Optimized mode, which lets the runtime skip
        /// it if little would be freed. ds_root is not touched. It always returns true.
        /// </summary>
        public bool Deinitialize()
        {
            root = null;
            parent = null;
            root = new Person();
            parent = new Person();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);

            return true;
        }
        /// <summary>
        /// Same reset of root and parent without the collection. It is needed before a quick-scan
        /// builder's top-level call if root may already hold a tree.
        /// </summary>
        public bool initialize()
        {
            root = new Person();
            parent = new Person();
            return true;
        }



    }
}
