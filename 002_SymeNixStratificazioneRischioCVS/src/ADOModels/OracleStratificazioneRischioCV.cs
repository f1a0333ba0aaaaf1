/*
 * Oracle data access for a cardiovascular risk evaluation feature: it checks for and creates the
 * evaluation table, its keys and a session-scoped id list table, reads patients together with
 * their latest score, collects clinical inputs (lab values, prescriptions, diagnoses, smoking
 * status) inside date windows, and inserts or updates evaluation rows. Every method runs its
 * command on the single OracleConnection held by the instance, so OpenConnection must succeed
 * before any other call and CloseConnection ends the use. BeginTransaction, CommitTransaction and
 * RollbackTransaction work on one stored transaction. Many readers share the private
 * GetUltimoEsame and GetUltimaDiagnosi helpers and differ only in the SQL fragments they pass.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.OracleClient;
using System.Data;

namespace SymeNix.StratificazioneRischioCV.ServerManager.ADOModels
{
    /// <summary>
    /// Owns one Oracle connection and at most one stored transaction for its whole lifetime; each
    /// public method builds a fresh command on that connection and disposes it before returning.
    /// </summary>
    class OracleStratificazioneRischioCV : DbInterface
    {
        /// <summary>
        /// Created in the constructor but not opened there; every command in this class is attached
        /// to it.
        /// </summary>
        private OracleConnection dbConnection;
        /// <summary>
        /// Set only by BeginTransaction and never reset, so after a commit or rollback it still
        /// refers to the finished transaction.
        /// </summary>
        private OracleTransaction dbTransaction;

        /// <summary>
        /// Only builds the connection object; no round trip to the database happens until
        /// OpenConnection.
        /// </summary>
        public OracleStratificazioneRischioCV(string connectionString)
        {
            dbConnection = new OracleConnection(connectionString);
        }

        /// <summary>
        /// Opens only from the Closed state, so calling it on a connection that is already open
        /// does nothing instead of throwing.
        /// </summary>
        public void OpenConnection()
        {            
            if (dbConnection.State == System.Data.ConnectionState.Closed)
            {
                dbConnection.Open();
            }        
        }


        /// <summary>
        /// Closes only from the Open state; calling it twice, or before opening, is a no-op.
        /// </summary>
        public void CloseConnection()
        {
            if (dbConnection.State == System.Data.ConnectionState.Open)
            {
                dbConnection.Close();
            }        
        }

        /// <summary>
        /// Needs an open connection. A second call replaces the stored transaction reference.
        /// </summary>
        public void BeginTransaction()
        {
            dbTransaction = dbConnection.BeginTransaction();            
        }

        /// <summary>
        /// Does nothing when BeginTransaction was never called, so callers can commit
        /// unconditionally.
        /// </summary>
        public void CommitTransaction()
        {
            if (dbTransaction != null)
            {
                dbTransaction.Commit();
            }
        }

        /// <summary>
        /// Like CommitTransaction, silently does nothing without a prior BeginTransaction.
        /// </summary>
        public void RollbackTransaction()
        {
            if (dbTransaction != null)
            {
                dbTransaction.Rollback();
            }
        }

        /// <summary>
        /// Tests whether the evaluation table exists by querying it: success means it exists, and
        /// any exception, whatever its cause, is reported as false.
        /// </summary>
        public bool CheckSDRCValutazioniExist()
        {
            try
            {
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = this.dbConnection;
                    // The condition 1=0 makes the query return no rows, so the statement checks
                    // only that the table can be resolved and reads no data.
                    cmd.CommandText = "SELECT 1 FROM SDRCValutazioni WHERE 1=0";

                    // The scalar is not used; reaching the next line without an exception is the
                    // actual test.
                    object result = cmd.ExecuteScalar();

                    return true;
                }
            }
            catch
            {
                // A closed connection or a permission error also lands here, so false means "could
                // not query", not strictly "table missing".
                return false;
            }
        }

        /// <summary>
        /// Creates the evaluation table with all six columns NOT NULL; it throws if the table
        /// already exists, so callers are expected to check first with CheckSDRCValutazioniExist.
        /// </summary>
        public bool CreateSDRCValutazioni()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Keys are added by the separate PK and FK methods, so after this call the table
                // has no constraints beyond NOT NULL.
                cmd.CommandText = "CREATE TABLE SDRCValutazioni (IdAna int not null,DataScore date not null, Score int not null,IdLoginInput int not null,DataInput date not null,IdCentro int not null)";
                
                cmd.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// Looks in the current user's dictionary for a primary key constraint (type 'P') on the
        /// evaluation table.
        /// </summary>
        public bool CheckSDRCValutazioniPKExist()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                cmd.CommandText = "SELECT 1 FROM USER_CONSTRAINTS WHERE UPPER(TABLE_NAME)='SDRCVALUTAZIONI' AND CONSTRAINT_TYPE='P'";

                object result = cmd.ExecuteScalar();

                // ExecuteScalar yields null when no row matches, which is how "not found" becomes
                // false.
                return result != null;
            }
        }

        /// <summary>
        /// Throws if the table already has a primary key, so it pairs with
        /// CheckSDRCValutazioniPKExist.
        /// </summary>
        public bool CreateSDRCValutazioniPK()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // The key (IdAna, DataScore) allows one evaluation per patient per score date; a
                // second insert with the same pair fails once this constraint exists.
                cmd.CommandText = "ALTER TABLE SDRCValutazioni ADD CONSTRAINT PK_SDRCValutazioni PRIMARY KEY (IdAna, DataScore)";

                cmd.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// True only when a referential constraint on the evaluation table has IDANA among its
        /// columns and points at a constraint of the ANAGDATI table.
        /// </summary>
        public bool CheckSDRCValutazioniFKExist()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // The third join resolves the referenced constraint through R_CONSTRAINT_NAME to
                // learn which table it belongs to; the column name is compared as the upper-case
                // literal 'IDANA'.
                cmd.CommandText = "SELECT 1 FROM USER_CONSTRAINTS a INNER JOIN USER_CONS_COLUMNS b ON b.CONSTRAINT_NAME = a.CONSTRAINT_NAME INNER JOIN USER_CONSTRAINTS CONS_R ON CONS_R.CONSTRAINT_NAME = a.R_CONSTRAINT_NAME WHERE UPPER(a.table_name)='SDRCVALUTAZIONI' AND A.CONSTRAINT_TYPE = 'R' AND b.column_name='IDANA' AND UPPER(CONS_R.table_name)='ANAGDATI' ";

                object result = cmd.ExecuteScalar();

                return result != null;
            }
        }

        /// <summary>
        /// Adds the foreign key that CheckSDRCValutazioniFKExist looks for; it throws if the
        /// constraint name is already taken.
        /// </summary>
        public bool CreateSDRCValutazioniFK()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // With ON DELETE CASCADE, deleting a row from AnagDati also deletes all
                // evaluations of that patient.
                cmd.CommandText = "ALTER TABLE SDRCValutazioni ADD CONSTRAINT FK_SDRCValutazioni_AnagDati FOREIGN KEY (IdAna) REFERENCES AnagDati (IdAna) ON DELETE CASCADE";

                cmd.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// Checks USER_TABLES by upper-cased name, so it only sees a table owned by the connected
        /// user.
        /// </summary>
        public bool CheckSDRCIdAnaListExist()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                cmd.CommandText = "SELECT 1 FROM USER_TABLES WHERE UPPER(TABLE_NAME)='SDRCIDANALIST'";

                object result = cmd.ExecuteScalar();

                return result != null;
            }
        }

        /// <summary>
        /// Creates the id list table used to pass patient ids as rows rather than as a literal
        /// list.
        /// </summary>
        public bool CreateSDRCIdAnaList()
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // As an Oracle global temporary table its rows are visible only to the inserting
                // session and, with ON COMMIT DELETE ROWS, vanish at each commit, so fill and read
                // must happen inside one transaction.
                cmd.CommandText = "CREATE GLOBAL TEMPORARY TABLE SDRCIDANALIST (IDANA int, INDICE int) ON COMMIT DELETE ROWS";

                cmd.ExecuteNonQuery();

                return true;
            }
        }

        /// <summary>
        /// Adds a NUMBER(10,0) column named by the caller to the Impostazioni table; it returns
        /// false on an invalid name or on any database error, and true only when the ALTER
        /// succeeds.
        /// </summary>
        public bool CreaCampoImpostazioni(string nomecampo)
        {
            // The name goes straight into DDL text, so it must match a plain identifier: a letter
            // followed by at most 29 letters, digits, '_', '$' or '#', for 1 to 30 characters in
            // total. For example, "VersioneAMD" passes, while "1abc" or "a b" returns false
            // without touching the database.
            if (string.IsNullOrEmpty(nomecampo) || !Regex.IsMatch(nomecampo, "^[A-Za-z][A-Za-z0-9_$#]{0,29}$"))
            {
                return false;
            }

            try
            {
                using (OracleCommand cmd = new OracleCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = this.dbConnection;
                    // Column names cannot be bind parameters, which is why concatenation is used
                    // here after the regex check.
                    cmd.CommandText = "ALTER TABLE Impostazioni ADD ( " + nomecampo + " NUMBER(10,0) )";

                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Reached only when ExecuteNonQuery threw, for example when the column already exists;
            // the exception is discarded.
            return false;
        }

        /// <summary>
        /// Reads VersioneAMD from the first row of Impostazioni; no row or a NULL value both give
        /// 0.
        /// </summary>
        public int GetVersioneAMD()
        {
            int versioneAMD = 0;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                cmd.CommandText = "SELECT VersioneAMD FROM Impostazioni";
                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    // Only the first row is read; any further rows of Impostazioni are ignored.
                    if (rdr.Read())
                    {
                        versioneAMD = rdr["VersioneAMD"] == DBNull.Value ? 0 : Convert.ToInt32(rdr["VersioneAMD"]);
                    }
                }
            }

            return versioneAMD;
        }

        /// <summary>
        /// Runs any caller-supplied statement text on the shared connection with no parameters and
        /// returns what ExecuteNonQuery reports as the affected row count.
        /// </summary>
        public int ExecuteCommand(string query)
        {
            int count;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                cmd.CommandText = query;

                count = cmd.ExecuteNonQuery();
            }

            return count;
        }

        /// <summary>
        /// Loads field settings for the seven fixed patient fields listed in the query, matched
        /// case-insensitively on Nome.
        /// </summary>
        public List<ImpostazioniAnagrafica> GetImpostazioniAnagrafica()
        {
            List<ImpostazioniAnagrafica> lista = new List<ImpostazioniAnagrafica>();
            ImpostazioniAnagrafica item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Only IdCampo, Nome, Tipo, Grandezza, Criptato and QueryRicerca are copied into
                // the result, even though more columns are selected.
                cmd.CommandText = "SELECT IdCampo ,Nome ,Descrizione ,Tipo ,Grandezza ,Obbligatorio ,Codificato ,NomeCodifica ,VisualizzaGriglia ,VisualizzaDettaglio ,VisualizzaRicerca ,GruppoDettaglio ,Posizione, TipoDettaglio,SolaLettura,SottoGruppo, ObbligatorioBloccato, QueryRicerca, Criptato FROM AnagCampiDinamici WHERE UPPER(Nome) in ('IDANA', 'IDCENTRO','COGNOME', 'NOME', 'SESSO', 'DDN', 'CODFISCALE')";

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        item = new ImpostazioniAnagrafica();

                        item.IdCampo = Convert.ToInt32(rdr["IdCampo"]);
                        item.Nome = rdr["Nome"].ToString().Trim();
                        item.Tipo = rdr["Tipo"].ToString().Trim();
                        item.Grandezza = Convert.ToInt32(rdr["Grandezza"]);

                        if (rdr["Criptato"] != DBNull.Value)
                        {
                            // Any non-zero stored value means true; a NULL leaves Criptato at
                            // whatever the new object already holds.
                            item.Criptato = Convert.ToInt32(rdr["Criptato"]) == 0 ? false : true;
                        }

                        if (rdr["QueryRicerca"] != DBNull.Value)
                        {
                            // The stored integer is cast to the enum without a range check, so an
                            // unknown number becomes an unnamed enum value rather than an error.
                            item.QueryRicerca = (QueryRicercaPazienti)Convert.ToInt32(rdr["QueryRicerca"]);
                        }

                        lista.Add(item);
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Returns the patients visible to filtriRicerca.IdCentro, each with the score and date of
        /// their most recent evaluation. Each non-empty filter adds one AND clause plus a bound
        /// parameter, so with no optional filters set every visible, non-deleted patient is
        /// returned.
        /// </summary>
        public List<Anagrafica> GetListaAnagrafica(FiltriRicerca filtriRicerca)
        {
            List<Anagrafica> listaPazienti = new List<Anagrafica>();
            Anagrafica paziente = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                // Collects optional clauses that are appended after the fixed WHERE; each starts
                // with " AND" so they chain in any combination.
                string where = "";

                if (!string.IsNullOrEmpty(filtriRicerca.CodFiscale))
                {
                    where += " AND UPPER(AnagDati.CodFiscale) = :CodiceFiscale";
                    cmd.Parameters.Add(":CodiceFiscale", OracleType.NVarChar).Value = filtriRicerca.CodFiscale.Trim().ToUpper();
                }

                if (!string.IsNullOrEmpty(filtriRicerca.Cognome))
                {
                    where += " AND UPPER(AnagDati.Cognome) LIKE :Cognome";
                    // Trailing % turns this into a case-insensitive prefix match: "ros" becomes
                    // "ROS%" and matches "ROSSI".
                    cmd.Parameters.Add(":Cognome", OracleType.NVarChar).Value = filtriRicerca.Cognome.Trim().ToUpper() + "%";
                }

                if (!string.IsNullOrEmpty(filtriRicerca.Nome))
                {
                    where += " AND UPPER(AnagDati.Nome) LIKE :Nome";
                    cmd.Parameters.Add(":Nome", OracleType.NVarChar).Value = filtriRicerca.Nome.Trim().ToUpper() + "%";
                }

                if (!string.IsNullOrEmpty(filtriRicerca.Sesso))
                {
                    where += " AND UPPER(AnagDati.Sesso) = :Sesso";
                    // Unlike the text filters the sex value is upper-cased but not trimmed.
                    cmd.Parameters.Add(":Sesso", OracleType.Char).Value = filtriRicerca.Sesso.ToUpper();
                }

                // The birth date is compared for equality, so any time part of DDN must match the
                // stored value exactly.
                if (filtriRicerca.DDN != null)
                {
                    where += " AND AnagDati.DDN = :DDN";
                    cmd.Parameters.Add(":DDN", OracleType.DateTime).Value = filtriRicerca.DDN;
                }

                if (filtriRicerca.IdRischioPaziente != null)
                {
                    // -1 as a filter means "any patient with an evaluation"; on output, -1 in
                    // IdRischioPaziente means the opposite, no evaluation (see the Score mapping
                    // below).
                    if (filtriRicerca.IdRischioPaziente.Value == -1)
                    {
                        where += " AND SDRCValutazioni.Score IS NOT NULL";
                    }
                    else
                    {
                        where += " AND SDRCValutazioni.Score = :Score";
                        cmd.Parameters.Add(":Score", OracleType.Int32).Value = filtriRicerca.IdRischioPaziente.Value;
                    }
                }

                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Subquery t finds each patient's latest DataScore, and the second join fetches
                // the evaluation with that date, so a patient yields at most one score row from
                // it. Visibility: own centre equals IdCentro, or a non-deleted AnagMultiCentro
                // link to that centre, or GesMultiCentro non-zero.
                cmd.CommandText = @"
SELECT AnagDati.IdAna, AnagDati.Nome, AnagDati.Cognome, AnagDati.Sesso, AnagDati.DDN, AnagDati.CodFiscale, SDRCValutazioni.Score, SDRCValutazioni.DataScore 
FROM AnagDati 
LEFT JOIN AnagMultiCentro ON AnagDati.IdAna = AnagMultiCentro.IdAna AND AnagMultiCentro.IdCentro = :IdCentro AND AnagMultiCentro.Deleted = 0
LEFT JOIN (SELECT IdAna, MAX(DataScore) MAXDataScore FROM SDRCValutazioni GROUP BY IdAna) t ON AnagDati.IdAna = t.IdAna
LEFT JOIN SDRCValutazioni ON t.IdAna = SDRCValutazioni.IdAna AND t.MAXDataScore = SDRCValutazioni.DataScore
WHERE (AnagDati.IdCentro = :IdCentro OR AnagMultiCentro.IdCentro IS NOT NULL OR AnagDati.GesMultiCentro <> 0) AND AnagDati.Deleted = 0
" + where;

                // :IdCentro appears twice in the SQL; the single named parameter supplies both
                // occurrences. It is added last because parameters are matched by name, not by
                // position.
                cmd.Parameters.Add(":IdCentro", OracleType.Int32).Value = filtriRicerca.IdCentro;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        paziente = new Anagrafica();

                        paziente.IdAna = Convert.ToInt32(rdr["IdAna"]);
                        paziente.Nome = rdr["Nome"].ToString().Trim();
                        paziente.Cognome = rdr["Cognome"].ToString().Trim();
                        paziente.Sesso = rdr["Sesso"].ToString().Trim();
                        paziente.DDN = rdr["DDN"] == DBNull.Value ? default(DateTime?) : Convert.ToDateTime(rdr["DDN"]);
                        paziente.CodFiscale = rdr["CodFiscale"].ToString().Trim();
                        // Patients without any evaluation get NULL from the left joins, stored as
                        // -1 here, with DataScore left null.
                        paziente.IdRischioPaziente = rdr["Score"] == DBNull.Value ? -1 : Convert.ToInt32(rdr["Score"]);
                        paziente.DataScore = rdr["DataScore"] == DBNull.Value ? default(DateTime?) : Convert.ToDateTime(rdr["DataScore"]);

                        listaPazienti.Add(paziente);
                    }
                }                
            }

            return listaPazienti;
        }

        /// <summary>
        /// Returns every evaluation of one patient, newest first; an empty list means the patient
        /// has never been scored.
        /// </summary>
        public List<SDRCValutazioni> GetListaRischiDaCalcolare(int idAna)
        {
            List<SDRCValutazioni> lista = new List<SDRCValutazioni>();
            SDRCValutazioni item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Score and DataScore are NOT NULL in the table definition above, which is what
                // lets the conversions below skip DBNull checks.
                cmd.CommandText = "SELECT Score, DataScore FROM SDRCValutazioni WHERE IdAna = :IdAna ORDER BY DataScore DESC";
                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        item = new SDRCValutazioni();

                        item.Score = Convert.ToInt32(rdr["Score"]);
                        item.DataScore = Convert.ToDateTime(rdr["DataScore"]);

                        lista.Add(item);
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Delegates the whole search to OracleODPNETStratificazioneRischioCV, building it from
        /// this connection's connection string and closing it in finally whether the query succeeds
        /// or throws.
        /// </summary>
        public List<Anagrafica> GetListaAnagraficaAnonymClinic(FiltriRicerca filtriRicerca, List<int> listaIdAna)
        {
            OracleODPNETStratificazioneRischioCV odpNetDB = null;

            try
            {
                odpNetDB = new OracleODPNETStratificazioneRischioCV(this.dbConnection.ConnectionString);
                odpNetDB.OpenConnection();

                return odpNetDB.GetListaAnagraficaAnonymClinic(filtriRicerca, listaIdAna);
            }
            finally
            {
                // Null here means the constructor threw before assignment, so there is nothing to
                // close.
                if (odpNetDB != null)
                {
                    odpNetDB.CloseConnection();
                }
            }
        }


        /// <summary>
        /// Returns the latest diabetes anamnesis dated on or before data, with its code
        /// description, or null when there is none.
        /// </summary>
        public AnamnesiDiabetologica GetTipoDiabete(int idAna, DateTime data)
        {
            AnamnesiDiabetologica item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Ordering happens in the inner query and rownum = 1 is applied outside it,
                // because rownum filtered in the same query level would be assigned before ORDER
                // BY. Rows whose TipoDiabete has no 'TipoDiab' coding are dropped by the inner
                // join.
                cmd.CommandText = @"
SELECT * FROM (
    SELECT Data, TipoDiabete, Descrizione 
    FROM AnamnesiDiabetologica 
    INNER JOIN AnagCodifiche ON AnamnesiDiabetologica.TipoDiabete = AnagCodifiche.Codice AND AnagCodifiche.Campo = 'TipoDiab'
    WHERE IdAna = :IdAna AND Data <= :DataCalcoloRischio 
    ORDER BY Data DESC
) WHERE rownum = 1
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataCalcoloRischio", OracleType.DateTime).Value = data;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        item = new AnamnesiDiabetologica();

                        item.DataDiabete = Convert.ToDateTime(rdr["Data"]);
                        item.TipoDiabete = Convert.ToInt32(rdr["TipoDiabete"]);
                        item.NomeDiabete = rdr["Descrizione"].ToString().Trim();
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Returns the ATC-coded prescriptions written on the patient's most recent prescription
        /// date, provided that date falls between dataInizio and dataFine, kept only when their ATC
        /// code passes the list below.
        /// </summary>
        public List<FarmaciDati> CheckPrescrizioneIpertensione(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            List<FarmaciDati> lista = new List<FarmaciDati>();
            FarmaciDati item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // maxFDD takes the patient's latest prescription date over all time, not just
                // inside the window, so if the newest prescription lies after dataFine the result
                // is empty even when older prescriptions fall inside the window. DISTINCT
                // collapses repeated (date, code, description) rows.
                cmd.CommandText = @"
SELECT DISTINCT fdd.Data, f.CodiceATC, f.Descrizione 
FROM FarmaciDati fd 
INNER JOIN Farmaci f ON fd.IdFarm = f.IdFarm 
INNER JOIN FarmaciDatiDescr fdd ON fd.IdPrescr = fdd.IdPrescr AND fd.IdAna = fdd.IdAna
INNER JOIN (
    SELECT IdAna, MAX(Data) MaxData 
    FROM FarmaciDatiDescr 
    WHERE IdAna = :IdAna 
    GROUP BY IdAna
) maxFDD ON fdd.Data = maxFDD.MaxData AND fdd.IdAna = maxFDD.IdAna
WHERE fd.IdAna = :IdAna AND fdd.Data BETWEEN :DataInizio AND :DataFine AND f.CodiceATC IS NOT NULL
ORDER BY fdd.Data DESC
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataInizio;
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataFine;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Filtering is done client-side: a row is kept when its code starts with
                        // one of the listed prefixes or equals one of the three exact codes; any
                        // other ATC code is skipped.
                        if (rdr["CodiceATC"].ToString().StartsWith("C02A")
                            || rdr["CodiceATC"].ToString().StartsWith("C02L")
                            || rdr["CodiceATC"].ToString().StartsWith("C03")
                            || rdr["CodiceATC"].ToString().StartsWith("C02L")
                            || rdr["CodiceATC"].ToString().StartsWith("C07B")
                            || rdr["CodiceATC"].ToString().StartsWith("C07C")
                            || rdr["CodiceATC"].ToString().StartsWith("C08G")
                            || rdr["CodiceATC"].ToString().StartsWith("C09BA")
                            || rdr["CodiceATC"].ToString().StartsWith("C09DA")

                            || rdr["CodiceATC"].ToString().StartsWith("C04")
                            || rdr["CodiceATC"].ToString().StartsWith("C07")
                            || rdr["CodiceATC"].ToString().StartsWith("C08C")
                            || rdr["CodiceATC"].ToString().StartsWith("C08G")
                            || rdr["CodiceATC"].ToString().StartsWith("C09BB")
                            || rdr["CodiceATC"].ToString().StartsWith("C09DB")
                            || rdr["CodiceATC"].ToString() == "C10BX03"
                            || rdr["CodiceATC"].ToString() == "C10BX09"

                            || rdr["CodiceATC"].ToString().StartsWith("C09A")
                            || rdr["CodiceATC"].ToString().StartsWith("C09B")
                            || rdr["CodiceATC"].ToString().StartsWith("C09C")
                            || rdr["CodiceATC"].ToString().StartsWith("C09DA")
                            || rdr["CodiceATC"].ToString().StartsWith("C09DA")
                            || rdr["CodiceATC"].ToString() == "C10BX10"

                            || rdr["CodiceATC"].ToString().StartsWith("C09XA"))
                        {
                            item = new FarmaciDati();

                            item.Data = Convert.ToDateTime(rdr["Data"]);
                            item.CodiceATC = rdr["CodiceATC"].ToString().Trim();
                            item.Descrizione = rdr["Descrizione"].ToString().Trim();

                            lista.Add(item);
                        }
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Latest value of item -685 in the window, ignoring readings at or below 20 and at or
        /// above 350.
        /// </summary>
        public ValoriNumDati GetUltimoPAS(int idAna, DateTime dataInizio, DateTime dataFine)
        {            
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -685 AND vnd.Valore > 20 AND vnd.Valore < 350");
        }

        /// <summary>
        /// Same window and bounds as GetUltimoPAS, for item -686.
        /// </summary>
        public ValoriNumDati GetUltimoPAD(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -686 AND vnd.Valore > 20 AND vnd.Valore < 350");
        }


        /// <summary>
        /// Same latest-prescription-date logic as CheckPrescrizioneIpertensione, but codes are
        /// filtered in SQL with LIKE 'C10%' and every returned row is kept.
        /// </summary>
        public List<FarmaciDati> CheckPrescrizioneDislipidemia(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            List<FarmaciDati> lista = new List<FarmaciDati>();
            FarmaciDati item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // As in the hypertension query, the latest date is taken before the window is
                // applied, so only prescriptions on that one date can appear.
                cmd.CommandText = @"
SELECT DISTINCT fdd.Data, f.CodiceATC, f.Descrizione 
FROM FarmaciDati fd 
INNER JOIN Farmaci f ON fd.IdFarm = f.IdFarm 
INNER JOIN FarmaciDatiDescr fdd ON fd.IdPrescr = fdd.IdPrescr AND fd.IdAna = fdd.IdAna 
INNER JOIN (
    SELECT IdAna, MAX(Data) MaxData 
    FROM FarmaciDatiDescr 
    WHERE IdAna = :IdAna 
    GROUP BY IdAna
) maxFDD ON fdd.Data = maxFDD.MaxData AND fdd.IdAna = maxFDD.IdAna
WHERE fd.IdAna = :IdAna AND fdd.Data BETWEEN :DataInizio AND :DataFine AND f.CodiceATC LIKE 'C10%'
ORDER BY fdd.Data DESC
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataInizio;
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataFine;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        item = new FarmaciDati();

                        item.Data = Convert.ToDateTime(rdr["Data"]);
                        item.CodiceATC = rdr["CodiceATC"].ToString().Trim();
                        item.Descrizione = rdr["Descrizione"].ToString().Trim();

                        lista.Add(item);
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Two item ids are accepted; when both have readings on the latest date, ", vnd.Valore
        /// DESC" makes the higher value win.
        /// </summary>
        public ValoriNumDati GetUltimoLDL(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore IN (-185, -1347)", ", vnd.Valore DESC");
        }

        /// <summary>
        /// Latest value of item -928 in the window, with no range bounds.
        /// </summary>
        public ValoriNumDati GetUltimoBMI(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -928");
        }

        /// <summary>
        /// Latest value of item -231 in the window, with no range bounds.
        /// </summary>
        public ValoriNumDati GetUltimoHbA1c(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -231");
        }


        /// <summary>
        /// Returns the latest non-null smoking record in the window, or null when there is none.
        /// </summary>
        public SDRCDettaglioValutazione GetUltimoFumo(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            SDRCDettaglioValutazione item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Same ordered inner query with an outer rownum = 1 as the other single-row
                // readers.
                cmd.CommandText = @"
SELECT * FROM (
    SELECT Fumatore, Data 
    FROM StiliDiVitaDati 
    WHERE IdAna = :IdAna AND Data BETWEEN :DataInizio AND :DataFine AND Fumatore IS NOT NULL
    ORDER BY Data DESC
) WHERE rownum = 1
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataInizio;
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataFine;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        item = new SDRCDettaglioValutazione();

                        int fumatore = Convert.ToInt32(rdr["Fumatore"]);

                        // 1 maps to "No", 2 to "Sì" with FuoriTarget true, 3 to "Ex fumatore"; any
                        // other code leaves Dato and FuoriTarget untouched by the switch.
                        switch (fumatore)
                        {
                            case 1:
                                item.Dato = "No";
                                item.FuoriTarget = false;
                                break;
                            case 2:
                                item.Dato = "Sì";
                                item.FuoriTarget = true;
                                break;
                            case 3:
                                item.Dato = "Ex fumatore";
                                item.FuoriTarget = false;
                                break;
                        }

                        item.Data = Convert.ToDateTime(rdr["Data"]);
                        // Marks the record as old when it predates dataFine by more than a year:
                        // with dataFine at the window end, a record from 13 months earlier is old
                        // and one from 11 months earlier is not.
                        item.DatoVecchio = dataFine.AddYears(-1) > item.Data;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Returns every qualifying reading from the patient's most recent reading date in the
        /// window, for the six listed AMD codes; earlier dates are not included.
        /// </summary>
        public List<ValoriNumDati> GetUltimoProteinuria(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            List<ValoriNumDati> lista = new List<ValoriNumDati>();
            ValoriNumDati item = null;
            // MinValue is the marker for "no row read yet".
            DateTime dataPrimoEsame = DateTime.MinValue;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Sorting by date descending puts all readings of the latest date first, and
                // within that date by value descending.
                cmd.CommandText = @"
SELECT vnd.IdValore, vnd.Valore, vnd.Data, vni.Descrizione, vni.UM, vni.CodiceAMD 
FROM ValoriNumDati vnd 
INNER JOIN ValoriNumImpostazioni vni ON vnd.IdValore = vni.IdValore 
WHERE vnd.IdAna = :IdAna AND vnd.Data BETWEEN :DataInizio AND :DataFine AND vnd.Valore IS NOT NULL AND vni.CodiceAMD IN ('AMD026', 'AMD023', 'AMD024', 'AMD111', 'AMD911', 'AMD910') 
ORDER BY vnd.Data DESC, vnd.Valore DESC
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataInizio;
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataFine;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // The first row fixes the target date; later rows with the same date are
                        // added, and the first row with an earlier date ends the scan.
                        if (dataPrimoEsame == DateTime.MinValue)
                        {
                            dataPrimoEsame = Convert.ToDateTime(rdr["Data"]);
                        }
                        else if (dataPrimoEsame > Convert.ToDateTime(rdr["Data"]))
                        {
                            // Leaving the using blocks here disposes the reader and command just
                            // like the normal exit.
                            return lista;
                        }

                        item = new ValoriNumDati();

                        item.IdValore = Convert.ToInt32(rdr["IdValore"]);
                        item.Valore = Convert.ToDouble(rdr["Valore"]);
                        item.Data = Convert.ToDateTime(rdr["Data"]);
                        item.Descrizione = rdr["Descrizione"] == DBNull.Value ? null : rdr["Descrizione"].ToString().Trim();
                        item.UM = rdr["UM"] == DBNull.Value ? null : rdr["UM"].ToString().Trim();
                        item.CodiceAMD = rdr["CodiceAMD"] == DBNull.Value ? null : rdr["CodiceAMD"].ToString().Trim();
                        item.DatoVecchio = dataFine.AddYears(-1) > item.Data;

                        lista.Add(item);
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Six item ids, values under 240; with no DESC in the extra ordering, the lowest value
        /// wins among readings of the latest date.
        /// </summary>
        public ValoriNumDati GetUltimoEGFR(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore IN (-1820, -1348, -808, -297, -206, -205) AND vnd.Valore < 240", ", vnd.Valore");
        }

        /// <summary>
        /// Latest value of item -204, keeping only readings strictly between 0.01 and 15.
        /// </summary>
        public ValoriNumDati GetUltimaCreatinina(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -204 AND vnd.Valore > 0.01 AND vnd.Valore < 15");
        }

        /// <summary>
        /// Matches the listed ICD9CM codes by exact string comparison, so a code stored in another
        /// form is not found.
        /// </summary>
        public List<SchedeCodificheDati> CheckIpertrofiaVentricolareSinistra(int idAna, DateTime dataCalcoloRischio)
        {
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceICD9CM IN ('402', '402.0', '402.00', '402.01', '402.1', '402.10', '402.11', '402.9', '402.90', '402.91')");
        }

        /// <summary>
        /// Returns all non-repeated diagnoses with the listed AMD codes on or before
        /// dataCalcoloRischio, newest first.
        /// </summary>
        public List<SchedeCodificheDati> CheckRetinopatia(int idAna, DateTime dataCalcoloRischio)
        {
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceAMD IN ('AMD204', 'AMD053', 'AMD210', 'AMD054', 'AMD055', 'AMD300', 'AMD057', 'AMD205')");
        }

        /// <summary>
        /// Returns the latest AMD130 record from the three years ending at dataCalcoloRischio, or
        /// any date when Permanente = -1, and null when there is none.
        /// </summary>
        public SchedeCodificheDati CheckNoRetinopatia(int idAna, DateTime dataCalcoloRischio)
        {
            SchedeCodificheDati item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Because of the OR, a permanent record qualifies whatever its date, even one
                // later than dataCalcoloRischio.
                cmd.CommandText = @"
SELECT * FROM (
    SELECT sc.CodiceAMD, sc.Descrizione, scd.Data 
    FROM SchedeCodificheDati scd 
    INNER JOIN SchedeCodifiche sc ON sc.IdCodice = scd.IdCodice 
    WHERE scd.IdAna = :IdAna AND (scd.Data BETWEEN :DataInizio AND :DataFine OR Permanente = -1) AND sc.CodiceAMD = 'AMD130' 
    ORDER BY Data DESC
) WHERE rownum = 1
";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                // Window start: exactly three years before the calculation date, computed with
                // AddYears, so 29 February maps to 28 February.
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataCalcoloRischio.AddYears(-3);
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataCalcoloRischio;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        item = new SchedeCodificheDati();
                        item.CodiceAMD = rdr["CodiceAMD"].ToString().Trim();
                        item.Descrizione = rdr["Descrizione"].ToString().Trim();
                        item.Data = Convert.ToDateTime(rdr["Data"]);
                        item.FuoriTarget = false;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Same lookup as CheckRetinopatia with another AMD code list.
        /// </summary>
        public List<SchedeCodificheDati> CheckCVD(int idAna, DateTime dataCalcoloRischio)
        {
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceAMD IN ('AMD047', 'AMD071', 'AMD303', 'AMD307', 'AMD048', 'AMD049', 'AMD081', 'AMD082')");
        }




        /// <summary>
        /// Shared reader for the latest numeric value: where is inserted after the fixed conditions
        /// and orderBy after "vnd.Data DESC", so callers pass a fragment starting with "AND" and
        /// one starting with ", ". Returns null when no row matches.
        /// </summary>
        private ValoriNumDati GetUltimoEsame(int idAna, DateTime dataInizio, DateTime dataFine, string where, string orderBy = "")
        {
            ValoriNumDati item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // The fragments are inserted as text, not bound, so only literal SQL from the
                // callers above belongs in them. With the default empty orderBy, ties on the same
                // date are returned in unspecified order.
                cmd.CommandText = string.Format(@"
SELECT * FROM (
    SELECT vnd.IdValore, vnd.Valore, vnd.Data, vni.Descrizione, vni.UM, vni.CodiceAMD 
    FROM ValoriNumDati vnd 
    INNER JOIN ValoriNumImpostazioni vni ON vnd.IdValore = vni.IdValore 
    WHERE vnd.IdAna = :IdAna AND vnd.Data BETWEEN :DataInizio AND :DataFine AND vnd.Valore IS NOT NULL {0} 
    ORDER BY vnd.Data DESC {1}
) WHERE rownum = 1
", where, orderBy);

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataInizio", OracleType.DateTime).Value = dataInizio;
                cmd.Parameters.Add(":DataFine", OracleType.DateTime).Value = dataFine;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        item = new ValoriNumDati();

                        item.IdValore = Convert.ToInt32(rdr["IdValore"]);
                        item.Valore = Convert.ToDouble(rdr["Valore"]);
                        item.Data = Convert.ToDateTime(rdr["Data"]);
                        item.Descrizione = rdr["Descrizione"] == DBNull.Value ? null : rdr["Descrizione"].ToString().Trim();
                        item.UM = rdr["UM"] == DBNull.Value ? null : rdr["UM"].ToString().Trim();
                        item.CodiceAMD = rdr["CodiceAMD"] == DBNull.Value ? null : rdr["CodiceAMD"].ToString().Trim();
                        // Same one-year age rule as in GetUltimoFumo, measured from dataFine.
                        item.DatoVecchio = dataFine.AddYears(-1) > item.Data;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Shared diagnosis reader: every matching row on or before dataCalcoloRischio with no
        /// lower date bound, newest first; FuoriTarget is not set here, unlike in
        /// CheckNoRetinopatia.
        /// </summary>
        private List<SchedeCodificheDati> GetUltimaDiagnosi(int idAna, DateTime dataCalcoloRischio, string where)
        {
            List<SchedeCodificheDati> lista = new List<SchedeCodificheDati>();
            SchedeCodificheDati item = null;

            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Rows flagged as repeated are excluded: only Ripetuto NULL or 0 pass.
                cmd.CommandText = string.Format(@"
SELECT sc.CodiceAMD, sc.Descrizione, scd.Data 
FROM SchedeCodificheDati scd 
INNER JOIN SchedeCodifiche sc ON sc.IdCodice = scd.IdCodice 
WHERE scd.IdAna = :IdAna AND scd.Data <= :DataCalcoloRischio AND (Ripetuto IS NULL OR Ripetuto = 0) {0} 
ORDER BY Data DESC
", where);

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = idAna;
                cmd.Parameters.Add(":DataCalcoloRischio", OracleType.DateTime).Value = dataCalcoloRischio;

                using (OracleDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        item = new SchedeCodificheDati();

                        item.CodiceAMD = rdr["CodiceAMD"].ToString().Trim();
                        item.Descrizione = rdr["Descrizione"].ToString().Trim();
                        item.Data = Convert.ToDateTime(rdr["Data"]);

                        lista.Add(item);
                    }
                }
            }

            return lista;
        }



        /// <summary>
        /// Inserts one evaluation row; if a row with the same IdAna and DataScore exists and the
        /// primary key has been created, ExecuteNonQuery throws instead of returning.
        /// </summary>
        public int InsertSDRCValutazioni(SDRCValutazioni item)
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // Parameter names match the placeholders, and all six NOT NULL columns are
                // supplied.
                cmd.CommandText = @"INSERT INTO SDRCValutazioni (IdAna, DataScore, Score, IdLoginInput, DataInput, IdCentro) VALUES (:IdAna, :DataScore, :Score, :IdLoginInput, :DataInput, :IdCentro)";

                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = item.IdAna;
                cmd.Parameters.Add(":DataScore", OracleType.DateTime).Value = item.DataScore;
                cmd.Parameters.Add(":Score", OracleType.Int32).Value = item.Score;
                cmd.Parameters.Add(":IdLoginInput", OracleType.Int32).Value = item.IdLoginInput;
                cmd.Parameters.Add(":DataInput", OracleType.DateTime).Value = item.DataInput;
                cmd.Parameters.Add(":IdCentro", OracleType.Int32).Value = item.IdCentro;

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rewrites score, user and input date of an existing evaluation, located by patient, score
        /// date and centre.
        /// </summary>
        public int UpdateSDRCValutazioni(SDRCValutazioni item)
        {
            using (OracleCommand cmd = new OracleCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = this.dbConnection;
                // IdCentro is part of the match, so a row for the same patient and date saved
                // under another centre is not changed.
                cmd.CommandText = @"UPDATE SDRCValutazioni SET Score = :Score, IdLoginInput = :IdLoginInput, DataInput = :DataInput WHERE IdAna = :IdAna AND DataScore = :DataScore AND IdCentro = :IdCentro";

                cmd.Parameters.Add(":Score", OracleType.Int32).Value = item.Score;
                cmd.Parameters.Add(":IdLoginInput", OracleType.Int32).Value = item.IdLoginInput;
                cmd.Parameters.Add(":DataInput", OracleType.DateTime).Value = item.DataInput;
                cmd.Parameters.Add(":IdAna", OracleType.Int32).Value = item.IdAna;
                cmd.Parameters.Add(":DataScore", OracleType.DateTime).Value = item.DataScore;
                cmd.Parameters.Add(":IdCentro", OracleType.Int32).Value = item.IdCentro;

                // The affected row count: 0 means no row matched all three keys.
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
