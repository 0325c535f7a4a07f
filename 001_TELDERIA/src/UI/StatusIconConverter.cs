/*
 * Maps a ClientStatusGeneral to a relative png Uri in ImageFolder named after the status's
 * ToString; the shared instance uses the same base ICQ folder as StateIconConverter's.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static TELDERIA.Server.Statuses;

namespace TELDERIA.UI
{
    public class StatusIconConverter : IValueConverter
    {
        public static StatusIconConverter IcqStatusIconConverter = new StatusIconConverter() { ImageFolder = "/Images/Statuses/Icq/Base/" };
        string imageFolder;
        public string ImageFolder
        {
            get
            {
                return imageFolder;
            }
            set
            {
                imageFolder = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ClientStatusGeneral status = (ClientStatusGeneral)value;
            // With the shared instance, a status whose ToString is "X" gives
            // "/Images/Statuses/Icq/Base/X.png"; the folder needs its trailing slash, and other
            // value types fail the cast.
            return new Uri(this.ImageFolder + status.ToString() + ".png", UriKind.Relative);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
