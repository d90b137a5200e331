// Stand-in for SQL Server: a small TDS 7.4 server over SQLite (Microsoft.Data.Sqlite), enough for
// System.Data.SqlClient as the project uses it. None of the project's logic is here: the schema file
// (db/MyTday.sql) holds the tables, seed rows and stored procedures.
// - batches are split on lines holding GO; a "CREATE PROCEDURE name @p TYPE, ... AS body" batch is kept and
//   its body runs when the procedure is called (RPC), every other batch runs once at the start;
// - an SQL batch request runs as it is;
// - the first result set comes back as COLMETADATA and ROWs (integer -> bigint, real -> float, else nvarchar);
// - an unknown procedure or an SQLite error comes back as an ERROR token, so that SqlClient throws SqlException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves TDS clients on loopback from one SQLite connection. The constructor splits the schema
    /// on GO lines, keeps each procedure body in cProcedures, and runs the other batches only when
    /// the data file does not yet exist. Start opens the listener, and each accepted client gets
    /// its own thread running Serve. Serve joins packets into messages, answers each by its type,
    /// and writes the reply in packets of up to 4096 bytes. Every statement runs under a lock on
    /// cDatabase, so connections take turns on the shared database.
    /// </summary>
    public class TdsServer : IDisposable
    {
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Regex ProcedurePattern = new Regex(@"^\s*CREATE\s+PROCEDURE\s+(\w+)\s*(.*?)\s+AS\s+(.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly SqliteConnection cDatabase;
        private readonly Dictionary<string, string> cProcedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private TcpListener cListener;

        public int Port { get; private set; }

        /// <summary>Loads the schema file; vDataFile is a SQLite file, or null for a database in memory.</summary>
        public TdsServer(string vSchemaFile, string vDataFile)
        {
            bool lNew = vDataFile == null || !File.Exists(vDataFile);
            cDatabase = new SqliteConnection("Data Source=" + (vDataFile ?? ":memory:"));
            cDatabase.Open();
            string[] laBatches = Regex.Split(File.ReadAllText(vSchemaFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (string lBatch in laBatches)
            {
                Match lMatch = ProcedurePattern.Match(lBatch);
                if (lMatch.Success)
                {
                    cProcedures[lMatch.Groups[1].Value] = lMatch.Groups[3].Value;
                }
                else if (lNew && lBatch.Trim().Length > 0)
                {
                    using (SqliteCommand lCommand = new SqliteCommand(lBatch, cDatabase))
                    {
                        lCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>Listens on localhost:vPort (0: a free port, then read Port).</summary>
        public void Start(int vPort)
        {
            cListener = new TcpListener(IPAddress.Loopback, vPort);
            cListener.Start();
            Port = ((IPEndPoint)cListener.LocalEndpoint).Port;
            Thread lThread = new Thread(AcceptClients) { IsBackground = true };
            lThread.Start();
        }

        public void Dispose()
        {
            cListener?.Stop();
            lock (cDatabase)
            {
                cDatabase.Dispose();
            }
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient lClient = cListener.AcceptTcpClient();
                    Thread lThread = new Thread(() => Serve(lClient)) { IsBackground = true };
                    lThread.Start();
                }
            }
            catch (SocketException)
            {
                // the listener was stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient vClient)
        {
            using (vClient)
            using (NetworkStream lStream = vClient.GetStream())
            {
                try
                {
                    byte lType;
                    byte[] laMessage;
                    while (ReadMessage(lStream, out lType, out laMessage))
                    {
                        byte[] laReply;
                        switch (lType)
                        {
                            case 0x12: laReply = PreLoginReply(); break;
                            // Any login is accepted without checking user or password, unlike SQL
                            // Server, which rejects bad credentials.
                            case 0x10: laReply = LoginReply(); break;
                            case 0x03: laReply = RunProcedure(laMessage); break;
                            case 0x01: laReply = RunBatch(laMessage); break;
                            case 0x06: laReply = Done(0xFD, 0x0020, 0); break;
                            default: laReply = ErrorReply(0xFD, "Unsupported request type " + lType); break;
                        }
                        WriteMessage(lStream, laReply);
                    }
                }
                catch (Exception)
                {
                    // the client went away, or sent what this stand-in does not read: drop the connection
                }
            }
        }

        private static bool ReadMessage(Stream vStream, out byte vType, out byte[] vMessage)
        {
            MemoryStream lMessage = new MemoryStream();
            byte[] laHeader = new byte[8];
            vType = 0;
            while (true)
            {
                if (!ReadFully(vStream, laHeader, 8))
                {
                    vMessage = null;
                    return false;
                }
                vType = laHeader[0];
                int lLength = (laHeader[2] << 8) | laHeader[3];
                byte[] laBody = new byte[lLength - 8];
                if (!ReadFully(vStream, laBody, laBody.Length))
                {
                    vMessage = null;
                    return false;
                }
                lMessage.Write(laBody, 0, laBody.Length);
                if ((laHeader[1] & 0x01) != 0)
                {
                    vMessage = lMessage.ToArray();
                    return true;
                }
            }
        }

        private static bool ReadFully(Stream vStream, byte[] vBuffer, int vCount)
        {
            int lRead = 0;
            while (lRead < vCount)
            {
                int n = vStream.Read(vBuffer, lRead, vCount - lRead);
                if (n == 0) return false;
                lRead += n;
            }
            return true;
        }

        private static void WriteMessage(Stream vStream, byte[] vData)
        {
            int lOffset = 0;
            byte lPacketId = 1;
            do
            {
                int lChunk = Math.Min(PacketSize - 8, vData.Length - lOffset);
                bool lLast = lOffset + lChunk == vData.Length;
                int lLength = lChunk + 8;
                byte[] laHeader = { 0x04, (byte)(lLast ? 0x01 : 0x00), (byte)(lLength >> 8), (byte)lLength, 0, 0, lPacketId++, 0 };
                vStream.Write(laHeader, 0, 8);
                vStream.Write(vData, lOffset, lChunk);
                lOffset += lChunk;
            } while (lOffset < vData.Length);
            vStream.Flush();
        }

        private static byte[] PreLoginReply()
        {
            // options: VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS
            byte[][] laData = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream lStream = new MemoryStream();
            int lOffset = laData.Length * 5 + 1;
            for (int i = 0; i < laData.Length; i++)
            {
                lStream.Write(new byte[] { (byte)i, (byte)(lOffset >> 8), (byte)lOffset, 0, (byte)laData[i].Length }, 0, 5);
                lOffset += laData[i].Length;
            }
            lStream.WriteByte(0xFF);
            foreach (byte[] laOption in laData)
            {
                lStream.Write(laOption, 0, laOption.Length);
            }
            return lStream.ToArray();
        }

        private static byte[] LoginReply()
        {
            MemoryStream lStream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(lStream);
            WriteEnvChange(w, 1, VarChar("MyTday"), VarChar("master"));
            WriteEnvChange(w, 7, new byte[] { 5 }.Concat(Collation), new byte[] { 0 });
            WriteEnvChange(w, 4, VarChar(PacketSize.ToString()), VarChar(PacketSize.ToString()));
            byte[] laName = VarChar("MyTday SQL stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + laName.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(laName);
            w.Write(new byte[] { 16, 0, 0, 0 });
            w.Write(Done(0xFD, 0, 0));
            return lStream.ToArray();
        }

        private static void WriteEnvChange(BinaryWriter w, byte vType, byte[] vNew, byte[] vOld)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + vNew.Length + vOld.Length));
            w.Write(vType);
            w.Write(vNew);
            w.Write(vOld);
        }

        /// <summary>B_VARCHAR: a length in characters, then UCS-2.</summary>
        private static byte[] VarChar(string vText)
        {
            return new byte[] { (byte)vText.Length }.Concat(Encoding.Unicode.GetBytes(vText));
        }

        private static byte[] Done(byte vToken, ushort vStatus, long vRowCount)
        {
            MemoryStream lStream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(lStream);
            w.Write(vToken);
            w.Write(vStatus);
            w.Write((ushort)0);
            w.Write(vRowCount);
            return lStream.ToArray();
        }

        private static byte[] ErrorReply(byte vDoneToken, string vMessage)
        {
            MemoryStream lStream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(lStream);
            byte[] laText = Encoding.Unicode.GetBytes(vMessage);
            byte[] laServer = VarChar("MyTday");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + laText.Length + laServer.Length + 1 + 4));
            // Every error carries number 50000, state 1 and class 16, while SQL Server gives each
            // error its own number, so SqlException.Number is always 50000 here.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)vMessage.Length);
            w.Write(laText);
            w.Write(laServer);
            w.Write((byte)0);
            w.Write(0);
            w.Write(Done(vDoneToken, 0x0002, 0));
            return lStream.ToArray();
        }

        private byte[] RunBatch(byte[] vMessage)
        {
            int lHeaders = BitConverter.ToInt32(vMessage, 0);
            string lText = Encoding.Unicode.GetString(vMessage, lHeaders, vMessage.Length - lHeaders);
            return Execute(lText, new List<SqliteParameter>(), false);
        }

        private byte[] RunProcedure(byte[] vMessage)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(vMessage), Encoding.Unicode);
            r.ReadBytes(r.ReadInt32() - 4);
            int lNameLength = r.ReadUInt16();
            if (lNameLength == 0xFFFF)
            {
                // A procedure sent by id gets an error here, while SQL Server runs the system
                // procedure with that id.
                return ErrorReply(0xFE, "Procedure id " + r.ReadUInt16() + " is not supported");
            }
            string lName = Encoding.Unicode.GetString(r.ReadBytes(lNameLength * 2));
            r.ReadUInt16();
            List<SqliteParameter> laParams = new List<SqliteParameter>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string lParamName = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                // The status flags are skipped, so output parameters are never sent back, unlike
                // SQL Server, which returns their values after the call.
                r.ReadByte();
                laParams.Add(new SqliteParameter(lParamName, ReadValue(r) ?? DBNull.Value));
            }
            string lBody;
            if (!cProcedures.TryGetValue(lName, out lBody))
            {
                return ErrorReply(0xFE, "Could not find stored procedure '" + lName + "'.");
            }
            return Execute(lBody, laParams, true);
        }

        /// <summary>Reads TYPE_INFO and the value of an RPC parameter; null for NULL.</summary>
        private static object ReadValue(BinaryReader r)
        {
            byte lType = r.ReadByte();
            switch (lType)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                {
                    r.ReadByte();
                    switch (r.ReadByte())
                    {
                        case 0: return null;
                        case 1: return (long)r.ReadByte();
                        case 2: return (long)r.ReadInt16();
                        case 4: return (long)r.ReadInt32();
                        default: return r.ReadInt64();
                    }
                }
                case 0x6D: // FLTN
                {
                    r.ReadByte();
                    switch (r.ReadByte())
                    {
                        case 0: return null;
                        case 4: return (double)r.ReadSingle();
                        default: return r.ReadDouble();
                    }
                }
                case 0x6F: // DATETIMN
                {
                    r.ReadByte();
                    DateTime lDate = new DateTime(1900, 1, 1);
                    switch (r.ReadByte())
                    {
                        case 0: return null;
                        case 4: lDate = lDate.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16()); break;
                        default: lDate = lDate.AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3); break;
                    }
                    // A datetime parameter reaches SQLite as text in the form yyyy-MM-dd HH:mm:ss,
                    // not as a date value.
                    return lDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                {
                    r.ReadByte();
                    r.ReadByte();
                    int lScale = r.ReadByte();
                    int lLength = r.ReadByte();
                    if (lLength == 0) return null;
                    bool lPositive = r.ReadByte() == 1;
                    BigInteger lValue = new BigInteger(r.ReadBytes(lLength - 1), true);
                    // A decimal or numeric parameter becomes a double, so digits beyond double
                    // precision are lost, while SQL Server keeps the exact value.
                    double lNumber = (double)lValue / Math.Pow(10, lScale);
                    return lPositive ? lNumber : -lNumber;
                }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                {
                    int lMax = r.ReadUInt16();
                    r.ReadBytes(5);
                    Encoding lEncoding = lType == 0xE7 || lType == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                    if (lMax != 0xFFFF)
                    {
                        int lLength = r.ReadUInt16();
                        return lLength == 0xFFFF ? null : lEncoding.GetString(r.ReadBytes(lLength));
                    }
                    if (r.ReadUInt64() == ulong.MaxValue) return null;
                    MemoryStream lText = new MemoryStream();
                    for (int lChunk = r.ReadInt32(); lChunk != 0; lChunk = r.ReadInt32())
                    {
                        lText.Write(r.ReadBytes(lChunk), 0, lChunk);
                    }
                    return lEncoding.GetString(lText.ToArray());
                }
                default:
                    throw new NotSupportedException("Parameter type 0x" + lType.ToString("X2") + " is not supported");
            }
        }

        /// <summary>Runs SQL on SQLite; the reply holds its first result set, then DONEPROC (procedure) or DONE (batch).</summary>
        private byte[] Execute(string vSql, List<SqliteParameter> vParams, bool vProcedure)
        {
            byte lDoneToken = (byte)(vProcedure ? 0xFE : 0xFD);
            List<string> laNames = null;
            List<object[]> laRows = new List<object[]>();
            long lChanges;
            try
            {
                lock (cDatabase)
                {
                    using (SqliteCommand lCommand = new SqliteCommand(vSql, cDatabase))
                    {
                        lCommand.Parameters.AddRange(vParams);
                        using (SqliteDataReader lReader = lCommand.ExecuteReader())
                        {
                            do
                            {
                                // Only the first result set with columns is kept and later ones
                                // are skipped, while SQL Server returns every result set, so
                                // NextResult on the client finds no more here.
                                if (laNames != null || lReader.FieldCount == 0) continue;
                                laNames = new List<string>();
                                for (int i = 0; i < lReader.FieldCount; i++) laNames.Add(lReader.GetName(i));
                                while (lReader.Read())
                                {
                                    object[] laRow = new object[lReader.FieldCount];
                                    lReader.GetValues(laRow);
                                    laRows.Add(laRow);
                                }
                            } while (lReader.NextResult());
                            lChanges = Math.Max(lReader.RecordsAffected, 0);
                        }
                    }
                }
            }
            catch (Exception lx) when (lx is SqliteException || lx is InvalidOperationException)
            {
                return ErrorReply(lDoneToken, lx.Message);
            }

            MemoryStream lStream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(lStream);
            if (laNames != null)
            {
                WriteResultSet(w, laNames, laRows);
                lChanges = laRows.Count;
                if (vProcedure) w.Write(Done(0xFF, 0x0011, laRows.Count));
            }
            if (vProcedure)
            {
                w.Write((byte)0x79);
                // The return status is always 0, whatever the body does, while SQL Server sends
                // the procedure's RETURN value.
                w.Write(0);
            }
            w.Write(Done(lDoneToken, 0x0010, lChanges));
            return lStream.ToArray();
        }

        /// <summary>COLMETADATA and ROWs: a column of integers is bigint, of numbers float, anything else nvarchar.</summary>
        private static void WriteResultSet(BinaryWriter w, List<string> vNames, List<object[]> vRows)
        {
            byte[] laTypes = new byte[vNames.Count];
            for (int i = 0; i < vNames.Count; i++)
            {
                byte lType = 0;
                foreach (object[] laRow in vRows)
                {
                    object lValue = laRow[i];
                    if (lValue is DBNull) continue;
                    // Column types come from the values rather than a declared schema, unlike SQL
                    // Server. For values 1 and then 2.5, the long sets bigint and the double then
                    // widens it to float. Any text value makes the column nvarchar, and a column
                    // with only nulls is nvarchar too.
                    byte lValueType = lValue is long ? (byte)0x26 : lValue is double ? (byte)0x6D : (byte)0xE7;
                    if (lType == 0 || lValueType == 0xE7 || (lType == 0x26 && lValueType == 0x6D)) lType = lValueType;
                }
                laTypes[i] = lType == 0 ? (byte)0xE7 : lType;
            }

            w.Write((byte)0x81);
            w.Write((ushort)vNames.Count);
            for (int i = 0; i < vNames.Count; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(laTypes[i]);
                if (laTypes[i] == 0xE7)
                {
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                else
                {
                    w.Write((byte)8);
                }
                w.Write(VarChar(vNames[i]));
            }

            foreach (object[] laRow in vRows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < laRow.Length; i++)
                {
                    object lValue = laRow[i];
                    if (laTypes[i] == 0xE7)
                    {
                        if (lValue is DBNull)
                        {
                            w.Write((ushort)0xFFFF);
                            continue;
                        }
                        byte[] laText = Encoding.Unicode.GetBytes(Convert.ToString(lValue, CultureInfo.InvariantCulture));
                        w.Write((ushort)laText.Length);
                        w.Write(laText);
                    }
                    else if (lValue is DBNull)
                    {
                        w.Write((byte)0);
                    }
                    else
                    {
                        w.Write((byte)8);
                        if (laTypes[i] == 0x26) w.Write(Convert.ToInt64(lValue));
                        else w.Write(Convert.ToDouble(lValue));
                    }
                }
            }
        }
    }

    internal static class ByteArrayExtensions
    {
        public static byte[] Concat(this byte[] vFirst, byte[] vSecond)
        {
            byte[] laAll = new byte[vFirst.Length + vSecond.Length];
            vFirst.CopyTo(laAll, 0);
            vSecond.CopyTo(laAll, vFirst.Length);
            return laAll;
        }
    }
}
