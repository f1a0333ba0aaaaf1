/*
 * Declares the data-access contract that the risk-stratification server code depends on. The
 * members fall into four groups: connection and transaction control, schema checks and creation
 * for the SDRC tables, patient and setting lookups, and per-patient clinical queries bounded by
 * dates. The group ends with insert and update of SDRCValutazioni records. The interface is
 * internal, so only code in this assembly can implement or consume it.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using System;
using System.Collections.Generic;

namespace SymeNix.StratificazioneRischioCV.ServerManager.ADOModels
{
    internal interface DbInterface
    {
        /// <summary>
        /// None of these members take arguments, so any open connection or active transaction lives
        /// inside the implementing object and is shared by every later call on that same instance.
        /// </summary>
        void OpenConnection();
        void CloseConnection();
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        /// <summary>
        /// Each Check method here is declared alongside a Create method for the same table, primary
        /// key, foreign key or list; both return bool.
        /// </summary>
        bool CheckSDRCValutazioniExist();
        bool CreateSDRCValutazioni();
        bool CheckSDRCValutazioniPKExist();
        bool CreateSDRCValutazioniPK();
        bool CheckSDRCValutazioniFKExist();
        bool CreateSDRCValutazioniFK();
        bool CheckSDRCIdAnaListExist();
        bool CreateSDRCIdAnaList();
        /// <summary>
        /// The field name is passed as a plain string, with no type or size parameter.
        /// </summary>
        bool CreaCampoImpostazioni(string nomecampo);
        int GetVersioneAMD();
        int ExecuteCommand(string query);
        List<ImpostazioniAnagrafica> GetImpostazioniAnagrafica();
        List<Anagrafica> GetListaAnagrafica(FiltriRicerca filtriRicerca);
        List<SDRCValutazioni> GetListaRischiDaCalcolare(int idAna);
        /// <summary>
        /// Unlike GetListaAnagrafica, this takes an explicit list of patient ids in addition to the
        /// search filters.
        /// </summary>
        List<Anagrafica> GetListaAnagraficaAnonymClinic(FiltriRicerca filtriRicerca, List<int> listaIdAna);
        AnamnesiDiabetologica GetTipoDiabete(int idAna, DateTime data);
        /// <summary>
        /// These queries take a start and end date, while the Check methods from
        /// CheckIpertrofiaVentricolareSinistra onward take a single calculation date instead.
        /// </summary>
        List<FarmaciDati> CheckPrescrizioneIpertensione(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoPAS(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoPAD(int idAna, DateTime dataInizio, DateTime dataFine);
        List<FarmaciDati> CheckPrescrizioneDislipidemia(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoLDL(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoBMI(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoHbA1c(int idAna, DateTime dataInizio, DateTime dataFine);
        /// <summary>
        /// Smoking returns an SDRCDettaglioValutazione, and proteinuria returns a list, whereas the
        /// other Ultimo getters return one ValoriNumDati.
        /// </summary>
        SDRCDettaglioValutazione GetUltimoFumo(int idAna, DateTime dataInizio, DateTime dataFine);
        List<ValoriNumDati> GetUltimoProteinuria(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimoEGFR(int idAna, DateTime dataInizio, DateTime dataFine);
        ValoriNumDati GetUltimaCreatinina(int idAna, DateTime dataInizio, DateTime dataFine);
        List<SchedeCodificheDati> CheckIpertrofiaVentricolareSinistra(int idAna, DateTime dataCalcoloRischio);
        List<SchedeCodificheDati> CheckRetinopatia(int idAna, DateTime dataCalcoloRischio);
        SchedeCodificheDati CheckNoRetinopatia(int idAna, DateTime dataCalcoloRischio);
        List<SchedeCodificheDati> CheckCVD(int idAna, DateTime dataCalcoloRischio);
        /// <summary>
        /// Insert and update both take a whole SDRCValutazioni item and return an int.
        /// </summary>
        int InsertSDRCValutazioni(SDRCValutazioni item);
        int UpdateSDRCValutazioni(SDRCValutazioni item);
    }
}
