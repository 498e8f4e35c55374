/*
 * Replaces Microsoft SQL Server for the example and the tests: a loopback server that speaks the part of the
 * TDS protocol ([MS-TDS], version 7.4) that Mono's System.Data.SqlClient uses - pre-login without encryption,
 * login, SQL batches, RPC sp_executesql with parameters, begin/commit/rollback of transactions - and runs the
 * statements as they come on SQLite, with the database file attached as schema TORDEREL. Result sets carry int,
 * bigint and varbinary columns; a failed statement comes back as an ERROR token.
 * Usage: mono SqlServer.exe PORT DATABASE-FILE SCHEMA-FILE (the schema file creates a new database file's tables).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace Torderel.SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("SQL Server replacement listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Creates a new database file from the schema file, then serves each client on a thread of its own
        /// until the returned listener is stopped. Port 0 takes a free port.
        /// </summary>
        public static TcpListener Start(int port, string databaseFile, string schemaFile)
        {
            if (!File.Exists(databaseFile))
            {
                using (SqliteConnection db = Open(databaseFile))
                using (SqliteCommand schema = new SqliteCommand(File.ReadAllText(schemaFile), db))
                {
                    schema.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client, databaseFile)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static SqliteConnection Open(string databaseFile)
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @file AS TORDEREL", db))
            {
                attach.Parameters.AddWithValue("@file", databaseFile);
                attach.ExecuteNonQuery();
            }
            return db;
        }

        private static void Serve(TcpClient client, string databaseFile)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (SqliteConnection db = Open(databaseFile))
            {
                byte type;
                byte[] request;
                long transaction = 0;
                while ((request = Receive(stream, out type)) != null)
                {
                    MemoryStream response = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(response);
                    try
                    {
                        Answer(type, request, db, writer, ref transaction);
                    }
                    catch (Exception ex)
                    {
                        // Every failure is reported as error number 50000, state 1, severity 16
                        // with the SQLite message, unlike SQL Server, which sends each error's own
                        // number, state and severity.
                        byte[] message = Encoding.Unicode.GetBytes(ex.Message);
                        writer.Write((byte)0xAA);
                        writer.Write((ushort)(14 + message.Length));
                        writer.Write(50000);
                        writer.Write((byte)1);
                        writer.Write((byte)16);
                        writer.Write((ushort)(message.Length / 2));
                        writer.Write(message);
                        writer.Write((short)0);
                        writer.Write(0);
                        Done(writer, 0xFD, 2, 0, 0);
                    }
                    Send(stream, response.ToArray());
                }
            }
        }

        private static void Answer(byte type, byte[] request, SqliteConnection db, BinaryWriter writer, ref long transaction)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(request));
            switch (type)
            {
                // The client's pre-login options are not read, so every client gets the same fixed
                // answer, even one that asks for or requires encryption, which SQL Server would
                // negotiate.
                case 0x12:
                    // PRELOGIN: version 14.0, encryption not supported.
                    writer.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2 });
                    return;
                // User name, password and database in the login record are never checked, so every
                // login succeeds, whereas SQL Server rejects a login it cannot authenticate.
                case 0x10:
                    // LOGIN7, taken as it is: LOGINACK for TDS 7.4 and the default collation.
                    byte[] name = Encoding.Unicode.GetBytes("SqlServer");
                    writer.Write((byte)0xAD);
                    writer.Write((ushort)(10 + name.Length));
                    writer.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                    writer.Write(name);
                    writer.Write(new byte[] { 14, 0, 0, 0 });
                    EnvChange(writer, 7, new byte[] { 9, 4, 0xD0, 0, 0x34 }, new byte[0]);
                    Done(writer, 0xFD, 0, 0, 0);
                    return;
                case 0x06:
                    // Attention.
                    Done(writer, 0xFD, 0x20, 0, 0);
                    return;
            }
            reader.ReadBytes(reader.ReadInt32() - 4);
            if (type == 0x01)
            {
                // SQL batch.
                Execute(db, Encoding.Unicode.GetString(reader.ReadBytes(request.Length)), new SqliteParameter[0], writer, 0xFD, 0);
            }
            else if (type == 0x03)
            {
                // RPC sp_executesql (by id or name): statement, parameter declarations, parameters.
                ushort nameLength = reader.ReadUInt16();
                reader.ReadBytes(nameLength == 0xFFFF ? 4 : nameLength * 2 + 2);
                List<SqliteParameter> parameters = new List<SqliteParameter>();
                while (reader.BaseStream.Position < request.Length)
                {
                    string parameterName = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                    reader.ReadByte();
                    parameters.Add(new SqliteParameter(parameterName, ReadValue(reader)));
                }
                Execute(db, (string)parameters[0].Value, parameters.Skip(2), writer, 0xFF, 1);
                writer.Write((byte)0x79);
                writer.Write(0);
                Done(writer, 0xFE, 0, 0, 0);
            }
            else
            {
                // Transaction manager request: 5 begin, 7 commit, 8 rollback.
                ushort requestType = reader.ReadUInt16();
                // Any request type other than 5 or 7 runs ROLLBACK, and the isolation level and
                // transaction name that a begin request carries are ignored, whereas SQL Server
                // applies them.
                using (SqliteCommand command = new SqliteCommand(requestType == 5 ? "BEGIN" : requestType == 7 ? "COMMIT" : "ROLLBACK", db))
                {
                    command.ExecuteNonQuery();
                }
                byte[] descriptor = BitConverter.GetBytes(requestType == 5 ? ++transaction : transaction);
                EnvChange(writer, (byte)(requestType == 5 ? 8 : requestType + 2), requestType == 5 ? descriptor : new byte[0],
                    requestType == 5 ? new byte[0] : descriptor);
                Done(writer, 0xFD, 0, 0, 0);
            }
        }

        /// <summary>
        /// Reads an RPC parameter value of type intn, nvarchar or varbinary (up to 8000 bytes).
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == 0x26)
            {
                reader.ReadByte();
                byte size = reader.ReadByte();
                return size == 0 ? DBNull.Value : size == 4 ? (object)reader.ReadInt32() : reader.ReadInt64();
            }
            if (type != 0xE7 && type != 0xA5)
            {
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2") + " is not supported.");
            }
            reader.ReadBytes(type == 0xE7 ? 7 : 2);
            ushort length = reader.ReadUInt16();
            byte[] data = length == 0xFFFF ? null : reader.ReadBytes(length);
            return data == null ? DBNull.Value : type == 0xE7 ? Encoding.Unicode.GetString(data) : (object)data;
        }

        /// <summary>
        /// Runs one statement and writes its result set, if any, and its DONE (or DONEINPROC) token with the row count.
        /// </summary>
        private static void Execute(SqliteConnection db, string statement, IEnumerable<SqliteParameter> parameters,
            BinaryWriter writer, byte done, byte more)
        {
            using (SqliteCommand command = new SqliteCommand(statement, db))
            {
                command.Parameters.AddRange(parameters.ToArray());
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        reader.Close();
                        Done(writer, done, (ushort)(0x10 | more), 0xC3, reader.RecordsAffected);
                        return;
                    }
                    writer.Write((byte)0x81);
                    writer.Write((ushort)reader.FieldCount);
                    int[] sizes = new int[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        Type fieldType = reader.GetFieldType(i);
                        // Any column whose SQLite type is neither int nor byte[] is described as
                        // an 8-byte intn, unlike SQL Server, which sends each column's declared
                        // type.
                        sizes[i] = fieldType == typeof(byte[]) ? 0 : fieldType == typeof(int) ? 4 : 8;
                        writer.Write(0);
                        writer.Write((ushort)1);
                        writer.Write(sizes[i] == 0 ? new byte[] { 0xA5, 0x40, 0x1F } : new byte[] { 0x26, (byte)sizes[i] });
                        byte[] name = Encoding.Unicode.GetBytes(reader.GetName(i));
                        writer.Write((byte)(name.Length / 2));
                        writer.Write(name);
                    }
                    long rows = 0;
                    for (; reader.Read(); rows++)
                    {
                        writer.Write((byte)0xD1);
                        for (int i = 0; i < sizes.Length; i++)
                        {
                            object value = reader.GetValue(i);
                            if (sizes[i] == 0)
                            {
                                byte[] data = value as byte[];
                                writer.Write((ushort)(data == null ? 0xFFFF : data.Length));
                                writer.Write(data ?? new byte[0]);
                            }
                            else
                            {
                                writer.Write((byte)(value is DBNull ? 0 : sizes[i]));
                                writer.Write(value is DBNull ? new byte[0] : sizes[i] == 4
                                    ? BitConverter.GetBytes(Convert.ToInt32(value)) : BitConverter.GetBytes(Convert.ToInt64(value)));
                            }
                        }
                    }
                    Done(writer, done, (ushort)(0x10 | more), 0xC1, rows);
                }
            }
        }

        private static void Done(BinaryWriter writer, byte token, ushort status, ushort command, long rows)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write(command);
            writer.Write(rows);
        }

        private static void EnvChange(BinaryWriter writer, byte type, byte[] newValue, byte[] oldValue)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(3 + newValue.Length + oldValue.Length));
            writer.Write(type);
            writer.Write((byte)newValue.Length);
            writer.Write(newValue);
            writer.Write((byte)oldValue.Length);
            writer.Write(oldValue);
        }

        /// <summary>
        /// Reads one message, which may span several packets; null when the client has gone.
        /// </summary>
        private static byte[] Receive(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, data))
                {
                    return null;
                }
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends a response as tabular-result packets of at most 4096 bytes.
        /// </summary>
        private static void Send(Stream stream, byte[] data)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                // Packets are always at most 4096 bytes, whatever packet size the client asked for
                // at login, while SQL Server uses the agreed size.
                int count = Math.Min(4088, data.Length - offset);
                byte[] packet = new byte[count + 8];
                packet[0] = 4;
                packet[1] = (byte)(offset + count == data.Length ? 1 : 0);
                packet[2] = (byte)((count + 8) >> 8);
                packet[3] = (byte)(count + 8);
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, count);
                stream.Write(packet, 0, packet.Length);
                offset += count;
            }
            while (offset < data.Length);
        }
    }
}
