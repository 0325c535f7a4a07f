// WimProfile members that the other parts call but no part declared (names joined to the values that exist, the missing requests), and the small types its event handlers use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Phone.UserData;
using TELDERIA.Data;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    public partial class WimProfile : ProfileBase, IContactCommonInfo
    {
        #region One value, the names the parts read it under
        internal static string btx { get { return DevId; } }
        internal static string developerId { get { return DevId; } }
        internal static string DevKey { get { return DevId; } }
        internal static string ClientKey { get { return DevId; } }
        internal static string btz { get { return RequestDataType; } }
        internal static string deviceId { get { return RequestDataType; } }
        internal static string ResponseFormat { get { return RequestDataType; } }
        internal static string bty { get { return ClientName; } }
        internal static string bua { get { return AppData.AppVersion.ToString(); } }
        internal static string bub { get { return FetchEvents; } }
        internal static string buc { get { return DefaultService; } }
        internal static string bud { get { return RequestFilteredEvents; } }
        internal static string bue { get { return FetchMethodStateValues; } }
        internal static readonly string bug = string.Empty;
        internal static readonly string buh = "0";

        /// <summary>
        /// Milliseconds added to the server's timeToNextFetch before the next fetch.
        /// </summary>
        internal const int FetchDelayInMs = 500;

        internal string AuthNHost { get { return OurApiBaseUrl; } }
        internal string bun { get { return ApiBaseUrl; } set { ApiBaseUrl = value; } }
        internal string WIM_URL { get { return ApiBaseUrl; } }
        internal string WhoUrl { get { return ApiBaseUrl; } }
        internal ICollection<HttpWebRequest> bup { get { return RequestQueue; } }
        internal ICollection<HttpWebRequest> InternalPendingRequests { get { return RequestQueue; } }
        internal Statuses.ClientStatusGeneral bvv { get { return Status; } }
        internal LoginClientResponseData fkp { get { return UserLoginData; } }
        private ClientLoginMethod WimProfileHelperM { get { return loginClientMethod; } }
        private BitmapImage MyStateIcon { set { StateIcon = value; } }
        private GroupBase FavoriteGroup { get { return NotInList; } }

        public ServicesConfiguration ServicesConfiguration
        {
            get { return _servicesConfiguration; }
            set { _servicesConfiguration = value; }
        }

        internal static string GenerateSignature(string key, string data) { return BinaryToBase64EncryptedString(key, data); }
        internal static string GetSigmature(string key, string data) { return BinaryToBase64EncryptedString(key, data); }
        internal static string ComputeSignature(string key, string data) { return BinaryToBase64EncryptedString(key, data); }
        internal static string bxj(string key, string data) { return BinaryToBase64EncryptedString(key, data); }
        #endregion

        #region Session
        /// <summary>
        /// Signs in and starts a session when there is none, otherwise keeps the events poll going.
        /// </summary>
        void StartPollingThread()
        {
            if (SessionState == null)
                startSessionMethod.Start();
            else
                fetchEventsMethod.Fetch();
        }

        /// <summary>
        /// Stops the events poll and ends the session on the server; the profile is then offline.
        /// </summary>
        void StopPollingThread()
        {
            fetchEventsMethod.Reset();
            endSessionMethod.End();
            startSessionMethod.Reset();
            OnPropertyChanged("State");
        }

        protected override bool IsEndingSession
        {
            get { return endSessionMethod.IsBusy; }
        }

        /// <summary>
        /// Tells the server where to push notices for this session.
        /// </summary>
        /// <summary>
        /// A change of the notification settings (push on or off) is told to the server at once.
        /// </summary>
        internal override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            UpdatePushNotificationToken(PushService.Token);
        }

        void UpdatePushNotificationToken(string token)
        {
            if (SessionState == null || token == null)
                return;
            bool on = AppData.Instance == null || AppData.Instance.Settings == null || AppData.Instance.Settings.PushNotificationsOn;
            new SetSessionParamsRequest(this).SetSessionParams(on ? NotificationMode.MicrosoftPushNotification : NotificationMode.Disabled,
                PushNotificationMode.ToastAndTile, token, HasUnreadTileImage, HasUnreadTileImageBackContent, null, null, null, null, null, null, null, null);
        }
        #endregion

        #region Member directory
        /// <summary>
        /// A page of the member directory search; SearchCompleted gives it with the tag.
        /// </summary>
        internal void SearchContacts(int count, int index, WimSearchCriteria criteria, object tag)
        {
            searchMemberDirMethod.Search(count, index, criteria, tag);
        }

        /// <summary>
        /// A member's full directory entry; ContactFullInfoReceived gives it with the tag.
        /// </summary>
        internal void GetUserInfo(string aimId, object tag)
        {
            var method = new GetMemberDirRequest(this);
            method.ResponseReceived += GetMemberDirMethod_ResponseReceived;
            method.GetMemberDir(MemberDirInfoLevel.Full, aimId, tag);
        }

        /// <summary>
        /// The member whose id is the search keyword itself, as GetUserInfo.
        /// </summary>
        internal void GetGroupId(string keyword, object tag)
        {
            GetUserInfo(keyword, tag);
        }

        /// <summary>
        /// Synchronising the phone contacts is offered until it runs: it needs the user's consent and a phone
        /// number attached to the account (Helper.AllowAddressBookSynchronization asks for what is missing).
        /// </summary>
        internal bool AddressBookSynchonizationAvailable
        {
            get { return !AddressBookSynchronizationAllowed || !IsPhoneNumberAttached; }
        }
        #endregion

        #region Raising the profile's events
        void OnContactFullInfoReceived(DataEventArgs<GetMemberDirResponse> e)
        {
            var handler = ContactFullInfoReceived;
            if (handler != null)
                handler(this, e);
        }

        void OnSearchComplete(SearchMemberDirResultData data)
        {
            var handler = SearchCompleted;
            if (handler != null)
                handler(this, new DataEventArgs<SearchMemberDirResultData>(data));
        }

        /// <summary>
        /// The list has changed: each contact shows its last message or status line again.
        /// </summary>
        void OnContactsLastMessage()
        {
            foreach (var contact in Groups.SelectMany(g => g.Contacts))
                contact.UpdateInfo();
        }
        #endregion

        #region Contact list operations
        internal GroupBase CreateVirtualGroup(WimContact contact) { return MoveToNotInList(contact); }

        /// <summary>
        /// With create, an unknown id (a message from someone not in the list) gets a new contact in the "not in list" group.
        /// </summary>
        public override ContactBase GetContactById(string id, bool create = false)
        {
            ContactBase contact = base.GetContactById(id, create);
            if (contact != null || !create || string.IsNullOrEmpty(id))
                return contact;
            contact = new WimContact(this) { Id = id, DisplayName = id };
            MoveToNotInList(contact);
            return contact;
        }
        internal override void AddContact(GroupBase group, string id, string friendlyName, string authMessage) { addBuddyMethod.AddBuddy(id, group.Name, friendlyName, authMessage); }
        internal override void RemoveContact(ContactBase contact) { new RemoveBuddyRequest(this).RemoveBuddy(contact.Id); }
        internal override void MoveToGroup(ContactBase contact, GroupBase group) { new MoveBuddyFromOneGroupToOtherRequest(this).MoveBuddyFromOneGroupToOther(contact.Id, contact.GetGroup(false).Name, group.Name, null, null); }
        internal override void AddGroup(string name) { new AddGroupMethod(this).AddGroup(name); }
        internal override void RemoveGroup(GroupBase group) { new RemoveGroupMethod(this).RemoveGroup(group.Name); }
        internal override void RenameGroup(GroupBase group, string name) { new RenameGroupMethod(this).Rename(group.Name, name); }
        internal override void AuthReply(ContactBase contact, bool accept) { new AuthorizeUserMethod(this).Authorize(contact.Id, accept); }
        internal override void AuthRequest(ContactBase contact, string message) { new RequestAuthorizationRequest(this).RequestAuthorization(contact.Id, message); }
        internal override void SetContactPhone(ContactBase contact, string phones) { setBuddyAttributeMethod.SetBuddyAttribute(contact.Id, null, null, null, null, phones, null); }
        internal override void RequestContactInfo(string id, string tag) { getPresenceMethod.Get(id, tag); }
        #endregion

        /// <summary>
        /// Asks for a contact's expression (avatar) of the given type; the callback gets the expressions, null when there are none.
        /// </summary>
        internal void RequestBigBuddyIcon(string aimId, ExpressionType type, Action<Expression[]> callback)
        {
            var method = new GetExpressionMethod(this);
            method.ResponseReceived += (s, e) => callback(e.Data.data == null ? null : e.Data.data.expressions);
            method.Get(aimId, type, null);
        }

        internal void RequestExpression(string aimId, ExpressionType type, Action<Expression[]> callback) { RequestBigBuddyIcon(aimId, type, callback); }

        /// <summary>
        /// True once the session's own info carries an attached phone number.
        /// </summary>
        internal bool IsPhoneNumberAttached
        {
            get { return SessionState != null && SessionState.data != null && SessionState.data.myInfo != null && !string.IsNullOrEmpty(SessionState.data.myInfo.AttachedPhoneNumber); }
        }

        /// <summary>
        /// Reads the phone's contacts and sends them up with their numbers; the server gives them back in its
        /// "Phone Contacts" group with the buddy list.
        /// </summary>
        internal void StartAddressBookSynchronization()
        {
            var addressBook = new Contacts();
            addressBook.SearchCompleted += (s, e) => new UpdatePhoneContactsMethod(this).Update(e.Results.Select(contact => new UpdatePhoneContactsItem
            {
                Friendly = contact.DisplayName,
                Phones = contact.PhoneNumbers.Select(number => new Phone { PhoneNumber = number.PhoneNumber, Type = number.Kind.AsWimPhoneType() }).ToArray()
            }).ToArray());
            addressBook.SearchAsync(string.Empty, FilterKind.None, null);
        }
        /// <summary>Updates the own member-directory profile (first and last name, ...).</summary>
        public void UpdateProfile(Dictionary<string, string> values) { updateMemberDirMethod.UpdateMemberDir(values); }

        /// <summary>Sends what the edited own profile changed from the saved one; false when nothing did.</summary>
        public bool UpdateProfile(MemberDirProfile saved, MemberDirProfile edited) { return updateMemberDirMethod.UpdateMemberDir(saved, edited); }

        /// <summary>Ends the session on the server (after a phone is attached); the profile is then offline.</summary>
        internal void bye() { StopPollingThread(); }

        /// <summary>
        /// Attaches the number that the state's SMS validation was sent to, with the code from the SMS;
        /// PhoneNumberAttached tells the result.
        /// </summary>
        internal void attachPhoneNumber(PhoneRegistrationState state, string smsCode) { new AttachPhoneNumberMethod(this).Attach(state, smsCode); }

        /// <summary>
        /// Signs in to the account given and has the phone of this (phone-made) account moved to it:
        /// replied gets the server's answer, loginFailed a refused sign-in.
        /// </summary>
        internal void UpdateAccountAsync(string login, string password, EventHandler<DataEventArgs<WimResponseBase>> replied, EventHandler loginFailed)
        {
            var method = new ReplaceAccountMethod(this);
            method.ResponseReceived += replied;
            method.LoginFailed += loginFailed;
            method.SignIn(login, password);
        }

        #region Requests the tree gives no class for
        // The phone registration service's attach, signed in by the session's token as its replaceAccount is.
        private class AttachPhoneNumberMethod : WimMethodBase<WimResponseBase>
        {
            AttachPhoneNumberResult result = AttachPhoneNumberResult.NetworkError;

            public AttachPhoneNumberMethod(WimProfile owner) : base(owner) { }

            public void Attach(PhoneRegistrationState state, string smsCode)
            {
                string body = string.Format("a={0}&f={1}&k={2}&msisdn={3}&sms_code={4}&trans_id={5}", Uri.EscapeDataString(Owner.LoginState.data.token.a),
                    btz, btx, Uri.EscapeDataString(state.MSISDN), Uri.EscapeDataString(smsCode ?? ""), Uri.EscapeDataString(state.ValidationTransId));
                InvokePost("https://registration.example/smsreg/attachPhoneNumber.php", body, state.MSISDN);
            }

            protected override void OnBeforeRequest(HttpWebRequest request)
            {
                request.ContentType = "application/x-www-form-urlencoded";
            }

            protected override void OnResponseReceived(WimResponseBase response)
            {
                // The own info carries the number from now on.
                if (Owner.SessionState != null)
                    Owner.SessionState.data.myInfo.AttachedPhoneNumber = (string)response.Tag;
                result = AttachPhoneNumberResult.Success;
                base.OnResponseReceived(response);
            }

            protected override void OnError(WimResponseBase response)
            {
                // 409: the number belongs to another account; 400: a wrong code or transaction.
                result = response.statusCode == 409 ? AttachPhoneNumberResult.AlreadyAttached
                    : response.statusCode == 400 ? AttachPhoneNumberResult.SmsError : AttachPhoneNumberResult.NetworkError;
            }

            protected override void OnComplete()
            {
                base.OnComplete();
                var handler = Owner.PhoneNumberAttached;
                if (handler != null)
                    handler(Owner, new DataEventArgs<AttachPhoneNumberResult>(result));
            }
        }

        // buddylist/updatePhoneContacts: the phone's contacts, the items in JSON under their field names.
        private class UpdatePhoneContactsMethod : WimMethodBase<WimResponseBase>
        {
            public UpdatePhoneContactsMethod(WimProfile owner) : base(owner) { }

            public void Update(UpdatePhoneContactsItem[] items)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                var json = new MemoryStream();
                __карта_хэшей_перечислений.получить_сериализатор(typeof(UpdatePhoneContactsItem[])).WriteObject(json, items);
                InvokePost(string.Format("{0}buddylist/updatePhoneContacts", Owner.bun), string.Format("f={0}&aimsid={1}&contacts={2}",
                    btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(Encoding.UTF8.GetString(json.ToArray()))), null);
            }

            protected override void OnBeforeRequest(HttpWebRequest request)
            {
                request.ContentType = "application/x-www-form-urlencoded";
            }
        }

        // Paths follow the neighbours: {api base}<area>/<verb>?f=&aimsid=...
        private class EndSessionMethod : WimMethodBase<WimResponseBase>
        {
            public EndSessionMethod(WimProfile owner) : base(owner) { }

            public void End()
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}aim/endSession?f={1}&aimsid={2}", Owner.bun, btz, Owner.SessionState.data.aimsid), null);
            }

            protected override void OnComplete()
            {
                base.OnComplete();
                // A profile closing with the app is closed now (IsEndingSession).
                Owner.OnPropertyChanged("State");
            }
        }

        private class GetExpressionMethod : WimMethodBase<GetExpressionResponse>
        {
            public GetExpressionMethod(WimProfile owner) : base(owner) { }

            public void Get(string aimId, ExpressionType type, object tag)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}expressions/get?f={1}&aimsid={2}&t={3}&type={4}",
                    Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(aimId), EnumProcessor.EnumToString(type)), tag);
            }
        }

        private class GetMyInfoMethod : WimMethodBase<SetStateResponse>
        {
            public GetMyInfoMethod(WimProfile owner) : base(owner) { }

            public void Execute()
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}aim/getMyInfo?f={1}&aimsid={2}", Owner.bun, btz, Owner.SessionState.data.aimsid), null);
            }
        }

        private class GetBuddyListMethod : WimMethodBase<GetBuddyListResponse>
        {
            public GetBuddyListMethod(WimProfile owner) : base(owner) { }

            public void Execute()
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}buddylist/getBuddyList?f={1}&aimsid={2}", Owner.bun, btz, Owner.SessionState.data.aimsid), null);
            }
        }

        private class SetTypingMethod : WimMethodBase<WimResponseBase>
        {
            public SetTypingMethod(WimProfile owner) : base(owner) { }

            public void Execute(TypingStatus status, string aimId)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}im/setTyping?f={1}&aimsid={2}&t={3}&typingStatus={4}",
                    Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(aimId), EnumProcessor.EnumToString(status)), null);
            }
        }

        private class AddBuddyMethod : WimMethodBase<AddBuddyResponse>
        {
            public AddBuddyMethod(WimProfile owner) : base(owner) { }

            public void AddBuddy(string aimId, string group, string friendly, string authorizationMsg)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                string url = string.Format("{0}buddylist/addBuddy?f={1}&aimsid={2}&buddy={3}&group={4}",
                    Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(aimId), Uri.EscapeDataString(group));
                if (!string.IsNullOrEmpty(friendly))
                    url += "&friendly=" + Uri.EscapeDataString(friendly);
                if (!string.IsNullOrEmpty(authorizationMsg))
                    url += "&authorizationMsg=" + Uri.EscapeDataString(authorizationMsg);
                InvokeGet(url, null);
            }
        }

        private class RemoveGroupMethod : WimMethodBase<WimResponseBase>
        {
            public RemoveGroupMethod(WimProfile owner) : base(owner) { }

            public void RemoveGroup(string group)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                InvokeGet(string.Format("{0}buddylist/removeGroup?f={1}&aimsid={2}&group={3}",
                    Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(group)), null);
            }
        }

        // Constructed and reset by the profile; nothing sends them.
        /// <summary>
        /// memberDir/search: a page of the member directory matching the criteria; the reply carries
        /// the tag (the search page's result collection).
        /// </summary>
        private class SearchMemberDirMethod : WimMethodBase<SearchMemberDirResultData>
        {
            public SearchMemberDirMethod(WimProfile owner) : base(owner) { }

            public void Search(int count, int index, WimSearchCriteria criteria, object tag)
            {
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }
                var url = new StringBuilder(string.Format("{0}memberDir/search?f={1}&aimsid={2}&nToSkip={3}&nToGet={4}&match={5}",
                    Owner.bun, btz, Owner.SessionState.data.aimsid, index, count, Uri.EscapeDataString(criteria.Keyword ?? "")));
                if (criteria.AgeMin > 0)
                    url.Append("&ageMin=").Append(criteria.AgeMin);
                if (criteria.AgeMax > 0)
                    url.Append("&ageMax=").Append(criteria.AgeMax);
                if (criteria.Gender != Gender.Unknown)
                    url.Append("&gender=").Append(EnumProcessor.EnumToString(criteria.Gender));
                if (!string.IsNullOrEmpty(criteria.Language))
                    url.Append("&language=").Append(Uri.EscapeDataString(criteria.Language));
                if (criteria.Online)
                    url.Append("&online=1");
                if (criteria.Photo)
                    url.Append("&photo=1");
                if (criteria.AuthRequired)
                    url.Append("&authRequired=1");
                InvokeGet(url.ToString(), tag);
            }
        }
        private class GetBuddyAttributeMethod : WimMethodBase<GetBuddyAttributeResponse> { public GetBuddyAttributeMethod(WimProfile owner) : base(owner) { } }
        private class GetImTargetsMethod : WimMethodBase<WimResponseBase> { public GetImTargetsMethod(WimProfile owner) : base(owner) { } }
        private class GetInitialImMethod : WimMethodBase<WimResponseBase> { public GetInitialImMethod(WimProfile owner) : base(owner) { } }
        private class GetClientLoginUrlMethod : WimMethodBase<WimResponseBase> { public GetClientLoginUrlMethod(WimProfile owner) : base(owner) { } }
        private class IntInvite_UserAddRequestMethod : WimMethodBase<WimResponseBase> { public IntInvite_UserAddRequestMethod(WimProfile owner) : base(owner) { } }
        private class GetBuddyListTSMethod : WimMethodBase<WimResponseBase> { public GetBuddyListTSMethod(WimProfile owner) : base(owner) { } }
        private class Search_UserSearchMethod : WimMethodBase<WimResponseBase> { public Search_UserSearchMethod(WimProfile owner) : base(owner) { } }
        private class GetApplicationSettingsMethod : WimMethodBase<WimResponseBase> { public GetApplicationSettingsMethod(WimProfile owner) : base(owner) { } }
        private class Notifications_NotifierMethod : WimMethodBase<WimResponseBase> { public Notifications_NotifierMethod(WimProfile owner) : base(owner) { } }
        private class StatsMethod : WimMethodBase<WimResponseBase> { public StatsMethod(WimProfile owner) : base(owner) { } }
        private class RemoveSelfMethod : WimMethodBase<WimResponseBase> { public RemoveSelfMethod(WimProfile owner) : base(owner) { } }
        private class SyncCheckMethod : WimMethodBase<WimResponseBase> { public SyncCheckMethod(WimProfile owner) : base(owner) { } }
        private class CanAddMethod : WimMethodBase<WimResponseBase> { public CanAddMethod(WimProfile owner) : base(owner) { } }
        #endregion
    }

    /// <summary>
    /// Event data that carries a changed contact list (the buddylist event).
    /// </summary>
    internal interface IContactListData
    {
        WimGroup[] Groups { get; }
    }

    /// <summary>
    /// Draws the user's attention to an incoming message: a short vibration when the settings allow it.
    /// </summary>
    internal static class AttentionManager
    {
        internal static void TryIMNotification()
        {
            if (AppData.Instance != null && AppData.Instance.Settings != null && AppData.Instance.Settings.VibrationOn)
                РегистрДанныхВибрации.вибрировать_очень_короткое();
        }
    }

}
