/*
 * Runs a paged contact search for the WIM profile whose Login matches the "profile" query value.
 * Pressing Enter in the keyword box creates a new SearchResultsCollection and sends two requests:
 * a direct lookup of the keyword (GetGroupId, answered through the static ContactFullInfoReceived
 * event) and the first page of search results (SearchContacts, answered through SearchCompleted).
 * Each response handler checks that the response's Tag is the current Results collection,
 * unsubscribes itself and applies its changes on the dispatcher; a direct match is put at index 0
 * and shifts paging by _subRequestIndex. Scrolling near the end of the list raises GettingItem,
 * which requests the next page, and a profile that comes back Online repeats a page that was not
 * filled. The wait flags and _resultsLocker keep the event subscriptions in step when the user
 * leaves the page and returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using System.ServiceModel.Web;

using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Controls;

using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using TELDERIA.Communicator;
using TELDERIA.Properties;
using TELDERIA.Data;

namespace TELDERIA.UI
{
	public partial class IcqSearchContactsPage : PhoneApplicationPage
	{
        /// <summary>
        /// Resolved in OnNavigatedTo; every request and every event subscription on this page goes
        /// through it.
        /// </summary>
        private TELDERIA.Server.Wim.WimProfile _currentProfile;
		private SearchCriteriaEditor _searchCriteria = new SearchCriteriaEditor();
        SearchResultsCollection _searchResults;
        DispatcherTimer timer;

		public IcqSearchContactsPage()
		{	
			InitializeComponent();
            _searchCriteria = new SearchCriteriaEditor();
		    // The bound editor's Instance carries the Keyword and criteria sent with each request.
		    LayoutRoot.DataContext = _searchCriteria;
            
            // One-shot fallback that stops the busy indicator 15 seconds after a page request if
            // nothing else has.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(15);
            timer.Tick += new EventHandler(OnTimerTick);

            Loaded += IcqSearchContactsPage_Loaded;
		}

        private void IcqSearchContactsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the restyling runs only on the first load.
            Loaded -= IcqSearchContactsPage_Loaded;
            // First throws if ResultContainer's visual tree holds no ScrollViewer yet, so this
            // depends on the list template being applied by Loaded.
            ScrollViewer scrollViewer = (ScrollViewer)Helper.Descendants(ResultContainer, a => a is ScrollViewer).First();
            scrollViewer.Style = Application.Current.Resources["ListBoxScrollViewer_ScrollViewer"] as Style;
        }

        /// <summary>
        /// Guards the wait flags, subscription changes and paging fields; it is taken on the
        /// calling thread and again inside the dispatched callbacks.
        /// </summary>
        object _resultsLocker = new object();
        public SearchResultsCollection Results
        {
            get { return _searchResults; }
            set
            {
                // Moves the GettingItem subscription from the old collection to the new one, so a
                // discarded collection no longer triggers page loads.
                if (_searchResults != null)
                    _searchResults.GettingItem -= this.Results_GettingItem;
                _searchResults = value;
                if (_searchResults != null)
                    _searchResults.GettingItem += this.Results_GettingItem;
            }
        }

        /// <summary>
        /// Upper limit for _count, whatever total the server reports.
        /// </summary>
        private const int MaxResultsCount = 200;
        private const int ResultPageSize = 20;
        /// <summary>
        /// Number of items before the end of the list at which the next page is requested.
        /// </summary>
        private static readonly int ResultPreloadBoundary = 5;

        private bool _waitForGetMemberDirResponse;
        private bool _waitForSearchMemberDirResultData;
        /// <summary>
        /// Total results the server reports, capped at MaxResultsCount.
        /// </summary>
        private int _count;
        /// <summary>
        /// Server offset just after the last page received (NSkipped plus items returned).
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// 1 once a direct keyword match sits at the top of the list, so a list index is one ahead
        /// of the server index.
        /// </summary>
        private int _subRequestIndex;
        /// <summary>
        /// Offset and size of the last page requested; used to repeat it on reconnect and to avoid
        /// asking for it twice.
        /// </summary>
        private int _requestedIndex;
        private int _requestedCount;
		/// <summary>
		/// Works only while Online: it subscribes before sending, records the page, sets the wait
		/// flag so navigation can detach and reattach the handler, and passes Results as the tag
		/// the handler compares against. When offline it shows a message and records nothing.
		/// </summary>
		private void Search(int index, int count)
		{
            switch (_currentProfile.State)
			{
                case ClientState.Online:
                    _currentProfile.SearchCompleted += new EventHandler<DataEventArgs<SearchMemberDirResultData>>(SearchMemberDirResultData_SearchMemberDirResultData);
                    _requestedCount = count;
                    _requestedIndex = index;
                    _waitForSearchMemberDirResultData = true;
                    _currentProfile.SearchContacts(count, index, _searchCriteria.Instance, Results);
                    performanceProgressBar1.IsIndeterminate = true;
                    textNobody.Visibility = Visibility.Collapsed;
                    timer.Start();
					break;
				default:
					MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
					break;
			}
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{   
			string sProfileLogin = NavigationContext.QueryString["profile"];
            // With no matching profile the page navigates back, or to the main page, and returns
            // before any subscription is made.
            _currentProfile = AppData.Instance.Profiles.OfType<TELDERIA.Server.Wim.WimProfile>().FirstOrDefault(a => a.Login == sProfileLogin);
            if (_currentProfile == null)
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
                return;
            }
		  
			_currentProfile.PropertyChanged += CurrentPropileStatusChanged;
            
            // OnNavigatedFrom detaches these handlers but leaves the flags set, so requests still
            // pending when the page was left are picked up again here.
            if (_waitForGetMemberDirResponse)
                TELDERIA.Server.Wim.WimProfile.ContactFullInfoReceived += GetMemberDirResponse_SearchMemberDirResultData;
            
            if (_waitForSearchMemberDirResultData)
                _currentProfile.SearchCompleted += new EventHandler<DataEventArgs<SearchMemberDirResultData>>(SearchMemberDirResultData_SearchMemberDirResultData);
			
            base.OnNavigatedTo(e);

            // The sync button is hidden when sync is unavailable or a group named "Phone Contacts"
            // (case-insensitive) already exists.
            bool phoneGroupExists = _currentProfile.Groups.Any(a => String.Equals(a.Name, "Phone Contacts", StringComparison.InvariantCultureIgnoreCase));
            if (SyncAB.Visibility == Visibility.Visible &&
                (!_currentProfile.AddressBookSynchonizationAvailable || phoneGroupExists))
            {
                SyncAB.Visibility = Visibility.Collapsed;
            }
        }
		
		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			// Null when OnNavigatedTo left the page before resolving a profile.
			if (_currentProfile != null)
				_currentProfile.PropertyChanged -= CurrentPropileStatusChanged;

		    // Uses the same lock as the response handlers, so a flag and its subscription are read
		    // and changed together.
		    lock (_resultsLocker)
		    {
		        if (_waitForGetMemberDirResponse)
		            TELDERIA.Server.Wim.WimProfile.ContactFullInfoReceived -= GetMemberDirResponse_SearchMemberDirResultData;
		        if (_waitForSearchMemberDirResultData)
		            _currentProfile.SearchCompleted -= SearchMemberDirResultData_SearchMemberDirResultData;
            }

			base.OnNavigatedFrom(e);
		}

		private void Keyword_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
			{
				ResultContainer.Focus();
				
				// Hide button switch
				SyncAB.Visibility = Visibility.Collapsed;
				AttachServices.Visibility = Visibility.Collapsed;
                if (_currentProfile.State == ClientState.Online)
                {
                    lock (_resultsLocker)
                    {
                        // A fresh collection makes any late response for an earlier search fail
                        // the Tag check and be ignored.
                        Results = new SearchResultsCollection();
                        ResultContainer.ItemsSource = Results;
                        
                        _waitForGetMemberDirResponse = true;
                        TELDERIA.Server.Wim.WimProfile.ContactFullInfoReceived += GetMemberDirResponse_SearchMemberDirResultData;
                        
                        // The direct keyword lookup, tagged with the same Results collection.
                        _currentProfile.GetGroupId(_searchCriteria.Instance.Keyword, Results);

                        // Paging restarts at offset 0 with a first page of ResultPageSize items.
                        _subRequestIndex = 0;
                        _nextIndex = 0;
                        _count = 0;
                        Search(0, ResultPageSize);
                    }
                }
                else
                {
                    ResultContainer.ItemsSource = null;
                    textNobody.Visibility = Visibility.Visible;
                    SearchSubtitle.Visibility = Visibility.Collapsed;
                    MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                }
			}
			// Runs on every key: the subtitle shows only while there are no results and the
			// keyword is empty.
			if ((Results == null || Results.Count == 0) && string.IsNullOrEmpty(_searchCriteria.Instance.Keyword))
            {
                SearchSubtitle.Visibility = Visibility.Visible;
                textNobody.Visibility = Visibility.Collapsed;
			}
			else
				SearchSubtitle.Visibility = Visibility.Collapsed;
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			DispatcherTimer th = timer;
			// Stopped on the first tick, so each Search call gives one timeout.
			th.Stop();
            performanceProgressBar1.IsIndeterminate = false;
            // Only when nothing has arrived does the page choose between the subtitle (empty
            // keyword) and the "nobody" text.
            if (Results == null || Results.Count == 0)
            {
                if (string.IsNullOrEmpty(_searchCriteria.Instance.Keyword))
                {
                    SearchSubtitle.Visibility = Visibility.Visible;
                    textNobody.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SearchSubtitle.Visibility = Visibility.Collapsed;
                    textNobody.Visibility = Visibility.Visible;
                }
            }
		}
		
		private void Keyword_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				// Pushes the text into the bound criteria on every keystroke, so Keyword holds the
				// current text when Enter is handled.
				tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			}
		}
		
		private void CurrentPropileStatusChanged(object sender, PropertyChangedEventArgs e)
		{
            if (_currentProfile == sender && e.PropertyName == "State")
			{
                // Repeats the last page if it was not filled. Example: last request index 20,
                // count 20, giving 40; with 30 items and a keyword match, 40 > 30 + 1, so
                // Search(20, 20) runs again.
                if (_currentProfile.State == ClientState.Online && Results != null &&
                    _requestedIndex + _requestedCount > Results.Count + _subRequestIndex)
				{
					Search(_requestedIndex, _requestedCount);
				}
			}
		}

		void GetMemberDirResponse_SearchMemberDirResultData(object sender, DataEventArgs<GetMemberDirResponse> e)
		{
		    lock (_resultsLocker)
		    {
		        // ContactFullInfoReceived is static, so responses for every profile and every
		        // earlier search arrive here and are filtered out.
		        if (sender != _currentProfile) return;
		        if (e.Data.Tag != Results) return;
		        TELDERIA.Server.Wim.WimProfile.ContactFullInfoReceived -= GetMemberDirResponse_SearchMemberDirResultData;
		        _waitForGetMemberDirResponse = false;

                SearchResultItem keywordUser = null;
		        if (e.Data != null && e.Data.data != null && e.Data.data.infoArray != null &&
		            e.Data.data.infoArray.Length > 0)
		        {
		            // List index 1 now corresponds to server index 0.
		            _subRequestIndex = 1;
		            keywordUser = new SearchResultItem(_currentProfile, e.Data.data.infoArray[0].Profile);
		        }

		        // Changes to the bound collection and the controls are made on the UI thread.
		        this.Dispatcher.BeginInvoke(
		            () =>
		                {
		                    if (keywordUser != null)
		                    {
		                        // The search page may already have added the same AimId; that copy
		                        // is removed so the match appears once, at the top.
		                        var existed = Results.FirstOrDefault(a => a.AimId == keywordUser.AimId);
		                        if (existed != null)
		                            Results.Remove(existed);
		                        Results.Insert(0, keywordUser);
		                    }
		                    SearchSubtitle.Visibility = Visibility.Collapsed;                            
		                    lock (_resultsLocker)
		                    {
		                        // The "nobody" text stays hidden while the result page is still
		                        // pending.
		                        textNobody.Visibility = _waitForSearchMemberDirResultData || (Results != null && Results.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
                            }
		                });
		    }
        }
        
        void SearchMemberDirResultData_SearchMemberDirResultData(object sender, DataEventArgs<SearchMemberDirResultData> e)
        {
            lock (_resultsLocker)
            {
                if (sender != _currentProfile) return;
                if (e.Data.Tag != Results) return;
                _currentProfile.SearchCompleted -= SearchMemberDirResultData_SearchMemberDirResultData;
                _waitForSearchMemberDirResultData = false;
                SearchResultItem[] subList = null;
                if (e.Data != null && e.Data.data != null && e.Data.data.results != null && e.Data.data.results.InfoArray != null)
                {
                    // Example: NTotal 350 gives _count 200; NSkipped 20 with 20 items gives
                    // _nextIndex 40.
                    _count = Math.Min(e.Data.data.results.NTotal, MaxResultsCount);
                    _nextIndex = e.Data.data.results.NSkipped + e.Data.data.results.InfoArray.Count;
                    subList = e.Data.data.results.InfoArray.Select<MemberDirInfo, SearchResultItem>(a => new SearchResultItem(_currentProfile, a.Profile)).ToArray();
                }
                this.Dispatcher.BeginInvoke(
                    () =>
                    {
                        if (subList != null)
                        {
                            // Items already in the list, such as the keyword match, are skipped.
                            foreach (var item in subList)
                                if (Results.FirstOrDefault(a => a.AimId == item.AimId) == null)
                                    Results.Add(item);
                        }
                        SearchSubtitle.Visibility = Visibility.Collapsed;      
                        performanceProgressBar1.IsIndeterminate = false;

                        lock (_resultsLocker)
                        {
                            // The "nobody" text stays hidden while the direct lookup is still
                            // pending.
                            textNobody.Visibility = _waitForGetMemberDirResponse || (Results != null && Results.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
                        }
                    }
                    );
                
            }
        }

		void Results_GettingItem(object sender, SearchResultsGettingItemEventArgs e)
		{
            // Events from a collection that has been replaced are ignored.
            if (sender != Results)
                return;
            lock (_resultsLocker)
            {
                int subIndex = e.Index - _subRequestIndex;
                // Example: 21 items including a keyword match, _count 200, last request 0 and 20.
                // At e.Index 20, 20 >= 15, subIndex 19 < 199 and 19 >= 19, so Search(20, 20) runs;
                // after that the third test needs subIndex >= 39, so the same page is not
                // requested again.
                if (e.Index >= Results.Count - 1 - ResultPreloadBoundary &&
                    subIndex < _count - 1 &&
                    subIndex >= _requestedIndex + _requestedCount - 1)
                    Search(_nextIndex, ResultPageSize);
            }
		}

		void ContactInfo_Click(object sender, RoutedEventArgs e)
		{
			var container = sender as FrameworkElement;
			if (container == null) return;
			// Each list item's DataContext is its SearchResultItem; tapping opens that contact's
			// profile page.
			var user = container.DataContext as SearchResultItem;
			if (user == null) return;

            Helper.Navigate.Profile(this, _currentProfile, user.AimId, false);
		}
		
		void Add_Click(object sender, RoutedEventArgs e)
		{
			var container = sender as FrameworkElement;
			if (container == null) return;
			var user = container.DataContext as SearchResultItem;
			if (user == null) return;

            // Opens the add-contact page with the result's AimId and FriendlyName.
            Helper.Navigate.AddContact(this, _currentProfile, user.AimId, user.FriendlyName);
        }

		private void Keyword_LostFocus(object sender, RoutedEventArgs e)
		{
            // Restores the text box's normal theme when focus leaves it.
            Helper.RefreshControlToOldTheme(sender as Control);
		}

		private void Keyword_GotFocus(object sender, RoutedEventArgs e)
		{
            // Switches the text box to its focused theme.
            Helper.RefreshControlToNewTheme(sender as Control);
		}

		private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
            // Plays the tile press effect; release plays on button up or pointer leave, so sliding
            // off a tile does not leave it pressed.
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
		}

		private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
		{
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void grid1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
            var container = sender as FrameworkElement;
            if (container == null) return;
            var user = container.DataContext as SearchResultItem;
            if (user == null) return;

            Helper.Navigate.Profile(this, _currentProfile, user.AimId, false);
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			var gm = sender as ContextMenu;
			if (gm == null) return;
			var ri = gm.DataContext as SearchResultItem;
			if (ri == null) return;

			var menuItem = gm.FindName("Add") as MenuItem;
			if (menuItem != null)
			{
                // Adding is allowed only while Online and when the profile does not already hold
                // this contact.
                menuItem.IsEnabled = _currentProfile.State == ClientState.Online && !_currentProfile.HasContact(ri.AimId, false);
			}
			menuItem = gm.FindName("ContactInfo") as MenuItem;
			
            if (menuItem != null)
            {
                // Contact info is enabled only while Online.
                menuItem.IsEnabled = _currentProfile.State == ClientState.Online;
            }
		}

		private void AttachServices_Click(object sender, RoutedEventArgs e)
		{
			if (_currentProfile == null) return;
			switch (_currentProfile.State)
			{
                case ClientState.Online:

                    // Logs the click to Flurry statistics, then opens the user's own profile page.
                    AppStatistics.Flurry.IcqSearchAttachServicesClicked();

                    Helper.Navigate.Profile(this, _currentProfile, _currentProfile.Id, true, 1);
					break;
				default:
					MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
					break;
			}
		}

		private void SyncAB_Click(object sender, RoutedEventArgs e)
		{
			if (_currentProfile == null) return;
			switch (_currentProfile.State)
			{
				case ClientState.Online:
                    // Sync runs only when the profile reports it as available; the button is then
                    // hidden.
                    if (_currentProfile.AddressBookSynchonizationAvailable)
                    {
                        AppStatistics.Flurry.SyncABClicked(true);

                        Helper.AllowAddressBookSynchronization(this, _currentProfile);
                        SyncAB.Visibility = Visibility.Collapsed;
                    }
					break;
				default:
					MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
					return;
			}
		}

		private void ResultContainer_Loaded(object sender, RoutedEventArgs e)
		{
            // Styles the application bar to match the result list's scroll viewer.
            Helper.AutoStyleApplicationBarForScrollviewer(ResultContainer);
		}
	}
}
