// A stand-in for SQL Server with the budget database, which can't be had here.
// Tds.cs: TDS packets, tokens and the encoding of typed values (only the types the project uses).
using System;
using System.IO;
using System.Numerics;
using System.Text;
using System.Globalization;

namespace SqlServerStub
{
    /// <summary>The TYPE_INFO of a column or parameter.</summary>
    public class TdsType
    {
        public byte Type;
        public int MaxLen;
        public byte Prec;
        public byte Scale;
        public byte[] Collation;

        public const byte INTN = 0x26, BITN = 0x68, FLTN = 0x6D, MONEYN = 0x6E, DATETIMN = 0x6F, GUID = 0x24,
            DECIMALN = 0x6A, NUMERICN = 0x6C, DATEN = 0x28, BIGVARBIN = 0xA5, BIGBINARY = 0xAD, BIGVARCHAR = 0xA7,
            BIGCHAR = 0xAF, NVARCHAR = 0xE7, NCHAR = 0xEF, TEXT = 0x23, NTEXT = 0x63, IMAGE = 0x22;

        // Cyrillic_General_CI_AS: varchar values travel in windows-1251.
        public static readonly byte[] DefaultCollation = { 0x19, 0x04, 0xD0, 0x00, 0x00 };

        public static TdsType Of(byte type, int maxLen)
        {
            bool chars = type == NVARCHAR || type == NCHAR || type == BIGVARCHAR || type == BIGCHAR;
            return new TdsType { Type = type, MaxLen = maxLen, Collation = chars ? DefaultCollation : null };
        }

        public bool IsUShortLen => Type == BIGVARBIN || Type == BIGBINARY || Type == BIGVARCHAR || Type == BIGCHAR || Type == NVARCHAR || Type == NCHAR;
        public bool IsLongLen => Type == TEXT || Type == NTEXT || Type == IMAGE;
        public bool IsPlp => IsUShortLen && MaxLen == 0xFFFF;
        public bool IsUnicode => Type == NVARCHAR || Type == NCHAR || Type == NTEXT;
        public bool IsChars => IsUnicode || Type == BIGVARCHAR || Type == BIGCHAR || Type == TEXT;
    }

    /// <summary>Reads a message (one or more packets) and the fields in it.</summary>
    public class TdsReader
    {
        public static readonly Encoding Ansi;
        static readonly DateTime m_base = new DateTime(1900, 1, 1);

