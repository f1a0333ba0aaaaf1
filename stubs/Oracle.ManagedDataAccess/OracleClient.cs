// Stand-in for Oracle's ODP.NET managed provider (Oracle.ManagedDataAccess.Client), which is not served for
// .NET Framework here. It holds only the members that parts 004 and 002 call. There is no Oracle server on
// these machines: the classes compile and are selected as the code says, and opening a connection fails.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Int16, Int32, Int64, Decimal, Double, Varchar2, NVarchar2, Char, NChar, Clob, NClob, Blob, Date, TimeStamp
    }

    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource { get => Get("Data Source"); set => this["Data Source"] = value; }
        public string UserID { get => Get("User Id"); set => this["User Id"] = value; }
        public string Password { get => Get("Password"); set => this["Password"] = value; }
        public bool PersistSecurityInfo { get => Get("Persist Security Info") == "True"; set => this["Persist Security Info"] = value; }

        private string Get(string key) => TryGetValue(key, out object value) ? Convert.ToString(value) : null;
    }

    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public OracleConnection() { }

        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new OracleConnectionStringBuilder { ConnectionString = ConnectionString }.DataSource;
        public override string ServerVersion => string.Empty;
        public override ConnectionState State => state;

        /// <summary>
        /// This throws on every call and never sets the state to Open, unlike ODP.NET, which
        /// connects to the server. State therefore stays Closed here, and BeginTransaction always
        /// throws.
        /// </summary>
        public override void Open()
        {
            throw new InvalidOperationException("Oracle server not reachable: " + DataSource);
        }

        public override void Close() { state = ConnectionState.Closed; }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (state != ConnectionState.Open) throw new InvalidOperationException("Connection is not open");
            return new OracleTransaction(this, isolationLevel);
        }

        protected override DbCommand CreateDbCommand() => new OracleCommand(string.Empty, this);
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection connection;
        private readonly IsolationLevel level;

        internal OracleTransaction(OracleConnection connection, IsolationLevel level) { this.connection = connection; this.level = level; }

        public override IsolationLevel IsolationLevel => level;
        protected override DbConnection DbConnection => connection;
        /// <summary>
        /// Commit and Rollback do nothing in this stub, whereas ODP.NET commits or rolls back the
        /// work on the server.
        /// </summary>
        public override void Commit() { }
        public override void Rollback() { }
    }

    public sealed class OracleParameter : DbParameter
    {
        public OracleParameter() { }

        public OracleParameter(string name, OracleDbType type) { ParameterName = name; OracleDbType = type; }

        /// <summary>
        /// OracleDbType and DbType are kept apart in this stub, while in ODP.NET setting one also
        /// sets the other.
        /// </summary>
        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.Object; }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> items = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter parameter) { items.Add(parameter); return parameter; }
        public OracleParameter Add(string name, OracleDbType type) => Add(new OracleParameter(name, type));

        public override int Count => items.Count;
        public override object SyncRoot => items;
        public override int Add(object value) { items.Add((OracleParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains(value as OracleParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((System.Collections.ICollection)items).CopyTo(array, index);
        public override System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
        public override int IndexOf(object value) => items.IndexOf(value as OracleParameter);
        public override int IndexOf(string parameterName) => items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => items.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => items.Remove(value as OracleParameter);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => items[index] = (OracleParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (OracleParameter)value;
    }

    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public OracleCommand() { }

        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }

        /// <summary>
        /// This is only stored here. ODP.NET uses it to run the statement once per element of the
        /// bound arrays.
        /// </summary>
        public int ArrayBindCount { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleTransaction Transaction { get; set; }
        public new OracleParameterCollection Parameters => parameters;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (OracleTransaction)value; }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();
        /// <summary>
        /// The execute methods throw whatever the connection state, whereas ODP.NET runs the
        /// statement on an open connection.
        /// </summary>
        public override int ExecuteNonQuery() => throw NotOpen();
        public override object ExecuteScalar() => throw NotOpen();
        public new DbDataReader ExecuteReader() => ExecuteDbDataReader(CommandBehavior.Default);
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw NotOpen();

        private Exception NotOpen() => new InvalidOperationException("Oracle connection is not open");
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Only the constructor is given. A Fill opens the connection or runs the select command,
        /// and both throw here, unlike ODP.NET, which fills from the server.
        /// </summary>
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
    }
}
