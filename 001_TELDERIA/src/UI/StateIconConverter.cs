/*
 * Turns a ClientState into a relative image Uri by appending the state's ToString and ".png" to
 * ImageFolder, for one-way bindings; the shared IcqStatusIconConverter points at the base ICQ
 * status folder.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TELDERIA.Server;

namespace TELDERIA.UI
{
    public class StateIconConverter : IValueConverter
    {
        public static StateIconConverter IcqStatusIconConverter = new StateIconConverter() { ImageFolder = "/Images/Statuses/Icq/Base/" };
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
            ClientState state = (ClientState)value;
            // ImageFolder is joined with no separator, so it must end in "/"; a value that is not
            // a ClientState fails the cast.
            return new Uri(this.ImageFolder + state.ToString() + ".png", UriKind.Relative);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
