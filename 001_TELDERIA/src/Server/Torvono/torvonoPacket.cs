// Replacement of the missing Torvono packet and stream classes (framing chosen here, see the comment below).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// Reads and writes the Torvono primitives. The tree fixes: UL is 32 bits, UIDL is 64 bits
        /// (two ULs, low word first), LPS* strings and buffers carry a UL length prefix and an
        /// empty one is just UL 0. Chosen here, where the tree is silent: everything is
        /// little-endian; the length prefix counts bytes; LPSA is UTF-8 (the tree puts only
        /// ASCII-class text in it), LPSW is UTF-16LE, LPSU is UTF-8; CLPSW is a UL count followed
        /// by that many LPSW.
        /// </summary>
        public class torvonoStream
        {
            protected MemoryStream data;

            public torvonoStream()
            {
                data = new MemoryStream();
            }

            public torvonoStream(byte[] buffer)
            {
                data = new MemoryStream(buffer ?? new byte[0], false);
            }

            public byte[] ToArray()
            {
                return data.ToArray();
            }

            /// <summary>
            /// The bytes written so far (not MemoryStream's whole internal buffer).
            /// </summary>
            public byte[] GetBuffer()
            {
                return data.ToArray();
            }

            public int RestBufSize()
            {
                return (int)(data.Length - data.Position);
            }

            byte[] ReadBytes(uint count)
            {
                if (count > RestBufSize())
                    throw new EndOfStreamException();
                byte[] bytes = new byte[count];
                data.Read(bytes, 0, (int)count);
                return bytes;
            }

            public uint ReadUL()
            {
                byte[] b = ReadBytes(4);
                return (uint)(b[0] | b[1] << 8 | b[2] << 16 | b[3] << 24);
            }

            public ulong ReadUIDL()
            {
                uint low = ReadUL();
                return (ulong)ReadUL() << 32 | low;
            }

            public byte[] ReadLPSBuf()
            {
                return ReadBytes(ReadUL());
            }

            public string ReadLPSA()
            {
                return Encoding.UTF8.GetString(ReadLPSBuf());
            }

            public string ReadLPSW()
            {
                return Encoding.Unicode.GetString(ReadLPSBuf());
            }

            public string ReadLPSU()
            {
                return Encoding.UTF8.GetString(ReadLPSBuf());
            }

            public string[] ReadCLPSW()
            {
                uint count = ReadUL();
                if (count > RestBufSize() / 4)
                    throw new EndOfStreamException();
                string[] items = new string[count];
                for (int i = 0; i < count; i++)
                    items[i] = ReadLPSW();
                return items;
            }

            public void WriteUL(uint value)
            {
                data.Write(new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) }, 0, 4);
            }

            public void WriteLPSBuf(byte[] buffer)
            {
                buffer = buffer ?? new byte[0];
                WriteUL((uint)buffer.Length);
                data.Write(buffer, 0, buffer.Length);
            }

            public void WriteLPSA(string text)
            {
                WriteLPSBuf(Encoding.UTF8.GetBytes(text ?? ""));
            }

            public void WriteLPSW(string text)
            {
                WriteLPSBuf(Encoding.Unicode.GetBytes(text ?? ""));
            }

            public void WriteLPSU(string text)
            {
                WriteLPSBuf(Encoding.UTF8.GetBytes(text ?? ""));
            }

            public void WriteCLPSW(string[] items)
            {
                WriteUL((uint)items.Length);
                foreach (string item in items)
                    WriteLPSW(item);
            }
        }

        /// <summary>
        /// One packet: a 12-byte header "UL seq | UL command | UL body length" (little-endian, as
        /// the primitives) and the body. The client numbers the packets it sends from 1; a reply
        /// carries the seq of its request, and packets the server sends on its own carry 0.
        /// </summary>
        public class torvonoPacket : torvonoStream
        {
            public const int HeadSize = 12;

            /// <summary>
            /// Bodies longer than this are taken as a broken stream.
            /// </summary>
            public const int MaxBodySize = 1 << 20;

            public TorvonoPacketType avt;

            public uint seq;

            public torvonoPacket(TorvonoPacketType type)
            {
                avt = type;
            }

            /// <summary>
            /// The same packet for a subclass to parse; reading starts at the body's beginning.
            /// </summary>
            public torvonoPacket(torvonoPacket packet)
                : base(packet.GetPacketBody())
            {
                avt = packet.avt;
                seq = packet.seq;
            }

            /// <summary>
            /// Takes the first whole packet off the front of the received bytes; the buffer is
            /// replaced by the rest (positioned at its end, for further appends). While no whole
            /// packet has arrived the buffer is left as it is and avt stays 0. A header announcing
            /// a body over MaxBodySize throws InvalidDataException.
            /// </summary>
            public torvonoPacket(ref MemoryStream buffer)
            {
                byte[] received = buffer.ToArray();
                if (received.Length < HeadSize)
                    return;
                uint length = UL(received, 8);
                if (length > MaxBodySize)
                    throw new InvalidDataException();
                if (received.Length < HeadSize + length)
                    return;
                seq = UL(received, 0);
                avt = (TorvonoPacketType)UL(received, 4);
                data = new MemoryStream(received, HeadSize, (int)length, false);
                int used = HeadSize + (int)length;
                buffer.Dispose();
                buffer = new MemoryStream();
                buffer.Write(received, used, received.Length - used);
            }

            static uint UL(byte[] b, int at)
            {
                return (uint)(b[at] | b[at + 1] << 8 | b[at + 2] << 16 | b[at + 3] << 24);
            }

            public byte[] GetPacketHead()
            {
                torvonoStream head = new torvonoStream();
                head.WriteUL(seq);
                head.WriteUL((uint)avt);
                head.WriteUL((uint)data.Length);
                return head.ToArray();
            }

            public byte[] GetPacketBody()
            {
                return data.ToArray();
            }
        }

        /// <summary>
        /// LOGIN3: "LPSA login | LPSA password | UL status | LPSA status_uri | LPSW status_title |
        /// LPSW status_desc | UL features | LPSA client | LPSA language", then the statistics
        /// entries, counted: "UL count | count x (UL id | UL type | value)", the value being an
        /// LPSA, an LPSW, a UL (DW) or a nested counted list of entries (STATISTIC_PACKET).
        /// </summary>
        public class torvonoPacketLogin3 : torvonoPacket
        {
            public class StatisticsEntry
            {
                public TORVONO_STATISTICS_ID EntryID;
                public TORVONO_STATISTICS_TYPE EntryType;
                public object Data;
            }

            readonly List<StatisticsEntry> entries = new List<StatisticsEntry>();

            public torvonoPacketLogin3(string login, string password, uint status, string statusUri, string statusTitle, string statusDesc, uint features, string client, string language)
                : base(TorvonoPacketType.TORVONO_CS_LOGIN3)
            {
                WriteLPSA(login);
                WriteLPSA(password);
                WriteUL(status);
                WriteLPSA(statusUri);
                WriteLPSW(statusTitle);
                WriteLPSW(statusDesc);
                WriteUL(features);
                WriteLPSA(client);
                WriteLPSA(language);
            }

            public void AddStatisticsEntry(StatisticsEntry entry)
            {
                entries.Add(entry);
            }

            /// <summary>
            /// Closes the body with the entries added so far; call once, before sending.
            /// </summary>
            public void WriteStatistics()
            {
                WriteEntries(this, entries);
            }

            static void WriteEntries(torvonoStream stream, List<StatisticsEntry> list)
            {
                stream.WriteUL((uint)list.Count);
                foreach (StatisticsEntry entry in list)
                {
                    stream.WriteUL((uint)entry.EntryID);
                    stream.WriteUL((uint)entry.EntryType);
                    switch (entry.EntryType)
                    {
                        case TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_DW:
                            stream.WriteUL(Convert.ToUInt32(entry.Data));
                            break;
                        case TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_LPSW:
                            stream.WriteLPSW(Convert.ToString(entry.Data));
                            break;
                        case TORVONO_STATISTICS_TYPE.TORVONO_STAT_TYPE_STATISTIC_PACKET:
                            WriteEntries(stream, (entry.Data as List<StatisticsEntry>) ?? new List<StatisticsEntry>());
                            break;
                        default:
                            stream.WriteLPSA(Convert.ToString(entry.Data));
                            break;
                    }
                }
            }
        }
    }
}
