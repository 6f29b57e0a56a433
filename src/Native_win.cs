/*
 * Declares the managed shapes used to exchange data with unmanaged code: a fixed-layout tree node
 * record linked by raw pointers, callback delegate signatures, and a category pair.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvoVel
{
    //定义一个非托管结构体，用于传入非托管函数
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode, Pack = 1)]
    public struct NODE
    {
        /// <summary>
        /// Offsets are set by hand so each field sits at an exact byte position; the 44-byte block
        /// of counters and flags is followed by pointer fields spaced 8 bytes apart.
        /// </summary>
        [FieldOffset(0)]
        public UInt64 ullSector;
        [FieldOffset(8)]
        public UInt64 ullSize;
        [FieldOffset(16)]
        public UInt64 ullFilesCount;
        [FieldOffset(24)]
        public UInt32 dwID;
        [FieldOffset(28)]
        public UInt32 dwSelfNum;
        [FieldOffset(32)]
        public UInt32 dwParentNum;
        [FieldOffset(36)]
        public UInt16 wCT;
        [FieldOffset(38)]
        public UInt16 wAT;
        [FieldOffset(40)]
        public byte bStatus;
        [FieldOffset(41)]
        public byte bMarked;
        [FieldOffset(42)]
        public byte bNameLength;
        [FieldOffset(43)]
        public byte bIsThisRAWFolderFile;
        /// <summary>
        /// Sibling, child and parent links form a tree in unmanaged memory, so walking it needs
        /// unsafe code.
        /// </summary>
        [FieldOffset(44)]
        public unsafe NODE* pNext;
        [FieldOffset(52)]
        public unsafe NODE* pChild;
        [FieldOffset(60)]
        public unsafe NODE* pParent;
        /// <summary>
        /// Held as a raw pointer, so turning it into a string is left to the caller.
        /// </summary>
        [FieldOffset(68)]
        public IntPtr pwcName;
        [FieldOffset(76)]
        public IntPtr pPartInfo;
    }
    

    /// <summary>
    /// Without an UnmanagedFunctionPointer attribute, these delegates use the platform default
    /// calling convention when marshaled.
    /// </summary>
    public delegate void ProgressCallback(IntPtr strNode, IntPtr cb_LPStaticTree);
    public delegate void ProgressCallbackQS(IntPtr strNode);
    public delegate void GetScanSectorCallback(UInt64 ullScannedCurrentLocation);
    public delegate void GetScanSectorCallbackQS(UInt64 ullScannedCurrentLocation, UInt64 ullTotalSectors);
    /// <summary>
    /// Cdecl means the caller cleans the stack, and Unicode marshals the string argument as UTF-16.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void GetSavingBufferCallback(UInt64 sectorno, UInt64 nFilecount, bool nrenameDialog, string nfilename, bool dll_NodeSaved);

    /// <summary>
    /// The string field makes this struct non-blittable, so it must be marshaled rather than copied
    /// byte for byte.
    /// </summary>
    public struct tagCN
    {
        public int m_nCategory;
        public string m_szCategory;
    }
}
