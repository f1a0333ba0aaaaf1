/*
 * Declares the abstract data-access contract for logins, operators, centres, permission sets,
 * login types, module settings and activity logging, built on BaseDataAccess, which receives a
 * connection string and database engine type from the constructors. Every operation is abstract,
 * so a concrete subclass supplies the queries for one engine while callers such as ManagerUtenti
 * work only through this type. The manager uses methods that return int as step results: in the
 * LDAP login path, a value above zero lets the next write in the same transaction run. The manager
 * calls connection and transaction control (OpenConnection, BeginTransaction, CommitTransaction,
 * RollbackTransaction, CloseConnection) around these methods, and this class inherits those
 * members rather than declaring them.
 */
using System;
using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;


namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels
{
    /// <summary>
    /// Subclasses must implement every member in the region below; the class cannot be
    /// instantiated, and all its constructors are protected, so only derived types choose how the
    /// connection is built.
    /// </summary>
    public abstract class ADOUtenti : BaseDataAccess
    {

        /// <summary>
        /// Static and not readonly, so all instances share one value and any assignment changes it
        /// for every subclass in the process.
        /// </summary>
        internal static string AssemblyNamespace = "SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Queries";

        #region Metodi ADO

        internal abstract int? GetIdLogin(string userName);

        internal abstract Utente GetUtenteLogin(int idLogin);

        internal abstract Utente GetUtenteLogin(string userName);

        internal abstract MMG GetDatiLoginMMG(int idLogin);

        internal abstract LoginCentro GetLoginCentro(int idLogin, int idCentro);

        internal abstract int UpdateDataUltimoAccesso(int idLogin);

        internal abstract int ChangePassword(int idLogin, string password);

        internal abstract int ChangePasswordOld(int idLogin, string password);

        internal abstract List<PermessoDatoExt> GetPermessiUtente(int idLogin);

        /// <summary>
        /// The overload taking a centre returns PermessoDato2Ext rows rather than PermessoDatoExt,
        /// so per-centre permissions use a different shape from login-wide ones; the same split
        /// runs through the insert and update overloads below.
        /// </summary>
        internal abstract List<PermessoDato2Ext> GetPermessiUtente(int idLogin, int idCentro);

        internal abstract List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin);

        internal abstract List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin, int idCentro);


        internal abstract List<PermessoDatoOggetto> GetPermessiOggetti();

        internal abstract int InsertPermessiUtenteAltroCentro(PermessoDato2Ext permesso);

        internal abstract int UpdatePermessiUtenteAltroCentro(PermessoDato2Ext permesso);


        internal abstract int InsertPermessiUtente(PermessoDatoExt permesso);

        internal abstract int UpdatePermessiUtente(PermessoDatoExt permesso);

        internal abstract int InsertPermessiUtente(List<PermessoDato2Ext> listaPermessi);

        internal abstract int InsertPermessiUtente(List<PermessoDatoExt> listaPermessi);

        internal abstract int DeletePermessiUtente(int idLogin);

        internal abstract int DeletePermessiUtente(int idLogin, int idCentro);


        internal abstract List<UtenteLista> GetListaUtenti(UtenteListaFilter utenteListaFilter);

        internal abstract UtentePassword GetPassword(int idLogin);


        internal abstract LoginOperatore GetLoginOperatore(int idLogin, int idOper);

        internal abstract List<LoginCentro> GetLoginCentri(int idLogin);

        internal abstract int InsertLoginCentro(LoginCentro loginCentro);

        internal abstract int UpdateLoginCentro(LoginCentro loginCentro);

        internal abstract int DeleteLoginCentro(int idLogin, int idCentro);

        internal abstract bool CheckLoginExist(string login);

        /// <summary>
        /// The LDAP login path calls InsertLogin and then InsertOperatore on the same
        /// LoginOperatore inside one transaction, and reads IdLogin from that object afterwards; a
        /// result of zero or less stops the later steps.
        /// </summary>
        internal abstract int InsertLogin(LoginOperatore loginOperatore);

        /// <summary>
        /// UpdateLogin and UpdateOperatore are paired the same way when an existing LDAP user is
        /// refreshed.
        /// </summary>
        internal abstract int UpdateLogin(LoginOperatore loginOperatore);

        internal abstract int InsertOperatore(LoginOperatore loginOperatore);

        internal abstract int UpdateOperatore(LoginOperatore loginOperatore);



        internal abstract List<Tuple<int,bool>> GetInfoCentriLogin(int idLogin);

        internal abstract int? GetIdCentroDefaultLogin(int idLogin);



        internal abstract List<LoginTipoLista> GetListaLoginTipo(string descrizione, int? idCentro);

        internal abstract List<LoginTipoCentro> GetLoginTipoCentro(short idTipoLogin);

        internal abstract bool CheckLoginTipoExist(string descrizione, short? idTipoLogin);

        internal abstract int InsertLoginTipo(LoginTipo loginTipo);

        internal abstract int UpdateLoginTipo(LoginTipo loginTipo);

        internal abstract int InsertLoginTipiCentri(LoginTipoCentro loginTipoCentro);

        internal abstract int DeleteLoginTipiCentri(LoginTipoCentro loginTipoCentro);

        internal abstract int InsertTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto);

        internal abstract int InsertTemplatePermessiUtente(List<PermessoDatoOggetto> listaPermessi);

        internal abstract List< PermessoDatoOggetto> GetPermessiDatiTemplate(short idTipoLogin);

        internal abstract int UpdateTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto);

        internal abstract List<PermessoDatoExt> GetPermessiDatiTemplateUtente(short idTipoLogin);


        internal abstract List<LoginTipo> GetListaLoginTipo(int? idCentro);

        internal abstract int AbilitaDisabilitaLogin(int idLogin, bool disabilitato, int idLoginInput);

        internal abstract int AbilitaDisabilitaLoginCentro(int idLogin, int idCentro, bool disabilitato, int idLoginInput);

        internal abstract LoginUtenteDB GetLogin(int idLogin);

        internal abstract Operator GetOperator(int idLogin);

        internal abstract int EditLogin(LoginUtenteDB LoginUtenteDB, bool withLDAP);

        internal abstract int EditOperator(Operator Operator);

        internal abstract List<UtenteBase> GetUtenti();

        internal abstract List<Centro> GetCentri();

        internal abstract List<ImpostazioneModulo> GetImpostazioniModulo(int idCentro);

        internal abstract int UpdateNoteUtenteLogin(int idLogin, string nota);

        internal abstract ScoreQCentro GetScoreQCentro(int IdCentro);

        internal abstract int UpdateIntestazioneCentro(int idCentro, string intestazioneRtf, string intestazioneText);

        internal abstract List<Utente> GetListaUtenteLogin(string userName);

        internal abstract ImpostazioneModulo GetImpostazioneModulo(int idCentro, short idFunzione);

        internal abstract int AddLogAttivitaUtenti(LogAttivitaUtenti attivita);

        internal abstract List<ImpostazioneModulo> GetImpostazioniModuloByIdFunzione(short idFunzione);

        /// <summary>
        /// Receives the trimmed user name when the directory rejects a login with code -21; it
        /// works by login string, not by id.
        /// </summary>
        internal abstract int DisabilitaUtenteLDAPlus(string login);
        /// <summary>
        /// The manager reads the returned dictionary by centre id and takes the value as the login
        /// id for that centre; a missing key counts as no login in that centre and leads to a new
        /// record.
        /// </summary>
        internal abstract Dictionary<int, int> VerificaLoginLDAPPlus(string login);

        /// <summary>
        /// Loads the record that is then overwritten with directory data; a null result makes the
        /// login attempt fail with the not-saved code.
        /// </summary>
        internal abstract LoginOperatore GetLoginOperatoreLDAPPlus(int idLogin);
        /// <summary>
        /// Called with the id produced by the LDAP verification step; its result feeds CheckLogin
        /// and the type adjustment before it is returned to the client.
        /// </summary>
        internal abstract Utente GetUtenteLoginLDAPPlus(int idLogin);


        #endregion Metodi ADO

        #region Constructor

        /// <summary>
        /// Uses the connection registered under Constants.CurrentConnectionName and the engine in
        /// Constants.CurrentDBEngineType; the lookup runs each time an instance is built.
        /// </summary>
        protected ADOUtenti()
            : base(ConnectionStringsManager.Instance[Constants.CurrentConnectionName], Constants.CurrentDBEngineType)
        {
        }

        /// <summary>
        /// Same connection-string lookup, but lets the subclass choose a different engine type.
        /// </summary>
        protected ADOUtenti(DBEngineType DbType)
            : base(ConnectionStringsManager.Instance[Constants.CurrentConnectionName], DbType)
        {

        }

        /// <summary>
        /// Bypasses ConnectionStringsManager entirely and takes both values from the caller.
        /// </summary>
        protected ADOUtenti(string ConnectionString, DBEngineType DbType)
            : base(ConnectionString, DbType)
        {

        }
        
        #endregion Constructor

    }
}
