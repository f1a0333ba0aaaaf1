namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties {
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca delle stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder.
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Restituisce la cache dell'istanza ResourceManager utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AGGIUNGI {
            get {
                return ResourceManager.GetString("AGGIUNGI", resourceCulture);
            }
        }
        
        public static string ANNULLA {
            get {
                return ResourceManager.GetString("ANNULLA", resourceCulture);
            }
        }
        
        public static string AORTA_DISCENDENTE {
            get {
                return ResourceManager.GetString("AORTA_DISCENDENTE", resourceCulture);
            }
        }
        
        public static string APERTO_IL {
            get {
                return ResourceManager.GetString("APERTO_IL", resourceCulture);
            }
        }
        
        public static string APPLICA {
            get {
                return ResourceManager.GetString("APPLICA", resourceCulture);
            }
        }
        
        public static string APRI {
            get {
                return ResourceManager.GetString("APRI", resourceCulture);
            }
        }
        
        public static string ASSOCIA {
            get {
                return ResourceManager.GetString("ASSOCIA", resourceCulture);
            }
        }
        
        public static string ATTENZIONE {
            get {
                return ResourceManager.GetString("ATTENZIONE", resourceCulture);
            }
        }
        
        public static string BUTTON_AGGIUNGI {
            get {
                return ResourceManager.GetString("BUTTON_AGGIUNGI", resourceCulture);
            }
        }
        
        public static string BUTTON_ANNULLA {
            get {
                return ResourceManager.GetString("BUTTON_ANNULLA", resourceCulture);
            }
        }
        
        public static string BUTTON_CERCA {
            get {
                return ResourceManager.GetString("BUTTON_CERCA", resourceCulture);
            }
        }
        
        public static string BUTTON_CHIUDI {
            get {
                return ResourceManager.GetString("BUTTON_CHIUDI", resourceCulture);
            }
        }
        
        public static string BUTTON_INSERISCI {
            get {
                return ResourceManager.GetString("BUTTON_INSERISCI", resourceCulture);
            }
        }
        
        public static string BUTTON_NUOVA_DATA {
            get {
                return ResourceManager.GetString("BUTTON_NUOVA_DATA", resourceCulture);
            }
        }
        
        public static string BUTTON_SALVA {
            get {
                return ResourceManager.GetString("BUTTON_SALVA", resourceCulture);
            }
        }
        
        public static string CANCELLA_DATA {
            get {
                return ResourceManager.GetString("CANCELLA_DATA", resourceCulture);
            }
        }
        
        public static string CHIUDI {
            get {
                return ResourceManager.GetString("CHIUDI", resourceCulture);
            }
        }
        
        public static string CHIUSO_IL {
            get {
                return ResourceManager.GetString("CHIUSO_IL", resourceCulture);
            }
        }
        
        public static string DATA_DI_FINE {
            get {
                return ResourceManager.GetString("DATA_DI_FINE", resourceCulture);
            }
        }
        
        public static string DATA_DI_INIZIO {
            get {
                return ResourceManager.GetString("DATA_DI_INIZIO", resourceCulture);
            }
        }
        
        public static string DESCRIPTION_NUOVO_TEMPLATE {
            get {
                return ResourceManager.GetString("DESCRIPTION_NUOVO_TEMPLATE", resourceCulture);
            }
        }
        
        public static string DESELEZIONA_TUTTO {
            get {
                return ResourceManager.GetString("DESELEZIONA_TUTTO", resourceCulture);
            }
        }
        
        public static string DETTAGLIO_FILE {
            get {
                return ResourceManager.GetString("DETTAGLIO_FILE", resourceCulture);
            }
        }
        
        public static string DURATA_MESI {
            get {
                return ResourceManager.GetString("DURATA_MESI", resourceCulture);
            }
        }
        
        public static string E_CONGIUNZIONE {
            get {
                return ResourceManager.GetString("E_CONGIUNZIONE", resourceCulture);
            }
        }
        
        public static string ELIMINA {
            get {
                return ResourceManager.GetString("ELIMINA", resourceCulture);
            }
        }
        
        public static string ELIMINA_TEMPLATE {
            get {
                return ResourceManager.GetString("ELIMINA_TEMPLATE", resourceCulture);
            }
        }
        
        public static string ENTITA {
            get {
                return ResourceManager.GetString("ENTITA", resourceCulture);
            }
        }
        
        public static string ERROR_DATA_INSERITA_NON_VALIDA {
            get {
                return ResourceManager.GetString("ERROR_DATA_INSERITA_NON_VALIDA", resourceCulture);
            }
        }
        
        public static string ERRORE {
            get {
                return ResourceManager.GetString("ERRORE", resourceCulture);
            }
        }
        
        public static string FC_MAX_TEORICA {
            get {
                return ResourceManager.GetString("FC_MAX_TEORICA", resourceCulture);
            }
        }
        
        public static string GESTIONE_TEMPLATE_NOTE {
            get {
                return ResourceManager.GetString("GESTIONE_TEMPLATE_NOTE", resourceCulture);
            }
        }
        
        public static string GRAMMI {
            get {
                return ResourceManager.GetString("GRAMMI", resourceCulture);
            }
        }
        
        public static string HEADER_CENTRO_DI_COSTO {
            get {
                return ResourceManager.GetString("HEADER_CENTRO_DI_COSTO", resourceCulture);
            }
        }
        
        public static string HEADER_CODICE {
            get {
                return ResourceManager.GetString("HEADER_CODICE", resourceCulture);
            }
        }
        
        public static string HEADER_DATA_ESAME {
            get {
                return ResourceManager.GetString("HEADER_DATA_ESAME", resourceCulture);
            }
        }
        
        public static string HEADER_DESCRIZIONE {
            get {
                return ResourceManager.GetString("HEADER_DESCRIZIONE", resourceCulture);
            }
        }
        
        public static string HEADER_ESEGUITO_DA {
            get {
                return ResourceManager.GetString("HEADER_ESEGUITO_DA", resourceCulture);
            }
        }
        
        public static string HEADER_LOGIN_EXCEPTION {
            get {
                return ResourceManager.GetString("HEADER_LOGIN_EXCEPTION", resourceCulture);
            }
        }
        
        public static string HEADER_NESSUNA_TERAPIA {
            get {
                return ResourceManager.GetString("HEADER_NESSUNA_TERAPIA", resourceCulture);
            }
        }
        
        public static string HEADER_NUOVA_DATA {
            get {
                return ResourceManager.GetString("HEADER_NUOVA_DATA", resourceCulture);
            }
        }
        
        public static string HEADER_PRESTAZIONE {
            get {
                return ResourceManager.GetString("HEADER_PRESTAZIONE", resourceCulture);
            }
        }
        
        public static string HEADER_RISULTATO {
            get {
                return ResourceManager.GetString("HEADER_RISULTATO", resourceCulture);
            }
        }
        
        public static string IERI {
            get {
                return ResourceManager.GetString("IERI", resourceCulture);
            }
        }
        
        public static string IN_DATA {
            get {
                return ResourceManager.GetString("IN_DATA", resourceCulture);
            }
        }
        
        public static string INSERIRE_IL_NOME_DEL_DOCUMENTO {
            get {
                return ResourceManager.GetString("INSERIRE_IL_NOME_DEL_DOCUMENTO", resourceCulture);
            }
        }
        
        public static string INSERITO_DA {
            get {
                return ResourceManager.GetString("INSERITO_DA", resourceCulture);
            }
        }
        
        public static string LINFOADENECTOMIADX {
            get {
                return ResourceManager.GetString("LINFOADENECTOMIADX", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_CENTRO_NON_SELEZIONATO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_CENTRO_NON_SELEZIONATO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_CONFERMA_PASSWORD_NON_INSERITA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_CONFERMA_PASSWORD_NON_INSERITA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_GENERICA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_GENERICA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LDAP_PARAMETRI_NON_CONFIGURATI {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LDAP_PARAMETRI_NON_CONFIGURATI", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LDAP_RISPOSTA_NON_DECODIFICATA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LDAP_RISPOSTA_NON_DECODIFICATA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LDAP_RISPOSTA_VUOTA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LDAP_RISPOSTA_VUOTA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LDAP_TIPOLDAP_NON_GESTITO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LDAP_TIPOLDAP_NON_GESTITO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LOGIN_GIA_ESISTENTE {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LOGIN_GIA_ESISTENTE", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LOGIN_NON_INSERITO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LOGIN_NON_INSERITO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_LOGIN_NON_TROVATO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_LOGIN_NON_TROVATO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_NON_LOGGATO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_NON_LOGGATO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_NUOVA_E_VECCHIA_PASSWORD_UGUALI {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_NUOVA_E_VECCHIA_PASSWORD_UGUALI", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_NUOVA_PASSWORD_NON_INSERITA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_NUOVA_PASSWORD_NON_INSERITA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_PASSWORD_NON_COINCIDONO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_PASSWORD_NON_COINCIDONO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_PASSWORD_NON_INSERITA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_PASSWORD_NON_INSERITA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_PASSWORD_NON_VALIDA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_PASSWORD_NON_VALIDA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_PASSWORD_NUMERO_MINIMO_CARATTERI {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_PASSWORD_NUMERO_MINIMO_CARATTERI", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_PASSWORD_VUOTA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_PASSWORD_VUOTA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_UTENTE_DISABILITATO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_UTENTE_DISABILITATO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_UTENTE_NON_ABILITATO_PER_CENTRO {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_UTENTE_NON_ABILITATO_PER_CENTRO", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_VECCHIA_PASSWORD_ERRATA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_VECCHIA_PASSWORD_ERRATA", resourceCulture);
            }
        }
        
        public static string LOGIN_EXCEPTION_VECCHIA_PASSWORD_NON_INSERITA {
            get {
                return ResourceManager.GetString("LOGIN_EXCEPTION_VECCHIA_PASSWORD_NON_INSERITA", resourceCulture);
            }
        }
        
        public static string MDP_BUTTON_INVIA_MESSAGGIO {
            get {
                return ResourceManager.GetString("MDP_BUTTON_INVIA_MESSAGGIO", resourceCulture);
            }
        }
        
        public static string MDP_BUTTON_INVIA_MESSAGGIO_INVIATO {
            get {
                return ResourceManager.GetString("MDP_BUTTON_INVIA_MESSAGGIO_INVIATO", resourceCulture);
            }
        }
        
        public static string MDP_SCRIVI_MESSAGGIO {
            get {
                return ResourceManager.GetString("MDP_SCRIVI_MESSAGGIO", resourceCulture);
            }
        }
        
        public static string MERGE {
            get {
                return ResourceManager.GetString("MERGE", resourceCulture);
            }
        }
        
        public static string MESSAGEBOX_ANNULLA {
            get {
                return ResourceManager.GetString("MESSAGEBOX_ANNULLA", resourceCulture);
            }
        }
        
        public static string MESSAGEBOX_OK {
            get {
                return ResourceManager.GetString("MESSAGEBOX_OK", resourceCulture);
            }
        }
        
        public static string METODO {
            get {
                return ResourceManager.GetString("METODO", resourceCulture);
            }
        }
        
        public static string MG_DL {
            get {
                return ResourceManager.GetString("MG_DL", resourceCulture);
            }
        }
        
        public static string MODIFICA {
            get {
                return ResourceManager.GetString("MODIFICA", resourceCulture);
            }
        }
        
        public static string MODULO_PRESCRITTIVO_AZIENDALE {
            get {
                return ResourceManager.GetString("MODULO_PRESCRITTIVO_AZIENDALE", resourceCulture);
            }
        }
        
        public static string MODULO_PRESCRITTIVO_AZIENDALE_CONSULTA_STORICO {
            get {
                return ResourceManager.GetString("MODULO_PRESCRITTIVO_AZIENDALE_CONSULTA_STORICO", resourceCulture);
            }
        }
        
        public static string N_ANNI {
            get {
                return ResourceManager.GetString("N_ANNI", resourceCulture);
            }
        }
        
        public static string N_GIORNI {
            get {
                return ResourceManager.GetString("N_GIORNI", resourceCulture);
            }
        }
        
        public static string N_MESI {
            get {
                return ResourceManager.GetString("N_MESI", resourceCulture);
            }
        }
        
        public static string NEL_CENTRO_DI {
            get {
                return ResourceManager.GetString("NEL_CENTRO_DI", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string Non_insulino_trattato {
            get {
                return ResourceManager.GetString("Non_insulino_trattato", resourceCulture);
            }
        }
        
        public static string NOTIFY_ANNULLA_MODIFICHE {
            get {
                return ResourceManager.GetString("NOTIFY_ANNULLA_MODIFICHE", resourceCulture);
            }
        }
        
        public static string NOTIFY_ERRORI_VALIDAZIONE {
            get {
                return ResourceManager.GetString("NOTIFY_ERRORI_VALIDAZIONE", resourceCulture);
            }
        }
        
        public static string NOTIFY_N_ERRORI {
            get {
                return ResourceManager.GetString("NOTIFY_N_ERRORI", resourceCulture);
            }
        }
        
        public static string NOTIFY_NO_OPERAZIONE_ESEGUITA {
            get {
                return ResourceManager.GetString("NOTIFY_NO_OPERAZIONE_ESEGUITA", resourceCulture);
            }
        }
        
        public static string NOTIFY_TEXT_ELIMINAZION_TEMPLATE_NOTA {
            get {
                return ResourceManager.GetString("NOTIFY_TEXT_ELIMINAZION_TEMPLATE_NOTA", resourceCulture);
            }
        }
        
        public static string NOTIFY_TEXT_MODIFICHE_PRESENTI {
            get {
                return ResourceManager.GetString("NOTIFY_TEXT_MODIFICHE_PRESENTI", resourceCulture);
            }
        }
        
        public static string NOTIFY_TEXT_PRESENTE_TEMPLATE_NUOVO {
            get {
                return ResourceManager.GetString("NOTIFY_TEXT_PRESENTE_TEMPLATE_NUOVO", resourceCulture);
            }
        }
        
        public static string NOTIFY_TEXT_PRESENTE_TEMPLATE_VUOTO {
            get {
                return ResourceManager.GetString("NOTIFY_TEXT_PRESENTE_TEMPLATE_VUOTO", resourceCulture);
            }
        }
        
        public static string NOTIFY_TITLE_CAMBIO_MODULO {
            get {
                return ResourceManager.GetString("NOTIFY_TITLE_CAMBIO_MODULO", resourceCulture);
            }
        }
        
        public static string NOTIFY_TITLE_ELIMINAZIONE_COMPLICANZA {
            get {
                return ResourceManager.GetString("NOTIFY_TITLE_ELIMINAZIONE_COMPLICANZA", resourceCulture);
            }
        }
        
        public static string NOTYFY_VALORE_COMPRESO {
            get {
                return ResourceManager.GetString("NOTYFY_VALORE_COMPRESO", resourceCulture);
            }
        }
        
        public static string NUOVA_DATA {
            get {
                return ResourceManager.GetString("NUOVA_DATA", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string PARAGRAPH_RECOGNITION_MODE {
            get {
                return ResourceManager.GetString("PARAGRAPH_RECOGNITION_MODE", resourceCulture);
            }
        }
        
        public static string PERIOD_DATA {
            get {
                return ResourceManager.GetString("PERIOD_DATA", resourceCulture);
            }
        }
        
        public static string PERIOD_INTERVALLO_DI_DATE {
            get {
                return ResourceManager.GetString("PERIOD_INTERVALLO_DI_DATE", resourceCulture);
            }
        }
        
        public static string PERIOD_TUTTI_I_VALORI {
            get {
                return ResourceManager.GetString("PERIOD_TUTTI_I_VALORI", resourceCulture);
            }
        }
        
        public static string PLAIN_TEXT_MODE {
            get {
                return ResourceManager.GetString("PLAIN_TEXT_MODE", resourceCulture);
            }
        }
        
        public static string PRESTAZIONI_ESTERNO {
            get {
                return ResourceManager.GetString("PRESTAZIONI_ESTERNO", resourceCulture);
            }
        }
        
        public static string PRESTAZIONI_INTERNO {
            get {
                return ResourceManager.GetString("PRESTAZIONI_INTERNO", resourceCulture);
            }
        }
        
        public static string REDO {
            get {
                return ResourceManager.GetString("REDO", resourceCulture);
            }
        }
        
        public static string RESET {
            get {
                return ResourceManager.GetString("RESET", resourceCulture);
            }
        }
        
        public static string RIGA {
            get {
                return ResourceManager.GetString("RIGA", resourceCulture);
            }
        }
        
        public static string RINOMINA {
            get {
                return ResourceManager.GetString("RINOMINA", resourceCulture);
            }
        }
        
        public static string RIPROGRAMMAZIONE {
            get {
                return ResourceManager.GetString("RIPROGRAMMAZIONE", resourceCulture);
            }
        }
        
        public static string RISULTATI_NORMALE {
            get {
                return ResourceManager.GetString("RISULTATI_NORMALE", resourceCulture);
            }
        }
        
        public static string RISULTATI_PATOLOGICO {
            get {
                return ResourceManager.GetString("RISULTATI_PATOLOGICO", resourceCulture);
            }
        }
        
        public static string SALVA {
            get {
                return ResourceManager.GetString("SALVA", resourceCulture);
            }
        }
        
        public static string SAVE {
            get {
                return ResourceManager.GetString("SAVE", resourceCulture);
            }
        }
        
        public static string SELEZIONA_DATA {
            get {
                return ResourceManager.GetString("SELEZIONA_DATA", resourceCulture);
            }
        }
        
        public static string SELEZIONA_TUTTO {
            get {
                return ResourceManager.GetString("SELEZIONA_TUTTO", resourceCulture);
            }
        }
        
        public static string Si {
            get {
                return ResourceManager.GetString("Si", resourceCulture);
            }
        }
        
        public static string SOLO_FEMMINA {
            get {
                return ResourceManager.GetString("SOLO_FEMMINA", resourceCulture);
            }
        }
        
        public static string SOLO_MASCHIO {
            get {
                return ResourceManager.GetString("SOLO_MASCHIO", resourceCulture);
            }
        }
        
        public static string SPECIFICO_PER_PAZIENTE {
            get {
                return ResourceManager.GetString("SPECIFICO_PER_PAZIENTE", resourceCulture);
            }
        }
        
        public static string STACK_DEGLI_ERRORI {
            get {
                return ResourceManager.GetString("STACK_DEGLI_ERRORI", resourceCulture);
            }
        }
        
        public static string STACK_DELLE_CHIAMATE {
            get {
                return ResourceManager.GetString("STACK_DELLE_CHIAMATE", resourceCulture);
            }
        }
        
        public static string STACK_ERRORI {
            get {
                return ResourceManager.GetString("STACK_ERRORI", resourceCulture);
            }
        }
        
        public static string STAMPA {
            get {
                return ResourceManager.GetString("STAMPA", resourceCulture);
            }
        }
        
        public static string STAMPA_SINGOLA {
            get {
                return ResourceManager.GetString("STAMPA_SINGOLA", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_DATI_ELIMINATI {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_DATI_ELIMINATI", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_DATI_SALVATI {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_DATI_SALVATI", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_ELIMINAZIONE_NONRIUSCITA {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_ELIMINAZIONE_NONRIUSCITA", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_MODIFICHE_NONPRESENTI {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_MODIFICHE_NONPRESENTI", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_NESSUNA_MODIFICA {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_NESSUNA_MODIFICA", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_OPERAZIONE_NONCONSENTITA {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_OPERAZIONE_NONCONSENTITA", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_OPERAZIONE_NONRIUSCITA {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_OPERAZIONE_NONRIUSCITA", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_SICURO_DIELIMINARE {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_SICURO_DIELIMINARE", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_SUCCESS_LOAD {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_SUCCESS_LOAD", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_SUCCESS_SAVE {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_SUCCESS_SAVE", resourceCulture);
            }
        }
        
        public static string STANDARD_MESSAGE_VUOI_SALVAREDATI {
            get {
                return ResourceManager.GetString("STANDARD_MESSAGE_VUOI_SALVAREDATI", resourceCulture);
            }
        }
        
        public static string STATO {
            get {
                return ResourceManager.GetString("STATO", resourceCulture);
            }
        }
        
        public static string TEXT_FRAME_IMPORT {
            get {
                return ResourceManager.GetString("TEXT_FRAME_IMPORT", resourceCulture);
            }
        }
        
        public static string TIME_GIORNI {
            get {
                return ResourceManager.GetString("TIME_GIORNI", resourceCulture);
            }
        }
        
        public static string TIME_MESI {
            get {
                return ResourceManager.GetString("TIME_MESI", resourceCulture);
            }
        }
        
        public static string TIME_UN_GIORNO {
            get {
                return ResourceManager.GetString("TIME_UN_GIORNO", resourceCulture);
            }
        }
        
        public static string TITLE_CONFERMA_ELIMINAZIONE {
            get {
                return ResourceManager.GetString("TITLE_CONFERMA_ELIMINAZIONE", resourceCulture);
            }
        }
        
        public static string TITLE_GESTIONE_TEMPLATE_NOTA {
            get {
                return ResourceManager.GetString("TITLE_GESTIONE_TEMPLATE_NOTA", resourceCulture);
            }
        }
        
        public static string TITLE_PRESTAZIONI_DEFAULT {
            get {
                return ResourceManager.GetString("TITLE_PRESTAZIONI_DEFAULT", resourceCulture);
            }
        }
        
        public static string TITLE_VISUALIZZA_IMMAGINE {
            get {
                return ResourceManager.GetString("TITLE_VISUALIZZA_IMMAGINE", resourceCulture);
            }
        }
        
        public static string TITOLO_TOOLPTIP {
            get {
                return ResourceManager.GetString("TITOLO_TOOLPTIP", resourceCulture);
            }
        }
        
        public static string TOOLTIP_COPIA_ERRORE_IN_APPUNTI {
            get {
                return ResourceManager.GetString("TOOLTIP_COPIA_ERRORE_IN_APPUNTI", resourceCulture);
            }
        }
        
        public static string TOOLTIP_DOPPIO_CLIC_PER_MODIFICARE {
            get {
                return ResourceManager.GetString("TOOLTIP_DOPPIO_CLIC_PER_MODIFICARE", resourceCulture);
            }
        }
        
        public static string TOOLTIP_INVIA_ERRORE_ASSISTENZA {
            get {
                return ResourceManager.GetString("TOOLTIP_INVIA_ERRORE_ASSISTENZA", resourceCulture);
            }
        }
        
        public static string TOOLTIP_RUOTA_DESTRA {
            get {
                return ResourceManager.GetString("TOOLTIP_RUOTA_DESTRA", resourceCulture);
            }
        }
        
        public static string TOOLTIP_RUOTA_SINISTRA {
            get {
                return ResourceManager.GetString("TOOLTIP_RUOTA_SINISTRA", resourceCulture);
            }
        }
        
        public static string TOOLTIP_VISUALIZZA_DETTAGLI {
            get {
                return ResourceManager.GetString("TOOLTIP_VISUALIZZA_DETTAGLI", resourceCulture);
            }
        }
        
        public static string ULTIMA_MODIFICA {
            get {
                return ResourceManager.GetString("ULTIMA_MODIFICA", resourceCulture);
            }
        }
        
        public static string UM_CM {
            get {
                return ResourceManager.GetString("UM_CM", resourceCulture);
            }
        }
        
        public static string UM_CM_ANNO {
            get {
                return ResourceManager.GetString("UM_CM_ANNO", resourceCulture);
            }
        }
        
        public static string UM_KG {
            get {
                return ResourceManager.GetString("UM_KG", resourceCulture);
            }
        }
        
        public static string UM_ML {
            get {
                return ResourceManager.GetString("UM_ML", resourceCulture);
            }
        }
        
        public static string UN_ANNO {
            get {
                return ResourceManager.GetString("UN_ANNO", resourceCulture);
            }
        }
        
        public static string UN_GIORNO {
            get {
                return ResourceManager.GetString("UN_GIORNO", resourceCulture);
            }
        }
        
        public static string UN_MESE {
            get {
                return ResourceManager.GetString("UN_MESE", resourceCulture);
            }
        }
        
        public static string UNDO {
            get {
                return ResourceManager.GetString("UNDO", resourceCulture);
            }
        }
        
        public static string UNITA {
            get {
                return ResourceManager.GetString("UNITA", resourceCulture);
            }
        }
        
        public static string UNITA_GIORNO {
            get {
                return ResourceManager.GetString("UNITA_GIORNO", resourceCulture);
            }
        }
        
        public static string VALIDATION_MSG_CONTENUTO_TEMPLATE_VUOTO {
            get {
                return ResourceManager.GetString("VALIDATION_MSG_CONTENUTO_TEMPLATE_VUOTO", resourceCulture);
            }
        }
        
        public static string VALIDATION_MSG_NOME_TEMPLATE_VUOTO {
            get {
                return ResourceManager.GetString("VALIDATION_MSG_NOME_TEMPLATE_VUOTO", resourceCulture);
            }
        }
        
        public static string VALIDATION_MSG_SELEZIONARE_PRESTAZIONE {
            get {
                return ResourceManager.GetString("VALIDATION_MSG_SELEZIONARE_PRESTAZIONE", resourceCulture);
            }
        }
        
        public static string VALIDATION_MSG_SELEZIONARE_RISULTATO_ESAME {
            get {
                return ResourceManager.GetString("VALIDATION_MSG_SELEZIONARE_RISULTATO_ESAME", resourceCulture);
            }
        }
        
        public static string VALORE_NON_VALIDO {
            get {
                return ResourceManager.GetString("VALORE_NON_VALIDO", resourceCulture);
            }
        }
        
        public static string VERSUS {
            get {
                return ResourceManager.GetString("VERSUS", resourceCulture);
            }
        }
        
        public static string VISITA_SPECIALISTICA_CON_DATI {
            get {
                return ResourceManager.GetString("VISITA_SPECIALISTICA_CON_DATI", resourceCulture);
            }
        }
    }
}
