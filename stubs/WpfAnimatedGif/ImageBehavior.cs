// Replaces ImageBehavior of the WpfAnimatedGif library, which is not served here: only
// SetAnimatedSource and GetAnimationController. SetAnimatedSource decodes the GIF's frames, lays
// each onto the GIF's logical screen as its disposal asks, and plays them on the Image in a loop
// with each frame's own delay. A single-frame or non-GIF source is shown as it is.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif
{
    /// <summary>
    /// Plays animated GIFs on an Image.
    /// </summary>
    public static class ImageBehavior
    {
        private static readonly DependencyProperty AnimationControllerProperty = DependencyProperty.RegisterAttached(
            "AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));

        /// <summary>
        /// Frame delay used when a frame gives none or 0, in milliseconds.
        /// </summary>
        private const int DefaultDelay = 100;

        /// <summary>
        /// Shows the source on the image, playing its frames when it is an animated GIF.
        /// </summary>
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            // An earlier animation on this image gives way to the new source.
            image.ApplyAnimationClock(Image.SourceProperty, null);
            image.ClearValue(AnimationControllerProperty);
            image.Source = source;

            BitmapDecoder decoder = GetDecoder(source as BitmapImage);
            if (!(decoder is GifBitmapDecoder) || decoder.Frames.Count < 2)
            {
                return;
            }

            int width = ScreenSize(decoder, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            int height = ScreenSize(decoder, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            Rect screen = new Rect(0, 0, width, height);
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
            TimeSpan time = TimeSpan.Zero;
            BitmapSource canvas = null;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                Rect area = new Rect(Query(metadata, "/imgdesc/Left", 0), Query(metadata, "/imgdesc/Top", 0),
                    frame.PixelWidth, frame.PixelHeight);
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    if (canvas != null)
                    {
                        context.DrawImage(canvas, screen);
                    }
                    context.DrawImage(frame, area);
                }
                BitmapSource composed = Render(visual, width, height);
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));

                int delay = Query(metadata, "/grctlext/Delay", 0) * 10;
                time += TimeSpan.FromMilliseconds(delay > 0 ? delay : DefaultDelay);

                // Disposal: 2 clears the frame's area for the next frame, 3 restores what was there
                // before it, anything else leaves the frame in place.
                switch (Query(metadata, "/grctlext/Disposal", 0))
                {
                    case 2:
                        DrawingVisual cleared = new DrawingVisual();
                        using (DrawingContext context = cleared.RenderOpen())
                        {
                            context.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude,
                                new RectangleGeometry(screen), new RectangleGeometry(area)));
                            context.DrawImage(composed, screen);
                            context.Pop();
                        }
                        canvas = Render(cleared, width, height);
                        break;
                    case 3:
                        break;
                    default:
                        canvas = composed;
                        break;
                }
            }
            animation.Duration = time;
            animation.RepeatBehavior = RepeatBehavior.Forever;

            AnimationClock clock = animation.CreateClock();
            image.SetValue(AnimationControllerProperty, new ImageAnimationController(clock));
            image.ApplyAnimationClock(Image.SourceProperty, clock);
            // A closed window's image stops, so its clock does not tick on.
            image.Unloaded += (sender, e) => clock.Controller.Stop();
        }

        /// <summary>
        /// The controller of the animation SetAnimatedSource started on the image, or null.
        /// </summary>
        public static ImageAnimationController GetAnimationController(Image image)
        {
            return (ImageAnimationController)image.GetValue(AnimationControllerProperty);
        }

        /// <summary>
        /// Decodes the bitmap's file or stream again, all frames this time.
        /// </summary>
        private static BitmapDecoder GetDecoder(BitmapImage bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            if (bitmap.UriSource != null)
            {
                return BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            if (bitmap.StreamSource != null && bitmap.StreamSource.CanSeek)
            {
                bitmap.StreamSource.Position = 0;
                return BitmapDecoder.Create(bitmap.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            return null;
        }

        /// <summary>
        /// A size of the GIF's logical screen, or the fallback when the file gives none.
        /// </summary>
        private static int ScreenSize(BitmapDecoder decoder, string query, int fallback)
        {
            int size = Query(decoder.Metadata, query, 0);
            return size > 0 ? size : fallback;
        }

        /// <summary>
        /// A number from the metadata, or the fallback when it is not there.
        /// </summary>
        private static int Query(BitmapMetadata metadata, string query, int fallback)
        {
            if (metadata == null || !metadata.ContainsQuery(query))
            {
                return fallback;
            }
            return Convert.ToInt32(metadata.GetQuery(query));
        }

        /// <summary>
        /// Renders the visual into a frozen bitmap of the logical screen's size.
        /// </summary>
        private static BitmapSource Render(DrawingVisual visual, int width, int height)
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
