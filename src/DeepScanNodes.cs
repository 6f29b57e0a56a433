/*
 * Carries one deep-scan tree entry as plain settable state: view data such as name, icon, dates,
 * visibility, font weight and the check and expand flags, beside IntPtr links and numbers that tie
 * the entry to the engine's node records. No member computes or checks anything, so any rule about
 * these values is kept by the code that fills them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DalvoVel
{
    /// <summary>
    /// One node of the deep-scan tree, folder or file. ChildrenDeep exposes the same list as
    /// _ChildrenDeep.
    /// </summary>
    public class DeepScanNodes
    {
        public string Name;
        /// <summary>
        /// _ChildrenDeep is a public field, so assigning a new list to it also changes what
        /// ChildrenDeep returns.
        /// </summary>
        public List<DeepScanNodes> _ChildrenDeep = new List<DeepScanNodes>();
        public List<DeepScanNodes> ChildrenDeep { get { return _ChildrenDeep; } }
        public UInt64 ullSector { get; set; }
        public UInt64 ullSize { get; set; }
        public Nullable<bool> IsChecked { get; set; }
        public Visibility IsVisibility { get; set; }
        public string path { get; set; }

        public IntPtr pNext { get; set; }

        public IntPtr pChild { get; set; }

        public IntPtr pParent { get; set; }
        public IntPtr pwcName { get; set; }
        public IntPtr pPartInfo { get; set; }
        public UInt32 dwSelfNum { get; set; }
        public UInt32 dwParentNum { get; set; }
        public IntPtr CurrentAddress { get; set; }
        public UInt16 wCT { get; set; }
        public UInt16 wAT { get; set; }
        /// <summary>
        /// bStatus takes the DriverStatus values: 0 and 1 for files, 2 and 3 for folders, the
        /// not-allocated 0 and 2 being deleted entries; 2, for example, marks a deleted folder.
        /// </summary>
        public Byte bStatus { get; set; }
        public Byte IsThisRAWFolderFile { get; set; }
        public bool IsSelected = false;
        public ImageSource SystemIcon { get; set; }
        public bool IsExpanded = false;
        /// <summary>
        /// Identity holds the WTypes value of the scan that produced the node, 1 for QuickScan.
        /// </summary>
        public int Identity { get; set; }
        public string ModifiedDate { get; set; }
        public DateTime ActualDate { get; set; }
        public int Count = 0;
        public Visibility FolderVisibilty { get; set; }
        public FontWeight Fontweight { get; set; }
    }
}
