// Stand-in for the licence engine, which is not part of this program: it cannot be downloaded or
// installed here, so every activation attempt is refused and the program stays unregistered.
using System;
using System.Windows;
using DalvoVel.Dialogs;

namespace DalvoVel
{
    /// <summary>
    /// Fronts the licence engine. This stand-in always refuses: the engine is never fetched or
    /// installed, and nothing here registers the program.
    /// </summary>
    public static class Activation
    {
        public static bool RoneDownloadStatus;
        public static bool RoneInstlStatus;

        /// <summary>
        /// The licence engine cannot be fetched here, so the download always fails.
        /// </summary>
        public static bool DownLoadRone()
        {
            Global.LogFile("licence engine not available", 0, "DownLoadRone");
            return false;
        }

        /// <summary>
        /// Shows the ActKey dialog (Buy Now, Activate) over the main window. Callers run it on worker
        /// threads, so the dialog is opened on the UI thread.
        /// </summary>
        public static void LaunchActKey(bool bActivated)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Global.bCheckedActkey = false;
                ActKey actKey = new ActKey();
                actKey.Owner = Global.mainWindow;
                actKey.ShowDialog();
            }));
        }
    }
}
