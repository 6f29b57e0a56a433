// Replaces ImageAnimationController of the WpfAnimatedGif library, which is not served here: only
// Pause, which stops the animation ImageBehavior.SetAnimatedSource started, on the frame it shows.
using System.Windows.Media.Animation;

namespace WpfAnimatedGif
{
    /// <summary>
    /// Controls one image's GIF animation.
    /// </summary>
    public class ImageAnimationController
    {
        private readonly AnimationClock clock;

        internal ImageAnimationController(AnimationClock clock)
        {
            this.clock = clock;
        }

        /// <summary>
        /// Stops the animation where it is; the current frame stays shown.
        /// </summary>
        public void Pause()
        {
            clock.Controller.Pause();
        }
    }
}
