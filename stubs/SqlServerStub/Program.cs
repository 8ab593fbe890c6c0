// Stand-in for SQL Server, for the tests and the example: it speaks just enough of SQL Server's
// wire protocol (TDS) for a SqlBulkCopy with a SQL login, and keeps each table as the
// tab-separated file DATA_FOLDER/DATABASE/TABLE.tsv. Start: PORT DATA_FOLDER LOGIN PASSWORD.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStub
{
    /// <summary>
    /// A table file's first line holds its columns, tab-separated: "Name int", "Name int identity"
    /// or "Name nvarchar(N)". Each later line is a row, with NULL written as NULL.
    /// </summary>
    public record Column(string Name, int Size, bool Identity);

    public class Server
    {
        private static readonly object FileLock = new object();
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly string fDataFolder, fLogin, fPassword;

        private Server(string dataFolder, string login, string password)
        {
            fDataFolder = dataFolder;
            fLogin = login;
            fPassword = password;
        }

        public static void Main(string[] args)
        {
            int port = Start(int.Parse(args[0]), args[1], args[2], args[3]);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 takes a free port) and serves each client on a thread of
        /// its own. Returns the port.
        /// </summary>
        public static int Start(int port, string dataFolder, string login, string password)
        {
            Server server = new Server(dataFolder, login, password);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => server.Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Serve(TcpClient client)
        {
            string database = null, table = null;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] data = ReadMessage(stream, out int type);
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: encryption not supported
                                w.Write(new byte[] { 0x01, 0x00, 0x06, 0x00, 0x01, 0xFF, 0x02 });
                                break;
                            case 0x10: // LOGIN7
                                database = Login(data, w);
                                break;
                            case 0x01: // SQL batch
                                int headers = BitConverter.ToInt32(data, 0);
                                table = Batch(database, Encoding.Unicode.GetString(data, headers, data.Length - headers), table, w);
                                break;
                            case 0x07: // bulk load
                                Done(w, 0x10, BulkLoad(database, table, data));
                                break;
                            case 0x06: // attention
                                Done(w, 0x20, 0);
                                break;
                        }
                        Send(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                    // The client has closed the connection.
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SQL Server stand-in: " + e.Message);
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out int type)
        {
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            while (true)
            {
                stream.ReadExactly(header);
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                payload.Write(body);
                type = header[0];
                if ((header[1] & 0x01) != 0)
                    return payload.ToArray();
            }
        }

        private static void Send(Stream stream, byte[] data)
        {
            // Packets of at most 4096 bytes, the client's size while no other is agreed.
            for (int at = 0; ; at += 4088)
            {
                int length = Math.Min(4088, data.Length - at);
                bool last = at + length == data.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x04), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 });
                stream.Write(data, at, length);
                if (last)
                    return;
            }
        }

        /// <summary>Checks the SQL login and returns the database asked for.</summary>
        private string Login(byte[] data, BinaryWriter w)
        {
            string Text(int at) => Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, at), 2 * BitConverter.ToUInt16(data, at + 2));
            byte[] password = data.Skip(BitConverter.ToUInt16(data, 44)).Take(2 * BitConverter.ToUInt16(data, 46))
                .Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray();
            string user = Text(40);
            if (user == fLogin && Encoding.Unicode.GetString(password) == fPassword)
            {
                // LOGINACK: SQL interface, TDS 7.4, no program name, version 16.0
                w.Write(new byte[] { 0xAD, 10, 0, 0x01, 0x74, 0x00, 0x00, 0x04, 0, 16, 0, 0, 0 });
                Done(w, 0, 0);
            }
            else
            {
                Error(w, 18456, 14, "Login failed for user '" + user + "'.");
            }
            return Text(68);
        }

        /// <summary>
        /// Answers SqlBulkCopy's metadata query and its insert bulk; returns the table that the
        /// next bulk load goes to.
        /// </summary>
        private string Batch(string database, string sql, string table, BinaryWriter w)
        {
            int from = sql.IndexOf("select * from ");
            if (from >= 0)
            {
                string name = sql.Substring(from + 14, sql.IndexOf(" SET FMTONLY OFF") - from - 14);
                List<Column> columns;
                lock (FileLock)
                    columns = ReadColumns(database, name);
                if (columns == null)
                {
                    Error(w, 208, 16, "Invalid object name '" + name + "'.");
                    return table;
                }
                ColMetaData(w, new List<Column> { new Column("", 0, false) });
                ColMetaData(w, columns);
                ColMetaData(w, new[] { "colid", "name", "tds_collation", "collation_name" }.Select(n => new Column(n, 128, false)).ToList());
                for (int i = 0; i < columns.Count; i++)
                {
                    w.Write((byte)0xD1);
                    foreach (string value in new[] { (i + 1).ToString(), columns[i].Name, null, columns[i].Size > 0 ? "SQL_Latin1_General_CP1_CI_AS" : null })
                        NVarChar(w, value);
                }
                Done(w, 0, 0);
                return name;
            }
            if (sql.StartsWith("insert bulk "))
            {
                Done(w, 0, 0);
                return sql.Substring(12, sql.IndexOf(" (") - 12);
            }
            // Any other statement gets error 102 here, where SQL Server would run it.
            Error(w, 102, 15, "The SQL Server stand-in runs only a bulk copy.");
            return table;
        }

        /// <summary>Appends the bulk load's rows to the table file; returns their count.</summary>
        private int BulkLoad(string database, string table, byte[] d)
        {
            int at = 3;
            List<(string Name, byte Type)> sent = new List<(string Name, byte Type)>();
            for (int i = BitConverter.ToUInt16(d, 1); i > 0; i--)
            {
                at += 6; // user type, flags
                byte type = d[at++];
                at += type == 0x26 ? 1 : type == 0xE7 ? 7 : 0;
                sent.Add((Encoding.Unicode.GetString(d, at + 1, 2 * d[at]), type));
                at += 1 + 2 * d[at];
            }
            List<string[]> rows = new List<string[]>();
            while (d[at++] == 0xD1)
                rows.Add(sent.Select(c => ReadValue(d, ref at, c.Type)).ToArray());
            lock (FileLock)
            {
                List<Column> columns = ReadColumns(database, table);
                string path = TablePath(database, table);
                int identity = columns.FindIndex(c => c.Identity);
                string content = File.ReadAllText(path);
                // The next identity is one past the largest id in the file, worked out anew for
                // each load; SQL Server keeps its own identity counter, which does not fall back
                // when the top rows are deleted. With only row 7 present, new rows get 8, 9 and so
                // on.
                long nextId = content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(l => l.Split('\t'))
                    .Where(f => identity >= 0 && f[identity] != "NULL")
                    .Select(f => long.Parse(f[identity])).DefaultIfEmpty(0).Max() + 1;
                StringBuilder text = new StringBuilder(content.EndsWith("\n") ? "" : "\n");
                foreach (string[] row in rows)
                {
                    text.AppendLine(string.Join("\t", columns.Select(c =>
                    {
                        int index = sent.FindIndex(s => string.Equals(s.Name, c.Name, StringComparison.OrdinalIgnoreCase));
                        return index >= 0 ? row[index] ?? "NULL" : c.Identity ? (nextId++).ToString() : "NULL";
                    })));
                }
                File.AppendAllText(path, text.ToString());
            }
            return rows.Count;
        }

        private static string ReadValue(byte[] d, ref int at, byte type)
        {
            int length = type == 0x38 ? 4 : type == 0x26 ? d[at++] : BitConverter.ToUInt16(d, (at += 2) - 2);
            if (length == 0xFFFF || type == 0x26 && length == 0)
                return null;
            at += length;
            return type == 0xE7 ? Encoding.Unicode.GetString(d, at - length, length) : BitConverter.ToInt32(d, at - 4).ToString();
        }

        private string TablePath(string database, string table)
        {
            // Brackets and everything before the last dot are dropped, so dbo.People and
            // [other].[People] share one file, where SQL Server treats tables in different schemas
            // as different tables.
            return Path.Combine(fDataFolder, database ?? "", table.Replace("[", "").Replace("]", "").Split('.').Last() + ".tsv");
        }

        /// <summary>The table file's columns, or null when there is no such table.</summary>
        private List<Column> ReadColumns(string database, string table)
        {
            string path = TablePath(database, table);
            if (!File.Exists(path))
                return null;
            return File.ReadLines(path).First().Split('\t').Select(spec =>
            {
                string[] parts = spec.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int open = parts[1].IndexOf('(');
                // Only int and nvarchar(N) columns are understood, with any third word marking
                // identity; SQL Server has many other column types.
                return new Column(parts[0], open < 0 ? 0 : int.Parse(parts[1].Substring(open + 1).TrimEnd(')')), parts.Length > 2);
            }).ToList();
        }

        private static void ColMetaData(BinaryWriter w, List<Column> columns)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);
            foreach (Column c in columns)
            {
                w.Write(0); // user type
                if (c.Identity)
                {
                    w.Write((ushort)0x10);
                    w.Write((byte)0x38);
                }
                else if (c.Size == 0)
                {
                    w.Write((ushort)0x09);
                    w.Write(new byte[] { 0x26, 4 });
                }
                else
                {
                    w.Write((ushort)0x09);
                    w.Write((byte)0xE7);
                    w.Write((ushort)(2 * c.Size));
                    w.Write(Collation);
                }
                w.Write((byte)c.Name.Length);
                w.Write(Encoding.Unicode.GetBytes(c.Name));
            }
        }

        private static void NVarChar(BinaryWriter w, string value)
        {
            w.Write((ushort)(value == null ? 0xFFFF : 2 * value.Length));
            w.Write(Encoding.Unicode.GetBytes(value ?? ""));
        }

        private static void Error(BinaryWriter w, int number, int severity, string message)
        {
            w.Write((byte)0xAA);
            w.Write((ushort)(13 + 2 * message.Length));
            w.Write(number);
            w.Write((byte)1); // state
            w.Write((byte)severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write((ushort)0); // no server or procedure name
            w.Write(0); // line
            Done(w, 0x02, 0);
        }

        private static void Done(BinaryWriter w, int status, long count)
        {
            w.Write((byte)0xFD);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(count);
        }
    }
}
