/*
 * A borderless WPF window base that draws its own caption bar with minimize, restore, maximize and
 * close buttons, and registers itself with a shared WindowsContainer while open. The constructor
 * applies the application style and builds the caption controls. OnLoaded then sizes them and,
 * when the Aero call reports no glass, wraps the content in painted borders with a resizing
 * adorner. WindowState and button-state setters route through SetWindowState and
 * OnWindowButtonStateChange, while StateChanged swaps the restore and maximize buttons. Escape and
 * the close button only raise OnEscCommand, and ShowDialog and Close pair the container add and
 * remove.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public class BaseStandardWindow : Window
    {
        /// <summary>
        /// Set in OnLoaded from the Aero initialisation result; when false the window carries its
        /// own borders and resizing adorner, which StandardWindow_StateChanged shows or hides.
        /// </summary>
        private bool _aeroEnabled;                                                                          //VISTA AERO GLASS ENABLE/DISABLE
        protected WindowEx.WindowButtonState _minimizeButtonState;                                          //MIMIM BUTTON WIDTH STATE
        protected WindowEx.WindowButtonState _maximizeButtonState;                                          //MAXIMIZE BUTTON WITH STATE
        protected WindowEx.WindowButtonState _closeButtonState;                                             //CLOSE BUTTON WIDTH STATE
        protected Button _minimizeButton;                                                                   //BUTTON MINIMIZE
        protected Button _restoreButton;                                                                    //BUTTON RESTORE
        protected Button _maximizeButton;                                                                   //BUTTON MAXIMIZE
        protected Button _closeButton;                                                                      //BUTTON CLOSE
        private Border _captionControl;                                                                     //CAPTION/TITLE CONTROL
        private Border _windowBorderBorder;                                                                 //BORDER CONTROL

        /// <summary>
        /// TickCount of the previous left click on the caption, used by OnCaptionBarClick to detect
        /// a double click.
        /// </summary>
        private int _lastMouseCaptionClick;                                                                 //MOUSE CLICK EVENT
        /// <summary>
        /// Created only when Aero is not enabled, so it stays null otherwise;
        /// StandardWindow_StateChanged touches it only under that same condition.
        /// </summary>
        private WindowEx.WindowResizingAdorner _resizingAdorner;                                            //RESIZE WINDOW FRAME

        /// <summary>
        /// Read in OnLoaded to size the caption border and passed to the Aero setup, so changes
        /// after Loaded have no effect there.
        /// </summary>
        public int CaptionHeight { get; set; }

        public WindowEx.WindowButtonState MinimizeButtonState
        {
            get { return _minimizeButtonState; }
            // The setter applies the state to the button at once; the buttons exist from the
            // constructor onward.
            set { _minimizeButtonState = value; OnWindowButtonStateChange(value, _minimizeButton); }
        }

        public WindowEx.WindowButtonState MaximizeButtonState
        {
            get { return _maximizeButtonState; }
            // One state drives both the restore and maximize buttons; with None,
            // StandardWindow_StateChanged also stops re-showing either of them.
            set { _maximizeButtonState = value; OnWindowButtonStateChange(value, _restoreButton); OnWindowButtonStateChange(value, _maximizeButton); }
        }

        public WindowEx.WindowButtonState CloseButtonState
        {
            get { return _closeButtonState; }
            set { _closeButtonState = value; OnWindowButtonStateChange(value, _closeButton); }
        }

        /// <summary>
        /// Specifica se il contenuto può andare sotto il bordo della finestra
        /// </summary>
        public bool ContentExtend { get; set; }

        /// <summary>
        /// Gets or Sets the <see cref="Content"/> property.
        /// <summary>
        /// <value>The object determines
        /// the <see cref="Content"/> of the <see cref="StandardWindow"/>.</value>
        public object Content
        {
            // This property hides Window.Content: access through a BaseStandardWindow reference
            // uses this separate dependency property, while base.Content remains the window's real
            // content that OnLoaded rewraps. It is registered in the static constructor only
            // outside design mode and when an entry assembly exists.
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty;

        private static void ContentChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Gets or Sets the <see cref="Background"/> property.
        /// <summary>
        /// <value>The Brush determines
        /// the <see cref="Background"/> of the <see cref="StandardWindow"/>.</value>
        public Brush Background
        {
            // Hides Window.Background the same way; InitializeContentControls sets base.Background
            // to transparent, which is separate from this value.
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public static readonly DependencyProperty BackgroundProperty;

        private static void BackgroundChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
        }

        public bool MaximizeOverTaskbar
        {
            get { return (bool)GetValue(MaximizeOverTaskbarProperty); }
            set { SetValue(MaximizeOverTaskbarProperty, value); }
        }

        /// <summary>
        /// Defaults to true, under which no hook is installed; the callback only adds or removes
        /// the SourceInitialized handler.
        /// </summary>
        public static readonly DependencyProperty MaximizeOverTaskbarProperty =
            DependencyProperty.Register("MaximizeOverTaskbar",
                                        typeof(bool),
                                        typeof(BaseStandardWindow),
                                        new PropertyMetadata(true, MaximizeOverTaskbarChangedCallback));

        /// <summary>
        /// SourceInitialized is raised once when the window handle is created, so switching this
        /// value afterwards does not add or remove the message hook on an existing window.
        /// </summary>
        private static void MaximizeOverTaskbarChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var window = (BaseStandardWindow)property;

            if ((bool)args.NewValue)
                window.SourceInitialized -= window.OnSourceInitialized;
            else
                window.SourceInitialized += window.OnSourceInitialized;
        }

        // overwrite GetSystemMetrics(WorkingArea) which doesn't work correct
        // in multi-screen environment
        public virtual WindowState WindowState
        {
            // Declared without override, so it hides Window.WindowState: assignments through a
            // BaseStandardWindow reference go through SetWindowState, but code holding a plain
            // Window reference sets the base property directly.
            get { return base.WindowState; }
            set { SetWindowState(value); }
        }

        /// <summary>
        /// Bound in the constructor so that pressing Escape with no modifier raises OnEscCommand;
        /// the window is not closed unless a subscriber does so.
        /// </summary>
        private static readonly RoutedUICommand EscUICommand = new RoutedUICommand("EscCommand", "EscCommand", typeof(BaseStandardWindow), new InputGestureCollection() { new KeyGesture(Key.Escape, ModifierKeys.None, "Close") });
        public event RoutedEventHandler OnEscCommand;

        /// <summary>
        /// Hides Window.Owner and holds the shared container this window registered with in
        /// ShowDialog; the real WPF owner is set through base.Owner.
        /// </summary>
        public WindowsContainer Owner { get; private set; }

        #region DependencyProperties

        public static readonly DependencyProperty HeaderProperty =
          DependencyProperty.Register("Header", typeof(Object),
          typeof(BaseStandardWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the object to be display inside the caption bar.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty CaptionControlProperty =
          DependencyProperty.Register("CaptionControl", typeof(Object),
          typeof(BaseStandardWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the object to be display inside the bottom bar.
        /// </summary>
        public object CaptionControl
        {
            get { return GetValue(CaptionControlProperty); }
            set { SetValue(CaptionControlProperty, value); }
        }

        public static readonly DependencyProperty FooterProperty =
          DependencyProperty.Register("Footer", typeof(Object),
          typeof(BaseStandardWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the object to be display inside the bottom bar.
        /// </summary>
        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public static readonly DependencyProperty CanMoveProperty =
            DependencyProperty.Register("CanMove", typeof(bool), typeof(BaseStandardWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty CanResizeProperty =
            DependencyProperty.Register("CanResize", typeof(bool), typeof(BaseStandardWindow), new PropertyMetadata(true));

        public bool CanMove
        {
            get { return (bool)GetValue(CanMoveProperty); }
            set { SetValue(CanMoveProperty, value); }
        }

        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        #endregion

        /// <summary>
        /// Outside the designer the default style key is Window's, so the implicit theme style is
        /// Window's; the instance constructor instead assigns the application's baseStandardWindow
        /// style.
        /// </summary>
        static BaseStandardWindow()
        {
            if (DesignerProperties.GetIsInDesignMode(new FrameworkElement()))
            {
                DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseStandardWindow),
                    new FrameworkPropertyMetadata(typeof(BaseStandardWindow)));
            }
            else
            {
                DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseStandardWindow),
                    new FrameworkPropertyMetadata(typeof(Window)));
            }

            // Without an entry assembly the method stops here, leaving ContentProperty and
            // BackgroundProperty null.
            if (Assembly.GetEntryAssembly() == null)
                return;

            if (!DesignerProperties.GetIsInDesignMode(new FrameworkElement()))
            {                
                ContentProperty = DependencyProperty.Register("Content",
                    typeof(Object),
                    typeof(BaseStandardWindow),
                    new UIPropertyMetadata(null, ContentChangedCallback));
            }
            BackgroundProperty = DependencyProperty.Register("Background",
                typeof(Object),
                typeof(BaseStandardWindow),
                new UIPropertyMetadata(Brushes.Transparent, BackgroundChangedCallback));
        }

        internal System.Windows.Threading.DispatcherFrame DispatcherFrame =
                new System.Windows.Threading.DispatcherFrame();

        /// <summary>
        /// The order matters: the caption controls must exist before OnLoaded runs, since OnLoaded
        /// sizes and styles _captionControl.
        /// </summary>
        public BaseStandardWindow()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Requires a running Application; the baseStandardWindow entry is looked up
                // directly in its resources and cast to Style.
                Style = (Style)System.Windows.Application.Current.Resources["baseStandardWindow"];                
            }

            InitializeContentControls();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            CaptionHeight = (int)SystemParameters.CaptionHeight;

            ContentExtend = true;
            Loaded += OnLoaded;

            ContentExtend = true;
            // The gesture attached to EscUICommand makes Escape invoke this binding, which only
            // forwards to OnEscCommand subscribers.
            CommandBindings.Add(new CommandBinding(EscUICommand, (sender, e) =>
                {
                    if (OnEscCommand != null)
                        OnEscCommand(this, e);
                }));

           // Catches closes not started by Close(bool), such as the system close, so the window is
           // still removed from the container.
           Closing += new CancelEventHandler(BaseStandardWindow_Closing);
        }

        /// <summary>
        /// Calls Close(false) to unregister from the container without calling base.Close again
        /// while the window is already closing.
        /// </summary>
        private void BaseStandardWindow_Closing(object sender, CancelEventArgs e)
        {
            Close(false);
        }

        #region Notify

        /// <summary>
        /// Does nothing when the shared notification area is not set.
        /// </summary>
        protected void ShowNotify(string Titolo, string Message, NotifyMessage.IconTypes Icons = NotifyMessage.IconTypes.Information)
        {
            if (Instances.Instance.NotifyArea != null)
                Instances.Instance.NotifyArea.ShowMessage(Titolo, Message, Icons);
        }

        /// <summary>
        /// Returns true when ValidationBehaviour reports no messages for the control; otherwise
        /// optionally shows a summary listing at most three messages and a count of the rest. For
        /// example, five messages list the first three and format NOTIFY_N_ERRORI with 2.
        /// </summary>
        protected bool Validate(DependencyObject Control, bool ShowMessage = true)
        {
            List<string> ret = ValidationBehaviour.Validate(Control);

            if (ret.Count > 0)
            {
                if (ShowMessage)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine(Properties.Resources.NOTIFY_NO_OPERAZIONE_ESEGUITA);
                    sb.AppendLine(Properties.Resources.NOTIFY_ERRORI_VALIDAZIONE);
                    sb.AppendLine("");

                    for (int i = 0; i < ret.Count && i < 3; i++)
                        sb.AppendLine("- " + ret[i]);

                    if (ret.Count > 3)
                    {
                        sb.AppendLine("");
                        sb.AppendLine(String.Format(Properties.Resources.NOTIFY_N_ERRORI, ret.Count - 3));
                    }

                    MessageBoxEx.Show(sb.ToString(), Properties.Resources.ATTENZIONE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            return ret.Count == 0;
        }

        /// <summary>
        /// Same as the control overload but validates the whole window; its message box title is a
        /// fixed string instead of the ATTENZIONE resource.
        /// </summary>
        protected bool Validate(bool ShowMessage = true)
        {
            List<string> ret = ValidationBehaviour.Validate(this);

            if (ret.Count > 0)
            {
                if (ShowMessage)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine(Properties.Resources.NOTIFY_NO_OPERAZIONE_ESEGUITA);
                    sb.AppendLine(Properties.Resources.NOTIFY_ERRORI_VALIDAZIONE);
                    sb.AppendLine("");

                    for (int i = 0; i < ret.Count && i < 3; i++)
                        sb.AppendLine("- " + ret[i]);

                    if (ret.Count > 3)
                    {
                        sb.AppendLine("");
                        sb.AppendLine(String.Format(Properties.Resources.NOTIFY_N_ERRORI, ret.Count - 3));
                    }
                    MessageBoxEx.Show(sb.ToString(), "Attenzione", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            return ret.Count == 0;
        }

        /// <summary>
        /// Delegates to ValidationBehaviour to clear validation adorners from the whole window.
        /// </summary>
        protected void ClearValidateAdorner()
        {
            ValidationBehaviour.ClearValidateAdorner(this);
        }

        #endregion

        /// <summary>
        /// Shows the window after registering it in the shared WindowsContainer; Close(bool) undoes
        /// that registration. It hides Window.ShowDialog and returns nothing.
        /// </summary>
        public void ShowDialog(bool IsDialog = true, Window ownerPass = null)
        {
            // The container is stored in Owner so that Close(bool) can remove this same window
            // from it.
            Owner = Instances.Instance.WindowsContainer;
            Owner.AddWindow(this);

            // Without an explicit owner the application's main window is used, which CenterOwner
            // from the constructor relies on for placement.
            if (ownerPass == null)
                base.Owner = Application.Current.MainWindow;
            else base.Owner = ownerPass;

            // With IsDialog true this call blocks until the window closes; otherwise Show returns
            // at once and the caller continues.
            if (IsDialog)
                base.ShowDialog();
            else Show();
        }

        /// <summary>
        /// Unregisters from the container and, unless CallClose is false, closes the window; the
        /// Closing handler passes false because the close is already under way.
        /// </summary>
        public void Close(bool CallClose = true)
        {
            // The handler is detached first so that base.Close raising Closing does not call back
            // into this method and remove the window a second time.
            Closing -= BaseStandardWindow_Closing;

            Owner.RemoveWindow(this);

            if (CallClose) base.Close();
        }
        #region EventHandlers

        /// <summary>
        /// Relies on _captionControl built by InitializeContentControls in the constructor.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            _captionControl.Height = CaptionHeight;

            // The returned flag decides between glass and self-drawn borders for the rest of the
            // window's life, since StandardWindow_StateChanged reads it.
            _aeroEnabled = WindowEx.Graphics.InicializeAero(this, CaptionHeight);

            _captionControl.Background = Brushes.Transparent;

            if (_aeroEnabled)
            {
                _captionControl.Background =  Brushes.Transparent;
            }
            else
            {
                // Without glass, the existing window content is detached and nested in three
                // borders: 5 pixels in the active caption colour, then 1 white, then 1 black
                // outermost.
                var internalContent = base.Content;
                // Content is cleared before reuse because a UIElement can have only one logical
                // parent, so it must leave the window before becoming the border's child.
                base.Content = null;
                _windowBorderBorder = new Border
                {
                    BorderThickness = new Thickness(5),
                    Child = internalContent as UIElement,
                    BorderBrush = SystemColors.ActiveCaptionBrush
                };

                var border = new Border
                {
                    BorderThickness = new Thickness(1),
                    Child = _windowBorderBorder as UIElement,
                    BorderBrush = Brushes.White
                };

                var outerBorder = new Border
                {
                    BorderThickness = new Thickness(1),
                    Child = border as UIElement,
                    BorderBrush = Brushes.Black
                };

                base.Content = outerBorder;
                // Native resizing is turned off; the resizing adorner added below handles resizing
                // instead.
                ResizeMode = ResizeMode.NoResize;
                _resizingAdorner = new WindowEx.WindowResizingAdorner(base.Content as UIElement, this);
                AdornerLayer.GetAdornerLayer(Content as UIElement).Add(_resizingAdorner);
            }

            //caption control default value
            TextBlock.SetForeground(_captionControl, SystemColors.ActiveCaptionTextBrush);
            TextBlock.SetFontFamily(_captionControl, SystemFonts.CaptionFontFamily);
            TextBlock.SetFontSize(_captionControl, SystemFonts.CaptionFontSize);
            TextBlock.SetFontStyle(_captionControl, SystemFonts.CaptionFontStyle);
            TextBlock.SetFontWeight(_captionControl, SystemFonts.CaptionFontWeight);
            // This must follow the adorner's creation, since the handler uses _resizingAdorner
            // when glass is off.
            StateChanged += new EventHandler(StandardWindow_StateChanged);

            // Raising StateChanged once now sets the initial restore and maximize button
            // visibility for the current state.
            OnStateChanged(new EventArgs());
        }

        //enables proper behaviour if window is maximized and
        //Taskbar is switched to always on top
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // Installs WindowEx.WinApi.WindowProc as a message hook on the window's HWND; this
            // handler is attached only when MaximizeOverTaskbar is false.
            var handle = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(handle);
            if (source != null)
                source.AddHook(WindowEx.WinApi.WindowProc);
        }

        /// <summary>
        /// Maximized caps MaxHeight to the Y of the monitor size from WindowEx.Graphics and
        /// disables native resizing before maximizing; Normal and Minimized pass straight to the
        /// base property.
        /// </summary>
        private void SetWindowState(WindowState state)
        {
            if (state == WindowState.Maximized)
            {
                Point wsize = WindowEx.Graphics.GetMonitorSize(this);
                MaxHeight = wsize.Y;
                ResizeMode = ResizeMode.NoResize;
                base.WindowState = WindowState.Maximized;
            }
            else if (state == WindowState.Normal)
            {
                base.WindowState = WindowState.Normal;
            }
            else if (state == WindowState.Minimized)
            {
                base.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Swaps restore and maximize buttons: Normal shows maximize and the resizing adorner,
        /// Maximized shows restore and hides the adorner. Neither button is re-shown when
        /// MaximizeButtonState is None, and Minimized changes nothing.
        /// </summary>
        protected void StandardWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                _restoreButton.Visibility = Visibility.Collapsed;

                if (_aeroEnabled == false)
                    _resizingAdorner.Visibility = Visibility.Visible;

                if (_maximizeButtonState != WindowEx.WindowButtonState.None)
                    _maximizeButton.Visibility = Visibility.Visible;
            }
            else if (WindowState == WindowState.Maximized)
            {
                _maximizeButton.Visibility = Visibility.Collapsed;

                if (_aeroEnabled == false)
                    _resizingAdorner.Visibility = Visibility.Hidden;

                if (_maximizeButtonState != WindowEx.WindowButtonState.None)
                    _restoreButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Attached to the caption's MouseMove; DragMove is called only while the left button is
        /// down, as DragMove requires.
        /// </summary>
        protected virtual void OnWindowDragMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Two left clicks within 400 ms toggle between Maximized and Normal. For example, clicks
        /// at TickCount 1000 and 1300 differ by 300, under 400, so the state toggles; a Minimized
        /// window is left as is.
        /// </summary>
        protected virtual void OnCaptionBarClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (System.Environment.TickCount - _lastMouseCaptionClick < 400)
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                    }
                    else if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }

                    _lastMouseCaptionClick = 0;
                }

                _lastMouseCaptionClick = System.Environment.TickCount;
            }
        }

        /// <summary>
        /// Normal shows and enables, Disabled shows but disables, None collapses without touching
        /// IsEnabled; other values leave the button unchanged.
        /// </summary>
        protected virtual void OnWindowButtonStateChange(WindowEx.WindowButtonState state, Button button)
        {
            switch (state)
            {
                case WindowEx.WindowButtonState.Normal:
                    button.Visibility = Visibility.Visible;
                    button.IsEnabled = true;
                    break;

                case WindowEx.WindowButtonState.Disabled:
                    button.Visibility = Visibility.Visible;
                    button.IsEnabled = false;
                    break;

                case WindowEx.WindowButtonState.None:
                    button.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        #endregion

        #region UserControl Button for caption window

        //Initialize default content controls
        protected void InitializeContentControls()
        {
            // With the standard chrome removed, the caption bar, buttons and dragging are rebuilt
            // by hand below.
            WindowStyle = WindowStyle.None;
            base.Background = Brushes.Transparent;
            // Each caption button is 28 by 20 with a Path glyph drawn from the geometry string.
            _minimizeButton = new Button
            {
                Width = 28,
                Height = 20,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                Content =
                    new Path
                    {
                        Stroke = Brushes.MidnightBlue,
                        StrokeThickness = 2,
                        Data = Geometry.Parse("M 0 8 H 12")
                    }
            };
            _minimizeButton.Click += OnButtonMinimize_Click;

            _restoreButton = new Button
            {
                Width = 28,
                Height = 20,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                Content =
                    new Path
                    {
                        Stroke = Brushes.MidnightBlue,
                        StrokeThickness = 1,
                        Data = Geometry.Parse("M 2 3 V 0 H 11 V 7 H 9 M 2 1 H 11 M 0 3 H 9 V 10 H 0 Z M 0 4 H 9")
                    }
            };
            _restoreButton.Click += OnButtonRestore_Click;

            _maximizeButton = new Button
            {
                Width = 28,
                Height = 20,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                Content =
                    new Path
                    {
                        Stroke = Brushes.MidnightBlue,
                        StrokeThickness = 1,
                        Data = Geometry.Parse("M 1 2 H 11 V 11 H 1 Z M 1 3 H 11")
                    }
            };
            _maximizeButton.Click += OnButtonMaximize_Click;

            _closeButton = new Button
            {
                Width = 28,
                Height = 20,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                Content =
                    new Path
                    {
                        Stroke = Brushes.MidnightBlue,
                        StrokeThickness = 2,
                        Data = Geometry.Parse("M 1 1 L 11 11 M 1 11 L 11 1")
                    }
            };
            _closeButton.Click += OnButtonClose_Click;

            // The buttons are laid out left to right as minimize, restore, maximize, close;
            // StandardWindow_StateChanged keeps only one of restore and maximize visible.
            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
            sp.Children.Add(_minimizeButton);
            sp.Children.Add(_restoreButton);
            sp.Children.Add(_maximizeButton);
            sp.Children.Add(_closeButton);

            Border b = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Top,
                Child = sp
            };
            b.VerticalAlignment = VerticalAlignment.Top;
            b.HorizontalAlignment = HorizontalAlignment.Right;

            // The caption border receives dragging and double-click handling; the SizeAll cursor
            // signals that it moves the window.
            _captionControl = new Border();
            _captionControl.MouseMove += OnWindowDragMove;
            _captionControl.MouseLeftButtonDown += OnCaptionBarClick;
            _captionControl.Cursor = Cursors.SizeAll;

            // The caption border and the right-aligned button strip share one Grid cell, so the
            // buttons sit on top of the caption area at its right edge.
            Grid g = new Grid();
            g.Children.Add(_captionControl);
            g.Children.Add(b);
            // Exposed through the CaptionControl dependency property rather than added to the
            // window's content directly.
            CaptionControl = g;
        }

        /// <summary>
        /// Minimize, restore and maximize go through the hiding WindowState property, so maximizing
        /// applies the SetWindowState height cap.
        /// </summary>
        protected virtual void OnButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected virtual void OnButtonRestore_Click(object sender, RoutedEventArgs e)
        {            
            WindowState = WindowState.Normal;
        }

        protected virtual void OnButtonMaximize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Like Escape, the close button only raises OnEscCommand; without a subscriber, clicking
        /// it does not close the window.
        /// </summary>
        protected virtual void OnButtonClose_Click(object sender, RoutedEventArgs e)
        {            
            if (OnEscCommand != null)                
                OnEscCommand(this, e);
        }

        #endregion        
    }
}
