// Stand-in of the Windows Phone 7 platform: JPEG decoding to a bitmap (no pixels are decoded; the stream is left where it was).
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source, int maxPixelWidth, int maxPixelHeight)
        {
            return new WriteableBitmap(maxPixelWidth, maxPixelHeight);
        }
    }
}
