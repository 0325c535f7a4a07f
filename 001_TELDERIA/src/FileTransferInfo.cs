// Layout of the saved file-transfer list (FileDownload.dat), in the AppDataWriter/Storage format (missing from the tree).
using System;
using System.Collections.Generic;
using System.IO;
using TELDERIA.Data;
using TELDERIA.Server;

namespace TELDERIA
{
    /// <summary>
    /// Int32 count, then per transfer its saved fields in this order. Running state (CreateStarted,
    /// DownloadRequested, the times) is not saved, so no transfer looks busy after a restart.
    /// </summary>
    internal static class FileTransferInfo
    {
        internal static void WriteFileTransferInfo(this AppDataWriter w, Dictionary<Int32, FileTransferCellViewModel> src)
        {
            w.Write(src.Count);
            foreach (var x in src.Values)
            {
                w.Write(x.Identifier);
                w.Write((Int32)x.ProfileType);
                w.Write(x.Login);
                w.Write(x.ContactId);
                w.Write(x.Contact);
                w.Write(x.PreviewAbsolutePath);
                w.Write(x.Url);
                w.Write(x.FileUrl);
                w.Write(x.FileName);
                w.Write(x.ImageAbsolutePath);
                w.Write(x.FileSize);
                w.Write(x.Text);
                w.Write((Int32)x.Flags);
                w.Write(x.AnalyticsSent);
            }
        }

        /// <summary>
        /// Gives null for a reader of another format (the list was never saved in one).
        /// </summary>
        internal static Dictionary<Int32, FileTransferCellViewModel> ReadFileTransferInfo(this IStorage s)
        {
            var r = s as BinaryReader;
            if (r == null)
                return null;

            var d = new Dictionary<Int32, FileTransferCellViewModel>();
            for (Int32 c = r.ReadInt32(); c > 0; c--)
            {
                var x = new FileTransferCellViewModel
                {
                    Identifier = r.ReadInt32(),
                    ProfileType = (ProfileTypes)r.ReadInt32(),
                    Login = r.ReadString(),
                    ContactId = r.ReadString(),
                    Contact = r.ReadString(),
                    PreviewAbsolutePath = r.ReadString(),
                    Url = r.ReadString(),
                    FileUrl = r.ReadString(),
                    FileName = r.ReadString(),
                    ImageAbsolutePath = r.ReadString(),
                    FileSize = r.ReadInt32(),
                    Text = r.ReadString(),
                    Flags = (UiFlags)r.ReadInt32(),
                    AnalyticsSent = r.ReadBoolean()
                };
                d[x.Identifier] = x;
            }
            return d;
        }
    }
}
