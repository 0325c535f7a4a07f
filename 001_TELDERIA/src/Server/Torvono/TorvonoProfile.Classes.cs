/*
 * Runs a file-transfer session and encodes and decodes protocol packets. On the session side, bdh
 * handles every socket completion under the bbt lock. Received bytes either go into the current
 * file's stream or into the bbp line buffer. The current state bck then decides whether a
 * handshake step is complete, and bcx is raised with the matching event. Progress depends on
 * shared state: bbq indexes the per-file arrays bcf, bce, bcc and bcd, and bbs counts bytes
 * against the total bbr. The packet classes read fields in a fixed wire order, or write a message
 * whose flag bits depend on the requested kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Media;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        private partial class bv : IDisposable
        {
            /// <summary>
            /// Event data that carries a single bx kind value.
            /// </summary>
            public class bw : EventArgs
            {
                public enum bx
                {
                    bdx,
                    bdy,
                    bdz,
                    bea
                }

                public bx bdw;

                public bw(bx kind)
                {
                    this.bdw = kind;
                }
            }
            
            /// <summary>
            /// Status event data raised through bbk. In this code, beg follows the hello, beh
            /// carries the timer's percent text, bei carries a finished file's name and bef reports
            /// a failed save. The text defaults to empty.
            /// </summary>
            public class bz : EventArgs
            {
                public enum ca
                {
                    bed,
                    bee,
                    bef,
                    beg,
                    beh,
                    bei,
                    bej
                }
            
                public ca beb;
                public string bec;
            
                public bz(ca kind, string text = "")
                {
                    this.beb = kind;
                    this.bec = text;
                }
            }
            
            /// <summary>
            /// Progress event data raised through bbl: total bytes so far, percent across all
            /// files, the current file name, and a speed in bytes per second that the callers
            /// compute.
            /// </summary>
            public class cb : EventArgs
            {
                public uint bek;
                public uint bel;
                public string bem;
                public uint ben;
            
                public cb(uint bytesDone, uint percent, string fileName, uint speed)
                {
                    this.bek = bytesDone;
                    this.bel = percent;
                    this.bem = fileName;
                    this.ben = speed;
                }
            }
            
            /// <summary>
            /// Events passed to bcx. In bdh, bfd means no event is pending and is never passed on.
            /// </summary>
            internal enum cc
            {
                beo,
                bep,
                beq,
                ber,
                bes,
                bet,
                beu,
                bev,
                bew,
                bex,
                bey,
                bez,
                bfa,
                bfb,
                bfc,
                bfd
            }

            /// <summary>
            /// States read from bck. In bdh, bfo means file bytes are arriving; bfi, bfk and bfm
            /// wait for a handshake reply; bfh, bfj, bfl, bfn and bfp turn a finished send into an
            /// event.
            /// </summary>
            internal enum cd
            {
                bfe,
                bff,
                bfg,
                bfh,
                bfi,
                bfj,
                bfk,
                bfl,
                bfm,
                bfn,
                bfo,
                bfp,
                bfq
            }

            public enum ce
            {
                bfr,
                bfs,
                bft
            }

            public enum cf
            {
                bfu,
                bfv,
                bfw,
                bfx
            }

            /// <summary>
            /// Shared completion handler for receives and sends. The bbt lock keeps the buffers,
            /// file index and state consistent when completions overlap.
            /// </summary>
            private void bdh(object sender, SocketAsyncEventArgs args)
            {
                lock (bbt)
                {
                    if (args.LastOperation == SocketAsyncOperation.Receive)
                    {
                        // A failed or zero-byte receive returns without posting another receive,
                        // which ends the receive loop for this socket.
                        if (args.SocketError != SocketError.Success || args.BytesTransferred == 0)
                        {
                            return;
                        }
                        cc nextEvent = cc.bfd;
                        // In the bfo state, raw bytes go straight to the file and skip the line
                        // buffer.
                        if (bck == cd.bfo)
                        {
                            // bdn returns true only while the current file still expects bytes.
                            // When a file completes it has already raised bez or bfa itself.
                            if (bdn(args.Buffer, args.Offset, args.BytesTransferred))
                            {
                                nextEvent = cc.bex;
                            }
                        }
                        else
                        {
                            // Appending before parsing lets a handshake line arrive split across
                            // several receives.
                            bbp.Write(args.Buffer, args.Offset, args.BytesTransferred);
                            switch (bck)
                            {
                                case cd.bfi:

                                    if (bdi())
                                    {
                                        nextEvent = cc.ber;
                                    }
                                    break;
                                case cd.bfk:

                                    if (bdl())
                                    {
                                        nextEvent = cc.bet;
                                    }
                                    break;
                                case cd.bfm:

                                    if (bdm())
                                    {
                                        nextEvent = cc.bev;
                                    }
                                    break;
                            }
                        }
                        // The next receive is always posted; a partial handshake line or any
                        // leftover bytes stay in the line buffer and wait for more data.
                        if (bbo != null)
                        {
                            try
                            {
                                // A false return means the receive finished synchronously and
                                // Completed will not fire. The pending event is raised first so
                                // the state change applies before bdg processes the new data
                                // directly.
                                if (!bbo.ReceiveAsync(args))
                                {
                                    if (nextEvent != cc.bfd)
                                    {
                                        bcx(nextEvent);
                                        // Cleared so the same event is not raised a second time
                                        // below.
                                        nextEvent = cc.bfd;
                                    }
                                    bdg(sender, args);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // On the asynchronous path, or if ReceiveAsync threw and was swallowed,
                        // the event is raised after the receive is queued.
                        if (nextEvent != cc.bfd)
                        {
                            bcx(nextEvent);
                        }
                    }
                    else
                    {
                        if (args.LastOperation == SocketAsyncOperation.Send)
                        {
                            // The current state tells which handshake send has just completed. In
                            // any other state, a send completion raises nothing.
                            switch (bck)
                            {
                                case cd.bfh:
                                    bcx(cc.beq);
                                    break;
                                case cd.bfj:
                                    bcx(cc.bes);
                                    break;
                                case cd.bfl:
                                    bcx(cc.beu);
                                    break;
                                case cd.bfn:
                                    bcx(cc.bew);
                                    break;
                                case cd.bfp:
                                    bcx(cc.bfb);
                                    break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Parses the whole line buffer as a packet and reports whether it is the proxy hello
            /// acknowledgement.
            /// </summary>
            private bool bdi()
            {
                torvonoPacket packet = new torvonoPacket(ref this.bbp);
                return packet.avt == TorvonoPacketType.TORVONO_CS_PROXY_HELLO_ACK;
            }

            /// <summary>
            /// Sends the zero-terminated hello line carrying bca.Id, raises beg, then starts the
            /// bdk timer, which fires first after 10 seconds and then every 10 seconds.
            /// </summary>
            private void bdj()
            {
                string hello = "MRA_FT_HELLO " + bca.Id;
                bdu(hello);
                if (bbk != null)
                {
                    bz args = new bz(bz.ca.beg);
                    bbk(this, args);
                }
                bbv = new Timer(new TimerCallback(bdk), null, 10000, 10000);
            }

            /// <summary>
            /// Timer callback. The bbr check prevents division by zero. The percent is computed in
            /// double and truncated: for example, bbs 2500 and bbr 10000 give 25, reported as "25%
            /// " followed by the state name.
            /// </summary>
            private void bdk(object state)
            {
                EventHandler<bz> handler = bbk;
                if (handler != null && bbr != 0)
                {
                    uint percent = (uint)(100 * (double)bbs / bbr);
                    bz args = new bz(bz.ca.beh, string.Format("{0}% {1}", percent, bck));
                    bbk(this, args);
                }
            }

            /// <summary>
            /// Takes one zero-terminated line. It accepts only exactly two space-separated tokens,
            /// "MRA_FT_HELLO" and Contact.Id. An incomplete line returns false and stays buffered;
            /// a complete line that does not match is consumed and dropped.
            /// </summary>
            private bool bdl()
            {
                string line = bds();
                if (line != null)
                {
                    string[] separators = new string[]
                    {
                        " "
                    };
                    string[] parts = line.Split(separators, StringSplitOptions.None);
                    if (parts.Length == 2 && parts[0] == "MRA_FT_HELLO" && parts[1] == Contact.Id)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Expects "MRA_FT_GET_FILE" followed by one token, whose value is not checked. On a
            /// match it rewinds the current file stream and restarts both timestamps, bbx as the
            /// start and bbw as the last activity.
            /// </summary>
            private bool bdm()
            {
                string line = bds();
                if (line != null)
                {
                    string[] separators = new string[]
                    {
                        " "
                    };
                    string[] parts = line.Split(separators, StringSplitOptions.None);

                    if (parts.Length == 2 && parts[0] == "MRA_FT_GET_FILE")
                    {
                        bcf[bbq].Position = 0L;
                        bbx = DateTime.Now;
                        bbw = DateTime.Now;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Writes one received chunk to the current file, adds it to bbs, and returns true if
            /// more bytes are expected.
            /// </summary>
            private bool bdn(byte[] buffer, int offset, int count)
            {
                double queued_time = 0;

                // A zero bbx means no start time is set yet. The first chunk only records the
                // start, so its speed is reported as 0.
                if (bbx.Ticks != 0 )
                {
                    queued_time = DateTime.Now.Subtract(bbx).TotalMilliseconds;
                }
                else
                {
                    bbx = DateTime.Now;
                }
                bbw = DateTime.Now;
                bcf[bbq].Write(buffer, offset, count);
                bbs += (uint)count;
                // The file is complete when its stream position equals the expected size in bce.
                // The whole chunk has been written to this file first.
                if (bcf[bbq].Position == bce[bbq])
                {
                    // bdp saves and closes the file. If it throws, bef is raised and bdb is
                    // called, and the index still advances.
                    try
                    {
                        bdp();
                        if (bbk != null)
                        {
                            bz doneArgs = new bz(bz.ca.bei, bcc[bbq]);
                            bbk(this, doneArgs);
                        }
                    }
                    catch
                    {
                        if (bbk != null)
                        {
                            bz errorArgs = new bz(bz.ca.bef);
                            bbk(this, errorArgs);
                        }
                        bdb();
                    }
                    // Moves to the next file. bez is raised if files remain, otherwise bfa. The
                    // false return stops bdh from also raising bex.
                    bbq += 1u;
                    if (bbq != bcf.Length)
                    {
                        bcx(cc.bez);
                    }
                    else
                    {
                        bcx(cc.bfa);
                    }
                    return false;
                }
                else
                {
                    if (bbl != null)
                    {
                        uint speed = 0u;
                        if (queued_time > 0.0)
                        {
                            // Bytes per second: current file position × 1000 ÷ elapsed ms. For
                            // example, 50000 bytes after 2000 ms give 25000.
                            speed = (uint)(bcf[bbq].Position * 1000f / queued_time);
                        }
                        // The percent is measured across all files (bbs against bbr), not just the
                        // current one.
                        cb progress = new cb(bbs, (uint)(100d * bbs / bbr), bcc[bbq], speed);
                        bbl(this, progress);
                    }
                }
                return true;
            }

            /// <summary>
            /// Creates the target file in isolated storage under
            /// ReceivedFiles\&lt;bca.Id&gt;\&lt;Contact.Id&gt;, creating the folder if it is
            /// missing. The name is taken from entry bbq.
            /// </summary>
            private Stream bdo(int fileIndex)
            {
                try
                {
                    IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                    string directory = "ReceivedFiles\\" + bca.Id + "\\" + Contact.Id;
                    if (!store.DirectoryExists(directory))
                    {
                        store.CreateDirectory(directory);
                    }
                    string path = directory + "\\" + Path.GetFileName(bcc[bbq]);
                    int counter = 0;
                    // Avoids overwriting by adding a counter. If photo.jpg exists it tries
                    // photo_0.jpg, then photo_1.jpg, and so on. The base name comes from bcc and
                    // the extension from bcd.
                    while (store.FileExists(path))
                    {
                        path = directory + "\\" + Path.GetFileNameWithoutExtension(bcc[bbq]) + "_" + counter + Path.GetExtension(bcd[bbq]);
                        counter++;
                    }
                    Stream file = store.OpenFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    return file;
                }
                catch
                {
                }
                // Any storage exception ends here, so callers receive null instead of a stream.
                return null;
            }

            /// <summary>
            /// If the extension of bcd[bbq] is exactly ".jpg" (the comparison is case-sensitive),
            /// the picture is also saved to the media library under the name bcc[bbq]. The stream
            /// is then closed in every case.
            /// </summary>
            private void bdp()
            {
                if (Path.GetExtension(bcd[bbq]) == ".jpg")
                {
                    MediaLibrary library = new MediaLibrary();
                    Stream stream = bcf[bbq];
                    // Writing left the position at the end, so it must be rewound before the
                    // library reads the stream.
                    stream.Position = 0L;
                    library.SavePicture(bcc[bbq], bcf[bbq]);
                }
                bcf[bbq].Close();
            }

            /// <summary>
            /// Sending step. When the current file has been fully read, it raises bei and moves on,
            /// raising bey if files remain or bfa if not. Otherwise it sends the next chunk.
            /// </summary>
            private void bdr()
            {
                // bbx is not reset here, so the elapsed time runs from when it was last set.
                double queued_time = DateTime.Now.Subtract(bbx).TotalMilliseconds;
                bbw = DateTime.Now;
                if (bcf[bbq].Position == bcf[bbq].Length)
                {
                    if (bbk != null)
                    {
                        bz doneArgs = new bz(bz.ca.bei, bcc[bbq]);
                        bbk(this, doneArgs);
                    }
                    bbq += 1u;
                    if (bbq < bcf.Length)
                    {
                        bcx(cc.bey);
                        return;
                    }
                    bcx(cc.bfa);
                    return;
                }
                else
                {
                    int chunkSize = (int)(bcf[bbq].Length - bcf[bbq].Position);
                    // Chunks are capped at 16386 bytes. For example, 40000 bytes remaining send
                    // 16386, then 16386, then 7228.
                    if (chunkSize > 16386)
                    {
                        chunkSize = 16386;
                    }
                    byte[] chunk = new byte[chunkSize];
                    // Read may return fewer bytes than requested, so the actual count drives both
                    // bbs and the send.
                    chunkSize = bcf[bbq].Read(chunk, 0, chunkSize);
                    bbs += (uint)chunkSize;
                    bdt(chunk, 0, chunkSize);
                    if (bbl != null)
                    {
                        uint speed = 0u;
                        if (queued_time > 0.0)
                        {
                            speed = (uint)(chunkSize * 1000f / queued_time);
                        }
                        cb progress = new cb(bbs, (uint)(100d * bbs / bbr), bcc[bbq], speed);
                        bbl(this, progress);
                    }
                }
            }

            /// <summary>
            /// Extracts one zero-terminated UTF-8 line from bbp. It returns null when the buffer is
            /// empty or has no zero byte, leaving the buffer unchanged.
            /// </summary>
            private string bds()
            {
                byte[] data = bbp.ToArray();
                while (data.Length != 0)
                {
                    int zeroIndex;
                    string line;
                    while ((zeroIndex = Array.IndexOf<byte>(data, 0)) == -1)
                    {
                        return null;
                    }
                    line = Encoding.UTF8.GetString(data, 0, zeroIndex);
                    bbp.Dispose();
                    this.bbp = new MemoryStream();
                    // Only the bytes after the terminator are kept. For a buffer holding "AB\0CD",
                    // the method returns "AB" and leaves "CD".
                    this.bbp.Write(data, zeroIndex + 1, data.Length - zeroIndex - 1);
                    return line;
                }
                return null;
            }

            /// <summary>
            /// Sends each buffer with its own event args and routes completion to bdg. If the send
            /// finishes synchronously, Completed will not fire, so bdg is called directly. The
            /// buffer is handed over as-is, so callers pass a fresh array.
            /// </summary>
            private void bdt(byte[] buffer, int offset, int count)
            {
                SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
                sendArgs.RemoteEndPoint = bbo.RemoteEndPoint;
                sendArgs.Completed += new EventHandler<SocketAsyncEventArgs>(this.bdg);
                sendArgs.SetBuffer(buffer, offset, count);
                if (!bbo.SendAsync(sendArgs))
                {
                    bdg(this, sendArgs);
                }
            }

            private void bdu(string line)
            {
                // The trailing NUL is the terminator that bds looks for on the receiving side.
                string text = line + "\0";
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                bdt(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// Sends the packet head followed by its body in one buffer. It returns false and sends
            /// nothing when there is no socket.
            /// </summary>
            private bool bdv(torvonoPacket packet)
            {
                Socket socket = this.bbo;
                if (socket != null)
                {
                    byte[] body = packet.GetPacketBody();
                    byte[] head = packet.GetPacketHead();
                    byte[] array = new byte[head.Length + body.Length];
                    head.CopyTo(array, 0);
                    body.CopyTo(array, head.Length);
                    this.bdt(array, 0, array.Length);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Parses an incoming packet in this order: a flags word, a contact id, two 32-bit id
        /// halves, Unix seconds, then two wide strings.
        /// </summary>
        private class ci : torvonoPacket
        {
            private  bool flag1;
            private  bool flag2;
            private  bool flag4;
            private  bool flag8;
            private  bool flag16;
            private  DateTime postTime;
            private  string postText;
            private  string replyTo;

            private  ulong microblogId;
            private  torvonoMicroblog microblog;
            private  torvonoContact contact;
            private  string contactId;

            public  bool fjx
            {
                get
                {
                    return this.flag1;
                }
            }

            public  bool fjy
            {
                get
                {
                    return this.flag2;
                }
            }

            public  bool fjz
            {
                get
                {
                    return this.flag4;
                }
            }

            public  bool fka
            {
                get
                {
                    return this.flag8;
                }
            }

            public  bool fkb
            {
                get
                {
                    return this.flag16;
                }
            }

            public  ulong fkc
            {
                get
                {
                    return this.microblogId;
                }
                private set
                {
                    this.microblogId = value;
                }
            }

            public  torvonoMicroblog fkd
            {
                get
                {
                    return this.microblog;
                }
                private set
                {
                    this.microblog = value;
                }
            }

            public  torvonoContact Contact
            {
                get
                {
                    return this.contact;
                }
                private set
                {
                    this.contact = value;
                }
            }

            public  string fke
            {
                get
                {
                    return this.contactId;
                }
                private set
                {
                    this.contactId = value;
                }
            }

            public ci(torvonoPacket packet, TorvonoProfile profile)
                : base(packet)
            {
                uint flags = ReadUL();
                // Bits 1, 2, 4, 8 and 16 of the flags word are exposed through fjx, fjy, fjz, fka
                // and fkb.
                flag1 = ((flags & 1u) != 0u);
                flag2 = ((flags & 2u) != 0u);
                flag4 = ((flags & 4u) != 0u);
                flag8 = ((flags & 8u) != 0u);
                flag16 = ((flags & 16u) != 0u);
                fke = ReadLPSA();
                uint idLow = ReadUL();
                uint idHigh = ReadUL();
                uint unixTime = ReadUL();
                // Counts seconds from the 1970 epoch; 86400 gives 2 January 1970. Because this
                // DateTime has an unspecified kind, ToLocalTime treats it as UTC.
                postTime = new DateTime(1970,1,1).AddSeconds(unixTime).ToLocalTime();
                postText = ReadLPSW();
                replyTo = ReadLPSW();
                // Joins the two halves into one id. For example, high 1 and low 5 give 4294967301.
                fkc = ((ulong)idHigh << 32 | idLow);
                Contact = (torvonoContact)profile.GetContactById(fke, false);
                // A zero id means there is no post, so fkd is left null.
                if (fkc != 0UL)
                {
                    fkd = new torvonoMicroblog();
                    fkd.Id = fkc;
                    fkd.Time = postTime;
                    fkd.Text = postText;
                    fkd.ReplyTo = replyTo;
                    return;
                }
                fkd = null;
            }
        }
        
        /// <summary>
        /// Reads, in order, a uint, two strings and a value read by ReadUIDL.
        /// </summary>
        private class cj : torvonoPacket
        {
            public uint bhr;
            public string bhs;
            public string bht;
            public ulong bhu;

            public cj(torvonoPacket packet, TorvonoProfile profile)
                : base(packet)
            {
                this.bhr = ReadUL();
                this.bhs = ReadLPSA();
                this.bht = ReadLPSA();
                this.bhu = ReadUIDL();
            }
        }

        private class ck : torvonoPacket
        {
            public TORVONO_CS_GET_MPOP_SESSION_ACK_STATUS bhv;
            public string bhw;

            public ck(torvonoPacket packet, TorvonoProfile profile)
                : base(packet)
            {
                // The text is read only on Success. In every other case bhw keeps its default of
                // null.
                bhv = (TORVONO_CS_GET_MPOP_SESSION_ACK_STATUS)((int)ReadUL());
                if (bhv == TORVONO_CS_GET_MPOP_SESSION_ACK_STATUS.Success)
                {
                    bhw = ReadLPSA();
                }
            }
        }

        /// <summary>
        /// Builds outgoing message packets. The constructors choose the recipient string and the
        /// kind, and WriteMessage writes the body.
        /// </summary>
        private class cl : torvonoPacket
        {
            public enum cm
            {
                bhy,
                bhz,
                bia,
                bib,
                bic,
                bid,
                bie,
                bif
            }

            public cl(ContactBase contact, string text, cm kind, byte[] data = null)
                : base(TorvonoPacketType.TORVONO_CS_MESSAGE)
            {
                WriteMessage(contact.Id, text, kind, data);
            }

            /// <summary>
            /// Joins the contact ids with commas and trims the last comma, so "a,b," becomes "a,b".
            /// An empty sequence makes Substring throw. The comma also makes WriteMessage set flag
            /// 4096.
            /// </summary>
            public cl(IEnumerable<ContactBase> contacts, string text)
                : base(TorvonoPacketType.TORVONO_CS_MESSAGE)
            {
                string recipients = "";
                foreach (ContactBase item in contacts)
                {
                    recipients += item.Id + ",";
                }

                recipients = recipients.Substring(0, recipients.Length - 1);

                WriteMessage(recipients, text, cm.bhy, null);
            }

            /// <summary>
            /// Builds "id;name;" for each contact and trims the final separator, for example
            /// "a;Ann;b;Bob". It is sent with kind bif, which gives flag 512, and an empty sequence
            /// makes Substring throw.
            /// </summary>
            public cl(ContactBase contact, IEnumerable<ContactBase> contacts)
                : base(TorvonoPacketType.TORVONO_CS_MESSAGE)
            {
                string list = "";

                foreach (ContactBase item in contacts)
                {
                    list += item.Id + ";" + item.DisplayName + ";";
                }

        
                list = list.Substring(0, list.Length - 1);

                WriteMessage(contact.Id, list, cm.bif, null);
            }

            /// <summary>
            /// Writes the fields in this order: flags, recipient, then the text (or a zero uint
            /// when data is supplied), then packedText (or a zero uint), then the data buffer if
            /// present.
            /// </summary>
            private void WriteMessage(string to, string text, cm kind, byte[] data = null)
            {
                uint flags = 0u;
                string packedText = null;
                // Each kind maps to its own flag bits. bhy, and any kind not listed, leaves the
                // flags at 0.
                switch (kind)
                {
                    case cm.bhz:
                        flags = 1024u;
                        // For this kind, any caller text is replaced by a single space.
                        text = " ";
                        break;
                    case cm.bib:
                        // This kind sends a fixed packed payload in place of the second field, and
                        // that payload also adds flag 128 below.
                        flags = 0x104000u;
                        packedText = "eNptUsFugkAQJaYnE/9h0nOji6Kx+g29ND3uBXFBUgSDa3sw/lv7Cf7BalklWFCgaZtoSheMSY297Jt9M/PezmRLkiQ1SpI0xS7VZazaY7M4tJEh15sy7hNdR/lpqbYhI+V2inXHprRniQBh3TYtrGsD1R0TWkcKPKgDZ6h2Z7NKeYo1x3JcUdrFLukjbLiE2Aj3rAlBBVVvNo9kHuS0wPPE32p0XosuVU/t4t0FKzcb/7mdaIFFIr+fJU46LeXIC8zplnJpKdfbXTErfjLJ86Np9xU80WQ8Ut1+sZ6x3MZar4E1sdsewiPXoUSjlfI8WvCYe6EfwDba7hO2iTNYshh2bL1IPT853EDkhSyIIC34NE5YGC03PGRFvOPLbyZa+C72M7hTTat6P4GXNx4mDBZ8LWQ9j+9WgQ8faRh8+j5cvwrhzUF4XldhHrAvlhxAaKY/RxkBe3iPVjzhsPZ4fOjAgNJRp1ZTDWLT6jA3cSe1fDqolGdX4utkWSb9AlobC7Q=";
                        break;
                    case cm.bie:
                        flags = 2048u;
                        break;
                    case cm.bic:
                        flags = 32768u;
                        break;
                    case cm.bia:
                        // Wraps the text in a nested stream holding a uint 2, an empty string and
                        // the text. That stream is then Base64-encoded and sent as the text.
                        flags = 12u;
                        {
                            torvonoStream stream = new torvonoStream();
                            stream.WriteUL(2u);
                            stream.WriteLPSW("");
                            stream.WriteLPSW(text);
                            text = Convert.ToBase64String(stream.ToArray());
                        }
                        break;
                    case cm.bid:
                        flags = 65536u;
                        break;
                    case cm.bif:
                        flags = 512u;
                        break;
                }
                // A comma in the recipient marks a multi-recipient message with flag 4096,
                // whatever the kind.
                if (to.IndexOf(',') != -1)
                {
                    flags |= 4096u;
                }
                if (packedText != null)
                {
                    flags |= 128u;
                }
                WriteUL(flags);
                WriteLPSA(to);
                if (data == null)
                {
                    WriteLPSW(text);
                }
                else
                {
                    WriteUL(0u);
                }
                if (packedText != null)
                {
                    WriteLPSU(packedText);
                }
                else
                {
                    WriteUL(0u);
                }
                if (data != null)
                {
                    WriteLPSBuf(data);
                }
            }
        }
        
        private partial class cn : torvonoPacket
        {
            public co big;
            private static Func<GroupBase, IEnumerable<ContactBase>> bii;
            private static Func<GroupBase, IEnumerable<ContactBase>> bij;
        }
    }
}
