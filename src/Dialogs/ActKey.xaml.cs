/*
 * Runs the activation dialog's two paths. Buy Now reads a purchase URL from a registry value under
 * HKLM, trying a second key path if the first is absent, and falls back to
 * Global.OpenLink("IDS_BUYURL") when no URL is found or anything throws. Activate reveals an
 * acceptance panel whose Accept button a checkbox toggles through the shared Global.bCheckedActkey
 * flag. Accept starts a worker thread for call(), which stores the download result, switches the
 * animation and text on the UI thread, then starts Install(). Install() pauses the animation and,
 * only when Activation's install and download statuses are both true, launches the next step and
 * closes the dialog.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for ActKey.xaml
    /// </summary>
    public partial class ActKey
    {

        #region Import from XAML

        public System.Drawing.Image DownloadingEngineImage;

        #endregion

        public ActKey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Open link Buynow
        /// </summary>
        private void BuyNow_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from the registry reads or from Process.Start lands in the catch
            // block, which still opens the fallback link.
            try
            {
                Global.LogFile(" ", 38, "BuyNow_Click");
                using (RegistryKey installedKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RennoVo Software\\DalvoVel Software [Windows]\\0"))
                {
                    if (installedKey != null)
                    {
                        Global.LogFile(" ", 43, "BuyNow_Click");
                        // GetValue returns null when the BUYURL value is missing, which sends
                        // control to the OpenLink fallback instead of Process.Start.
                        var InstalledVersion = installedKey.GetValue("BUYURL");
                        Global.LogFile(" ", 45, "BuyNow_Click");
                        if (InstalledVersion != null)
                            Process.Start(InstalledVersion as string);
                        else
                            Global.OpenLink("IDS_BUYURL");
                    }
                    else
                    {
                        Global.LogFile(" ", 53, "BuyNow_Click");
                        // Reached only when the first key does not exist; this path also differs
                        // from the first in its last-but-one key name.
                        using (RegistryKey InstalledKey1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\RennoVo Software\\DalvoVel Software\\0"))
                        {
                            if (InstalledKey1 != null)
                            {
                                Global.LogFile(" ", 58, "BuyNow_Click");
                                var InstalledVersion = InstalledKey1.GetValue("BUYURL");
                                Global.LogFile(" ", 60, "BuyNow_Click");
                                if (InstalledVersion != null)
                                    Process.Start(InstalledVersion as string);
                                else
                                    Global.OpenLink("IDS_BUYURL");
                            }
                            else
                            {
                                Global.OpenLink("IDS_BUYURL");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The handler logs the failure and then still opens the fallback link, so a click
                // ends in an attempt to show a purchase page.
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "BuyNow_Click");
                Global.OpenLink("IDS_BUYURL");
            }
        }

        /// <summary>
        /// Alowing to open activation and cancel buttons
        /// </summary>
        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the initial button row for the acceptance panel.
            ButtonStackPanel.Visibility = Visibility.Collapsed;
            AcceptStack.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cancelling activation page.
        /// </summary>
        private void CancelDownload_Click(object sender, RoutedEventArgs e)
        {
            // Both cancel handlers only close the window and start no background work.
            Close();
        }

        /// <summary>
        /// Cancelling the Actkey Page
        /// </summary>
        private void CancelActkey_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Allowing to Downloading Page for activation entering
        /// </summary>
        private void AcceptDownload_Click(object sender, RoutedEventArgs e)
        {
            // Hiding both earlier panels leaves only the progress panel visible while the download
            // runs.
            ButtonStackPanel.Visibility = Visibility.Collapsed;
            AcceptStack.Visibility = Visibility.Collapsed;
            DownloadingStack.Visibility = Visibility.Visible;
            // DownLoadRone runs on its own thread so the window stays responsive while it blocks.
            Thread downloading = new Thread(() => call());
            downloading.Start();
        }

        /// <summary>
        /// Downloading the Rone software in installed path.
        /// </summary>
        public void call()
        {
            // Runs on the worker thread; the result is stored in Activation.RoneDownloadStatus
            // because Install() reads it later to decide whether to continue.
            Activation.RoneDownloadStatus = Activation.DownLoadRone();
            // WPF elements may only be changed on the dispatcher thread, so the animation and text
            // changes are posted there.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //Passing configuring gif.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                // Unlike the checkbox images, this GIF is loaded from a file path built from
                // Global.imagePath.
                bitmap.UriSource = new System.Uri(Global.imagePath + "\\animations for configuring.gif");
                // OnLoad reads the whole image during EndInit, so the file is not kept open
                // afterwards.
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(this.DownloadingEngine, bitmap);

                //Changing text to configuring.
                InstallAct.Text = "Configuring RennoVo ONE secure license engine";
                // Started from inside the dispatcher callback, so it runs after the new animation
                // and text are set.
                Thread downloading = new Thread(() => Install());
                downloading.Start();  
            }));
        }

        /// <summary>
        /// Installing the Rone software in installed path.
        /// </summary>
        public void Install()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {                   
                // The controller can be null when no animation has been attached, hence the check
                // before pausing.
                var controller = WpfAnimatedGif.ImageBehavior.GetAnimationController(DownloadingEngine);
                if (controller != null)
                    controller.Pause();
                // If either status is false, the dialog stays open on the paused animation and
                // nothing more happens in this method.
                if (Activation.RoneInstlStatus && Activation.RoneDownloadStatus)
                {
                    // LaunchActKey runs on a separate thread, and Close() follows immediately
                    // without waiting for it.
                    Thread downloading = new Thread(() => Activation.LaunchActKey(false));
                    downloading.Start();
                    Close();
                }
            }));
        }

        /// <summary>
        /// Accepting check box clicking for Enable and disablling accept button.
        /// </summary>
        private void Check_Actkey_Click(object sender, RoutedEventArgs e)
        {
            // Parses the hex colour strings below into brushes.
            var bc = new BrushConverter();

            // The flag lives in Global, not in this dialog, and the hover handlers read it to
            // decide whether they may replace the image.
            if (!Global.bCheckedActkey)
            {
                Global.bCheckedActkey = true;
                //Change image to clicked.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri("pack://application:,,,/Images/checboxes 3.png");
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                Check_Actkey_Image.Source = bitmap;

                //Enabling the Accept button
                AcceptDownload.Background = (Brush)bc.ConvertFrom("#20bbf5");
                // Accept becomes clickable only after the box is checked.
                AcceptDownload.IsEnabled = true;
            }
            else
            {
                Global.bCheckedActkey = false;
                //Change image default image.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri("pack://application:,,,/Images/checboxes 2.png");
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                Check_Actkey_Image.Source = bitmap;

                //Disabking the Accept button
                AcceptDownload.Background = (Brush)bc.ConvertFrom("#cccccc");
                // Unchecking disables Accept again, so the download can't start without the box
                // checked.
                AcceptDownload.IsEnabled = false;
            }
        }

        /// <summary>
        /// while mouse entering image displayed in hover image.
        /// </summary>
        private void Check_Actkey_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover images apply only while unchecked, so hovering never replaces the checked
            // image.
            if (!Global.bCheckedActkey)
            {
                //Change image to entered.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri("pack://application:,,,/Images/checboxes 1.png");
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                Check_Actkey_Image.Source = bitmap;
            }
        }

        /// <summary>
        /// while mouse leaving image displayed in default image.
        /// </summary>
        private void Check_Actkey_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Restores the default image on leave, again only while unchecked.
            if (!Global.bCheckedActkey)
            {
                //Change image to default.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri("pack://application:,,,/Images/checboxes 2.png");
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                Check_Actkey_Image.Source = bitmap;
            }
        }
    }
}
