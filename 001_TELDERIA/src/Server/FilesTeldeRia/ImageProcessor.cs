// Replacement of the missing ImageProcessor: JPEG re-encoding of a picture to upload and of its thumbnail.
namespace TELDERIA.Server.FilesTeldeRia
{
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Windows.Media.Imaging;

    internal static class ImageProcessor
    {
        // Same size as the preview of a picture chosen for sending (CollectTransferFilesPage).
        private const int ThumbSize = 172;
        private const int JpegQuality = 85;

        /// <summary>
        /// Записать картинку в хранилище как JPEG, вернуть размер получившегося файла
        /// </summary>
        public static long CompressImage(Stream source, string location, IsolatedStorageFile store)
        {
            var bitmap = new BitmapImage { CreateOptions = BitmapCreateOptions.None };
            bitmap.SetSource(source);
            var writeable = new WriteableBitmap(bitmap);
            using (var file = store.CreateFile(location))
            {
                writeable.SaveJpeg(file, writeable.PixelWidth, writeable.PixelHeight, 0, JpegQuality);
                return file.Length;
            }
        }

        /// <summary>
        /// Записать превью картинки (не больше ThumbSize по большей стороне) в поток
        /// </summary>
        public static void CreateThumb(BitmapSource bitmap, Stream target)
        {
            var writeable = new WriteableBitmap(bitmap);
            double scale = Math.Min(1.0, ThumbSize / (double)Math.Max(1, Math.Max(writeable.PixelWidth, writeable.PixelHeight)));
            writeable.SaveJpeg(target, (int)(writeable.PixelWidth * scale), (int)(writeable.PixelHeight * scale), 0, JpegQuality);
        }
    }
}
