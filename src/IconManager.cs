using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DalvoVel
{
    /// <summary>
    /// Shell icons by file extension. Each extension and flag set is fetched once and the same
    /// frozen instance is returned after that, so callers can compare icons by reference.
    /// </summary>
    public static class IconManager
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x000000100;
        internal const uint SHGFI_LARGEICON = 0x000000000;
        internal const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_SELECTED = 0x000010000;
        private const uint SHGFI_LINKOVERLAY = 0x000008000;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private static Dictionary<string, ImageSource> icons = new Dictionary<string, ImageSource>();

        /// <summary>
        /// The 32 x 32 icon for the file's extension; linkOverlay adds the shortcut arrow and
        /// selected blends the icon with the highlight colour.
        /// </summary>
        public static ImageSource GetLargeIcon(string fileName, bool linkOverlay, bool selected)
        {
            uint flags = SHGFI_LARGEICON;
            if (linkOverlay)
                flags |= SHGFI_LINKOVERLAY;
            if (selected)
                flags |= SHGFI_SELECTED;
            return GetIcon(fileName, flags);
        }

        /// <summary>
        /// Only the extension is given to the shell (with SHGFI_USEFILEATTRIBUTES the file need
        /// not exist). A name without an extension gets the plain file icon, and null is returned
        /// when the shell has no icon.
        /// </summary>
        internal static ImageSource GetIcon(string fileName, uint flags)
        {
            int dot = fileName.LastIndexOf('.');
            string extension = dot >= 0 ? fileName.Substring(dot).ToLowerInvariant() : "";
            string key = extension + "|" + flags;
            lock (icons)
            {
                ImageSource icon;
                if (icons.TryGetValue(key, out icon))
                    return icon;

                SHFILEINFO info = new SHFILEINFO();
                SHGetFileInfo("file" + extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | flags);
                if (info.hIcon != IntPtr.Zero)
                {
                    icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    icon.Freeze();
                    DestroyIcon(info.hIcon);
                }
                icons.Add(key, icon);
                return icon;
            }
        }

        /// <summary>
        /// Shell icon for the file's extension, small (16 x 16) or large (32 x 32), from the same
        /// cache.
        /// </summary>
        public static ImageSource FindIconForFilename(string fileName, bool large)
        {
            return GetIcon(fileName, large ? SHGFI_LARGEICON : SHGFI_SMALLICON);
        }
    }
}
