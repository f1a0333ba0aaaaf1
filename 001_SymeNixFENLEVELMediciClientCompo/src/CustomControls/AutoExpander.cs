using System;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class AutoExpander : Expander
    {
        /// <summary>
        /// Inizializzazione
        /// </summary>
        static AutoExpander()
        {
            // Makes the control look up a style keyed to AutoExpander instead of inheriting
            // Expander's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoExpander), new FrameworkPropertyMetadata(typeof(AutoExpander)));
        }
        #region DependencyProperty
        public static readonly DependencyProperty HeaderAlignmentProperty = DependencyProperty.Register("HeaderAlignment", typeof(HorizontalAlignment), typeof(AutoExpander), new PropertyMetadata(null));
        /// <summary>
        /// No default value is given, so AutoHide starts as false. The callback runs only when the
        /// value actually changes, so setting the same value again raises nothing.
        /// </summary>
        public static readonly DependencyProperty AutoHideProperty = DependencyProperty.Register("AutoHide", typeof(bool), typeof(AutoExpander), new PropertyMetadata(new PropertyChangedCallback(AutoHideChangedCallback)));
        public static readonly DependencyProperty DrawEllipseProperty = DependencyProperty.Register("DrawEllipse", typeof(Visibility), typeof(AutoExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty PinVerticalAlignmentProperty = DependencyProperty.Register("PinVerticalAlignment", typeof(VerticalAlignment), typeof(AutoExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty PinHorizontalAlignmentProperty = DependencyProperty.Register("PinHorizontalAlignment", typeof(HorizontalAlignment), typeof(AutoExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty PinVisibilityProperty = DependencyProperty.Register("PinVisibility", typeof(Visibility), typeof(AutoExpander), new PropertyMetadata(null));

        #endregion DependencyProperty
        /// <summary>
        /// Evento relativo al cambio di stato della property AutoHide
        /// </summary>
        public event EventHandler OnAutoHideChanged;

        /// <summary>
        /// DependencyProperty relativa all'allineamento dell'header
        /// </summary>
        public HorizontalAlignment HeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HeaderAlignmentProperty); }
            set { SetValue(HeaderAlignmentProperty, value); }
        }
        /// <summary>
        /// DependencyProperty relativa agli stati per l'AutoHide
        /// </summary>
        public bool AutoHide
        {
            get { return (bool)GetValue(AutoHideProperty); }
            set { SetValue(AutoHideProperty, value); }
        }
        /// <summary>
        /// DependencyProperty relativa alla visibilità dell'ellisse sulla quale viene visualizzato il titolo
        /// </summary>
        public Visibility DrawEllipse
        {
            get { return (Visibility)GetValue(DrawEllipseProperty); }
            set { SetValue(DrawEllipseProperty, value); }
        }
        /// <summary>
        /// DependencyProperty relativa all'allineamento dell'icona "Pin" sulla Y
        /// </summary>
        public VerticalAlignment PinVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(PinVerticalAlignmentProperty); }
            set { SetValue(PinVerticalAlignmentProperty, value); }
        }
        /// <summary>
        /// DependencyProperty relativa all'allineamento dell'icona "Pin" sulla X
        /// </summary>
        public HorizontalAlignment PinHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(PinHorizontalAlignmentProperty); }
            set { SetValue(PinHorizontalAlignmentProperty, value); }
        }
        /// <summary>
        /// DependencyProperty relativa alla visibilità dell'icona "Pin"
        /// </summary>        
        public Visibility PinVisibility
        {
            get { return (Visibility)GetValue(PinVisibilityProperty); }
            set { SetValue(PinVisibilityProperty, value); }
        }

        /// <summary>
        /// Metodo associato al gestore del cambiamento della proprietà "AutoHide"
        /// </summary>
        /// <param name="d">Istanza dalla quale è partita la chiamata</param>
        /// <param name="e">Valori di cambiamento property</param>
        private static void AutoHideChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so d identifies the expander
            // that changed. Handlers receive empty EventArgs and must read AutoHide for the new
            // state.
            AutoExpander owner = d as AutoExpander;
            if (owner != null)
                if (owner.OnAutoHideChanged != null)
                    owner.OnAutoHideChanged(owner, new EventArgs());
        }
    }
}
