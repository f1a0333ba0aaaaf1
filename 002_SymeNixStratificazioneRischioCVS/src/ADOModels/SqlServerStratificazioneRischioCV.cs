/*
 * Provides the SQL Server data access for cardiovascular risk stratification. It creates the
 * SDRCValutazioni table, its keys and the SDRCIdAnaListType table type when they are missing, and
 * it searches patients together with their most recent score. It also reads the exams, diagnoses,
 * prescriptions and habits a risk calculation needs, and it inserts or updates scores. Every
 * method runs plain text SqlCommands over the one connection built from the constructor's
 * connection string, so OpenConnection must precede any query. Numeric exam and diagnosis lookups
 * share two private helpers that append a fixed SQL fragment to a common query. The patient list
 * lookup sends its ids as a table-valued parameter built by two further helpers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Permissions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;

namespace SymeNix.StratificazioneRischioCV.ServerManager.ADOModels
{
    /// <summary>
    /// Implementazione dei metodi di accesso al db Sql Server relativi alla stratificazione del rischio cardiovascolare
    /// </summary>
    internal class SqlServerStratificazioneRischioCV : DbInterface
    {
        #region Variabili
        /// <summary>
        /// Every command in the class is bound to this connection. It is created closed, and the
        /// caller opens and closes it through OpenConnection and CloseConnection.
        /// </summary>
        private SqlConnection dbConnection;
        /// <summary>
        /// Null until BeginTransaction is called. The field keeps the last transaction object after
        /// commit or rollback. Only GetListaAnagraficaAnonymClinic attaches it to its command.
        /// </summary>
        private System.Data.SqlClient.SqlTransaction dbTransaction;
        #endregion

        #region Costruttori
        public SqlServerStratificazioneRischioCV(string connectionString)
        {
            // A connection string with malformed syntax throws here, but the server is not
            // contacted until OpenConnection.
            dbConnection = new SqlConnection(connectionString);
        }
        #endregion

        #region Metodi


        #region Gestione connessione e transazioni
        /// <summary>
        /// Apertura connessione
        /// </summary>
        public void OpenConnection()
        {
            // Opens only from the Closed state, so a second call does nothing. A failing Open
            // throws a SqlException to the caller.
            if (dbConnection.State == ConnectionState.Closed)
                dbConnection.Open();
        }

        /// <summary>
        /// Chiusura connessione
        /// </summary>
        public void CloseConnection()
        {
            // Closes only an Open connection. Any other state is left as it is.
            if (dbConnection.State == ConnectionState.Open)
                dbConnection.Close();
        }

        public void BeginTransaction()
        {
            // SqlConnection.BeginTransaction needs an open connection and throws otherwise. While
            // a local transaction is pending, SqlClient requires every command on this connection
            // to carry it in its Transaction property.
            dbTransaction = dbConnection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Does nothing when no transaction was ever started.
            if (dbTransaction == null) return;
            dbTransaction.Commit();
        }

        public void RollbackTransaction()
        {
            // Does nothing when no transaction was ever started. Otherwise it undoes the work done
            // through the transaction since BeginTransaction.
            if (dbTransaction == null) return;
            dbTransaction.Rollback();
        }
        #endregion

        /// <summary>
        /// Probes for the SDRCValutazioni table by running a query against it. Returns true when
        /// the statement runs and false on any exception, so it can be paired with
        /// CreateSDRCValutazioni.
        /// </summary>
        public bool CheckSDRCValutazioniExist()
        {
            try
            {
                using (SqlCommand dbCommand = new SqlCommand())
                {
                    //Imposto command
                    dbCommand.CommandType = CommandType.Text;
                    dbCommand.Connection = dbConnection;
                    // WHERE 1=0 returns no rows, so the query only checks that the table name
                    // resolves. ExecuteScalar then yields null, and that value is ignored.
                    dbCommand.CommandText = "SELECT 1 FROM SDRCValutazioni WHERE 1=0";

                    //Eseguo la query
                    dbCommand.ExecuteScalar();
                    return true;
                }
            }
            catch
            {
                // Any exception maps to false, including a closed connection or a permission
                // error, not only a missing table. In those cases CreateSDRCValutazioni would then
                // fail with its own exception.
                return false;
            }
        }

        /// <summary>
        /// Creates the table with six non-null columns and no keys. The primary key and the foreign
        /// key are added afterwards by CreateSDRCValutazioniPK and CreateSDRCValutazioniFK, which
        /// need the table to exist first. Returns true or throws, never false.
        /// </summary>
        public bool CreateSDRCValutazioni()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = "CREATE TABLE SDRCValutazioni (IdAna int not null," +
                                                                        "DataScore smalldatetime not null, " +
                                                                        "Score int not null," +
                                                                        "IdLoginInput int not null," +
                                                                        "DataInput smalldatetime not null," +
                                                                        "IdCentro int not null)";
                //Eseguo la query
                dbCommand.ExecuteNonQuery();
                return true;
            }
        }

        public bool CheckSDRCValutazioniPKExist()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // Matches any primary key on a table named SDRCValutazioni in INFORMATION_SCHEMA,
                // whatever its columns or schema. ExecuteScalar returns null when no row matches,
                // which gives false.
                dbCommand.CommandText = "SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS v " +
                                        "WHERE constraint_type = 'PRIMARY KEY' and TABLE_NAME = 'SDRCValutazioni'";

                //Eseguo la query e restituisco il risultato
                return dbCommand.ExecuteScalar() != null;
            }
        }

        public bool CreateSDRCValutazioniPK()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // The nonclustered key on (IdAna, DataScore) allows one score per patient per
                // timestamp. Adding it fails if existing rows already hold duplicates of that
                // pair. With it in place, the joins on MAX(DataScore) elsewhere in this class
                // yield one row per patient.
                dbCommand.CommandText = "ALTER TABLE SDRCValutazioni " +
                                        "ADD CONSTRAINT PK_SDRCValutazioni PRIMARY KEY NONCLUSTERED (IdAna, DataScore)";

                //Eseguo la query
                dbCommand.ExecuteNonQuery();
                return true;
            }
        }

        public bool CheckSDRCValutazioniFKExist()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // Looks for a foreign key whose referencing column is SDRCValutazioni.IdAna and
                // whose referenced unique constraint belongs to AnagDati. The match goes through
                // constraint names in KEY_COLUMN_USAGE; the foreign key's own name is not checked,
                // so any such key counts.
                dbCommand.CommandText = "SELECT 1 FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS a " +
                                        "INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE b ON b.CONSTRAINT_CATALOG = a.CONSTRAINT_CATALOG " +
                                        " AND b.CONSTRAINT_SCHEMA = a.CONSTRAINT_SCHEMA AND b.CONSTRAINT_NAME = a.CONSTRAINT_NAME " +
                                        "INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE c ON a.UNIQUE_CONSTRAINT_NAME = c.CONSTRAINT_NAME " +
                                        "AND c.CONSTRAINT_CATALOG = a.CONSTRAINT_CATALOG AND c.CONSTRAINT_SCHEMA = a.CONSTRAINT_SCHEMA " +
                                        "WHERE b.TABLE_NAME = 'SDRCValutazioni' AND b.COLUMN_NAME = 'IdAna' AND c.TABLE_NAME='AnagDati'";

                //Eseguo la query e restituisco il risultato
                return dbCommand.ExecuteScalar() != null;
            }
        }

        public bool CreateSDRCValutazioniFK()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // The key cascades both ways: deleting an AnagDati row deletes its scores, and a
                // change of AnagDati.IdAna is carried into SDRCValutazioni. Creation fails if some
                // IdAna in SDRCValutazioni has no AnagDati row, or if AnagDati.IdAna has no
                // primary or unique key.
                dbCommand.CommandText = "ALTER TABLE SDRCValutazioni " +
                                        "ADD CONSTRAINT FK_SDRCValutazioni_AnagDati " +
                                        "FOREIGN KEY (IdAna) REFERENCES AnagDati (IdAna) " +
                                        "ON UPDATE CASCADE ON DELETE CASCADE";

                //Eseguo la query
                dbCommand.ExecuteNonQuery();
                return true;
            }

        }


        /// <summary>
        /// Probes for the SDRCIdAnaListType table type by sending a table-valued parameter of that
        /// type. The server rejects the parameter when the type is missing, and the catch turns
        /// that into false.
        /// </summary>
        public bool CheckSDRCIdAnaListExist()
        {
            try
            {
                using (SqlCommand dbCommand = new SqlCommand())
                {
                    //Imposto command
                    dbCommand.CommandType = CommandType.Text;
                    dbCommand.Connection = dbConnection;
                    // WHERE a.IdAna = 0, together with the single list row holding 0, keeps the
                    // result to at most one row. Only whether the statement runs matters, not what
                    // it returns.
                    dbCommand.CommandText = "SELECT 1 FROM AnagDati a INNER JOIN @IdAnaList AS idlist ON a.IdAna = idlist.IdAna WHERE a.IdAna = 0";

                    //Preparo la lista di appoggio
                    System.Collections.Generic.List<int> listaIdAna = new System.Collections.Generic.List<int>();
                    // One row is enough for the probe. Building the table with the same helpers as
                    // the real lookup sends exactly the column layout that
                    // GetListaAnagraficaAnonymClinic uses.
                    listaIdAna.Add(0);
                    DataTable dataTableIdAna = this.GetDataTableJoinAnagrafica();
                    this.FillDataTableJoinAnagrafica(listaIdAna, dataTableIdAna);
                    dbCommand.Parameters.Add("@IdAnaList", SqlDbType.Structured);
                    dbCommand.Parameters["@IdAnaList"].TypeName = "SDRCIdAnaListType";
                    dbCommand.Parameters["@IdAnaList"].Value = dataTableIdAna;

                    //Eseguo la query
                    dbCommand.ExecuteScalar();
                    return true;
                }
            }
            catch
            {
                // Any failure counts as a missing type, as in CheckSDRCValutazioniExist.
                return false;
            }
        }

        public bool CreateSDRCIdAnaList()
        {
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // Two int columns in this order. GetDataTableJoinAnagrafica builds its DataTable
                // with the same columns in the same order, because SqlClient maps a DataTable to a
                // table type by column position. Changing one without the other breaks both
                // statements that pass @IdAnaList.
                dbCommand.CommandText = "CREATE TYPE SDRCIdAnaListType AS Table (IdAna int, Indice int)";
                //Eseguo la query
                dbCommand.ExecuteNonQuery();
                return true;
            }
        }


        /// <summary>
        /// Adds a nullable int column with the given name to Impostazioni and returns true. It
        /// returns false when the statement fails for any reason, for example when the column
        /// already exists.
        /// </summary>
        public bool CreaCampoImpostazioni(string nomecampo)
        {
            try
            {
                using (SqlCommand dbCommand = new SqlCommand())
                {
                    dbCommand.CommandType = CommandType.Text;
                    dbCommand.Connection = dbConnection;
                    // Doubling each closing bracket keeps the whole name inside one
                    // bracket-delimited identifier. For a name like a]b, the text becomes [a]]b].
                    dbCommand.CommandText = "ALTER TABLE Impostazioni ADD [" + nomecampo.Replace("]", "]]") + "] int NULL";
                    dbCommand.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Reached only after the catch has swallowed an exception.
            return false;
        }

        /// <summary>
        /// Returns the VersioneAMD of the first Impostazioni row the server sends back. It returns
        /// 0 when the table has no row or the value is NULL. With no ORDER BY, which row is chosen
        /// among several is up to the server.
        /// </summary>
        public int GetVersioneAMD()
        {
            int versione = 0;
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = this.dbConnection;
                dbCommand.CommandText = "SELECT TOP 1 VersioneAMD FROM Impostazioni";
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    if (dbReader.Read())
                        versione = (dbReader["VersioneAMD"] == DBNull.Value) ? 0 : Convert.ToInt32(dbReader["VersioneAMD"]);
                }
            }
            return versione;
        }

        /// <summary>
        /// Runs the given text unchanged and returns ExecuteNonQuery's count of affected rows. That
        /// count is -1 for statements that affect no rows, such as DDL. The command is not bound to
        /// dbTransaction.
        /// </summary>
        public int ExecuteCommand(string query)
        {
            int numRecords;
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = this.dbConnection;
                dbCommand.CommandText = query;

                //Eseguo la query
                numRecords = dbCommand.ExecuteNonQuery();
            }
            return numRecords;
        }

        /// <summary>
        /// Loads the configuration of seven named registry fields from AnagCampiDinamici, one item
        /// per matching row, in server order. More columns are selected than are mapped onto
        /// ImpostazioniAnagrafica.
        /// </summary>
        public System.Collections.Generic.List<ImpostazioniAnagrafica> GetImpostazioniAnagrafica()
        {
            System.Collections.Generic.List<ImpostazioniAnagrafica> lista = new System.Collections.Generic.List<ImpostazioniAnagrafica>();
            ImpostazioniAnagrafica media = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = "SELECT IdCampo ,Nome ,Descrizione ,Tipo ,Grandezza ,Obbligatorio ,Codificato ,NomeCodifica ,VisualizzaGriglia ,VisualizzaDettaglio ,VisualizzaRicerca ,GruppoDettaglio ,Posizione, TipoDettaglio,SolaLettura,SottoGruppo, ObbligatorioBloccato, QueryRicerca, Criptato FROM AnagCampiDinamici WHERE Nome in ('IdAna', 'IdCentro', 'Cognome', 'Nome', 'Sesso', 'DDN', 'CodFiscale')";
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        media = new ImpostazioniAnagrafica();
                        media.IdCampo = Convert.ToInt32(dbReader["IdCampo"]);
                        media.Nome = dbReader["Nome"].ToString().Trim();
                        media.Tipo = dbReader["Tipo"].ToString().Trim();
                        media.Grandezza = Convert.ToInt32(dbReader["Grandezza"]);

                        // Criptato is stored as a number: any non-zero value means true. NULL
                        // leaves the property at its default.
                        if (dbReader["Criptato"] != DBNull.Value)
                            media.Criptato = (Convert.ToInt32(dbReader["Criptato"]) != 0);

                        // The stored integer is cast straight to the enum. A value with no named
                        // member is therefore kept as that number rather than rejected.
                        if (dbReader["QueryRicerca"] != DBNull.Value)
                            media.QueryRicerca = (QueryRicercaPazienti)Convert.ToInt32(dbReader["QueryRicerca"]);                       

                        lista.Add(media);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Searches the patients visible to the centre in filtriRicerca, each joined with its most
        /// recent score. The result is narrowed by whichever optional filters are set.
        /// </summary>
        public System.Collections.Generic.List<Anagrafica> GetListaAnagrafica(FiltriRicerca filtriRicerca)
        {
            System.Collections.Generic.List<Anagrafica> lista = new System.Collections.Generic.List<Anagrafica>();
            Anagrafica anagrafica = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                // Each active filter appends an AND condition and adds its parameter. The
                // fragments go after the fixed WHERE clause, so their order does not matter. When
                // the string stays empty, only the centre and Deleted conditions apply.
                string sqlWhere = "";

                if (!string.IsNullOrEmpty(filtriRicerca.CodFiscale))
                {
                    sqlWhere += " AND AnagDati.CodFiscale = @CodiceFiscale";
                    // The tax code must match exactly after trimming the filter value.
                    dbCommand.Parameters.Add("@CodiceFiscale", System.Data.SqlDbType.NVarChar).Value = filtriRicerca.CodFiscale.Trim();
                }
                if (!string.IsNullOrEmpty(filtriRicerca.Cognome))
                {
                    sqlWhere += " AND AnagDati.Cognome LIKE @Cognome";
                    // Prefix match: a filter of Ros is trimmed and becomes Ros%, which matches
                    // surnames starting with Ros; the name filter below works the same way. A % or
                    // _ in the filter text acts as a LIKE wildcard.
                    dbCommand.Parameters.Add("@Cognome", System.Data.SqlDbType.NVarChar).Value = filtriRicerca.Cognome.Trim() + "%";
                }
                if (!string.IsNullOrEmpty(filtriRicerca.Nome))
                {
                    sqlWhere += " AND AnagDati.Nome LIKE @Nome";
                    dbCommand.Parameters.Add("@Nome", System.Data.SqlDbType.NVarChar).Value = filtriRicerca.Nome.Trim() + "%";
                }
                if (!string.IsNullOrEmpty(filtriRicerca.Sesso))
                {
                    sqlWhere += " AND AnagDati.Sesso = @Sesso";
                    dbCommand.Parameters.Add("@Sesso", System.Data.SqlDbType.Char).Value = filtriRicerca.Sesso;
                }
                if (filtriRicerca.DDN != null)
                {
                    sqlWhere += " AND AnagDati.DDN = @DDN";
                    dbCommand.Parameters.Add("@DDN", System.Data.SqlDbType.DateTime).Value = filtriRicerca.DDN;
                }

                // IdRischioPaziente selects one of three modes. Null applies no score filter, and
                // -1 keeps only patients with a latest score. Any other value keeps patients whose
                // latest score equals it: for example, 2 adds Score = @Score with @Score set to 2.
                if (filtriRicerca.IdRischioPaziente != null)
                {
                    if (filtriRicerca.IdRischioPaziente == -1)
                    {
                        sqlWhere += " AND SDRCValutazioni.Score IS NOT NULL";
                    }
                    else
                    {
                        sqlWhere += " AND SDRCValutazioni.Score = @Score";
                        dbCommand.Parameters.Add("@Score", System.Data.SqlDbType.Int).Value = filtriRicerca.IdRischioPaziente.Value;                        
                    }
                }

                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // The first LEFT JOIN accepts patients linked to the centre through
                // AnagMultiCentro. Derived table t finds each patient's latest DataScore, and the
                // second join fetches that score row, so patients without scores still appear with
                // NULL Score and DataScore. The WHERE keeps patients of the centre, linked to it,
                // or with GesMultiCentro non-zero, and not deleted.
                dbCommand.CommandText = @"
SELECT AnagDati.IdAna, AnagDati.Nome, AnagDati.Cognome, AnagDati.Sesso, AnagDati.DDN, AnagDati.CodFiscale, SDRCValutazioni.Score, SDRCValutazioni.DataScore 
FROM AnagDati 
LEFT JOIN AnagMultiCentro ON AnagDati.IdAna = AnagMultiCentro.IdAna AND AnagMultiCentro.IdCentro = @IdCentro AND AnagMultiCentro.Deleted = 0
LEFT JOIN (SELECT IdAna, MAX(DataScore) MAXDataScore FROM SDRCValutazioni GROUP BY IdAna) t ON AnagDati.IdAna = t.IdAna
LEFT JOIN SDRCValutazioni ON t.IdAna = SDRCValutazioni.IdAna AND t.MAXDataScore = SDRCValutazioni.DataScore
WHERE (AnagDati.IdCentro = @IdCentro OR AnagMultiCentro.IdCentro IS NOT NULL OR AnagDati.GesMultiCentro <> 0) AND AnagDati.Deleted = 0
" + sqlWhere;
                // One parameter serves both references to @IdCentro, in the join and in the WHERE.
                dbCommand.Parameters.Add("@IdCentro", System.Data.SqlDbType.Int).Value = filtriRicerca.IdCentro;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        anagrafica = new Anagrafica();
                        anagrafica.IdAna = Convert.ToInt32(dbReader["IdAna"]);
                        anagrafica.Nome = dbReader["Nome"].ToString().Trim();
                        anagrafica.Cognome = dbReader["Cognome"].ToString().Trim();
                        anagrafica.Sesso = dbReader["Sesso"].ToString().Trim();
                        // A NULL birth date stays null instead of failing the conversion.
                        anagrafica.DDN = (dbReader["DDN"] == DBNull.Value) ? (DateTime?)null : Convert.ToDateTime(dbReader["DDN"]);
                        anagrafica.CodFiscale = dbReader["CodFiscale"].ToString().Trim();
                        // A patient with no score gets -1, the same value that means any score
                        // when used as a filter.
                        anagrafica.IdRischioPaziente = (dbReader["Score"] == DBNull.Value) ? -1 : Convert.ToInt32(dbReader["Score"]);
                        anagrafica.DataScore = (dbReader["DataScore"] == DBNull.Value) ? (DateTime?)null : Convert.ToDateTime(dbReader["DataScore"]);
                        lista.Add(anagrafica);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Returns every stored score of the patient, newest first, or an empty list when there is
        /// none. Rows are read regardless of centre.
        /// </summary>
        public System.Collections.Generic.List<SDRCValutazioni> GetListaRischiDaCalcolare(int idAna)
        {
            System.Collections.Generic.List<SDRCValutazioni> lista = new System.Collections.Generic.List<SDRCValutazioni>();
            SDRCValutazioni sdrcValutazioni = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = "SELECT Score, DataScore FROM SDRCValutazioni WHERE IdAna = @IdAna ORDER BY DataScore DESC";
                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        sdrcValutazioni = new SDRCValutazioni();                        
                        sdrcValutazioni.Score = Convert.ToInt32(dbReader["Score"]);
                        sdrcValutazioni.DataScore = Convert.ToDateTime(dbReader["DataScore"]);
                        lista.Add(sdrcValutazioni);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Builds an empty DataTable shaped like SDRCIdAnaListType. The column names and order must
        /// stay in step with the CREATE TYPE in CreateSDRCIdAnaList.
        /// </summary>
        private DataTable GetDataTableJoinAnagrafica()
        {
            DataTable tab = new DataTable("ListaIdAna");
            DataColumn col = null;
            //Colonne:
            col = new DataColumn("IdAna", Type.GetType("System.Int32"));
            tab.Columns.Add(col);
            col = new DataColumn("Indice", Type.GetType("System.Int32"));
            tab.Columns.Add(col);
            tab.AcceptChanges();//accetto tutte le modifiche fatte fino a qui
            return tab;
        }

        /// <summary>
        /// Appends one row per id, with Indice set to its zero-based position in the list: [57, 12]
        /// gives (57, 0) and (12, 1). Duplicate ids produce duplicate rows, and an empty list
        /// leaves the table unchanged.
        /// </summary>
        private void FillDataTableJoinAnagrafica(System.Collections.Generic.List<int> listaIdAna, DataTable dt)
        {
            if (listaIdAna.Count > 0)
            {
                //Aggiungo le righe:
                DataRow rigaTab;
                for (int i = 0; i < listaIdAna.Count; i++)//ciclo ogni pk
                {
                    rigaTab = dt.NewRow();
                    rigaTab["IdAna"] = listaIdAna[i];
                    rigaTab["Indice"] = i;
                    dt.Rows.Add(rigaTab);
                }
                dt.AcceptChanges();
            }
        }

        /// <summary>
        /// Returns the latest score of patients the centre can see, optionally restricted to
        /// listaIdAna. Patients without any score are absent, because SDRCValutazioni is
        /// inner-joined.
        /// </summary>
        public System.Collections.Generic.List<Anagrafica> GetListaAnagraficaAnonymClinic(FiltriRicerca filtriRicerca, System.Collections.Generic.List<int> listaIdAna)
        {
            System.Collections.Generic.List<Anagrafica> lista = new System.Collections.Generic.List<Anagrafica>();
            Anagrafica anagrafica = null;
            string sqlWhere = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // This is the only command in the class that is enlisted in the pending
                // transaction.
                if (this.dbTransaction != null)
                    dbCommand.Transaction = this.dbTransaction;

                // With ids, the table-valued parameter is joined, so only listed patients return,
                // each with its Indice; the caller can use it to map rows back to list positions.
                // A duplicated id returns the patient once per occurrence. With a null or empty
                // list, every visible patient with a score is returned, and Indice is NULL.
                if (listaIdAna != null && listaIdAna.Count > 0)
                {
                    dbCommand.CommandText = "SELECT a.IdAna, a.Score, a.DataScore, idlist.Indice " +
                                            "FROM SDRCValutazioni a " +
                                            "INNER JOIN @IdAnaList AS idlist ON a.IdAna = idlist.IdAna " +
                                            "INNER JOIN (SELECT IdAna, MAX(DataScore) MAXDataScore FROM SDRCValutazioni GROUP BY IdAna) b ON a.IdAna = b.IdAna AND a.DataScore = b.MAXDataScore " +
                                            "INNER JOIN AnagDati c ON a.IdAna = c.IdAna " +
                                            "LEFT JOIN AnagMultiCentro d ON c.IdAna = d.IdAna AND d.IdCentro = @IdCentro AND d.Deleted = 0 ";
                }
                else
                {
                    dbCommand.CommandText = "SELECT a.IdAna, a.Score, a.DataScore, NULL Indice " +
                                            "FROM SDRCValutazioni a " +
                                            "INNER JOIN (SELECT IdAna, MAX(DataScore) MAXDataScore FROM SDRCValutazioni GROUP BY IdAna) b ON a.IdAna = b.IdAna AND a.DataScore = b.MAXDataScore " +
                                            "INNER JOIN AnagDati c ON a.IdAna = c.IdAna " +
                                            "LEFT JOIN AnagMultiCentro d ON c.IdAna = d.IdAna AND d.IdCentro = @IdCentro AND d.Deleted = 0 ";
                }

                //filtro
                sqlWhere = "WHERE (c.IdCentro = @IdCentro OR d.IdCentro IS NOT NULL OR c.GesMultiCentro <> 0) " +
                           "AND (c.Deleted = 0) ";
                // Same modes as in GetListaAnagrafica. Because the inner joins already require a
                // score row, the -1 condition is met by every row that reaches it.
                if (filtriRicerca.IdRischioPaziente != null)
                {
                    if (filtriRicerca.IdRischioPaziente == -1)
                    {
                        sqlWhere += "AND (a.Score IS NOT NULL) ";
                    }
                    else
                    {
                        dbCommand.Parameters.Add("@Score", System.Data.SqlDbType.Int).Value = filtriRicerca.IdRischioPaziente;
                        sqlWhere += "AND (a.Score = @Score) ";
                    }
                }

                dbCommand.Parameters.Add("@IdCentro", System.Data.SqlDbType.Int).Value = filtriRicerca.IdCentro;
                // The WHERE text is appended after either query variant, so each variant ends with
                // a space before it.
                dbCommand.CommandText += sqlWhere;

                // The table-valued parameter is added only for the variant whose text references
                // @IdAnaList.
                if (listaIdAna != null && listaIdAna.Count > 0)
                {
                    DataTable dataTableIdAna = this.GetDataTableJoinAnagrafica();
                    this.FillDataTableJoinAnagrafica(listaIdAna, dataTableIdAna);
                    dbCommand.Parameters.Add("@IdAnaList", System.Data.SqlDbType.Structured);
                    dbCommand.Parameters["@IdAnaList"].TypeName = "SDRCIdAnaListType";
                    dbCommand.Parameters["@IdAnaList"].Value = dataTableIdAna;
                }

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        anagrafica = new Anagrafica();
                        anagrafica.IdAna = Convert.ToInt32(dbReader["IdAna"]);
                        // Score and DataScore are read without a NULL check. The inner joins
                        // return only stored score rows, and CreateSDRCValutazioni declares both
                        // columns NOT NULL.
                        anagrafica.IdRischioPaziente = Convert.ToInt32(dbReader["Score"]);
                        anagrafica.DataScore = (DateTime?)dbReader["DataScore"];
                        if (dbReader["Indice"] != DBNull.Value)
                            anagrafica.Indice = Convert.ToInt32(dbReader["Indice"]);
                        lista.Add(anagrafica);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Returns the patient's most recent diabetes anamnesis dated on or before data, with the
        /// type's description, or null when there is none. The inner join on AnagCodifiche with
        /// Campo tipodiab skips a record whose type has no matching code, so an older record may be
        /// returned instead.
        /// </summary>
        public AnamnesiDiabetologica GetTipoDiabete(int idAna, DateTime data)
        {
            AnamnesiDiabetologica anamnesi = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = @"
SELECT TOP(1) Data, TipoDiabete, Descrizione
FROM AnamnesiDiabetologica
INNER JOIN AnagCodifiche ON AnamnesiDiabetologica.TipoDiabete = AnagCodifiche.Codice AND AnagCodifiche.Campo = 'tipodiab'
WHERE IdAna = @IdAna AND Data <= @DataCalcoloRischio 
ORDER BY Data DESC
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataCalcoloRischio", System.Data.SqlDbType.DateTime).Value = data;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    if (dbReader.Read())
                    {
                        anamnesi = new AnamnesiDiabetologica();
                        anamnesi.DataDiabete = Convert.ToDateTime(dbReader["Data"]);
                        anamnesi.TipoDiabete = Convert.ToInt32(dbReader["TipoDiabete"]);
                        anamnesi.NomeDiabete = dbReader["Descrizione"].ToString().Trim();
                    }
                }
            }
            return anamnesi;
        }

        /// <summary>
        /// Returns the listed drug prescriptions found on the patient's latest prescription date,
        /// but only when that date lies between dataInizio and dataFine.
        /// </summary>
        public System.Collections.Generic.List<FarmaciDati> CheckPrescrizioneIpertensione(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            System.Collections.Generic.List<FarmaciDati> lista = new System.Collections.Generic.List<FarmaciDati>();
            FarmaciDati farmaciDati = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                // maxFDD takes the latest prescription date over the patient's whole history, not
                // only the window. If that date falls after dataFine, the BETWEEN removes every
                // row and the list is empty, even when earlier prescriptions lie in the window.
                // Several drugs on that same date all come back.
                dbCommand.CommandText = @"
SELECT DISTINCT fdd.Data, f.CodiceATC, f.Descrizione 
FROM FarmaciDati fd 
INNER JOIN Farmaci f ON fd.IdFarm = f.IdFarm 
INNER JOIN FarmaciDatiDescr fdd ON fd.IdPrescr = fdd.IdPrescr AND fd.IdAna = fdd.IdAna
INNER JOIN (
    SELECT IdAna, MAX(Data) MaxData 
    FROM FarmaciDatiDescr 
    WHERE IdAna = @IdAna 
    GROUP BY IdAna
) maxFDD ON fdd.Data = maxFDD.MaxData AND fdd.IdAna = maxFDD.IdAna
WHERE fd.IdAna = @IdAna AND fdd.Data BETWEEN @DataInizio AND @DataFine AND f.CodiceATC IS NOT NULL
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataInizio;
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataFine;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // The SQL keeps any non-null ATC code; the prefixes and exact codes below
                        // decide which rows become FarmaciDati. Matching is case-sensitive and
                        // runs on the untrimmed code, while the stored CodiceATC is trimmed.
                        if (dbReader["CodiceATC"].ToString().StartsWith("C02A")
                            || dbReader["CodiceATC"].ToString().StartsWith("C02L")
                            || dbReader["CodiceATC"].ToString().StartsWith("C03")  // Diuretici
                            || dbReader["CodiceATC"].ToString().StartsWith("C02L")
                            || dbReader["CodiceATC"].ToString().StartsWith("C07B") // Betabloccanti e diuretici
                            || dbReader["CodiceATC"].ToString().StartsWith("C07C") // Betabloccanti e diuretici
                            || dbReader["CodiceATC"].ToString().StartsWith("C08G")
                            || dbReader["CodiceATC"].ToString().StartsWith("C09BA") // Ace-inib + diuretici
                            || dbReader["CodiceATC"].ToString().StartsWith("C09DA") // ARB + diuretici
                            || dbReader["CodiceATC"].ToString().StartsWith("C04") // Vasodilatatori periferici
                            || dbReader["CodiceATC"].ToString().StartsWith("C07") // Agenti beta bloccanti
                            || dbReader["CodiceATC"].ToString().StartsWith("C08C") // (calcio-antag selettivi)
                            || dbReader["CodiceATC"].ToString().StartsWith("C08G")
                            || dbReader["CodiceATC"].ToString().StartsWith("C09BB") // ACE-inib + calcio-antag
                            || dbReader["CodiceATC"].ToString().StartsWith("C09DB") // ARB + calcio-antag
                            || dbReader["CodiceATC"].ToString() == "C10BX03" // Atorvastatina, amlodipina
                            || dbReader["CodiceATC"].ToString() == "C10BX09"
                            || dbReader["CodiceATC"].ToString().StartsWith("C09A")
                            || dbReader["CodiceATC"].ToString().StartsWith("C09B") //ACE
                            || dbReader["CodiceATC"].ToString().StartsWith("C09C") //ARB
                            || dbReader["CodiceATC"].ToString().StartsWith("C09DA")
                            || dbReader["CodiceATC"].ToString().StartsWith("C09DA")
                            || dbReader["CodiceATC"].ToString() == "C10BX10"
                            || dbReader["CodiceATC"].ToString().StartsWith("C09XA")
                            )
                        {
                            farmaciDati = new FarmaciDati();
                            farmaciDati.Data = Convert.ToDateTime(dbReader["Data"]);
                            farmaciDati.CodiceATC = dbReader["CodiceATC"].ToString().Trim();
                            farmaciDati.Descrizione = dbReader["Descrizione"].ToString().Trim();
                            lista.Add(farmaciDati);
                        }
                    }
                }
            }
            return lista;
        }

        public ValoriNumDati GetUltimoPAS(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // Delegates to GetUltimoEsame for the newest reading with IdValore -685 whose value
            // lies strictly between 20 and 350. Readings outside that range are ignored, so an
            // older in-range reading can be returned instead.
            return GetUltimoEsame(idAna, dataInizio, dataFine,"AND vnd.IdValore = -685 AND vnd.Valore > 20 AND vnd.Valore < 350");
        }

        public ValoriNumDati GetUltimoPAD(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // Same range rule as GetUltimoPAS, for IdValore -686.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -686 AND vnd.Valore > 20 AND vnd.Valore < 350");
        }

        /// <summary>
        /// Same latest-date rule as CheckPrescrizioneIpertensione, with the code filter done in
        /// SQL: LIKE C10% keeps codes that start with C10.
        /// </summary>
        public System.Collections.Generic.List<FarmaciDati> CheckPrescrizioneDislipidemia(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            System.Collections.Generic.List<FarmaciDati> lista = new System.Collections.Generic.List<FarmaciDati>();
            FarmaciDati farmaciDati = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = @"
SELECT DISTINCT fdd.Data, f.CodiceATC, f.Descrizione 
FROM FarmaciDati fd 
INNER JOIN Farmaci f ON fd.IdFarm = f.IdFarm 
INNER JOIN FarmaciDatiDescr fdd ON fd.IdPrescr = fdd.IdPrescr AND fd.IdAna = fdd.IdAna 
INNER JOIN (
    SELECT IdAna, MAX(Data) MaxData 
    FROM FarmaciDatiDescr 
    WHERE IdAna = @IdAna 
    GROUP BY IdAna
) maxFDD ON fdd.Data = maxFDD.MaxData AND fdd.IdAna = maxFDD.IdAna
WHERE fd.IdAna = @IdAna AND fdd.Data BETWEEN @DataInizio AND @DataFine AND f.CodiceATC LIKE 'C10%'
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataInizio;
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataFine;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        farmaciDati = new FarmaciDati();
                        farmaciDati.Data = Convert.ToDateTime(dbReader["Data"]);
                        farmaciDati.CodiceATC = dbReader["CodiceATC"].ToString().Trim();
                        farmaciDati.Descrizione = dbReader["Descrizione"].ToString().Trim();
                        lista.Add(farmaciDati);
                    }
                }
            }
            return lista;
        }

        public ValoriNumDati GetUltimoLDL(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // Two IdValore values are accepted. The extra ORDER BY term breaks same-date ties by
            // the higher value, so readings of 130 and 145 on one day return 145.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore IN (-185, -1347)", ", vnd.Valore DESC");
        }

        public ValoriNumDati GetUltimoBMI(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // One IdValore and no value range or tiebreak. Which of several same-date readings
            // comes back is up to the server.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -928");
        }

        public ValoriNumDati GetUltimoHbA1c(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // One IdValore with no value range or tiebreak, as in GetUltimoBMI.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -231");
        }

        /// <summary>
        /// Reads the newest non-null Fumatore entry in the window and maps codes 1, 2 and 3 to a
        /// label and a target flag; only code 2 is flagged out of target. Returns null when the
        /// window has no entry.
        /// </summary>
        public SDRCDettaglioValutazione GetUltimoFumo(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            SDRCDettaglioValutazione sdrcDettaglioValutazione = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = @"
SELECT TOP 1 Fumatore, Data 
FROM StiliDiVitaDati 
WHERE IdAna = @IdAna AND Data BETWEEN @DataInizio AND @DataFine AND Fumatore IS NOT NULL
ORDER BY Data DESC
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataInizio;
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataFine;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    if (dbReader.Read())
                    {
                        sdrcDettaglioValutazione = new SDRCDettaglioValutazione();
                        int status = Convert.ToInt32(dbReader["Fumatore"]);
                        // A code other than 1, 2 or 3 leaves Dato and FuoriTarget unset, but the
                        // object is still returned with Data and DatoVecchio filled.
                        switch (status)
                        {
                            case 1://No
                                sdrcDettaglioValutazione.Dato = "No";
                                sdrcDettaglioValutazione.FuoriTarget = false;
                                break;
                            case 2://Si
                                sdrcDettaglioValutazione.Dato = "Sì";
                                sdrcDettaglioValutazione.FuoriTarget = true;
                                break;
                            case 3://ExFumatore
                                sdrcDettaglioValutazione.Dato = "Ex fumatore";
                                sdrcDettaglioValutazione.FuoriTarget = false;
                                break;
                        }
                        sdrcDettaglioValutazione.Data = Convert.ToDateTime(dbReader["Data"]);
                        // DatoVecchio is true when the record is more than one year older than
                        // dataFine. With dataFine at the end of a month, a record from thirteen
                        // months earlier is old, while one from eleven months earlier is not.
                        sdrcDettaglioValutazione.DatoVecchio = (dataFine.AddYears(-1) > sdrcDettaglioValutazione.Data);
                    }
                }
            }
            return sdrcDettaglioValutazione;
        }

        /// <summary>
        /// Returns every reading with the listed AMD codes that was taken on the most recent date
        /// in the window, highest value first. Readings from older dates are left out.
        /// </summary>
        public System.Collections.Generic.List<ValoriNumDati> GetUltimoProteinuria(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            System.Collections.Generic.List<ValoriNumDati> lista = new System.Collections.Generic.List<ValoriNumDati>();
            ValoriNumDati valoriNumDati = null;
            DateTime dataEsame = DateTime.MinValue;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = @"
SELECT vnd.IdValore, vnd.Valore, vnd.Data, vni.Descrizione, vni.UM, vni.CodiceAMD 
FROM ValoriNumDati vnd 
INNER JOIN ValoriNumImpostazioni vni ON vnd.IdValore = vni.IdValore 
WHERE vnd.IdAna = @IdAna AND vnd.Data BETWEEN @DataInizio AND @DataFine AND vnd.Valore IS NOT NULL AND vni.CodiceAMD IN ('AMD026', 'AMD023', 'AMD024', 'AMD111', 'AMD911', 'AMD910') 
ORDER BY vnd.Data DESC, vnd.Valore DESC
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataInizio;
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataFine;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // Rows arrive newest first, so the first row fixes dataEsame and the loop
                        // stops at the first older date: dates D, D and D minus one day give a
                        // list of two. The early return still disposes the reader and command
                        // through the using blocks.
                        if (dataEsame == DateTime.MinValue)
                            dataEsame = Convert.ToDateTime(dbReader["Data"]);
                        else if (dataEsame > Convert.ToDateTime(dbReader["Data"]))
                            return lista;
                        
                        valoriNumDati = new ValoriNumDati();
                        valoriNumDati.IdValore = Convert.ToInt32(dbReader["IdValore"]);
                        valoriNumDati.Valore = Convert.ToDouble(dbReader["Valore"]);
                        valoriNumDati.Data = Convert.ToDateTime(dbReader["Data"]);
                        valoriNumDati.Descrizione = (dbReader["Descrizione"] == DBNull.Value) ? null : dbReader["Descrizione"].ToString().Trim();
                        valoriNumDati.UM = (dbReader["UM"] == DBNull.Value) ? null : dbReader["UM"].ToString().Trim();
                        valoriNumDati.CodiceAMD = (dbReader["CodiceAMD"] == DBNull.Value) ? null : dbReader["CodiceAMD"].ToString().Trim();
                        valoriNumDati.DatoVecchio = (dataFine.AddYears(-1) > valoriNumDati.Data);
                        lista.Add(valoriNumDati);
                    }
                }
            }
            return lista;
        }

        public ValoriNumDati GetUltimoEGFR(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // Six IdValore codes are accepted, with values below 240 only. The ascending tiebreak
            // returns the lower value when several readings share the newest date.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore IN (-1820, -1348, -808, -297, -206, -205) AND vnd.Valore < 240", ", vnd.Valore");
        }

        public ValoriNumDati GetUltimaCreatinina(int idAna, DateTime dataInizio, DateTime dataFine)
        {
            // Only values strictly between 0.01 and 15 count.
            return GetUltimoEsame(idAna, dataInizio, dataFine, "AND vnd.IdValore = -204 AND vnd.Valore > 0.01 AND vnd.Valore < 15");
        }

        public System.Collections.Generic.List<SchedeCodificheDati> CheckIpertrofiaVentricolareSinistra(int idAna, DateTime dataCalcoloRischio)
        {
            // The listed ICD-9-CM codes are matched as exact strings. All matching non-repeated
            // diagnoses up to the calculation date are returned, newest first.
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceICD9CM IN ('402', '402.0', '402.00', '402.01', '402.1', '402.10', '402.11', '402.9', '402.90', '402.91')");
        }

        public System.Collections.Generic.List<SchedeCodificheDati> CheckRetinopatia(int idAna, DateTime dataCalcoloRischio)
        {
            // The listed AMD codes are matched as exact strings, with the same date and Ripetuto
            // rules as GetUltimaDiagnosi.
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceAMD IN ('AMD204', 'AMD053', 'AMD210', 'AMD054', 'AMD055', 'AMD300', 'AMD057', 'AMD205')");
        }

        /// <summary>
        /// Returns the newest AMD130 record from the three years up to dataCalcoloRischio, or any
        /// such record with Permanente = -1 whatever its date. Returns null when there is none, and
        /// FuoriTarget is set to false whenever an object is built.
        /// </summary>
        public SchedeCodificheDati CheckNoRetinopatia(int idAna, DateTime dataCalcoloRischio)
        {
            SchedeCodificheDati schedeCodificheDati = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = @"
SELECT TOP 1 sc.CodiceAMD, sc.Descrizione, scd.Data 
FROM SchedeCodificheDati scd 
INNER JOIN SchedeCodifiche sc ON sc.IdCodice = scd.IdCodice 
WHERE scd.IdAna = @IdAna AND (scd.Data BETWEEN @DataInizio AND @DataFine OR Permanente = -1) AND sc.CodiceAMD = 'AMD130' 
ORDER BY Data DESC
";

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                // AddYears(-3) puts the window start three calendar years back, and BETWEEN
                // includes both ends.
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataCalcoloRischio.AddYears(-3);
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataCalcoloRischio;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    if (dbReader.Read())
                    {
                        schedeCodificheDati = new SchedeCodificheDati();
                        schedeCodificheDati.CodiceAMD = dbReader["CodiceAMD"].ToString().Trim();
                        schedeCodificheDati.Descrizione = dbReader["Descrizione"].ToString().Trim();
                        schedeCodificheDati.Data = Convert.ToDateTime(dbReader["Data"]);
                        schedeCodificheDati.FuoriTarget = false;
                    }
                }
            }
            return schedeCodificheDati;
        }

        public System.Collections.Generic.List<SchedeCodificheDati> CheckCVD(int idAna, DateTime dataCalcoloRischio)
        {
            // The listed AMD codes are matched as exact strings and passed through
            // GetUltimaDiagnosi.
            return GetUltimaDiagnosi(idAna, dataCalcoloRischio, "AND sc.CodiceAMD IN ('AMD047', 'AMD071', 'AMD303', 'AMD307', 'AMD048', 'AMD049', 'AMD081', 'AMD082')");
        }

        /// <summary>
        /// Shared query for numeric exams. The where fragment is pasted into the SQL text after the
        /// fixed conditions and begins with AND; orderBy, when given, begins with a comma and adds
        /// tiebreaks after the date. Returns the single newest matching reading with a non-null
        /// value in [dataInizio, dataFine], or null.
        /// </summary>
        private ValoriNumDati GetUltimoEsame(int idAna, DateTime dataInizio, DateTime dataFine, string where, string orderBy = "")
        {
            ValoriNumDati valoriNumDati = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = string.Format(@"
SELECT TOP 1 vnd.IdValore, vnd.Valore, vnd.Data, vni.Descrizione, vni.UM, vni.CodiceAMD 
FROM ValoriNumDati vnd 
INNER JOIN ValoriNumImpostazioni vni ON vnd.IdValore = vni.IdValore 
WHERE vnd.IdAna = @IdAna AND vnd.Data BETWEEN @DataInizio AND @DataFine AND vnd.Valore IS NOT NULL {0} 
ORDER BY vnd.Data DESC {1}
", where, orderBy);

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataInizio", System.Data.SqlDbType.DateTime).Value = dataInizio;
                dbCommand.Parameters.Add("@DataFine", System.Data.SqlDbType.DateTime).Value = dataFine;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    if (dbReader.Read())
                    {
                        valoriNumDati = new ValoriNumDati();
                        valoriNumDati.IdValore = Convert.ToInt32(dbReader["IdValore"]);
                        valoriNumDati.Valore = Convert.ToDouble(dbReader["Valore"]);
                        valoriNumDati.Data = Convert.ToDateTime(dbReader["Data"]);
                        valoriNumDati.Descrizione = (dbReader["Descrizione"] == DBNull.Value) ? null : dbReader["Descrizione"].ToString().Trim();
                        valoriNumDati.UM = (dbReader["UM"] == DBNull.Value) ? null : dbReader["UM"].ToString().Trim();
                        valoriNumDati.CodiceAMD = (dbReader["CodiceAMD"] == DBNull.Value) ? null : dbReader["CodiceAMD"].ToString().Trim();
                        // Same one-year rule as in GetUltimoFumo, measured from dataFine.
                        valoriNumDati.DatoVecchio = (dataFine.AddYears(-1) > valoriNumDati.Data);
                    }
                }
            }
            return valoriNumDati;
        }

        /// <summary>
        /// Returns all diagnoses dated on or before the calculation date, newest first, excluding
        /// rows with a non-zero Ripetuto. There is no lower date bound, unlike CheckNoRetinopatia.
        /// The where fragment is pasted after the fixed conditions and begins with AND.
        /// </summary>
        private System.Collections.Generic.List<SchedeCodificheDati> GetUltimaDiagnosi(int idAna, DateTime dataCalcoloRischio, string where)
        {
            System.Collections.Generic.List<SchedeCodificheDati> lista = new System.Collections.Generic.List<SchedeCodificheDati>();
            SchedeCodificheDati schedeCodificheDati = null;

            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = string.Format(@"
SELECT sc.CodiceAMD, sc.Descrizione, scd.Data 
FROM SchedeCodificheDati scd 
INNER JOIN SchedeCodifiche sc ON sc.IdCodice = scd.IdCodice 
WHERE scd.IdAna = @IdAna AND scd.Data <= @DataCalcoloRischio AND (Ripetuto IS NULL OR Ripetuto = 0) {0} 
ORDER BY Data DESC
", where);

                dbCommand.Parameters.Add("@IdAna", System.Data.SqlDbType.Int).Value = idAna;
                dbCommand.Parameters.Add("@DataCalcoloRischio", System.Data.SqlDbType.DateTime).Value = dataCalcoloRischio;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        schedeCodificheDati = new SchedeCodificheDati();
                        schedeCodificheDati.CodiceAMD = dbReader["CodiceAMD"].ToString().Trim();
                        schedeCodificheDati.Descrizione = dbReader["Descrizione"].ToString().Trim();
                        schedeCodificheDati.Data = Convert.ToDateTime(dbReader["Data"]);
                        lista.Add(schedeCodificheDati);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Inserts one score row and returns the affected count, 1 on success. Both dates travel as
        /// smalldatetime, so seconds are rounded to the minute. When the primary key exists, a
        /// second insert for the same patient and rounded DataScore throws a SqlException.
        /// </summary>
        public int InsertSDRCValutazioni(SDRCValutazioni item)
        {
            //Istruzione sql di insert
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = "INSERT INTO SDRCValutazioni (IdAna, DataScore, Score, IdLoginInput, DataInput, IdCentro) VALUES (@IdAna, @DataScore, @Score, @IdLoginInput, @DataInput, @IdCentro)";
                dbCommand.Parameters.Add("@IdAna", SqlDbType.Int).Value = item.IdAna;
                dbCommand.Parameters.Add("@DataScore", SqlDbType.SmallDateTime).Value = item.DataScore;
                dbCommand.Parameters.Add("@Score", SqlDbType.Int).Value = item.Score;
                dbCommand.Parameters.Add("@IdLoginInput", SqlDbType.Int).Value = item.IdLoginInput;
                dbCommand.Parameters.Add("@DataInput", SqlDbType.SmallDateTime).Value = item.DataInput;
                dbCommand.Parameters.Add("@IdCentro", SqlDbType.Int).Value = item.IdCentro;

                //Eseguo la query
                return dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Updates the score, author and input date of the row matching patient, DataScore and
        /// centre. Returns 0 when no such row exists, for example when the row was saved with
        /// another IdCentro. DataScore is rounded to the minute as on insert, so passing the value
        /// used there matches the stored row.
        /// </summary>
        public int UpdateSDRCValutazioni(SDRCValutazioni item)
        {
            //Istruzione sql di update
            using (SqlCommand dbCommand = new SqlCommand())
            {
                //Imposto command
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection = dbConnection;
                dbCommand.CommandText = "UPDATE SDRCValutazioni SET Score = @Score, IdLoginInput = @IdLoginInput, DataInput = @DataInput WHERE IdAna = @IdAna AND DataScore = @DataScore AND IdCentro = @IdCentro";
                dbCommand.Parameters.Add("@Score", SqlDbType.Int).Value = item.Score;
                dbCommand.Parameters.Add("@IdLoginInput", SqlDbType.Int).Value = item.IdLoginInput;
                dbCommand.Parameters.Add("@DataInput", SqlDbType.SmallDateTime).Value = item.DataInput;
                dbCommand.Parameters.Add("@IdAna", SqlDbType.Int).Value = item.IdAna;
                dbCommand.Parameters.Add("@DataScore", SqlDbType.SmallDateTime).Value = item.DataScore;
                dbCommand.Parameters.Add("@IdCentro", SqlDbType.Int).Value = item.IdCentro;

                //Eseguo la query
                return dbCommand.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
