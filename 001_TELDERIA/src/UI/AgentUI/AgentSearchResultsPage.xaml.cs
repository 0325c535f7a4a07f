/*
 * Runs a contact search for a Torvono profile and shows the contacts it finds, with a progress bar
 * and a "nobody" text. The caller sets the static Profile and either Id or Details, then navigates
 * here. The constructor and OnNavigatedTo both call PerformSearch, and the requestedSearch flag
 * keeps that to one request. Replies arrive through the profile's MimSearch event and are matched
 * to the request by search id; a 30-second timer ends the wait if no reply comes. Leaving the page
 * unsubscribes the events and stops the timer, so a search still unanswered is sent again on
 * return.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using System.ComponentModel;
using System.Windows.Threading;

namespace TELDERIA.UI
{
    public partial class AgentSearchResultsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Must be set before navigating here. Every handler dereferences it, and OnNavigatedTo
        /// navigates away when it is null.
        /// </summary>
        public static TorvonoProfile Profile;

        /// <summary>
        /// Id of a saved search; when set, PerformSearch uses it and ignores Details.
        /// </summary>
        public static string Id = null;
        /// <summary>
        /// Search fields, used only when Id is null; if both are null, PerformSearch sends nothing
        /// and only the timeout ends the wait.
        /// </summary>
        public static DetailedSearch Details;
        /// <summary>
        /// Holds the search fields; PerformSearch passes them to SideChatContactsSearch in the
        /// order they are declared.
        /// </summary>
        public class DetailedSearch
        {
            public string NickName;
            public string FirName;
            public string SurName;
            public string Gender;
            public int AgeMin, AgeMax;
            public string City;
            public string Zodiac;
            public int BirthdayMonth, BirthdayDay;
            public string Country;
            public bool Online;
        }

        /// <summary>
        /// Id returned by SideChatContactsSearch for the current request; Profile_MimSearch ignores
        /// replies carrying any other id.
        /// </summary>
        uint sideChatSearchId;
        /// <summary>
        /// Created on first use in PerformSearch and set back to null whenever a search ends or the
        /// page is left, so a later search builds a fresh timer.
        /// </summary>
        System.Windows.Threading.DispatcherTimer searchTimeout;
        /// <summary>
        /// True once the current search has ended by reply, failure or timeout; it stops
        /// OnNavigatedTo and Profile_PropertyChanged from starting that search again.
        /// </summary>
        bool searchTimeoutExpired;
        /// <summary>
        /// True from sending a request until it ends; PerformSearch returns at once while it is
        /// set.
        /// </summary>
        bool requestedSearch;

        public AgentSearchResultsPage()
        {
            InitializeComponent();

            // The "nobody" text stays hidden until a search ends empty, fails or times out.
            textNobody.Visibility = Visibility.Collapsed;

            // Calling here as well as in OnNavigatedTo sends one request, because the second call
            // returns early on requestedSearch.
            if (Profile != null)
                PerformSearch();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Without a profile nothing can be searched, so the page leaves at once: back if there
            // is history, to the main page otherwise.
            if (Profile == null)
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
                base.OnNavigatedTo(e);
                return;
            }
            Profile.PropertyChanged += new PropertyChangedEventHandler(Profile_PropertyChanged);
            // Restarts a search that was still pending when the page was left.
            if (Profile.State == ClientState.Online && !searchTimeoutExpired)
                PerformSearch();
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (Profile != null)
            {
                Profile.MimSearch -= new EventHandler<DataEventArgs<TorvonoProfile.SearchResult>>(Profile_MimSearch);
                Profile.PropertyChanged -= new PropertyChangedEventHandler(Profile_PropertyChanged);
            }
            if (searchTimeout != null)
            {
                searchTimeout.Stop();
                searchTimeout = null;
            }
            // Cleared so OnNavigatedTo can send an unanswered search again; searchTimeoutExpired
            // is kept, so a finished search is not repeated.
            requestedSearch = false;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Covers a page opened while offline: when the profile's State turns Online and no search
        /// has finished, the search is sent then.
        /// </summary>
        void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Если соединение появилось, то ждём соединения, чтобы сделать поиск
            if (sender == Profile && e.PropertyName == "State" && Profile.State == ClientState.Online && !searchTimeoutExpired)
                PerformSearch();
        }

        private void PerformSearch()
        {
            if (requestedSearch)
                return;          
            
            // Only an Online profile searches; any other state shows the offline message and
            // leaves the flags as they are, so a later connect can still start it.
            switch (Profile.State)
            {
                case ClientState.Online:
                    requestedSearch = true;
                    searchTimeoutExpired = false;
                    performanceProgressBar1.IsIndeterminate = true;
                    // An existing timer is stopped and started again, which restarts its 30-second
                    // countdown.
                    if (searchTimeout != null)
                        searchTimeout.Stop();
                    else
                    {
                        searchTimeout = new System.Windows.Threading.DispatcherTimer();
                        searchTimeout.Interval = new TimeSpan(0, 0, 30);
                        searchTimeout.Tick += new EventHandler(searchTimeout_Tick);
                    }
                    searchTimeout.Start();

                    // Очищаем список контактов
                    ResultContainer.ItemsSource = new string[] { };

                    // Attached before the request is sent, so a reply raised during the call is
                    // still handled.
                    Profile.MimSearch += new EventHandler<DataEventArgs<TorvonoProfile.SearchResult>>(Profile_MimSearch);

                    try
                    {
                        // Если есть ID сохраненного (сохраняемого) поиска, то выполняем его
                        if (Id != null)
                            sideChatSearchId = Profile.SideChatContactsSearch(Id);

                        // Если есть параметры дополнительного поиска, то выполняем его
                        else if (Details != null)
                            sideChatSearchId = Profile.SideChatContactsSearch(Details.NickName, Details.FirName, Details.SurName, Details.Gender, Details.AgeMin, Details.AgeMax, Details.City, Details.Zodiac, Details.BirthdayMonth, Details.BirthdayDay, Details.Country, Details.Online);
                    }
                    catch
                    {
                        // A failed request ends the search as a timeout would: the timer is
                        // dropped, the search is marked finished and the "nobody" text is shown.
                        searchTimeout.Stop();
                        searchTimeout = null;
                        requestedSearch = false;
                        searchTimeoutExpired = true;
                        performanceProgressBar1.IsIndeterminate = false;
                        textNobody.Visibility = Visibility.Visible;
                    }
                    break;
                default:
                    // Если не подключено, то не пытаемся ничего делать
                    MessageBox.Show(String.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                    break;
            }
        }

        /// <summary>
        /// Fires 30 seconds after the request if no matching reply came; it ends the search as
        /// empty and marks it finished so it is not restarted.
        /// </summary>
        void searchTimeout_Tick(object sender, EventArgs e)
        {
            searchTimeout.Stop();
            searchTimeout = null;
            searchTimeoutExpired = true;
            requestedSearch = false;
            performanceProgressBar1.IsIndeterminate = false;
            textNobody.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The handler removes itself on the first matching reply, so any later reply with the same
        /// id is not handled.
        /// </summary>
        void Profile_MimSearch(object sender, DataEventArgs<TorvonoProfile.SearchResult> e)
        {
            // Если в информации о результатах поиска ID поиска тот же, 
            // что и у того, что вернул метод, который начал этот поиск, 
            // то показываем спсиок найденных контактов из содержимого результатов поиска 
            // в поле результатов поиска.
            if (e.Data.SearchId == sideChatSearchId)
            {
                Profile.MimSearch -= new EventHandler<DataEventArgs<TorvonoProfile.SearchResult>>(Profile_MimSearch);

                // State and controls are changed through the page's Dispatcher, so this work runs
                // on the UI thread whatever thread raised the event.
                Dispatcher.BeginInvoke(delegate
                {
                    if (searchTimeout != null)
                        searchTimeout.Stop();
                    searchTimeout = null;
                    requestedSearch = false;
                    searchTimeoutExpired = true;
                    performanceProgressBar1.IsIndeterminate = false;

                    // An empty Contacts list leaves the list cleared by PerformSearch and shows
                    // the "nobody" text instead.
                    if (e.Data == null || e.Data.Contacts.Count == 0)
                    {
                        textNobody.Visibility = Visibility.Visible;
                        return;
                    }
                    ResultContainer.ItemsSource = e.Data.Contacts;
                    textNobody.Visibility = Visibility.Collapsed;
                });
            }
        }
        // Animation of the pressing
        private void MouseDownDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// The release animation runs on both mouse up and mouse leave, so a press dragged off the
        /// item still restores it.
        /// </summary>
        private void MouseUpDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void MouseLeaveDefaultAnimation(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// Enables Add only for a contact the profile lacks, checked by HasContact on the contact's
        /// Id; a menu without a contact or an item named Add is left as it is.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu == null)
                return;
            torvonoContact contact = menu.DataContext as torvonoContact;
            if (contact == null)
                return;
            MenuItem addItem = menu.FindName("Add") as MenuItem;
            if (addItem != null)
                addItem.IsEnabled = !Profile.HasContact(contact.Id, false);
        }

        /// <summary>
        /// The loop body always returns, so it runs at most once; the contact is the sender's
        /// DataContext if the sender is a Grid, otherwise its parent's.
        /// </summary>
        private void ContactInfo_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            while (element != null)
            {
                torvonoContact contact = element is Grid ? (element as Grid).DataContext as torvonoContact : (element.Parent as FrameworkElement).DataContext as torvonoContact;
                if (contact != null)
                    Helper.Navigate.Profile(this, contact);
                return;
            }
        }

        /// <summary>
        /// Here the contact always comes from the parent's DataContext, and the add-contact page
        /// gets the page's Profile.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            while (element != null)
            {
                torvonoContact contact = (element.Parent as FrameworkElement).DataContext as torvonoContact;
                if (contact != null)
                    Helper.Navigate.AddContact(this, Profile, contact);
                return;
            }
        }

        /// <summary>
        /// Same lookup as ContactInfo_Click, so tapping an item opens that contact's profile.
        /// </summary>
        private void ContactItemTemplateRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            while (element != null)
            {
                torvonoContact contact = element is Grid ? (element as Grid).DataContext as torvonoContact : (element.Parent as FrameworkElement).DataContext as torvonoContact;
                if (contact != null)
                    Helper.Navigate.Profile(this, contact);
                return;
            }
        }

        /// <summary>
        /// Runs from Loaded, so the list exists when it is handed to the helper.
        /// </summary>
        private void ResultContainer_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.AutoStyleApplicationBarForScrollviewer(ResultContainer);
        }
    }
}
