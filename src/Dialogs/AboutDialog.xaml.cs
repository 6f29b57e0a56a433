/*
 * Shows the About window. The constructor puts the file version of ixsatra.exe, found beside the
 * executable, into VersionText. Four buttons open the uninstall, EULA, privacy and about-us
 * targets. Each of those handlers reads a named value (HTU, EUL, PPL or CMP) from the product's
 * key under HKEY_LOCAL_MACHINE. It tries a second key under WOW6432Node only when the first key is
 * missing, and starts the stored string as a process. When no value is found, or any step throws,
 * it calls Global.OpenLink with a matching IDS_ resource name instead.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Data;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Global.filePathNearExe is joined without a separator, so it must already end with one.
        /// If ixsatra.exe is absent there, GetVersionInfo throws and the dialog cannot be
        /// constructed.
        /// </summary>
        public AboutDialog()
        {
            InitializeComponent();
            // FileVersion comes from the file's version resource; if the file has none it is null,
            // and the text reads just "Version: ".
            var appVersion = FileVersionInfo.GetVersionInfo(Global.filePathNearExe +"ixsatra.exe");
            VersionText.Text = "Version: " + appVersion.FileVersion;
        }

        /// <summary>
        /// Lookup order: the value HTU in the first key. If that key exists but lacks HTU, the
        /// fallback link is used at once and the WOW6432Node key is never tried. Only a missing
        /// first key leads to the second key. There, a missing key or a missing value again ends in
        /// OpenLink("IDS_UNISTALL").
        /// </summary>
        private void About_Unistall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Each log call passes a blank message, a fixed number and the handler name, so
                // the log records how far the lookup got.
                Global.LogFile(" ", 40, "About_Unistall_Click");
                // OpenSubKey opens the key read-only and returns null rather than throwing when
                // the key is absent, which the null check below relies on. The using block
                // releases the handle on every path.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\303"))
                {
                    if (key != null)
                    {
                        Global.LogFile(" ", 45, "About_Unistall_Click");
                        object readinfo = key.GetValue("HTU");
                        Global.LogFile(" ", 47, "About_Unistall_Click");
                        if (readinfo != null)
                        {
                            // The value is cast with as, so a value that is not a string becomes
                            // null. Process.Start then fails, and the catch below still opens the
                            // fallback link.
                            System.Diagnostics.Process.Start(readinfo as string);
                        }
                        else
                        {
                            Global.OpenLink("IDS_UNISTALL");
                        }
                    }
                    else
                    {
                        Global.LogFile(" ", 56, "About_Unistall_Click");
                        // The product segment of this path also differs from the first path, not
                        // only the WOW6432Node prefix, so both paths must be edited separately.
                        using (RegistryKey key1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\303"))
                        {
                            if (key1 != null)
                            {
                                Global.LogFile(" ", 61, "About_Unistall_Click");
                                object readinfo = key1.GetValue("HTU");
                                Global.LogFile(" ", 2996, "About_Unistall_Click");
                                if (readinfo != null)
                                {
                                    System.Diagnostics.Process.Start(readinfo as string);
                                }
                                else
                                {
                                    Global.OpenLink("IDS_UNISTALL");
                                }
                            }
                            else
                            {
                                Global.OpenLink("IDS_UNISTALL");
                            }
                        }
                    }
                }
            }
            catch (Exception et)
            {
                // Any exception, such as denied registry access or a failed Process.Start, is
                // logged with the line number parsed from its stack trace (0 if none). Every
                // failure still ends in the fallback link.
                Global.LogFile(et.Message, et.LineNumber(), "About_Unistall_Click");
                Global.OpenLink("IDS_UNISTALL");
            }

        }

        /// <summary>
        /// Same lookup order as the uninstall handler, reading EUL and falling back to
        /// OpenLink("IDS_EULA"). A first key that exists without EUL never leads to the WOW6432Node
        /// key.
        /// </summary>
        private void About_EULA_Click(object sender, RoutedEventArgs e) 
        {
            try
            {
                Global.LogFile(" ", 87, "About_EULA_Click");
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\303"))
                {
                    if (key != null)
                    {
                        Global.LogFile(" ", 92, "About_EULA_Click");
                        object readinfo = key.GetValue("EUL");
                        Global.LogFile(" ", 94, "About_EULA_Click");
                        if (readinfo != null)
                        {
                            System.Diagnostics.Process.Start(readinfo as string);
                        }
                        else
                        {
                            Global.OpenLink("IDS_EULA");
                        }
                    }
                    else
                    {
                        Global.LogFile(" ", 102, "About_EULA_Click");
                        using (RegistryKey key1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\303"))
                        {
                            if (key1 != null)
                            {
                                Global.LogFile(" ", 107, "About_EULA_Click");
                                object readinfo = key1.GetValue("EUL");
                                Global.LogFile(" ", 109, "About_EULA_Click");
                                if (readinfo != null)
                                {
                                    System.Diagnostics.Process.Start(readinfo as string);
                                }
                                else
                                {
                                    Global.OpenLink("IDS_EULA");
                                }
                            }
                            else
                            {
                                Global.OpenLink("IDS_EULA");
                            }
                        }
                    }
                }
            }
            catch (Exception et)
            {
                // This also runs when the exception came from the OpenLink call inside the try, so
                // OpenLink may run twice for one click.
                Global.LogFile(et.Message, et.LineNumber(), "About_EULA_Click");
                Global.OpenLink("IDS_EULA");
            }
            
        }

        /// <summary>
        /// Mirrors the other link handlers with the value PPL and the resource IDS_PRIVACY.
        /// OpenLink is reached when PPL is missing from the key that was opened, when both keys are
        /// missing, or when an exception occurs.
        /// </summary>
        private void About_Privacy_Click(object sender, RoutedEventArgs e) 
        {
            try
            {
                Global.LogFile(" ", 134, "About_Privacy_Click");
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\303"))
                {
                    if (key != null)
                    {
                        Global.LogFile(" ", 139, "About_Privacy_Click");
                        object readinfo = key.GetValue("PPL");
                        Global.LogFile(" ", 141, "About_Privacy_Click");
                        if (readinfo != null)
                        {
                            System.Diagnostics.Process.Start(readinfo as string);
                        }
                        else
                        {
                            Global.OpenLink("IDS_PRIVACY");
                        }
                    }
                    else
                    {
                        Global.LogFile(" ", 149, "About_Privacy_Click");
                        using (RegistryKey key1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\303"))
                        {
                            if (key1 != null)
                            {
                                Global.LogFile(" ", 154, "About_Privacy_Click");
                                object readinfo = key1.GetValue("PPL");
                                Global.LogFile(" ", 156, "About_Privacy_Click");
                                if (readinfo != null)
                                {
                                    System.Diagnostics.Process.Start(readinfo as string);
                                }
                                else
                                {
                                    Global.OpenLink("IDS_PRIVACY");
                                }
                            }
                            else
                            {
                                Global.OpenLink("IDS_PRIVACY");
                            }
                        }
                    }
                }
            }
            catch (Exception et)
            {
                Global.LogFile(et.Message, et.LineNumber(), "About_Privacy_Click");
                Global.OpenLink("IDS_PRIVACY");
            }

        }

        /// <summary>
        /// Mirrors the other link handlers with the value CMP and the fallback resource
        /// IDS_ABOUTUS. Each of the four handlers repeats both key paths literally, so changing a
        /// path means changing it in all four.
        /// </summary>
        private void About_RS_Click(object sender, RoutedEventArgs e) 
        {
            try
            {
                Global.LogFile(" ", 181, "About_RS_Click");
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\303"))
                {
                    if (key != null)
                    {
                        Global.LogFile(" ", 186, "About_RS_Click");
                        object readinfo = key.GetValue("CMP");
                        Global.LogFile(" ", 188, "About_RS_Click");
                        if (readinfo != null)
                        {
                            System.Diagnostics.Process.Start(readinfo as string);
                        }
                        else
                        {
                            Global.OpenLink("IDS_ABOUTUS");
                        }
                    }
                    else
                    {
                        Global.LogFile(" ", 196, "About_RS_Click");
                        using (RegistryKey key1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\303"))
                        {
                            if (key1 != null)
                            {
                                Global.LogFile(" ", 201, "About_RS_Click");
                                object readinfo = key1.GetValue("CMP");
                                Global.LogFile(" ", 203, "About_RS_Click");
                                if (readinfo != null)
                                {
                                    System.Diagnostics.Process.Start(readinfo as string);
                                }
                                else
                                {
                                    Global.OpenLink("IDS_ABOUTUS");
                                }
                            }
                            else
                            {
                                Global.OpenLink("IDS_ABOUTUS");
                            }
                        }
                    }
                }
            }
            catch (Exception et)
            {
                Global.LogFile(et.Message, et.LineNumber(), "About_RS_Click");
                Global.OpenLink("IDS_ABOUTUS");
            }
        }

        /// <summary>
        /// The close and OK buttons both only close the window; neither sets a DialogResult.
        /// </summary>
        private void About_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void About_Ok_click(object sender, RoutedEventArgs e) 
        {
            this.Close();
        }

    }
}
