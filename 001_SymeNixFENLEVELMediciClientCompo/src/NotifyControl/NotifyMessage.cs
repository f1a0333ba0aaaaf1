using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl
{
    /// <summary>
    /// Notifica (toast) con icona, titolo e messaggio, mostrata da NotifyArea.
    /// </summary>
    public class NotifyMessage : Border
    {
        public enum IconTypes
        {
            Information,
            Warning,
            Error
        }

        public NotifyMessage(string title, string message, IconTypes icon)
        {
            Title = title;
            Message = message;
            IconType = icon;

            Margin = new Thickness(4);
            Padding = new Thickness(8);
            CornerRadius = new CornerRadius(4);
            Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xEE, 0x33, 0x33, 0x33));
            MaxWidth = 360;

            var text = new StackPanel();
            text.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Foreground = System.Windows.Media.Brushes.White, TextWrapping = TextWrapping.Wrap });
            text.Children.Add(new TextBlock { Text = message, Foreground = System.Windows.Media.Brushes.White, TextWrapping = TextWrapping.Wrap });
            var image = new System.Windows.Controls.Image { Width = 24, Height = 24, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Top, Source = IconUtilities.ToImageSource(SystemIcon(icon)) };
            var row = new DockPanel();
            DockPanel.SetDock(image, Dock.Left);
            row.Children.Add(image);
            row.Children.Add(text);
            Child = row;
        }

        public string Title { get; }

        public string Message { get; }

        public IconTypes IconType { get; }

        private static Icon SystemIcon(IconTypes icon)
        {
            switch (icon)
            {
                case IconTypes.Warning: return SystemIcons.Warning;
                case IconTypes.Error: return SystemIcons.Error;
                default: return SystemIcons.Information;
            }
        }
    }
}
