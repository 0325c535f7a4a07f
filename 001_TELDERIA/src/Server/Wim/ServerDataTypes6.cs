/*
 * Defines the data shapes that the WIM server code reads and writes, mostly JSON contracts whose
 * member names come from `DataMember` attributes, plus a few plain field holders. Enum values
 * travel as strings: each enum field is marked ignored, and a paired `_s_` string property
 * converts it through `EnumProcessor` in both directions. `PendingWimContact` is a placeholder
 * contact that asks its profile for its info and merges the answer when a matching buddy-list
 * change arrives. `SearchResultItem` turns a member-directory profile into a list item. It picks
 * its display texts in the constructor and loads its avatar lazily on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TELDERIA.Server.Http;
using System.Runtime.Serialization;
using TELDERIA.Tools;
using System.Diagnostics;
using TELDERIA.Localization;
using TELDERIA.Data;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using TELDERIA.Communicator.Server;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using TELDERIA.Data.Json;
using System.Net.NetworkInformation;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Phone.Controls;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class MyIMServ
    {
        /// <summary>
        /// The data contract serializer does not run field initializers when it deserializes, so
        /// the `""` defaults below hold only for instances built in code; members missing from a
        /// response stay null or zero.
        /// </summary>
        [DataMember(Name = "rights")]
        public List<IMServRightsType> Rights;
        [DataMember(Name = "date")]
        public int Date;
        [DataMember(Name = "friendly")]
        public string Friendly = "";
        [DataMember(Name = "imserv")]
        public string Imserv = "";
        [DataMember(Name = "invitee")]
        public string Invitee = "";
        [DataMember(Name = "expireTime")]
        public int ExpireTime;
        [DataMember(Name = "ownerTransferInvited")]
        public bool OwnerTransferInvited;
        [IgnoreDataMember]
        public MemberType MemberType;
        /// <summary>
        /// Carries `MemberType` on the wire: reading converts the enum to its string form, and
        /// writing parses the string back, so only the enum field holds state.
        /// </summary>
        [DataMember(Name="memberType")]
        public string _s_MemberType { get { return EnumProcessor.EnumToString(MemberType); } set { MemberType = EnumProcessor.StringToEnum<MemberType>(value); } }
        [DataMember(Name = "when")]
        public int When;
    }
    /// <summary>
    /// Not a data contract: its public fields are shaped for XML serialization under the anonymous
    /// type and namespace given in the attribute.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://developer.aim.com/xsd/aim.xsd")]
    [DebuggerStepThrough]
    public class MyInfoExpressions
    {
        public string statusString;
        public string statusStringTOD;
        public string buddyIcon;
    }

    public class NormalizedPhoneData
    {
        public string msisdn;
    }

    /// <summary>
    /// Application level message object
    /// </summary>
    [DataContract]
    public class OLM
    {
        [DataMember(Name="timestamp")]
        public int Timestamp;
        [DataMember(Name = "message")]
        public string Message = "";
        [DataMember(Name = "aimId")]
        public string AimId = "";
    }
    [DataContract]
    public class Param
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "value")]
        public string Value = "";
    }
    /// <summary>
    /// Represents result of processing for one name from PD-batch 
    /// </summary>
    [DataContract]
    public class PDNameResult
    {
        [DataMember(Name="aimid")]
        public string Aimid = "";
        [IgnoreDataMember]
        public PDResultCode StatusCode;
        /// <summary>
        /// Same enum-as-string pairing as in `MyIMServ`, applied to the per-name result code.
        /// </summary>
        [DataMember(Name="statusCode")]
        public string _s_StatusCode { get { return EnumProcessor.EnumToString(StatusCode); } set { StatusCode = EnumProcessor.StringToEnum<PDResultCode>(value); } }
    }
    /// <summary>
    /// Represents result of whole PD-batch processing
    /// </summary>
    [DataContract]
    public class PDResults
    {
        /// <summary>
        /// Kept as a raw integer; unlike the list entries, it is not mapped to an enum here.
        /// </summary>
        [DataMember(Name="pdModeResult")]
        public int PdModeResult;
        /// <summary>
        /// Each list holds one entry per name in the batch for that action, or is null when the
        /// response omits the key.
        /// </summary>
        [DataMember(Name="allowResults")]
        public List<PDNameResult> AllowResults;
        [DataMember(Name = "blockResults")]
        public List<PDNameResult> BlockResults;
        [DataMember(Name = "ignoreResults")]
        public List<PDNameResult> IgnoreResults;
        [DataMember(Name = "dontWantToKnowResults")]
        public List<PDNameResult> DontWantToKnowResults;
        [DataMember(Name = "allowRemoveResults")]
        public List<PDNameResult> AllowRemoveResults;
        [DataMember(Name = "blockRemoveResults")]
        public List<PDNameResult> BlockRemoveResults;
        [DataMember(Name = "ignoreRemoveResults")]
        public List<PDNameResult> IgnoreRemoveResults;
        [DataMember(Name = "dontWantToKnowRemoveResults")]
        public List<PDNameResult> DontWantToKnowRemoveResults;
    }

    /// <summary>
    /// Represents contact in WimProfile whose info not loded yet
    /// </summary>
    [DataContract]
    [KnownType(typeof(WimContact))]
    public class PendingWimContact : WimContact, IContactCommonInfo
    {
        /// <summary>
        /// Initializes a new instance of the PendingWimContact class with specified string id in context of specified WimProfile and starts async info load
        /// </summary>
        /// <param name="profile">WimProfile containing current contact</param>
        /// <param name="id">AimdId of the contact</param>
        public PendingWimContact(WimProfile profile, string id)
            : base(profile)
        {
            // `Friendly` starts as the raw id so the contact has something to show until the real
            // info is merged in.
            Id = id;
            this.Friendly = id;
            // The handler is attached before the request is sent, so an answer that comes back
            // quickly is not missed; the event is reached through the type, so it sees changes
            // from every profile.
            ProfileBase.OnAnyBuddyListChange += this.OnProfileContactAdded;
            Profile.RequestContactInfo(Id, Id);
        }

        void OnProfileContactAdded(object sender, DataEventArgs<IContactCommonInfo> e)
        {
            // Changes from other profiles, and changes for other ids, are ignored, and the handler
            // stays attached until a matching change arrives.
            if (sender == Profile)
            {
                if (e.Data.Id == Id)
                {
                    // Detaching before the merge means a later change for the same id cannot merge
                    // again or raise `Loaded` a second time.
                    ProfileBase.OnAnyBuddyListChange -= OnProfileContactAdded;
                    Merge((ContactBase)e.Data);
                    // Raised after `Merge`, so handlers already see the loaded fields.
                    if (Loaded != null) Loaded(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fires when contact info is loaded from server.
        /// </summary>
        public event EventHandler Loaded;
    } 

    /// <summary>
    /// Class Personality of Client's user.
    /// </summary>
    [DataContract]
    public class Personality
    {
        /// <summary>
        /// Expressions (buddyicons or smileys) of this user
        /// </summary>
        [DataMember(Name = "expressions")]
        public List<Expression> Expressions;
        /// <summary>
        /// Current contact personality name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name = "";
    }

    [DataContract]
    public class PersonKnowData
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "score")]
        public int Score;
    }

    [DataContract]
    public class Phone
    {
        [DataMember(Name = "phone")]
        public string PhoneNumber = "";
        /// <summary>
        /// Exposes the same backing field under a second JSON key, so input that uses either
        /// "phone" or "number" fills `PhoneNumber`, and output writes both keys with one value.
        /// </summary>
        [DataMember(Name = "number")]
        public string PhoneNumber2 { get { return PhoneNumber; } set { PhoneNumber = value; } }
        [DataMember(Name = "rawNumber")]
        public string RawNumber;
        [IgnoreDataMember]
        public PhoneType Type;
        /// <summary>
        /// String form of `Type`, converted through `EnumProcessor` like the other enum pairs.
        /// </summary>
        [DataMember(Name="type")]
        public string _s_Type { get { return EnumProcessor.EnumToString(Type); } set { Type = EnumProcessor.StringToEnum<PhoneType>(value); } }
    }

    /// <summary>
    /// Plain holder for the values gathered during phone registration; it has no contract
    /// attributes and no logic beyond `Summary`.
    /// </summary>
    public class PhoneRegistrationState
    {
        public string R;
        public string CountryCode;
        public string PhoneNumber;
        public string MSISDN;
        public string ValidationTransId;
        public string SmsCode;
        public string expiresIn;
        public string a;
        public string SessionKey;
        public string LoginId;
        public bool AutoCreated;
        public int HostTime;
        public string CountryId;
        /// <summary>
        /// Reflects over the public fields only, not properties, and builds one "name = value" line
        /// per field, joined by newlines; a null field formats as an empty value, e.g. "SmsCode =
        /// ".
        /// </summary>
        public string Summary { get { return String.Join("\n", typeof(PhoneRegistrationState).GetFields().Select(d => String.Format("{0} = {1}", d.Name, d.GetValue(this))).ToArray()); } }
    }

    public class PhoneValidationData
    {
        public string msisdn;
        public string trans_id; 
    }

    /// <summary>
    /// Information contained in free form field with name of users client,
    /// returned by operation assertCaps
    /// </summary>
    [DataContract]
    public class PromoInfo
    {
        [DataMember(Name = "hide")]
        public bool Hide;
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "success")]
        public string Success = "";
        [DataMember(Name = "hideTimestamp")]
        public int HideTimestamp;
    }

    /// <summary>
    /// Container class for PromoName used in AssertCapsResponse
    /// </summary>
    [DataContract]
    public class PromoName
    {
        [DataMember(Name="signup")]
        public string Signup = "";
        [DataMember(Name="added")]
        public string Added = "";
        [DataMember(Name="adding")]
        public string Adding = "";
        [DataMember(Name="reauth")]
        public string Reauth = "";
    }
    [DataContract]
    public class QuietHours
    {
        [DataMember(Name="start")]
        public string Start = "";
        [DataMember(Name="end")]
        public string End = "";
    }
    [DataContract]
    public class RankedUsersLocation
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name="count")]
        public int Count;
        [DataMember(Name = "lat")]
        public float Lat;
        [DataMember(Name = "lon")]
        public float Lon;
    }

    [DataContract]
    public class RawMsg
    {
        [DataMember(Name="ipCountry")]
        public string IpCountry = "";
        [DataMember(Name="clientCountry")]
        public string ClientCountry = "";
        [DataMember(Name="memberCountry")]
        public string MemberCountry = "";
        [DataMember(Name="base64Msg")]
        public string Base64Msg = "";
    }
    [DataContract]
    public class RenderedAlertStatus
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name="subStatus")]
        public int SubStatus;
        [DataMember(Name = "subStatusText")]
        public string SubStatusText = "";
        /// <summary>
        /// Initialized so code-built instances have a `SubData`, but deserialization does not run
        /// this initializer.
        /// </summary>
        [DataMember(Name = "subData")]
        public SubData SubData = new SubData();
    }

    /// <summary>
    /// Generic envelope: `response` carries the status fields and the typed `data` payload; the
    /// `class, new()` constraint limits `TData` to reference types with a parameterless
    /// constructor.
    /// </summary>
    public class ResponseContainer<TData> where TData : class, new()
    {
        public ResponseContent<TData> response;
    }
    public class ResponseContent<TData> where TData : class, new()
    {
        /// <summary>
        /// Unsigned status code; `data` is read alongside it and may be null when the status
        /// reports a failure.
        /// </summary>
        public uint statusCode;
        public string statusText;
        public string statusDetailCode;
        public ulong requestId;
        public TData data;
    }
    /// <summary>
    /// Description of ResultUserType type
    /// </summary>
    [DataContract]
    public class ResultUserType
    {
        [DataMember(Name = "SMS")]
        public string Sms = "";
        [DataMember(Name="AIM")]
        public string Aim = "";
        [DataMember(Name="ICQ")]
        public string Icq = "";
    }

    [DataContract]
    public class RightInfo
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "key")]
        public string Key = "";
        /// <summary>
        /// String form of `State`, converted through `EnumProcessor`.
        /// </summary>
        [DataMember(Name = "state")]
        public string _s_State { get { return EnumProcessor.EnumToString(State); } set { State = EnumProcessor.StringToEnum<RightStateCode>(value); } }
        [IgnoreDataMember]
        public RightStateCode State;
    }
    [DataContract]
    public class RuleInfo
    {
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name="numKeys")]
        public int NumKeys;
    }

    public class SearchMemberDirResponse
    {
        public MemberDirSearchResults results;
    }

    /// <summary>
    /// Nests the directory results as `data.results` inside the shared response base.
    /// </summary>
    public class SearchMemberDirResultData :WimResponseBase
    {
        public SearchMemberDirResponse data;
    }

    public class SearchResultItem : MemberDirProfile, IContactCommonInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only in the constructor; `AvatarIcon` uses it to request the buddy icon.
        /// </summary>
        readonly WimProfile Profile;

        private BitmapImage avatar;
        /// <summary>
        /// Chosen from `Gender`: female and male have their own small images, and every other value
        /// gets the generic one.
        /// </summary>
        public BitmapImage DefaultAvatar
        {
            get
            {
                switch (Gender)
                {
                    case Gender.Female: return AppResources.UiScheme.Avatars.FemaleSmall;
                    case Gender.Male: return AppResources.UiScheme.Avatars.MaleSmall;
                    default: return AppResources.UiScheme.Avatars.DefaultSmall;
                }
            }
        }
        public override string DisplayName { get; set; }
        public string StateMessageEx { get; set; }
        public string StateMessage { get; set; }
        
        /// <summary>
        /// Lazy: the first read with avatars enabled stores the default image and starts one icon
        /// request, and because `avatar` is then non-null, later reads return it without requesting
        /// again. With avatars disabled it returns null and checks the setting again on the next
        /// read.
        /// </summary>
        public override BitmapImage AvatarIcon
        {
            get
            {
                if (avatar == null)
                {
                    if (AppData.Instance.Settings.ShowAvatars)
                    {
                        avatar = DefaultAvatar;
                        // The callback may run off the UI thread, so the bitmap is created through
                        // the dispatcher. Only the first returned entry's URL is used, as an
                        // absolute URI; a null or empty result leaves the default in place.
                        Profile.RequestBigBuddyIcon(AimId, ExpressionType.BuddyIcon,
                          d => { if (d != null && d.Length > 0) Deployment.Current.Dispatcher.BeginInvoke(delegate
                          {
                              avatar = new BitmapImage(new Uri((d[0]).Url, UriKind.Absolute));
                              // If the downloaded image fails, the item falls back to the default
                              // and raises the change again so bound views redraw.
                              avatar.ImageFailed += (a,e)=>{ avatar = DefaultAvatar; OnPropertyChanged("AvatarIcon"); };
                              OnPropertyChanged("AvatarIcon");
                          });
                          });
                    }
                }
                return avatar;
            }
        }
        public override BitmapImage StateIcon
        {
            get
            {
                // Built on every read; the id is lowercased before the suffix test, so the
                // comparison ignores case.
                var gdfs = new[] { "@telderia", "@inbox.ru", "@bk.ru", "@list.ru", "@corp.telderia" };
                // Ids ending in one of these suffixes take their icon from the agent-contact
                // status set, looked up by the general online or offline id. All other ids use
                // entries 3 (online) and 2 (offline) of the `Icq` status set.
                if (gdfs.Any( a => AimId.ToLower().EndsWith(a)))
                    if (Online) return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(a => a.Id == Statuses.ClientStatusGeneral.Online).Icon;
                    else return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(a => a.Id == Statuses.ClientStatusGeneral.Offline).Icon;
                else
                    if (Online) return AppResources.UiScheme.StatusesSet.Icq[3].Icon;
                    else return AppResources.UiScheme.StatusesSet.Icq[2].Icon;
            }
        }
        /// <summary>
        /// Alias of `AimId` that the contact interface needs.
        /// </summary>
        public string Id { get { return AimId; } }

        /// <summary>
        /// Builds the three display texts from the merged profile, treating whitespace-only names
        /// as missing. For friendly "Bob", full "Robert Smith", id "12345": `DisplayName` = "Bob",
        /// `StateMessageEx` = "Robert Smith", `StateMessage` = "12345". With only the full name,
        /// the full name becomes `DisplayName` and the id `StateMessageEx`; with neither name,
        /// `DisplayName` is the id and both messages are empty.
        /// </summary>
        public SearchResultItem(WimProfile profile, MemberDirProfile data)
        {
            // Runs first so that `FriendlyName`, `FullName` and `AimId` are filled before the
            // display texts are chosen below.
            var merged = Merge(data);
            Profile = profile;

            if (!string.IsNullOrWhiteSpace(FriendlyName))
            {
                DisplayName = FriendlyName;
                if (!string.IsNullOrWhiteSpace(FullName)) { StateMessageEx = FullName; StateMessage = Id; }
                else { StateMessageEx = Id; StateMessage = ""; }
            }
            else if (!string.IsNullOrWhiteSpace(FullName)) { DisplayName = FullName; StateMessageEx = Id; StateMessage = ""; }
            else { DisplayName = Id; StateMessageEx = ""; StateMessage = ""; }
        }
    }
}
