/*
 * Holds bindable display data for one entry: a serialized display name, plus icons, info text and
 * a search filter that are not serialized. Only DisplayName and SearchFilter raise change
 * notifications, which are queued on the application dispatcher rather than run inside the setter.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System;


namespace TELDERIA.Data
{
    [DataContract]
    public class AppDataFrame : INotifyPropertyChanged
    {
        [DataMember]
        virtual public string DisplayName
        {
            get { return _displayName; }
            set {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        [IgnoreDataMember]
        virtual public BitmapImage AvatarIcon
        {
            get { return _avatarIcon; }
            protected set { _avatarIcon = value; }
        }

        /// <summary>
        /// With no DataMember attribute, the opt-in DataContract rules leave this out of
        /// serialization, and derived classes set it without notifying.
        /// </summary>
        virtual public string InfoText
        {
            get { return _infoText; }
            protected set { _infoText = value; }
        }

        [IgnoreDataMember]
        virtual public BitmapImage StateIcon
        {
            get { return _stateIcon; }
            protected set { _stateIcon = value; }
        }

        [IgnoreDataMember]
        virtual public string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                _searchFilter = value;
                OnPropertyChanged("SearchFilter");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


        string _displayName;
        string _searchFilter;
        protected bool AvatarReady;
        string _infoText;
        BitmapImage _avatarIcon;
        BitmapImage _stateIcon;



        internal virtual void OnPropertyChanged(string property)
        {
            // Copying the delegate means a subscriber removed after the null check cannot cause a
            // null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                // BeginInvoke returns at once, so listeners see the change only after the setter
                // finishes.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(
                    new Action<PropertyChangedEventArgs, PropertyChangedEventHandler>((args, delgt) => { delgt.Invoke(this, args); }),
                    new PropertyChangedEventArgs(property), handler);
            }
        }

    }
}
