// Stand-in of the Silverlight/Windows Phone 7 platform: bitmaps (no decoding; the pixel size is read from the PNG/JPEG/GIF header).
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Bitmaps here only record a pixel size read from a PNG, GIF or JPEG header, and nothing is
    /// decoded; this enum also lacks the platform's IgnoreImageCache and BackgroundCreation values.
    /// </summary>
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2 }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        internal byte[] SourceBytes;

        /// <summary>
        /// The stream is copied whole and only its header is read, whereas the platform decodes the
        /// pixels.
        /// </summary>
        public virtual void SetSource(Stream streamSource)
        {
            MemoryStream m = new MemoryStream();
            streamSource.CopyTo(m);
            SourceBytes = m.ToArray();
            ReadSize(SourceBytes);
        }

        internal bool ReadSize(byte[] b)
        {
            int w = 0, h = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            }
            else if (b.Length >= 10 && b[0] == (byte)'G' && b[1] == (byte)'I' && b[2] == (byte)'F')
            {
                w = b[6] | (b[7] << 8);
                h = b[8] | (b[9] << 8);
            }
            else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                for (int i = 2; i + 9 < b.Length; )
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte marker = b[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (b[i + 5] << 8) | b[i + 6];
                        w = (b[i + 7] << 8) | b[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            PixelWidth = w;
            PixelHeight = h;
            return w > 0 && h > 0;
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        Uri uriSource;

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public BitmapCreateOptions CreateOptions { get; set; } = BitmapCreateOptions.DelayCreation;

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        // A web address is fetched in the background (through the proxy the environment names) and reports
        // ImageOpened or ImageFailed on the UI thread; package paths (/Images/...) only keep the address.
        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value == null || !value.IsAbsoluteUri || (value.Scheme != "http" && value.Scheme != "https")) return;
                Task.Run(() =>
                {
                    Exception error = null;
                    try
                    {
#pragma warning disable SYSLIB0014
                        HttpWebRequest request = WebRequest.CreateHttp(value);
#pragma warning restore SYSLIB0014
                        using (WebResponse response = request.GetResponse())
                        using (Stream s = response.GetResponseStream())
                        {
                            MemoryStream m = new MemoryStream();
                            s.CopyTo(m);
                            if (!ReadSize(m.ToArray())) error = new InvalidOperationException("AG_E_NETWORK_ERROR");
                        }
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (uriSource != value) return;
                        if (error == null) { if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs { OriginalSource = this }); }
                        else if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs(error));
                    }));
                });
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        /// <summary>
        /// Only the size is set; the platform's Pixels buffer does not exist here.
        /// </summary>
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
        }

        // No renderer here: the bitmap takes the element's size and stays blank.
        public WriteableBitmap(UIElement element, Transform transform)
        {
            FrameworkElement sized = element as FrameworkElement;
            if (sized != null && !double.IsNaN(sized.Width) && !double.IsNaN(sized.Height))
            {
                PixelWidth = (int)sized.Width;
                PixelHeight = (int)sized.Height;
            }
        }

        /// <summary>
        /// The source's byte array is shared rather than copied, and no pixels are taken over as
        /// the platform does.
        /// </summary>
        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
            SourceBytes = source.SourceBytes;
        }
    }

    public static class Extensions
    {
        // No encoder here: the bytes the bitmap was set from are written unchanged, whatever size and quality are asked.
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap.SourceBytes != null) targetStream.Write(bitmap.SourceBytes, 0, bitmap.SourceBytes.Length);
        }
    }
}
