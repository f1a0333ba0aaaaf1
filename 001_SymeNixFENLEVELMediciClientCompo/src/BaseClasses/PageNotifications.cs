namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    /// <summary>
    /// enum contenente le possibili notificazioni a cui una pagina applicazione monitorata può reagire. 
    /// Deve essere aggiornato per ogni nuova notifica introdotta nell'app.
    /// </summary>
    public enum PageNotifications
    {
        /// <summary>
        /// Members are numbered implicitly from zero, so adding a notification anywhere but the end
        /// renumbers the ones after it.
        /// </summary>
        PAGE_LISTA_COMPLICANZE_SELECTION_CHANGED,
        PAGE_LISTA_COMPLICANZE_VIEW_UPDATE, // la pagina ha mostrato su listview il caricamento dati nuovo : faccio update GUI
        PAGE_DETTAGLIO_COMPLICANZE_UPDATE, // la pagina ha caricato la complicanza che modifica e devo cambiare sequenzialmente la combo selezione
        PAGE_DETTAGLIO_COMPLICANZE_LOADED, // si devono impostare valori globali e viste di riferimento dalla pagina all'apertura complicanza sul tile di accesso
        /// <summary>
        /// Though raised from the detail page, this notification is treated as an update of the
        /// list page.
        /// </summary>
        PAGE_DETTAGLIO_COMPLICANZE_DELETE, // chiude la pagina e rimuove il tile di accesso dalla maschera di lista (dal punto di vista del sistema è un update della pagina lista anche se avviene mentre si è su dettaglio già)

        /// <summary>
        /// These three drive selection on the complications list page.
        /// </summary>
        PAGE_LISTA_COMPLICANZE_ENABLE_SELECT,
        PAGE_LISTA_COMPLICANZE_SELECT,
        PAGE_LISTA_COMPLICANZE_UNSELECT,

        PAGE_LISTA_REMINDER_UPDATE,
        PAGE_ESAMI_UPDATE,
        IMPOSTAZIONI_UPDATE,
        PAGE_DATAMANAGEMENT_LEGENDCHANGED,

        PAGE_PRESCRIZIONI_UPDATE,

        PAGE_OSDI_SELECTION_CHANGED,
        /// <summary>
        /// Sent once the OSDI being edited is loaded, so the selection combo can follow it.
        /// </summary>
        PAGE_DETTAGLIO_OSDI_UPDATE, // la pagina ha caricato la OSDI che modifica e devo cambiare sequenzialmente la combo selezione
        PAGE_FOLLOW_UP_OSDI_UPDATE, // aggiorna la pagina di follow up occhio secco

        PAGE_DETTAGLIO_ANAMNESI_UPDATE,
        PAGE_ANAMNESI_STILE_DI_VITA_UPDATE,
    }
}
