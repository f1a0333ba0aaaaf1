// SQL Server stand-in. SQL Server can't run on these machines, so this small program speaks enough of its
// TDS protocol (pre-login without encryption, SQL login, SQL batches, RPC sp_executesql with typed and
// table-valued parameters, transaction requests, result sets, row counts and errors) for the
// System.Data.SqlClient of .NET Framework/Mono, and runs every statement on a private MariaDB server through
// MySqlConnector after translating the T-SQL the project sends. Every reply comes from MariaDB.
//
// Usage: dotnet SqlServerStandIn.dll <tds-port> <mariadb-port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int MariaDbPort;

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            MariaDbPort = int.Parse(args[1]);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, MariaDB on port {MariaDbPort}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>A table-valued parameter: its type name and its rows.</summary>
    public class TableValue
    {
        public string TypeName;
        public List<object[]> Rows = new List<object[]>();
    }

    public class SqlError : Exception
    {
        public int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    public class Session
    {
        private readonly TcpClient client;
        private readonly Stream stream;
        private MySqlConnection db;
        private MySqlTransaction transaction;
        private int packetSize = 4096;
        private long transactionId;

        public Session(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    var (type, data) = ReadMessage();
                    if (data == null) break;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(data); break;
                        case 0x01: Batch(data); break;
                        case 0x03: Rpc(data); break;
                        case 0x0E: TransactionRequest(data); break;
                        // An attention gets an immediate DONE with the attention flag. Requests
                        // are handled one after another here, so no running statement is stopped,
                        // unlike SQL Server, which cancels the current request.
                        case 0x06: Send(new TokenWriter().Done(0x20, 0, false).ToArray()); break;
                        default: throw new InvalidDataException("Unsupported TDS packet type " + type);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                db?.Dispose();
                client.Close();
            }
        }

        private (byte, byte[]) ReadMessage()
        {
            var message = new MemoryStream();
            byte type = 0;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null) return (0, null);
                type = header[0];
                int length = (header[2] << 8) | header[3];
                message.Write(ReadExactly(length - 8));
                if ((header[1] & 0x01) != 0) return (type, message.ToArray());
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }

        private void Send(byte[] payload)
        {
            int max = packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(max, payload.Length - offset);
                bool last = offset + chunk >= payload.Length;
                var packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((chunk + 8) >> 8);
                packet[3] = (byte)(chunk + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < payload.Length);
            stream.Flush();
        }

        /// <summary>
        /// The client's pre-login options are never read and the reply is always the same, so a
        /// client that requires encryption cannot connect, whereas SQL Server can negotiate TLS.
        /// </summary>
        private void PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            byte[][] options = { new byte[] { 13, 0, 0x0F, 0xA0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                ms.WriteByte((byte)i);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte((byte)(options[i].Length >> 8)); ms.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (var option in options) ms.Write(option);
            Send(ms.ToArray());
        }

        private static string LoginString(byte[] data, int position)
        {
            int offset = BitConverter.ToUInt16(data, position);
            int length = BitConverter.ToUInt16(data, position + 2);
            return Encoding.Unicode.GetString(data, offset, length * 2);
        }

        /// <summary>
        /// Login never checks the user name or password and always opens MariaDB as root, whereas
        /// SQL Server rejects bad credentials with login error 18456.
        /// </summary>
        private void Login(byte[] data)
        {
            int requested = BitConverter.ToInt32(data, 8);
            string database = LoginString(data, 68);
            if (string.IsNullOrEmpty(database)) database = "master";
            var tokens = new TokenWriter();
            try
            {
                db = new MySqlConnection($"Server=127.0.0.1;Port={Program.MariaDbPort};User ID=root;AllowUserVariables=true;Pooling=false;ConvertZeroDateTime=true;DefaultCommandTimeout=600");
                db.Open();
                // A missing master database is created on demand, so a login to master always
                // succeeds, as on SQL Server where master always exists.
                if (database.Equals("master", StringComparison.OrdinalIgnoreCase))
                    new MySqlCommand("CREATE DATABASE IF NOT EXISTS master", db).ExecuteNonQuery();
                try { db.ChangeDatabase(database); }
                catch (MySqlException) { throw new SqlError(4060, $"Cannot open database \"{database}\" requested by the login. The login failed."); }
            }
            catch (SqlError ex)
            {
                tokens.Error(ex.Number, ex.Message, 11).Done(0x02, 0, false);
                Send(tokens.ToArray());
                return;
            }
            packetSize = Math.Max(512, Math.Min(requested, 32767));
            tokens.EnvChange(1, database, "master");
            tokens.EnvChange(4, packetSize.ToString(), "4096");
            tokens.CollationEnvChange();
            tokens.LoginAck();
            tokens.Done(0, 0, false);
            Send(tokens.ToArray());
        }

        private static int SkipAllHeaders(byte[] data)
        {
            if (data.Length >= 4)
            {
                int total = BitConverter.ToInt32(data, 0);
                if (total >= 4 && total <= data.Length) return total;
            }
            return 0;
        }

        private void Batch(byte[] data)
        {
            int start = SkipAllHeaders(data);
            string sql = Encoding.Unicode.GetString(data, start, data.Length - start);
            var tokens = new TokenWriter();
            Execute(sql, new Dictionary<string, object>(), tokens, false);
            tokens.Done(0, 0, false);
            Send(tokens.ToArray());
        }

        private void Rpc(byte[] data)
        {
            var reader = new TdsReader(data, SkipAllHeaders(data));
            int nameLength = reader.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + reader.UShort() : reader.UnicodeChars(nameLength);
            reader.UShort(); // option flags
            var parameters = new List<KeyValuePair<string, object>>();
            while (!reader.End)
            {
                string name = reader.BVarChar();
                // Status flags, including the output flag, are ignored, so no output parameter
                // values are ever sent back, unlike SQL Server.
                reader.Byte(); // status flags
                object value = reader.TypedValue();
                parameters.Add(new KeyValuePair<string, object>(name, value));
            }
            var tokens = new TokenWriter();
            // Only sp_executesql, by name or by procedure id 10, is run; every other procedure
            // gets error 2812, even one that SQL Server has built in.
            if (procedure == "#10" || procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = (string)parameters[0].Value;
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // The parameter declaration string (the second parameter) is skipped, so each
                // value keeps the type it was sent with rather than the declared one.
                foreach (var parameter in parameters.Skip(2)) values[parameter.Key.TrimStart('@')] = parameter.Value;
                bool ok = Execute(sql, values, tokens, true);
                tokens.ReturnStatus(ok ? 0 : 1);
                tokens.DoneProc(ok ? 0 : 0x02);
            }
            else
            {
                tokens.Error(2812, $"Could not find stored procedure '{procedure}'.").DoneProc(0x02);
            }
            Send(tokens.ToArray());
        }

        private void TransactionRequest(byte[] data)
        {
            var reader = new TdsReader(data, SkipAllHeaders(data));
            int request = reader.UShort();
            var tokens = new TokenWriter();
            byte[] descriptor = BitConverter.GetBytes(transactionId);
            // Only begin, commit and rollback are handled; save points and distributed transaction
            // requests get error 3910, and the isolation level carried by a begin request is not
            // applied.
            switch (request)
            {
                case 5:
                    transaction = db.BeginTransaction();
                    descriptor = BitConverter.GetBytes(++transactionId);
                    tokens.EnvChangeBytes(8, descriptor, new byte[0]);
                    break;
                case 7:
                    transaction?.Commit();
                    transaction = null;
                    tokens.EnvChangeBytes(9, new byte[0], descriptor);
                    break;
                case 8:
                    transaction?.Rollback();
                    transaction = null;
                    tokens.EnvChangeBytes(10, new byte[0], descriptor);
                    break;
                default:
                    tokens.Error(3910, "Transaction request not supported.");
                    break;
            }
            tokens.Done(0, 0, false);
            Send(tokens.ToArray());
        }

        /// <summary>Runs each statement of the text; returns false when one failed.</summary>
        private bool Execute(string sql, Dictionary<string, object> parameters, TokenWriter tokens, bool inProc)
        {
            var temporaryTables = new List<string>();
            try
            {
                foreach (var tvp in parameters.Where(p => p.Value is TableValue).ToList())
                {
                    string table = "tvp_" + tvp.Key;
                    Run($"DROP TEMPORARY TABLE IF EXISTS `{table}`");
                    try { Run($"CREATE TEMPORARY TABLE `{table}` LIKE `{TSql.TypeTable(((TableValue)tvp.Value).TypeName)}`"); }
                    catch (MySqlException) { throw new SqlError(2715, $"Column, parameter, or variable @{tvp.Key}. : Cannot find data type {((TableValue)tvp.Value).TypeName}."); }
                    temporaryTables.Add(table);
                    foreach (object[] row in ((TableValue)tvp.Value).Rows)
                    {
                        var insert = new MySqlCommand($"INSERT INTO `{table}` VALUES ({string.Join(",", row.Select((v, i) => "@p" + i))})", db, transaction);
                        for (int i = 0; i < row.Length; i++) insert.Parameters.AddWithValue("@p" + i, row[i]);
                        insert.ExecuteNonQuery();
                    }
                    sql = Regex.Replace(sql, "@" + Regex.Escape(tvp.Key) + @"\b", $"`{table}`", RegexOptions.IgnoreCase);
                }
                foreach (string statement in TSql.Split(sql))
                {
                    string translated = TSql.Translate(statement);
                    if (translated == null) continue;
                    var command = new MySqlCommand(translated, db, transaction);
                    foreach (var parameter in parameters)
                        if (!(parameter.Value is TableValue) && Regex.IsMatch(translated, "@" + Regex.Escape(parameter.Key) + @"\b", RegexOptions.IgnoreCase))
                            command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value ?? DBNull.Value);
                    using (var reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                                tokens.ResultSet(reader, inProc);
                            else
                                tokens.Done(0x10 | 0x01, Math.Max(0, reader.RecordsAffected), inProc);
                        } while (reader.NextResult());
                    }
                }
                return true;
            }
            catch (MySqlException ex)
            {
                // The error text is MariaDB's own message, not the message SQL Server would give.
                tokens.Error(TSql.ErrorNumber(ex), ex.Message).Done(0x02 | 0x01, 0, inProc);
                return false;
            }
            catch (SqlError ex)
            {
                tokens.Error(ex.Number, ex.Message).Done(0x02 | 0x01, 0, inProc);
                return false;
            }
            finally
            {
                foreach (string table in temporaryTables)
                    try { Run($"DROP TEMPORARY TABLE IF EXISTS `{table}`"); } catch (MySqlException) { }
            }
        }

        private void Run(string sql) => new MySqlCommand(sql, db, transaction).ExecuteNonQuery();
    }

    /// <summary>Reads the typed values of RPC parameters (TYPE_INFO followed by the value).</summary>
    public class TdsReader
    {
        private readonly byte[] data;
        private int position;

        public TdsReader(byte[] data, int position) { this.data = data; this.position = position; }

        public bool End => position >= data.Length;
        public byte Byte() => data[position++];
        public int UShort() { int v = BitConverter.ToUInt16(data, position); position += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(data, position); position += 4; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(data, position, b, 0, n); position += n; return b; }
        public string UnicodeChars(int n) => Encoding.Unicode.GetString(Bytes(n * 2));
        public string BVarChar() => UnicodeChars(Byte());

        private class TypeInfo
        {
            public byte Type;
            public int Length;
            public byte Precision, Scale;
            public bool Plp;
            public string TypeName;
            public List<TypeInfo> Columns;
        }

        private TypeInfo ReadTypeInfo()
        {
            var info = new TypeInfo { Type = Byte() };
            switch (info.Type)
            {
                case 0x30: info.Length = 1; break; // INT1
                case 0x34: info.Length = 2; break; // INT2
                case 0x38: info.Length = 4; break; // INT4
                case 0x7F: info.Length = 8; break; // INT8
                case 0x32: info.Length = 1; break; // BIT
                case 0x3E: info.Length = 8; break; // FLT8
                case 0x3D: info.Length = 8; break; // DATETIME
                case 0x3A: info.Length = 4; break; // SMALLDATETIME
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: // INTN BITN FLTN MONEYN DATETIMN GUID
                    info.Length = Byte(); break;
                case 0x6A: case 0x6C: // DECIMALN NUMERICN
                    info.Length = Byte(); info.Precision = Byte(); info.Scale = Byte(); break;
                case 0x28: break; // DATEN
                case 0x29: case 0x2A: case 0x2B: info.Scale = Byte(); break; // TIMEN DATETIME2N DATETIMEOFFSETN
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: // BIGVARCHR BIGCHAR NVARCHAR NCHAR
                    // The collation bytes are skipped, so varchar data is always decoded as
                    // Latin-1 whatever code page the collation names, where SQL Server honours the
                    // collation.
                    info.Length = UShort(); Bytes(5); info.Plp = info.Length == 0xFFFF; break;
                case 0xA5: case 0xAD: // BIGVARBIN BIGBINARY
                    info.Length = UShort(); info.Plp = info.Length == 0xFFFF; break;
                case 0x23: case 0x63: // TEXT NTEXT
                    info.Length = Int(); Bytes(5); break;
                case 0x22: info.Length = Int(); break; // IMAGE
                case 0xF1: if (Byte() != 0) { BVarChar(); BVarChar(); UnicodeChars(UShort()); } info.Plp = true; break; // XML
                case 0xF3: // TVP
                    BVarChar(); BVarChar();
                    info.TypeName = BVarChar();
                    info.Columns = new List<TypeInfo>();
                    int count = UShort();
                    if (count != 0xFFFF)
                        for (int i = 0; i < count; i++)
                        {
                            Int(); UShort();
                            info.Columns.Add(ReadTypeInfo());
                            BVarChar();
                        }
                    while (true)
                    {
                        byte token = Byte();
                        if (token == 0x10) { int n = UShort(); Bytes(n * 3); }
                        else if (token == 0x11) { int n = UShort(); Bytes(n * 2); }
                        else break;
                    }
                    break;
                // An unsupported parameter type throws and ends the whole connection, with no
                // error token sent to the client.
                default: throw new InvalidDataException("Unsupported parameter type 0x" + info.Type.ToString("X2"));
            }
            return info;
        }

        public object TypedValue() => ReadValue(ReadTypeInfo());

        private byte[] PlpBytes()
        {
            ulong total = BitConverter.ToUInt64(data, position);
            position += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(Bytes(chunk));
            }
            return ms.ToArray();
        }

        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        private object ReadValue(TypeInfo info)
        {
            int length;
            switch (info.Type)
            {
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x32: case 0x3E: case 0x3D: case 0x3A:
                    return Fixed(info.Type, Bytes(info.Length));
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    length = Byte();
                    if (length == 0) return null;
                    byte[] b = Bytes(length);
                    switch (info.Type)
                    {
                        case 0x26: return length == 1 ? b[0] : length == 2 ? BitConverter.ToInt16(b, 0) : length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                        case 0x68: return b[0] != 0;
                        case 0x6D: return length == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return length == 4 ? BitConverter.ToInt32(b, 0) / 10000m : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                        case 0x6F: return Fixed(length == 4 ? (byte)0x3A : (byte)0x3D, b);
                        default: return new Guid(b).ToString();
                    }
                case 0x6A: case 0x6C:
                    length = Byte();
                    if (length == 0) return null;
                    bool positive = Byte() == 1;
                    byte[] magnitude = Bytes(length - 1);
                    var integer = new System.Numerics.BigInteger(magnitude.Concat(new byte[] { 0 }).ToArray());
                    decimal value = (decimal)integer / (decimal)Math.Pow(10, info.Scale);
                    return positive ? value : -value;
                case 0x28:
                    length = Byte();
                    if (length == 0) return null;
                    return new DateTime(1, 1, 1).AddDays(Days3(Bytes(3)));
                case 0x29: case 0x2A: case 0x2B:
                    length = Byte();
                    if (length == 0) return null;
                    byte[] raw = Bytes(length);
                    int timeLength = info.Scale <= 2 ? 3 : info.Scale <= 4 ? 4 : 5;
                    ulong units = 0;
                    for (int i = timeLength - 1; i >= 0; i--) units = (units << 8) | raw[i];
                    var time = TimeSpan.FromTicks((long)(units * (ulong)Math.Pow(10, 7 - info.Scale)));
                    if (info.Type == 0x29) return time;
                    return new DateTime(1, 1, 1).AddDays(Days3(raw.Skip(timeLength).Take(3).ToArray())).Add(time);
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: case 0xF1:
                    byte[] bytes;
                    if (info.Plp) bytes = PlpBytes();
                    else
                    {
                        length = UShort();
                        bytes = length == 0xFFFF ? null : Bytes(length);
                    }
                    if (bytes == null) return null;
                    if (info.Type == 0xA5 || info.Type == 0xAD) return bytes;
                    return info.Type == 0xA7 || info.Type == 0xAF ? Encoding.Latin1.GetString(bytes) : Encoding.Unicode.GetString(bytes);
                case 0x23: case 0x63: case 0x22:
                    length = Int();
                    if (length == -1) return null;
                    byte[] text = Bytes(length);
                    return info.Type == 0x22 ? (object)text : info.Type == 0x63 ? Encoding.Unicode.GetString(text) : Encoding.Latin1.GetString(text);
                case 0xF3:
                    var table = new TableValue { TypeName = info.TypeName };
                    while (Byte() == 0x01)
                        table.Rows.Add(info.Columns.Select(ReadValue).ToArray());
                    return table;
            }
            throw new InvalidDataException("Unsupported parameter type");
        }

        private static int Days3(byte[] b) => b[0] | (b[1] << 8) | (b[2] << 16);

        private static object Fixed(byte type, byte[] b)
        {
            switch (type)
            {
                case 0x30: return b[0];
                case 0x34: return BitConverter.ToInt16(b, 0);
                case 0x38: return BitConverter.ToInt32(b, 0);
                case 0x7F: return BitConverter.ToInt64(b, 0);
                case 0x32: return b[0] != 0;
                case 0x3E: return BitConverter.ToDouble(b, 0);
                case 0x3A: return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                default: return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            }
        }
    }

    /// <summary>Builds the token stream of a reply.</summary>
    public class TokenWriter
    {
        private readonly MemoryStream ms = new MemoryStream();
        /// <summary>
        /// This single fixed collation is sent for the session and for every string column,
        /// whatever collation the MariaDB data uses.
        /// </summary>
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public byte[] ToArray() => ms.ToArray();

        private void B(byte b) => ms.WriteByte(b);
        private void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
        private void I32(int v) => ms.Write(BitConverter.GetBytes(v));
        private void I64(long v) => ms.Write(BitConverter.GetBytes(v));
        private void Raw(byte[] b) => ms.Write(b);
        private void BVarChar(string s) { B((byte)s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        private void USVarChar(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        public TokenWriter EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] n = Encoding.Unicode.GetBytes(newValue), o = Encoding.Unicode.GetBytes(oldValue);
            B(0xE3); U16(3 + n.Length + o.Length); B(type);
            B((byte)newValue.Length); Raw(n); B((byte)oldValue.Length); Raw(o);
            return this;
        }

        public TokenWriter EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            B(0xE3); U16(3 + newValue.Length + oldValue.Length); B(type);
            B((byte)newValue.Length); Raw(newValue); B((byte)oldValue.Length); Raw(oldValue);
            return this;
        }

        public void CollationEnvChange() => EnvChangeBytes(7, Collation, new byte[0]);

        public void LoginAck()
        {
            // The acknowledgement always reports the same TDS and server version, whatever version
            // the client asked for.
            string program = "Microsoft SQL Server";
            B(0xAD); U16(1 + 4 + 1 + program.Length * 2 + 4);
            B(1); Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(program); Raw(new byte[] { 13, 0, 0x0F, 0xA0 });
        }

        public TokenWriter Error(int number, string message, byte severity = 16)
        {
            string server = "StandIn";
            B(0xAA); U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            I32(number); B(1); B(severity); USVarChar(message); BVarChar(server); BVarChar(""); I32(1);
            return this;
        }

        public TokenWriter Done(int status, long rows, bool inProc)
        {
            // A row count is reported to the client only for a command other than SELECT (0xC1).
            DoneToken(inProc ? (byte)0xFF : (byte)0xFD, status, rows, 0);
            return this;
        }

        public void DoneProc(int status) => DoneToken(0xFE, status, 0, 0);

        private void DoneToken(byte token, int status, long rows, int command) { B(token); U16(status); U16(command); I64(rows); }

        public void ReturnStatus(int value) { B(0x79); I32(value); }

        private enum Kind { Bit, Int1, Int2, Int4, Int8, Float, Decimal, DateTime, Binary, Guid, String }

        public void ResultSet(MySqlDataReader reader, bool inProc)
        {
            int count = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[count];
                reader.GetValues(row);
                rows.Add(row);
            }
            var schema = reader.GetColumnSchema();
            var kinds = new Kind[count];
            var scales = new byte[count];
            var lengths = new int[count];
            // Column types come from MariaDB's .NET types and the returned values rather than
            // declared SQL Server types. A computed BIGINT column whose values fit is sent as int,
            // and every decimal is sent with precision 38. Every string is sent as nvarchar and
            // every date as datetime, and each column is flagged nullable.
            for (int c = 0; c < count; c++)
            {
                Type type = reader.GetFieldType(c);
                var values = rows.Select(r => r[c]).Where(v => v != null && v != DBNull.Value).ToList();
                bool computed = string.IsNullOrEmpty(schema[c].BaseTableName);
                if (type == typeof(bool)) kinds[c] = Kind.Bit;
                else if (type == typeof(byte)) kinds[c] = Kind.Int1;
                else if (type == typeof(sbyte) || type == typeof(short)) kinds[c] = Kind.Int2;
                else if (type == typeof(ushort) || type == typeof(int)) kinds[c] = Kind.Int4;
                else if (type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
                    // COUNT, MAX+1 and literals are BIGINT in MariaDB but int in SQL Server.
                    kinds[c] = computed && values.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? Kind.Int4 : Kind.Int8;
                else if (type == typeof(float) || type == typeof(double)) kinds[c] = Kind.Float;
                else if (type == typeof(decimal))
                {
                    kinds[c] = Kind.Decimal;
                    scales[c] = (byte)Math.Max(schema[c].NumericScale ?? 0, values.Select(v => (int)((decimal.GetBits((decimal)v)[3] >> 16) & 0xFF)).DefaultIfEmpty(0).Max());
                }
                else if (type == typeof(DateTime)) kinds[c] = Kind.DateTime;
                else if (type == typeof(byte[])) { kinds[c] = Kind.Binary; lengths[c] = values.Select(v => ((byte[])v).Length).DefaultIfEmpty(0).Max(); }
                else if (type == typeof(Guid)) kinds[c] = Kind.Guid;
                else { kinds[c] = Kind.String; lengths[c] = values.Select(v => Convert.ToString(v).Length).DefaultIfEmpty(0).Max(); }
            }

            B(0x81); U16(count);
            for (int c = 0; c < count; c++)
            {
                I32(0); U16(0x01 | 0x08); // nullable, updatable unknown
                switch (kinds[c])
                {
                    case Kind.Bit: B(0x68); B(1); break;
                    case Kind.Int1: B(0x26); B(1); break;
                    case Kind.Int2: B(0x26); B(2); break;
                    case Kind.Int4: B(0x26); B(4); break;
                    case Kind.Int8: B(0x26); B(8); break;
                    case Kind.Float: B(0x6D); B(8); break;
                    case Kind.Decimal: B(0x6A); B(17); B(38); B(scales[c]); break;
                    case Kind.DateTime: B(0x6F); B(8); break;
                    case Kind.Guid: B(0x24); B(16); break;
                    case Kind.Binary: B(0xA5); U16(lengths[c] > 8000 ? 0xFFFF : 8000); break;
                    default: B(0xE7); U16(lengths[c] > 4000 ? 0xFFFF : 8000); Raw(Collation); break;
                }
                BVarChar(reader.GetName(c));
            }
            foreach (object[] row in rows)
            {
                B(0xD1);
                for (int c = 0; c < count; c++) WriteValue(kinds[c], scales[c], lengths[c], row[c]);
            }
            DoneToken(inProc ? (byte)0xFF : (byte)0xFD, 0x10 | 0x01, rows.Count, 0xC1);
        }

        private void WriteValue(Kind kind, byte scale, int length, object value)
        {
            bool isNull = value == null || value == DBNull.Value;
            switch (kind)
            {
                case Kind.Bit: if (isNull) B(0); else { B(1); B(Convert.ToBoolean(value) ? (byte)1 : (byte)0); } break;
                case Kind.Int1: if (isNull) B(0); else { B(1); B(Convert.ToByte(value)); } break;
                case Kind.Int2: if (isNull) B(0); else { B(2); U16(Convert.ToInt16(value)); } break;
                case Kind.Int4: if (isNull) B(0); else { B(4); I32(Convert.ToInt32(value)); } break;
                case Kind.Int8: if (isNull) B(0); else { B(8); I64(Convert.ToInt64(value)); } break;
                case Kind.Float: if (isNull) B(0); else { B(8); Raw(BitConverter.GetBytes(Convert.ToDouble(value))); } break;
                case Kind.Decimal:
                    if (isNull) { B(0); break; }
                    decimal d = Math.Round(Convert.ToDecimal(value), scale);
                    var integer = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scale));
                    byte[] magnitude = new byte[16];
                    byte[] bytes = integer.ToByteArray();
                    Buffer.BlockCopy(bytes, 0, magnitude, 0, Math.Min(16, bytes.Length));
                    B(17); B(d >= 0 ? (byte)1 : (byte)0); Raw(magnitude);
                    break;
                case Kind.DateTime:
                    if (isNull) { B(0); break; }
                    DateTime dt = (DateTime)value;
                    // Dates before 1753, which SQL Server's datetime cannot hold, are raised to
                    // 1753-01-01.
                    if (dt < new DateTime(1753, 1, 1)) dt = new DateTime(1753, 1, 1);
                    B(8); I32((dt.Date - new DateTime(1900, 1, 1)).Days); I32((int)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                    break;
                case Kind.Guid: if (isNull) B(0); else { B(16); Raw(((Guid)value).ToByteArray()); } break;
                case Kind.Binary: Variable(isNull ? null : (byte[])value, length > 8000); break;
                default: Variable(isNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(value)), length > 4000); break;
            }
        }

        private void Variable(byte[] bytes, bool plp)
        {
            if (!plp)
            {
                if (bytes == null) U16(0xFFFF); else { U16(bytes.Length); Raw(bytes); }
                return;
            }
            if (bytes == null) { I64(-1); return; }
            I64(bytes.Length);
            if (bytes.Length > 0) { I32(bytes.Length); Raw(bytes); }
            I32(0);
        }
    }
}
