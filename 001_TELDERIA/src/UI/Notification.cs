using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Scheduler;
using System.Windows;
using System.Reflection;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Threading;
using System.Net;

namespace TELDERIA.UI
{
    /// <summary>
    /// Для переопределения типа Toast-уведомления в будущем следует просто отнаследоваться от Notification и переопределить методы Invoke и Serialized
    /// </summary>
    [DataContract]
    public abstract class Notification
    {
        /// <summary>
        /// Дата обработки уведомления
        /// </summary>
        [DataMember]
        public DateTime? DisplayedDateTime;
        [IgnoreDataMember]
        internal object dynamicObject;
        /// <summary>
        /// Контакт, к которому относится уведомление (или null)
        /// </summary>
        [IgnoreDataMember]
        internal TELDERIA.Server.ContactBase RelatedContact { get; set; }

        /// <summary>
        /// Произвести действие возникшее после появления Toast-уведомления
        /// </summary>
        internal virtual void Invoke() { }
        [DataMember]
        public  abstract string Serialized{get;set;}
        
    }
    [DataContract]
    public class NewMailNotification:Notification
    {
        public NewMailNotification()
        {
        }
        ///<summary>
        /// Инициализирует новый экземпляр Notification-а на основе данных, переданных в метод
        ///</summary>
        internal NewMailNotification(TELDERIA.Server.ProfileBase prof,string author,string subj,object sender)
        {
            this.profile = prof;
            this.Author = author;
            this.Subject = subj;
            this.Sender = sender;
            this.dynamicObject = sender;
        }
        private TELDERIA.Server.ProfileBase profile;
        private object Sender;
        static readonly BitmapImage icon = new BitmapImage(new Uri("/Images/new_mail.png", UriKind.Relative));
       
        [IgnoreDataMember]
        internal TELDERIA.Server.ProfileBase Profile
        {
            get { return this.profile; }
        }
        
       
        [IgnoreDataMember]
        internal object SenderObject
        {
            get { return this.Sender; }
        }
        /// <summary>
        /// Автор письма
        /// </summary>
        [IgnoreDataMember]
        public string Author { get; private set; }
        /// <summary>
        /// Тема письма
        /// </summary>
        [IgnoreDataMember]
        public string Subject { get; private set; }
        /// <summary>
        /// Обработчик открытия непрочитанного письма
        /// </summary>
        void OnLoadingMailCompleted(object sender, DataEventArgs<string> e)
        {
            // The handler unsubscribes itself first, so each Invoke opens at most one letter and
            // the handler is not called again on later loads.
            if (this.profile is TELDERIA.Server.Torvono.TorvonoProfile)
                (this.profile as TELDERIA.Server.Torvono.TorvonoProfile).LoadingMailCompleted -= OnLoadingMailCompleted;
            var s = e.Data;
            if (s == null) return;
            // A ulong sender is passed as the folder to read from; any other sender falls back to
            // Another_folder.
            var uri = this.Sender is ulong ? TELDERIA.Server.Torvono.TorvonoProfile.Uri_pda.Read((ulong)this.Sender, this.profile.Login, s) : TELDERIA.Server.Torvono.TorvonoProfile.Uri_pda.Read(TELDERIA.Server.Torvono.TorvonoProfile.Uri_pda.Another_folder, this.profile.Login, s);

            TELDERIA.UI.Helper.Navigate.OpenBrowser(null, uri);
            // Removal from the notification list is queued on the UI dispatcher so that it runs on
            // the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                this.Close();
            });
        }
        /// <summary>
        /// Производит открытие непрочитанного письма
        /// </summary>
        internal override void Invoke()
        {
            // Only an Torvono profile can load messages; for any other profile Invoke does nothing
            // and the notification stays in the list.
            if (this.profile is TELDERIA.Server.Torvono.TorvonoProfile)
            {
                (this.profile as TELDERIA.Server.Torvono.TorvonoProfile).LoadingMailCompleted += OnLoadingMailCompleted;
                (this.profile as TELDERIA.Server.Torvono.TorvonoProfile).RequestMessagesList_Latest();
            }
        }
        /// <summary>
        /// Обработчик закрытия уведомления
        /// </summary>
        internal void pg_Unloaded(Microsoft.Phone.Controls.PhoneApplicationPage sender)
        {
            this.Invoke();
        }
        [DataMember]
        public override string Serialized
        {
            get
            {
                string s;
                if (this.Sender == null) s = "null";
                else s = string.Format("{0}={1}", this.Sender.GetType().ToString(), this.Sender.ToString());
                // Without a profile nothing is saved, and a null result is returned even when the
                // sender could be written.
                if (this.profile == null) return null;
                return string.Format("NM&{0}&{1}&{2}&{3}", 
                    this.profile.Login,
                    HttpUtility.UrlEncode(this.Author),
                    HttpUtility.UrlEncode(this.Subject),s
                    );
            }
            set
            {
                // Fields are split on '&' by position: [0] is the "NM" tag, [1] the login, [2]
                // author, [3] subject, [4] sender. Author and subject are URL-encoded on save, so
                // an '&' inside them cannot shift the fields.
                var ss = value.Split('&');
                // The profile is found again by login among the loaded profiles; if none matches
                // it stays null.
                profile = TELDERIA.Data.AppData.Instance.Profiles.FirstOrDefault(a => a.Login == ss[1]);
                Author = HttpUtility.UrlDecode(ss[2]);
                Subject = HttpUtility.UrlDecode(ss[3]);
                if (ss[4]!="null")
                {
                    try
                    {
                        // The sender text has the form "TypeName=value", for example
                        // "System.UInt64=42"; Parse(string) is looked up by reflection on that
                        // type to rebuild the value.
                        var z = ss[4].Split('=');
                        var type = Type.GetType(z[0]);
                        var meth = type.GetMethod("Parse", new Type[] { typeof(string) });
                        this.Sender = meth.Invoke(null, new[] { z[1] });
                    }
                    catch 
                    {
                        // Any failure while rebuilding the sender (unknown type, no Parse method,
                        // bad text) leaves it null rather than failing the whole restore.
                        Sender = null;
                    }
                }
                // dynamicObject is kept equal to Sender after a restore, the same as the
                // constructor does.
                this.dynamicObject = Sender;
                
            }
        }

        public BitmapImage Icon { get { return icon; } }
        /// <summary>
        /// Удаляет данное Notification из списка уведомлений в appData
        /// </summary>
        void Close()
        {
            // The Contains check lets Close be called when the notification was already removed.
            if (TELDERIA.Data.AppData.Instance.Notifications.Contains(this))
                TELDERIA.Data.AppData.Instance.Notifications.Remove(this);
        }

    }
}
