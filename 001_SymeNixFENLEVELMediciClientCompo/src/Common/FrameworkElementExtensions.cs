/*
 * Provides extension methods for WPF elements: opacity fades and X/Y slides built on
 * DoubleAnimation, dispatcher execution that shows any exception in an error message box, and
 * rendering of an element to a System.Drawing image through PNG encoding. The fade and slide
 * shortcuts call FadeFromTo or SlideFromToY with fixed flags. Those two methods can also run a
 * keyframe animation on Visibility, so the element collapses at the moment the motion ends. The
 * animation methods return the same element, so calls can be chained.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Animates Opacity over the given duration. With loopAnimation the clock repeats forever
        /// and never completes, so onCompleteAction is not run. The optional Visibility animation
        /// is separate from the opacity animation and is not looped.
        /// </summary>
        public static UIElement FadeFromTo(this UIElement uiElement, double fromOpacity, double toOpacity,
            int durationInMilliseconds, bool loopAnimation, bool showOnStart, bool collapseOnFinish,
            Action onCompleteAction = null)
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(durationInMilliseconds);
            DoubleAnimation da = new DoubleAnimation(fromOpacity, toOpacity, new Duration(duration));
            if (loopAnimation)
            {
                da.RepeatBehavior = RepeatBehavior.Forever;
            }
            da.Completed += (sender, e) =>
                {
                    if (onCompleteAction != null)
                    {
                        onCompleteAction();
                    }
                };
            if (showOnStart)
            {
                // Removes any running Visibility animation, such as the collapse left by an
                // earlier FadeOut. An animated value takes precedence over a local value, so
                // without this step the Visible assignment below would have no visible effect.
                uiElement.ApplyAnimationClock(UIElement.VisibilityProperty, null);
                uiElement.Visibility = Visibility.Visible;
            }
            if (collapseOnFinish)
            {
                // Sets Collapsed with one discrete keyframe at exactly the end of the duration.
                // The default HoldEnd fill keeps Collapsed in force until another call clears it
                // with showOnStart. For example, FadeOut(300) moves opacity from 1 to 0 over 300
                // ms and collapses the element at 300 ms.
                ObjectAnimationUsingKeyFrames visiblityKeyFrame = new ObjectAnimationUsingKeyFrames()
                    {
                        Duration = new Duration(duration)
                    };
                visiblityKeyFrame.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(duration)));
                uiElement.BeginAnimation(UIElement.VisibilityProperty, visiblityKeyFrame);
            }

            // BeginAnimation replaces any opacity animation already running. A fade-in started
            // during a fade-out therefore takes over from it.
            uiElement.BeginAnimation(UIElement.OpacityProperty, da);
            return uiElement;
        }

        /// <summary>
        /// Never loops and never collapses. Visibility is forced only when showOnStart is true.
        /// </summary>
        public static UIElement FadeIn(this UIElement uiElement, double fromOpacity, double toOpacity,
            int durationInMilliseconds, bool showOnStart, Action onCompleteAction = null)
        {
            return uiElement.FadeFromTo(fromOpacity, toOpacity, durationInMilliseconds, false, showOnStart, false, onCompleteAction);
        }

        /// <summary>
        /// Fades from fully transparent to opaque and makes the element Visible first, which undoes
        /// a previous collapse.
        /// </summary>
        public static UIElement FadeIn(this UIElement uiElement, int durationInMilliseconds, Action onCompleteAction = null)
        {
            return uiElement.FadeFromTo(0, 1, durationInMilliseconds, false, true, false, onCompleteAction);
        }

        /// <summary>
        /// Never loops and never forces visibility. Collapsing at the end is left to the caller.
        /// </summary>
        public static UIElement FadeOut(this UIElement uiElement, double fromOpacity, double toOpacity,
            int durationInMilliseconds, bool collapseOnFinish, Action onCompleteAction = null)
        {
            return uiElement.FadeFromTo(fromOpacity, toOpacity, durationInMilliseconds, false, false, collapseOnFinish,
                                        onCompleteAction);
        }

        /// <summary>
        /// Fades from opaque to transparent and collapses the element at the end.
        /// </summary>
        public static UIElement FadeOut(this UIElement uiElement, int durationInMilliseconds, Action onCompleteAction = null)
        {
            return uiElement.FadeFromTo(1, 0, durationInMilliseconds, false, false, true, onCompleteAction);
        }

        /// <summary>
        /// Installs a new TranslateTransform as the RenderTransform and replaces whatever transform
        /// the element had. The transform's X is animated, not the element's layout position.
        /// </summary>
        public static UIElement SlideFromToX(this UIElement uiElement, double fromOffset, double toOffset,
            int durationInMilliseconds, bool loopAnimation, bool showOnStart, bool collapseOnFinish,
            Action onCompleteAction = null)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            // Places the element at the start offset before the animation clock begins.
            translateTransform.X = fromOffset;
            uiElement.RenderTransform = translateTransform;

            TimeSpan duration = TimeSpan.FromMilliseconds(durationInMilliseconds);
            DoubleAnimation da = new DoubleAnimation(fromOffset, toOffset, new Duration(duration));
            if (loopAnimation)
            {
                da.RepeatBehavior = RepeatBehavior.Forever;
            }
            // Clearing RenderTransform on completion drops the final offset, so the element always
            // ends at its layout position. A slide from -100 to 0 ends in the same place. A slide
            // from 0 to 100 snaps back when it finishes.
            da.Completed += (sender, e) =>
                {
                    uiElement.RenderTransform = null;
                    if (onCompleteAction != null)
                    {
                        onCompleteAction();
                    }
                };
            if (showOnStart)
            {
                uiElement.ApplyAnimationClock(UIElement.VisibilityProperty, null);
                uiElement.Visibility = Visibility.Visible;
            }
            if (collapseOnFinish)
            {
                ObjectAnimationUsingKeyFrames visiblityKeyFrame = new ObjectAnimationUsingKeyFrames()
                {
                    Duration = new Duration(duration)
                };
                visiblityKeyFrame.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(duration)));
                uiElement.BeginAnimation(UIElement.VisibilityProperty, visiblityKeyFrame);
            }
            translateTransform.BeginAnimation(TranslateTransform.XProperty, da);
            return uiElement;
        }

        /// <summary>
        /// Same sequence as SlideFromToX, but along Y.
        /// </summary>
        public static UIElement SlideFromToY(this UIElement uiElement, double fromOffset, double toOffset,
            int durationInMilliseconds, bool loopAnimation, bool showOnStart, bool collapseOnFinish,
            Action onCompleteAction = null)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            translateTransform.Y = fromOffset;
            uiElement.RenderTransform = translateTransform;

            TimeSpan duration = TimeSpan.FromMilliseconds(durationInMilliseconds);
            DoubleAnimation da = new DoubleAnimation(fromOffset, toOffset, new Duration(duration));
            if (loopAnimation)
            {
                da.RepeatBehavior = RepeatBehavior.Forever;
            }
            da.Completed += (sender, e) =>
            {
                uiElement.RenderTransform = null;
                if (onCompleteAction != null)
                {
                    onCompleteAction();
                }
            };
            if (showOnStart)
            {
                uiElement.ApplyAnimationClock(UIElement.VisibilityProperty, null);
                uiElement.Visibility = Visibility.Visible;
            }
            if (collapseOnFinish)
            {
                ObjectAnimationUsingKeyFrames visiblityKeyFrame = new ObjectAnimationUsingKeyFrames()
                {
                    Duration = new Duration(duration)
                };
                visiblityKeyFrame.KeyFrames.Add(new DiscreteObjectKeyFrame(Visibility.Collapsed, KeyTime.FromTimeSpan(duration)));
                uiElement.BeginAnimation(UIElement.VisibilityProperty, visiblityKeyFrame);
            }
            translateTransform.BeginAnimation(TranslateTransform.YProperty, da);
            return uiElement;
        }

        /// <summary>
        /// Moves the element from 100 units above its place down to its layout position. It does
        /// not change Visibility, so the element must already be visible.
        /// </summary>
        public static UIElement SlideIn(this UIElement uiElement, int durationInMilliseconds, Action onCompleteAction = null)
        {
            return uiElement.SlideFromToY(-1 * 100, 0, durationInMilliseconds, false, false, false, onCompleteAction);
        }

        /// <summary>
        /// Moves the element 100 units up. When the animation completes, the transform is removed
        /// and the element returns to its place, because this shortcut neither collapses it nor
        /// hides it. Any hiding is left to the callback.
        /// </summary>
        public static UIElement SlideOut(this UIElement uiElement, int durationInMilliseconds, Action onCompleteAction = null)
        {
            return uiElement.SlideFromToY(0, -1 * 100, durationInMilliseconds, false, false, false, onCompleteAction);
        }

        /// <summary>
        /// The action always runs on the element's dispatcher thread, at the given priority. With
        /// useWorker, a BackgroundWorker thread makes the blocking Dispatcher.Invoke call, so the
        /// caller returns at once. Without it, the calling thread itself blocks in Invoke until the
        /// action has run. ThrownException is shown as it is. Any other exception is wrapped with
        /// its message and passed as the inner exception.
        /// </summary>
        public static void RunAsync(this UIElement uiElement, Action action, DispatcherPriority priority = DispatcherPriority.Background, bool useWorker = true)
        {
            if (useWorker)
            {
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (ss, ee) =>
                    {
                        try
                        {
                            // This inner try catches failures of the action on the dispatcher
                            // thread. The outer catch only sees failures of the Invoke call
                            // itself.
                            uiElement.Dispatcher.Invoke(priority, (Action)(() =>
                                {
                                    try
                                    {
                                        action.Invoke();
                                    }
                                    catch (ThrownException ex)
                                    {
                                        MessageBoxEx.ShowError(ex);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                                    }
                                }));
                        }
                        catch (ThrownException ex)
                        {
                            MessageBoxEx.ShowError(ex);
                        }
                        catch (Exception ex)
                        {
                            MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                        }
                    };
                // Starts the worker thread. Completion is not observed, and no result is returned.
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                // Same two-level error handling as the worker branch, run directly on the calling
                // thread.
                try
                {
                    uiElement.Dispatcher.Invoke(priority, (Action)(() =>
                        {
                            try
                            {
                                action.Invoke();
                            }
                            catch (ThrownException ex)
                            {
                                MessageBoxEx.ShowError(ex);
                            }
                            catch (Exception ex)
                            {
                                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                            }
                        }));
                }
                catch (ThrownException ex)
                {
                    MessageBoxEx.ShowError(ex);
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                }
            }
        }

        /// <summary>
        /// If no size is given, the element's current ActualWidth and ActualHeight are used.
        /// Fractional sizes are truncated to whole pixels at 96 DPI, so 120.7 × 40.2 gives a 120 ×
        /// 40 bitmap.
        /// </summary>
        public static Image ToImage(this FrameworkElement element, System.Windows.Size? size = null)
        {
            if (!size.HasValue)
            {
                size = new System.Windows.Size(element.ActualWidth, element.ActualHeight);
            }
            // Re-measures the element and arranges it at origin (0,0) at the chosen size, so its
            // content lines up with the top-left corner of the bitmap.
            element.Measure(size.Value);
            element.Arrange(new Rect(size.Value));
            element.UpdateLayout();

            RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
                (int)size.Value.Width, (int)size.Value.Height, 96d, 96d, PixelFormats.Pbgra32);

            renderBitmap.Render(element);

            // PngBitmapEncoder converts RenderTargetBitmap to Bitmap
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            // PNG encoding is the bridge between the WPF bitmap and the GDI+ Image type.
            encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                // Save leaves the stream position at the end, so the stream must be rewound before
                // Image.FromStream can read it.
                stream.Seek(0, SeekOrigin.Begin);
                return Image.FromStream(stream);
            }
        }
    }
}
