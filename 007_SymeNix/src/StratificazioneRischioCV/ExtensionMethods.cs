using System;
using System.Windows;
using System.Windows.Threading;

namespace SymeNix.StratificazioneRischioCV {
    /// <summary>
    /// Invoking an empty delegate at Render priority blocks until all pending work at that priority
    /// or higher has run, which forces a redraw in the middle of a synchronous handler.
    /// </summary>
    public static class ExtensionMethods {
        // Sfrutta il Dispatcher per forzare la visualizzazione dei comandi
        public static void Refresh(this UIElement uiElement) {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        private static Action EmptyDelegate = delegate() {};
    }
}
