// State bits of a file transfer (missing from the tree; written from FileTransferCellViewModel).
using System;

namespace TELDERIA
{
    /// <summary>
    /// State bits of one file transfer (FileTransferCellViewModel.Flags). The value is saved with
    /// the transfer list, so the bits must keep their values.
    /// </summary>
    [Flags]
    internal enum UiFlags
    {
        PreviewDownloaded = 1,
        FileDownloaded = 2,
        Error = 4,
        DownloadError = 8,
        DownloadPending = 16,
        FileInfoReceived = 32,
        InfoReady = 64,
        NotImage = 128
    }
}