        static TdsReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1251);
        }

        public byte[] Data;
        public int Pos;
        public byte Type;
        public byte Status;

        public static TdsReader ReadMessage(Stream s)
        {
            var ms = new MemoryStream();
            var r = new TdsReader();
            byte[] head = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadFull(s, head, 8))
                {
                    return null;
                }
                if (first)
                {
                    r.Type = head[0];
                    r.Status = head[1];
                    first = false;
                }
                int len = (head[2] << 8) | head[3];
                byte[] body = new byte[len - 8];
                if (!ReadFull(s, body, body.Length))
                {
                    return null;
                }
                ms.Write(body, 0, body.Length);
                if ((head[1] & 1) != 0)
                {
                    break;
                }
            }
            r.Data = ms.ToArray();
            return r;
        }

        static bool ReadFull(Stream s, byte[] b, int n)
        {
            int got = 0;
            while (got < n)
            {
                int k = s.Read(b, got, n - got);
                if (k <= 0)
                {
                    return false;
                }
                got += k;
            }
            return true;
        }

        public bool AtEnd => Pos >= Data.Length;
        public byte Byte() => Data[Pos++];
        public int UShort() => BitConverter.ToUInt16(Bytes(2), 0);
        public int Int() => BitConverter.ToInt32(Bytes(4), 0);
        public long Long() => BitConverter.ToInt64(Bytes(8), 0);
        public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => Ucs2(Byte());

        public byte[] Bytes(int n)
        {
            byte[] b = new byte[n];
            Array.Copy(Data, Pos, b, 0, n);
            Pos += n;
            return b;
        }

        /// <summary>Skips the ALL_HEADERS block of a batch or RPC request.</summary>
        public void SkipAllHeaders()
        {
            int total = BitConverter.ToInt32(Data, Pos);
            if (total >= 4 && total <= Data.Length - Pos)
            {
                Pos += total;
            }
        }

        public TdsType TypeInfo()
        {
            var t = new TdsType { Type = Byte() };
            switch (t.Type)
            {
                case TdsType.INTN: case TdsType.BITN: case TdsType.FLTN: case TdsType.MONEYN:
                case TdsType.DATETIMN: case TdsType.GUID:
                    t.MaxLen = Byte();
                    break;
                case TdsType.DECIMALN: case TdsType.NUMERICN:
                    t.MaxLen = Byte();
                    t.Prec = Byte();
                    t.Scale = Byte();
                    break;
                case TdsType.DATEN:
                    break;
                default:
                    if (t.IsUShortLen)
                    {
                        t.MaxLen = UShort();
                    }
                    else if (t.IsLongLen)
                    {
                        t.MaxLen = Int();
                    }
                    else
                    {
                        // Types such as datetime2, time, xml or sql_variant fail here with 8016,
                        // though SQL Server accepts them in RPC parameters.
                        throw new SqlError(8016, "The incoming TDS RPC protocol stream is incorrect. Type 0x" + t.Type.ToString("X2") + " is not supported here.");
                    }
                    if (t.IsChars)
                    {
                        t.Collation = Bytes(5);
                    }
                    break;
            }
            return t;
        }

        /// <summary>Reads a value of type t as long, double, string or byte[] (null for NULL).</summary>
        public object Value(TdsType t)
        {
            byte[] b;
            if (t.IsPlp)
            {
                if ((ulong)Long() == ulong.MaxValue)
                {
                    return null;
                }
                var ms = new MemoryStream();
                for (int n = Int(); n != 0; n = Int())
                {
                    ms.Write(Data, Pos, n);
                    Pos += n;
                }
                b = ms.ToArray();
            }
            else
            {
                int n = t.IsUShortLen ? UShort() : t.IsLongLen ? Int() : Byte();
                if ((t.IsUShortLen && n == 0xFFFF) || (t.IsLongLen && n == -1) || (!t.IsUShortLen && !t.IsLongLen && n == 0))
                {
                    return null;
                }
                b = Bytes(n);
            }
            switch (t.Type)
            {
                case TdsType.INTN:
                    return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                case TdsType.BITN:
                    return (long)(b[0] != 0 ? 1 : 0);
                case TdsType.FLTN:
                    return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case TdsType.MONEYN:
                    return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000.0 : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000.0;
                case TdsType.DECIMALN: case TdsType.NUMERICN:
                    byte[] mag = new byte[b.Length];
                    Array.Copy(b, 1, mag, 0, b.Length - 1);
                    // Decimal and numeric values pass through double here, so digits beyond about
                    // 15 significant ones are lost, unlike SQL Server, which keeps them exact.
                    double d = (double)new BigInteger(mag) / Math.Pow(10, t.Scale);
                    return b[0] == 1 ? d : -d;
                case TdsType.DATETIMN:
                    DateTime dt = b.Length == 4
                        ? m_base.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                        : m_base.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                    return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case TdsType.DATEN:
                    return new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TdsType.GUID:
                    return new Guid(b).ToString().ToUpperInvariant();
            }
            if (t.IsChars)
            {
                // Varchar values are always decoded as windows-1251, whatever collation came with
                // the parameter, whereas SQL Server uses the code page of that collation.
                return (t.IsUnicode ? Encoding.Unicode : Ansi).GetString(b);
            }
            return b;
        }
    }

    /// <summary>Builds a response message of tokens and sends it in packets.</summary>
    public class TdsWriter
    {
        MemoryStream m_buf = new MemoryStream();
        int m_lastDone = -1;
        byte m_packetId;
        public int PacketSize = 4096;

        public bool HasDone => m_lastDone >= 0;
        public void Byte(int v) => m_buf.WriteByte((byte)v);
        public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void Bytes(byte[] b) => m_buf.Write(b, 0, b.Length);

        public void BVarChar(string s)
        {
            Byte((s ?? "").Length);
            Bytes(Encoding.Unicode.GetBytes(s ?? ""));
        }

        public void UsVarChar(string s)
        {
            UShort((s ?? "").Length);
            Bytes(Encoding.Unicode.GetBytes(s ?? ""));
        }

        /// <summary>A DONE, DONEPROC or DONEINPROC token; curCmd 0xC1 is SELECT, 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE.</summary>
        public void Done(int token, int status, long count, int curCmd = 0xC1)
        {
            m_lastDone = (int)m_buf.Length;
            Byte(token);
            UShort(status | 1);
            UShort(curCmd);
            Long(count);
        }

        public void Error(int token, int number, int state, int cls, string msg, string proc)
        {
            var body = new MemoryStream();
            var sub = new TdsWriter { m_buf = body };
            sub.Int(number);
            sub.Byte(state);
            sub.Byte(cls);
            sub.UsVarChar(msg);
            sub.BVarChar("BUDGETSQL");
            sub.BVarChar(proc ?? "");
            // The line number is always 1, unlike SQL Server, which reports the line of the batch
            // or procedure where the error arose.
            sub.Int(1);
            Byte(token);
            UShort((int)body.Length);
            Bytes(body.ToArray());
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            int len = 3 + 2 * (newValue.Length + oldValue.Length);
            Byte(0xE3);
            UShort(len);
            Byte(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void EnvChangeBytes(int type, byte[] newValue)
        {
            Byte(0xE3);
            UShort(3 + newValue.Length);
            Byte(type);
            Byte(newValue.Length);
            Bytes(newValue);
            Byte(0);
        }

        public void TypeInfo(TdsType t)
        {
            Byte(t.Type);
            switch (t.Type)
            {
                case TdsType.DECIMALN: case TdsType.NUMERICN:
                    Byte(t.MaxLen);
                    Byte(t.Prec);
                    Byte(t.Scale);
                    return;
                case TdsType.DATEN:
                    return;
            }
            if (t.IsUShortLen)
            {
                UShort(t.MaxLen);
            }
            else if (t.IsLongLen)
            {
                Int(t.MaxLen);
            }
            else
            {
                Byte(t.MaxLen);
            }
            if (t.IsChars)
            {
                Bytes(t.Collation ?? TdsType.DefaultCollation);
            }
        }

        /// <summary>Writes v (a SQLite value: long, double, string, byte[] or null) as type t.</summary>
        public void Value(TdsType t, object v)
        {
            if (v == null || v is DBNull)
            {
                if (t.IsPlp)
                {
                    Long(-1);
                }
                else if (t.IsUShortLen)
                {
                    UShort(0xFFFF);
                }
                else if (t.IsLongLen)
                {
                    Int(-1);
                }
                else
                {
                    Byte(0);
                }
                return;
            }
            var inv = CultureInfo.InvariantCulture;
            switch (t.Type)
            {
                case TdsType.INTN:
                    long l = Convert.ToInt64(v, inv);
                    Byte(t.MaxLen);
                    Bytes(t.MaxLen == 1 ? new[] { (byte)l } : t.MaxLen == 2 ? BitConverter.GetBytes((short)l) : t.MaxLen == 4 ? BitConverter.GetBytes((int)l) : BitConverter.GetBytes(l));
                    return;
                case TdsType.BITN:
                    Byte(1);
                    Byte(Convert.ToInt64(v, inv) != 0 ? 1 : 0);
                    return;
                case TdsType.FLTN:
                    double d = Convert.ToDouble(v, inv);
                    Byte(t.MaxLen);
                    Bytes(t.MaxLen == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
                    return;
                case TdsType.MONEYN:
                    long m = (long)Math.Round(Convert.ToDecimal(v, inv) * 10000m);
                    Byte(t.MaxLen);
                    if (t.MaxLen == 8)
                    {
                        Int((int)(m >> 32));
                    }
                    Int((int)m);
                    return;
                case TdsType.DECIMALN: case TdsType.NUMERICN:
                    decimal dec = Convert.ToDecimal(v, inv);
                    var mag = new BigInteger(Math.Round(Math.Abs(dec) * (decimal)Math.Pow(10, t.Scale))).ToByteArray();
                    byte[] fixedMag = new byte[t.MaxLen - 1];
                    Array.Copy(mag, fixedMag, Math.Min(mag.Length, fixedMag.Length));
                    Byte(t.MaxLen);
                    Byte(dec < 0 ? 0 : 1);
                    Bytes(fixedMag);
                    return;
                case TdsType.DATETIMN:
                    DateTime dt = v is string s ? DateTime.Parse(s, inv) : new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, inv));
                    // Always sends an 8-byte datetime, even when the type's MaxLen is 4, whereas
                    // SQL Server sends a 4-byte smalldatetime value for such a type.
                    Byte(8);
                    Int((dt.Date - new DateTime(1900, 1, 1)).Days);
                    Int((int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3));
                    return;
                case TdsType.DATEN:
                    Byte(3);
                    int days = (DateTime.Parse(Convert.ToString(v, inv), inv).Date - new DateTime(1, 1, 1)).Days;
                    Bytes(new[] { (byte)days, (byte)(days >> 8), (byte)(days >> 16) });
                    return;
                case TdsType.GUID:
                    Byte(16);
                    Bytes(Guid.Parse(Convert.ToString(v, inv)).ToByteArray());
                    return;
            }
            byte[] b = v as byte[];
            if (t.IsChars)
            {
                string str = v is byte[] ? Encoding.UTF8.GetString(b) : v is double dv ? dv.ToString("R", inv) : Convert.ToString(v, inv);
                b = (t.IsUnicode ? Encoding.Unicode : TdsReader.Ansi).GetBytes(str);
            }
            else if (b == null)
            {
                b = Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
            }
            if (t.IsPlp)
            {
                Long(b.Length);
                if (b.Length > 0)
                {
                    Int(b.Length);
                    Bytes(b);
                }
                Int(0);
                return;
            }
            if (t.IsUShortLen && b.Length > t.MaxLen)
            {
                Array.Resize(ref b, t.MaxLen);
            }
            if (t.IsUShortLen)
            {
                UShort(b.Length);
            }
            else
            {
                Int(b.Length);
            }
            Bytes(b);
        }

        /// <summary>Sends the message, the last DONE of it marked final.</summary>
        public void Send(Stream s, bool closeResponse)
        {
            byte[] all = m_buf.ToArray();
            if (closeResponse && m_lastDone >= 0)
            {
                all[m_lastDone + 1] &= 0xFE;
            }
            int chunk = PacketSize - 8;
            int pos = 0;
            do
            {
                int n = Math.Min(chunk, all.Length - pos);
                bool last = pos + n >= all.Length;
                int len = n + 8;
                // The SPID field of every packet header is fixed at 51, unlike SQL Server, which
                // puts the session's own id there.
                s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)(len >> 8), (byte)len, 0, 51, ++m_packetId, 0 }, 0, 8);
                s.Write(all, pos, n);
                pos += n;
            }
            while (pos < all.Length);
            s.Flush();
            m_buf.SetLength(0);
            m_lastDone = -1;
        }
    }

    /// <summary>A SQL Server-like error: number, message, class.</summary>
    public class SqlError : Exception
    {
        public int Number;
        public int Class;

        public SqlError(int number, string message, int cls = 16) : base(message)
        {
            Number = number;
            Class = cls;
        }
    }
}
