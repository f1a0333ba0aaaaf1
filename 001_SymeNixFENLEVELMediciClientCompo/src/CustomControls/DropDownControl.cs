/*
 * A templated ContentControl that shows DropDownContent in a popup linked to a ToggleButton part.
 * OnApplyTemplate fetches the popup, button and content presenter parts, binds the popup's
 * MinWidth to the control's width and, outside design mode, attaches the handlers; Unloaded
 * detaches them. While the popup is open, the mouse is captured to the popup's child subtree so
 * presses outside it are reported. When CloseOnClick is true, such presses, and right-button
 * presses on the main content, uncheck the toggle button.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;

    /// <summary>
    /// Gestisce un controllo dropdown personalizzabile
    /// </summary>
    public class DropDownControl : ContentControl
    {
        #region Dependency Properties

        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(UIElement), typeof(DropDownControl), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// No default value is given, so CloseOnClick is false unless set.
        /// </summary>
        public static readonly DependencyProperty CloseOnClickProperty =
            DependencyProperty.Register("CloseOnClick", typeof(bool), typeof(DropDownControl), new PropertyMetadata((PropertyChangedCallback)null));

        #endregion

        #region Properties

        private PopupEx PART_Popup { get; set; }

        private ToggleButton PART_Button { get; set; }

        private ContentPresenter PART_Content { get; set; }

        public UIElement DropDownContent
        {
            get { return (UIElement)GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool CloseOnClick
        {
            get { return (bool)GetValue(CloseOnClickProperty); }
            set { SetValue(CloseOnClickProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Inizializza una nuova istanza delle classe <see cref="DropDownControl"/>
        /// </summary>
        static DropDownControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownControl), new FrameworkPropertyMetadata(typeof(DropDownControl)));
        }

        public DropDownControl()
        {
            this.Loaded += this.DropDownControl_Loaded;
            this.Unloaded += this.DropDownControl_Unloaded;
        }

        #endregion

        #region Handler

        /// <summary>
        /// Handlers are attached only in OnApplyTemplate and removed here.
        /// </summary>
        private void DropDownControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DetachEvents();
        }

        private void DropDownControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Method

        /// <summary>
        /// Closes the popup directly rather than through the toggle button; does nothing before the
        /// template has been applied.
        /// </summary>
        public void Close()
        {
            if (this.PART_Popup != null)
            {
                this.PART_Popup.IsOpen = false;
            }
        }

        private void AttachEvents()
        {
            if (this.PART_Button != null)
            {
                this.PART_Button.Checked += this.PART_Button_Checked;
                this.PART_Button.Unchecked += this.PART_Button_Unchecked;
            }

            if (this.PART_Content != null)
            {
                this.PART_Content.PreviewMouseRightButtonDown += this.PART_Content_PreviewMouseRightButtonDown;
            }

            if (this.PART_Popup != null)
            {
                this.PART_Popup.Opened += this.PART_Popup_Opened;

                this.PART_Popup.Closed += this.PART_Popup_Closed;
            }
        }

        private void DetachEvents()
        {
            if (this.PART_Button != null)
            {
                this.PART_Button.Checked -= this.PART_Button_Checked;
                this.PART_Button.Unchecked -= this.PART_Button_Unchecked;
            }

            if (this.PART_Content != null)
            {
                this.PART_Content.PreviewMouseRightButtonDown -= this.PART_Content_PreviewMouseRightButtonDown;
            }

            if (this.PART_Popup != null)
            {
                this.PART_Popup.Opened -= this.PART_Popup_Opened;
                this.PART_Popup.Closed -= this.PART_Popup_Closed;
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Applica il template del controllo
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.PART_Popup = this.GetTemplateChild("PART_Popup") as PopupEx;
            this.PART_Button = this.GetTemplateChild("PART_Button") as ToggleButton;
            this.PART_Content = this.GetTemplateChild("PART_Content") as ContentPresenter;

            if (this.PART_Popup != null)
            {
                // The popup is never narrower than the control and follows it as the control is
                // resized.
                BindingOperations.SetBinding(this.PART_Popup, FrameworkElement.MinWidthProperty, new Binding("ActualWidth") { Source = this });
            }

            // Handlers are skipped in the designer, so popup capture and closing behaviour run
            // only at runtime.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.AttachEvents();
            }
        }

        /// <summary>
        /// Undoes what Opened set up: removes the outside-press handler from the popup child, then
        /// releases mouse capture.
        /// </summary>
        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            Mouse.RemovePreviewMouseDownOutsideCapturedElementHandler(this.PART_Popup.Child, this.MouseDownEventHandler);
            Mouse.Capture(null, CaptureMode.None);
        }

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            // With SubTree capture, clicks inside the popup child still reach its elements, while
            // a press outside raises PreviewMouseDownOutsideCapturedElement, which
            // MouseDownEventHandler handles.
            Mouse.Capture(this.PART_Popup.Child, CaptureMode.SubTree);
            Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(this.PART_Popup.Child, this.MouseDownEventHandler);
        }

        private void PART_Button_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void PART_Button_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A right-button press on the main content unchecks the toggle button only when
        /// CloseOnClick is true.
        /// </summary>
        private void PART_Content_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.PART_Button != null && this.CloseOnClick)
            {
                this.PART_Button.IsChecked = false;
            }
        }

        /// <summary>
        /// Runs for presses outside the captured popup child; with CloseOnClick false the popup
        /// stays open.
        /// </summary>
        private void MouseDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            if (this.PART_Button != null && this.CloseOnClick)
            {
                this.PART_Button.IsChecked = false;
            }
        }

        #endregion
    }
}
