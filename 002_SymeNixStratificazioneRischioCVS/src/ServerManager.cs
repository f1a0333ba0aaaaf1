/*
 * Serves cardiovascular risk requests for diabetic patients: the public string methods take a
 * Base64 string of UTF-8 JSON, run the matching "Local" method, and return the resulting
 * EsitoOperazione as Base64 UTF-8 JSON. Database work goes through one DbInterface picked at
 * construction, which each Local method opens and closes around its work. The risk path reads the
 * patient's assessments, scores each date in CalcolaRischio from clinical data, and inserts or
 * updates SDRCValutazioni rows. In anonymization mode, patient lists are built by merging
 * demographic data from a REST service with clinical rows. AggiornaDatabase creates missing tables
 * and keys, then applies embedded SQL scripts by version number.
 */
namespace SymeNix.StratificazioneRischioCV.ServerManager
{
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anonymization;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
    using SymeNix.StratificazioneRischioCV.ServerManager.ADOModels;
    using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    public class ServerManager
    {

        /// <summary>
        /// Set to true only by the six-argument constructor; it routes list searches to the
        /// anonymization service and makes AggiornaDatabase also ensure the SDRCIdAnaList object
        /// exists.
        /// </summary>
        private bool isAnonymization;
        string anonymizationServiceToken;
        string anonymizationServiceAddress;

        /// <summary>
        /// Shared by every method of the instance. The Local methods and AggiornaDatabaseInternal
        /// open it first and close it in a finally block, and the private helpers assume the
        /// connection is already open.
        /// </summary>
        private DbInterface dbInterface = null;

        /// <summary>
        /// Only the connection string and engine code are used to build the data layer.
        /// </summary>
        public ServerManager(string connStr, int tipoDB, string filePath, string idIstanza)
        {
            this.InitConnection(connStr, tipoDB);
        }
        /// <summary>
        /// Runs the base constructor first, so the data layer exists before the service address and
        /// token are stored.
        /// </summary>
        public ServerManager(string connStr, int tipoDB, string filePath, string idIstanza, string anonymizationServiceToken, string anonymizationServiceAddress)
            : this(connStr, tipoDB, filePath, idIstanza)
        {
            this.isAnonymization = true;
            this.anonymizationServiceAddress = anonymizationServiceAddress;
            this.anonymizationServiceToken = anonymizationServiceToken;
        }
        /// <summary>
        /// The engine code chooses the implementation: DBEngineType.SQLServer selects the SQL
        /// Server class and 2 selects the Oracle class. Any other value leaves dbInterface null.
        /// </summary>
        private void InitConnection(string connStr, int tipoDB)
        {
            switch (tipoDB)
            {
                case (int)DBEngineType.SQLServer:
                    dbInterface = new SqlServerStratificazioneRischioCV(connStr);
                    break;
                case 2:
                    dbInterface = new OracleStratificazioneRischioCV(connStr);
                    break;
            }
        }


        #region AggiornaDB

        /// <summary>
        /// The result is always Base64 JSON, even on error, because exceptions from the update are
        /// turned into an EsitoOperazione with IsOK false and the exception text.
        /// </summary>
        public string AggiornaDatabase(string fakeParam)
        {
            string data;
            EsitoOperazione<bool> esito = null;
            byte[] buffer = null;
            try
            {
                esito = AggiornaDatabaseInternal();
            }
            catch (Exception ex)
            {
                esito = new EsitoOperazione<bool>();
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di aggiornamento database:" + Environment.NewLine + ex.ToString();
            }
            data = JsonConvert.SerializeObject(esito);
            buffer = System.Text.Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// Steps run in a fixed order: the SDRCValutazioni table, then its primary key, then its
        /// foreign key, then (anonymization only) SDRCIdAnaList, then the versioned scripts. Each
        /// check creates the object only if it is missing. The first failed creation returns at
        /// once with a message, so later steps are not attempted.
        /// </summary>
        private EsitoOperazione<bool> AggiornaDatabaseInternal()
        {
            EsitoOperazione<bool> esito = new EsitoOperazione<bool>();
            bool ok = false;
            try
            {
                // The connection stays open through AggiornaAMD, which runs its scripts on it, and
                // is closed in the finally block on every exit path, including the early returns.
                this.dbInterface.OpenConnection();

                ok = this.dbInterface.CheckSDRCValutazioniExist();
                if (ok == false)
                {
                    ok = this.dbInterface.CreateSDRCValutazioni();
                    if (ok == false)
                    {
                        esito.IsOK = false;
                        esito.Errore = "Impossibile procedere tabella SDRCValutazioni non creata";
                        return esito;
                    }
                }

                ok = this.dbInterface.CheckSDRCValutazioniPKExist();
                if (ok == false)
                {
                    ok = this.dbInterface.CreateSDRCValutazioniPK();
                    if (ok == false)
                    {
                        esito.IsOK = false;
                        esito.Errore = "Impossibile procedere PK SDRCValutazioni non creata";
                        return esito;
                    }
                }

                ok = this.dbInterface.CheckSDRCValutazioniFKExist();
                if (ok == false)
                {
                    ok = this.dbInterface.CreateSDRCValutazioniFK();
                    if (ok == false)
                    {
                        esito.IsOK = false;
                        esito.Errore = "Impossibile procedere FK SDRCValutazioni non creata";
                        return esito;
                    }
                }
                // SDRCIdAnaList is needed only when patient lists come from the anonymization
                // service, so plain installations never create it.
                if (this.isAnonymization)
                {
                    ok = this.dbInterface.CheckSDRCIdAnaListExist();
                    if (ok == false)
                    {
                        ok = this.dbInterface.CreateSDRCIdAnaList();
                        if (ok == false)
                        {
                            esito.IsOK = false;
                            esito.Errore = "Impossibile procedere SDRCIdAnaList non creata";
                            return esito;
                        }
                    }
                }

                // Reached only after every required object exists. An exception thrown by a script
                // lands in the catch below and sets IsOK to false.
                this.AggiornaAMD();
                esito.IsOK = true;
                esito.Result = true;
            }
            catch (Exception ex)
            {
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di aggiornamento database:" + Environment.NewLine + ex.ToString();
            }
            finally
            {
                this.dbInterface.CloseConnection();
            }
            return esito;
        }

        /// <summary>
        /// Applies embedded scripts incrementally. The stored VersioneAMD is the index of the last
        /// script applied, and each run executes only the ones after it. Example: stored version 7
        /// runs files[8], files[9] and files[10], setting VersioneAMD to 8, 9 and 10 after each
        /// one.
        /// </summary>
        private void AggiornaAMD()
        {
            string[] files = this.RiempiVettoreScriptAMD();

            // Makes sure the VersioneAMD setting exists before it is read on the next line.
            dbInterface.CreaCampoImpostazioni("VersioneAMD");

            int versione = dbInterface.GetVersioneAMD();

            // With 11 slots, any stored version of 10 or more means nothing is left to run, so the
            // assembly is not loaded.
            if ((versione + 1) >= files.Length)
                return;

            Assembly assembly = Assembly.GetExecutingAssembly();

            for (int i = versione + 1; i < files.Length; i++)
            {
                // A script missing from the resources returns null and is skipped without
                // recording its version. Later indices still run and record their own number.
                string script = this.GetEmbeddedResource(files[i], assembly);

                if (script != null)
                {
                    // Scripts are split into batches on the "**GO**" marker. Empty or
                    // whitespace-only pieces are not sent, so markers at the start or end are
                    // harmless.
                    string[] vet = script.Split(new string[] { "**GO**" }, StringSplitOptions.RemoveEmptyEntries);

                    for (int j = 0; j < vet.Length; j++)
                    {
                        if (vet[j].Trim() != "")
                            dbInterface.ExecuteCommand(vet[j]);
                    }

                    // The version is written after the script's batches, so if a batch throws, the
                    // stored version still points to the previous script and the next run repeats
                    // this one.
                    string comando = "UPDATE Impostazioni SET VersioneAMD=" + i;
                    dbInterface.ExecuteCommand(comando);
                }
            }
        }

        /// <summary>
        /// The array index is the script's version number. Slot 0 is left null because the first
        /// script is version 1. New scripts must be appended at the next index and the array size
        /// raised to match.
        /// </summary>
        private string[] RiempiVettoreScriptAMD()
        {
            string[] files = new string[11];

            files[1] = "217 - AMDSurvay.sql";
            files[2] = "218 - AMDDoctorDetails.sql";
            files[3] = "AMD_Script_Classificazioni.sql";
            files[4] = "AMD_Script_EsamiLaboratorio.sql";
            files[5] = "AMD_Script_Prestazioni.sql";
            files[6] = "AMD_ScriptNew.sql";
            files[7] = "AMD_SchedeCodifiche_REV1.sql";
            files[8] = "AMD_SchedePrestazioni_REV1.sql";
            files[9] = "AMD_ValorinNumImpostazioni_REV1.sql";
            files[10] = "AMD_SchedeCodifiche_REV2.sql";

            return files;
        }

        /// <summary>
        /// The folder depends on the global Constants.CurrentDBEngineType, not on the engine code
        /// passed to the constructor. Both must agree for the right dialect to be loaded.
        /// </summary>
        private string GetEmbeddedResource(string resourceName, Assembly assembly)
        {
            string resourcePath;

            if (Constants.CurrentDBEngineType == DBEngineType.SQLServer)
                resourcePath = "SymeNix.StratificazioneRischioCV.ServerManager.Script.SQL." + resourceName;
            else
                resourcePath = "SymeNix.StratificazioneRischioCV.ServerManager.Script.Oracle." + resourceName;

            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
            {
                // Returns null when the manifest has no resource at that path, and AggiornaAMD
                // treats that as a script to skip.
                if (stream == null)
                    return null;
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
        #endregion
        #region ImpostazioniAnagrafica

        /// <summary>
        /// Any exception here is already wrapped by GetImpostazioniAnagraficaLocal, so encoding is
        /// the only step left.
        /// </summary>
        public string GetImpostazioniAnagrafica(string fakeParam)
        {
            string data;

            EsitoOperazione<List<ImpostazioniAnagrafica>> esito = null;
            byte[] buffer = null;

            esito = GetImpostazioniAnagraficaLocal();

            data = Newtonsoft.Json.JsonConvert.SerializeObject(esito);
            buffer = System.Text.Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(buffer);
        }


        /// <summary>
        /// Public so callers can get the typed result directly. It opens and closes the connection
        /// itself, so it must not be called while another method holds the connection open.
        /// </summary>
        public EsitoOperazione<List<ImpostazioniAnagrafica>> GetImpostazioniAnagraficaLocal()
        {
            EsitoOperazione<List<ImpostazioniAnagrafica>> esito = null;
            try
            {
                dbInterface.OpenConnection();
                esito = this.GetImpostazioniAnagraficaInternal();
            }
            catch (Exception ex)
            {
                esito = new EsitoOperazione<List<ImpostazioniAnagrafica>>();
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di estrazione impostazione anagrafica:" + Environment.NewLine + ex.ToString();
            }
            finally
            {
                dbInterface.CloseConnection();
            }
            return esito;
        }

        private EsitoOperazione<List<ImpostazioniAnagrafica>> GetImpostazioniAnagraficaInternal()
        {
            EsitoOperazione<List<ImpostazioniAnagrafica>> esito = new EsitoOperazione<List<ImpostazioniAnagrafica>>();
            List<ImpostazioniAnagrafica> lista = null;
            lista = dbInterface.GetImpostazioniAnagrafica();
            esito.Result = lista;
            esito.IsOK = true;
            return esito;
        }

        #endregion
        #region ListaAnagrafica

        /// <summary>
        /// The input is Base64 of UTF-8 JSON for a FiltriRicerca object. Decoding runs outside any
        /// try block, so malformed input throws to the caller rather than returning an error
        /// result.
        /// </summary>
        public string GetListaAnagrafica(string parametriBase64)
        {
            string data;
            EsitoOperazione<List<Anagrafica>> esito = null;
            byte[] buffer = null;
            byte[] filtriRicercaBuffer = Convert.FromBase64String(parametriBase64);
            string filtriRicercaSerializzati = System.Text.Encoding.UTF8.GetString(filtriRicercaBuffer);
            JObject filtriRicercaJson= JsonConvert.DeserializeObject<JObject>(filtriRicercaSerializzati);
            FiltriRicerca filtriRicerca = filtriRicercaJson.ToObject<FiltriRicerca>();

            esito = GetListaAnagraficaLocal(filtriRicerca);

            data = Newtonsoft.Json.JsonConvert.SerializeObject(esito);
            buffer = System.Text.Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(buffer);
        }


        public EsitoOperazione<List<Anagrafica>> GetListaAnagraficaLocal(FiltriRicerca filtriRicerca)
        {
            EsitoOperazione<List<Anagrafica>> esito = null;
            try
            {
                dbInterface.OpenConnection();
                // In anonymization mode, names and other identifying fields live in the external
                // service, so the list is built by merging the service data with clinical data
                // from the database.
                if (this.isAnonymization)
                    esito = this.GetListaAnagraficaAnonymInternal(filtriRicerca) ;
                else
                esito = this.GetListaAnagraficaInternal(filtriRicerca);
            }
            catch (Exception ex)
            {
                esito = new EsitoOperazione<List<Anagrafica>>();
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di estrazione delle anagrafiche:" + Environment.NewLine + ex.ToString();
            }
            finally
            {
                dbInterface.CloseConnection();
            }
            return esito;
        }

        private EsitoOperazione<List<Anagrafica>> GetListaAnagraficaInternal(FiltriRicerca filtriRicerca)
        {
            EsitoOperazione<List<Anagrafica>> esito = null;
            List<Anagrafica> lista = null;
            lista = dbInterface.GetListaAnagrafica(filtriRicerca);
            esito = new EsitoOperazione<List<Anagrafica>>() { Result = lista, IsOK = true };
            return esito;
        }
        /// <summary>
        /// Takes one of two paths. With IdRischioPaziente set, the database filters first and the
        /// service fills demographics for the ids it returns. Otherwise the service searches by
        /// name, tax code, birth date and sex, and the database then narrows the list to those ids.
        /// Both paths leave Result null with IsOK true when nothing matches.
        /// </summary>
        private EsitoOperazione<List<Anagrafica>> GetListaAnagraficaAnonymInternal(FiltriRicerca filtriRicerca)
        {
            EsitoOperazione<List<Anagrafica>> esito = new EsitoOperazione<List<Anagrafica>>() { IsOK = true } ;
            List<int> listaIdAna = null;
            List<Anagrafica> listaAnagrafica = null;
            EsitoOperazione<List<AnagraficaDinamica>> esitoAnag = null;
            try
            {
                 if (filtriRicerca.IdRischioPaziente != null)
                {
                    // The null id list means the clinical query is not restricted to service
                    // results here. The risk filter alone decides the candidate rows.
                    listaAnagrafica = this.dbInterface.GetListaAnagraficaAnonymClinic(filtriRicerca, null);
                    if (listaAnagrafica != null && listaAnagrafica.Count > 0)
                    {
                        listaIdAna = new List<int>(listaAnagrafica.Count);
                        for (int i = 0; i < listaAnagrafica.Count; i++)
                        {
                            listaIdAna.Add(listaAnagrafica[i].IdAna);
                        }
                        // The ids are passed in database order, so each service entry's Indice is
                        // the position of its row in listaAnagrafica.
                        esitoAnag = this.GetDatiAnagraficiAnonym(filtriRicerca, listaIdAna);
                        if (esitoAnag.IsOK)
                        {
                            if (esitoAnag.Result != null)
                            {
                                int index = 0;
                                AnagraficaDinamica anagraficaDinamicaTemp = null;
                                for (int i = 0; i < esitoAnag.Result.Count; i++)
                                {
                                    anagraficaDinamicaTemp = esitoAnag.Result[i];
                                    // Indice is read from the service JSON only because
                                    // GetDatiAnagraficiAnonym adds "Indice" to the fields to read
                                    // whenever an id list is sent. It is used as a position in
                                    // listaAnagrafica. Example: ids [10, 20, 30] with service
                                    // entries Indice 0 and 2 fill rows 0 and 2.
                                    index = (int)anagraficaDinamicaTemp.Indice;
                                    this.CopyAnagDatiFieldValues(anagraficaDinamicaTemp, listaAnagrafica[index]);
                                }
                                // CopyAnagDatiFieldValues also copies Indice, so rows the service
                                // filled get a value. Rows whose Indice is still null afterward
                                // are removed.
                                listaAnagrafica.RemoveAll(p => p.Indice == null);
                                esito.Result = listaAnagrafica;
                            }
                        }
                        else
                        {
                            esito.IsOK = false;
                            esito.Errore = esitoAnag.Errore;
                        }
                    }
                }
                else
                {
                    // No id list is sent, so the service filters only on the search fields and
                    // returns every match, without Indice.
                    esitoAnag = this.GetDatiAnagraficiAnonym(filtriRicerca, null);
                    if (esitoAnag.IsOK)
                    {
                        if (esitoAnag.Result != null && esitoAnag.Result.Count > 0)
                        {
                            listaIdAna = new List<int>(esitoAnag.Result.Count);
                            for (int i = 0; i < esitoAnag.Result.Count; i++)
                            {
                                listaIdAna.Add(esitoAnag.Result[i].IdAna);
                            }
                            // The clinical query is limited to the ids the service found, in the
                            // service's order.
                            listaAnagrafica = this.dbInterface.GetListaAnagraficaAnonymClinic(filtriRicerca, listaIdAna);
                            if (listaAnagrafica != null )
                            {
                                int index = 0;
                                Anagrafica anagraficaTemp = null;
                                for (int i = 0; i < listaAnagrafica.Count; i++)
                                {
                                    anagraficaTemp = listaAnagrafica[i];
                                    // Here Indice comes from the clinical row and indexes
                                    // esitoAnag.Result. Each row's Indice must be the position of
                                    // its IdAna in listaIdAna, which is also its position in the
                                    // service result.
                                    index = (int)anagraficaTemp.Indice;
                                    this.CopyAnagDatiFieldValues(esitoAnag.Result[index], anagraficaTemp);
                                }
                            }
                            esito.Result = listaAnagrafica;
                        }
                    }
                    else
                    {
                        esito.IsOK = false;
                        esito.Errore = esitoAnag.Errore;
                    }
                }
            }
            catch(Exception ex)
            {
                esito.IsOK = false;
                esito.Errore = "Errore nel caricamento della lista dei pazienti anonimizzati." + Environment.NewLine + ex.ToString();
            }
            return esito;
        }

        /// <summary>
        /// Builds one POST to the anonymization service and returns the patients deserialized into
        /// a runtime type built from the field catalogue. A KO status, or any exception, gives IsOK
        /// false with the messages joined.
        /// </summary>
        private EsitoOperazione<List<AnagraficaDinamica>> GetDatiAnagraficiAnonym(FiltriRicerca filtriRicerca, List<int> listaIdAna)
        {
            RestManager restManagerAnonymization = null;
            WebAPIRequest requestAnonymization = null;
            ServiceResult<OutputRicercaPazienti> resultAnonymization = null;
            List<ImpostazioniAnagrafica> listaImpostazioniGroupBy = null;
            InputRicercaPazienti filtriRicercaAnag = null;
            ImpostazioniAnagrafica impAnag = null;
            List<AnagraficaDinamica> pazientiAna = null;
            EsitoOperazione<List<AnagraficaDinamica>> esitoAnonymization =  new EsitoOperazione<List<AnagraficaDinamica>>();
           
            try
            {
                // These are the fields asked of the service. The same list later limits which JSON
                // properties are read back.
                List<string> campiDaLeggere = new List<string>();
                campiDaLeggere.Add("Cognome");
                campiDaLeggere.Add("Nome");
                campiDaLeggere.Add("Sesso");
                campiDaLeggere.Add("DDN");
                campiDaLeggere.Add("CodFiscale");
                campiDaLeggere.Add("IdAna");
                campiDaLeggere.Add("IdCentro");

                // A null IdCentro puts no centre limit on the service search. The name and surname
                // are sent separately, as partial-match conditions.
                filtriRicercaAnag = new InputRicercaPazienti();
                filtriRicercaAnag.IdCentro = null;
                filtriRicercaAnag.NomeCognomeSeparati = true;
                filtriRicercaAnag.CondizioneLike = true;
                filtriRicercaAnag.Cognome = filtriRicerca.Cognome;
                filtriRicercaAnag.Nome = filtriRicerca.Nome;
                filtriRicercaAnag.CodiceFiscale = filtriRicerca.CodFiscale;
                // Birth date and sex are sent as free catalogue fields only if ListaCampiAnag has
                // an entry with that name (trimmed, any case). Without it, the filter is dropped
                // silently.
                if (filtriRicerca.DDN.HasValue)
                {
                    impAnag = filtriRicerca.ListaCampiAnag.Find(l => l.Nome.Trim().ToUpper() == "DDN");
                    if (impAnag != null)
                    {
                        if (filtriRicercaAnag.CampiLiberi == null)
                            filtriRicercaAnag.CampiLiberi = new List<KeyValuePair<ImpostazioniAnagrafica, object>>();
                        filtriRicercaAnag.CampiLiberi.Add(new KeyValuePair<ImpostazioniAnagrafica, object>(impAnag, filtriRicerca.DDN.Value));
                    }
                }
                if (!string.IsNullOrWhiteSpace(filtriRicerca.Sesso))
                {
                    impAnag = filtriRicerca.ListaCampiAnag.Find(l => l.Nome.Trim().ToUpper() == "SESSO");
                    if (impAnag != null)
                    {
                        if (filtriRicercaAnag.CampiLiberi == null)
                            filtriRicercaAnag.CampiLiberi = new List<KeyValuePair<ImpostazioniAnagrafica, object>>();
                        filtriRicercaAnag.CampiLiberi.Add(new KeyValuePair<ImpostazioniAnagrafica, object>(impAnag, filtriRicerca.Sesso));
                    }
                }
                // Unlike the lookups above, this match on Nome is exact and case-sensitive, so
                // catalogue entries spelled differently are not selected.
                listaImpostazioniGroupBy = filtriRicerca.ListaCampiAnag.Where(x => campiDaLeggere.Contains(x.Nome)).ToList();
                filtriRicercaAnag.CampiDaLeggere = campiDaLeggere;

                restManagerAnonymization = new RestManager(this.anonymizationServiceAddress);
                requestAnonymization = new WebAPIRequest(this.anonymizationServiceToken);
                requestAnonymization.CampiAnagrafica = filtriRicerca.ListaCampiAnag;//impostazioni catalogo
                requestAnonymization.FieldsToSelect = listaImpostazioniGroupBy; //Campi da leggere
                requestAnonymization.InputRicerca = filtriRicercaAnag; //Parametri di ricerca
                requestAnonymization.ListaIdAna = listaIdAna;

                // The request is wrapped in an object with a single _Model property before the
                // call is made.
                JObject modell = JObject.FromObject(new { _Model = requestAnonymization });
                resultAnonymization = restManagerAnonymization.ExecuteRequest<JObject, ServiceResult<OutputRicercaPazienti>>("AnagraficaAnonym", "GetListaPazienti", modell, "POST");
                if (resultAnonymization.Status == Status.KO)
                {
                    esitoAnonymization.IsOK = false;
                    esitoAnonymization.Errore = resultAnonymization.StatusMessage;
                    // The status message comes first, then each non-blank exception message on its
                    // own line.
                    if (resultAnonymization.ThrownException != null && resultAnonymization.ThrownException.Messages != null)
                    {
                        for (int i = 0; i < resultAnonymization.ThrownException.Messages.Count; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(resultAnonymization.ThrownException.Messages[i]))
                            {
                                esitoAnonymization.Errore = esitoAnonymization.Errore + Environment.NewLine + resultAnonymization.ThrownException.Messages[i];
                            }
                        }
                    }
                    return esitoAnonymization;
                }
                // If no patients are found, pazientiAna stays null, so the caller gets IsOK true
                // with a null Result.
                if (resultAnonymization.Result != null && resultAnonymization.Result.NumeroPazientiTrovati > 0)
                {
                    ModelGenerator modelGenerator = new ModelGenerator("Anagrafica", filtriRicerca.ListaCampiAnag);         
                    // "Indice" is added after the request has been sent, so it only widens what is
                    // read back from the JSON. It is needed to map each entry to its position in
                    // listaIdAna.
                    if (listaIdAna != null && listaIdAna.Count > 0)
                    {
                        campiDaLeggere.Add("Indice");
                    }
                    var contractResolver = new AnagraficaContractResolver(campiDaLeggere);
                    var settings = new JsonSerializerSettings { ContractResolver = contractResolver };
                    // Each patient is a separate JSON string, deserialized into the generated
                    // class and cast to AnagraficaDinamica. The cast fails if the generated type
                    // does not derive from it.
                    pazientiAna = resultAnonymization.Result.PazientiJson.Select(ana => (AnagraficaDinamica)JsonConvert.DeserializeObject(ana, modelGenerator.ClassType, settings)).ToList();
                }
                esitoAnonymization.Result = pazientiAna;
                esitoAnonymization.IsOK = true;
            }
            catch (Exception ex)
            {
                esitoAnonymization.IsOK = false;
                esitoAnonymization.Errore = "[GetDatiAnagraficiAnonym]" + Environment.NewLine + ex.ToString();
            }
            return esitoAnonymization;
        }

        /// <summary>
        /// Copies Indice and the five demographic fields onto the clinical row. IdAna and the
        /// clinical fields of dest stay unchanged.
        /// </summary>
        private void CopyAnagDatiFieldValues(AnagraficaBase source,Anagrafica dest)
        {
            dest.Indice = source.Indice;
            dest.CodFiscale = source.CodFiscale;
            dest.Cognome = source.Cognome;
            dest.DDN = source.DDN;
            dest.Nome = source.Nome;
            dest.Sesso = source.Sesso;
        }
        #endregion

        #region TipoDiabete

        /// <summary>
        /// The payload is a bare JSON number (the patient IdAna) wrapped in Base64 of UTF-8, not a
        /// JSON object.
        /// </summary>
        public string GetTipoDiabete(string parametriBase64)
        {
            string data;

            EsitoOperazione<AnamnesiDiabetologica> esito = null;
            byte[] buffer = null;
            byte[] idAnaBuffer = Convert.FromBase64String(parametriBase64);
            string idAnaSerializzato = System.Text.Encoding.UTF8.GetString(idAnaBuffer);
            JValue idAnaJson = JsonConvert.DeserializeObject<JValue>(idAnaSerializzato);
            int idAna = idAnaJson.ToObject<int>();

            esito = GetTipoDiabeteLocal(idAna);

            data = Newtonsoft.Json.JsonConvert.SerializeObject(esito);
            buffer = System.Text.Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(buffer);
        }


        public EsitoOperazione<AnamnesiDiabetologica> GetTipoDiabeteLocal(int idAna)
        {
            EsitoOperazione<AnamnesiDiabetologica> esito = null;
            try
            {
                dbInterface.OpenConnection();
                esito = this.GetTipoDiabeteInternal(idAna);
            }
            catch (Exception ex)
            {
                esito = new EsitoOperazione<AnamnesiDiabetologica>();
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di estrazione delle anagrafiche:" + Environment.NewLine + ex.ToString();
            }
            finally
            {
                dbInterface.CloseConnection();
            }
            return esito;
        }

        private EsitoOperazione<AnamnesiDiabetologica> GetTipoDiabeteInternal(int idAna)
        {
            EsitoOperazione<AnamnesiDiabetologica> esito = null;
            AnamnesiDiabetologica anamnesi = null;
            // The diagnosis is looked up as of the current moment, while CalcolaRischio asks for
            // it as of each assessment date.
            anamnesi = dbInterface.GetTipoDiabete(idAna, System.DateTime.Now);
            esito = new EsitoOperazione<AnamnesiDiabetologica>() { Result = anamnesi , IsOK = true};
            return esito;
        }

        #endregion

        #region ListaRischiPaziente

        /// <summary>
        /// The payload must be a JSON object with "anagrafica", "login" and "nuovoRischio"
        /// properties. A missing property makes GetValue return null and the ToObject call throw.
        /// </summary>
        public string GetListaRischiPaziente(string parametriBase64)
        {
            string data;
            EsitoOperazione<List<SDRCValutazioni>> esito = null;
            byte[] buffer = null;

            Anagrafica anagrafica = null;
            UtenteLogin login = null;
            bool nuovoRischio = false;

            byte[] parametriBuffer = Convert.FromBase64String(parametriBase64);
            string parametriSerializzati = System.Text.Encoding.UTF8.GetString(parametriBuffer);
            JObject parametriJson = JsonConvert.DeserializeObject<JObject>(parametriSerializzati);


            anagrafica = parametriJson.GetValue("anagrafica").ToObject<Anagrafica>();
            login = parametriJson.GetValue("login").ToObject<UtenteLogin>();
            nuovoRischio = parametriJson.GetValue("nuovoRischio").ToObject<bool>();

            esito = GetListaRischiPazienteLocal(anagrafica, login, nuovoRischio);

            data = Newtonsoft.Json.JsonConvert.SerializeObject(esito);
            buffer = System.Text.Encoding.UTF8.GetBytes(data);
            return Convert.ToBase64String(buffer);
        }


        /// <summary>
        /// Returns the assessments in this order: a new one for today if one was created, then each
        /// stored one recalculated. Every assessment is written back, inserted or updated.
        /// </summary>
        public EsitoOperazione<List<SDRCValutazioni>> GetListaRischiPazienteLocal(Anagrafica anagrafica, UtenteLogin login, bool nuovoRischio)
        {
            EsitoOperazione<List<SDRCValutazioni>> esito = new EsitoOperazione<List<SDRCValutazioni>>();
            try
            {
                dbInterface.OpenConnection();
                SDRCValutazioni rischio = null;
                // Only the first element's DataScore is checked below, so the list is expected to
                // start with the latest assessment.
                List<SDRCValutazioni> rischiAggiornabili = this.GetListaRischiDaCalcolare(anagrafica.IdAna);
        
                esito.Result = new List<SDRCValutazioni>();

                if (nuovoRischio)
                {
                    // Prevents a second assessment for the same day: a new one is created only
                    // when none exist or the first is not dated today.
                    if (rischiAggiornabili.Count == 0 || rischiAggiornabili[0].DataScore != DateTime.Now.Date)
                    {

                        rischio = this.CalcolaRischio(anagrafica, DateTime.Now.Date);
                        esito.Result.Add(rischio);

                        // A new assessment has no previous score, so VecchioScore equals the fresh
                        // score. Recalculated ones below keep the stored score as VecchioScore for
                        // comparison.
                        rischio.VecchioScore = rischio.Score;
                        rischio.DataScore = DateTime.Now.Date;
                        rischio.IdLoginInput = login.IdLogin;
                        rischio.DataInput = System.DateTime.Now;
                        // login.IdCentro is cast from a nullable value. A null centre throws here
                        // and the whole call returns the error result.
                        rischio.IdCentro = (int)login.IdCentro;
                        rischio.IdAna = anagrafica.IdAna;
                        this.dbInterface.InsertSDRCValutazioni(rischio);
                    }
                }


                // Every stored assessment is rescored with today's data for its own date and
                // updated, so results can change when clinical records within its window are added
                // later.
                for (int i = 0; i < rischiAggiornabili.Count; i++)
                {
                    rischio = this.CalcolaRischio(anagrafica, rischiAggiornabili[i].DataScore);
                    rischio.VecchioScore = rischiAggiornabili[i].Score;
                    esito.Result.Add(rischio);
                    rischio.DataScore = rischiAggiornabili[i].DataScore;
                    rischio.IdLoginInput = login.IdLogin;
                    rischio.DataInput = System.DateTime.Now;
                    rischio.IdCentro = (int)login.IdCentro;
                    rischio.IdAna = anagrafica.IdAna;
                    this.dbInterface.UpdateSDRCValutazioni(rischio);
                }
                esito.IsOK = true;
            }
            catch (Exception ex)
            {
                // A fresh result is created so that no partial list is returned alongside the
                // error.
                esito = new EsitoOperazione<List<SDRCValutazioni>>();
                esito.IsOK = false;
                esito.Errore = "Errore nella procedura di calcolo del rischio:" + Environment.NewLine + ex.ToString();
            }
            finally
            {
                dbInterface.CloseConnection();
            }
            return esito;
        }

        #endregion

        #region CalcoloRischio

        private List<SDRCValutazioni> GetListaRischiDaCalcolare (int idAna)
        {
            return this.dbInterface.GetListaRischiDaCalcolare(idAna);
        }
        /// <summary>
        /// Gives a risk class: 3 when enough risk factors or any organ-damage finding is present, 0
        /// with an Alert when data is missing, 2 or 1 otherwise. It fills the result with each
        /// input used. Dates and windows count back from dataRischio: two years for most values,
        /// five for smoking. It needs an open connection.
        /// </summary>
        private SDRCValutazioni CalcolaRischio(Anagrafica anagrafica, DateTime dataRischio)
        {
            SDRCValutazioni rischio = new SDRCValutazioni();
  
            // ok turns false when required data is missing, and motivoOk lists each missing item
            // for the Alert message.
            bool ok = true;
            string motivoOk = "";

            //Calcolo eta
            if (anagrafica.DDN == null)
            {
                // Age drives several rules, so without a birth date the score stays 0 and the
                // method returns with only IdAna, DataScore and Alert set.
                rischio.Score = 0;
                rischio.IdAna = anagrafica.IdAna;
                rischio.DataScore = dataRischio;
                rischio.Alert = string.Format("Impossibile procedere con il calcolo del rischio per la data {0}.\r\nIl paziente non ha specificato la data di nascita.", dataRischio.ToShortDateString());
                return rischio;
            }
            rischio.Eta = this.CalcolaEta(anagrafica.DDN.Value, dataRischio);
            // Only diabetes codes 2 to 5 are scored. Code 5 uses age 50 for the thresholds below,
            // while the other codes use 35.
            AnamnesiDiabetologica tipoDiabete = this.dbInterface.GetTipoDiabete(anagrafica.IdAna, dataRischio);
            if (tipoDiabete == null || tipoDiabete.TipoDiabete < 2 || tipoDiabete.TipoDiabete > 5)
            {
                rischio.Score = 0;
                rischio.IdAna = anagrafica.IdAna;
                rischio.DataScore = dataRischio;
                rischio.Alert = string.Format("Impossibile procedere con il calcolo del rischio per la data {0}.\r\nIl paziente non ha una diagnosi di diabete di tipo 1 o 2.", dataRischio.ToShortDateString());
                rischio.Diabete = tipoDiabete;
                return rischio;
            }
            rischio.CVD = new ObservableCollection<SchedeCodificheDati>(this.dbInterface.CheckCVD(anagrafica.IdAna, dataRischio));
            int majorRiskPresenti = 0;
            rischio.Diabete = tipoDiabete;
            // First major factor: age at the assessment date. Example: code 5 at age 49 does not
            // count, while code 3 at age 35 does.
            if ((tipoDiabete.TipoDiabete == 5 && rischio.Eta >= 50) || (tipoDiabete.TipoDiabete != 5 && rischio.Eta >= 35))
            {
                rischio.EtaTarget = true;
                majorRiskPresenti++;
            }
            else
            {
                rischio.EtaTarget = false;
            }
               

            // Second major factor: a hypertension drug in the last two years, a systolic reading
            // above 140 or a diastolic reading above 90, using the latest reading of each.
            rischio.Ipertensione = new ObservableCollection<FarmaciDati>(this.dbInterface.CheckPrescrizioneIpertensione(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio));

            rischio.PAS = this.dbInterface.GetUltimoPAS(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            rischio.PAD = this.dbInterface.GetUltimoPAD(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            if (rischio.PAS != null)
                rischio.PAS.FuoriTarget = (rischio.PAS != null && rischio.PAS.Valore > 140);
            if (rischio.PAD != null)
                rischio.PAD.FuoriTarget = (rischio.PAD != null && rischio.PAD.Valore > 90);


            // When hypertension does not count, missing pressure readings mark the data
            // incomplete. If both are present and within target, nothing is added.
            if ((rischio.Ipertensione != null && rischio.Ipertensione.Count > 0) ||
                (rischio.PAS != null && rischio.PAS.Valore > 140) ||
                (rischio.PAD != null && rischio.PAD.Valore > 90))
            {
                majorRiskPresenti++;
            }
            else if ((rischio.PAD == null && rischio.PAS == null) ||
                    (rischio.PAD == null && !rischio.PAS.FuoriTarget) ||
                    (!rischio.PAD.FuoriTarget && rischio.PAS == null))
            {
                ok = false;
                if (rischio.PAD == null)
                    motivoOk += "\r\n- Pressione Diastolica";
                if (rischio.PAS == null)
                    motivoOk += "\r\n- Pressione Sistolica";
            }

            // Third major factor: a lipid drug in the two-year window or LDL above 130. A missing
            // LDL marks the data incomplete only when no lipid drug was found.
            rischio.Dislipidemia = new ObservableCollection<FarmaciDati>(this.dbInterface.CheckPrescrizioneDislipidemia(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio));
            rischio.LDL = this.dbInterface.GetUltimoLDL(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            if (rischio.LDL != null)
                rischio.LDL.FuoriTarget = (rischio.LDL != null && rischio.LDL.Valore > 130);

            if ((rischio.Dislipidemia != null && rischio.Dislipidemia.Count > 0) ||
                (rischio.LDL != null && rischio.LDL.Valore > 130))
            {
                majorRiskPresenti++;
            }
            else if (rischio.LDL == null )
            {
                ok = false;
                motivoOk += "\r\n- Colesterolo LDL";
            }
            // Fourth major factor: smoking in a five-year window. Unlike other values, FuoriTarget
            // is used as read from the database and not computed here, and a record with no Data
            // counts as missing.
            rischio.Fumo = this.dbInterface.GetUltimoFumo(anagrafica.IdAna, dataRischio.AddYears(-5), dataRischio);
            if (rischio.Fumo == null || rischio.Fumo.Data == null)
            {
                ok = false;
                motivoOk += "\r\n- Fumatore";
            }
            else if (rischio.Fumo.FuoriTarget)
            {
                majorRiskPresenti++;
            }

            // Fifth major factor: BMI of 30 or more. A missing BMI always marks the data
            // incomplete.
            rischio.BMI = this.dbInterface.GetUltimoBMI(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            if (rischio.BMI != null)
                rischio.BMI.FuoriTarget = (rischio.BMI != null && rischio.BMI.Valore >= 30);
            if (rischio.BMI == null )
            {
                ok = false;
                motivoOk += "\r\n- BMI";
            }
            else if (rischio.BMI.Valore >= 30)
            {
                majorRiskPresenti++;
            }

            // HbA1c is stored on the result for display and does not enter the score.
            rischio.HbA1c = this.dbInterface.GetUltimoHbA1c(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);

            // Counts how many of the five major factors above apply, from 0 to 5.
            rischio.MajorRiskPresenti = majorRiskPresenti;

            // GFR
            bool fr = false;
            // fr collects organ-damage findings (proteinuria, low eGFR, left ventricular
            // hypertrophy, retinopathy). Any one of them makes the score 3.
            List<ValoriNumDati> listaProteinuria = this.dbInterface.GetUltimoProteinuria(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            bool fuoriTarget = false;
            if (listaProteinuria != null && listaProteinuria.Count > 0)
            {
                rischio.Proteinuria = listaProteinuria[0];
                foreach (ValoriNumDati proteinuria in listaProteinuria)
                {
                    // Each code has its own cut-off: 30 for the first group, 20 for the second,
                    // and for AMD911 2.5 when Sesso is "M", otherwise 3.5. Other codes never count
                    // as out of target.
                    switch (proteinuria.CodiceAMD)
                    {
                        case "AMD026":
                        case "AMD023":
                        case "AMD910":
                            fuoriTarget = proteinuria.Valore >= 30;
                            break;
                        case "AMD024":
                        case "AMD111":
                            fuoriTarget = proteinuria.Valore >= 20;
                            break;
                        case "AMD911":
                            fuoriTarget = proteinuria.Valore >= ((anagrafica.Sesso == "M") ? 2.5 : 3.5);
                            break;
                    }
                    // The first reading over its cut-off replaces the default (the first list
                    // element) and stops the scan. If none passes, the first element is kept with
                    // whatever FuoriTarget it was loaded with.
                    if (fuoriTarget)
                    {
                        rischio.Proteinuria = proteinuria;
                        rischio.Proteinuria.FuoriTarget = fuoriTarget;
                        break;
                    }
                }
                fr = rischio.Proteinuria.FuoriTarget;
            }
            else
            {
                ok = false;
                motivoOk += "\r\n- Proteinuria";
            }

            // The newer of the two readings is used, and on equal dates the stored eGFR wins. A
            // creatinine reading newer than eGFR is turned into an estimated eGFR, and a value
            // below 30 counts as organ damage.
            ValoriNumDati eGFR = this.dbInterface.GetUltimoEGFR(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);
            ValoriNumDati creatinina = this.dbInterface.GetUltimaCreatinina(anagrafica.IdAna, dataRischio.AddYears(-2), dataRischio);

            if (eGFR != null && ((creatinina != null && eGFR.Data >= creatinina.Data) || creatinina == null))
            {
                rischio.eGFR = eGFR;
                rischio.eGFR.FuoriTarget = eGFR.Valore < 30;
                if (!fr) fr = rischio.eGFR.FuoriTarget;
            }
            else if (creatinina != null && ((eGFR != null && eGFR.Data < creatinina.Data) || eGFR == null))
            {
                // Returns null when the birth date is missing or not before the creatinine date,
                // and that counts as missing eGFR.
                double? egfr = this.ClearanceCreatinina(anagrafica.DDN, anagrafica.Sesso, creatinina.Valore, creatinina.Data);
                if (egfr != null)
                {
                    ValoriNumDati tempEGFR = new ValoriNumDati();
                    tempEGFR.Descrizione = "eGFR-CKDEpi";
                    tempEGFR.UM = "ml/min";
                    tempEGFR.Valore = egfr.Value;
                    tempEGFR.Data = creatinina.Data;
                    rischio.eGFR = tempEGFR;
                    rischio.eGFR.FuoriTarget = tempEGFR.Valore < 30;
                    if (!fr) fr = rischio.eGFR.FuoriTarget;
                }
                else
                {
                    ok = false;
                    motivoOk += "\r\n- eGFR";
                }
            }
            else if (eGFR == null && creatinina == null)
            {
                ok = false;
                motivoOk += "\r\n- eGFR";
            }

            // Any left ventricular hypertrophy record in the assessment window counts as organ
            // damage.
            rischio.IpertrofiaVentricolareSinistra = new ObservableCollection<SchedeCodificheDati>(this.dbInterface.CheckIpertrofiaVentricolareSinistra(anagrafica.IdAna, dataRischio));
            if (!fr)
             fr = (rischio.IpertrofiaVentricolareSinistra != null && rischio.IpertrofiaVentricolareSinistra.Count > 0);

            rischio.Retinopatia = new ObservableCollection<SchedeCodificheDati>(this.dbInterface.CheckRetinopatia(anagrafica.IdAna, dataRischio));
            if (rischio.Retinopatia == null || rischio.Retinopatia.Count == 0)
            {
                // When no retinopathy is recorded, a "no retinopathy" record is enough to count
                // the data as present. It is added to the list for display but does not set fr.
                SchedeCodificheDati risNessunaRetinopatia = this.dbInterface.CheckNoRetinopatia(anagrafica.IdAna, dataRischio);
                if (risNessunaRetinopatia is SchedeCodificheDati)
                {
                    rischio.Retinopatia.Add(risNessunaRetinopatia);
                }
                else
                {
                    ok = false;
                    motivoOk += "\r\n- Diagnosi di Retinopatia (o di non retinopatia negli ultimi 3 anni)";
                }
            }
            else
            {
                if (!fr)
                    fr = rischio.Retinopatia != null && rischio.Retinopatia.Count > 0;
            }

            // Age at diagnosis and years since diagnosis feed both the early-onset rule and the
            // score 1 and 2 rules below.
            int etaDAportatore = -1, anniDAportatore = -1;
            etaDAportatore = this.CalcolaEta(anagrafica.DDN.Value, tipoDiabete.DataDiabete);
            anniDAportatore = tipoDiabete.AnniDiabete(dataRischio);
            bool eop = false;
            if (tipoDiabete.TipoDiabete != 5)
            {
                // Early onset with long duration (diagnosed before age 10 and more than 20 years
                // of disease) applies only to codes other than 5, and alone gives score 3.
                // Example: diagnosed at 8, 22 years of disease gives eop true.
                if (etaDAportatore < 10 && anniDAportatore > 20)
                {
                    eop = true;
                }

                rischio.EarlyOnsetT1DMLongDuration = new SDRCDettaglioValutazione();
                rischio.EarlyOnsetT1DMLongDuration.Dato = eop ? "Sì" : "No";
            }

            // Score 3 is checked before data completeness, so a patient with a proven high-risk
            // finding is classed even when other data is missing.
            if (majorRiskPresenti >= 3 || eop || fr || (rischio.CVD != null && rischio.CVD.Count > 0))
            {
                rischio.Score = 3;
            }
            else if (!ok)
            {
                // Reached only without any score-3 finding. The Alert lists every missing item
                // collected in motivoOk.
                rischio.Score = 0;
                rischio.Alert = string.Format("Non è possibile stabilire la classe di rischio, poiché non sono presenti uno o più dati che concorrono al calcolo del rischio.\r\nPer poter proseguire con il calcolo del rischio valorizzare i seguenti dati mancanti:{0}",motivoOk);
            }
            else if (anniDAportatore >= 10 && majorRiskPresenti < 3 && majorRiskPresenti > 0)
            {
                // Ten or more years of diabetes with one or two major factors gives score 2.
                rischio.Score = 2;
            }
            else if ((anniDAportatore < 10 && ((tipoDiabete.TipoDiabete != 5 && etaDAportatore < 35) || (tipoDiabete.TipoDiabete == 5 && etaDAportatore < 50))) ||
                    (anniDAportatore < 10 && ((tipoDiabete.TipoDiabete != 5 && etaDAportatore >= 35) || (tipoDiabete.TipoDiabete == 5 && etaDAportatore >= 50))) ||
                    (anniDAportatore >= 10 && ((tipoDiabete.TipoDiabete != 5 && etaDAportatore < 35) || (tipoDiabete.TipoDiabete == 5 && etaDAportatore < 50))))               
            {
                // The three alternatives reduce to fewer than 10 years of diabetes, or 10 or more
                // years with diagnosis before 35 (before 50 for code 5). Example: 12 years of
                // disease, diagnosed at 30, no major factor gives score 1.
                rischio.Score = 1;
            }
            else
            {
                // Only left: 10 or more years of diabetes, diagnosis at or after the age
                // threshold, and no major factor, since one or two factors would have given score
                // 2.
                rischio.Score = 0;
                rischio.Alert = "Non è possibile stabilire la classe di rischio";
            }
            return rischio;
        }

        /// <summary>
        /// Counts whole years, minus one if the birthday has not yet come in the target year.
        /// Example: born 15 March, on 14 March forty years later the age is 39. A 29 February
        /// birthday counts only from 1 March in non-leap years.
        /// </summary>
        private int CalcolaEta(DateTime ddn, DateTime data)
        {
            int eta = 0;
            eta = data.Year - ddn.Year;
            if (data.Month < ddn.Month || (data.Month == ddn.Month && data.Day < ddn.Day))
                eta--;
            return eta;
        }

        /// <summary>
        /// Estimates eGFR from serum creatinine, sex and age at the measurement date with a
        /// two-slope formula. The knee is at 0.9 for "M" and 0.7 for any other value of sesso. The
        /// exponent is steeper above the knee, and each year of age multiplies the result by 0.993.
        /// </summary>
        private double? ClearanceCreatinina(DateTime? DDN, string sesso, double Creatininina, DateTime dataCreatinina)
        {
            if (DDN == null)
                return null;
            if (DDN.Value >= dataCreatinina)
                return null;
            double? clearanceCreatinina = null;
            int eta = this.CalcolaEta(DDN.Value, dataCreatinina);
            if (sesso == "M")
            {
                if (Creatininina < 0.9)
                {
                    // Example: male, creatinine 0.9, age 60 uses the lower exponent branch. At the
                    // knee the ratio is 1, so both branches give 141 × 0.993^60 ≈ 141 × 0.656 ≈
                    // 92.5, which is at least 30 and so not flagged.
                    clearanceCreatinina = 141 * Math.Pow(Creatininina / 0.9, -0.411) * Math.Pow(0.993, eta);
                }
                else
                {
                    clearanceCreatinina = 141 * Math.Pow(Creatininina / 0.9, -1.209) * Math.Pow(0.993, eta);
                }
            }
            else
            {
                // The same form with base 144, knee 0.7 and a gentler lower exponent, applied to
                // every sesso value other than "M".
                if (Creatininina < 0.7)
                {
                    clearanceCreatinina = 144 * Math.Pow(Creatininina / 0.7, -0.329) * Math.Pow(0.993, eta);
                }
                else
                {
                    clearanceCreatinina = 144 * Math.Pow(Creatininina / 0.7, -1.209) * Math.Pow(0.993, eta);
                }
            }
            return clearanceCreatinina;
        }

        #endregion
    }
}
