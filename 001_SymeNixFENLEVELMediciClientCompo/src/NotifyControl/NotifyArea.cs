using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl
{
    /// <summary>
    /// Area delle notifiche: ogni messaggio compare in basso a destra e sparisce da solo dopo alcuni secondi.
    /// </summary>
    public class NotifyArea : StackPanel
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(NotifyArea), new PropertyMetadata(TimeSpan.FromSeconds(5)));

        public NotifyArea()
        {
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Per quanto tempo resta visibile un messaggio.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public void ShowMessage(string title, string message, NotifyMessage.IconTypes icon)
        {
            var notify = new NotifyMessage(title, message, icon);
            Children.Add(notify);

            var timer = new DispatcherTimer { Interval = Duration };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(400));
                fade.Completed += (fs, fe) => Children.Remove(notify);
                notify.BeginAnimation(OpacityProperty, fade);
            };
            timer.Start();
        }
    }
}
