/*
 * Animates WPF views: a number counting in a TextBlock, vertical and horizontal movement, opacity,
 * width and height, each with circle easing over one or two seconds. The movement methods animate
 * TranslateTransform properties on the view's RenderTransform, so that transform must be a
 * TranslateTransform that can be animated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DirCleaner.utils
{
    public class ViewAnimationUtil
    {
        public void CountAnimation(long start,long end,TextBlock textBlock)
        {
            int times = 5000;
            // The step aims at about 50 ticks of 100 ms: 0 to 1000 gives 1000/5000*100 = 20, so 51
            // updates in about 5 s; a range under 50 steps by 1, and end below start shows
            // nothing.
            long step = Math.Max(1, (long)Math.Ceiling((double)(end - start) / times * 100));
            // The count runs on a pool thread and sets the text on the block's own thread, so it
            // shows from either thread; the last step stops at end.
            System.Threading.Tasks.Task.Run(() =>
            {
                long i = start;
                while (i < end + step)
                {
                    textBlock.Dispatcher.Invoke(() =>
                    {
                        textBlock.Text = Math.Min(i, end).ToString();
                    });
                    System.Threading.Thread.Sleep(100);
                    i += step;
                }
            });
        }

        /// <summary>
        /// Slides the view vertically from start to end, by default back to 0, easing out over one
        /// second.
        /// </summary>
        public void moveAnimation(ContentControl view,long start,long end = 0)
        {
            DoubleAnimation animation = new DoubleAnimation(start,end , TimeSpan.FromMilliseconds(1000));
            CircleEase easeOut = new CircleEase();
            easeOut.EasingMode = EasingMode.EaseOut;
            animation.EasingFunction = easeOut;
            view.RenderTransform.BeginAnimation(TranslateTransform.YProperty,animation);
        }

        public void alpha(ContentControl view, float start, float end)
        {
            DoubleAnimation alphaAnimation = new DoubleAnimation(start, end, TimeSpan.FromMilliseconds(1000));
            CircleEase easeIn = new CircleEase();
            easeIn.EasingMode = EasingMode.EaseIn;
            alphaAnimation.EasingFunction = easeIn;
            view.BeginAnimation(ContentControl.OpacityProperty,alphaAnimation);
        }

        public void moveXAnimation(ContentControl view, long start, long end)
        {
            DoubleAnimation animation = new DoubleAnimation(start, end, TimeSpan.FromMilliseconds(1000));
            CircleEase easeInOut = new CircleEase();
            easeInOut.EasingMode = EasingMode.EaseInOut;
            animation.EasingFunction = easeInOut;
            view.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        public void widthAnimation(ContentControl view, long start, long end)
        {
            DoubleAnimation animation = new DoubleAnimation(start, end, TimeSpan.FromMilliseconds(1000));
            CircleEase easeIn = new CircleEase();
            easeIn.EasingMode = EasingMode.EaseIn;
            animation.EasingFunction = easeIn;
            view.BeginAnimation(ContentControl.WidthProperty, animation);
        }
        public void heightAnimation(ContentControl view, long start, long end)
        {
            // Twice the others' duration: two seconds, easing out.
            DoubleAnimation animation = new DoubleAnimation(start, end, TimeSpan.FromMilliseconds(2000));
            CircleEase easeOut = new CircleEase();
            easeOut.EasingMode = EasingMode.EaseOut;
            animation.EasingFunction = easeOut;
            view.BeginAnimation(ContentControl.HeightProperty, animation);
        }
    }
}
