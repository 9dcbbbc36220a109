// Stand-in for Microsoft SQL Server: not the real server.
// Listens on 127.0.0.1 and speaks the part of TDS 7.4 that System.Data.SqlClient uses
// (PRELOGIN, LOGIN7, SQL batches); each batch is translated from T-SQL (Translator.cs)
// and run by SQLite on one database file that holds the tables of NSTDWH and PM.
// Usage: SqlServer [port=1433] [database file=standin.db] [schema=src/WebBraranexPacking/App_Data/schema.sql]
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        const int PacketSize = 4096;
        static SqliteConnection db;
        static Translator translator;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string file = args.Length > 1 ? args[1] : "standin.db";
            string schema = File.ReadAllText(args.Length > 2 ? args[2] : "src/WebBraranexPacking/App_Data/schema.sql");
            bool fresh = !File.Exists(file);
            translator = new Translator(schema);
            db = new SqliteConnection("Data Source=" + file);
            db.Open();
            Functions.Register(db);
            if (fresh)
            {
                using SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = translator.Schema(schema);
                cmd.ExecuteNonQuery();
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", database " + file);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] payload = ReadMessage(stream, out int type);
                        if (payload == null)
                        {
                            return;
                        }
                        // Only PRELOGIN, LOGIN7 and SQL batch messages get a reply; any other
                        // message type, such as an RPC request, is read and left unanswered,
                        // whereas SQL Server answers them.
                        if (type == 0x12)
                        {
                            Send(stream, PreLogin());
                        }
                        else if (type == 0x10)
                        {
                            Send(stream, Login(payload));
                        }
                        else if (type == 0x01)
                        {
                            int headers = BitConverter.ToInt32(payload, 0);
                            Send(stream, Batch(Encoding.Unicode.GetString(payload, headers, payload.Length - headers)));
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static byte[] ReadMessage(Stream stream, out int type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(stream, header, 8))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, body, body.Length))
                {
                    return null;
                }
                message.Write(body);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        static void Send(Stream stream, byte[] message)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Array.Copy(message, offset, packet, 8, length);
                stream.Write(packet);
                offset += length;
            }
            while (offset < message.Length);
        }

        static byte[] PreLogin()
        {
            // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT, MARS off
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            TdsWriter w = new TdsWriter();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Byte(tokens[i]);
                w.UShortBE(offset);
                w.UShortBE(options[i].Length);
                offset += options[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] o in options)
            {
                w.Bytes(o);
            }
            return w.ToArray();
        }

        /// <summary>
        /// The login is accepted whatever the user name and password are, and only the database
        /// name is read for the ENVCHANGE token, unlike SQL Server, which authenticates the login.
        /// </summary>
        static byte[] Login(byte[] login7)
        {
            int dbOffset = BitConverter.ToUInt16(login7, 68);
            string database = Encoding.Unicode.GetString(login7, dbOffset, BitConverter.ToUInt16(login7, 70) * 2);
            TdsWriter w = new TdsWriter();
            w.EnvChange(1, database, "master");
            // The packet size is fixed at 4096 whatever the client asked for in LOGIN7, while SQL
            // Server uses the requested size within its limits.
            w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            byte[] collation = TdsWriter.Collation;
            w.Byte(0xE3);
            w.UShort(3 + collation.Length);
            w.Byte(7);
            w.Byte(collation.Length);
            w.Bytes(collation);
            w.Byte(0);
            byte[] progName = Encoding.Unicode.GetBytes("SQL Server stand-in");
            w.Byte(0xAD);
            w.UShort(1 + 4 + 1 + progName.Length + 4);
            w.Byte(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Byte(progName.Length / 2);
            w.Bytes(progName);
            w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Bytes(Done(0, 0));
            return w.ToArray();
        }

        static byte[] Batch(string sql)
        {
            TdsWriter w = new TdsWriter();
            List<long> counts = new List<long>();
            // All sessions share one SQLite connection and each batch holds its lock, so batches
            // from different clients run one at a time, where SQL Server runs sessions
            // concurrently.
            lock (db)
            {
                try
                {
                    using SqliteCommand cmd = db.CreateCommand();
                    cmd.CommandText = translator.Translate(sql);
                    using SqliteDataReader reader = cmd.ExecuteReader();
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            if (counts.Count > 0)
                            {
                                w.Bytes(Done(0x11, counts[^1]));
                            }
                            counts.Add(ResultSet.Write(w, reader));
                        }
                    }
                    while (reader.NextResult());
                    if (counts.Count == 0)
                    {
                        counts.Add(Math.Max(reader.RecordsAffected, 0));
                    }
                }
                catch (SqliteException ex)
                {
                    Console.WriteLine("error: " + ex.Message + "\n" + sql);
                    w.Error(ex.Message);
                    w.Bytes(Done(0x02, 0));
                    return w.ToArray();
                }
            }
            w.Bytes(Done(0x10, counts[^1]));
            return w.ToArray();
        }

        static byte[] Done(int status, long count)
        {
            TdsWriter w = new TdsWriter();
            w.Byte(0xFD);
            w.UShort(status);
            w.UShort(0);
            w.Bytes(BitConverter.GetBytes(count));
            return w.ToArray();
        }
    }
}
