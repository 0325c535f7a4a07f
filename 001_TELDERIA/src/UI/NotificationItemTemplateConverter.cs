/*
 * Picks a DataTemplate for a notification list item from two sets of three templates, one with
 * avatars and one without, assigned through the public properties. Convert reads the ShowAvatars
 * setting on every call, so the set used follows whatever the setting is when a binding is
 * evaluated, and then matches the item by its notification type.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace TELDERIA.UI
{
    public class NotificationItemTemplateConverter: IValueConverter
    {
        /// <summary>
        /// Each template property is a plain field-backed property with no change notification, so
        /// templates should be assigned before the converter is first used.
        /// </summary>
        private DataTemplate imDataTemplate;

        public DataTemplate ImNotifyItemTemplate 
        {
            get { return imDataTemplate; }
            set { imDataTemplate = value; }
        }

        private DataTemplate imDataTemplateNoAvatars;

        public DataTemplate ImNotifyItemTemplateNoAvatars
        {
            get { return imDataTemplateNoAvatars; }
            set { imDataTemplateNoAvatars = value; }
        }

        private DataTemplate authInDataTemplate;

        public DataTemplate AuthNotifyItemTemplate
        {
            get { return authInDataTemplate; }
            set { authInDataTemplate = value; }
        }

        private DataTemplate authInDataTemplateNoAvatar;

        public DataTemplate AuthNotifyItemTemplateNoAvatar
        {
            get { return authInDataTemplateNoAvatar; }
            set { authInDataTemplateNoAvatar = value; }
        }

        private DataTemplate newMailDataTemplate;

        public DataTemplate NewMailItemTemplate
        {
            get { return newMailDataTemplate; }
            set { newMailDataTemplate = value; }
        }

        private DataTemplate newMailDataTemplateNoAvatar;

        public DataTemplate NewMailItemTemplateNoAvatar
        {
            get { return newMailDataTemplateNoAvatar; }
            set { newMailDataTemplateNoAvatar = value; }
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The setting is read per conversion and not cached; items already templated keep
            // their template until their binding is evaluated again.
            var showAvatars = Data.AppData.Instance.Settings.ShowAvatars;
            if (showAvatars)
            {
                var imNotification = value as ImNotification;
                if (imNotification != null)
                    return ImNotifyItemTemplate;
                var authInNotification = value as IncomingAuthorizationNotification;
                if (authInNotification != null)
                    return AuthNotifyItemTemplate;
                if (value is NewMailNotification)
                    return NewMailItemTemplate;
            }
            else
            {
                if (value is ImNotification)
                    return ImNotifyItemTemplateNoAvatars;
                if (value is IncomingAuthorizationNotification)
                    return AuthNotifyItemTemplateNoAvatar;
                if (value is NewMailNotification)
                    return NewMailItemTemplateNoAvatar;
            }
            // Values of any other type, and null, yield no template; a template property left
            // unset also yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: turning a template back into an item is not supported.
            throw new NotSupportedException();
        }
    }
}
