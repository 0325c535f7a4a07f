/*
 * Presents a WimProfile as a list entry whose Icon tracks the profile's state icon. The
 * constructor subscribes to the profile's PropertyChanged and re-raises a StateIcon change as an
 * Icon change, so bindings to Icon refresh. Invoke does nothing for this entry.
 */
namespace TELDERIA.UI
{
    using TELDERIA;
    using TELDERIA.Localization;
    using TELDERIA.Server.Wim;
    using System.ComponentModel;
    using System.Windows.Media;

    public class SelfProfileItem : ProfileItemEx, INotifyPropertyChanged
    {
        private readonly WimProfile profile;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves profile null. Icon dereferences profile, so it needs the other constructor.
        /// </summary>
        public SelfProfileItem()
        {
        }

        public SelfProfileItem(WimProfile profile) : base(UI.Wim_Profile_Id, profile.Login)
        {
            this.profile = profile;
            this.profile.PropertyChanged += delegate (object pc, PropertyChangedEventArgs pr) {
                // The sender check ignores events raised on behalf of any object other than the
                // wrapped profile.
                if ((pr.PropertyName == "StateIcon") && (pc == this.profile))
                {
                    this.OnPropertyChanged("Icon");
                }
            };
        }

        internal override void Invoke()
        {
        }

        protected virtual void OnPropertyChanged(string p)
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot produce a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(p));
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return this.profile.StateIcon;
            }
        }
    }
}
