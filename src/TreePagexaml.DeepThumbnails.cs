/*
 * Fills in preview thumbnails for deep-scan results and provides small WPF helpers for tree
 * indentation, column sizing and string search. ThumbnailLoadDeep runs item by item: it hands each
 * file's address to Scan, reads back an unmanaged bitmap, decodes it, shrinks it to 127x88 when
 * large enough, then freezes it and stores it on the item. Global.LoadThumbnail acts as a stop
 * flag shared with other code, and Global.bThreadWaittoDone reports that the pass has ended.
 * GetDepth feeds LeftMarginMultiplierConverter so nested TreeViewItems get a growing left margin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Threading;
using System.Runtime.InteropServices;

namespace DalvoVel
{
    public partial class TreePagexaml : Page
    {
        /// <summary>
        /// FileCount must not exceed item.Count, since items are read by index up to FileCount.
        /// </summary>
        public void ThumbnailLoadDeep(List<ViewModelDeep> item,int FileCount)
        {
            Global.LoadThumbnail = true;
            try
            {
                for (int i = 0; i < FileCount; i++)
                {
                    // Only items whose ListIconTemp is still the very object IconManager returns
                    // for that name are processed, and files over 10485760 bytes (10 MiB) are
                    // skipped.
                    if (!ReferenceEquals(item[i].ListIconTemp, IconManager.GetLargeIcon(item[i].Name, false, false)) || item[i]._DeepScanNodes.ullSize > 10485760)
                        continue;
                    // Set true on entry, so clearing it elsewhere stops the loop before the next
                    // preview request.
                    if (!Global.LoadThumbnail)
                        break;
                    if (item[i].Name.Contains(".arw") || item[i].Name.ToLower().Contains(".tif") || item[i].Name.ToLower().Contains(".tiff"))
                        continue;
						Thread.Sleep(100);
						// The file is sent first so that GetThumbnail then has its bitmap to
						// return.
						Scan.SendFileForPreview(item[i].CurrentAddress);
						var _rawImage = new Scan.RawImage();
						Scan.GetThumbnail(ref _rawImage);
						ImageSource imagesource = null;
						// ullSize bytes are copied from pBitmap only when the reported buffer size
						// covers that many.
						if(_rawImage.nsize >= (uint)item[i]._DeepScanNodes.ullSize)
						{
							var bytescopiedalsounmanaged = new byte[item[i]._DeepScanNodes.ullSize];
							Marshal.Copy(_rawImage.pBitmap, bytescopiedalsounmanaged, 0, (int)item[i]._DeepScanNodes.ullSize);
							imagesource = (ByteToImage(bytescopiedalsounmanaged));
							byte[] temp = null;
							if (imagesource != null)
								if (imagesource.Height >= 88 && imagesource.Width >= 127) {
									temp = Scan.MakeThumbnail(bytescopiedalsounmanaged, 127, 88);
									imagesource = null;
									imagesource = (ByteToImage(temp));
								}
							if (imagesource != null)
							{
								// Freezing lets the image created on this worker thread be used by
								// the UI thread.
								imagesource.Freeze();
								item[i].ListIconTemp = imagesource;
							}
						}
			}
            Global.bThreadWaittoDone = true;
            }		
			catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Global.bThreadWaittoDone = true;
                Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "forthread_Previewer");
            }
        }
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            try
            {
                // TransformToAncestor throws when scrollViewer is not an ancestor, which the catch
                // turns into false.
                var transform = child.TransformToAncestor(scrollViewer);
                var childRect = transform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                var controlRect = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                return controlRect.IntersectsWith(childRect);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
	public static class TreeViewItemExtensions
	{
		/// <summary>
		/// Counts TreeViewItem ancestors recursively: a root item gives 0, its child 1, a
		/// grandchild 2.
		/// </summary>
		public static int GetDepth(this TreeViewItem item)
		{
			TreeViewItem parent;
			while ((parent = GetParent(item)) != null)
				return GetDepth(parent) + 1;
			return 0;
		}

		private static TreeViewItem GetParent(TreeViewItem item)
		{
			var parent = VisualTreeHelper.GetParent(item);
			// Climbs through template elements until a TreeViewItem or the TreeView itself;
			// reaching the TreeView yields null.
			while (!(parent is TreeViewItem || parent is System.Windows.Controls.TreeView))
				parent = VisualTreeHelper.GetParent(parent);
			return parent as TreeViewItem;
		}
	}
	public class LeftMarginMultiplierConverter : IValueConverter
	{

		public double Length { get; set; }
		/// <summary>
		/// Margin grows by Length per level, e.g. Length 19 at depth 2 gives a left margin of 38.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var item = value as TreeViewItem;
			if (item == null)
				return new Thickness(0);
			else
				return new Thickness(Length * item.GetDepth(), 0, 0, 0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
    public static class Extensions
    {
        public static bool CaseInsensitiveContains(this string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // With the default comparison, case is ignored under current culture.
            return text.IndexOf(value, stringComparison) >= 0;
        }
    }

    public class StarWidthConverter : IValueConverter
    {
        /// <summary>
        /// Subtracts every fixed column width (NaN auto-width columns are ignored) and 5 more, e.g.
        /// width 500 with columns 100 and 150 returns 245.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var listView = value as ListView;
            var listViewWidth = listView.Width;
            var gridView = listView.View as GridView;
            for (int i = 0; i < gridView.Columns.Count; i++)
            {
                if (!Double.IsNaN(gridView.Columns[i].Width))
                    listViewWidth -= gridView.Columns[i].Width;
            }
            return (listViewWidth - 5);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
