/*
 * Gives typed access to one INI file through the kernel32 profile-string functions. Every method
 * passes the path given at construction, and Delete and KeyExists are built on Write and Read.
 */
using System.Text;
using System.Runtime.InteropServices; //DLLImport
using System.Windows;
using System.IO;
namespace DalvoVel
{
    /// <summary>
    /// Reads and writes key/value pairs in an INI file through the Win32 profile-string API. When
    /// no section is given, "DalvoVel Software" is used.
    /// </summary>
    public class SettingIniFile
    {
        string Path;
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string Section, string Key, string Value, [MarshalAs(UnmanagedType.LPWStr)] string FilePath);
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string Default, System.Text.StringBuilder RetVal, int Size, [MarshalAs(UnmanagedType.LPWStr)] string FilePath);
        /// <summary>
        /// Used by every method whenever the caller passes no section.
        /// </summary>
        string DefaultSection = "DalvoVel Software";
        public SettingIniFile(string IniPath = null)
        {
            Path = IniPath;
        }
        /// <summary>
        /// Reads into a 255-character buffer, so longer values come back cut off; a missing key
        /// returns the empty default.
        /// </summary>
        public string Read(string Key, string Section = null)
        {
            
            var RetVal = new System.Text.StringBuilder(255);
            GetPrivateProfileString(Section ?? DefaultSection, Key, "", RetVal, 255, Path);
            return RetVal.ToString();
        }
        public void Write(string Key, string Value, string Section = null)
        {
                WritePrivateProfileString(Section ?? DefaultSection, Key, Value, Path);
        }
        // ----------------------------------------------------------------------------------------
        //	 Function	 :	SettingIniFile.DeleteKey
        //	 Description :	Deletes the key
        // ----------------------------------------------------------------------------------------
        public void DeleteKey(string Key, string Section = null)
        {
            // Writing a null value makes WritePrivateProfileString remove the key.
            Write(Key, null, Section ?? DefaultSection);
        }
        // ----------------------------------------------------------------------------------------
        //	 Function	 :	SettingIniFile.DeleteSection
        //	 Description :	Deletes the section
        // ----------------------------------------------------------------------------------------
        public void DeleteSection(string Section = null)
        {
            // A null key and a null value make WritePrivateProfileString remove the whole section.
            Write(null, null, Section ?? DefaultSection);
        }
        // ----------------------------------------------------------------------------------------
        //	 Function	 :	SettingIniFile.KeyExists
        //	 Description :	Checks if key exists
        // ----------------------------------------------------------------------------------------
        public bool KeyExists(string Key, string Section = null)
        {
            // A key whose stored value is empty counts as absent, because only the length of the
            // returned text is checked.
            return Read(Key, Section).Length > 0;
        }
    }
}
