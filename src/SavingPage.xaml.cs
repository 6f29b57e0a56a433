using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace DalvoVel
{
    /// <summary>
    /// Page showing the progress of saving the recovered data.
    /// </summary>
    public partial class SavingPage : Page
    {

        #region Constructor and Finalizer
        /// <summary>
        /// SavingPage constructor.
        /// </summary>
        public SavingPage()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// cal saving cancel opearations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SavingCancel_Click(object sender, RoutedEventArgs e)
        {
            //Ask for confirmation before cancelling the saving
            if (Global.bSaveStop)
            {
                // While saving can be stopped, a modal dialog asks first; its answer is read from
                // Global.bMessageresult after ShowDialog returns.
                Global.BorderLogoDB = new DalvoVel.Dialogs.BorderLogo("Abort_Saving");
                Global.BorderLogoDB.Owner = Global.mainWindow;
                Global.BorderLogoDB.ShowDialog();
            }
            else
            {
                // With nothing to confirm, cancellation is treated as already agreed.
                Global.bMessageresult = true;
            }

            if (Global.bMessageresult)
            {
                // The tree page reads this flag to stop the saving work.
                Global.TreePagexaml.b_SavingCancel = true;
                //return back to main page if saving dialog moved while in preproceesing
                if (Global.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && !Global.bSaveDialogRunning)
                {
                    Global.mainWindow.TreePageFrame.Visibility = Visibility.Hidden;
                    Global.mainWindow.NoTreePage.Visibility = Visibility.Visible;

                }
                else
                {
                    if (Global.BorderLogoDB != null)
                    {
                        Global.BorderLogoDB.Close();
                    }
                    //Show saving completed dialog if saving canceled
                    Thread RestoreThread = new Thread(() => Global.TreePagexaml.CallSaveCompletedDB());

                    RestoreThread.Start();
                }

                //Show saving completed if clicked cancel after saving some files
                if ((Global.TreePagexaml.ScanAborted.Visibility == Visibility.Visible && !Global.bSaveDialogRunning) || Global.LoadRecoverySession)
                {
                    Global.TreePagexaml.savingsucessfull();
                }

                // The saving view is reset for every confirmed cancel, whichever branch ran above.
                Global.TreePagexaml.resetSavingView();
            }
            else
            {
                // Saving resumes only when the scan was not aborted; otherwise nothing is
                // restarted.
                if (Global.TreePagexaml.ScanAborted.Visibility != Visibility.Visible)
                {
                    if (Global.BorderLogoDB != null)
                    {
                        Global.BorderLogoDB.Close();
                    }
                    //Continue saving if cancel was not confirmed
                    Thread ContinueSaveThread = new Thread(() => Global.TreePagexaml.CallSaveDB());

                    ContinueSaveThread.Start();
                }
            }
        }
    }
}
