/*
 * Builds a contact search page with two modes, a quick search by one identifier and a detailed
 * search by profile fields, and hands either one to the results page for the account in the static
 * Profile. The caller must set Profile before navigating here, because OnNavigatedTo goes back at
 * once when it is null. The two hyperlinks switch modes by swapping the visible stacks and setting
 * isVisible_stackDetailsAgent, which Search_Click reads to choose what to send. The location
 * pickers form a cascade: the country list loads on its first tap, a chosen country fills the
 * regions and a chosen region fills the cities. The birthday-month picker rebuilds the day list so
 * that it matches the month's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.torvono;
using TELDERIA.Server.Torvono;
using TELDERIA.Data;

namespace TELDERIA.UI
{
    using UI = TELDERIA.Localization.UI;

    public partial class AgentSearchContactsPage : PhoneApplicationPage
    {
        public AgentSearchContactsPage()
        {
            InitializeComponent();
            ApplicationBar.BackgroundColor = TELDERIA.Data.AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = TELDERIA.Data.AppResources.UiScheme.AppBarForegroundColor;

            gridInvalidEMail.Visibility = Visibility.Collapsed;

            // The country, region and city pickers start hidden unless the language setting is
            // exactly "ru-RU". Even then only the country stack shows, and the region and city
            // stacks appear as the cascade fills them.
            stackCountry.Visibility = AppData.Instance.Settings.Language == "ru-RU" ? Visibility.Visible : Visibility.Collapsed;
            stackRegion.Visibility = Visibility.Collapsed;
            stackCity.Visibility = Visibility.Collapsed;

            radioBirthday.IsChecked = true;
            // Every picker gets its items here, after InitializeComponent, so the handlers below
            // can rely on the lists being present.
            pickerZodiac.ItemsSource = zodLoc;
            pickerBirthdayMonth.ItemsSource = months;
            pickerAge.ItemsSource = ages;
            
                pickerAge.SelectedIndex = 0;
                // Passing null builds the day list for the "any month" entry, so the day picker
                // starts with the "any day" item and days 1 to 31.
                UpdateBirthdayDays(null);
            
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = UI.BAR_Search;
            PageTitle.Text = UI.BAR_Search;

            stackAddress.Visibility = Visibility.Visible;
            stackDetailsAgent.Visibility = Visibility.Collapsed;
            isVisible_stackDetailsAgent = false;
            checkBoxOnline.Loaded += Helper.dba;
        }

        /// <summary>
        /// Shared by every instance of the page and read by Search_Click, ListPicker_Tap and the
        /// navigation helpers. Callers assign it before navigating here.
        /// </summary>
        public static Server.ProfileBase Profile = null;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (Profile == null)
            {
                if (base.NavigationService.CanGoBack)
                {
                    base.NavigationService.GoBack();
                }
            }
        }


        int oldAge = 0;
        /// <summary>
        /// Is true while the detailed-search stack is shown. Search_Click uses it to choose between
        /// the quick and the detailed search.
        /// </summary>
        bool isVisible_stackDetailsAgent = false;

        /// <summary>
        /// Entry 0 means any month and gives BirthdayMonth a value of 0. Entries 1 to 12 carry
        /// their calendar month number in Num.
        /// </summary>
        MonthDay[] months  = new MonthDay[13]{
            new MonthDay{ Name = UI.Agent_AnyMonth, Num = 0 },
            new MonthDay{ Name = UI.Agent_Jan, Num = 1 },
            new MonthDay{ Name = UI.Agent_Feb, Num = 2 },
            new MonthDay{ Name = UI.Agent_Mar, Num = 3 },
            new MonthDay{ Name = UI.Agent_Apr, Num = 4 },
            new MonthDay{ Name = UI.Agent_May, Num = 5 },
            new MonthDay{ Name = UI.Agent_Jun, Num = 6 },
            new MonthDay{ Name = UI.Agent_Jul, Num = 7 },
            new MonthDay{ Name = UI.Agent_Aug, Num = 8 },
            new MonthDay{ Name = UI.Agent_Sep, Num = 9 },
            new MonthDay{ Name = UI.Agent_Oct, Num = 10 },
            new MonthDay{ Name = UI.Agent_Nov, Num = 11 },
            new MonthDay{ Name = UI.Agent_Dec, Num = 12 } };
        /// <summary>
        /// Items appear in the zodiac picker in this order. Search_Click sends the selected item's
        /// Id, or an empty string when that Id is 0.
        /// </summary>
        Zodiac[] zodLoc  = new Zodiac[]{
           Zodiac.Any,
           Zodiac.Capricorn,
           Zodiac.Aquarius,
           Zodiac.Pisces,
           Zodiac.Aries,
           Zodiac.Taurus,
           Zodiac.Gemini,
           Zodiac.Cancer,
           Zodiac.Leo,
           Zodiac.Virgo,
           Zodiac.Libra,
           Zodiac.Scorpio,
           Zodiac.Sagittarius };
        /// <summary>
        /// A Max of 0 is used both by the "any" entry and by the last, open-ended range, so only
        /// Min tells those two apart.
        /// </summary>
        Age[] ages = new Age[9] { new Age{ Name = UI.Agent_AnyAge, Min = 0, Max = 0},
            new Age{ Name = "16-18", Min = 16, Max = 18},
             new Age{ Name = "19-23", Min = 19, Max = 23},
             new Age{ Name = "24-29", Min = 24, Max = 29},
             new Age{ Name = "30-35", Min = 30, Max = 35},
             new Age{ Name = "36-41", Min = 36, Max = 41},
             new Age{ Name = "42-49", Min = 42, Max = 49},
             new Age{ Name = "50-60", Min = 50, Max = 60},
             new Age{ Name = "60-…", Min = 60, Max = 0}};

        /// <summary>
        /// Choosing a country resets the lower levels. An area with an empty Id loads no regions,
        /// so the region stack is hidden, and the city list and stack are cleared on every change.
        /// </summary>
        private void pickerCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pickerCountry.SelectedItem != null)
            {
                string id = (pickerCountry.SelectedItem as torvonoLocation.Area).Id;
                IEnumerable<torvonoLocation.Area> locs = null;

                if (id != "")
                {
                    locs = torvonoLocation.GetRegions(id);
                }

                if (locs != null)
                {
                    stackRegion.Visibility = Visibility.Visible;
                }
                else
                {
                    stackRegion.Visibility = Visibility.Collapsed;
                }

                stackCity.Visibility = Visibility.Collapsed;
                pickerCity.ItemsSource = null;
                pickerRegion.ItemsSource = locs;
            }
        }

        /// <summary>
        /// Works the same way one level down: a non-empty region Id loads that region's cities, and
        /// an empty Id hides the city stack.
        /// </summary>
        private void pickerRegion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pickerRegion.SelectedItem != null)
            {
                string id = (pickerRegion.SelectedItem as torvonoLocation.Area).Id;
                IEnumerable<torvonoLocation.Area> locs = null;

                if (id != "")
                {
                    locs = torvonoLocation.GetCities(id);
                }

                if (locs != null)
                {
                    stackCity.Visibility = Visibility.Visible;
                }
                else
                {
                    stackCity.Visibility = Visibility.Collapsed;
                }

                pickerCity.ItemsSource = locs;
            }
        }

        private void radioBtn_Birthday(object sender, RoutedEventArgs e)
        {
            // Returns early if any picker field is still null, which can happen if the event fires
            // while InitializeComponent is still building the page.
            if (pickerBirthdayMonth == null || pickerBirthdayDay == null || pickerZodiac == null)
            {
                return;
            }

            // The birthday radio shows the month and day pickers, and any other sender shows the
            // zodiac picker. The two are exclusive, which matches how Search_Click reads them.
            if (sender == radioBirthday)
            {
                pickerBirthdayMonth.Visibility = Visibility.Visible;
                pickerBirthdayDay.Visibility = Visibility.Visible;
                pickerZodiac.Visibility = Visibility.Collapsed;
            }
            else
            {
                pickerBirthdayMonth.Visibility = Visibility.Collapsed;
                pickerBirthdayDay.Visibility = Visibility.Collapsed;
                pickerZodiac.Visibility = Visibility.Visible;
            }
        }

        private void keyEvent_Tap(object a, RoutedEventArgs d)
        {
            keyEvent_Tild(a);
        }

        /// <summary>
        /// Finds the tapped contact and opens its profile. A Grid carries the contact as its own
        /// DataContext, while any other element is assumed to sit inside a parent whose DataContext
        /// is the contact.
        /// </summary>
        private void keyEvent_Tild(object a)
        {
            FrameworkElement fwe = a as FrameworkElement;
            if (fwe == null)
            {
                return;
            }

            torvonoContact parent;
            if (fwe is Grid)
            {
                parent = (fwe as Grid).DataContext as torvonoContact;
            }
            else
            {
                parent = (fwe.Parent as FrameworkElement).DataContext as torvonoContact;
            }

            if (parent != null)
            {
                Helper.Navigate.Profile(this, Profile, parent.Id, false, 0);
            }
        }

        private void Listbox_Tap(object a, RoutedEventArgs d)
        {
            var cv = a as FrameworkElement;
        }

        /// <summary>
        /// Only the Online state can search. Offline and every other state show the same "not
        /// available while offline" message.
        /// </summary>
        private void Search_Click(object sender, EventArgs e)
        {
            switch (Profile.State)
            {
                case ClientState.Offline:
                    MessageBox.Show(string.Format(TELDERIA.Localization.UI.NotEnableIfOffline, TELDERIA.Localization.UI.ClientState_Offline));
                    break;
                case ClientState.Online:
                    {
                        TorvonoProfile torvono = Profile as TorvonoProfile;
                        // The results page gets the account through its own static field. If the
                        // account is not a TorvonoProfile, the "as" cast stores null.
                        AgentSearchResultsPage.Profile = torvono;

                        if (!isVisible_stackDetailsAgent)
                        {
                            bool isEnableSearch = true;

                            string uinName = UIN.Text;

                            uint uinCode;
                            // A plain unsigned number counts as a numeric id and gets the fixed
                            // domain suffix. For example "12345" becomes "12345@" plus that
                            // suffix, while "-5" fails the parse and then fails the e-mail check.
                            if (uint.TryParse(uinName, out uinCode))
                            {
                                uinName += "@uin.icq";
                            }
                            else
                            {
                                string[] sep = { "@" };
                                string[] eMail = uinName.Split(sep, StringSplitOptions.None);
                                // Otherwise the text must split on "@" into exactly two parts, and
                                // the domain part must be one of the listed domains. "a@b@c" gives
                                // three parts and no "@" gives one, so both are rejected.
                                if (eMail.Length == 2)
                                {
                                    isEnableSearch = eMail[1] == "mbox.example" || eMail[1] == "lbox.example" || eMail[1] == "bbox.example" || eMail[1] == "ibox.example" || eMail[1] == "uin.icq" || eMail[1] == "corp.mbox.example";
                                }
                                else
                                {
                                    isEnableSearch = false;
                                }
                            }
                            if (isEnableSearch)
                            {
                                Helper.Navigate.SearchResults(this, Profile, uinName);
                            }
                            else
                            {
                                // The error stays visible until the next key-up in the id box or a
                                // tap on the page root hides it.
                                gridInvalidEMail.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            String coun = "";
                            String city = "";
                            // An area with an empty Id counts as "any" and leaves the field as an
                            // empty string.
                            if (pickerCountry.ItemsSource != null && (pickerCountry.SelectedItem as torvonoLocation.Area).Id != "") coun = (pickerCountry.SelectedItem as torvonoLocation.Area).Id;
                            // The city field gets the city Id when a city is chosen and otherwise
                            // falls back to the region Id. A region alone can therefore narrow the
                            // search.
                            if (pickerCity.ItemsSource != null && (pickerCity.SelectedItem as torvonoLocation.Area).Id != "") city = (pickerCity.SelectedItem as torvonoLocation.Area).Id;
                            else
                                if (pickerRegion.ItemsSource != null && (pickerRegion.SelectedItem as torvonoLocation.Area).Id != "") city = (pickerRegion.SelectedItem as torvonoLocation.Area).Id;

                            // Zodiac and birthday filters are exclusive: whichever radio is not
                            // checked contributes an empty string or zeros. Gender is read from
                            // the string Tag of the selected ListPickerItem.
                            var buf = new AgentSearchResultsPage.DetailedSearch
                            {
                                NickName = textNickName.Text,
                                FirName = textFirName.Text,
                                SurName = textSurName.Text,
                                Gender = (string)(pickerGender.SelectedItem as ListPickerItem).Tag,
                                AgeMin = (pickerAge.SelectedItem as Age).Min,
                                AgeMax = (pickerAge.SelectedItem as Age).Max,
                                City = city,
                                Zodiac = radioZodiac.IsChecked == true && (pickerZodiac.SelectedItem as Zodiac).Id != 0 ? (pickerZodiac.SelectedItem as Zodiac).Id.ToString() : "",
                                BirthdayMonth = radioBirthday.IsChecked == true ? (pickerBirthdayMonth.SelectedItem as MonthDay).Num : 0,
                                BirthdayDay = radioBirthday.IsChecked == true ? (pickerBirthdayDay.SelectedItem as MonthDay).Num : 0,
                                Country = coun,
                                Online = checkBoxOnline.IsChecked.Value
                            };

                            Helper.Navigate.SearchResults(this, Profile, buf);
                        }
                    }
                    break;
                default:
                    MessageBox.Show(string.Format(TELDERIA.Localization.UI.NotEnableIfOffline, TELDERIA.Localization.UI.ClientState_Offline));
                    break;
            }

        }

        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Switches between the quick form and the detailed form. The flag set here decides
            // which branch Search_Click takes.
            if (sender == hyperDetails)
            {
                stackAddress.Visibility = Visibility.Collapsed;
                stackDetailsAgent.Visibility = Visibility.Visible;
                isVisible_stackDetailsAgent = true;
            }
            else
            {
                if (sender == hyperQuick)
                {
                    stackAddress.Visibility = Visibility.Visible;
                    stackDetailsAgent.Visibility = Visibility.Collapsed;
                    isVisible_stackDetailsAgent = false;
                }
            }
        }       

        /// <summary>
        /// The picker's Tag acts as an open flag. The first tap opens the picker, sets Tag and
        /// restyles it, unless the picker is full-screen only; the next tap only clears Tag and
        /// returns without reopening.
        /// </summary>
        private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var control = sender as ListPicker;

            if (control.Tag != null)
            {
                control.Tag = null;
                return;
            }

            // The country list is fetched lazily on the first tap, and only for a TorvonoProfile.
            // After that ItemsSource is non-null, so the list is not fetched again.
            if (Profile is TorvonoProfile && sender == pickerCountry && pickerCountry.ItemsSource == null)
            {
                var loc = torvonoLocation.GetCountries();
                pickerCountry.ItemsSource = loc;
            }

            control.Open();

            if (control.ExpansionMode != ExpansionMode.FullScreenOnly)
            {
                control.Tag = true;
                control.Background = Data.AppResources.Instance.Scheme.TextBox.Background;
                control.BorderBrush = Data.AppResources.Instance.Scheme.TextBox.Border;
                control.Foreground = Data.AppResources.Instance.Scheme.TextBox.Foreground;
            }
        }

        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as Control;
            if (tb != null)
                Helper.day(tb);

        }
        private void textbox_Lostfocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as Control;
            if (tb != null)
                Helper.daz(tb);
        }

        private void Listbox_Tap(object a, System.Windows.Input.GestureEventArgs d)
        {
            keyEvent_Tild(a);
        }

        private void UIN_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            gridInvalidEMail.Visibility = Visibility.Collapsed;
        }

        void Zweckset(object a, EventArgs d)
        {
            throw new InvalidOperationException();
        }

        private void TextBlock_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            gridInvalidEMail.Visibility = Visibility.Collapsed;
        }

        private void textNickName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void textFirName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void textSurName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        public class Age
        {
            string name;
            int min;
            int max;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public int Min
            {
                get { return min; }
                set { min = value; }
            }
            public int Max
            {
                get { return max; }
                set { max = value; }
            }
        }
        public class MonthDay
        {
            string name;
            int id;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public int Num
            {
                get { return id; }
                set { id = value; }
            }
        }

        private void pickerBirthdayMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateBirthdayDays(pickerBirthdayMonth.SelectedItem as MonthDay);
        }

        /// <summary>
        /// Rebuilds the day list for the chosen month, with item 0 as "any day". maxday counts that
        /// item, so February gives days 1 to 29, April, June, September and November give 1 to 30,
        /// and all others, including "any month", give 1 to 31.
        /// </summary>
        private void UpdateBirthdayDays(MonthDay month)
        {
            if (month == null)
            {
                month = months[0];
            }

            int monthChange = month.Num;
            int maxday = 0;
            switch (monthChange)
            {
                case 2:
                    maxday = 30;
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    maxday = 31;
                    break;
                default:
                    maxday = 32;
                    break;
            }

            // Num equals the list index, so a day's position in the picker is also the day number
            // sent by Search_Click.
            var days = Enumerable.Range(0, maxday).Select(num =>
            {
                var day = new MonthDay();
                day.Name = num.ToString();
                day.Num = num;
                return day;
            }).ToArray();

            days[0].Name = UI.Agetn_Search_AnyDay;

            // The old index is read before ItemsSource is replaced and clamped to the new length.
            // For example, day 31 (index 31) followed by a switch to April gives min(31, 30) = 30.
            int selDay = Math.Min(pickerBirthdayDay.SelectedIndex, maxday - 1);

            pickerBirthdayDay.ItemsSource = days;

            // An index of -1, meaning nothing was selected, leaves the new list at its default
            // selection.
            if (selDay >= 0)
                pickerBirthdayDay.SelectedIndex = selDay;
        }

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.dbd((ScrollViewer)sender);
        }
    }
}
