// Stand-in for SQL Server, which cannot be had on these machines: a TDS 7.4 front end on 127.0.0.1 that
// System.Data.SqlClient connects to, handing each statement on to SQLite. It answers PRELOGIN without
// encryption, accepts LOGIN7, runs SQL batches and sp_executesql RPCs with their parameters, and returns result
// sets, row counts and errors. It turns the T-SQL that this project sends into SQLite's, and nothing more.
// Usage: SqlServer <port> <database file> <schema.sql>   (the schema is run when the database file is new)
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// Main runs the schema only when the database file is missing or empty. It then accepts loopback
/// clients forever, giving each one a background thread that runs a Session. Every session shares
/// the single SQLite connection in Db and runs its statements under DbLock, so batches from
/// different clients run one at a time, unlike SQL Server, which runs sessions concurrently.
/// </summary>
static class Program
{
    internal static SqliteConnection Db;
    internal static readonly object DbLock = new object();

    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: SqlServer <port> <database file> <schema.sql>");
            return 2;
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = int.Parse(args[0]);
        bool isNew = !File.Exists(args[1]) || new FileInfo(args[1]).Length == 0;
        Db = new SqliteConnection("Data Source=" + args[1]);
        Db.Open();
        if (isNew)
        {
            foreach (string statement in Sql.Split(File.ReadAllText(args[2])))
            {
                using var cmd = new SqliteCommand(Sql.Translate(statement), Db);
                cmd.ExecuteNonQuery();
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:{0}, database {1}", port, args[1]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>T-SQL as this project writes it, turned into SQLite's.</summary>
static class Sql
{
    const RegexOptions I = RegexOptions.IgnoreCase;

    public static IEnumerable<string> Split(string batch)
    {
        var sb = new StringBuilder();
        bool quoted = false;
        foreach (char c in batch)
        {
            if (c == '\'') quoted = !quoted;
            if (c == ';' && !quoted)
            {
                if (sb.ToString().Trim().Length > 0) yield return sb.ToString().Trim();
                sb.Clear();
            }
            else sb.Append(c);
        }
        if (sb.ToString().Trim().Length > 0) yield return sb.ToString().Trim();
    }

    public static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\[dbo\]\.", "", I);
        sql = Regex.Replace(sql, @"\[(\w+)\]", "\"$1\"");
        sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))", I);
        sql = Regex.Replace(sql, @"\blen\s*\(", "length(", I);
        sql = Regex.Replace(sql, @"\b(big)?int\s+identity\s*\(\s*1\s*,\s*1\s*\)(\s+not\s+null)?(\s+primary\s+key)?",
            "INTEGER PRIMARY KEY AUTOINCREMENT", I);
        sql = Regex.Replace(sql, @"^\s*delete\s+(?!from\b)", "DELETE FROM ", I);
        Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s+", I);
        if (top.Success)
        {
            sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
        }
        return sql;
    }
}

/// <summary>One client connection: TDS messages in, TDS token streams out.</summary>
class Session
{
    const int PacketSize = 4096;
    // Chinese_PRC_CI_AS: LCID 0x0804, ignore case, kana and width; VARCHAR parameters arrive in code page 936.
    static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    static readonly Encoding Ansi = Encoding.GetEncoding(936);
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    readonly TcpClient _client;
    readonly NetworkStream _stream;

