using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess
{
    /// <summary>
    /// Classe base per l'accesso al database
    /// </summary>
    public class BaseDataAccess : IDisposable
    {
        #region Private member
        private DbConnection m_Connection = null;
        private DbCommand m_Command = null;
        private DbDataReader m_Reader = null;
        private readonly bool keepConnectionOpen = false;
        private DbTransaction m_Transaction = null;
        #endregion

        #region Public properties

        /// <summary>
        /// Ottiene o imposta la stinga di connessione al database
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return this.m_Connection.ConnectionString;
            }
            set
            {
                // The setter writes through m_Connection, so it throws while no connection exists.
                // It also needs the connection closed, since ADO.NET rejects a connection string
                // change on an open connection.
                this.m_Connection.ConnectionString = value;

                if (this.Connection != null)
                {
                    this.Connection.ConnectionString = value;
                }
            }
        }

        /// <summary>
        /// Ottiene o imposta la query da eseguire
        /// </summary>
        public string Query
        {
            get
            {
                return m_Command.CommandText;
            }
            set
            {
                m_Command.CommandText = value;
            }
        }

        /// <summary>
        /// Ottiene o imposta il tipo di query
        /// </summary>
        public CommandType CommandType
        {
            get
            {
                return this.m_Command.CommandType;
            }
            set
            {
                this.m_Command.CommandType = value;
            }
        }

        /// <summary>
        /// Stato della connessione
        /// </summary>
        public ConnectionState ConnectionState
        {
            get
            {
                // With no connection the state reports Broken instead of throwing.
                return this.m_Connection == null ? ConnectionState.Broken : this.m_Connection.State;
            }
        }

        /// <summary>
        /// Connesisone per l'accesso al database
        /// </summary>
        public DbConnection Connection
        {
            get
            {
                return m_Connection;
            }
            set
            {
                m_Connection = value;
            }
        }

        /// <summary>
        /// Comando di query al database
        /// </summary>
        public DbCommand Command
        {
            get
            {
                return m_Command;
            }
            set
            {
                m_Command = value;
            }
        }

        /// <summary>
        /// Lettura dei dati
        /// </summary>
        public DbDataReader Reader
        {
            get
            {
                return m_Reader;
            }
            set
            {
                m_Reader = value;
            }
        }

        /// <summary>
        /// Transazione
        /// </summary>
        public DbTransaction Transaction
        {
            get
            {
                return m_Transaction;
            }
            set
            {
                m_Transaction = value;
            }
        }

        /// <summary>
        /// Ottiene il tipo di database
        /// </summary>
        public DBEngineType DBEngineType { get; private set; }

        private string m_ParameterPrefix = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="ConnectionString">Stringa di connessione</param>
        /// <param name="DbType">Tipo di database</param>
        public BaseDataAccess(string ConnectionString, DBEngineType DbType)
        {
            this.DBEngineType = DbType;
            this.keepConnectionOpen = false;

            try
            {
                // SqlServer
                if (this.DBEngineType == DBEngineType.SQLServer)
                {
                    // The prefix chosen here drives every name built by GetParameterName and
                    // GetNewId.
                    this.m_ParameterPrefix = "@";
                    this.Connection = new SqlConnection(ConnectionString);
                    // The command is bound to this connection at creation and starts with empty
                    // text. Query must be set before anything is executed.
                    this.Command = new SqlCommand(string.Empty, (SqlConnection)this.Connection);
                    this.Command.CommandType = CommandType.Text;
                }

                // Oracle OracleClient 
                if (this.DBEngineType == DBEngineType.ORACLE)
                {
                    this.m_ParameterPrefix = ":";
                    this.Connection = new OracleConnection(ConnectionString);
                    this.Command = new OracleCommand(string.Empty, (OracleConnection)this.Connection);
                    this.Command.CommandType = System.Data.CommandType.Text;
                }

                // Oracle ManagedDataAccess
                if (this.DBEngineType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    this.m_ParameterPrefix = ":";
                    this.Connection = new Oracle.ManagedDataAccess.Client.OracleConnection(ConnectionString);
                    this.Command = new Oracle.ManagedDataAccess.Client.OracleCommand(string.Empty, (Oracle.ManagedDataAccess.Client.OracleConnection)this.Connection); ;
                    this.Command.CommandType = System.Data.CommandType.Text;
                }
            }
            catch (Exception)
            {
                // Errors from the provider constructors, such as a malformed connection string,
                // propagate unchanged.
                throw;
            }
        }

        /// <summary>
        /// Costruttore di copia per condividere la connessione al database
        /// </summary>
        /// <param name="bda">oggetto BaseDataAccess da cui prendere la connessione (già aperta)</param>
        public BaseDataAccess(BaseDataAccess bda)
        {
            try
            {
                // The copy shares the Connection, Transaction and Command objects themselves.
                // Parameters or text changed through one instance are seen by the other.
                this.DBEngineType = bda.DBEngineType;
                this.Connection = bda.Connection;
                this.Transaction = bda.Transaction;
                this.Command = bda.Command;
                this.Command.CommandType = System.Data.CommandType.Text;
                // keepConnectionOpen marks the connection as borrowed, so CloseConnection on this
                // instance never closes it.
                this.keepConnectionOpen = true;

                // SqlServer
                if (this.DBEngineType == DBEngineType.SQLServer)
                {
                    this.m_ParameterPrefix = "@";
                }

                // Oracle 
                if (this.DBEngineType == DBEngineType.ORACLE)
                {
                    this.m_ParameterPrefix = ":";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Transaction methods

        /// <summary>
        /// Apre una nuova transazione
        /// </summary>
        /// <returns>oggetto transazione</returns>
        public DbTransaction BeginTransaction()
        {
            try
            {
                if (this.Connection == null)
                {
                    throw new Exception("La connessione al database non è stata inizializzata");
                }
                // A transaction needs an open connection. Call OpenConnection first, since this
                // method never opens one.
                if (this.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Non è possibile aprire una transazione con una connessione chiusa");
                }

                // Each engine's own connection type starts the transaction. The result is stored
                // so CheckCommand attaches it to every later execution.
                if (this.DBEngineType == DBEngineType.SQLServer)
                {
                    this.Transaction = ((SqlConnection)this.m_Connection).BeginTransaction();
                    return this.Transaction;
                }

                if (this.DBEngineType == DBEngineType.ORACLE)
                {
                    this.Transaction = ((OracleConnection)this.m_Connection).BeginTransaction();
                    return this.Transaction;
                }

                if (this.DBEngineType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    this.Transaction = ((Oracle.ManagedDataAccess.Client.OracleConnection)this.m_Connection).BeginTransaction();
                    return this.Transaction;
                }

                // An engine value matching none of the branches yields null and leaves Transaction
                // unchanged.
                return null;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'apertura della transazione al database", ex, this.ConnectionString);
            }
        }

        /// <summary>
        /// Fa il commit della transazione, la chiude e imposta a null
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                if (this.Connection == null)
                {
                    throw new Exception("La connessione al database non è stata inizializzata");
                }
                if (this.Connection.State != System.Data.ConnectionState.Open)
                {
                    throw new Exception("Non è possibile fare il commit con la connessione chiusa");
                }
                if (this.Transaction == null)
                {
                    throw new Exception("Non è possibile fare il commit perché la transazione è nulla");
                }

                // After Commit the transaction is disposed and cleared. Later commands then run
                // without a transaction until BeginTransaction is called again.
                this.Transaction.Commit();
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante il commit della transazione", ex, this.ConnectionString);
            }
        }

        /// <summary>
        /// Fa il rollback della transazione, la chiude e imposta a null
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                // Rollback is silent when there is nothing to undo: no connection, a closed
                // connection or no transaction. It can be called unconditionally from error
                // handlers.
                if (this.Connection == null)
                {
                    return;
                }
                if (this.Connection.State != ConnectionState.Open)
                {
                    return;
                }
                if (this.Transaction == null)
                {
                    return;
                }

                // The stored transaction object is cleared only after a successful rollback; if
                // Rollback throws, Transaction still holds it.
                this.Transaction.Rollback();
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante il rollback della transazione", ex, this.ConnectionString);
            }
        }
        #endregion

        #region Execution methods

        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce un oggetto di tipo DataReader
        /// </summary>
        /// <returns>DataReader</returns>
        public DbDataReader ExecuteReader()
        {
            try
            {
                // CheckCommand runs before execution because it binds the current transaction to
                // the command. On SQL Server a command without it fails while a transaction is
                // open on the connection.
                this.CheckCommand();
                // The connection is opened lazily and stays open after the call; only
                // CloseConnection or Dispose closes it.
                this.OpenConnection();

                //Chiude il reader se già è esistente e impostato
                if (this.m_Reader != null)
                {
                    // A connection allows one open reader at a time, so any previous reader is
                    // closed before a new one is opened on the same command.
                    this.m_Reader.Close();
                }

                //Assegna la connesione nel caso sia stata chiusa
                if (Command.Connection == null)
                {
                    Command.Connection = Connection;
                }

                //Esegue la query impostata
                try
                {
                    this.m_Reader = Command.ExecuteReader();
                }
                catch (DbException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                    throw;
                }

                return this.m_Reader;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce un oggetto di tipo DataSet
        /// </summary>
        public DataSet ExecuteDataSet()
        {
            try
            {
                this.CheckCommand();
                this.OpenConnection();

                DbDataAdapter m_Adapter;

                // SqlSever
                if (this.DBEngineType == DBEngineType.SQLServer)
                {
                    m_Adapter = new SqlDataAdapter((SqlCommand)this.Command);
                }
                // Oracle ManagedDataAccess
                else if (this.DBEngineType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    m_Adapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter((Oracle.ManagedDataAccess.Client.OracleCommand)this.Command);
                }
                // Oracle
                else
                {
                    // Any engine other than SQL Server and the managed driver takes the
                    // System.Data.OracleClient adapter.
                    m_Adapter = new OracleDataAdapter((OracleCommand)this.Command);
                }

                DataSet m_DataSet = new DataSet();
                try
                {
                    //Esegue la query salvata in command e la inserisci in dataset
                    m_Adapter.Fill(m_DataSet);
                }
                catch (DbException ex)
                {
                    throw GetDbException(ex);
                }
                catch (Exception)
                {
                    throw;
                }

                //Controlla se ci sono tabelle valide nel dataset
                if (m_DataSet.Tables.Count != 0)
                {
                    return m_DataSet;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce un oggetto di tipo DataSet e salva la tabella con un nome custom
        /// </summary>
        /// <param name="srcTable">nome custom da dare alla tavola inserita nel dataset</param>
        public DataSet ExecuteDataSet(string srcTable)
        {
            try
            {
                this.CheckCommand();
                this.OpenConnection();

                DbDataAdapter m_Adapter;

                // SqlSever
                if (this.DBEngineType == DBEngineType.SQLServer)
                {
                    m_Adapter = new SqlDataAdapter((SqlCommand)this.Command);
                }
                // Oracle ManagedDataAccess
                else if (this.DBEngineType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    m_Adapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter((Oracle.ManagedDataAccess.Client.OracleCommand)this.Command);
                }
                // Oracle
                else
                {
                    m_Adapter = new OracleDataAdapter((OracleCommand)this.Command);
                }


                DataSet m_DataSet = new DataSet();
                try
                {
                    //Esegue la query salvata in command e la inserisci in dataset con il nome del parametro
                    m_Adapter.Fill(m_DataSet, srcTable);
                }
                catch (DbException ex)
                {
                    throw GetDbException(ex);
                }
                catch (Exception)
                {
                    throw;
                }

                //Controlla se ci sono tabelle valide nel dataset
                if (m_DataSet.Tables.Count != 0)
                {
                    return m_DataSet;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }




        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce nulla
        /// </summary>
        public int ExecuteNoQuery()
        {
            try
            {
                this.CheckCommand();
                this.OpenConnection();

                int iReturn;
                try
                {
                    // The return value is the number of affected rows. Commands that affect no
                    // rows, such as DDL, return -1 on the providers used here.
                    iReturn = this.Command.ExecuteNonQuery();
                }
                catch (DbException ex)
                {
                    throw GetDbException(ex);
                }
                catch (Exception)
                {
                    throw;
                }

                return iReturn;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce un oggetto
        /// </summary>
        public object ExecuteScalar()
        {
            try
            {
                this.CheckCommand();
                this.OpenConnection();

                object oReturn;
                try
                {
                    // ExecuteScalar returns the first column of the first row. It gives null when
                    // there are no rows and DBNull.Value when that cell is NULL.
                    oReturn = this.Command.ExecuteScalar();
                }
                catch (DbException ex)
                {
                    throw GetDbException(ex);
                }
                catch (Exception)
                {
                    throw;
                }
                return oReturn;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Esegue la query salvata nella proprietà Command e restituisce un oggetto castato nel tipo specificato
        /// </summary>
        /// <typeparam name="T">Tipo che viene restituito dalla query</typeparam>
        public T ExecuteScalar<T>() where T : class
        {
            object result = this.ExecuteScalar();

            // The cast uses "as", so a type mismatch yields null rather than an exception. A
            // scalar of type decimal requested as string returns null.
            return result as T;
        }

        /// <summary>
        /// Apre la connessione nel caso sia chiusa
        /// </summary>
        public void OpenConnection()
        {
            // A connection that is already open is left alone, so repeated calls are cheap.
            if (this.Connection == null)
            {
                throw new Exception("La connessione al database non è stata inizializzata");
            }
            try
            {
                if (this.Connection.State != System.Data.ConnectionState.Open)
                {
                    this.Connection.Open();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Chiude la connesisone al database
        /// </summary>
        //Importante per non tenere ogni volta aperta e chiusa la connessione ogni volta che si cambia valore alle property
        public void CloseConnection()
        {
            if (this.Connection == null)
            {
                throw new Exception("La connessione al database non è stata inizializzata");
            }

            try
            {
                // A connection borrowed through the copy constructor is never closed here, so the
                // instance that owns it keeps control of its lifetime.
                if (this.m_Connection.State != ConnectionState.Closed && !this.keepConnectionOpen)
                {
                    this.m_Connection.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante la chiusura della connessione al database", ex);
            }
        }
        #endregion

        #region Command methods

        /// <summary>
        /// Restituisce il nome del parametro alla query in base al prefisso, ':' per Oracle '@' per SqlServer
        /// </summary>
        /// <param name="name">Il nome del parametro senza prefisso</param>
        /// <returns>Il nome del paramentro con prefisso</returns>
        private string GetParameterName(string Name)
        {
            // For example, "IdAna" becomes "@IdAna" on SQL Server and ":IdAna" on Oracle. The name
            // in the SQL text must use the same prefix.
            return string.Format("{0}{1}", m_ParameterPrefix, Name);
        }

        /// <summary>
        /// Elimina tutti i parametri dalla query
        /// </summary>
        public void ClearCommandParameters()
        {
            try
            {
                this.CheckCommand();
                this.Command.Parameters.Clear();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiorna il valore del parametro nella query
        /// </summary>
        /// <param name="name">Il nome del parametro</param>
        /// <param name="value">Il nuovo valore del parametro</param>
        public void SetParameterValue(string Name, object Value)
        {
            try
            {
                CheckCommand();
                // The lookup uses the prefixed name, so a parameter added through
                // AddParameterNoChangeName is found only if its stored name equals the prefix plus
                // Name. A missing name throws from the parameter collection.
                this.Command.Parameters[this.GetParameterName(Name)].Value = Value != null ? Value : DBNull.Value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per sql server e di tipo SqlDbType
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.SqlDbType Type, int Size, object Value)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.SqlDbType = Type;

                // Text and NText get the maximum size so long values are not cut to the Size
                // argument; every other type takes Size as given.
                if (Type != System.Data.SqlDbType.Text && Type != System.Data.SqlDbType.NText)
                {
                    procParam.Size = Size;
                }
                else
                {
                    procParam.Size = Int32.MaxValue;
                }
                procParam.Value = Value;
                // A null value is sent as DBNull.Value, since providers reject a null Value when
                // the command runs.
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per sql server e di tipo SqlDbType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="SourceColumn">Colonnna sorgente</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.SqlDbType Type, int Size, string SourceColumn, object Value)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.SqlDbType = Type;

                if (Type != System.Data.SqlDbType.Text && Type != System.Data.SqlDbType.NText)
                {
                    procParam.Size = Size;
                }
                else
                {
                    procParam.Size = Int32.MaxValue;
                }
                procParam.SourceColumn = SourceColumn;
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType, la size e il valore vengono decisi automaticamente dalla funzione
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.OracleClient.OracleType Type, int Size, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleType = Type;
                switch (Type)
                {
                    case OracleType.Clob:
                    case OracleType.NClob:
                        // Clob and NClob get the maximum size; for all other Oracle types the
                        // caller's Size is used.
                        procParam.Size = Int32.MaxValue;
                        break;
                    default:
                        procParam.Size = Size;
                        break;
                }
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per sql server e di tipo SqlDbType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, SqlDbType Type, object Value)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();
                procParam.ParameterName = GetParameterName(Name);
                procParam.SqlDbType = Type;
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = DBNull.Value;
                }
                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.OracleClient.OracleType Type, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleType = Type;
                procParam.Value = Value;

                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per sql server e di tipo SqlDbType senza valore
        /// </summary>
        /// <param name="Name">Nome del campo della query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del campo del database</param>
        public void AddParameter(string Name, System.Data.SqlDbType Type)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();
                procParam.ParameterName = GetParameterName(Name);
                procParam.SqlDbType = Type;

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType senza valore
        /// </summary>
        /// <param name="Name">Nome del campo della query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del campo del database</param>
        public void AddParameter(string Name, System.Data.OracleClient.OracleType Type)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();
                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleType = Type;

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per sql server e di tipo SqlDbType, senza sfruttare la funzione automatica del size del paramentro
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="Precision">Precisione del paramentro</param>
        /// <param name="Scale">Valore da sostituire</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.SqlDbType Type, int Size, byte Precision, byte Scale, object Value)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.SqlDbType = Type;
                // Size, Precision and Scale are taken exactly as passed, including for Text or
                // NText, with no automatic widening.
                procParam.Size = Size;
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                procParam.Precision = Precision;
                procParam.Scale = Scale;

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OralceType, senza sfruttare la funzione automatica del size del paramentro
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="Precision">Precisione del paramentro</param>
        /// <param name="Scale">Valore da sostituire</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, System.Data.OracleClient.OracleType Type, int Size, byte Precision, byte Scale, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleType = Type;
                procParam.Size = Size;
                procParam.Value = Value;

                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType, senza modifcare il nome e associato ad una colonna del database, l'utilizzo è laddove si vuole
        /// mettere direttamente il nome (esempio (cursor curname is query and update/delete current of curname))
        /// </summary>
        /// <param name="Name">Nome del parametro nella query non viene modificato</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="SourceColumn">Colonnna sorgente</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameterNoChangeName(string Name, System.Data.OracleClient.OracleType Type, int Size, string SourceColumn, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                // The name is used verbatim with no prefix added, so the caller supplies whatever
                // form the SQL text or PL/SQL block expects.
                procParam.ParameterName = Name;
                procParam.OracleType = Type;
                procParam.Size = Size;
                procParam.SourceColumn = SourceColumn;
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType, la size e il valore vengono decisi automaticamente dalla funzione
        /// senza modifcare il nome del paramentro
        /// </summary>
        /// <param name="Name">Nome del parametro nella query</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameterNoChangeName(string Name, System.Data.OracleClient.OracleType Type, int Size, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                procParam.ParameterName = Name;
                procParam.OracleType = Type;
                switch (Type)
                {
                    case OracleType.Clob:
                    case OracleType.NClob:
                        procParam.Size = Int32.MaxValue;
                        break;
                    default:
                        procParam.Size = Size;
                        break;
                }
                procParam.Value = Value;
                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType e associato ad una colonna del database
        /// senza modifcare il nome del paramentro
        /// </summary>
        /// <param name="Name">Nome del parametro nella query</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Direction">Direzione del parametro</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameterNoChangeName(string Name, System.Data.OracleClient.OracleType Type, ParameterDirection Direction, object Value)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();

                procParam.ParameterName = Name;
                procParam.OracleType = Type;
                procParam.Direction = Direction;
                // An output or input-output parameter with no value starts as DBNull.
                if (Value == null || (Value is string && string.IsNullOrWhiteSpace(Value.ToString())))
                {
                    procParam.Value = System.DBNull.Value;
                }
                else
                {
                    procParam.Value = Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleType senza il prefisso :
        /// </summary>
        /// <param name="Name">Nome del campo della query</param>
        /// <param name="Type">Tipo del campo del database</param>
        /// <param name="Direction">Direzione del parametro</param>
        public void AddParameterNoChangeName(string Name, System.Data.OracleClient.OracleType Type, System.Data.ParameterDirection Direction)
        {
            // The passed null value ends up as DBNull inside the four-argument overload.
            this.AddParameterNoChangeName(Name, Type, Direction, null);
        }

        /// <summary>
        /// Aggiunge un parametro di Output alla query corrente, per oracle di tipo OracleType
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del campo del database</param>
        public void AddParameterOutput(string Name, System.Data.OracleClient.OracleType Type)
        {
            try
            {
                this.CheckCommand();

                OracleParameter procParam = new OracleParameter();
                procParam.ParameterName = this.GetParameterName(Name);
                procParam.OracleType = Type;
                // Output values are readable from the parameter only after the command has run,
                // and for readers only after the reader is closed.
                procParam.Direction = System.Data.ParameterDirection.Output;

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro di Output alla query corrente, per sql server e di tipo SqlDbType
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del campo del database</param>
        public void AddParameterOutput(string Name, System.Data.SqlDbType Type)
        {
            try
            {
                this.CheckCommand();

                SqlParameter procParam = new SqlParameter();
                procParam.ParameterName = this.GetParameterName(Name);
                procParam.SqlDbType = Type;
                procParam.Direction = System.Data.ParameterDirection.Output;

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleDbType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, Oracle.ManagedDataAccess.Client.OracleDbType Type, object Value)
        {
            try
            {
                this.CheckCommand();

                Oracle.ManagedDataAccess.Client.OracleParameter procParam = new Oracle.ManagedDataAccess.Client.OracleParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleDbType = Type;
                procParam.Value = Value;

                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleDbType, senza sfruttare la funzione automatica del size del paramentro
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Size">Lunghezza max del paramentro</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameter(string Name, Oracle.ManagedDataAccess.Client.OracleDbType Type, int size, object Value)
        {
            try
            {
                this.CheckCommand();

                Oracle.ManagedDataAccess.Client.OracleParameter procParam = new Oracle.ManagedDataAccess.Client.OracleParameter();

                procParam.ParameterName = GetParameterName(Name);
                procParam.OracleDbType = Type;

                procParam.Size = size;
                procParam.Value = Value;

                if (Value == null)
                {
                    procParam.Value = System.DBNull.Value;
                }
                else if (Value is string && string.IsNullOrWhiteSpace(Value.ToString()))
                {
                    //se è una stringa e ha solo spazi al suo interno, non deve essere trattata come stringa anche se quando recupero dati da oracle al posto del NULL mi ritorna proprio degli spazi
                    procParam.Value = System.DBNull.Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleDbType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Direction">Direzione del paramentro</param>
        /// <param name="Value">Valore da sostituire</param>

        public void AddParameterNoChangeName(string Name, Oracle.ManagedDataAccess.Client.OracleDbType Type, System.Data.ParameterDirection Direction)
        {
            // The passed null value ends up as DBNull inside the four-argument overload.
            this.AddParameterNoChangeName(Name, Type, Direction, null);
        }



        /// <summary>
        /// Aggiunge un parametro alla query corrente, per oracle di tipo OracleDbType e associato ad una colonna del database
        /// </summary>
        /// <param name="Name">Nome del parametro nella query SENZA il prefisso scambio ':'</param>
        /// <param name="Type">Tipo del parameto nel database</param>
        /// <param name="Direction">Direzione del parametro</param>
        /// <param name="Value">Valore da sostituire</param>
        public void AddParameterNoChangeName(string Name, Oracle.ManagedDataAccess.Client.OracleDbType Type, System.Data.ParameterDirection Direction, object Value)
        {
            try
            {
                this.CheckCommand();

                Oracle.ManagedDataAccess.Client.OracleParameter procParam = new Oracle.ManagedDataAccess.Client.OracleParameter();

                procParam.ParameterName = Name;
                procParam.OracleDbType = Type;
                procParam.Direction = Direction;
                if (Value == null || (Value is string && string.IsNullOrWhiteSpace(Value.ToString())))
                {
                    procParam.Value = System.DBNull.Value;
                }
                else
                {
                    procParam.Value = Value;
                }

                this.Command.Parameters.Add(procParam);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Restituisce un oggetto di tipo eccezione che mostra il testo dell'errore e la query chiamata, per poter mandare una mail con tutte le info
        /// </summary>
        /// <param name="ex">Eccezione</param>
        private Exception GetDbException(DbException ex)
        {
            // The query text travels with the exception so the error report shows which statement
            // failed.
            return new ThrownException("Errore DbException", ex, new { Query = Query });
        }

        /// <summary>
        /// Controlla che la query sia inizializzata in caso contrario lancia un eccezione, se la transazione è attiva la associa
        /// </summary>
        private void CheckCommand()
        {
            if (this.Command == null)
            {
                throw new Exception("L'oggetto Command non è stato inizializzato");
            }

            // The transaction is reassigned on every check, so a transaction begun after
            // parameters were added is still applied at execution time.
            if (Transaction != null)
            {
                this.Command.Transaction = this.Transaction;
            }
        }

        /// <summary>
        /// Cheacka se il reader è stato chiuso e lo chiude
        /// </summary>
        private void CheckReader()
        {
            // The reader is closed only if it is not already closed; calling this twice does no
            // harm.
            if (this.m_Reader != null && !this.m_Reader.IsClosed)
            {
                this.m_Reader.Close();
            }
        }

        /// <summary>
        /// Restituisce le proprietà da leggere dal reader se il nome campo corrisponde al nome della colonna, così da evitare il recupero dei datatype per poi circa
        /// </summary>
        /// <param name="Entity">Entità da leggere nella tabella</param>
        /// <param name="reader">Reader</param>
        /// <returns></returns>
        private Dictionary<PropertyInfo, string> GetColumnsToRead(List<PropertyInfo> properties, DbDataReader reader)
        {
            Dictionary<PropertyInfo, string> PropertiesToRead = new Dictionary<PropertyInfo, string>();
            //GetSchemaTable è molto veloce anche a fare il ciclo sulle rows più di una volta

            List<PropertyInfo> propertiesWrite = properties.FindAll(p => p.CanWrite);
            // Column names come from the reader's schema table, so aliases in the SELECT decide
            // which properties are filled.
            List<string> columnsToRead = reader.GetSchemaTable().Rows.Cast<DataRow>().Select(c => c["ColumnName"].ToString()).ToList();
            propertiesWrite.ForEach(p =>
            {
                // Column and property names match case-insensitively, so "IDANA" from Oracle maps
                // to a property IdAna. If two columns differ only in case, the first one in schema
                // order wins.
                string foundColumn = columnsToRead.Find(c => string.Equals(c, p.Name, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(foundColumn))
                {
                    PropertiesToRead.Add(p, foundColumn);
                }
            });
            return PropertiesToRead;
        }
        #endregion

        #region Load from assembly resource

        /// <summary>
        /// Carica la query da un resource incluso nell'assembly
        /// </summary>
        /// <param name="NameSpace"></param>
        /// <param name="QueryName"></param>
        /// <returns></returns>
        public string LoadQueryFromContent(string NameSpace, string QueryName)
        {
            try
            {
                // The assembly that calls this method is searched, so the .sql files must be
                // embedded in the caller's assembly, not in this library.
                var assembly = Assembly.GetCallingAssembly();
                // The resource name combines the namespace, the engine name in upper case and the
                // query name. For example, NameSpace "App.Sql", engine ORACLE and QueryName
                // "GetUser" give "App.Sql.ORACLE.GetUser.sql", so each engine keeps its own copy
                // of the query text.
                var assemblyName = string.Format("{0}.{1}.{2}.sql", NameSpace, this.DBEngineType.ToString().ToUpper(), QueryName);
                var queryText = string.Empty;

                using (var stream = assembly.GetManifestResourceStream(assemblyName))
                {
                    if (stream == null)
                    {
                        // A missing resource surfaces as this exception naming only QueryName, not
                        // the full resource name tried.
                        throw new Exception(string.Format("La query {0} non è stata trovata", QueryName));
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        queryText = reader.ReadToEnd();
                    }
                }

                return queryText;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Entities

        /// <summary>
        /// Restituisce una sola istanza di un entità caricata dalla query
        /// </summary>
        /// <param name="reader">Reader</param>
        /// <param name="Entity">Entità da leggere nella tabella</param>
        /// <param name="Properties">Proprietà dell'istanza</param>
        /// <param name="PropertiesToRead">Proprietà da leggere</param>
        /// <returns>Instanza</returns>
        public T GetEntity<T>(DbDataReader Reader, T Destination, List<PropertyInfo> Properties, Dictionary<PropertyInfo, string> PropertiesToRead = null)
        {
            try
            {
                // When no precomputed map is passed, the column match is rebuilt from the reader's
                // schema on every call. The list readers pass the map in so the match is done once
                // per result set.
                if (PropertiesToRead == null)
                {
                    PropertiesToRead = GetColumnsToRead(Properties, Reader);
                }

                List<PropertyInfo> PropertiesKeys = PropertiesToRead.Keys.ToList();
                PropertiesKeys.ForEach(prop =>
                {
                    try
                    {
                        string columnName = PropertiesToRead[prop];
                        object Value = Reader[columnName]; //Ottimo metodo perchè funziona anche senza getordinal se c'è il nome della colonna nella lettura
                        // A NULL column leaves the property at whatever value Destination already
                        // holds; it is not reset to default.
                        if (Value != DBNull.Value)
                        {
                            //Necessario settare ogni volta in quanto cambia il tipo di casting
                            object EnumValue = null;

                            Type DataType = prop.PropertyType;
                            //we will check if the property is Nullable, we will get the Type of it. Ex we have DateTime? and then we will store the DateTime Type in dataType Variable
                            if (DataType.IsGenericType && DataType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                // For Nullable properties conversion targets the inner type. A
                                // Nullable enum is built with Enum.ToObject so the raw number
                                // becomes the enum value.
                                DataType = prop.PropertyType.GetGenericArguments()[0];
                                if (DataType.IsEnum)
                                {
                                    EnumValue = Enum.ToObject(DataType, Value);
                                }
                            }
                            else if (DataType.IsEnum)
                            {
                                // A non-nullable enum property gets its value converted to the
                                // enum's underlying integral type before SetValue.
                                Type t = Enum.GetUnderlyingType(DataType);
                                DataType = t;
                            }

                            //Serve per forzare il trim delle stringhe, altrimenti mette degli spazi dopo le stringhe
                            if (DataType == typeof(string))
                            {
                                // Values are trimmed before assignment, so padded CHAR columns
                                // such as "AB   " arrive as "AB". The trimming also applies to
                                // Oracle whitespace returned in place of NULL.
                                Value = Value.ToString().Trim();
                            }

                            // EnumValue is declared inside the loop so a value from one property
                            // can never leak into the next one.
                            if (EnumValue != null)
                            {
                                prop.SetValue(Destination, EnumValue, null);
                            }
                            else
                            {
                                // Convert.ChangeType requires IConvertible values. A column
                                // returning, for example, a byte array into a byte[] property
                                // fails here unless the types already match.
                                prop.SetValue(Destination, Convert.ChangeType(Value, DataType), null);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                });
                return Destination;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restituisce una sola istanza di un entità di tipo value type caricata dalla query
        /// </summary>
        /// <param name="reader">Reader</param>
        /// <param name="Entity">Entità da leggere nella tabella</param>
        /// <param name="Properties">Proprietà dell'istanza</param>
        /// <param name="PropertiesToRead">Proprietà da leggere</param>
        /// <returns>Instanza</returns>
        public T GetEntity<T>(DbDataReader Reader, T Destination, System.Type type)
        {
            try
            {
                // The branch is chosen by the global Constants.CurrentDBEngineType, not by this
                // instance's DBEngineType. Both must agree for the conversion below to match the
                // data source.
                if (Constants.CurrentDBEngineType == DBEngineType.ORACLE ||
                    Constants.CurrentDBEngineType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    // Only the first column of the current row is read; any further columns are
                    // ignored.
                    object Value = Reader[0];
                    // For a DB NULL, Destination is returned unchanged, which is the default
                    // instance the caller passed in.
                    if (Value != DBNull.Value)
                    {
                        //we will check if the property is Nullable, we will get the Type of it. Ex we have DateTime? and then we will store the DateTime Type in dataType Variable
                        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            // For a Nullable target the conversion goes to the underlying type,
                            // since Convert.ChangeType cannot target Nullable directly. The boxed
                            // result still unboxes into T.
                            type = type.GetGenericArguments()[0];
                        }
                        // Oracle returns numbers as decimal even for integer columns.
                        // Convert.ChangeType turns, for example, 42m into 42 when T is int or
                        // int?.
                        Destination = (T)Convert.ChangeType(Value, type);
                        //Oracle torna i numeri in BigDecimal
                        //http://docs.oracle.com/html/E15817_01/http_callbacks.htm#donetnotes
                        //http://docs.oracle.com/cd/E16655_01/win.121/e17732/get.htm#sthref1929
                        //http://docs.oracle.com/html/E15816_01/featOraCommand.html#GUID-FBA914EB-BECA-4A86-8E4A-F539C3E292F2
                    }
                }
                else
                {
                    //i campi ritornano nativi del db (es. ID in Sql Server ritorna int e non decimal mentre con Oracle ritornava decimal)
                    object Value = Reader[0];
                    if (Value != DBNull.Value)
                    {
                        // SQL Server returns the column's native CLR type, so this is a plain
                        // unbox. T must match that type exactly; an int column read as long throws
                        // InvalidCastException.
                        Destination = (T)Value;
                    }
                }
                return Destination;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restituisce una sola istanza di un entità caricata dalla query
        /// </summary>
        /// <param name="reader">Reader</param>
        /// <param name="Entity">Entità da leggere nella tabella</param>
        /// <param name="Properties">Proprietà dell'istanza</param>
        /// <param name="PropertiesToRead">Proprietà da leggere</param>
        /// <returns>Instanza</returns>
        public object GetEntity(DbDataReader Reader, object Destination, List<PropertyInfo> Properties, Dictionary<PropertyInfo, string> PropertiesToRead = null)
        {
            try
            {
                if (PropertiesToRead == null)
                {
                    PropertiesToRead = GetColumnsToRead(Properties, Reader);
                }
                List<PropertyInfo> PropertiesKeys = PropertiesToRead.Keys.ToList();
                PropertiesKeys.ForEach(prop =>
                {
                    try
                    {
                        string columnName = PropertiesToRead[prop];
                        if (Reader[columnName] != DBNull.Value)
                        {
                            Type DataType = prop.PropertyType;
                            object Value = Reader[columnName]; //Ottimo metodo perchè funziona anche senza getordinal
                                                               //we will check if the property is Nullable, we will get the Type of it. Ex we have DateTime? and then we will store the DateTime Type in dataType Variable
                            if (DataType.IsGenericType && DataType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                DataType = prop.PropertyType.GetGenericArguments()[0];
                            }
                            else if (DataType.IsEnum)
                            {
                                Type t = Enum.GetUnderlyingType(DataType);
                                DataType = t;
                            }

                            //Serve per forzare il trim delle stringhe, altrimenti mette degli spazi dopo le stringhe
                            if (DataType == typeof(string))
                            {
                                Value = Value.ToString().Trim();
                            }

                            // This non-generic variant never uses Enum.ToObject. A Nullable enum
                            // property receives the value converted to the enum type via
                            // ChangeType on the inner type.
                            prop.SetValue(Destination, Convert.ChangeType(Value, DataType), null);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                });
                return Destination;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Crea una lista di entità leggendo i dati dal reader
        /// </summary>
        /// <param name="Reader">oggetto DataReader</param>
        /// <returns>oggetto di tipo List(of T)</returns>
        public List<T> GetAllEntities<T>(DbDataReader Reader)
        {
            try
            {
                if (Reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                List<T> List = new List<T>();
                Type Entity = typeof(T);
                // For value types each row yields one element taken from column 0, as GetEntity
                // with a Type reads only the first column.
                if (Entity.IsValueType)
                {
                    #region ValueTypeRead
                    while (Reader.Read())
                    {
                        //Questa è la versione che permette di recuperare anche valore nativi invece di solo tipi complessi
                        List.Add(this.GetEntity(Reader, Activator.CreateInstance<T>(), Entity));
                    }
                    #endregion
                }
                else
                {
                    #region InstanceRead
                    // Property lookup and column matching happen once before the loop. Every row
                    // reuses the same map.
                    List<PropertyInfo> Properties = Entity.GetProperties().ToList();
                    Dictionary<PropertyInfo, string> PropertiesToRead = GetColumnsToRead(Properties, Reader);

                    //carico/salvo il costruttore per poter creare nuove istanze
                    Entity.GetConstructor(new Type[0]);

                    //Faccio ciclare il reader per riempire la lista
                    while (Reader.Read())
                    {
                        // T needs a public parameterless constructor, because
                        // Activator.CreateInstance<T> throws otherwise.
                        var Instance = Activator.CreateInstance<T>();

                        List.Add(this.GetEntity(Reader, Instance, Properties, PropertiesToRead));
                    }
                    #endregion
                }

                // After the last row the shared reader is closed, so the connection can run the
                // next command.
                CheckReader();
                return List;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Execute query
        /// </summary>
        /// <param name="Query"></param>
        public void ExecuteQuery(string Query)
        {
            try
            {
                // The text replaces the command text but keeps any parameters already added.
                // Parameters from an earlier call remain until ClearCommandParameters is called.
                this.Query = Query;
                this.ExecuteNoQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante l'ExecuteQuery", ex);
            }

        }

        /// <summary>
        /// Ottiene tutte le entità con un tipo dato, 
        /// non è strongly typed per permettere l'utilizzo delle property runtime in librerie dinamiche
        /// in cui non è possibile utilizzare strongly tyed con generics
        /// </summary>
        /// <param name="EntityType">Tipo delle entità attese</param>
        /// <param name="Query">Query</param>
        /// <returns>Lista di entità</returns>
        public List<object> GetAllEntities(Type EntityType, string Query)
        {
            try
            {
                this.Query = Query;
                DbDataReader Reader = this.ExecuteReader();
                if (Reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                List<object> obj = new List<object>();
                Type Entity = EntityType;
                List<PropertyInfo> Properties = Entity.GetProperties().ToList();
                Dictionary<PropertyInfo, string> PropertiesToRead = GetColumnsToRead(Properties, Reader);

                //Faccio ciclare il reader per riempire la lista
                while (Reader.Read())
                {
                    // Activator.CreateInstance(Type) needs a public parameterless constructor on
                    // EntityType.
                    obj.Add(GetEntity(Reader, Activator.CreateInstance(EntityType), Properties, PropertiesToRead));
                }

                this.CheckReader();
                return obj;
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante il GetAllEntities", ex);
            }
        }

        /// <summary>
        /// Ottiene tutte le entità con il tipo richiedendolo alla query
        /// </summary>
        /// <typeparam name="T">Tipo di entità da recuperare dal database</typeparam>
        /// <param name="sQuery">Query da cui cavare entità</param>
        /// <returns>Lista di entità del tipo specificato</returns>
        public List<T> GetAllEntities<T>(string Query)
        {
            try
            {
                // Assigning Query reuses the single shared Command, so parameters added beforehand
                // apply to this query.
                this.Query = Query;
                DbDataReader reader = this.ExecuteReader();
                if (reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                return this.GetAllEntities<T>(reader);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restituisce una singola entità e chiude il reader alla fine
        /// </summary>
        /// <param name="Reader">oggetto DataReader</param>
        /// <returns>oggetto di tipo T</returns>
        public T GetSingleEntity<T>(DbDataReader Reader)
        {
            try
            {
                if (Reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                object SingleResult = null;

                // Only the first row is mapped; any later rows are discarded when the reader is
                // closed.
                if (Reader.HasRows)
                {
                    Type Entity = typeof(T);
                    if (!Entity.IsValueType)
                    {
                        #region InstanceRead
                        // The instance is created before Read, so a row whose columns are all NULL
                        // still returns a non-null object with default property values.
                        SingleResult = Activator.CreateInstance<T>();
                        List<PropertyInfo> Properties = Entity.GetProperties().ToList();
                        Dictionary<PropertyInfo, string> PropertiesToRead = GetColumnsToRead(Properties, Reader);

                        Entity.GetConstructor(new Type[0]);

                        Reader.Read();
                        this.GetEntity<T>(Reader, (T)SingleResult, Properties, PropertiesToRead);
                        this.CheckReader();
                        #endregion
                    }
                    else
                    {
                        #region ValueTypeRead
                        Reader.Read();
                        SingleResult = this.GetEntity(Reader, Activator.CreateInstance<T>(), Entity);
                        this.CheckReader();
                        #endregion
                    }
                }
                if (SingleResult != null)
                {
                    return (T)SingleResult;
                }
                else
                {
                    // No rows gives default(T): null for classes and zero or the default value for
                    // value types.
                    return default(T);
                }
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restituisce una singola entità e chiude il reader alla fine
        /// </summary>
        /// <param name="Query">query da eseguire</param>
        /// <returns>oggetto di tipo T</returns>
        public T GetSingleEntity<T>(string Query)
        {
            try
            {
                this.Query = Query;

                DbDataReader Reader = this.ExecuteReader();

                if (Reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                //Va in finally per essere sicuri, perchè il reader deve essere chiuso alla fine della lettura
                //non solo quando si culca in una exception ma anche quando va in un return all'interno della funzione!
                //Non passa per catch perchè è un return che si permette di fare senza scattare in catch come succderebbe usando una function a parte
                return this.GetSingleEntity<T>(Reader);
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante il GetSingleEntity", ex);
            }
            finally
            {
                //Non usare mai .close sul reader ma fare check
                this.CheckReader();
            }
        }

        /// <summary>
        /// Restituisce una singola entità e chiude il reader alla fine, utilizzando esclusivamente il tipo di entità richiesto
        /// </summary>
        /// <param name="Query">query da eseguire</param>
        /// <returns>oggetto di tipo T</returns>
        public object GetSingleEntity(Type EntityType, string Query)
        {
            try
            {
                this.Query = Query;
                DbDataReader Reader = this.ExecuteReader();

                if (Reader == null)
                {
                    throw new Exception("L'oggetto Reader non è stato inizializzato");
                }

                object SingleResult = null;

                // With no rows the method returns null. Unlike the generic variant, EntityType is
                // always mapped through its properties, even when it is a value type.
                if (Reader.HasRows)
                {
                    #region InstanceRead
                    SingleResult = Activator.CreateInstance(EntityType);
                    Type Entity = EntityType;
                    List<PropertyInfo> Properties = Entity.GetProperties().ToList();
                    Dictionary<PropertyInfo, string> PropertiesToRead = GetColumnsToRead(Properties, Reader);

                    Reader.Read();
                    GetEntity(Reader, SingleResult, Properties, PropertiesToRead);
                    CheckReader();
                    #endregion

                }

                return SingleResult;
            }
            catch (Exception ex)
            {
                // Errors here are wrapped with the GetAllEntities message, and the reader is left
                // as it was at the point of failure.
                throw new Exception("Errore durante il GetAllEntities", ex);
            }
        }

        /// <summary>
        /// Restituisce l'ID successivo disponibile, non thread safe
        /// tableName, tabella da selezionare
        /// fieldId, nome del campo ID da selezionare
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldId"></param>
        /// <param name="minId"></param>
        /// <returns></returns>
        protected int GetNewId<T>(string tableName, string fieldId, int? idAna = null, bool minId = false) where T : System.Data.IDbCommand, new()
        {
            // Any failure, including a null Connection or a failed cast in Convert.ToInt32, is
            // rethrown wrapped with the GetNewId message. The original is kept as the inner
            // exception.
            try
            {
                using (T command = new T())
                {
                    command.CommandType = CommandType.Text;
                    // The command runs on the shared connection and enlists in the current
                    // transaction, if any. Otherwise a MAX read inside an open SQL Server
                    // transaction would fail for lack of a transaction on the command.
                    command.Connection = Connection;
                    if (Transaction != null)
                    {
                        command.Transaction = Transaction;
                    }
                    if (minId == true)
                    {
                        command.CommandText = "SELECT MIN(" + fieldId + ") FROM " + tableName;
                    }
                    else
                    {
                        command.CommandText = "SELECT MAX(" + fieldId + ") FROM " + tableName;
                    }

                    #region Filtro su IdAna

                    // The filter is added only when idAna has a value. Without it the MIN or MAX
                    // covers the whole table.
                    if (idAna.HasValue)
                    {
                        IDbDataParameter param = command.CreateParameter();
                        // The parameter name carries the engine prefix, so the WHERE text reads
                        // "IdAna=@IdAna" on SQL Server and "IdAna=:IdAna" on Oracle.
                        param.ParameterName = m_ParameterPrefix + "IdAna";
                        param.Value = idAna;
                        command.Parameters.Add(param);

                        command.CommandText = command.CommandText + " WHERE (IdAna=" + param.ParameterName + ")";
                    }
                    #endregion

                    // The command is not opened here. The connection must already be open, since
                    // this method never calls OpenConnection.
                    object result = command.ExecuteScalar();

                    if (result != null && result != DBNull.Value)
                    {
                        if (minId == true)
                        {
                            // With minId the result is always negative: a stored MIN of 5 gives
                            // min(4, -1) = -1, and a MIN of -3 gives -4. This keeps generated ids
                            // in a range below every existing one.
                            return Math.Min(Convert.ToInt32(result) - 1, -1);
                        }
                        else
                        {
                            // With MAX the result is always at least 1: a MAX of 7 gives 8, and a
                            // MAX of -2 gives max(-1, 1) = 1. Ids handed out by the minId branch
                            // therefore never push the positive sequence below 1.
                            return Math.Max(Convert.ToInt32(result) + 1, 1);
                        }
                    }
                    else
                    {
                        // An empty table, or no rows for the IdAna filter, yields 1 in both modes.
                        // This includes minId mode, so the first negative id is only produced once
                        // at least one row exists.
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante il GetNewId", ex);
            }
        }

        /// <summary>
        /// Restituisce l'ID successivo disponibile per l'idPrescr basandosi sull'idAna
        /// non thread safe
        /// tableName, tabella da selezionare
        /// fieldId, nome del campo ID da selezionare
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldId"></param>
        /// <param name="idAna"></param>
        /// <returns></returns>
        protected int GetNewIdFromTable<T>(string tableName, string fieldId, int? idAna = null, int? idPrescr = null) where T : System.Data.IDbCommand, new()
        {
            try
            {
                using (T command = new T())
                {
                    command.CommandType = CommandType.Text;
                    command.Connection = Connection;
                    if (Transaction != null)
                    {
                        command.Transaction = Transaction;
                    }

                    command.CommandText = "SELECT MAX(" + fieldId + ") FROM " + tableName;

                    #region Filtro su IdAna e IdPrescr

                    // The filter is applied only when both idAna and idPrescr are present. Passing
                    // only one of them falls back to the table-wide MAX.
                    if (idAna.HasValue && idPrescr.HasValue)
                    {
                        IDbDataParameter param = command.CreateParameter();
                        param.ParameterName = m_ParameterPrefix + "IdAna";
                        param.Value = idAna;
                        command.Parameters.Add(param);

                        IDbDataParameter param1 = command.CreateParameter();
                        param1.ParameterName = m_ParameterPrefix + "IdPrescr";
                        param1.Value = idPrescr;
                        command.Parameters.Add(param1);

                        command.CommandText = command.CommandText + " WHERE (IdAna=" + param.ParameterName + ") AND (IdPrescr=" + param1.ParameterName + ")";
                    }
                    #endregion

                    object result = command.ExecuteScalar();

                    if (result != null && result != DBNull.Value)
                    {
                        // There is no lower bound here, unlike GetNewId. A MAX of -5 gives -4, and
                        // a MAX of 10 gives 11.
                        return Convert.ToInt32(result) + 1;
                    }
                    else
                    {
                        // With no rows, or only NULL ids in the filtered set, numbering starts at
                        // 1.
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Errore durante il GetNewId", ex);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Pulisce le risorse se aperte
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The reader is closed first, because a connection with an open reader cannot
                // commit or close.
                if (this.m_Reader != null)
                {
                    this.m_Reader.Close();
                }

                // A transaction still pending at Dispose is committed, not rolled back. A caller
                // that wants a rollback must call RollbackTransaction before disposing.
                if (this.Transaction != null && this.Connection.State != ConnectionState.Closed)
                {
                    this.Transaction.Commit();
                }

                // The connection is closed here regardless of keepConnectionOpen, so disposing a
                // copy also closes the shared connection.
                if (this.Connection != null && this.Connection.State != ConnectionState.Closed)
                {
                    this.Connection.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
