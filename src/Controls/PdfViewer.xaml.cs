using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Docnet.Core;
using Docnet.Core.Models;

namespace DalvoVel.Controls
{
    /// <summary>
    ///     Interaction logic for PdfViewer.xaml: shows the pages of a PDF file one under another.
    /// </summary>
    public partial class PdfViewer : UserControl
    {
        private string pdfPath = "";

        public PdfViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting a path renders all its pages with Docnet, fitted into 850 x 1100 pixels; "" or a
        /// missing file clears the view. The file is closed again before the setter returns, so the
        /// caller can delete it. A file that cannot be rendered sets Global.bPDFError.
        /// </summary>
        public string PdfPath
        {
            get { return pdfPath; }
            set
            {
                pdfPath = value;
                Pages.ItemsSource = null;
                if (string.IsNullOrEmpty(value) || !File.Exists(value))
                {
                    return;
                }
                try
                {
                    var pages = new List<BitmapSource>();
                    using (var docReader = DocLib.Instance.GetDocReader(value, new PageDimensions(850, 1100)))
                    {
                        for (int i = 0; i < docReader.GetPageCount(); i++)
                        {
                            using (var pageReader = docReader.GetPageReader(i))
                            {
                                int width = pageReader.GetPageWidth();
                                int height = pageReader.GetPageHeight();
                                // The page comes as raw bytes in B-G-R-A order, four bytes a pixel.
                                byte[] bgra = pageReader.GetImage();
                                var page = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, bgra, width * 4);
                                page.Freeze();
                                pages.Add(page);
                            }
                        }
                    }
                    Pages.ItemsSource = pages;
                }
                catch (Exception ex)
                {
                    Global.bPDFError = true;
                    Global.LogFile(ex.Message, ExceptionHelper.LineNumber(ex), "PdfPath");
                }
            }
        }
    }
}
