/*
 * Shows up to three phone numbers from a contact's directory profile in three slots and sends any
 * edits back to the server. OnNavigatedTo resolves the profile and contact from the query string,
 * builds the slots right away from the cached MemberDir, and requests full user info if that cache
 * belongs to another uin. When the reply arrives the slots are rebuilt on the UI thread. Typing
 * reveals the next slot along a Next chain that ends in a limit hint. Contact and MemberDir are
 * static, so they outlive each page instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Colors = System.Windows.Media.Colors;
using TELDERIA.Localization;
using TELDERIA.Tools;

namespace TELDERIA.UI
{
    public partial class EditPhoneNumbersPage : PhoneApplicationPage
    {
        public static ContactBase Contact;
        public static MemberDirProfile MemberDir;
        private ProfileBase profileBase;

        public EditPhoneNumbersPage()
        {
            InitializeComponent();
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.SaveButton;
        }

        WimPhoneItem[] GetPhones()
        {
            
            if(MemberDir == null)
                return new WimPhoneItem[]{};
            if (MemberDir.Phones == null)
                return new WimPhoneItem[] { };


            // Each server phone is wrapped, duplicates are removed as WimPhoneItem equality
            // decides, and only the first three are kept because the page has three slots.
            return MemberDir.Phones.Select(phone => new WimPhoneItem(phone)).Distinct().Take(3).ToArray();
        }


        void UpdatePhonesItems()
        {
            var phones = GetPhones();
            // Missing slots get blank items, so all three controls always have content; with one
            // server phone, item2 and item3 are empty.
            var item1 = phones.Length > 0 ? phones[0] : new WimPhoneItem();
            var item2 = phones.Length > 1 ? phones[1] : new WimPhoneItem() ;
            var item3 = phones.Length > 2 ? phones[2] : new WimPhoneItem();
            var limit = new WimPhoneItem();

            // Slots 2 and 3 start collapsed whatever was loaded; TextBox_TextChanged shows a slot
            // once the slot before it gets text.
            item1.IsVisible = Visibility.Visible;
            item2.IsVisible = Visibility.Collapsed;
            item3.IsVisible = Visibility.Collapsed;
            limit.IsVisible = Visibility.Collapsed;

            item1.Header = Localization.UI.Wim_Profile_Phone1Header;
            item2.Header = Localization.UI.Wim_Profile_Phone2Header;
            item3.Header = Localization.UI.Wim_Profile_Phone3Header;
            limit.Header = Localization.UI.Wim_Profile_PnoneNumberLimit;
            
            
            // The limit item is never placed in a slot. It is the hint's DataContext, so text in
            // slot 3 makes the limit hint visible through the same reveal rule.
            item1.Next = item2;
            item2.Next = item3;
            item3.Next = limit;
            limit.Next = null;
            
            

            PhoneItem1.Content = item1;
            PhoneItem2.Content = item2;
            PhoneItem3.Content = item3;
            
            PhoneNumersLimitHint.DataContext = limit;
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The profile is looked up once per page instance by a case-insensitive match on the
            // "profile" query value; if nothing matches, profileBase stays null.
            if (profileBase == null)
                profileBase = AppData.Instance.Profiles.FirstOrDefault(a => String.Equals(a.Login, NavigationContext.QueryString["profile"], StringComparison.OrdinalIgnoreCase));
            
            var uin = NavigationContext.QueryString["uin"];

            // The static Contact is reused when it already has this uin, and reloaded from the
            // profile otherwise.
            if (Contact == null || !String.Equals(Contact.Id, uin, StringComparison.OrdinalIgnoreCase))
            {
                Contact = profileBase.GetContactById(uin);
            }
            // This pairs with the unsubscribe in OnNavigatingFrom, so the title follows name
            // changes only while the page is shown.
            Contact.PropertyChanged += Contact_PropertyChanged;
            ApplicationTitle.Text = Contact.DisplayName;
            
            var wimProfile = profileBase as WimProfile;
            if (wimProfile != null)
            {
                // Only a WimProfile fetches directory info. A cached MemberDir with the same AimId
                // is reused without a request.
                if (MemberDir == null || !String.Equals(MemberDir.AimId, uin, StringComparison.OrdinalIgnoreCase))
                {
                    WimProfile.ContactFullInfoReceived += WimProfile_GetMemberDirCompleted;
                    wimProfile.GetUserInfo(uin, null);
                }
            }
             

            base.OnNavigatedTo(e);
            // Slots are built now from whatever MemberDir holds, possibly nothing, and rebuilt
            // when the reply comes in.
            UpdatePhonesItems();
        }
        
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            Contact.PropertyChanged -= Contact_PropertyChanged;
            base.OnNavigatingFrom(e);
        }

        private void Contact_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ApplicationTitle.Text = Contact.DisplayName;
        }

        

        private void WimProfile_GetMemberDirCompleted(object sender, DataEventArgs<GetMemberDirResponse> e)
        {
            
            // The event is static and fires for every profile. Replies for other profiles are
            // ignored, and the handler stays subscribed for its own.
            var checkSender = profileBase.Equals(sender);


            if (!checkSender)
                return;

            // Unsubscribes after the first reply from its own profile, even when that reply
            // carries no data.
            WimProfile.ContactFullInfoReceived -= WimProfile_GetMemberDirCompleted;


            if (e.Data != null && e.Data.data != null && e.Data.data.infoArray != null && e.Data.data.infoArray.Length > 0)
            {
                MemberDir = e.Data.data.infoArray[0].Profile;
                // UpdatePhonesItems touches page controls, so it is queued on the page's
                // dispatcher.
                this.Dispatcher.BeginInvoke(UpdatePhonesItems);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
          var tb = (TextBox)sender;
          // The text box's DataContext is the slot's WimPhoneItem. Number is copied on every
          // change, and clearing the text does not hide the next slot again.
          var item = (WimPhoneItem)tb.DataContext;
          item.Number = tb.Text;
          var nextItem = item.Next;
          if (!String.IsNullOrEmpty(tb.Text) && nextItem.IsVisible == Visibility.Collapsed)
            nextItem.IsVisible = Visibility.Visible;
        }
    
        private void SaveButton_Click(object sender, System.EventArgs e)
        {

          ApplyPhonesChanges();
        }

        private void ApplyPhonesChanges()
        {
          var wimProfile = profileBase as WimProfile;
          if (wimProfile != null)
          {
            var item1 = (WimPhoneItem) PhoneItem1.Content;
            var item2 = (WimPhoneItem) PhoneItem2.Content;
            var item3 = (WimPhoneItem) PhoneItem3.Content;


            var countriesCompatible = item1.CountryOnServer == item1.Country &&
                         item2.CountryOnServer == item2.Country &&
                         item3.CountryOnServer == item3.Country;

            var phonesCompatible = item1.Number == item1.NumberOnServer &&
                         item2.Number == item2.NumberOnServer &&
                         item3.Number == item3.NumberOnServer;

            // Nothing is sent when every slot's number and country still equal the server values.
            if (countriesCompatible && phonesCompatible)
              return;


            // Entries are joined with no separator. For example, two filled slots and one empty
            // slot give "[{type=…,phone=…}{type=…,phone=…}]".
            var sb = new StringBuilder();
            sb.Append('[');
            AddPhone(item1, sb);
            AddPhone(item2, sb);
            AddPhone(item3, sb);
            sb.Append(']');

            var parts = new Dictionary<string, string>();
            parts.Add("phones", sb.ToString());

            wimProfile.UpdateProfile(parts);
          }
        }

        private static void AddPhone(WimPhoneItem item, StringBuilder sb)
        {
          // Empty slots are left out, so a cleared number is missing from the list that is sent.
          if (!string.IsNullOrEmpty(item.Number))
          {
            sb.Append('{');
            // A slot without an underlying Phone is sent as Mobile. The phone value is the country
            // code, if a country is known, followed directly by the typed number.
            sb.AppendFormat("type={0},phone={1}", ((PhoneType)(item.Phone != null? item.Phone.Type : PhoneType.Mobile)).EnumToString(), (item.Country != null ? item.Country.CountryCode : "") + item.Number );
            sb.Append('}');
          }
        }
    }

}
