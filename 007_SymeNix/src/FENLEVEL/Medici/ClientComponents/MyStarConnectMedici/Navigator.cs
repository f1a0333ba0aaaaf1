using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici;
using SymeNix.FENLEVEL.Medici.ClientComponents.Utenti;
using SymeNix.StratificazioneRischioCV;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici
{
    public class Navigator : ContentNavigator
    {
        /// <summary>
        /// Memorizza l'ultimo comando di navigazione del cotenuto della pagina
        /// </summary>
        private ContentNavigationEventArgs m_LastRequest = new ContentNavigationEventArgs();

        public override bool GotoPage(BasePage SourcePage, Pages MainPage, Pages LeftPage = Pages.EMPTY_PAGE, Pages RightPage = Pages.EMPTY_PAGE)
        {
            // Imposto le invormazioni della navigazione
            ContentNavigationEventArgs Navigation = new ContentNavigationEventArgs() { CancelNavigation = false, FromPage = SourcePage };

            // An area is marked changed only when the resolved page instance differs; with LAST,
            // or with a page type already shown, the same instance is kept, so the area is not
            // changed.
            Navigation.ToPage = this.GetPageFromEnum(MainPage, this.m_LastRequest.ToPage);
            Navigation.LeftPage = this.GetPageFromEnum(LeftPage, this.m_LastRequest.LeftPage);
            Navigation.RightPage = this.GetPageFromEnum(RightPage, this.m_LastRequest.RightPage);

            Navigation.IsToPageChanged = !(Navigation.ToPage == this.m_LastRequest.ToPage);
            Navigation.IsLeftPageChanged = !(Navigation.LeftPage == this.m_LastRequest.LeftPage);
            Navigation.IsRightPageChanged = !(Navigation.RightPage == this.m_LastRequest.RightPage);
            Navigation.MainPage = MainPage;


            //Scatena l'evento associata al prima del cambio pagina. Se cancel == true la navigazione viene annullata
            this.OnRequestToNavigateChanged(SourcePage, Navigation);

            //Controllo se devo cancellare la navigazione
            if (Navigation.CancelNavigation == true)
            {
                return false;
            }

            // Saved only after the cancel check, so the next request compares against the pages
            // really shown.
            this.m_LastRequest = Navigation;

            this.CurrentPageType = Navigation.MainPage;

            //Scatena l'evento associata al cambio pagina
            this.OnNavigateToChanged(SourcePage, Navigation);

            return true;

        }

        public override void NotifyChanges(object sender, DispatchChangesEventArgs e)
        {
            // Each page of the last request gets the changes, except the one that sent them.
            if (this.m_LastRequest.ToPage != null && !ReferenceEquals(this.m_LastRequest.ToPage, sender))
            {
                this.m_LastRequest.ToPage.OnReceiveChanges(sender, e);
            }
            if (this.m_LastRequest.LeftPage != null && !ReferenceEquals(this.m_LastRequest.LeftPage, sender))
            {
                this.m_LastRequest.LeftPage.OnReceiveChanges(sender, e);
            }
            if (this.m_LastRequest.RightPage != null && !ReferenceEquals(this.m_LastRequest.RightPage, sender))
            {
                this.m_LastRequest.RightPage.OnReceiveChanges(sender, e);
            }
        }

        /// <summary>
        /// Restituisce la pagina associata al'enum indicato. Se associata ad una pagina di sistema allora restituisce una instanza di una nuova pagina
        /// </summary>
        /// <param name="Page"></param>
        /// <returns></returns>
        private BasePage GetPageFromEnum(Pages Page, BasePage CurrentPage = null)
        {
            switch (Page)
            {
                case Pages.EMPTY_PAGE:
                    return null;
                case Pages.SAME_PAGE:
                    return CurrentPage;

                case Pages.PAGE_LOGIN:
                    // A new page is created only when the area does not already show one of this
                    // type; otherwise the existing instance is reused with its state.
                    if (!(CurrentPage is PgLogin))
                        return new PgLogin(this);
                    return CurrentPage;
                case Pages.PAGE_STRATIFICAZIONE_RISCHIO_CV:
                    if (!(CurrentPage is PgStratificazioneRischioCV))
                        return new PgStratificazioneRischioCV(this);
                    return CurrentPage;
                // Values with no mapping here, like NONE, leave the area empty.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Implementa la navigazione in sotto finestre
        /// </summary>
        /// <typeparam name="TInput"></typeparam>
        /// <param name="Window">enum corrispodenza finestra da visualizzare</param>
        /// <param name="InputValue">valore da pasare alla finestra</param>
        /// <returns>oggetto restituito dalla finestra</returns>
        public override TOutput ShowWindow<TInput, TOutput>(enWindows Window, TInput InputValue)
        {
            // No sub-windows are handled here; the default of TOutput is always returned.
            return default(TOutput);
        }
    }
}
