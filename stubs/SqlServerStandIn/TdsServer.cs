// Stand-in for the SQL Server that holds the AUTHZ database, which can't run here: a small TDS
// listener on 127.0.0.1 that takes PRELOGIN without encryption, LOGIN7 with a SQL login, and RPC
// calls of the four stored procedures that TestServer uses, on a table kept in memory. Any other
// request gets an error token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves TDS requests on loopback: Start binds the listener and runs an accept loop on a
    /// background thread, and each connection gets its own thread. Each connection thread joins
    /// packets into whole messages and writes one response per message, split back into packets.
    /// Answer chooses the response by the message's packet type. Rpc reads a procedure name and
    /// NVarChar parameters, takes the four "@"-prefixed column parameters as a key, and inserts,
    /// deletes or selects rows of one in-memory list that every connection shares under a lock.
    /// Only GET_ROLES_OPERATIONS returns rows: ROLE_ID and ACTION_ID of those matching root and
    /// extension. Stop ends the accept loop through the SocketException it causes.
    /// </summary>
    public class TdsServer
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly string[] Columns = { "RESOURCE_ROOT", "RESOURCE_EXTENSION", "ROLE_ID", "ACTION_ID" };

        private readonly List<string[]> rows = new List<string[]>();
        private TcpListener listener;

        /// <summary>Starts listening on 127.0.0.1 at port; connections are served on their own threads.</summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            new TdsServer().Start(port);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + "; press Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        Send(stream, Answer(type, message));
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>Reads packets up to the one marked end of message; null at end of stream.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header, 8))
                    return null;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, payload, payload.Length))
                    return null;
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>Sends a tabular result, split into packets of PacketSize bytes.</summary>
        private static void Send(Stream stream, byte[] data)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                // Bytes 4 and 5 of each header, the SPID, stay zero here, whereas SQL Server puts
                // the session's id there.
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < data.Length);
        }

        private byte[] Answer(byte type, byte[] message)
        {
            switch (type)
            {
                case 0x12:
                    return PreLogin();
                case 0x10:
                    return Login(message);
                case 0x03:
                    return Rpc(message);
                case 0x06:
                    return Done(0xFD, 0x0020, 0);
                default:
                    return Error("The SQL Server stand-in serves only RPC calls of its stored procedures.");
            }
        }

        /// <summary>Version 15.0, encryption not supported, no instance, no MARS.</summary>
        private static byte[] PreLogin()
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            MemoryStream result = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                result.WriteByte(tokens[i]);
                result.WriteByte((byte)(offset >> 8));
                result.WriteByte((byte)offset);
                result.WriteByte(0);
                result.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            result.WriteByte(0xFF);
            foreach (byte[] option in options)
                result.Write(option, 0, option.Length);
            return result.ToArray();
        }

        /// <summary>Accepts a SQL login; one with no user name (integrated security) is refused.</summary>
        private static byte[] Login(byte[] login)
        {
            // Only the user name's length is read, so any SQL login and password are accepted
            // here, whereas SQL Server checks them and answers error 18456 when they fail.
            int userLength = BitConverter.ToUInt16(login, 42);
            if (userLength == 0)
                return Error("Login failed: the SQL Server stand-in takes SQL logins only.", 18456);

            MemoryStream result = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(result);
            // The database is always reported as changed to AUTHZ, whatever the login asks for,
            // unlike SQL Server, which switches to the requested or default database.
            EnvChange(writer, 1, Unicode("AUTHZ"), Unicode("master"));
            EnvChange(writer, 7, Collation, new byte[0]);
            // The packet size is always 4096 here, whatever size the LOGIN7 asks for, unlike SQL
            // Server, which takes the client's requested size within its limits.
            EnvChange(writer, 4, Unicode(PacketSize.ToString()), Unicode(PacketSize.ToString()));
            byte[] name = Encoding.Unicode.GetBytes("SQL Server stand-in");
            writer.Write((byte)0xAD);
            writer.Write((ushort)(1 + 4 + 1 + name.Length + 4));
            writer.Write((byte)1);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.Write((byte)(name.Length / 2));
            writer.Write(name);
            writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            writer.Write(Done(0xFD, 0, 0));
            return result.ToArray();
        }

        /// <summary>One procedure call with NVarChar parameters.</summary>
        private byte[] Rpc(byte[] request)
        {
            int position = BitConverter.ToInt32(request, 0);
            int nameLength = BitConverter.ToUInt16(request, position);
            if (nameLength == 0xFFFF)
                return Error("Procedures are called by name only.");
            string procedure = Encoding.Unicode.GetString(request, position + 2, nameLength * 2);
            position += 2 + nameLength * 2 + 2;

            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (position < request.Length)
            {
                int length = request[position];
                string name = Encoding.Unicode.GetString(request, position + 1, length * 2);
                position += 1 + length * 2 + 1;
                if (request[position] != 0xE7)
                    return Error("Parameter " + name + " is not NVarChar.");
                position += 1 + 2 + 5;
                int valueLength = BitConverter.ToUInt16(request, position);
                position += 2;
                if (valueLength == 0xFFFF)
                {
                    parameters[name] = null;
                }
                else
                {
                    parameters[name] = Encoding.Unicode.GetString(request, position, valueLength);
                    position += valueLength;
                }
            }

            string[] key = new string[4];
            for (int i = 0; i < key.Length; i++)
                parameters.TryGetValue("@" + Columns[i], out key[i]);

            MemoryStream result = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(result);
            lock (rows)
            {
                switch (procedure.ToUpperInvariant())
                {
                    case "INS_RESOURCE_POLICIES":
                        rows.Add(key);
                        break;
                    case "DEL_RESOURCE_POLICIES":
                        rows.RemoveAll(row => Matches(row, key, 4));
                        break;
                    case "CLEAR_PERMISSIONS_FOR_RESOURCE":
                        rows.RemoveAll(row => Matches(row, key, 2));
                        break;
                    case "GET_ROLES_OPERATIONS":
                        List<string[]> found = rows.FindAll(row => Matches(row, key, 2));
                        writer.Write((byte)0x81);
                        writer.Write((ushort)2);
                        for (int i = 2; i < 4; i++)
                        {
                            writer.Write(0u);
                            writer.Write((ushort)0x0001);
                            writer.Write((byte)0xE7);
                            writer.Write((ushort)500);
                            writer.Write(Collation);
                            writer.Write(Unicode(Columns[i]));
                        }
                        foreach (string[] row in found)
                        {
                            writer.Write((byte)0xD1);
                            for (int i = 2; i < 4; i++)
                            {
                                byte[] value = Encoding.Unicode.GetBytes(row[i]);
                                writer.Write((ushort)value.Length);
                                writer.Write(value);
                            }
                        }
                        writer.Write(Done(0xFF, 0x0011, found.Count));
                        break;
                    default:
                        return Error("Could not find stored procedure '" + procedure + "'.", 2812);
                }
            }
            writer.Write((byte)0x79);
            writer.Write(0);
            writer.Write(Done(0xFE, 0, 0));
            return result.ToArray();
        }

        private static bool Matches(string[] row, string[] key, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (row[i] != key[i])
                    return false;
            }
            return true;
        }

        /// <summary>A B_VARCHAR: length in characters, then UTF-16 text.</summary>
        private static byte[] Unicode(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)text.Length;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static void EnvChange(BinaryWriter writer, byte type, byte[] newValue, byte[] oldValue)
        {
            bool binary = type == 7;
            writer.Write((byte)0xE3);
            writer.Write((ushort)(1 + newValue.Length + oldValue.Length + (binary ? 2 : 0)));
            writer.Write(type);
            if (binary)
                writer.Write((byte)newValue.Length);
            writer.Write(newValue);
            if (binary)
                writer.Write((byte)oldValue.Length);
            writer.Write(oldValue);
        }

        private static byte[] Done(byte token, ushort status, long count)
        {
            byte[] done = new byte[13];
            done[0] = token;
            BitConverter.GetBytes(status).CopyTo(done, 1);
            BitConverter.GetBytes(count).CopyTo(done, 5);
            return done;
        }

        /// <summary>An ERROR token of class 16 followed by a DONE that flags the error.</summary>
        private static byte[] Error(string text, int number = 50000)
        {
            MemoryStream result = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(result);
            byte[] message = Encoding.Unicode.GetBytes(text);
            byte[] server = Unicode("STANDIN");
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length + server.Length + 1 + 4));
            writer.Write(number);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)text.Length);
            writer.Write(message);
            writer.Write(server);
            writer.Write((byte)0);
            writer.Write(0);
            writer.Write(Done(0xFD, 0x0002, 0));
            return result.ToArray();
        }
    }
}
