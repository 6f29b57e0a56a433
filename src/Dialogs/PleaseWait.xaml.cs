/*
 * Displays a wait window whose animated GIF and caption are chosen by a key string passed to the
 * constructor. The constructor records that key in the shared Global.szMessage, loads a GIF from
 * the folder named by Global.imagePath, hands it to WpfAnimatedGif for playback, and fills in
 * either the single caption line or the two-line caption pair. A caller holding the window can
 * later freeze the animation with stopAnimate. While the window has focus, a preview key handler
 * swallows Alt and Ctrl key presses before they reach its controls.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;
using System.Windows.Input;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for PleaseWait.xaml
    /// </summary>
    public partial class PleaseWait : Window
    {

        /// <summary>
        /// The message is matched exactly and case-sensitively against the case labels, so null or
        /// any unlisted value such as "loading" falls through to the default branch.
        /// </summary>
        public PleaseWait(string message)
        {
            InitializeComponent();
            // Stored before the switch, so the shared key is already set even if loading the image
            // below throws.
            Global.szMessage = message;

            switch (message)
            {
                case "Loading":
                    var imageLoading = new BitmapImage();
                    imageLoading.BeginInit();
                    // Global.imagePath must produce an absolute path, because the Uri constructor
                    // rejects a relative string with a UriFormatException; the backslash separator
                    // assumes a Windows-style path.
                    imageLoading.UriSource = new System.Uri(Global.imagePath + "\\1-Loading-please-wait.gif");
                    // OnLoad decodes the whole file during EndInit, so the bitmap does not keep
                    // the GIF file open afterwards.
                    imageLoading.CacheOption = BitmapCacheOption.OnLoad;
                    imageLoading.EndInit();
                    // The frames are played through WpfAnimatedGif on the PleaseWaitGiff image;
                    // setting the image's Source directly would show only a still frame.
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageLoading);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Loading, please wait...";
                    // The two-line caption pair is hidden so that only the single GifText line
                    // shows.
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;
                // Same GIF and layout as the "Loading" branch; only the caption text differs.
                case "SRS_Loading":
                    var SRS_Loading = new BitmapImage();
                    SRS_Loading.BeginInit();
                    SRS_Loading.UriSource = new System.Uri(Global.imagePath + "\\1-Loading-please-wait.gif");
                    SRS_Loading.CacheOption = BitmapCacheOption.OnLoad;
                    SRS_Loading.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, SRS_Loading);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Saving scan session, please wait...";
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;
                case "Reload_drives":
                    var imageReload_drives = new BitmapImage();
                    imageReload_drives.BeginInit();
                    imageReload_drives.UriSource = new System.Uri(Global.imagePath + "\\3-Refreshing-drives-please-wait.gif");
                    imageReload_drives.CacheOption = BitmapCacheOption.OnLoad;
                    imageReload_drives.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageReload_drives);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Refreshing drives, please wait...";
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;
                case "Return_Home":
                    var imageReturn_Home = new BitmapImage();
                    imageReturn_Home.BeginInit();
                    imageReturn_Home.UriSource = new System.Uri(Global.imagePath + "\\4-Returning-to-home-please-wait.gif");
                    imageReturn_Home.CacheOption = BitmapCacheOption.OnLoad;
                    imageReturn_Home.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageReturn_Home);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Returning to home, please wait...";
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;
                case "Scan_Completed":
                    var imageScan_Completed = new BitmapImage();
                    imageScan_Completed.BeginInit();
                    imageScan_Completed.UriSource = new System.Uri(Global.imagePath + "\\2-Organizing-the-found-files-please-wait.gif");
                    imageScan_Completed.CacheOption = BitmapCacheOption.OnLoad;
                    imageScan_Completed.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageScan_Completed);
                    // In this branch the single line is hidden and the pair carries the text;
                    // their Visibility is not set here, so they show only if the markup leaves
                    // them visible.
                    GifText.Visibility = Visibility.Collapsed;
                    GifText_Content1.Text = "Scan completed";
                    GifText_Content2.Text = "Organizing the found files, please wait...";
                    break;
                // Identical to the Scan_Completed branch except for the first caption line.
                case "Scan_Aborted":
                    var imageScan_Aborted = new BitmapImage();
                    imageScan_Aborted.BeginInit();
                    imageScan_Aborted.UriSource = new System.Uri(Global.imagePath + "\\2-Organizing-the-found-files-please-wait.gif");
                    imageScan_Aborted.CacheOption = BitmapCacheOption.OnLoad;
                    imageScan_Aborted.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageScan_Aborted);
                    GifText.Visibility = Visibility.Collapsed;
                    GifText_Content1.Text = "Scan aborted";
                    GifText_Content2.Text = "Organizing the found files, please wait...";
                    break;
                case "Loading_Recovery_Session":
                    var imageLoading_Recovery_Session = new BitmapImage();
                    imageLoading_Recovery_Session.BeginInit();
                    imageLoading_Recovery_Session.UriSource = new System.Uri(Global.imagePath + "\\1-Loading-please-wait.gif");
                    imageLoading_Recovery_Session.CacheOption = BitmapCacheOption.OnLoad;
                    imageLoading_Recovery_Session.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, imageLoading_Recovery_Session);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Loading recovery session, please wait...";
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;

                // Mirrors the "Loading" branch, so an unknown or null key still yields a usable
                // wait screen.
                default:
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new System.Uri(Global.imagePath + "\\1-Loading-please-wait.gif");
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    ImageBehavior.SetAnimatedSource(PleaseWaitGiff, image);
                    GifText.Visibility = Visibility.Visible;
                    GifText.Text = "Loading, please wait...";
                    GifText_Content1.Visibility = Visibility.Collapsed;
                    GifText_Content2.Visibility = Visibility.Collapsed;
                    break;

            }

            Activate();
        }

        /// <summary>
        /// Pauses rather than stops, so the current frame stays on screen and the window stays
        /// open.
        /// </summary>
        public void stopAnimate()
        {
            ImageAnimationController controller = ImageBehavior.GetAnimationController(PleaseWaitGiff);
            // The controller can be null when no animation has been set up yet; the check makes
            // the call do nothing in that case.
            if (controller != null) controller.Pause();
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handles System, both Alt keys and both Ctrl keys. For LeftCtrl, the last inequality
            // is false, so the negated conjunction is true. For RightCtrl, all four inequalities
            // hold and the negation is false, but the second test matches. For Enter, both sides
            // are false, so the key passes through.
            if (!((e.Key != Key.System) && (e.Key != Key.RightAlt) && (e.Key != Key.LeftAlt) && (e.Key != Key.LeftCtrl)) || (e.Key == Key.RightCtrl))
                e.Handled = true;
        }
    }
}
