using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;

namespace DalvoVel
{
    /// <summary>
    /// Page shown when saving of the recovered data has completed.
    /// </summary>
    public partial class SavingCompletedPage : Page
    {
        #region Constructor and Finalizer
        /// <summary>
        /// SavingCompletedPage constructor.
        /// </summary>
        public SavingCompletedPage()
        {
            // Builds the named elements from the XAML; the click handlers are wired there, so no
            // field is usable before this call.
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// go back to the main page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Go_Back_Click(object sender, RoutedEventArgs e)
        {
            // Clears the destination so a later open-folder request starts from an empty path
            // rather than the previous save.
            Global.SavingPath = "";
            Global.bSaveTwo = false;
            // An open session keeps the button disabled; only a fresh scan re-enables opening a
            // saved session.
            if (!(Global.LoadRecoverySession)) // to enable Open session button if clicked on Go Back from Saving Completed Dialog
                Global.mainWindow.OpenRecoverySession.IsEnabled = true;
            // The results tree is shown again in place of the empty page; both visibilities are
            // set so only one is visible.
            Global.mainWindow.NoTreePage.Visibility = Visibility.Hidden;
            Global.mainWindow.TreePageFrame.Visibility = Visibility.Visible;
            // Dropping the global reference lets the completed page be collected by the forced
            // collection below.
            Global.SavingCompletedPageObj = null;
            // Collect, wait for finalizers, then collect again so objects released by finalizers
            // are also reclaimed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Handles the click event of the Contact Support button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void Contact_Support_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Global.LogFile(" ", 181, "Contact_Support_Click");
                // The 64-bit registry view is tried first; the WOW6432Node path under a
                // differently named product key is the fallback.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\303"))
                {
                    if (key != null)
                    {
                        Global.LogFile(" ", 186, "Contact_Support_Click");
                        Object o = key.GetValue("SUP");
                        Global.LogFile(" ", 188, "Contact_Support_Click");

                        if (o != null)
                        {
                            // The stored value is passed to Process.Start as is, so it may be a
                            // link or a program path.
                            Process.Start(o as String);
                        }
                        else
                        {
                            // With no stored value, the built-in support link is opened instead.
                            Global.OpenLink("IDS_SUPPORT");
                        }
                    }
                    else
                    {
                        Global.LogFile(" ", 196, "Contact_Support_Click");

                        using (RegistryKey Softkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\303"))
                        {

                            if (Softkey != null)
                            {
                                Global.LogFile(" ", 201, "Contact_Support_Click");
                                Object o = Softkey.GetValue("SUP");
                                Global.LogFile(" ", 203, "Contact_Support_Click");

                                if (o != null)
                                {
                                    Process.Start(o as String);
                                }
                                else
                                {
                                    Global.OpenLink("IDS_SUPPORT");
                                }
                            }
                            else
                            {
                                Global.OpenLink("IDS_SUPPORT");
                            }
                        }
                    }
                }
            }
            catch (Exception Excep)
            {
                Global.LogFile(Excep.Message, ExceptionHelper.LineNumber(Excep), "Contact_Support_Click");
                Global.OpenLink("IDS_SUPPORT");
            }
        }

        /// <summary>
        /// open the destination folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // With an empty path (no destination set, or already cleared) there is no folder to
            // open, and nothing is started.
            if (Global.SavingPath != "")
            {
                // The first two characters are taken as the drive, for example "E:" from
                // "E:\Recovered", so a removed drive is detected.
                if (!Directory.Exists(Global.SavingPath.Substring(0, 2))) //to chk if pendrive not available after saving .
                {
                    // The warning is shown only when the results tree page exists; otherwise the
                    // code falls through to Process.Start.
                    if (Global.TreePagexaml != null)
                    {
                        if (Global.BorderLogoDB != null)
                            Global.BorderLogoDB.Close();
                        if (Global.pleasewaitDialog != null)
                        {
                            // The wait dialog is closed and cleared so it cannot remain behind the
                            // modal warning.
                            Global.pleasewaitDialog.Close();
                            Global.pleasewaitDialog = null;
                        }
                        Global.BorderLogoDB = new DalvoVel.Dialogs.BorderLogo("Not_Accessible_Destination");
                        Global.BorderLogoDB.Owner = Global.mainWindow;
                        Global.BorderLogoDB.ShowDialog();
                        // Returning here keeps Process.Start from running on a path whose drive is
                        // gone.
                        return;
                    }
                }
                Process.Start(Global.SavingPath);     //to open the destination folder
            }
        }
    }
}
