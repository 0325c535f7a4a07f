// Replacement of the missing declarations of the peer transfer session bv (its other half is in TorvonoProfile.Classes.cs) and of co.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// Only what the other half and cq use. Nothing in the client starts a direct transfer
        /// yet, so the transition table (bcx) only records the event.
        /// </summary>
        private partial class bv
        {
            public torvonoContact Contact;
            public TorvonoProfile bca;
            public Socket bbo;
            public MemoryStream bbp = new MemoryStream();
            public uint bbq;
            public uint bbr;
            public uint bbs;
            public readonly object bbt = new object();
            public Timer bbv;
            public DateTime bbw;
            public DateTime bbx;
            public string[] bcc = new string[0];
            public string[] bcd = new string[0];
            public long[] bce = new long[0];
            public Stream[] bcf = new Stream[0];
            public uint bcg;
            public uint fjt;
            internal cd bck;
            internal cc bch;

            public event EventHandler<bz> bbk;
            public event EventHandler<cb> bbl;

            /// <summary>
            /// The file list as "name;size;" pairs.
            /// </summary>
            public string bcs()
            {
                StringBuilder list = new StringBuilder();
                for (int i = 0; i < bcc.Length; i++)
                    list.Append(bcc[i]).Append(';').Append(i < bce.Length ? bce[i] : 0).Append(';');
                return list.ToString();
            }

            /// <summary>
            /// This side's address as "host:port;", empty before the socket is bound.
            /// </summary>
            public string bcv()
            {
                Socket socket = bbo;
                return socket != null && socket.LocalEndPoint != null ? socket.LocalEndPoint + ";" : "";
            }

            internal void bcx(cc next)
            {
                bch = next;
            }

            public void bdb()
            {
                Dispose();
            }

            public void bdg(object sender, SocketAsyncEventArgs args)
            {
                bdh(sender, args);
            }

            public void Dispose()
            {
                lock (bbt)
                {
                    if (bbv != null)
                        bbv.Dispose();
                    bbv = null;
                    if (bbo != null)
                        bbo.Close();
                    bbo = null;
                    foreach (Stream stream in bcf)
                        if (stream != null)
                            stream.Dispose();
                }
            }
        }

        /// <summary>
        /// The type of cn.big; nothing reads it.
        /// </summary>
        class co
        {
        }
    }
}
