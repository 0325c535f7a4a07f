/*
 * Rebuilds saved application state from a binary stream: settings, statistics, URI lists,
 * notifications, file uploads, profiles, groups, contacts and integer-keyed dictionaries. Nearly
 * every object or collection is preceded by a boolean presence flag, and when that flag is false
 * the reader returns null or an empty instance without reading further. The public entry methods
 * hand off to private per-type readers that call each other in a chain, such as profile to session
 * state to contact to authorization request. Fields carry no tags, so each method's read order
 * must match the writer's exactly; one mismatch shifts every value read after it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Collections.Generic;

internal partial class StateReader : BinaryReader, IDisposable, ix
{
	/// <summary>
	/// Strings are decoded as UTF-8, and this constructor does not ask the base reader to leave the
	/// stream open.
	/// </summary>
	public StateReader(Stream stream) : base(stream, Encoding.UTF8) { }

	public const byte FormatVersion = 1;

	/// <summary>
	/// One shared, default-constructed context is passed to the Init call of every profile this
	/// reader builds.
	/// </summary>
	static StreamingContext defaultContext = new StreamingContext();
	
	/// <summary>
	/// Reads one presence flag. True runs readItem; false returns null and reads nothing more for
	/// this value.
	/// </summary>
	private T0 ReadOptional<T0>(Func<T0> readItem) where T0 : class, new()
	{
		return ReadBoolean() ? readItem.Invoke() : null;
	}

	/// <summary>
	/// The layout is a flag, an Int32 count, then each element behind its own flag, so null slots
	/// are kept. For example, true, 2, true, item, false gives a two-slot array whose second slot
	/// is null. A negative count throws when the array is allocated.
	/// </summary>
	private T0[] ReadArray<T0>(Func<T0> readItem) where T0 : class, new()
	{
		if (!ReadBoolean()) return null; 

		var count = ReadInt32(); 
		var items = new T0[count];
		for (var i = 0; i < count; i++)
		{
			items[i] = ReadOptional<T0>(readItem);
		}

		return items;
	} 
	#region -- System.Collections.Generic.List<string> --
	/// <summary>
	/// An absent list comes back empty, not null. Each element is read by the ReadString override,
	/// which reads its own flag.
	/// </summary>
	public System.Collections.Generic.List<string> __nff8c0dca41cfb35f2bafe21d()
	{
		if (!ReadBoolean()) return new System.Collections.Generic.List<string>();
		var count = ReadInt32(); 
		var items = new System.Collections.Generic.List<string>(count);

		for (var i = 0; i < count; i++)
		{
			items.Add(ReadString());
		}

		return items;
	}
	#endregion

	/// <summary>
	/// Every string in this format has a presence flag in front of it. Any exception raised during
	/// the read, including running past the end of the stream, is turned into null instead of being
	/// thrown.
	/// </summary>
	public override string ReadString()
	{
		try
		{
			return ReadBoolean() ? base.ReadString() : null;
		}
		catch (Exception)
		{
			return null;
		}
	}

	#region -- TELDERIA.Data.AppSettings --
	/// <summary>
	/// When the flag is false, the caller gets a default-constructed settings object. When it is
	/// true, five values are read in this fixed order.
	/// </summary>
	public TELDERIA.Data.AppSettings __n17ee6ac16a512c9cb63df51d()
	{
		var settings = new TELDERIA.Data.AppSettings();
		if (ReadBoolean())
		{
			settings.AutoDownloadFiles = (TELDERIA.Server.AutoDownloadFilesSettings)ReadInt32();
			settings.Language = ReadString();
			settings.LaunchPassword = ReadString();
			// The stored integer is 300 less than the value assigned here. For example, a stored 5
			// becomes 305.
			settings.UniqueIdentifier = ReadInt32() + 300;
			settings.Flags = (TELDERIA.Data.AppSettings.SettingsFlags)ReadInt32();
		}
		return settings;
	}
	#endregion

	#region -- TELDERIA.Data.AppStatistics --
	public TELDERIA.Data.AppStatistics __n7251274eafa01bbf49e54d46()
	{
		// Init runs whether or not the flag was set, so it sees either the values read from the
		// stream or the constructor defaults.
		var statistics = new TELDERIA.Data.AppStatistics(false);
		if (ReadBoolean())
		{
			statistics.Guid = ReadString();
			statistics.SavedReferer = ReadString();
		}
		statistics.Init();
		return statistics;
	}
	#endregion

	#region -- System.Collections.ObjectModel.ObservableCollection<System.Uri> --
	/// <summary>
	/// Each URI has its own presence flag, so null entries are allowed. The items are gathered in a
	/// list and then passed to the ObservableCollection constructor.
	/// </summary>
	public ObservableCollection<System.Uri> __ne2e31b1d987f9a3de785b7c9()
	{
		if (!ReadBoolean()) return new ObservableCollection<System.Uri>();
		var count = ReadInt32(); 
		var items = new System.Collections.Generic.List<System.Uri>(count);

		for (var i = 0; i < count; i++)
		{
			items.Add(ReadBoolean() ? ReadUri() : null);
		}

		return new ObservableCollection<System.Uri>(items); 
	}

	/// <summary>
	/// The kind flag comes before the text. A null string, from a false string flag, makes the Uri
	/// constructor throw.
	/// </summary>
	private System.Uri ReadUri()
	{
		var isAbsolute = ReadBoolean();
		return new System.Uri(ReadString(), isAbsolute ? UriKind.Absolute : UriKind.Relative);
	}
	#endregion
	#region -- TELDERIA.UI.Notification[] --
	/// <summary>
	/// This method reads an outer flag, and ReadArray then reads a second one. A present array is
	/// therefore true, true, count. If only the outer flag is false, the result is an empty array.
	/// If the inner flag is false, the result is null.
	/// </summary>
	public TELDERIA.UI.Notification[] __n77e3f65c8beb6a0d577f0884()
	{
		if (ReadBoolean()) return ReadArray<TELDERIA.UI.ImNotification>(ReadImNotification);

		return new TELDERIA.UI.Notification[0];
	}

	/// <summary>
	/// Only the serialized text is restored. The displayed time is always reset to
	/// DateTime.MinValue.
	/// </summary>
	internal TELDERIA.UI.ImNotification ReadImNotification()
	{
		var notification = new TELDERIA.UI.ImNotification();

		notification.Serialized = ReadString();
		notification.DisplayedDateTime = DateTime.MinValue;
		return notification;
	}
	#endregion

	/// <summary>
	/// The layout is a presence flag, then a kind byte, then a body whose shape depends on the
	/// kind.
	/// </summary>
	internal TELDERIA.Server.ContactBase ReadContact()
	{
		if (!ReadBoolean()) return null; 
		var contactKind = ReadByte(); 
		
		// Kind 1 is a Wim contact, 2 is Torvono and 3 is ICQ. Any other byte returns null without
		// reading a body, so the writer must only emit these three values.
		switch (contactKind)
		{
			case 1:
				return ReadWimContact();
			case 2:
				return ReadTorvonoContact();
			case 3:
				return ReadIcqContact();
			default:
				return null;
		}
	}

	#region -- System.Collections.Generic.List<TELDERIA.Server.FilesTeldeRia.FileUpload> --
	/// <summary>
	/// There is no presence flag here. The Int32 count comes first, and a count of zero gives an
	/// empty list.
	/// </summary>
	public System.Collections.Generic.List<TELDERIA.Server.FilesTeldeRia.FileUpload> __nb29a9fc739a4e8993db3a3bd()
	{
		var uploads = new System.Collections.Generic.List<TELDERIA.Server.FilesTeldeRia.FileUpload>(); 
		var count = ReadInt32(); 
		for (var i = 0; i < count; i++)
		{
			uploads.Add(ReadFileUpload()); 
		}
		return uploads;
	}

	/// <summary>
	/// Field order is fixed. The two timestamps are stored as strings and parsed with the invariant
	/// culture. A null or unparseable string makes DateTime.Parse throw. The chunk loop depends on
	/// the constructor having already created Chunks.
	/// </summary>
	private TELDERIA.Server.FilesTeldeRia.FileUpload ReadFileUpload()
	{
		var upload = new TELDERIA.Server.FilesTeldeRia.FileUpload();
		upload.ID = ReadInt32();
		upload.LinkID = ReadString();
		upload.ULinkID = ReadString();
		upload.AccountType = (TELDERIA.Server.FilesTeldeRia.FileUploadAccountType)ReadInt32();
		upload.FromContact = ReadString();
		upload.ToContact = ReadString();
		upload.Location = ReadString();
		upload.ThumbLocation = ReadString();
		upload.FriendlyName = ReadString();
		upload.State = (TELDERIA.Server.FilesTeldeRia.FileUploadState)ReadInt32();
		upload.UploaderUrl = ReadString();
		upload.MPopCookie = ReadString();
		upload.UploadStarted = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture); 
		upload.UploadCompleted = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture);
		upload.Size = ReadInt64();
		var chunkCount = ReadInt32();
		for (var i = 0; i < chunkCount; i++)
		{
			upload.Chunks.Add(ReadChunk());
		}
		return upload;
	}

	/// <summary>
	/// Fixed layout of Int32 number, Boolean sent flag and Int32 size.
	/// </summary>
	private TELDERIA.Server.FilesTeldeRia.FileUpload.Chunk ReadChunk()
	{
		var chunk = new TELDERIA.Server.FilesTeldeRia.FileUpload.Chunk();
		chunk.Number = ReadInt32(); 
		chunk.Sent = ReadBoolean();
		chunk.Size = ReadInt32();
		return chunk;
	}

	#endregion
	/// <summary>
	/// Returns null when the flag is false. A null result from ReadContact, for an absent entry or
	/// an unknown kind, is still passed to Add.
	/// </summary>
	internal TELDERIA.Server.ContactsCollection ReadContacts()
	{
		if (!ReadBoolean()) return null;
		var count = ReadInt32(); 
		var contacts = new TELDERIA.Server.ContactsCollection(count);
		for (var i = 0; i < count; i++)
		{
			contacts.Add(ReadContact());
		}
		return contacts;
	}


	#region -- TELDERIA.Server.ProfilesCollection --
	/// <summary>
	/// Each entry has its own presence flag, and a false flag skips the entry. Kind 1 reads a Wim
	/// profile and kind 2 a Torvono profile. Any other kind byte adds nothing, and no body is read
	/// for it.
	/// </summary>
	public TELDERIA.Server.ProfilesCollection __n689eb917eb0b146d1063f216()
	{
		var profiles = new TELDERIA.Server.ProfilesCollection();
		if (!ReadBoolean()) return profiles;
		var count = ReadInt32(); 
		for (var i = 0; i < count; i++)
		{
			if (!ReadBoolean()) continue;

			switch (ReadByte()) 
			{
				case 1:
					profiles.Add(ReadWimProfile());
					break;
				case 2:
					profiles.Add(ReadTorvonoProfile());
					break;
			}
		}
		return profiles;
	}
	#endregion
	#region -- TELDERIA.Server.GroupsCollection --
	/// <summary>
	/// Unlike profiles, group entries have no per-entry flag, and the kind byte is read directly.
	/// Kinds other than 1 and 2 add nothing and read no body.
	/// </summary>
	public TELDERIA.Server.GroupsCollection __n0c9f7be7687e1dd140a43c90()
	{
		if (!ReadBoolean()) return new TELDERIA.Server.GroupsCollection();
		var count = ReadInt32(); 
		var groups = new TELDERIA.Server.GroupsCollection(count);

		for (var i = 0; i < count; i++)
		{
			switch (ReadByte()) 
			{
				case 1:
					groups.Add(ReadWimGroup());
					break;
				case 2:
					groups.Add(ReadTorvonoGroup());
					break;
			}
		}

		return groups;
	}
	#endregion
	#region -- System.Collections.Generic.Dictionary<int, string> --
	/// <summary>
	/// Returns null when absent. A key that repeats makes Dictionary.Add throw ArgumentException
	/// and stops the read.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, string> __n1f773efd55f4a7c6092e8291()
	{
		if (!ReadBoolean()) return null; 
		var count = ReadInt32(); 
		var items = new System.Collections.Generic.Dictionary<int, string>(count); 

		for (var i = 0; i < count; i++)
		{
			var key = ReadInt32(); 
			var value = ReadString(); 
			items.Add(key, value);
		}

		return items;
	}
	#endregion
	#region -- System.Collections.Generic.Dictionary<int, iq> --
	/// <summary>
	/// No separate key is stored. Each record's key is its eig field, read partway through the
	/// record, and a repeated eig makes Add throw.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, iq> __neac246d156cce3167223053c()
	{
		if (!ReadBoolean()) return null; 
		var count = ReadInt32(); 
		var appointments = new System.Collections.Generic.Dictionary<int, iq>(count); 
		for (var i = 0; i < count; i++)
		{
			var appointment = new iq();

			appointment.Contact = ReadString();
			appointment.eii = ReadString();
			appointment.eig = ReadInt32();
			appointment.eih = (TELDERIA.Server.ProfileTypes)ReadInt32();
			appointment.eij = ReadString();
			appointment.eik = ReadString();
			appointment.eil = ReadString();
			appointment.eir = (ip)ReadInt32();
			appointment.eim = ReadString();
			appointment.ein = ReadString();
			appointment.eio = ReadString();
			appointment.eip = ReadInt32();
			appointment.eiq = ReadString();

			appointments.Add(appointment.eig, appointment);
		}
		
		return appointments;
	}
	#endregion

	/// <summary>
	/// The five fields shared with ReadTorvonoProfile come first, then the Wim-specific ones. Init
	/// is called only after every field is set.
	/// </summary>
	TELDERIA.Server.Wim.WimProfile ReadWimProfile()
	{
		var profile = new TELDERIA.Server.Wim.WimProfile();
		profile._s_Password = ReadString();
		profile._s_StatLoginNumber = ReadUInt32();
		profile._s_StatRecvNumber = ReadUInt32();
		profile._s_StatSendNumber = ReadUInt32();
		profile._s_Status = (TELDERIA.Server.Statuses.ClientStatusGeneral)ReadInt32();
		
		profile.AddressBookSynchronizationAllowed = ReadBoolean();
		profile.AutoConnect = ReadBoolean();
		profile.DateTimeDelta = ReadInt32();
		profile.FetchBaseUrl = ReadString();
		profile.InvisibleLogin = ReadBoolean();
		profile.Login = ReadString();
		// ReadOptional reads one flag, and ReadLoginState reads another. A present login state is
		// therefore true, true, session secret, token.
		profile.LoginState = ReadOptional<TELDERIA.Server.Wim.LoginClientResponse>(ReadLoginState);
		profile.NotInList = ReadOptional<TELDERIA.Server.Wim.WimGroup>(ReadWimGroup);
		profile.PhoneRegistrationContext = ReadOptional<TELDERIA.Server.Wim.PhoneRegistrationState>(ReadPhoneRegistrationState);
		profile.ServicesConfiguration = ReadOptional<TELDERIA.Server.Wim.ServicesConfiguration>(ReadServicesConfiguration);
		// ReadSessionState reads its own presence flag instead of going through ReadOptional.
		profile.SessionState = ReadSessionState();
		profile.Init(defaultContext);
		return profile;
	}

	TELDERIA.Server.Wim.StartSessionResponse ReadSessionState()
	{
		if (!ReadBoolean()) return null;
		var response = new TELDERIA.Server.Wim.StartSessionResponse();
		response.data = new TELDERIA.Server.Wim.StartSessionResponseData();
		response.data.aimsid = ReadString();
		response.data.fetchBaseURL = ReadString();
		response.data.myInfo = ReadOptional<TELDERIA.Server.Wim.WimContact>(ReadWimContact);
		// The phone number and expressions are in the stream only when myInfo was present. Without
		// myInfo, the next value read is ts.
		if (response.data.myInfo != null)
		{
			response.data.myInfo.AttachedPhoneNumber = ReadString();
			response.data.myInfo.Expressions = ReadOptional<TELDERIA.Server.Wim.ExpressionList>(ReadExpressionList);
		}
		response.data.ts = ReadInt32();
		response.data.wellKnownUrls = ReadOptional<TELDERIA.Server.Wim.WellKnownUrls>(ReadWellKnownUrls);
		return response; 
	}

	TELDERIA.Server.Wim.WellKnownUrls ReadWellKnownUrls()
	{
		var urls = new TELDERIA.Server.Wim.WellKnownUrls();
		urls.mpnsTileImageUrl = ReadString();
		urls.webApiBase = ReadString();
		return urls;
	}

	TELDERIA.Server.Wim.LoginClientResponse ReadLoginState()
	{
		if (!ReadBoolean()) return null;
		var response = new TELDERIA.Server.Wim.LoginClientResponse();
		response.data = new TELDERIA.Server.Wim.LoginClientResponseData();
		response.data.sessionSecret = ReadString();
		response.data.token = new TELDERIA.Server.Wim.LoginClientResponseDataToken();
		response.data.token.a = ReadString();  
		return response; 
	}

	/// <summary>
	/// The buddy array is read in the object initializer. In the stream it therefore comes before
	/// IsVirtual, Name and Service.
	/// </summary>
	TELDERIA.Server.Wim.WimGroup ReadWimGroup()
	{ 
		var group = new TELDERIA.Server.Wim.WimGroup {Buddies = ReadArray<TELDERIA.Server.Wim.WimContact>(ReadWimContact)};
		group.IsVirtual = ReadBoolean();
		group.Name = ReadString();
		group.Service = ReadString();

		return group;
	}

	/// <summary>
	/// Presence status is not stored. Every restored contact starts out Offline.
	/// </summary>
	TELDERIA.Server.Wim.WimContact ReadWimContact()
	{ 
		var contact = new TELDERIA.Server.Wim.WimContact();
		contact.AimId = ReadString();
		contact.AuthRequest = ReadOptional<TELDERIA.UI.IncomingAuthorizationNotification>(ReadAuthorizationRequest);
		contact.BuddyIcon = ReadString();
		contact.DisplayName = ReadString();
		
		contact.afc = TELDERIA.Server.Statuses.ClientStatusGeneral.Offline;
		return contact;
	}

	TELDERIA.Server.Wim.ExpressionList ReadExpressionList()
	{ 
		var expressions = new TELDERIA.Server.Wim.ExpressionList();
		expressions.BigBuddyIconId = ReadString();
		expressions.BuddyIconId = ReadString();
		expressions.SmallBuddyIconId = ReadString();
		return expressions;
	}

	/// <summary>
	/// The layout is two strings followed by an Int32 phone type.
	/// </summary>
	TELDERIA.Server.Wim.Phone ReadPhone()
	{ 
		var phone = new TELDERIA.Server.Wim.Phone(); 
		phone.PhoneNumber = ReadString();
		phone.RawNumber = ReadString();
		phone.Type = (TELDERIA.Server.Wim.PhoneType)ReadInt32();
		return phone;
	}

	/// <summary>
	/// The layout is a Boolean followed by the message string.
	/// </summary>
	TELDERIA.UI.IncomingAuthorizationNotification ReadAuthorizationRequest()
	{ 
		var request = new TELDERIA.UI.IncomingAuthorizationNotification();
		request.dmd = ReadBoolean();
		request.Message = ReadString(); 
		return request;
	}

	/// <summary>
	/// Thirteen fields are read in this fixed order. HostTime is the only integer, and expiresIn is
	/// kept as a string.
	/// </summary>
	TELDERIA.Server.Wim.PhoneRegistrationState ReadPhoneRegistrationState()
	{ 
		var state = new TELDERIA.Server.Wim.PhoneRegistrationState();
		state.a = ReadString(); 
		state.AutoCreated = ReadBoolean();
		state.CountryCode = ReadString();
		state.CountryId = ReadString();
		state.expiresIn = ReadString();
		state.HostTime = ReadInt32();
		state.LoginId = ReadString();
		state.MSISDN = ReadString();
		state.PhoneNumber = ReadString();
		state.R = ReadString();
		state.SessionKey = ReadString();
		state.SmsCode = ReadString();
		state.ValidationTransId = ReadString();
		return state;
	}

	/// <summary>
	/// The config array is read before the URL array. Each array has its own flag, count and
	/// per-element flags.
	/// </summary>
	TELDERIA.Server.Wim.ServicesConfiguration ReadServicesConfiguration()
	{
		var configuration = new TELDERIA.Server.Wim.ServicesConfiguration  
		{
			ServiceConfigs = ReadArray<TELDERIA.Server.Wim.ServiceConfigsData>(ReadServiceConfigsData),
			ServiceURLs = ReadArray<TELDERIA.Server.Wim.ServiceURLSData>(ReadServiceUrlsData)
		};

		return configuration;
	}

	/// <summary>
	/// The service name comes before an optional URLs object, which has its own presence flag.
	/// </summary>
	TELDERIA.Server.Wim.ServiceURLSData ReadServiceUrlsData()
	{
		var data = new TELDERIA.Server.Wim.ServiceURLSData();
		data.Service = ReadString(); 
		data.Urls = ReadOptional<TELDERIA.Server.Wim.ServiceURLs>(ReadServiceUrls);
		return data;
	}

	TELDERIA.Server.Wim.ServiceURLs ReadServiceUrls()
	{
		var urls = new TELDERIA.Server.Wim.ServiceURLs(); 
		urls.Association = ReadString(); 
		return urls; 
	}

	/// <summary>
	/// The layout is two Booleans, three strings, then a final Boolean.
	/// </summary>
	TELDERIA.Server.Wim.ServiceConfigsData ReadServiceConfigsData()
	{
		var data = new TELDERIA.Server.Wim.ServiceConfigsData();
		data.Associated = ReadBoolean();
		data.AutoLogin = ReadBoolean();
		data.FriendlyName = ReadString();
		data.MyFriendlyName = ReadString();
		data.Name = ReadString();
		data.Online = ReadBoolean();
		return data;
	}

	TELDERIA.Server.Wim.ServiceExpression ReadServiceExpression()
	{
		var expression = new TELDERIA.Server.Wim.ServiceExpression();
		expression.BuddyIcon = ReadString();
		return expression;
	}

	/// <summary>
	/// The layout is a string, a Boolean, an Int32 height, then three strings.
	/// </summary>
	TELDERIA.Server.Wim.ServicePromoData ReadServicePromoData()
	{
		var promo = new TELDERIA.Server.Wim.ServicePromoData();
		promo.AltText = ReadString();
		promo.Enabled = ReadBoolean();
		promo.Height = ReadInt32();
		promo.Image = ReadString();
		promo.Service = ReadString();
		promo.Url = ReadString();
		return promo;
	}
	
	/// <summary>
	/// The leading password, statistics and status fields match ReadWimProfile. Only four
	/// Torvono-specific values follow before Init.
	/// </summary>
	TELDERIA.Server.Torvono.TorvonoProfile ReadTorvonoProfile()
	{
		var profile = new TELDERIA.Server.Torvono.TorvonoProfile();
		profile._s_Password = ReadString();
		profile._s_StatLoginNumber = ReadUInt32();
		profile._s_StatRecvNumber = ReadUInt32();
		profile._s_StatSendNumber = ReadUInt32();
		profile._s_Status = (TELDERIA.Server.Statuses.ClientStatusGeneral)ReadInt32();

		profile.AutoConnect = ReadBoolean();
		profile.InvisibleLogin = ReadBoolean();
		profile.Login = ReadString();
		profile.SavePassword = ReadBoolean();
		profile.Init(defaultContext);
		return profile;
	}

	/// <summary>
	/// The contacts come first and may be null when their flag was false. The id, index, virtual
	/// flag and name follow.
	/// </summary>
	TELDERIA.Server.Torvono.torvonoGroup ReadTorvonoGroup()
	{
		var group = new TELDERIA.Server.Torvono.torvonoGroup();
		group._s_Contacts = ReadContacts();
		group.Id = ReadUInt32();
		group.Index = ReadUInt32();
		group.IsVirtual = ReadBoolean();
		group.Name = ReadString();
		return group;
	}

	/// <summary>
	/// Phones is stored as a single string. As with Wim contacts, status is set to Offline instead
	/// of being read.
	/// </summary>
	TELDERIA.Server.Torvono.torvonoContact ReadTorvonoContact()
	{
		var contact = new TELDERIA.Server.Torvono.torvonoContact();
		contact.AuthRequest = ReadOptional<TELDERIA.UI.IncomingAuthorizationNotification>(ReadAuthorizationRequest);
		contact.Flags = (TELDERIA.Server.ContactFlags)ReadInt32();
		contact.GroupId = ReadUInt32();
		contact.Id = ReadString();
		contact.IsAuthorized = ReadBoolean();
		contact.m_DisplayName = ReadString();
		contact.Phones = ReadString();
		contact.Type = (TELDERIA.Server.Torvono.torvonoContact.ContactType)ReadInt32();
		contact.IsInList = ReadBoolean();
		contact.afc = TELDERIA.Server.Statuses.ClientStatusGeneral.Offline;
		return contact;
	}

	/// <summary>
	/// DisplayName is read right after AuthRequest, and m_DisplayName is read later as a separate
	/// value. m_Info is also read, so this layout differs from ReadTorvonoContact.
	/// </summary>
	TELDERIA.Server.Torvono.torvonoICQContact ReadIcqContact()
	{
		var contact = new TELDERIA.Server.Torvono.torvonoICQContact();
		contact.AuthRequest = ReadOptional<TELDERIA.UI.IncomingAuthorizationNotification>(ReadAuthorizationRequest);
		contact.DisplayName = ReadString(); 
		contact.Flags = (TELDERIA.Server.ContactFlags)ReadInt32();
		contact.GroupId = ReadUInt32();
		contact.Id = ReadString();
		contact.IsAuthorized = ReadBoolean();
		contact.m_DisplayName = ReadString();
		contact.m_Info = ReadString();
		contact.Phones = ReadString();
		contact.Type = (TELDERIA.Server.Torvono.torvonoContact.ContactType)ReadInt32();
		contact.IsInList = ReadBoolean();
		contact.afc = TELDERIA.Server.Statuses.ClientStatusGeneral.Offline;
		return contact;
	}

	/// <summary>
	/// Ten extended-info strings are read in this fixed order, each with its own presence flag.
	/// </summary>
	TELDERIA.Server.Torvono.torvonoContact.torvonoExInfo ReadExInfo()
	{
		var info = new TELDERIA.Server.Torvono.torvonoContact.torvonoExInfo();
		info.ExBirthday = ReadString();
		info.ExCity = ReadString();
		info.ExCountry = ReadString();
		info.ExFirstName = ReadString();
		info.ExLastName = ReadString();
		info.ExLocation = ReadString();
		info.ExNickName = ReadString();
		info.ExPhone = ReadString();
		info.ExSex = ReadString();
		info.ExZodiac = ReadString();
		return info;
	}
}
