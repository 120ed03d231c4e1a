// Stand-in for SQL Server, which cannot be had here: a small TDS 7.4 server on loopback that
// speaks the part of the protocol that Mono's SqlClient and LINQ to SQL use (PRELOGIN without
// encryption, LOGIN7, SQL batches, sp_executesql RPC calls, transaction-manager requests) and
// hands every statement to SQLite, which stores the rows and does the work. The tables of
// schema dbo live in a SQLite file attached as "dbo", so [dbo].[Details] and Details both name them.
//
// Usage: SqlServerStandIn PORT SCHEMA.sql DATABASE USER PASSWORD
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

class Program
{
    static string dataFile, database, user, password;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        database = args[2];
        user = args[3];
        password = args[4];
        // Rows live in a new temporary SQLite file for each run. The file is filled from the
        // schema script at start and deleted on SIGTERM or SIGINT, so nothing persists between
        // runs as it would in SQL Server.
        dataFile = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N") + ".db");
        PosixSignalRegistration[] cleanUp = { PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => File.Delete(dataFile)),
            PosixSignalRegistration.Create(PosixSignal.SIGINT, c => File.Delete(dataFile)) };
        using (SqliteConnection db = Session.Open())
        using (SqliteCommand schema = new SqliteCommand(File.ReadAllText(args[1]), db))
            schema.ExecuteNonQuery();
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on port " + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            GC.KeepAlive(cleanUp);
        }
    }

    class Session
    {
        const byte Result = 0x04, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        readonly TcpClient client;
        readonly Stream stream;
        SqliteConnection db;
        SqliteTransaction transaction;
        long transactionId;
        int packetSize = 4096;
        bool loggedIn;

        public Session(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public static SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @file AS dbo", db))
            {
                attach.Parameters.AddWithValue("@file", dataFile);
                attach.ExecuteNonQuery();
            }
            return db;
        }

        public void Run()
        {
            try
            {
                using (client)
                using (db = Open())
                {
                    while (ReadMessage(out byte type, out bool reset, out byte[] message))
                    {
                        if (type != 0x12 && type != 0x10 && !loggedIn)
                            return;
                        if (reset && transaction != null)
                            EndTransaction(false);
                        Tokens reply = new Tokens();
                        try
                        {
                            switch (type)
                            {
                                case 0x12: PreLogin(reply); break;
                                case 0x10: if (!Login(message, reply)) { Send(reply); return; } break;
                                case 0x01: Batch(message, reply); break;
                                case 0x03: Rpc(message, reply); break;
                                case 0x0E: TransactionRequest(message, reply); break;
                                // An attention is acknowledged at once, but a statement that is
                                // already running is never cancelled, unlike in SQL Server. Each
                                // session reads its next message only after it has sent the
                                // previous reply.
                                case 0x06: reply.Done(Done, 0x20, 0, 0); break;
                                default: return;
                            }
                        }
                        catch (Exception e) when (!(e is IOException))
                        {
                            // What SQLite or this stand-in refuses goes back as SQL Server's error 50000.
                            reply = new Tokens();
                            reply.Error(50000, 16, e.Message);
                            reply.Done(Done, DoneError, 0, 0);
                        }
                        Send(reply);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        bool ReadMessage(out byte type, out bool reset, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            reset = false;
            message = null;
            do
            {
                if (!ReadExactly(header, 8))
                    return false;
                type = header[0];
                reset |= (header[1] & 0x08) != 0;
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(payload, payload.Length))
                    return false;
                body.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            message = body.ToArray();
            return true;
        }

        bool ReadExactly(byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return false;
            return true;
        }

        void Send(Tokens reply)
        {
            byte[] data = reply.ToArray();
            int max = packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += max, id++)
            {
                int length = Math.Min(max, data.Length - offset);
                byte[] packet = new byte[length + 8];
                packet[0] = Result;
                packet[1] = (byte)(offset + length >= data.Length ? 1 : 0);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = id;
                Array.Copy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                if (length == 0)
                    break;
            }
        }

        static void PreLogin(Tokens reply)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off), then their data.
            byte[][] options = { new byte[] { 11, 0, 0x0C, 0x1C, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Byte((byte)i);
                reply.UShortBE((ushort)offset);
                reply.UShortBE((ushort)options[i].Length);
                offset += options[i].Length;
            }
            reply.Byte(0xFF);
            foreach (byte[] option in options)
                reply.Bytes(option);
        }

        bool Login(byte[] m, Tokens reply)
        {
            packetSize = BitConverter.ToInt32(m, 8);
            string loginUser = LoginString(m, 40, false), loginPassword = LoginString(m, 44, true), loginDatabase = LoginString(m, 68, false);
            if (loginUser != user || loginPassword != password || (loginDatabase.Length > 0 && loginDatabase != database))
            {
                reply.Error(18456, 14, "Login failed for user '" + loginUser + "'.");
                reply.Done(Done, DoneError, 0, 0);
                return false;
            }
            reply.EnvChange(1, Tokens.BVarChar(database), Tokens.BVarChar("master"));
            reply.EnvChange(7, Tokens.BVarByte(Collation), Tokens.BVarByte(new byte[0]));
            Tokens ack = new Tokens();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bytes(Tokens.BVarChar("Microsoft SQL Server"));
            ack.Bytes(new byte[] { 11, 0, 0x0C, 0x1C });
            reply.Token(0xAD, ack.ToArray());
            reply.EnvChange(4, Tokens.BVarChar(packetSize.ToString()), Tokens.BVarChar("4096"));
            reply.Done(Done, 0, 0, 0);
            return loggedIn = true;
        }

        /// <summary>A LOGIN7 string: its offset and length in characters stand at the given place.</summary>
        static string LoginString(byte[] m, int at, bool password)
        {
            int offset = BitConverter.ToUInt16(m, at), length = BitConverter.ToUInt16(m, at + 2) * 2;
            byte[] text = new byte[length];
            Array.Copy(m, offset, text, 0, length);
            if (password)
                for (int i = 0; i < length; i++)
                {
                    int b = text[i] ^ 0xA5;
                    text[i] = (byte)((b << 4 | b >> 4) & 0xFF);
                }
            return Encoding.Unicode.GetString(text);
        }

        void Batch(byte[] m, Tokens reply)
        {
            int p = BitConverter.ToInt32(m, 0);
            Execute(Encoding.Unicode.GetString(m, p, m.Length - p), new List<SqliteParameter>(), reply, Done);
        }

        void Rpc(byte[] m, Tokens reply)
        {
            Reader r = new Reader(m);
            r.Skip(r.Int() - 4);
            ushort nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.Chars(nameLength);
            r.UShort();
            // sp_executesql's first two parameters are the statement and its parameter list.
            string statement = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            for (int index = 0; !r.End; index++)
            {
                string name = r.Chars(r.Byte());
                r.Byte();
                object value = r.Value();
                if (index == 0)
                    statement = (string)value;
                else if (index > 1)
                    parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
            }
            // Only sp_executesql runs, whether it is named or given as procedure id 10. SQL Server
            // would run any stored procedure, but here every other one gets error 2812.
            if (procedure != "#10" && procedure.ToLowerInvariant() != "sp_executesql")
            {
                reply.Error(2812, 16, "Could not find stored procedure '" + procedure + "'.");
                reply.Done(DoneProc, DoneError, 0, 0);
                return;
            }
            Execute(statement, parameters, reply, DoneInProc);
            // The return status is always 0, and no output parameter values are ever sent back.
            reply.Byte(0x79);
            reply.Bytes(BitConverter.GetBytes(0));
            reply.Done(DoneProc, 0, 0, 0);
        }

        void TransactionRequest(byte[] m, Tokens reply)
        {
            Reader r = new Reader(m);
            r.Skip(r.Int() - 4);
            ushort request = r.UShort();
            // Only begin (5), commit (7) and rollback (8) are handled, and other requests fail
            // with error 50000. The isolation level and the transaction name in the request are
            // ignored, as is the transaction descriptor in the headers skipped above, because the
            // session tracks a single transaction.
            if (request == 5)
            {
                transaction = db.BeginTransaction();
                reply.EnvChange(8, Tokens.BVarByte(BitConverter.GetBytes(++transactionId)), Tokens.BVarByte(new byte[0]));
            }
            else if (request == 7 || request == 8)
            {
                byte[] id = BitConverter.GetBytes(transactionId);
                EndTransaction(request == 7);
                reply.EnvChange((byte)(request == 7 ? 9 : 10), Tokens.BVarByte(new byte[0]), Tokens.BVarByte(id));
            }
            else
                throw new NotSupportedException("Transaction request " + request + " is not supported.");
            reply.Done(Done, 0, 0, 0);
        }

        void EndTransaction(bool commit)
        {
            if (transaction == null)
                throw new InvalidOperationException("There is no open transaction.");
            if (commit)
                transaction.Commit();
            else
                transaction.Rollback();
            transaction.Dispose();
            transaction = null;
        }

        /// <summary>Runs the statements on SQLite and writes their result sets and row count.</summary>
        void Execute(string sql, List<SqliteParameter> parameters, Tokens reply, byte done)
        {
            // Statements go to SQLite as they arrive, without any translation from T-SQL. Syntax
            // or functions that SQLite lacks therefore come back as error 50000 instead of running
            // as they would on SQL Server.
            using (SqliteCommand command = new SqliteCommand(sql, db, transaction))
            {
                command.Parameters.AddRange(parameters);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                            WriteResultSet(reader, reply, done);
                    } while (reader.NextResult());
                    int affected = reader.RecordsAffected;
                    ushort status = (ushort)(done == Done ? 0 : DoneMore);
                    if (affected >= 0)
                        reply.Done(done, (ushort)(status | DoneCount), 0xC3, affected);
                    else
                        reply.Done(done, status, 0, 0);
                }
            }
        }

        static void WriteResultSet(SqliteDataReader reader, Tokens reply, byte done)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            char[] kinds = new char[reader.FieldCount];
            Tokens meta = new Tokens();
            meta.UShort((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                // Column types come from SQLite, not from the schema as SQL Server would report
                // it. Only int, float and datetime keep their kind; any other declared type,
                // decimal and bit among them, is sent as nvarchar text. Every column is flagged
                // nullable.
                kinds[i] = Kind(reader.GetDataTypeName(i), rows.Find(row => !(row[i] is DBNull))?[i]);
                meta.Bytes(new byte[] { 0, 0, 0, 0, 0x01, 0x00 });
                switch (kinds[i])
                {
                    case 'i': meta.Bytes(new byte[] { 0x26, 4 }); break;
                    case 'f': meta.Bytes(new byte[] { 0x6D, 8 }); break;
                    case 'd': meta.Bytes(new byte[] { 0x6F, 8 }); break;
                    default: meta.Bytes(new byte[] { 0xE7, 0x40, 0x1F }); meta.Bytes(Collation); break;
                }
                meta.Bytes(Tokens.BVarChar(reader.GetName(i)));
            }
            reply.Byte(0x81);
            reply.Bytes(meta.ToArray());
            foreach (object[] row in rows)
            {
                reply.Byte(0xD1);
                for (int i = 0; i < row.Length; i++)
                    WriteValue(reply, kinds[i], row[i]);
            }
            reply.Done(done, (ushort)(DoneMore | DoneCount), 0xC1, rows.Count);
        }

        /// <summary>The TDS type of a column: by its declared SQL type, else by its first value.</summary>
        static char Kind(string declared, object sample)
        {
            declared = declared.ToUpperInvariant();
            if (declared.Contains("INT") || (declared.Length == 0 && sample is long))
                return 'i';
            if (declared.Contains("FLOA") || declared.Contains("REAL") || declared.Contains("DOUB") || (declared.Length == 0 && sample is double))
                return 'f';
            return declared.Contains("DATE") ? 'd' : 's';
        }

        static void WriteValue(Tokens reply, char kind, object value)
        {
            if (value is DBNull)
            {
                if (kind == 's')
                    reply.UShort(0xFFFF);
                else
                    reply.Byte(0);
                return;
            }
            switch (kind)
            {
                case 'i':
                    reply.Byte(4);
                    reply.Bytes(BitConverter.GetBytes(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                    break;
                case 'f':
                    reply.Byte(8);
                    reply.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                    break;
                case 'd':
                    DateTime time = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    reply.Byte(8);
                    reply.Bytes(BitConverter.GetBytes((time.Date - Epoch).Days));
                    reply.Bytes(BitConverter.GetBytes((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    reply.UShort((ushort)text.Length);
                    reply.Bytes(text);
                    break;
            }
        }
    }

    /// <summary>Reads an RPC or transaction request's fields and parameter values.</summary>
    class Reader
    {
        readonly byte[] m;
        int p;

        public Reader(byte[] message) { m = message; }
        public bool End { get { return p >= m.Length; } }
        public void Skip(int count) { p += count; }
        public byte Byte() { return m[p++]; }
        public ushort UShort() { p += 2; return BitConverter.ToUInt16(m, p - 2); }
        public int Int() { p += 4; return BitConverter.ToInt32(m, p - 4); }
        public string Chars(int count) { p += count * 2; return Encoding.Unicode.GetString(m, p - count * 2, count * 2); }
        byte[] Take(int count) { byte[] b = new byte[count]; Array.Copy(m, p, b, 0, count); p += count; return b; }

        /// <summary>A parameter's TYPE_INFO and value, as SQLite stores it (datetime as text).</summary>
        public object Value()
        {
            byte type = Byte();
            // Only INTN, FLTN, DATETIMN, NVARCHAR and NTEXT parameters are read. Any other type,
            // such as decimal or bit, throws, and the whole call fails with error 50000 where SQL
            // Server would accept it.
            switch (type)
            {
                case 0x26: // INTN
                    Byte();
                    int intLength = Byte();
                    return intLength == 0 ? null : intLength == 8 ? BitConverter.ToInt64(Take(8), 0) : (object)(long)(intLength == 4 ? Int() : intLength == 2 ? BitConverter.ToInt16(Take(2), 0) : Byte());
                case 0x6D: // FLTN
                    Byte();
                    int floatLength = Byte();
                    return floatLength == 0 ? null : floatLength == 4 ? BitConverter.ToSingle(Take(4), 0) : (object)BitConverter.ToDouble(Take(8), 0);
                case 0x6F: // DATETIMN
                    Byte();
                    if (Byte() == 0)
                        return null;
                    DateTime time = new DateTime(1900, 1, 1).AddDays(Int()).AddMilliseconds(Math.Round((uint)Int() / 0.3));
                    return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case 0xE7: // NVARCHAR
                    ushort max = UShort();
                    Skip(5);
                    if (max != 0xFFFF)
                    {
                        ushort length = UShort();
                        return length == 0xFFFF ? null : Chars(length / 2);
                    }
                    if (BitConverter.ToUInt64(Take(8), 0) == ulong.MaxValue)
                        return null;
                    StringBuilder text = new StringBuilder();
                    for (int chunk; (chunk = Int()) != 0;)
                        text.Append(Chars(chunk / 2));
                    return text.ToString();
                case 0x63: // NTEXT
                    Skip(4 + 5);
                    int ntextLength = Int();
                    return ntextLength < 0 ? null : Chars(ntextLength / 2);
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            }
        }
    }

    /// <summary>Builds a reply's token stream.</summary>
    class Tokens
    {
        readonly MemoryStream data = new MemoryStream();

        public byte[] ToArray() { return data.ToArray(); }
        public void Byte(byte b) { data.WriteByte(b); }
        public void Bytes(byte[] b) { data.Write(b, 0, b.Length); }
        public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
        public void UShortBE(ushort v) { Byte((byte)(v >> 8)); Byte((byte)v); }

        public static byte[] BVarChar(string s)
        {
            byte[] text = Encoding.Unicode.GetBytes(s);
            return BVarByte(text, (byte)s.Length);
        }

        public static byte[] BVarByte(byte[] b, int? length = null)
        {
            byte[] result = new byte[b.Length + 1];
            result[0] = (byte)(length ?? b.Length);
            b.CopyTo(result, 1);
            return result;
        }

        public void Token(byte token, byte[] body)
        {
            Byte(token);
            UShort((ushort)body.Length);
            Bytes(body);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Tokens body = new Tokens();
            body.Byte(type);
            body.Bytes(newValue);
            body.Bytes(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void Error(int number, byte severity, string message)
        {
            Tokens body = new Tokens();
            body.Bytes(BitConverter.GetBytes(number));
            body.Byte(1);
            body.Byte(severity);
            body.UShort((ushort)message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(message));
            body.Bytes(BVarChar("localhost"));
            body.Bytes(BVarChar(""));
            body.Bytes(BitConverter.GetBytes(1));
            Token(0xAA, body.ToArray());
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Bytes(BitConverter.GetBytes(count));
        }
    }
}