    public Session(TcpClient client)
    {
        _client = client;
        _stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte[] payload))
            {
                // An attention message is only acknowledged with DONE_ATTN status 0x20. The
                // previous batch has already finished before the next message is read, so nothing
                // is cancelled here, unlike SQL Server, which stops the running request.
                byte[] reply = type switch
                {
                    0x12 => Prelogin(),
                    0x10 => Login(),
                    0x01 => Batch(payload),
                    0x03 => Rpc(payload),
                    0x06 => Token(w => Done(w, 0xFD, 0x20, 0, 0)),
                    _ => Token(w => { Error(w, "unsupported TDS message type " + type); Done(w, 0xFD, 0x02, 0, 0); })
                };
                Send(reply);
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine(ex); }
        finally { _client.Close(); }
    }

    bool ReadMessage(out byte type, out byte[] payload)
    {
        var ms = new MemoryStream();
        type = 0;
        payload = null;
        byte[] header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return false;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] data = new byte[length - 8];
            if (!ReadExactly(data)) return false;
            ms.Write(data);
            if ((header[1] & 0x01) != 0) break;
        }
        payload = ms.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = _stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Send(byte[] data)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int chunk = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + chunk >= data.Length;
            int length = chunk + 8;
            _stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, packetId++, 0 });
            _stream.Write(data, offset, chunk);
            offset += chunk;
        } while (offset < data.Length);
        _stream.Flush();
    }

    static byte[] Token(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms)) write(w);
        return ms.ToArray();
    }

    static byte[] Prelogin()
    {
        // VERSION 15.0, ENCRYPTION NOT_SUP, INSTOPT ok, THREADID empty, MARS off.
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            ms.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (byte[] o in options) ms.Write(o);
        return ms.ToArray();
    }

    /// <summary>
    /// Any LOGIN7 is accepted because its payload is never read, so the user name, password and
    /// requested database are never checked. SQL Server authenticates the login and answers bad
    /// credentials with an error.
    /// </summary>
    static byte[] Login()
    {
        return Token(w =>
        {
            EnvChange(w, 1, BVarChar("SMS"), BVarChar("master"));
            EnvChange(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
            // The packet size is fixed at 4096 whatever the client asked for, while SQL Server
            // normally grants the size the client requests.
            EnvChange(w, 4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
            byte[] name = BVarChar("SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Done(w, 0xFD, 0, 0, 0);
        });
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    static byte[] BVarChar(string s)
    {
        return new byte[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
    }

    static void Done(BinaryWriter w, byte token, ushort status, ushort curCmd, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(curCmd);
        w.Write(rows);
    }

    static void Error(BinaryWriter w, string message)
    {
        byte[] msg = Encoding.Unicode.GetBytes(message);
        byte[] server = BVarChar("127.0.0.1");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length + server.Length + 1 + 4));
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(msg);
        w.Write(server);
        w.Write((byte)0);
        w.Write(1);
    }

    static int SkipAllHeaders(byte[] payload)
    {
        return BitConverter.ToInt32(payload, 0);
    }

    byte[] Batch(byte[] payload)
    {
        int start = SkipAllHeaders(payload);
        string text = Encoding.Unicode.GetString(payload, start, payload.Length - start);
        return Execute(text, new Dictionary<string, object>(), false);
    }

    byte[] Rpc(byte[] payload)
    {
        var r = new BinaryReader(new MemoryStream(payload));
        r.BaseStream.Position = SkipAllHeaders(payload);
        ushort nameLength = r.ReadUInt16();
        int procId = nameLength == 0xFFFF ? r.ReadUInt16() : -1;
        string procName = procId < 0 ? Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2)) : "";
        r.ReadUInt16(); // option flags
        var values = new List<KeyValuePair<string, object>>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte(); // status flags
            values.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
        }
        if (procId != 10 && !procName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            return Token(w => { Error(w, "only sp_executesql is supported"); Done(w, 0xFE, 0x02, 0, 0); });
        }
        var parameters = new Dictionary<string, object>();
        for (int i = 2; i < values.Count; i++) parameters[values[i].Key] = values[i].Value;
        return Execute((string)values[0].Value, parameters, true);
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
            {
                r.ReadByte(); // max length
                int len = r.ReadByte();
                if (len == 0) return DBNull.Value;
                byte[] b = r.ReadBytes(len);
                switch (type)
                {
                    case 0x26: return len switch { 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                    case 0x68: return (long)b[0];
                    case 0x6D: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                    case 0x6F:
                        return len == 4
                            ? Epoch.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)).ToString("yyyy-MM-dd HH:mm:ss.fff")
                            : Epoch.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(BitConverter.ToUInt32(b, 4) * 10.0 / 3).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    case 0x6E:
                        return len == 4 ? BitConverter.ToInt32(b) / 10000.0 : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000.0;
                    default: return new Guid(b).ToString();
                }
            }
            case 0x6A: case 0x6C:
            {
                r.ReadByte(); r.ReadByte();
                byte scale = r.ReadByte();
                int len = r.ReadByte();
                if (len == 0) return DBNull.Value;
                bool positive = r.ReadByte() == 1;
                byte[] b = r.ReadBytes(len - 1);
                var value = new System.Numerics.BigInteger(b.Concat(new byte[] { 0 }).ToArray());
                double d = (double)value / Math.Pow(10, scale);
                return positive ? d : -d;
            }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
            {
                ushort max = r.ReadUInt16();
                bool text = type != 0xA5 && type != 0xAD;
                if (text) r.ReadBytes(5); // collation
                byte[] b;
                if (max == 0xFFFF)
                {
                    ulong total = r.ReadUInt64();
                    if (total == ulong.MaxValue) return DBNull.Value;
                    var ms = new MemoryStream();
                    for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32()) ms.Write(r.ReadBytes((int)chunk));
                    b = ms.ToArray();
                }
                else
                {
                    ushort len = r.ReadUInt16();
                    if (len == 0xFFFF) return DBNull.Value;
                    b = r.ReadBytes(len);
                }
                if (!text) return b;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
            }
            default:
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }

    static byte[] Execute(string text, Dictionary<string, object> parameters, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        List<string> statements = Sql.Split(text).ToList();
        try
        {
            lock (Program.DbLock)
            {
                for (int i = 0; i < statements.Count; i++)
                {
                    // T-SQL parameter names are case-insensitive; SQLite's are not.
                    string sql = Regex.Replace(Sql.Translate(statements[i]), @"@(\w+)", m => m.Value.ToLowerInvariant());
                    using var cmd = new SqliteCommand(sql, Program.Db);
                    foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Key.ToLowerInvariant(), p.Value);
                    string verb = statements[i].TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
                    ushort curCmd = verb switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
                    using SqliteDataReader reader = cmd.ExecuteReader();
                    long count = reader.FieldCount > 0 ? WriteResult(w, reader) : reader.RecordsAffected;
                    bool more = rpc || i < statements.Count - 1;
                    Done(w, done, (ushort)(0x10 | (more ? 1 : 0)), curCmd, Math.Max(count, 0));
                }
            }
            if (rpc)
            {
                w.Write((byte)0x79);
                w.Write(0);
                Done(w, 0xFE, 0, 0, 0);
            }
            if (statements.Count == 0) Done(w, 0xFD, 0, 0, 0);
        }
        catch (Exception ex) when (ex is SqliteException || ex is NotSupportedException || ex is InvalidOperationException)
        {
            Error(w, ex.Message);
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
        }
        w.Flush();
        return ms.ToArray();
    }

    enum ColumnType { Int, BigInt, Float, DateTime, NVarChar }

    static long WriteResult(BinaryWriter w, SqliteDataReader reader)
    {
        int n = reader.FieldCount;
        string[] declared = new string[n];
        for (int i = 0; i < n; i++)
        {
            try { declared[i] = reader.GetDataTypeName(i).ToUpperInvariant(); } catch (InvalidOperationException) { declared[i] = ""; }
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[n];
            reader.GetValues(row);
            rows.Add(row);
        }
        var types = new ColumnType[n];
        for (int i = 0; i < n; i++) types[i] = TypeOf(declared[i], rows.Select(row => row[i]).Where(v => v != DBNull.Value).ToList());

        w.Write((byte)0x81);
        w.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            w.Write(0);            // user type
            w.Write((ushort)1);    // nullable
            switch (types[i])
            {
                case ColumnType.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case ColumnType.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                case ColumnType.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case ColumnType.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                default: w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
            }
            w.Write(BVarChar(reader.GetName(i)));
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < n; i++) WriteValue(w, types[i], row[i]);
        }
        return rows.Count;
    }

    /// <summary>
    /// Result metadata is guessed from SQLite's declared type name and from the values actually
    /// returned, and text columns always go out as NVARCHAR(8000). SQL Server reports the declared
    /// types of the table's columns. A query can therefore come back with other types here, for
    /// example INT for a BIT column and FLOAT for a DECIMAL or MONEY one. An untyped column that
    /// holds only nulls comes back as NVARCHAR.
    /// </summary>
    static ColumnType TypeOf(string declared, List<object> values)
    {
        ColumnType type;
        if (declared == "INTEGER" || declared == "REAL" || declared == "TEXT" || declared == "BLOB" || declared == "")
        {
            if (values.Count > 0 && values.All(v => v is long)) type = ColumnType.Int;
            else if (values.Count > 0 && values.All(v => v is long || v is double)) type = ColumnType.Float;
            else if (values.Count > 0 && values.All(v => v is string s && Regex.IsMatch(s, @"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d+)?$"))) type = ColumnType.DateTime;
            else type = ColumnType.NVarChar;
        }
        else if (declared.Contains("CHAR") || declared.Contains("TEXT")) type = ColumnType.NVarChar;
        else if (declared.Contains("DATE") || declared.Contains("TIME")) type = ColumnType.DateTime;
        else if (declared.Contains("BIGINT")) type = ColumnType.BigInt;
        else if (declared.Contains("INT") || declared.Contains("BIT")) type = ColumnType.Int;
        else if (declared.Contains("FLOAT") || declared.Contains("REAL") || declared.Contains("DEC") || declared.Contains("NUMERIC") || declared.Contains("MONEY")) type = ColumnType.Float;
        else type = ColumnType.NVarChar;

        // A value that SQLite kept in another storage class than its column's type is sent as text.
        if (type == ColumnType.Int && values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) type = ColumnType.BigInt;
        if ((type == ColumnType.Int || type == ColumnType.BigInt) && !values.All(v => v is long)) type = ColumnType.NVarChar;
        if (type == ColumnType.Float && !values.All(v => v is long || v is double)) type = ColumnType.NVarChar;
        if (type == ColumnType.DateTime && !values.All(v => v is string s && ParseDate(s) != null)) type = ColumnType.NVarChar;
        return type;
    }

    static DateTime? ParseDate(string s)
    {
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : null;
    }

    static void WriteValue(BinaryWriter w, ColumnType type, object value)
    {
        if (value == DBNull.Value)
        {
            if (type == ColumnType.NVarChar) w.Write((ushort)0xFFFF);
            else w.Write((byte)0);
            return;
        }
        switch (type)
        {
            case ColumnType.Int: w.Write((byte)4); w.Write((int)(long)value); break;
            case ColumnType.BigInt: w.Write((byte)8); w.Write((long)value); break;
            case ColumnType.Float: w.Write((byte)8); w.Write(Convert.ToDouble(value)); break;
            case ColumnType.DateTime:
                DateTime d = ParseDate((string)value).Value;
                w.Write((byte)8);
                w.Write((d.Date - Epoch).Days);
                w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                break;
            default:
                string s = value is byte[] b ? Convert.ToHexString(b) : Convert.ToString(value, CultureInfo.InvariantCulture);
                byte[] bytes = Encoding.Unicode.GetBytes(s);
                w.Write((ushort)bytes.Length);
                w.Write(bytes);
                break;
        }
    }
}
