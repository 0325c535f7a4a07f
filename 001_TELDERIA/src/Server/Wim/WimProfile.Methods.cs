/*
 * Nested request classes of WimProfile, each building one kind of web API call and sending it
 * through WimMethodBase while sharing the owner's state. ClientLoginMethod stores LoginState and
 * the clock offset DateTimeDelta. StartSessionMethod uses these to sign startSession, then stores
 * SessionState and the base URL bun that later calls build on. Several calls read the aimsid from
 * SessionState and complete at once, without a request, when there is no session. Signed calls
 * sort their parameters, join them and sign "POST&url&params" with a key taken from the password
 * and session secret or from the phone registration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using TELDERIA.Data;
using Microsoft.Phone.Info;
using ICSharpCode.SharpZipLib.GZip;

namespace TELDERIA.Server.Wim
{
	public partial class WimProfile : ProfileBase, IContactCommonInfo
	{
		#region Различные приватные вспомогательные веб-методы

		/// <summary>
		/// Попытка выполнить вход.
		/// </summary>
		private class ClientLoginMethod : WimMethodBase<LoginClientResponse>
		{
			/// <summary>Создает объект.</summary>
			public ClientLoginMethod(WimProfile owner) : base(owner) { }

			/// <summary>
			/// Попытка выполнить вход. Если профиль зарегистрирован по номеру телефона,
			/// ответ формируется из данных регистрации без запроса к серверу.
			/// </summary>
			public void Login()
			{
				// A profile registered by phone needs no clientLogin request. The response is
				// built from the stored registration and passed through OnResponseReceived, so
				// LoginState and DateTimeDelta are set just as for a server reply. Because
				// hostTime here is the local time, DateTimeDelta comes out close to zero.
				PhoneRegistrationState registration = Owner.PhoneRegistrationContext;

				if (null != registration)
				{
					LastResponse = new LoginClientResponse();
					LastResponse.data = new LoginClientResponseData();
					LastResponse.data.loginId = Owner.PhoneRegistrationContext.LoginId;
					LastResponse.data.hostTime = UnixDateConverter.ToUnixDate(DateTime.Now);
					LastResponse.data.sessionSecret = Owner.PhoneRegistrationContext.SessionKey;
					LoginClientResponseDataToken token = new LoginClientResponseDataToken();
					token.a = Owner.PhoneRegistrationContext.a;
					token.expiresIn = Owner.PhoneRegistrationContext.expiresIn;
					LastResponse.data.token = token;
					OnResponseReceived(LastResponse);
					OnComplete();
					return;
				}

				// Casting TickCount to uint makes the subtraction correct across wrap-around. A
				// call within 3000 ms of the last attempt ends at once through OnComplete, with no
				// request. For example, a last attempt at 10000 and a current count of 12500 give
				// 2500, so the call is skipped.
				uint lastCall = (uint)Environment.TickCount;

				if ((lastCall - m_LastAttempt) < 3000)
				{
					OnComplete();
					return;
				}

				// The attempt time is recorded before sending, so a request that fails still
				// blocks retries for 3000 ms.
				m_LastAttempt = lastCall;

				string url = string.Format("https://{0}/auth/clientLogin", Owner.AuthNHost);
				// Only Login, Password and bty are escaped; the other values go into the form body
				// as they are.
				const string format = "devId={0}&f={1}&s={2}&pwd={3}&clientName={4}&clientVersion={5}&tokenType={6}&idType={7}";
				string body = string.Format(format, btx, btz, Uri.EscapeDataString(Owner.Login),
					Uri.EscapeDataString(Owner.Password),
					Uri.EscapeDataString(bty), bua, bub, buc);

				InvokePost(url, body, null);
			}

			/// <summary>Окружение HTTP.</summary>
			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				request.ContentType = "application/x-www-form-urlencoded";

				base.OnBeforeRequest(request);
			}

			/// <summary>
			/// Вызывается при получении ответа от сервера. Сохраняет состояние входа.
			/// </summary>
			protected override void OnResponseReceived(LoginClientResponse response)
			{
				// StartSessionMethod checks this stored login for data.sessionSecret and token.a.
				// DateTimeDelta is local time minus host time: a local time of 1000 and a host
				// time of 990 give 10, which signed requests later subtract from the local clock.
				Owner.LoginState = response;
				Owner.DateTimeDelta = UnixDateConverter.ToUnixDate(DateTime.Now) - response.data.hostTime;
				base.OnResponseReceived(response);
			}

			/// <summary>Сброс состояния.</summary>
			public override void Reset()
			{
				// With LoginState cleared, the next StartSessionMethod.Start runs login again
				// before it starts a session.
				Owner.LoginState = null;
				base.Reset();
			}

			/// <summary>Вызывается при пользовательской отмене.</summary>
			protected override void OnCanceled(LoginClientResponse response)
			{
				// A cancel also signals completion, so Complete handlers still run after the
				// request is canceled.
				base.OnCanceled(response);
				OnComplete();
			}

			/// <summary>
			/// Tick count of the last request actually sent; it starts at 0.
			/// </summary>
			private uint m_LastAttempt;
		}

		/// <summary>
		///  Старт сессии, должен быть вызван после входа.
		/// </summary>
		private class StartSessionMethod : WimMethodBase<StartSessionResponse>
		{
			/// <summary>Создает объект.</summary>
			public StartSessionMethod(WimProfile owner)
				: base(owner)
			{
				IsStarting = false;
			}

			/// <summary>
			/// Set while this object is subscribed to WimProfileHelperM.Complete. It makes
			/// OnLoginComplete act only once and tells Reset whether the handler has to be removed.
			/// </summary>
			private bool m_WaitingForLogin;

			/// <summary>Старт сесссии.</summary>
			public void Start()
			{
				// The check and the set happen under the owner's lock, so two threads calling
				// Start cannot both pass. A call made while a start is already running returns
				// without completing.
				lock (Owner.InternalSync)
				{
					if (IsStarting)
						return;
					IsStarting = true;
				}

				// An existing session is reused: it becomes LastResponse and the method completes
				// without a request.
				if (Owner.SessionState != null)
				{
					this.LastResponse = Owner.SessionState;
					this.OnComplete();
					return;
				}

				Owner.OnPropertyChanged("State");
				Owner.OnPropertyChanged("StateIcon");

				// Signing needs both the sessionSecret and token.a. If any piece is missing, login
				// runs first and the start continues in OnLoginComplete. Subscribing and calling
				// Login under the lock keeps Reset from seeing the flag set while the handler is
				// not yet attached.
				if (Owner.LoginState == null || Owner.LoginState.data == null || String.IsNullOrEmpty(Owner.LoginState.data.sessionSecret) || Owner.LoginState.data.token == null || String.IsNullOrEmpty(Owner.LoginState.data.token.a))
				{
					lock (Owner.InternalSync)
					{
						m_WaitingForLogin = true;
						Owner.WimProfileHelperM.Complete += OnLoginComplete;
						Owner.WimProfileHelperM.Login();
					}
					return;
				}

				SendStartSession();
			}

			private void OnLoginComplete(object sender, EventArgs e)
			{
				// Only the first Complete after subscribing is handled; any later event finds the
				// flag cleared and returns.
				lock (Owner.InternalSync)
				{
					if (!m_WaitingForLogin)
						return;
					m_WaitingForLogin = false;
				}

				Owner.WimProfileHelperM.Complete -= OnLoginComplete;

				// Login can complete without leaving a usable state. The start then ends through
				// OnComplete, which clears IsStarting so that Start can be tried again.
				if (Owner.LoginState == null
					|| Owner.LoginState.data == null
					|| String.IsNullOrEmpty(Owner.LoginState.data.sessionSecret)
					|| Owner.LoginState.data.token == null
					|| String.IsNullOrEmpty(Owner.LoginState.data.token.a)
					)
				{
					OnComplete();
					return;
				}

				SendStartSession();
			}

			private void SendStartSession()
			{
				// ReplaceAccountMethod's response handler treats a request missing from bup as
				// canceled. Clearing bup here therefore makes replies to requests already in
				// flight count as canceled.
				lock (Owner.InternalSync)
				{
					Owner.bup.Clear();
				}

				// Without a phone registration, GenerateSignature derives the signing key from the
				// password and the login's sessionSecret. A phone-registered profile uses its
				// stored SessionKey directly. PostServiceRequest chooses its key the same way.
				string authKey = null == Owner.PhoneRegistrationContext ?
					GenerateSignature(Owner.Password, Owner.LoginState.data.sessionSecret) :
					Owner.PhoneRegistrationContext.SessionKey;

				string u = string.Format("{0}aim/startSession", Owner.bun);

				// bvv is read as a PresenceStatus and sent in lower case as view.
				PresenceStatus vv = (PresenceStatus)Owner.bvv;

				List<string> p = new List<string>();
				Version v = AppData.AppVersion;

				p.Add("a=" + Uri.EscapeDataString(Owner.LoginState.data.token.a));
				// The two numbers are appended as text, not added: version 2.5 gives 20 and then
				// 5, so the result is buildNumber=205.
				p.Add("buildNumber=" + (v.Major * 10) + v.Minor);
				p.Add("clientName=" + bty);
				p.Add("clientVersion=" + bua);
				object deviceId;

				// deviceId is optional. When the platform reports no DeviceUniqueId the parameter
				// is left out, and the signature covers only the parameters that are present.
				if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out deviceId))
				{
					byte[] buf = (byte[])deviceId;
					p.Add("deviceId=" + Uri.EscapeDataString(Convert.ToBase64String(buf)));
				}

				p.Add("events=" + bud);
				p.Add("f=" + btz);
				p.Add("includePresenceFields=" + bue);
				p.Add("interestCaps=" + bug);
				p.Add("invisible=" + buh);
				p.Add("k=" + btx);
				p.Add("language=" + CultureInfo.CurrentUICulture.Name.ToLower());
				p.Add("mobile=1");
				p.Add("rawMsg=0");
				p.Add("sessionTimeout=1209600");
				// ts is shifted toward the server's clock by DateTimeDelta: with a delta of 10, a
				// local time of 1100 is sent as 1090.
				p.Add("ts=" + (UnixDateConverter.ToUnixDate(DateTime.Now) - Owner.DateTimeDelta));
				p.Add("view=" + vv.ToString().ToLower());

				// Для корректного подсчета signature сотрировка в алфавитном порядке обязательна!
				p.Sort();

				string d = string.Join("&", p);
				// The signature base is POST, the escaped URL and the escaped sorted query, joined
				// by &. sig_sha256 is appended after signing, so it is not part of the signed
				// text.
				string sig_sha256 = GenerateSignature(authKey, "POST&" + Uri.EscapeDataString(u) + "&" + Uri.EscapeDataString(d));
				d += "&sig_sha256=" + Uri.EscapeDataString(sig_sha256);

				Owner.FetchBaseUrl = null;

				base.InvokePost(u, d, null);
			}

			/// <summary>Окружение HTTP.</summary>
			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				request.ContentType = "application/x-www-form-urlencoded";
				base.OnBeforeRequest(request);
			}

			/// <summary>
			/// Вызывается при получении ответа от сервера. Сохраняет состояние сессии.
			/// </summary>
			protected override void OnResponseReceived(StartSessionResponse response)
			{
				// The returned webApiBase becomes bun, the URL prefix for the calls made after the
				// session starts. SessionState supplies their aimsid.
				Owner.bun = response.data.wellKnownUrls.webApiBase;
				Owner.IncLogin();
				Owner.SessionState = response;
				base.OnResponseReceived(response);

				// IsStarting is cleared only after base handling, so a Start called from a
				// response handler returns early.
				IsStarting = false;
			}

			/// <summary>Вызывается при пользовательской отмене.</summary>
			protected override void OnCanceled(StartSessionResponse response)
			{
				base.OnCanceled(response);
				// A canceled start also resets the owner's fetchEventsMethod.
				Owner.fetchEventsMethod.Reset();
			}

			/// <summary>
			/// Вызывается после завершения выполнения задачи.
			/// </summary>
			protected override void OnComplete()
			{
				IsStarting = false;
				base.OnComplete();
			}

			/// <summary>Сброс состояния.</summary>
			public override void Reset()
			{
				// Removing any pending login subscription under the lock keeps a login that
				// completes later from starting a session. Clearing SessionState makes the next
				// Start send a new request.
				base.Reset();

				lock (Owner.InternalSync)
				{
					if (m_WaitingForLogin)
					{
						m_WaitingForLogin = false;
						Owner.WimProfileHelperM.Complete -= OnLoginComplete;
					}
				}

				Owner.SessionState = null;

				IsStarting = false;
			}

			/// <summary>
			/// Выполняется ли запуск сессии.
			/// </summary>
			public bool IsStarting
			{
				get { return m_IsStarting; }
				protected set { m_IsStarting = value; }
			}
			private bool m_IsStarting;
		}

		/// <summary>
		/// Запрос статусов контактов.
		/// </summary>
		private partial class GetPresenceMethod : WimMethodBase<GetPresenceResponse>
		{

			/// <summary>
			/// Получить статусы контактов.
			/// </summary>
			/// <param name="contacts">Список контактов, например "A%40B.ru,someone%40in.ua"</param>
			/// <param name="tag">Пользовательские данные запроса.</param>
			public void Get(string contacts, object tag)
			{
				// Without a session there is no aimsid, so the call completes at once without a
				// request.
				if (null == Owner.SessionState)
				{
					OnComplete();
					return;
				}

				// The contacts string comes escaped, as in the example, and goes out as it is.
				string u = string.Format(
					"{0}presence/get?f={1}&k={2}&aimsid={3}&t={4}&presenceIcon=1&friendly=1",
					Owner.bun, btz, btx, Owner.SessionState.data.aimsid, contacts
				);

				base.InvokeGet(u, tag);
			}
		}

		/// <summary>
		/// Вход в аккаунт и замена аккаунта.
		/// </summary>
		private class ReplaceAccountMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>Создает объект.</summary>
			public ReplaceAccountMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Carries one sign-in through its asynchronous callbacks: the credentials, the request
			/// and its body, and later the parsed login response.
			/// </summary>
			internal class SignInArgs
			{
				public SignInArgs(string login, string password)
				{
					this.Login = login;
					this.Password = password;
				}

				public string Login;
				public string Password;
				public LoginClientResponse LoginResponse;
				public HttpWebRequest Request;
				public byte[] Data;
				public string Method;
				public string Url;
			}

			/// <summary>
			/// Вход в аккаунт с последующей заменой аккаунта.
			/// </summary>
			/// <param name="login">Имя пользователя.</param>
			/// <param name="password">Пароль.</param>
			public void SignIn(string login, string password)
			{
				BeginSignIn(new SignInArgs(login, password));
			}

			/// <summary>
			/// Событие при ошибке входа.
			/// </summary>
			public event EventHandler LoginFailed
			{
				// Delegate.Combine builds a new delegate, and CompareExchange installs it only if
				// the field still holds the value that was read. Otherwise the loop retries with
				// the newer value, so concurrent subscribers are not lost.
				add
				{
					EventHandler current = this.m_LoginFailed;
					EventHandler previous;
					do
					{
						previous = current;
						EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
						current = Interlocked.CompareExchange(ref this.m_LoginFailed, combined, previous);
					}
					while (current != previous);
				}
				remove
				{
					// Removal uses the same compare-and-retry loop with Delegate.Remove.
					EventHandler current = this.m_LoginFailed;
					EventHandler previous;
					do
					{
						previous = current;
						EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
						current = Interlocked.CompareExchange(ref this.m_LoginFailed, removed, previous);
					}
					while (current != previous);
				}
			}
			private EventHandler m_LoginFailed;

			/// <summary>
			/// Функция, вызывается при ошибке входа.
			/// </summary>
			protected virtual void OnLoginFailed()
			{
				// Copying the field first means a handler removed on another thread after the null
				// check cannot lead to a call on null. Handlers receive the owning WimProfile as
				// sender.
				EventHandler eh = m_LoginFailed;
				if (eh != null)
				{
					eh(Owner, EventArgs.Empty);
				}
			}

			/// <summary>Начало входа.</summary>
			private void BeginSignIn(SignInArgs args)
			{
				// This login goes out on an HttpWebRequest built here, not through InvokePost, and
				// OnSignInResponse reads its reply. Only the final replaceAccount post goes
				// through InvokePost.
				string url = string.Format("https://{0}/auth/clientLogin", Owner.AuthNHost);
				const string format = "devId={0}&f={1}&s={2}&pwd={3}&clientName={4}&clientVersion={5}&tokenType={6}&idType={7}";
				string body = string.Format(format, btx, btz, Uri.EscapeDataString(args.Login), Uri.EscapeDataString(args.Password),
					Uri.EscapeDataString(bty), bua, bub, buc);

				HttpWebRequest request = WebRequest.CreateHttp(url);
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				args.Url = url;
				args.Request = request;
				args.Data = Encoding.UTF8.GetBytes(body);
				args.Method = "POST";

				request.BeginGetRequestStream(OnRequestStreamReady, args);
			}

			// -------------------------------------------------------------------------
			/// <summary>
			/// Продолжение входа.
			/// </summary>
			private void OnRequestStreamReady(IAsyncResult ar)
			{
				// Формируем HTTP запрос
				SignInArgs args = (SignInArgs)ar.AsyncState;
				Stream requestStream;
				try
				{
					// If the request stream cannot be obtained, the sign-in stops and LoginFailed
					// is raised.
					requestStream = args.Request.EndGetRequestStream(ar);
				}
				catch (WebException)
				{
					OnLoginFailed();
					return;
				}
				requestStream.Write(args.Data, 0, args.Data.Length);
				requestStream.Close();
				// Идём дальше
				args.Request.BeginGetResponse(OnSignInResponse, args);
			}

			// -------------------------------------------------------------------------
			/// <summary>
			/// Окончание входа.
			/// </summary>
			private void OnSignInResponse(IAsyncResult ar)
			{
				// Парсим ответ
				SignInArgs args = (SignInArgs)ar.AsyncState;
				// The reply is deserialized as WimGenericResponse<LoginClientResponse>. Any status
				// other than 200 raises LoginFailed and ends the sign-in.
				HttpWebResponse webResponse = (HttpWebResponse)args.Request.EndGetResponse(ar);
				Stream responseStream = webResponse.GetResponseStream();
				WimGenericResponse<LoginClientResponse> loginResponse = (WimGenericResponse<LoginClientResponse>)__карта_хэшей_перечислений.получить_сериализатор(typeof(WimGenericResponse<LoginClientResponse>), new Type[0]).ReadObject(responseStream);
				if (loginResponse.Response.statusCode != 200)
				{
					OnLoginFailed();
					return;
				}

				responseStream.Close();
				webResponse.Close();

				// Заполняем информацию о пользователе
				args.LoginResponse = loginResponse.Response;

				// Вход в аккаунт

				string replaceUrl = "http://www.icq.com/replaceAccount";

				// One local timestamp, not corrected by DateTimeDelta, is used for ts in the
				// signed URL and for both r and ts in the body.
				int number = UnixDateConverter.ToUnixDate(DateTime.Now);
				string hostTime = number.ToString();

				// The inner signed URL uses the profile's current LoginState token and
				// sessionSecret. The outer body below uses the token and secret from the login
				// just made.
				string signedQuery = string.Format("a={0}&k={1}&ts={2}",
					Uri.EscapeDataString(Owner.LoginState.data.token.a),
					btx, hostTime);

				string signedBase = "POST&" + Uri.EscapeDataString(replaceUrl) + "&" + Uri.EscapeDataString(signedQuery);

				string signedSignature = GenerateSignature(Owner.LoginState.data.sessionSecret, signedBase);
				signedQuery += string.Format("&sig_sha256={0}", Uri.EscapeDataString(signedSignature));

				// The whole signed URL, query included, is escaped once more so that it can travel
				// as the value of fromUinSignedUrl.
				string signedUrl = Uri.EscapeDataString(string.Format("{0}?{1}", replaceUrl, signedQuery));

				// The outer signing key is derived from the new login's password and
				// sessionSecret, the same way StartSessionMethod derives its key.
				string sessionKey = GenerateSignature(args.Password, args.LoginResponse.data.sessionSecret);
				const string format = "a={0}&f={1}&fromUinSignedUrl={2}&k={3}&r={4}&ts={5}";

				string body = string.Format(format, Uri.EscapeDataString(args.LoginResponse.data.token.a), btz, signedUrl, btx, hostTime, hostTime);
				const string url = "https://www.icq.com/smsreg/replaceAccount.php";
				string signatureBase = "POST&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(body);
				string signature = GenerateSignature(sessionKey, signatureBase);
				body += string.Format("&sig_sha256={0}", Uri.EscapeDataString(signature));

				// The login name is passed as the tag and is copied onto the response in
				// OnGetResponseComplete.
				InvokePost(url, body, args.Login);
			}

			/// <summary>
			/// Окружение HTTP.
			/// </summary>
			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				request.ContentType = "application/x-www-form-urlencoded";
				base.OnBeforeRequest(request);
			}

			/// <summary>
			/// Обработка ответа сервера.
			/// </summary>
			protected override void OnGetResponseComplete(IAsyncResult ar)
			{
				RequestState state = ar.AsyncState as RequestState;

				bzm = Environment.TickCount;

				bool canceled;
				lock (Owner.InternalSync)
				{
					// A request that can no longer be removed from bup is treated as canceled, for
					// example after SendStartSession has cleared bup.
					canceled = !Owner.bup.Remove(state.Request);
				}

				OnBeforeParse();

				object response = null;

				try
				{
					using (WebResponse webResponse1 = state.Request.EndGetResponse(ar))
					{
						string contentEncoding = webResponse1.Headers[HttpRequestHeader.ContentEncoding];
						// The body is decompressed with GZipInputStream only when Content-Encoding
						// contains gzip, in any letter case.
						bool isGZip = (null != contentEncoding) && (contentEncoding.IndexOf("gzip", StringComparison.InvariantCultureIgnoreCase) >= 0);
						using (Stream st = webResponse1.GetResponseStream())
						{
							Stream rdr;
							if (isGZip)
								rdr = new GZipInputStream(st);
							else
								rdr = st;

							// The whole text is read and re-encoded as UTF-8 into a MemoryStream,
							// which is what the serializer reads.
							string data = new StreamReader(rdr).ReadToEnd();

							rdr = new MemoryStream(Encoding.UTF8.GetBytes(data));

							response = m_Serializer.ReadObject(rdr);
						}
					}
				}
				catch (WebException ex)
				{
					// Any failure leaves response null. Only a RequestCanceled status also marks
					// the request as canceled.
					if (ex.Status == WebExceptionStatus.RequestCanceled)
					{
						canceled = true;
					}
				}
				catch (ThreadAbortException)
				{
					;
				}
				catch (Exception)
				{
					;
				}
				// There are four outcomes. Parsed and canceled goes to OnCanceled and stops.
				// Parsed goes to OnResponseReceived, then OnComplete. Unparsed and canceled sends
				// the same GET or POST again with its tag. Unparsed and not canceled raises
				// LoginFailed, then OnComplete.
				if (null != response)
				{
					// The tag from the request state is copied onto the response, so handlers get
					// back the login name passed to SignIn.
					WimGenericResponse<WimResponseBase> resp = (WimGenericResponse<WimResponseBase>)response;

					resp.Response.Tag = state.Tag;
					if (canceled)
					{
						OnCanceled(resp.Response);
						return;
					}
					OnResponseReceived(resp.Response);
				}
				else
				{
					if (canceled)
					{
						switch (state.Method)
						{
							case "GET":
								InvokeGet(state.Url, state.Tag);
								break;
							case "POST":
								InvokePost(state.Url, state.Data, state.Tag);
								break;
						}
						return;
					}

					OnLoginFailed();
				}

				OnComplete();
			}
		}

		/// <summary>
		/// http://wimsdk.com/wiki/index.php/Buddy_List#Buddy_Attributes
		/// </summary>
		private class SetBuddyAttributeMethod : WimMethodBase<GetBuddyAttributeResponse>
		{
			/// <summary>Создает объект.</summary>
			public SetBuddyAttributeMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Установка атрибутов контакта. Требует aimsid.
			/// </summary>
			/// <param name="buddy">Контакт и атрибуты.</param>
			/// <param name="tag">Пользовательские данные запроса.</param>
			public void SetAttribute(string buddy, object tag)
			{
				// buddy goes into t exactly as given, so the caller must escape it. SessionState
				// must be set before this call, because its aimsid is read directly.
				string u = string.Format("{0}buddylist/setBuddyAttribute?f={1}&t={2}&aimsid={3}",
										 Owner.bun, btz, buddy, Owner.SessionState.data.aimsid);

				InvokeGet(u, tag);
			}

		}

		/// <summary>
		/// Отправить сообщение.
		/// http://wimsdk.com/wiki/index.php/IM#Send_IM
		/// </summary>
		private class SendMessageMethod : WimMethodBase<SendMessageResponse>
		{
			/// <summary>Создает объект.</summary>
			public SendMessageMethod(WimProfile owner)
				: base(owner)
			{
			}


			/// <summary>
			/// Отправить сообщение.
			/// http://wimsdk.com/wiki/index.php/IM#Send_IM
			/// </summary>
			/// <param name="y">Контакт, которому нужно отправить сообщение.</param>
			/// <param name="message">Текст сообщения.</param>
			public void Send(WimContact y, string message)
			{

				// Both Send and SendFile complete at once, without a request, when there is no
				// session.
				if (null == Owner.SessionState)
				{

					OnComplete();
					return;

				}


				string u = string.Format("{0}im/sendIM", Owner.bun);
				const string buf = "f={0}&aimsid={1}&t={2}&message={3}&offlineIM=1";
				// The recipient's AimId and the text are escaped, and offlineIM=1 is sent with
				// every message.
				string p = string.Format(buf, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(y.AimId), Uri.EscapeDataString(message));

				base.InvokePost(u, p, null);
			}




			/// <summary>
			/// Отправить сообщение с файлом
			/// </summary>
			/// <param name="y">Контакт, которому нужно отправить сообщение.</param>
			/// <param name="uploaded">Загруженный файл.</param>
			public void SendFile(WimContact y, TELDERIA.Server.FilesTeldeRia.FileUpload uploaded)
			{
				if (Owner.SessionState == null)
				{
					OnComplete();
					return;
				}

				string u = string.Format("{0}im/sendIM", Owner.bun);
				// The file reference is "id,storage=files.telderia", with the comma and the equals
				// sign escaped in the value of the file parameter.
				string p = string.Format("f=json&aimsid={0}&t={1}&offlineIM=1&file={2}%2Cstorage%3D" + Uri.EscapeDataString("files.telderia"),
										 Owner.SessionState.data.aimsid, Uri.EscapeDataString(y.AimId), uploaded.ULinkID);
				base.InvokePost(u, p, null);
			}

			/// <summary>Окружение HTTP.</summary>
			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				request.ContentType = "application/x-www-form-urlencoded";
				base.OnBeforeRequest(request);
			}
		}

		/// <summary>
		/// Установка состояния соединения.
		/// </summary>
		private class SetConnectionMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>
			/// Действие, вызываемое при окончании обработки запросов.
			/// </summary>
			public Action CompleteAction;

			/// <summary>Счётчик завершённых запросов.</summary>
			private int m_CompletedCount;

			/// <summary>Конструктор.</summary>
			public SetConnectionMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Установить необходимое состояние соединения.
			/// http://wimsdk.com/wiki/index.php/Service#Set_Connection
			/// </summary>
			/// <param name="serviceName">"OnlineMessaging".</param>
			/// <param name="d">Подключиться или отключиться.</param>
			public void SetConnection(string serviceName, bool d)
			{
				// Resetting the counter lets OnComplete tell when both requests of this call have
				// finished.
				m_CompletedCount = 0;

				// Two signed posts, each carrying d as 1 or 0: the connected flag goes to
				// setConnection and autoLogin goes to setAttributes.
				PostServiceRequest(serviceName, "connected", d, Owner.bun + "service/setConnection");
				PostServiceRequest(serviceName, "autoLogin", d, Owner.bun + "service/setAttributes");
			}

			/// <summary>
			/// Отправить подписанный запрос к сервису.
			/// http://wimsdk.com/wiki/index.php/Service#Set_Connection
			/// </summary>
			/// <param name="a">"OnlineMessaging".</param>
			/// <param name="connected">Имя устанавливаемого параметра.</param>
			/// <param name="d">Значение параметра.</param>
			/// <param name="e">URL запроса.</param>
			private void PostServiceRequest(string a, string connected, bool d, string e)
			{
				string authKey = null == Owner.PhoneRegistrationContext ?
					GenerateSignature(Owner.Password, Owner.LoginState.data.sessionSecret) :
					Owner.PhoneRegistrationContext.SessionKey;

				List<string> p = new List<string>();

				p.Add("a=" + Uri.EscapeDataString(Owner.LoginState.data.token.a));
				// The parameter name is the one passed in: connected with d true gives
				// connected=1, and autoLogin with d false gives autoLogin=0.
				p.Add(string.Format("{0}={1}", connected, (d ? 1 : 0)));
				p.Add("f=json");
				p.Add("k=" + btx);
				// serviceName is sent as given, without escaping.
				p.Add("serviceName=" + a); //OnlineMessaging
				p.Add("ts=" + (UnixDateConverter.ToUnixDate(DateTime.Now) - Owner.DateTimeDelta));

				// Для корректного подсчета signature сотрировка в алфавитном порядке обязательна!
				p.Sort();

				// With connected set to true, the sorted text reads
				// a=...&connected=1&f=json&k=...&serviceName=OnlineMessaging&ts=..., and the
				// signature covers POST, the escaped URL and this text, escaped.
				string t = string.Join("&", p);

				string signature = GenerateSignature(authKey, "POST&" + Uri.EscapeDataString(e) + "&" + Uri.EscapeDataString(t));
				t += "&sig_sha256=" + Uri.EscapeDataString(signature);

				// The parameter name is passed as the tag, so each reply carries the name of the
				// parameter it set.
				InvokePost(e, t, connected);
			}

			/// <summary>Окружение HTTP.</summary>
			protected override void OnBeforeRequest(HttpWebRequest request)
			{
				request.ContentType = "application/x-www-form-urlencoded";
				base.OnBeforeRequest(request);
			}

			/// <summary>Вызывает действие после завершения обоих запросов.</summary>
			protected override void OnComplete()
			{
				// CompleteAction runs only when the second completion brings the count to exactly
				// 2. The base completion runs every time.
				++m_CompletedCount;
				if (2 == m_CompletedCount)
				{
					if (null != CompleteAction)
						CompleteAction();
				}


				base.OnComplete();
			}
		}

		/// <summary>
		/// Переименование группы.
		/// http://wimsdk.com/wiki/index.php/Human_Contact#Moving_Between_Groups
		/// </summary>
		private class RenameGroupMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>Создает объект.</summary>
			public RenameGroupMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Переименовать группу.
			/// </summary>
			/// <param name="a">Текущее имя группы.</param>
			/// <param name="d">Новое имя группы.</param>
			public void Rename(string a, string d)
			{
				if (null == Owner.SessionState)
				{
					OnComplete();
					return;
				}

				// The old and new group names are escaped. Without a session the call completes at
				// once, with no request.
				string u = string.Format(
					"{0}buddylist/renameGroup?f={1}&aimsid={2}&oldGroup={3}&newGroup={4}",
					Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(a), Uri.EscapeDataString(d));

				InvokeGet(u, null);
			}
		}

		/// <summary>
		/// Разрешить пользователю видеть статус.
		/// http://wimsdk.com/wiki/index.php/Buddy_List#Authorizing_a_User
		/// </summary>
		private class AuthorizeUserMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>Создает объект.</summary>
			public AuthorizeUserMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Разрешить пользователю видеть статус.
			/// </summary>
			/// <param name="aimId">AimId.</param>
			/// <param name="d">Разрешить или нет.</param>
			public void Authorize(string aimId, bool d)
			{
				if (null == Owner.SessionState)
				{
					OnComplete();
					return;
				}

				// authorized is sent as 1 to allow and 0 to deny.
				string u = string.Format(
					"{0}buddylist/authorizeUser?f={1}&aimsid={2}&t={3}&authorized={4}",
					Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(aimId), (d ? 1 : 0));

				InvokeGet(u, null);
			}
		}

		/// <summary>
		/// Создание новой группы.
		/// http://wimsdk.com/wiki/index.php/Human_Contact#Create_a_Group
		/// </summary>
		private class AddGroupMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>Создает объект.</summary>
			public AddGroupMethod(WimProfile owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Создание новой группы.
			/// </summary>
			/// <param name="group">Имя группы.</param>
			public void AddGroup(string group)
			{
				if (null == Owner.SessionState)
				{
					OnComplete();
					return;
				}

				// The group name is escaped. Without a session the call completes before this URL
				// is built.
				string u = string.Format(
					"{0}buddylist/addGroup?f={1}&aimsid={2}&group={3}",
					Owner.bun, btz, Owner.SessionState.data.aimsid, Uri.EscapeDataString(group));

				InvokeGet(u, null);
			}
		}

		private partial class EventsMethod : WimMethodBase<WimResponseBase>
		{
			/// <summary>Создает объект.</summary>
			public EventsMethod(WimProfile owner)
				: base(owner)
			{
			}
		}

		#endregion
	}
}
