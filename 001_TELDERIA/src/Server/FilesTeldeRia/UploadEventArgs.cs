// Event data of a file upload (FileUpload.Failed, FileUpload.ProgressChanged).
using System;

namespace TELDERIA.Server.FilesTeldeRia
{
    public class UploadFailedEventArgs : EventArgs
    {
        public UploadFailedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    public class UploadProgressChangedEventArgs : EventArgs
    {
        public UploadProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Fraction of the file sent, 0..1 (FileUpload.Progress).
        /// </summary>
        public double Progress { get; private set; }
    }
}

// Named in a using directive of FileUpload.cs only; nothing is taken from it.
namespace TELDERIA.Serialization
{
}
