/*
 * Polls the server's event feed over a long-poll GET and routes each returned event into the
 * owning profile. Fetch sets the CancelFetch flag under Owner.InternalSync and sends the request.
 * The flag is cleared just before the response is parsed. OnResponseReceived then stores the next
 * base URL, pushes back a delayed app-state save and schedules the next Fetch, unless a
 * session-ended event came back. The events are dispatched by type to handlers that update
 * contacts, typing state, the user's own info and service configuration, or turn messages and
 * files into InstantMessage objects. A nested helper remaps characters between two fixed
 * alphabets, and a presence method issues a one-off request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using TELDERIA.Data;
using TELDERIA.Server.Wim;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA.Server.Wim
{
    public partial class WimProfile : ProfileBase, IContactCommonInfo
    {
        internal abstract partial class WimMethodBase<TResponse> where TResponse : WimResponseBase
        {
            /// <summary>
            /// Replaces each character found in the first string of the static constructor with the
            /// character at the same position in the second; all other characters pass through
            /// unchanged.
            /// </summary>
            internal class CyrillicConverter
            {
                /// <summary>
                /// Kept sorted ascending so Array.BinarySearch works; targetChars[i] is always the
                /// replacement for sourceChars[i].
                /// </summary>
                static readonly char[] sourceChars;
                static readonly char[] targetChars;

                static CyrillicConverter()
                {
                    var source = "àáâãäå¸æçèéêëìíîïðñòóôõö÷øùúûüýþÿÀÁÂÃÄÅ¨ÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞß".ToCharArray();
                    var target = "абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ".ToCharArray();

                    // Each source character is paired with its target before sorting, so the sort
                    // cannot break the alignment; the two strings must stay equal in length and
                    // aligned position for position.
                    var pairs = Enumerable.Range(0, source.Length)
                        .Select(index => new { Source = source[index], Target = target[index] })
                        .OrderBy(pair => pair.Source)
                        .ToArray();

                    sourceChars = pairs.Select(pair => pair.Source).ToArray();
                    targetChars = pairs.Select(pair => pair.Target).ToArray();
                }

                /// <summary>
                /// Converts only characters inside quotes. A double quote opens or closes a
                /// double-quoted run unless a single-quoted run is open, and the reverse holds for
                /// single quotes. Example: in a 'x' "y'z", x, y, ' and z count as quoted, and a
                /// does not.
                /// </summary>
                internal static string ConvertQuoted(string text)
                {
                    var sb = new System.Text.StringBuilder(text);
                    // Zero means no quote is open; otherwise it holds the quote character that
                    // opened the current run.
                    char quote = (char)0;
                    for (int position = 0; position < text.Length; position++)
                    {
                        char ch = text[position];

                        if (ch == '"')
                        {
                            if (quote == '"')
                                quote = (char)0;
                            else if (quote != '\'')
                                quote = '"';
                        }
                        else if (ch == '\'')
                        {
                            if (quote == '\'')
                                quote = (char)0;
                            else if (quote != '"')
                                quote = '\'';
                        }

                        int index;
                        // Short-circuit: the table is searched only inside a quoted run, and index
                        // is assigned only then; a negative result means the character has no
                        // mapping.
                        if (quote == 0 || (index = Array.BinarySearch<char>(sourceChars, ch)) < 0)
                            continue;

                        // The builder starts as a copy of text and every replacement is one
                        // character for one, so positions in text and sb always match.
                        sb[position] = targetChars[index];
                    }

                    return sb.ToString();
                }

                /// <summary>
                /// Same lookup as ConvertQuoted, applied to every character with no quote tracking.
                /// </summary>
                internal static string ConvertAll(string text)
                {
                    var sb = new System.Text.StringBuilder(text);
                    for (int position = 0; position < text.Length; position++)
                    {
                        int index = Array.BinarySearch<char>(sourceChars, text[position]);
                        if (index >= 0)
                            sb[position] = targetChars[index];
                    }

                    return sb.ToString();
                }
            }
        }

        private class FetchEventsWimMethod : WimMethodBase<FetchEventsResponse>
        {
            /// <summary>
            /// FetchEventsWimMethod constructor
            /// </summary>
            public FetchEventsWimMethod(WimProfile owner)
                : base(owner)
            {
                // Starting with the flag cleared lets the first Fetch pass its guard.
                CancelFetch = false;
            }

            /// <summary>
            /// Indicates that a fetch request is in progress.
            /// </summary>
            public bool CancelFetch { get; protected set; }

            /// <summary>
            /// Fetch starter.
            /// </summary>
            public void Fetch()
            {
                // With no session there is nothing to poll; OnComplete also skips its re-poll
                // because SessionState is null.
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }

                // Test-and-set under the shared lock, so a second Fetch returns while the flag is
                // set. OnBeforeParse, Reset and the session-ended event clear it.
                lock (Owner.InternalSync)
                {
                    if (CancelFetch)
                        return;

                    CancelFetch = true;
                }

                string baseUrl;
                // The URL returned by the last response takes precedence over the one from session
                // start.
                if (!string.IsNullOrEmpty(Owner.FetchBaseUrl))
                    baseUrl = Owner.FetchBaseUrl;
                
                else
                    baseUrl = Owner.SessionState.data.fetchBaseURL;

                bool isCanceled;
                // A poll is skipped when a request to the same base URL is already pending in the
                // owner's list.
                lock (Owner.InternalSync)
                    isCanceled = Owner.InternalPendingRequests
                        .FirstOrDefault(a => a.RequestUri.ToString().StartsWith(baseUrl)) != null;

                if (isCanceled)
                    return;

                // The tick count goes into the r query value and is also passed to InvokeGet as
                // its second argument.
                var currentTime = Environment.TickCount;
                baseUrl += "&f=json&timeout=1800000&r=" + currentTime + "&peek=0";

                InvokeGet(baseUrl, currentTime);
            }

            /// <summary>
            /// Stop events polling.
            /// </summary>
            public override void Reset()
            {
                // Unscheduling and clearing the flag together under the lock keeps a queued Fetch
                // from running after the reset, while a later explicit Fetch can still start.
                lock (Owner.InternalSync)
                {
                    Scheduler.Instance.Unschedule(this);
                    CancelFetch = false;
                }

                base.Reset();
            }

            /// <summary>
            /// Called right before the parsing stage.
            /// </summary>
            protected override void OnBeforeParse()
            {
                // Cleared before parsing so that the Fetch started from OnResponseReceived,
                // whether scheduled or called at once, gets past the guard in Fetch.
                CancelFetch = false;
                base.OnBeforeParse();
            }

            /// <summary>
            /// Called when response from server has been received.
            /// </summary>
            /// <param name="response"></param>
            protected override void OnResponseReceived(FetchEventsResponse response)
            {
                // Each response carries the base URL that the next poll must use.
                this.Owner.FetchBaseUrl = response.Data.FetchBaseURL;

                // Debounced save: any earlier pending save keyed on the profiles object is dropped
                // and a new one is set 15000 ms out. Two responses 10 s apart therefore save once,
                // 15 s after the second.
                Scheduler.Instance.Unschedule(AppData.Instance.Profiles);
                Scheduler.Instance.Schedule(15000, () => { AppData.SaveAppState(); }, AppData.Instance.Profiles);

                // When a SessionEnded event is in the batch, no next poll is scheduled; that
                // event's handler stops polling.
                if (response.Data.Events.FirstOrDefault(a => a.Type == EventType.SessionEnded) == null)
                {
                    // TimeToNextFetch is a duration in ms relative to now. Example: a value of 5000
                    // plus a delay of 1000 schedules the poll 6000 ms from now.
                    var pollingTime = response.Data.TimeToNextFetch + FetchDelayInMs;

                    // рассчет типа задержки между fetch запросами, см FetchDelayInMs
                    if (pollingTime > 0)
                    {
                        Scheduler.Instance.Schedule(pollingTime, Fetch, this);
                    }
                    else
                    {
                        // A zero or negative delay polls at once instead of being scheduled.
                        Fetch();
                    }
                }
                // The next poll is arranged before the batch is dispatched, so with a non-positive
                // delay the new request is sent before these events are handled.
                base.OnResponseReceived(response);
                OnFetchReceived(response.Data);
            }

            /// <summary>
            /// The server no longer knows the session (ended or expired, statusCode 460): a new one
            /// is started, and polling goes on with it.
            /// </summary>
            protected override void OnError(FetchEventsResponse response)
            {
                // Only status 460 gets extra handling; any other error ends after the base
                // handling.
                base.OnError(response);
                if (response.statusCode != 460)
                    return;
                // Reset comes before Start so the session start runs from a fresh state.
                Owner.startSessionMethod.Reset();
                Owner.startSessionMethod.Start();
            }

            /// <summary>
            /// Called when operation has been completed.
            /// </summary>
            protected override void OnComplete()
            {
                // Starts a new poll when no fetch is flagged or scheduled and a session exists, so
                // polling resumes after a cycle in which OnResponseReceived scheduled nothing.
                if (!CancelFetch && !Scheduler.Instance.IsScheduled(this) && Owner.SessionState != null)
                {
                    Fetch();
                }
                base.OnComplete();
            }

            /// <summary>
            /// Parse an fetch events.
            /// </summary>
            /// <param name="data"></param>
            void OnFetchReceived(FetchEventsResponseData data)
            {
                // The inner catch swallows a failure in one event so the rest of the batch is
                // still handled; the outer catch covers enumerating the list itself.
                try
                {
                    Event @event;
                    foreach (var item in data.Events)
                    {
                        @event = item;

                        try
                        {
                            // Events without data are skipped.
                            if (@event.EventData == null)
                                continue;

                            // The owning profile is attached to the data and its source before any
                            // handler reads them.
                            @event.EventData.Profile = this.Owner;
                            if (@event.EventData.Source != null)
                                @event.EventData.Source.Profile = this.Owner;

                            switch (@event.Type)
                            {
                                case EventType.Im:
                                    OnIm(@event.EventData);
                                    break;

                                case EventType.Buddylist:
                                    OnBuddyList(@event.EventData);
                                    break;

                                // Stops polling completely: the pending poll is removed, the flag
                                // is cleared, the session-start method is reset and listeners are
                                // told that State changed.
                                case EventType.SessionEnded:
                                    Scheduler.Instance.Unschedule(this);
                                    CancelFetch = false;
                                    Owner.startSessionMethod.Reset();
                                    Owner.OnPropertyChanged("State");
                                    break;

                                case EventType.Presence:
                                    {
                                        var incomingContact = @event.EventData;
                                        // Searches every contact in every group by id. An unknown
                                        // id is ignored here, whereas messages create the contact
                                        // through GetContactById.
                                        var contact = this.Owner.Groups
                                            .SelectMany(a => a.Contacts)
                                            .FirstOrDefault(a => a.Id == incomingContact.Id) as WimContact;

                                            if (contact != null) 
                                                contact.Merge(incomingContact);
                                    }
                                    break;

                                case EventType.MyInfo:
                                    {
                                        var myInfo = @event.EventData;
                                        // The event is merged into the session's own info; the
                                        // display name changes only when the merged friendly name
                                        // is non-empty.
                                        this.Owner.SessionState.data.myInfo.Merge(myInfo);
                                        if (!string.IsNullOrEmpty(this.Owner.SessionState.data.myInfo.Friendly))
                                            this.Owner.DisplayName = this.Owner.SessionState.data.myInfo.Friendly;
                                        break;
                                    }

                                case EventType.UserAddedToBuddyList:
                                    OnUserAddedToBuddyList(@event.EventData);
                                    break;

                                case EventType.OfflineIM:
                                    OnOfflineIM(@event.EventData);
                                    break;

                                case EventType.Typing:
                                    OnContactTyping(@event.EventData);
                                    break;

                                case EventType.Service:
                                    OnService(@event.EventData);
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Creates the configuration on first use. Each incoming service is matched by name
            /// against a copy of the previous list, and an analytics event is written when the
            /// service is new or its Associated value changed. Null parts of the incoming data
            /// leave the stored values as they are, and the property change is raised in every
            /// case.
            /// </summary>
            void OnService(IServiceData configuration)
            {
                if (Owner.ServicesConfiguration == null)
                    Owner.ServicesConfiguration = new ServicesConfiguration();

                if (configuration.ServiceConfigs != null)
                {
                    // A copy, so removing matched entries never touches the stored configuration.
                    List<ServiceConfigsData> listOfOldServices = this.Owner.ServicesConfiguration.ServiceConfigs == null
                        ? new List<ServiceConfigsData>()
                        : this.Owner.ServicesConfiguration.ServiceConfigs.ToList();

                    foreach (var item in configuration.ServiceConfigs)
                    {
                        ServiceConfigsData foundedService = listOfOldServices.FirstOrDefault(s => s.Name == item.Name);

                        if (foundedService == null || foundedService.Associated != item.Associated)
                        {
                            AppStatistics.Flurry.WriteSocialLoginEvent(item.Name, item.Associated);
                        }

                        if (foundedService != null)
                        {
                            // A matched entry is removed, so a later incoming item with the same
                            // name finds nothing and is logged as new.
                            listOfOldServices.Remove(foundedService);
                        }
                    }
                    // The list is replaced whole, so services missing from the new list are
                    // dropped.
                    this.Owner.ServicesConfiguration.ServiceConfigs = configuration.ServiceConfigs;
                }

                if (configuration.ServicePromo != null)
                {
                    Owner.ServicesConfiguration.ServicePromo = configuration.ServicePromo;
                }

                if (configuration.ServiceURLs != null)
                {
                    Owner.ServicesConfiguration.ServiceURLs = configuration.ServiceURLs;
                }
                
                Owner.OnPropertyChanged("ServicesConfiguration");
            }
            

            /// <summary>
            /// Group data goes to the owner's contact-list update with false as its second
            /// argument.
            /// </summary>
            void OnBuddyList(IContactListData data)
            {
                Owner.OnContactListUpdated(data.Groups, false);
            }

            void OnContactTyping(ITypingData data)
            {
                WimContact contact;

                // Only known contacts are updated; any status other than Typing sets IsTyping to
                // false.
                contact = Owner.Groups.SelectMany(a => a.Contacts).FirstOrDefault(a => a.Id == data.AimId) as WimContact;
                if (contact != null)
                {
                    contact.IsTyping = data.TypingStatus == TypingStatus.Typing;
                }
            }

            private void OnUserAddedToBuddyList(IAuthRequest input)
            {
                // Requests from ids ending in this domain suffix are dropped before any contact
                // lookup.
                if (input.Requester.EndsWith("@odnoklassniki.ru", StringComparison.OrdinalIgnoreCase))
                    return;
                
                // A blank or whitespace-only message is replaced by the localized default text;
                // other text is trimmed.
                var sender = Owner.GetContactById(input.Requester, true);
                var authMessageText = string.IsNullOrWhiteSpace(input.Msg) ? TELDERIA.Localization.UI.YouWhereAdded : input.Msg.Trim();
                var msg = new InstantMessage(sender, sender, DateTime.Now, authMessageText, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered);
                // The authorization notification is attached only when the event asks for
                // authorization; the message is delivered either way.
                if (input.AuthRequested)
                    sender.AuthRequest = new TELDERIA.UI.IncomingAuthorizationNotification(authMessageText, input.AuthRequested);

                SoundPlayer.PlayAuthRequest();
                Owner.OnIncomingMessage(msg);
            }

            /// <summary>
            /// The sender comes from data.AimId rather than the event source. When files are
            /// present, only the first image or video file is received, and the method then
            /// returns. If no file matches, nothing is delivered, and the text is not added in
            /// either case.
            /// </summary>
            private void OnOfflineIM(EventData data)
            {
                ContactBase contact = Owner.GetContactById(data.AimId, true);
                if (data.Files != null && data.Files.Length > 0)
                {
                    foreach (var messageFile in data.Files)
                    {
                        if (messageFile.MimeType.StartsWith("image/") || messageFile.MimeType.StartsWith("video/"))
                        {
                            FileTransferCellViewModel.Receive(Owner, contact, contact, messageFile.ThumbUrl, messageFile.Url,
                                             messageFile.Name, messageFile.Size, messageFile.Id, messageFile.MimeType);

                            // The timestamp is taken as seconds since the Unix epoch, shifted by
                            // the owner's DateTimeDelta and converted to local time.
                            Owner.OnIncomingFile(new InstantMessage(contact, contact, new DateTime(1970, 1, 1).AddSeconds(data.Timestamp + Owner.DateTimeDelta).ToLocalTime(), TELDERIA.Localization.UI.IncomingImageNotification, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered));
                            return;
                        }
                    }
                    return;
                }
                AddMessageToContact(contact, data.Message, data.Timestamp);
            }

            /// <summary>
            /// Every image or video file is received with its own notification. When the event has
            /// any files at all, the text message is not added.
            /// </summary>
            private void OnIm(EventData data)
            {
                var contact = Owner.GetContactById(data.Source.AimId, true);
                
                if (data.Files != null && data.Files.Length > 0)
                {
                    foreach(var messageFile in data.Files)
                    {
                        if (messageFile.MimeType.StartsWith("image/") || messageFile.MimeType.StartsWith("video/"))
                        {
                           FileTransferCellViewModel.Receive(Owner, contact, contact, messageFile.ThumbUrl, messageFile.Url,
                                             messageFile.Name, messageFile.Size, messageFile.Id, messageFile.MimeType);

                           Owner.OnIncomingFile(new InstantMessage(contact, contact, new DateTime(1970, 1, 1).AddSeconds(data.Timestamp + Owner.DateTimeDelta).ToLocalTime(), TELDERIA.Localization.UI.IncomingImageNotification, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered));
                        }
                    }
                    return;
                }
                AddMessageToContact(contact, data.Message, data.Timestamp);
            }

            private void AddMessageToContact(ContactBase contact, string messageXml, int messageTimestamp)
            {
                // Example: a timestamp of 1000 with DateTimeDelta 5 gives 1970-01-01 00:16:45.
                // ToLocalTime treats that unspecified-kind value as UTC.
                DateTime messageDateTime = new DateTime(1970, 1, 1).AddSeconds(messageTimestamp + Owner.DateTimeDelta).ToLocalTime();
                AddMessageToContact(contact, messageXml, messageDateTime);
            }

            private void AddMessageToContact(ContactBase contact, string messageXml, DateTime messageDateTime)
            {
                // A message with no contact is dropped.
                if (contact == null)
                    return;

                string message;
                try
                {
                    // The message is read as a whole XML document. Markup such as
                    // <div>a<br/>b</div> flattens to a, a newline, then b, while plain text with
                    // no root element throws and goes to the fallback.
                    var reader = XmlReader.Create(new System.IO.StringReader(messageXml));
                    var sb = new System.Text.StringBuilder();
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Text:
                                sb.Append(reader.Value);
                                break;
                            case XmlNodeType.Element:
                                // Only br elements add a newline. Other tags and their attributes
                                // are dropped, and their text is kept through the Text case.
                                if (string.Equals(reader.Name, "br", StringComparison.OrdinalIgnoreCase))
                                    sb.Append("\n");
                                break;
                        }
                    }
                    reader.Close();
                    message = sb.ToString();
                }
                catch (System.Xml.XmlException)
                {
                    // In the fallback the text is HTML-decoded and only the exact forms <br> and
                    // <br/> become newlines; other tags stay as text. A null message becomes
                    // empty.
                    message = messageXml != null ? System.Net.HttpUtility.HtmlDecode(messageXml).Replace("<br>", "\n").Replace("<br/>", "\n") : "";
                }

                // если это участник из одноклассников, то заменяем смайлы
                try
                {
                    // A contact that is not a WimContact makes the cast throw; the empty catch
                    // then leaves the message unchanged.
                    if (((TELDERIA.Server.Wim.WimContact)contact).UserType == UserType.Interop)
                    {
                        message = ReplaceSmilesTags(message);
                    }
                }
                catch { }

                // The filter hands plain text to the first callback and file content to the
                // second. Plain text becomes an incoming message followed by a sound and a
                // notification attempt.
                FileMessageFilter.ProcessMessage(message,
                    messageWithoutFile =>
                    {
                        Owner.OnIncomingMessage(new InstantMessage(contact, contact, messageDateTime,
                                                                   messageWithoutFile, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered));
                        SoundPlayer.PlayIM();
                        AttentionManager.TryIMNotification();
                    },
                    messageFromFile =>
                    {
                        // The file path passes the contact as both of the first two contact
                        // arguments, as the other file handlers do.
                        FileTransferCellViewModel.Send(Owner, contact, contact, messageFromFile);
                        Owner.OnIncomingFile(new InstantMessage(contact, contact, messageDateTime, TELDERIA.Localization.UI.IncomingImageNotification, InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.Delivered));
                    });
                }

            /// <summary>
            /// Text between matches is copied unchanged, and each match is replaced by the TextAlt
            /// of the smiley with that id. Example: hi id=5 alt=':)' x becomes hi, then smiley 5's
            /// TextAlt, then x.
            /// </summary>
            private static string ReplaceSmilesTags(string message)
            {
                MatchCollection smilesColection = smilesRegEx.Matches(message);

                if (smilesColection.Count > 0)
                {
                    char[] chars = message.ToCharArray();
                    int destStartPosition = 0;
                    StringBuilder sb = new StringBuilder(message.Length);
                    
                    foreach (System.Text.RegularExpressions.Match match in smilesColection)
                    {
                        if (match.Index > destStartPosition)
                            sb.Append(chars, destStartPosition, match.Index - destStartPosition);
                        
                        try
                        {
                            // A failed int.Parse or a missing id makes First throw. The pattern
                            // always has two groups, so the catch then appends the captured alt
                            // text.
                            int id = int.Parse(match.Groups[1].Value);
                            SmilesData data = SmilesData.AllSmiles.First(s => s.Id == id);
                            sb.Append(data.TextAlt);
                        }
                        catch
                        {
                            if (match.Groups.Count > 2)
                                sb.Append(match.Groups[2].Value);
                        }

                        // The copy cursor moves past the match so the next gap starts where this
                        // match ended.
                        destStartPosition = match.Index + match.Length;
                    }

                    if (message.Length > destStartPosition)
                        sb.Append(chars, destStartPosition, message.Length - destStartPosition);

                    message = sb.ToString();
                }         
                return message;
            }

            /// <summary>
            /// Captures a decimal id and an alt text in single quotes that contains no single
            /// quote.
            /// </summary>
            static readonly System.Text.RegularExpressions.Regex smilesRegEx = new System.Text.RegularExpressions.Regex("id=(\\d+) alt='([^']+)'");
        }

        private partial class GetPresenceMethod : WimMethodBase<GetPresenceResponse>
        {
            /// <summary>
            /// GetPresenceWimMethod constructor.
            /// </summary>
            public GetPresenceMethod(WimProfile owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Method starter.
            /// </summary>
            public void GetPresence()
            {
                // Without a session the method completes at once without a request.
                if (Owner.SessionState == null)
                {
                    OnComplete();
                    return;
                }

                // The URL is built from the owner's WhoUrl prefix, the response format, the key
                // and the session id.
                var url = string.Format(
                    "{0}presence/get?f={1}&k={2}&aimsid={3}&presenceIcon=1&friendly=1&bl=1",
                    Owner.WhoUrl, WimProfile.ResponseFormat, WimProfile.DevKey,
                    Owner.SessionState.data.aimsid);

                InvokeGet(url, null);
            }
        }
    }
}
