/*
 * Builds and sends WIM HTTP requests for one profile: session parameters, buddy-list edits,
 * presence, personalities, and member-directory lookup and update. Each nested request class
 * derives from WimMethodBase and reads the owning profile's SessionState. Most methods finish
 * through OnComplete without sending anything when that state is null. Otherwise they assemble a
 * query from WIM_URL, deviceId and usually the session's aimsid, and pass it to InvokeGet or
 * InvokePost with an optional state object. The memberDir/get call is signed with GetSigmature,
 * and UpdateMemberDir uses reflection over DataMember attributes to send only the fields that
 * differ between two profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Runtime.Serialization;
using System.Windows;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;
using TELDERIA.Tools;
using System.Xml.Linq;

namespace TELDERIA.Server.Wim
{
	#region WimProfile

	public partial class WimProfile : ProfileBase, IContactCommonInfo
	{
		#region Requests
		/// <summary>
		/// Set session params request
		/// </summary>
		private partial class SetSessionParamsRequest : WimMethodBase<WimResponseBase>
		{
			public SetSessionParamsRequest(WimProfile owner) : base(owner) { }

			public void SetSessionParams(
				NotificationMode? notifyMode,
				PushNotificationMode? mpnsMode,
				string mpnsUri,
				string mpnsTileBackgroundImage,
				string mpnsTileBackBackgroundImage,
				string mpnsAppName,
				string mpnsToastNewMessageText,
				bool? forwardMobile,
				bool? minimizeResponse,
				EventType[] tempEvents,
				int? pollTimeout,
				string includePresenceFields,
				string excludePresenceFields)
			{
				// Without a session there is no aimsid to put in the URL, so the call ends through
				// OnComplete and no request is made.
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// Only the base URL is built here; each optional argument that is not null adds
				// one name=value pair to parameters below.
				string url = string.Format("{0}aim/setSessionParam?f={1}&aimsid={2}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid);

				List<string> parameters = new List<string>();
			
				if (notifyMode != null)
				{
					string notifyModeStr;
					// Any NotificationMode value not named in the cases falls to default and is
					// sent as "disabled".
					switch (notifyMode.Value)
					{
						case NotificationMode.ApplePushNotification:
							notifyModeStr = "applePushNotification";
							break;
						case NotificationMode.MicrosoftPushNotification:
							notifyModeStr = "microsoftPushNotification";
							break;
						case NotificationMode.SendOnePerConversation:
							notifyModeStr = "sendOnePerConversation";
							break;
						case NotificationMode.SendOnlyOne:
							notifyModeStr = "sendOnlyOne";
							break;
						default:
							notifyModeStr = "disabled";
							break;
					}
					parameters.Add("notifyMode=" + notifyModeStr);
				}

				if (mpnsMode != null)
				{
					// A PushNotificationMode value not listed here adds no mpnsMode pair at all,
					// unlike notifyMode, which falls back to "disabled".
					switch (mpnsMode.Value)
					{
						case PushNotificationMode.Tile: parameters.Add("mpnsMode=tile"); break;
						case PushNotificationMode.Toast: parameters.Add("mpnsMode=toast"); break;
						case PushNotificationMode.ToastAndTile: parameters.Add("mpnsMode=toastAndTile"); break;
					}
				}

				if (mpnsUri != null)
				{
					parameters.Add("mpnsURI=" + Uri.EscapeDataString(mpnsUri));
				}

				if (mpnsTileBackgroundImage != null)
				{
					parameters.Add("mpnsTileBackgroundImage=" + Uri.EscapeDataString(mpnsTileBackgroundImage));
				}

				if (mpnsTileBackBackgroundImage != null)
				{
					parameters.Add("mpnsTileBackBackgroundImage=" + Uri.EscapeDataString(mpnsTileBackBackgroundImage));
				}

				if (mpnsAppName != null)
				{
					parameters.Add("mpnsAppName=" + Uri.EscapeDataString(mpnsAppName));
				}

				if (mpnsToastNewMessageText != null)
				{
					parameters.Add("mpnsToastNewMessageText=" + Uri.EscapeDataString(mpnsToastNewMessageText));
				}

				if (forwardMobile != null)
				{
					// Booleans go out as 1 or 0; for example, forwardMobile=true becomes
					// "forwardMobile=1".
					parameters.Add("forwardMobile=" + (forwardMobile.Value ? 1 : 0));
				}

				if (minimizeResponse != null)
				{
					parameters.Add("minimizeResponse=" + (minimizeResponse.Value ? 1 : 0));
				}

				if (tempEvents != null)
				{
					// Events are comma-separated, each written through EnumProcessor.EnumToString.
					// An empty array sends "tempEvents=" with an empty value.
					parameters.Add("tempEvents=" + string.Join(",", tempEvents.Select(a=>EnumProcessor.EnumToString(a))));
				}

				if (pollTimeout != null)
				{
					// The nullable int is concatenated directly, so 30 becomes "pollTimeout=30".
					parameters.Add("pollTimeout=" + pollTimeout);
				}

				if (includePresenceFields != null)
				{
					parameters.Add("includePresenceFields=" + Uri.EscapeDataString(includePresenceFields));
				}

				if (excludePresenceFields != null)
				{
					parameters.Add("excludePresenceFields=" + Uri.EscapeDataString(excludePresenceFields));
				}

				// With only forwardMobile=true, this gives "...&aimsid=X&forwardMobile=1". When
				// every argument is null, parameters is empty and the URL ends with a bare "&".
				url += "&" + string.Join("&", parameters);

				InvokeGet(url, null);
			}

			protected override void OnGetResponseComplete(IAsyncResult ar)
			{
				// Adds nothing to the base handling; the response goes through WimMethodBase
				// unchanged.
				base.OnGetResponseComplete(ar);
			}
		}

		private class MoveBuddyFromOneGroupToOtherRequest : WimMethodBase<WimResponseBase>
		{
			public MoveBuddyFromOneGroupToOtherRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void MoveBuddyFromOneGroupToOther(string buddyAimId, string groupName, string newGroupName, string beforeBuddy, object state)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// group and buddy are always sent, so groupName and buddyAimId must not be null,
				// because Uri.EscapeDataString throws on null.
				StringBuilder url = new StringBuilder(string.Format("{0}buddylist/moveBuddy?f={1}&aimsid={2}&group={3}&buddy={4}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, Uri.EscapeDataString(groupName), Uri.EscapeDataString(buddyAimId)));

				// The optional pairs are skipped for null and for empty strings alike; an empty
				// beforeBuddy or newGroupName is never sent.
				if (!string.IsNullOrEmpty(beforeBuddy))
				{
					url.Append("&beforeBuddy=").Append(Uri.EscapeDataString(beforeBuddy));
				}

				if (!string.IsNullOrEmpty(newGroupName))
				{
					url.Append("&newGroup=").Append(Uri.EscapeDataString(newGroupName));
				}

				InvokeGet(url.ToString(), state);
			}
		}

		private class GetPersonalitiesRequest : WimMethodBase<GetPersonalitiesResponse>
		{
			public GetPersonalitiesRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void GetPersonalities(string typesList, object state)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;
				
				}
				// This URL carries no aimsid, and typesList is inserted without escaping, so the
				// caller must pass it already URL-safe.
				string url = string.Format("{0}expressions/getPersonalities?f={1}&t={2}&withExpressions=1",
					Owner.WIM_URL, WimProfile.deviceId, typesList);

				InvokeGet(url, state);
			}
		}

		private class RemoveBuddyRequest : WimMethodBase<WimResponseBase>
		{
			public RemoveBuddyRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void RemoveBuddy(string buddyAimId)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// allGroups=1 is always sent, whichever group the buddy is in.
				string url = String.Format("{0}buddylist/removeBuddy?f={1}&aimsid={2}&buddy={3}&allGroups=1",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, Uri.EscapeDataString(buddyAimId));

				InvokeGet(url, null);
			}
		}

		private class GetMemberDirRequest : WimMethodBase<GetMemberDirResponse>
		{
			public GetMemberDirRequest(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Looks up the profile owner's own Login at the Full level and passes the request
			/// data's Tag through as the state object.
			/// </summary>
			public void Execute(GetMemberDirRequestData data) { GetMemberDir(MemberDirInfoLevel.Full, Owner.Login, data.Tag); }

			public void GetMemberDir(MemberDirInfoLevel infoLevel, string buddyAimId, object state)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// LoginState supplies the token, the session secret and hostTime used below, so
				// the request cannot be built or signed without it.
				if (Owner.LoginState == null)
				{
					OnComplete();
					return;

				}
				if (string.IsNullOrEmpty(buddyAimId))
				{
					OnComplete();
					return;
					
				}
				// Signing key: derived by GetSigmature from the password and the login session
				// secret, unless a phone registration context exists, in which case its SessionKey
				// is used.
				string key = Owner.PhoneRegistrationContext == null
					? GetSigmature(Owner.Password, Owner.LoginState.data.sessionSecret)
					: Owner.PhoneRegistrationContext.SessionKey;

				string url = string.Format("{0}memberDir/get", Owner.WIM_URL);
				// The signature is computed over this exact string, so any change to the order of
				// the names or to how the values are encoded changes sig.
				string query = "a={0}&aimsid={1}&f={2}&infoLevel={3}&k={4}&locale={5}&s={6}&t={7}&ts={8}";

				// infoLevel is the lower-cased enum name (Full becomes "full"). locale is the
				// current culture name, such as "en-US", and is not escaped. ts is the server host
				// time taken from the login response.
				query = string.Format(query, Uri.EscapeDataString(Owner.LoginState.data.token.a), Uri.EscapeDataString(Owner.SessionState.data.aimsid), WimProfile.deviceId, infoLevel.ToString().ToLower(), Uri.EscapeDataString(WimProfile.developerId), CultureInfo.CurrentCulture.Name, Uri.EscapeDataString(Owner.Login), Uri.EscapeDataString(buddyAimId), Owner.LoginState.data.hostTime);
				// The base string joins the method, the escaped URL and the escaped query with
				// "&". Because the whole query is escaped a second time, an already escaped "%40"
				// inside it becomes "%2540".
				var sig = GetSigmature(key, "POST&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(query));

				// sig is appended after signing, so it is not part of the string it signs.
				query += "&sig_sha256=" + Uri.EscapeDataString(sig);

				// The signed query is sent as the POST body rather than in the URL.
				InvokePost(url, query, state);
			}

			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				// Marks the POST body as form fields so the query built in GetMemberDir is read as
				// name=value pairs.
				request.ContentType = "application/x-www-form-urlencoded";
				base.OnBeforeRequest(request);
			}

			protected override void OnError(GetMemberDirResponse response)
			{
				// An error response is also passed to OnResponseReceived before the base error
				// handling, so the same path that handles successful lookups receives it as well.
				OnResponseReceived(response);
				base.OnError(response);
			}
		}

		private class SetStateRequest : WimMethodBase<SetStateResponse>
		{
			public SetStateRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void SetState(PresenceStatus state)
			{
				StartSessionResponse session = Owner.SessionState;
				if (session == null)
				{
					OnComplete();
					return;

				}
				// view is the lower-cased PresenceStatus name; for example, a value named Online
				// is sent as "online".
				string url = string.Format("{0}presence/setState?f={1}&aimsid={2}&view={3}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, state.ToString().ToLower());
				InvokeGet(url, null);
			}
		}

		private class SetBuddyAttributeRequest : WimMethodBase<SetBuddyAttributeResponse>
		{
			public SetBuddyAttributeRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void SetBuddyAttribute(string buddyAimId, string friendly, string smsNumber, string workNumber, string otherNumber, string phoneNumber, string note)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// For each optional attribute, null leaves it out, while an empty string still
				// sends the name with an empty value.
				string url = String.Format("{0}buddylist/setBuddyAttribute?f={1}&t={2}&aimsid={3}",
					Owner.WIM_URL, WimProfile.deviceId, Uri.EscapeDataString(buddyAimId), Owner.SessionState.data.aimsid);

				if (friendly != null)
				{
					url += "&friendly=" + Uri.EscapeDataString(friendly);
				}

				if (smsNumber != null)
				{
					url += "&smsNumber=" + Uri.EscapeDataString(smsNumber);
				}

				if (workNumber != null)
				{
					url += "&workNumber=" + Uri.EscapeDataString(workNumber);
				}

				if (otherNumber != null)
				{
					url += "&otherNumber=" + Uri.EscapeDataString(otherNumber);
				}

				if (phoneNumber != null)
				{
					url += "&phoneNumber=" + Uri.EscapeDataString(phoneNumber);
				}

				if (note != null)
				{
					url += "&note=" + Uri.EscapeDataString(note);
				}

				InvokeGet(url, null);
			}
		}

		private class RemoveTempBuddyRequest : WimMethodBase<WimResponseBase>
		{
			public RemoveTempBuddyRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void RemoveTempBuddy(string buddyAimId)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// The buddy is sent as t here, whereas removeBuddy and moveBuddy call the same
				// parameter buddy.
				string url = string.Format("{0}aim/removeTempBuddy?f={1}&aimsid={2}&t={3}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, Uri.EscapeDataString(buddyAimId));
				InvokeGet(url, null);
			}
		}

		private class SetStatusRequest : WimMethodBase<SetStateResponse>
		{
			public SetStatusRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void SetStatus(string status)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// status must not be null, because Uri.EscapeDataString throws on null; an empty
				// string sends an empty statusMsg.
				string url = string.Format("{0}presence/setStatus?f={1}&aimsid={2}&statusMsg={3}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, Uri.EscapeDataString(status));

				InvokeGet(url, null);
			}
		}

		private class RequestAuthorizationRequest : WimMethodBase<WimResponseBase>
		{
			public RequestAuthorizationRequest(WimProfile owner)
				: base(owner)
			{
			}

			public void RequestAuthorization(string buddyAimId, string message)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;

				}
				// Both buddyAimId and message are required and escaped; a null message throws
				// before any request is made.
				string url = string.Format("{0}buddylist/requestAuthorization?f={1}&aimsid={2}&t={3}&authorizationMsg={4}",
					Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid, Uri.EscapeDataString(buddyAimId), Uri.EscapeDataString(message));

				InvokeGet(url, null);
			}
		}

		private partial class UpdateMemberDirRequest : WimMethodBase<UpdateMemberDirResponse>
		{
			public UpdateMemberDirRequest(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Обновляет в дирректории профилей предоставленные данные для пользователя.
			/// Например партия:
			/// UpdateMemberDir(new Dictionary<string, string>() { {"age", "20"}, {"birthday", "1980-03-01"} });
			/// </summary>
			internal void UpdateMemberDir(Dictionary<string, string> Params)
			{
				// Each dictionary entry becomes its own set= pair. Keys are written as they are
				// and values are escaped, so {"age","20"} adds "&set=age=20".
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;
				}
				// An empty dictionary would send an update with nothing to set, so the call
				// completes without a request.
				if (Params.Count == 0)
				{
					OnComplete();
					return;
				}

				StringBuilder url = new StringBuilder();
				url.AppendFormat("{0}memberDir/update?f={1}&aimsid={2}", Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid);
				foreach (var kvp in Params)
				{
					url.Append("&set=").Append(string.Format("{0}={1}",kvp.Key, Uri.EscapeDataString(kvp.Value)));
				}

				InvokeGet(url.ToString(), null);
			}

			/// <summary>
			/// Обновляет информацию в дирректории контактов
			/// </summary>
			public bool UpdateMemberDir(MemberDirProfile profile1, MemberDirProfile profile2)
			{
				// Returns false when either profile is null, without calling OnComplete, unlike
				// the missing-session case below.
				if (profile1 == null) return false;
				if (profile2 == null) return false;

				StartSessionResponse session = Owner.SessionState;
				if (session == null)
				{
					OnComplete();
					return false;

				}
				StringBuilder url = new StringBuilder();
				url.AppendFormat("{0}memberDir/update?f={1}&aimsid={2}", Owner.WIM_URL, WimProfile.deviceId, Owner.SessionState.data.aimsid);
				{
					// Maps each property that has a DataMember attribute to its wire name, which
					// is the attribute's Name or else the property name; properties without the
					// attribute are never compared.
					var props = typeof(MemberDirProfile).GetProperties()
						.Select(a => new { Prop = a, attrs = a.GetCustomAttributes(typeof(DataMemberAttribute), false) })
						.Where(a => a.attrs != null && a.attrs.Length > 0)
						.ToDictionary(a => ((DataMemberAttribute)a.attrs[0]).Name ?? a.Prop.Name, a => a.Prop);

					bool changed = false;
					foreach (var prop in props)
					{
						// For string, int and int? properties, profile2 is treated as the new
						// value: a difference sends its value, and null is sent as an empty value.
						if (prop.Value.PropertyType == typeof(string) || prop.Value.PropertyType == typeof(int) || prop.Value.PropertyType == typeof(int?))
						{
							var str1 = prop.Value.GetValue(profile1, null);
							var str2 = prop.Value.GetValue(profile2, null);
							if (!object.Equals(str1, str2))
							{
								changed = true;
								// For example, age 20 in profile1 and 21 in profile2 appends
								// "&set=age=21".
								url.AppendFormat("&set={0}={1}", prop.Key, str2 == null ? "" : Uri.EscapeDataString(str2.ToString()));
							}
						}
						else if (prop.Value.PropertyType == typeof(bool))
						{
							// The value is unboxed to bool, since the property type has just been
							// checked to be exactly bool.
							var bool1 = (bool)prop.Value.GetValue(profile1, null);
							var bool2 = (bool)prop.Value.GetValue(profile2, null);
							if (bool1 != bool2)
							{
								changed = true;
								url.AppendFormat("&set={0}={1}", prop.Key, bool2 ? "1" : "0");
							}
						}
						else if (prop.Value.PropertyType.GetInterface("IEnumerable", false) != null)
						{
							var col1 = (System.Collections.IEnumerable)prop.Value.GetValue(profile1, null);
							var col2 = (System.Collections.IEnumerable)prop.Value.GetValue(profile2, null);
							if (!IsSameValueSequence(col1, col2))
							{
								AppendValue(url, prop.Key, col2);
								changed = true;
							}
						}
						else
						{
							// Any other DataMember property type, such as DateTime or double,
							// throws here, so adding one to MemberDirProfile requires a new
							// branch.
							throw new NotImplementedException();
						}
					}
					// When nothing differs, the method returns false and sends no request, and
					// OnComplete is not called.
					if (!changed) return false;
				}
				InvokeGet(url.ToString(), null);
				// true means an update request was sent carrying at least one set= pair.
				return true;
			}

			private void AppendValue(StringBuilder url, string name, System.Collections.IEnumerable col2)
			{
				// The brackets and braces are written unescaped around the escaped item values. A
				// null collection gives "&set=name=[]", and two items give "[{...},{...}]".
				url.AppendFormat("&set={0}=[", name);
				if (col2 != null)
				foreach (var obj in col2)
				{
					AppendValue(url, obj);
					url.Append(',');
				}
				// Removes the comma written after the last item. For an empty or null collection,
				// the last character is '[', so nothing is removed.
				if (url[url.Length - 1] == ',') url.Remove(url.Length - 1, 1);
				url.Append(']');
			}
			private void AppendValue(StringBuilder url, object obj)
			{
				// Items are written under their DataMember names, as the server sends them back. Values are
				// XML-escaped with SecurityElement.Escape, and a null value becomes "" through the
				// string concatenation. For example, an item with a="x" and b=null is written as
				// {a:x,b:}.
				var params_ = DataMembers(obj.GetType())
					.Select(member => member.Key + ':' + Uri.EscapeDataString(System.Security.SecurityElement.Escape(ValueOf(member.Value, obj) + "")))
					.ToArray();
				url.Append('{').Append(string.Join(",", params_)).Append('}');
			}

			/// <summary>
			/// Проверяет одинаковые или нет последовательности элементов
			/// </summary>
			private static bool IsSameValueSequence(System.Collections.IEnumerable col1, System.Collections.IEnumerable col2)
			{
				// Two nulls count as the same sequence; a null on only one side counts as
				// different.
				if (col1 == null) return col2 == null;
				if (col2 == null) return false;
				System.Collections.IEnumerator enum1 = col1.GetEnumerator();
				System.Collections.IEnumerator enum2 = col2.GetEnumerator();

				bool count1 = enum1.MoveNext();
				bool count2 = enum2.MoveNext();
				// Walks both enumerators in step and stops at the first item pair that IsSameValue
				// rejects.
				while (count1 && count2)
				{
					if (!IsSameValue(enum1.Current, enum2.Current)) return false;
					count1 = enum1.MoveNext();
					count2 = enum2.MoveNext();
				}

				// Equal only if both sequences ran out together. For example, [a,b] against [a]
				// leaves count1 true and count2 false, so the result is false.
				return count1 == count2;
			}

			/// <summary>
			/// Проверяет на идентичность данных с учетом свойств и вложенных объектов, но в общем случае
			/// не деструктурирующих систему частных переменных обьектов
			/// </summary>
			private static bool IsSameValue(object obj1, object obj2)
			{
				if (obj1 == null) return obj2 == null;
				if (obj2 == null) return false;

				Type type = obj1.GetType();
				// Objects of different runtime types are never equal, even when they share every
				// DataMember name.
				if (type != obj2.GetType()) return false;

				foreach (var prop in DataMembers(type))
				{
					Type propertyType = prop.Value is FieldInfo ? ((FieldInfo)prop.Value).FieldType : ((PropertyInfo)prop.Value).PropertyType;
					// Only string, bool and int members are compared by value here. Unlike in
					// UpdateMemberDir, an int? member falls through to the throw below.
					if (propertyType == typeof(string) || propertyType == typeof(bool) || propertyType == typeof(int))
					{
						var str1 = ValueOf(prop.Value, obj1);
						var str2 = ValueOf(prop.Value, obj2);
						if (!object.Equals(str1, str2)) return false;
					}
					else if (propertyType.GetInterface("IEnumerable", false) != null)
					{
						var col1 = (System.Collections.IEnumerable)ValueOf(prop.Value, obj1);
						var col2 = (System.Collections.IEnumerable)ValueOf(prop.Value, obj2);
						// A nested collection recurses through IsSameValueSequence, so items
						// inside items are compared member by member too.
						if (!IsSameValueSequence(col1, col2)) return false;
					}
					else
					{
						throw new NotImplementedException();
					}
				}

				return true;
			}

			/// <summary>
			/// An item's DataMember fields and properties by their names (Job and Study keep their data in fields).
			/// </summary>
			private static Dictionary<string, MemberInfo> DataMembers(Type type)
			{
				// Takes public fields as well as properties. Two members with the same DataMember
				// name would make ToDictionary throw an ArgumentException.
				return type.GetMembers().Where(a => a is FieldInfo || a is PropertyInfo)
					.Select(a => new { Member = a, attrs = a.GetCustomAttributes(typeof(DataMemberAttribute), false) })
					.Where(a => a.attrs.Length > 0)
					.ToDictionary(a => ((DataMemberAttribute)a.attrs[0]).Name ?? a.Member.Name, a => a.Member);
			}

			private static object ValueOf(MemberInfo member, object obj)
			{
				// Reads a field directly or calls a property getter; these are the only two member
				// kinds DataMembers returns.
				return member is FieldInfo ? ((FieldInfo)member).GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
			}
		}
		#endregion
	}

	#endregion
}
