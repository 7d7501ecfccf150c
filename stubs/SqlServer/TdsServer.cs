// Stand-in for the station's SQL Server (not the real product): a small TDS 7.4 server on
// 127.0.0.1 that keeps the Flag and EventLog tables in memory and runs exactly the statements
// that AutoUpdate sends; anything else is answered with an error token.
//   mono SqlServer.exe PORT CONFIGDB LOGDB
// CONFIGDB (init.txt field 5) holds Flag, LOGDB (field 4) holds EventLog. The login is accepted
// as it comes (Windows authentication is not checked), and no encryption is offered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStub
{
    public class TdsServer
    {
        const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly string[] EventLogColumns = { "Id", "Time", "Description", "Flag", "AYDate", "Status" };
        static readonly Regex SelectTop = new Regex(@"^\s*select\s+top\s+1\s+(\w+)\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
        static readonly Regex UpdateSet = new Regex(@"^\s*update\s+(\w+)\s+set\s+(\w+)\s*=\s*(@\w+)\s*$", RegexOptions.IgnoreCase);
        static readonly Regex InsertValues = new Regex(@"^\s*insert\s+into\s+(\w+)\s*\(([^)]*)\)\s*values\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        readonly TcpListener listener;
        readonly TextWriter log;
        readonly string configDb, logDb;
        readonly object gate = new object();
        /// <summary>
        /// The Flag table starts every run of the stub with one row holding "99", whatever an
        /// earlier run stored.
        /// </summary>
        readonly List<string> flagRows = new List<string> { "99" };
        public readonly List<Dictionary<string, object>> EventLog = new List<Dictionary<string, object>>();

        public static void Main(string[] args)
        {
            TdsServer server = new TdsServer(int.Parse(args[0]), args[1], args[2], Console.Out);
            server.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + " (Flag in " + args[1] + ", EventLog in " + args[2] + ")");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Each statement and its effect is written to log.</summary>
        public TdsServer(int port, string configDb, string logDb, TextWriter log)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.log = TextWriter.Synchronized(log);
            this.configDb = configDb;
            this.logDb = logDb;
        }

        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        void Serve(TcpClient client)
        {
            string db = null;
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12: WritePrelogin(w); break;
                            case 0x10: db = ReadLogin(message); WriteLogin(w, db); break;
                            case 0x01: Batch(w, db, Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message))); break;
                            case 0x03: Rpc(w, db, message); break;
                            case 0x06: WriteDone(w, DONE, 0x20, 0, 0); break;
                            default: WriteError(w, "Unsupported TDS packet type " + type); WriteDone(w, DONE, DONE_ERROR, 0, 0); break;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
        }

        // A message may span several packets; the last one has the end-of-message bit.
        static byte[] ReadMessage(Stream s, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadExactly(s, header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] payload = new byte[length - 8];
                if (!ReadExactly(s, payload, payload.Length)) return null;
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        static bool ReadExactly(Stream s, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = s.Read(buffer, read, count - read)) <= 0) return false;
            return true;
        }

        static void Send(Stream s, byte[] data)
        {
            const int max = 4096 - 8;
            byte packetId = 1;
            for (int offset = 0; offset < data.Length || offset == 0; offset += max)
            {
                int size = Math.Min(max, data.Length - offset);
                bool last = offset + size >= data.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, size);
                s.Write(packet, 0, packet.Length);
                if (last) break;
            }
        }

        static void WritePrelogin(BinaryWriter w)
        {
            // Options VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, then their data.
            byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Write((byte)i);
                w.Write(BigEndian(offset));
                w.Write(BigEndian(data[i].Length));
                offset += data[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] d in data) w.Write(d);
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        static string ReadLogin(byte[] login)
        {
            // A login that names no database gives an empty name here, whereas SQL Server would
            // put the session in the login's default database.
            int offset = BitConverter.ToUInt16(login, 68), chars = BitConverter.ToUInt16(login, 70);
            return Encoding.Unicode.GetString(login, offset, chars * 2);
        }

        void WriteLogin(BinaryWriter w, string db)
        {
            log.WriteLine("[" + db + "] login accepted");
            byte[] name = Encoding.Unicode.GetBytes(db), master = Encoding.Unicode.GetBytes("master");
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + name.Length + master.Length));
            w.Write((byte)1);
            w.Write((byte)db.Length); w.Write(name);
            w.Write((byte)6); w.Write(master);
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + Collation.Length));
            w.Write((byte)7);
            w.Write((byte)Collation.Length); w.Write(Collation);
            w.Write((byte)0);
            byte[] prog = Encoding.Unicode.GetBytes("SqlServerStub");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + prog.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)(prog.Length / 2)); w.Write(prog);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(w, DONE, 0, 0, 0);
        }

        static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        void Batch(BinaryWriter w, string db, string sql)
        {
            ushort count, cmd;
            string error = Execute(w, db, sql, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), out count, out cmd);
            if (error != null)
            {
                WriteError(w, error);
                WriteDone(w, DONE, DONE_ERROR, 0, 0);
            }
            else
            {
                WriteDone(w, DONE, DONE_COUNT, cmd, count);
            }
        }

        // Only sp_executesql (procedure id 10): @stmt, the parameter list, then the named values.
        void Rpc(BinaryWriter w, string db, byte[] message)
        {
            int pos = HeadersLength(message);
            ushort nameLength = BitConverter.ToUInt16(message, pos);
            pos += 2;
            string error = null;
            ushort count = 0, cmd = 0;
            if (nameLength != 0xFFFF || BitConverter.ToUInt16(message, pos) != 10)
            {
                error = "Only sp_executesql is supported";
            }
            else
            {
                pos += 4;
                List<string> values = new List<string>();
                Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    while (pos < message.Length)
                    {
                        int chars = message[pos++];
                        string name = Encoding.Unicode.GetString(message, pos, chars * 2);
                        pos += chars * 2 + 1;
                        string value = ReadValue(message, ref pos);
                        values.Add(value);
                        if (name != "") parameters[name] = value;
                    }
                    error = Execute(w, db, values[0], parameters, out count, out cmd);
                }
                catch (NotSupportedException ex)
                {
                    error = ex.Message;
                }
            }
            if (error != null)
            {
                WriteError(w, error);
                WriteDone(w, DONEPROC, DONE_ERROR, 0, 0);
                return;
            }
            WriteDone(w, DONEINPROC, DONE_MORE | DONE_COUNT, cmd, count);
            w.Write((byte)0x79);
            w.Write(0);
            WriteDone(w, DONEPROC, 0, 0xE0, 0);
        }

        // Character types only: the program binds every value as a string.
        static string ReadValue(byte[] m, ref int pos)
        {
            byte type = m[pos++];
            bool unicode = type == 0xE7 || type == 0xEF || type == 0x63;
            Encoding encoding = unicode ? Encoding.Unicode : Encoding.GetEncoding(1252);
            if (type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF)
            {
                ushort max = BitConverter.ToUInt16(m, pos);
                pos += 2 + 5;
                if (max == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(m, pos);
                    pos += 8;
                    if (total == ulong.MaxValue) return null;
                    MemoryStream plp = new MemoryStream();
                    for (uint chunk; (chunk = BitConverter.ToUInt32(m, pos)) != 0; pos += (int)chunk)
                    {
                        pos += 4;
                        plp.Write(m, pos, (int)chunk);
                    }
                    pos += 4;
                    return encoding.GetString(plp.ToArray());
                }
                ushort length = BitConverter.ToUInt16(m, pos);
                pos += 2;
                if (length == 0xFFFF) return null;
                pos += length;
                return encoding.GetString(m, pos - length, length);
            }
            if (type == 0x63 || type == 0x23)
            {
                pos += 4 + 5;
                int length = BitConverter.ToInt32(m, pos);
                pos += 4;
                if (length < 0) return null;
                pos += length;
                return encoding.GetString(m, pos - length, length);
            }
            throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
        }

        string Execute(BinaryWriter w, string db, string sql, Dictionary<string, string> parameters, out ushort count, out ushort cmd)
        {
            count = 0;
            cmd = 0;
            Match m;
            lock (gate)
            {
                if ((m = SelectTop.Match(sql)).Success && IsTable(db, m.Groups[2].Value, configDb, "Flag") && Same(m.Groups[1].Value, "UpdatedProgress"))
                {
                    WriteFlagRows(w);
                    count = 1;
                    cmd = 0xC1;
                    log.WriteLine("[" + db + "] " + sql + " -> '" + flagRows[0] + "'");
                    return null;
                }
                if ((m = UpdateSet.Match(sql)).Success && IsTable(db, m.Groups[1].Value, configDb, "Flag") && Same(m.Groups[2].Value, "UpdatedProgress"))
                {
                    string value;
                    if (!parameters.TryGetValue(m.Groups[3].Value, out value)) return "Must declare the scalar variable \"" + m.Groups[3].Value + "\".";
                    for (int i = 0; i < flagRows.Count; i++) flagRows[i] = value;
                    count = (ushort)flagRows.Count;
                    cmd = 0xC5;
                    log.WriteLine("[" + db + "] " + sql + " (" + m.Groups[3].Value + " = '" + value + "') -> " + count + " row(s)");
                    return null;
                }
                if ((m = InsertValues.Match(sql)).Success && IsTable(db, m.Groups[1].Value, logDb, "EventLog"))
                {
                    string[] columns = m.Groups[2].Value.Split(',');
                    // Columns and values are split at every comma; SQL Server parses the literals,
                    // so a quoted value holding a comma is one value there but two here.
                    string[] values = m.Groups[3].Value.Split(',');
                    if (columns.Length != values.Length) return "There are fewer columns in the INSERT statement than values specified in the VALUES clause.";
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        string column = columns[i].Trim(), value = values[i].Trim();
                        if (Array.FindIndex(EventLogColumns, c => Same(c, column)) < 0) return "Invalid column name '" + column + "'.";
                        if (value.StartsWith("@"))
                        {
                            string p;
                            if (!parameters.TryGetValue(value, out p)) return "Must declare the scalar variable \"" + value + "\".";
                            // Bound values are stored as the strings they arrive as, and bare
                            // numbers as int, with no conversion to the column's type, unlike SQL
                            // Server, which stores each value as its column's declared type.
                            row[column] = p;
                        }
                        else if (Same(value, "getdate()")) row[column] = DateTime.Now;
                        else if (value.Length > 1 && value.StartsWith("'") && value.EndsWith("'")) row[column] = value.Substring(1, value.Length - 2);
                        else
                        {
                            int number;
                            if (!int.TryParse(value, out number)) return "Incorrect syntax near '" + value + "'.";
                            row[column] = number;
                        }
                    }
                    EventLog.Add(row);
                    count = 1;
                    cmd = 0xC3;
                    List<string> shown = new List<string>();
                    foreach (KeyValuePair<string, object> cell in row) shown.Add(cell.Key + "=" + cell.Value);
                    log.WriteLine("[" + db + "] INSERT INTO EventLog -> " + string.Join(", ", shown.ToArray()));
                    return null;
                }
            }
            log.WriteLine("[" + db + "] refused: " + sql);
            return "The SQL Server stand-in does not run this statement in database '" + db + "': " + sql;
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsTable(string db, string table, string tableDb, string tableName)
        {
            return Same(db, tableDb) && Same(table, tableName);
        }

        void WriteFlagRows(BinaryWriter w)
        {
            w.Write((byte)0x81);
            w.Write((ushort)1);
            w.Write(0);
            w.Write((ushort)0x0001);
            w.Write((byte)0xE7);
            w.Write((ushort)20);
            w.Write(Collation);
            w.Write((byte)"UpdatedProgress".Length);
            w.Write(Encoding.Unicode.GetBytes("UpdatedProgress"));
            w.Write((byte)0xD1);
            byte[] value = Encoding.Unicode.GetBytes(flagRows[0]);
            w.Write((ushort)value.Length);
            w.Write(value);
        }

        static void WriteError(BinaryWriter w, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message), server = Encoding.Unicode.GetBytes("SqlServerStub");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            // Every error goes out as number 50000, class 16, state 1, whatever the message,
            // whereas SQL Server sends each of these messages under its own number.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length); w.Write(text);
            w.Write((byte)(server.Length / 2)); w.Write(server);
            w.Write((byte)0);
            w.Write(1);
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, ushort cmd, ulong count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(cmd);
            w.Write(count);
        }
    }
}
