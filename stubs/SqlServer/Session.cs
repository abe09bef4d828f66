// A stand-in for SQL Server with the budget database, which can't be had here.
// Session.cs: one client connection: PRELOGIN, LOGIN7, SQL batches, RPC requests, ATTENTION.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
    public class Session
    {
        const int PktBatch = 1, PktRpc = 3, PktAttention = 6, PktLogin7 = 0x10, PktPrelogin = 0x12;

        Stream m_stream;
        TdsWriter m_out = new TdsWriter();
        Engine m_engine;

        public Session(TcpClient client)
        {
            m_stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                TdsReader msg;
                while ((msg = TdsReader.ReadMessage(m_stream)) != null)
                {
                    if (!Handle(msg))
                    {
                        break;
                    }
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                Console.Error.WriteLine("session ended: " + e);
            }
            catch (IOException)
            {
            }
            finally
            {
                if (m_engine != null)
                {
                    m_engine.Dispose();
                }
                m_stream.Dispose();
            }
        }

        bool Handle(TdsReader msg)
        {
            if (msg.Type == PktPrelogin)
            {
                Prelogin();
                return true;
            }
            if (msg.Type == PktLogin7)
            {
                return Login(msg);
            }
            if (m_engine == null)
            {
                return false;
            }
            if (msg.Type == PktAttention)
            {
                m_out.Done(0xFD, 0x20, 0);
                m_out.Send(m_stream, true);
                return true;
            }
            if ((msg.Status & 0x18) != 0)
            {
                // RESETCONNECTION from a pooled connection: a fresh session, temp tables dropped.
                m_engine.Reset();
                m_out.EnvChangeBytes(18, new byte[0]);
            }
            m_engine.Out = m_out;
            try
            {
                if (msg.Type == PktBatch)
                {
                    msg.SkipAllHeaders();
                    m_engine.RunBatch(msg.Ucs2((msg.Data.Length - msg.Pos) / 2), false);
                }
                else if (msg.Type == PktRpc)
                {
                    Rpc(msg);
                }
                else
                {
                    throw new SqlError(8009, "The request type " + msg.Type + " is not supported here.");
                }
            }
            catch (Exception ex)
            {
                SqlError e = ex as SqlError ?? new SqlError(ex is FormatException || ex is InvalidCastException ? 245 : 50000, ex.Message);
                m_out.Error(0xAA, e.Number, 1, e.Class, e.Message, null);
                m_out.Done(msg.Type == PktRpc ? 0xFE : 0xFD, 2, 0);
            }
            if (!m_out.HasDone)
            {
                m_out.Done(0xFD, 0, 0);
            }
            m_out.Send(m_stream, true);
            return true;
        }

        /// <summary>
        /// The PRELOGIN reply is fixed and ignores the client's options. Encryption is always
        /// declared as not supported, whereas SQL Server answers the client's encryption request
        /// and can negotiate TLS.
        /// </summary>
        void Prelogin()
        {
            // Options: VERSION, ENCRYPTION (NOT_SUP), INSTOPT, MARS; then the terminator.
            byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] ids = { 0, 1, 2, 4 };
            int offset = ids.Length * 5 + 1;
            var body = new MemoryStream();
            for (int i = 0; i < ids.Length; i++)
            {
                body.Write(new byte[] { ids[i], (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length }, 0, 5);
                offset += data[i].Length;
            }
            body.WriteByte(0xFF);
            foreach (byte[] d in data)
            {
                body.Write(d, 0, d.Length);
            }
            m_out.Bytes(body.ToArray());
            m_out.Send(m_stream, true);
        }

        static string Field(TdsReader r, int at)
        {
            int off = BitConverter.ToUInt16(r.Data, at);
            int len = BitConverter.ToUInt16(r.Data, at + 2);
            return Encoding.Unicode.GetString(r.Data, off, len * 2);
        }

        bool Login(TdsReader r)
        {
            int packetSize = BitConverter.ToInt32(r.Data, 8);
            string user = Field(r, 40);
            int pwOff = BitConverter.ToUInt16(r.Data, 44);
            byte[] pw = new byte[BitConverter.ToUInt16(r.Data, 46) * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = r.Data[pwOff + i] ^ 0xA5;
                pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = Field(r, 68);
            // An empty database name falls back to budget, whereas SQL Server would open the
            // login's default database. Any other name than budget fails with 4060.
            if (database.Length == 0)
            {
                database = "budget";
            }
            if (!Db.CheckLogin(user, password))
            {
                m_out.Error(0xAA, 18456, 1, 14, "Login failed for user '" + user + "'.", null);
                m_out.Done(0xFD, 2, 0);
                m_out.Send(m_stream, true);
                return false;
            }
            if (!database.Equals("budget", StringComparison.OrdinalIgnoreCase))
            {
                m_out.Error(0xAA, 4060, 1, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", null);
                m_out.Done(0xFD, 2, 0);
                m_out.Send(m_stream, true);
                return false;
            }
            m_engine = new Engine(user);
            m_out.EnvChange(1, database, "master");
            m_out.EnvChangeBytes(7, TdsType.DefaultCollation);
            const string prog = "Microsoft SQL Server";
            m_out.Byte(0xAD);
            m_out.UShort(1 + 4 + 1 + 2 * prog.Length + 4);
            m_out.Byte(1);
            m_out.Bytes(new byte[] { 0x74, 0, 0, 4 });
            m_out.BVarChar(prog);
            m_out.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            if (packetSize >= 512 && packetSize <= 32767)
            {
                m_out.EnvChange(4, packetSize.ToString(), "4096");
            }
            m_out.Done(0xFD, 0, 0);
            m_out.Send(m_stream, true);
            if (packetSize >= 512 && packetSize <= 32767)
            {
                m_out.PacketSize = packetSize;
            }
            return true;
        }

        /// <summary>An RPC request: a procedure by name, or sp_executesql (procedure id 10).</summary>
        void Rpc(TdsReader r)
        {
            r.SkipAllHeaders();
            int nameLen = r.UShort();
            string name;
            if (nameLen == 0xFFFF)
            {
                int id = r.UShort();
                // Only procedure id 10 is accepted here. SQL Server also accepts the other
                // well-known TDS procedure ids, such as sp_prepare and sp_execute, which fail in
                // this stub with 2812.
                if (id != 10)
                {
                    throw new SqlError(2812, "Could not find stored procedure with id " + id + ".");
                }
                name = "sp_executesql";
            }
            else
            {
                name = r.Ucs2(nameLen);
            }
            r.UShort();
            var args = new List<Arg>();
            while (!r.AtEnd && r.Data[r.Pos] != 0xFF && r.Data[r.Pos] != 0x80)
            {
                var a = new Arg { Name = r.BVarChar() };
                int status = r.Byte();
                a.Type = r.TypeInfo();
                a.Value = r.Value(a.Type);
                a.Output = (status & 1) != 0;
                a.IsDefault = (status & 2) != 0;
                args.Add(a);
            }
            int ret = name == "sp_executesql" ? m_engine.ExecuteSql(args) : m_engine.RunProc(name, args);
            m_out.Byte(0x79);
            m_out.Int(ret);
            for (int i = 0; i < args.Count; i++)
            {
                Arg a = args[i];
                if (!a.Output)
                {
                    continue;
                }
                m_out.Byte(0xAC);
                m_out.UShort(i);
                m_out.BVarChar(a.Name);
                m_out.Byte(1);
                m_out.Int(0);
                m_out.UShort(0x09);
                m_out.TypeInfo(a.Type);
                m_out.Value(a.Type, a.Value);
            }
            m_out.Done(0xFE, 0, 0);
        }
    }

    /// <summary>An argument of a procedure call: from RPC (typed) or from an EXEC statement.</summary>
    public class Arg
    {
        public string Name;
        public object Value;
        public bool Output;
        public bool IsDefault;
        public TdsType Type;
        public string OutVariable;
    }
}
