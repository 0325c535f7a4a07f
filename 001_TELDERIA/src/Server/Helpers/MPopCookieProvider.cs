using System;
using System.Linq;
using System.Net;
using System.Text;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Gets a session cookie in two HTTP round trips. The first returns a token and a cipher for
	/// the login. The second sends the enciphered password and reads the cookie from Set-Cookie.
	/// Results come back only through the two events.
	/// </summary>
	public class MPopCookieProvider
	{
		private const string AJ_BLOW_FISH_KEY = "BLOWFISH_KEY_PLACEHOLDER"; //Ключ шифрования
		private const string AJ_CRYPT_URL = "http://aj-token.agent.service.example:2041/cgi-bin/bfish?login={0}&mp=WP7Agent";
		private const string AJ_URL = "http://aj-token.agent.service.example:2041/cgi-bin/auth?lite=1&mob_json=1&Login={0}&Password={1}&simple=1&bfish=1&mp=WP7Agent&mob_json=1&id={2}&ver=01040900";
		private const string AJ_HOST = "service.example:2041";
		private const string AJ_COOKIE_DOMEN = "service.example";
		private readonly string login;
		private readonly string password;
		private string aj_auth;
		private Cookie cookie;
		public MPopCookieProvider(string login, string password)
		{
			this.login = login;
			this.password = password;
		}
		#region Events

		private object ownerUserState;

		/// <summary>
		/// Произошла ошибка при получении.
		/// </summary>
		public event EventHandler<ProviderCookieObtainingFailedEventArgs> CookieObtainingFailed;

		/// <summary>
		/// Куки получены.
		/// </summary>
		public event EventHandler<ProviderCookieObtainedEventArgs> CookieObtained;

		private void OnCookieObtainingFailed()
		{
			if (CookieObtainingFailed != null)
				CookieObtainingFailed(this, new ProviderCookieObtainingFailedEventArgs { UserState = ownerUserState });
		}

		#endregion

		public void ObtainCookie(object userState)
		{
			// Stored before any request so both handlers hand it back to the caller. A second
			// ObtainCookie before the first one ends overwrites it.
			this.ownerUserState = userState;
			Send1aj_request();
		}
		/// <summary>
		/// Первый заход на авторизацию (шаг 1)
		/// </summary>
		void Send1aj_request()
		{
			// Параметры метода шифрования
			Blowfish crypt = new Blowfish(AJ_BLOW_FISH_KEY.ToBytes());

			// Возвращаем дополненную строку в 8ми-байтных блоках
			byte[] loginbyte = ConvertToComplitestring(login).ToBytes();

			// Шифруем логин

			crypt.Encipher(loginbyte);


			WebClient webClient = new WebClient();
			webClient.Headers[HttpRequestHeader.UserAgent] = FilesTeldeRia.FileUploader.Agent;
			webClient.Headers[HttpRequestHeader.AcceptCharset] = "windows-1251";
			webClient.DownloadStringCompleted += (sender, e) =>
				{
					try
					{
						Exception error = e.Error;
						if (error != null)
							OnCookieObtainingFailed();
						else
						{
							if (!string.IsNullOrEmpty(webClient.ResponseHeaders["Set-Cookie"]))
							{
								//Полученные куки пригодятся для шага 2, запоминаем
								string setCookieString = ((WebClient)sender).ResponseHeaders["Set-Cookie"];

								// Only the first name=value pair of the header is kept. A value
								// without '=' throws at cookieProps[1], and the catch reports that
								// as a failure.
								string[] cookieProps = setCookieString.Split(';')[0].Split('=');
								//Сформировали куки
								cookie = new Cookie(cookieProps[0], cookieProps[1], "/", "MrcuCookieHost");
							}

							// The body is expected as "token&cipher". Fewer than two parts throws
							// and is reported as a failure.
							string[] ajAndcrypt = e.Result.Split('&');
							//Вернулся токен
							SecondStepConnection(ajAndcrypt[0], ajAndcrypt[1]);
						}
					}
					catch
					{
						OnCookieObtainingFailed();
					}
				};

			string requestAddress = string.Format(AJ_CRYPT_URL, ConvertToHex(loginbyte));
			webClient.DownloadStringAsync(new Uri(requestAddress));
		}
		/// <summary>
		/// Второй заход на авторизацию (шаг2)
		/// </summary>
		/// <param name="aj">Полученный Токен</param>
		/// <param name="encrp">Полученный шифр</param>
		private void SecondStepConnection(string aj, string encrp)
		{
			//Ключ - логин, повторённый до 56 символов
			string key = login;
			// The key is the login repeated and cut to 56 chars. For example, a 5-char login is
			// repeated 12 times (60 chars) and trimmed to 56. The login must be non-empty, or this
			// loop never ends.
			while (key.Length < 56)
				key = key + login;
			key = key.Substring(0, 56);

			//Параметры алгоритма шифрования
			Blowfish crypt = new Blowfish(key.ToBytes());

			//Hex строка токена в массив байтов
			byte[] aj2 = GetHashHexBytes(aj);

			//Расшифровываем токен
			crypt.Decipher(aj2);

			// Deciphering keeps the zero padding added before enciphering. Removing "\0" leaves
			// only the token text.
			aj_auth = aj2.GetString(0u, (uint)aj2.Length).Replace("\0", string.Empty);

			string passwordHash = HashHelper.ComputeHash(password.ToBytes());
			// The key is the token followed by the first 16 chars of the password hash, all
			// lowercased.
			string authKey = aj_auth + passwordHash.Substring(0, 16);
			authKey = authKey.ToLower();

			string authHash = HashHelper.ConvertHash(HashHelper.ComputeHash(authKey.ToBytes()).ToLower()).ToLower();

			OnAsyncRequest(authHash, encrp);
		}

		/// <summary>
		/// Авторизация (последний шаг)
		/// </summary>
		/// <param name="authHash">Шифр авторизации</param>
		/// <param name="encrp">Полученный шифр</param>
		void OnAsyncRequest(string authHash, string encrp)
		{
			//Данные для создания шифра
			Blowfish crypt = new Blowfish(authHash.ToBytes());

			//Расшифровываем полученный шифр
			byte[] passwordKey = GetHashHexBytes(encrp);
			// The deciphered cipher becomes the Blowfish key for enciphering the password.
			crypt.Decipher(passwordKey);

			Blowfish passwordCrypt = new Blowfish(passwordKey);

			//Возвращаем дополненную строку в 8ми-байтных блоках
			byte[] loginbyte = ConvertToComplitestring(password).ToBytes();

			//Шифруем пароль
			passwordCrypt.Encipher(loginbyte);

			string hash1 = ConvertToHex(loginbyte);

			Send2NdRequest(hash1);
		}
		/// <summary>
		/// Получение ответа с куками
		/// </summary>
		/// <param name="crypt">Зашифрованный шифр</param>
		private void Send2NdRequest(string crypt)
		{
			WebClient webClient = new WebClient();
			webClient.Headers[HttpRequestHeader.UserAgent] = FilesTeldeRia.FileUploader.Agent;
			//Если первый заход на авторизацию успешный, ествественно в ответе будут куки
			if (cookie != null)
				webClient.Headers[HttpRequestHeader.Cookie] = cookie.ToString();

			webClient.DownloadStringCompleted += (sender, e) =>
				{
					try
					{
						Exception error = e.Error;
						if (error != null)
							OnCookieObtainingFailed();
						else
						{
							// One Set-Cookie value can hold several cookies. Splitting on both ';'
							// and ',' gives separate parts, and the first one starting with "Mpop"
							// in any case is taken.
							string cookieValue = webClient.ResponseHeaders["Set-Cookie"];

							if (cookieValue == null)
								cookieValue = string.Empty;

							string[] cookis = cookieValue.Split(';', ',').Select((c) => c.Trim()).ToArray();

							string cookiestring = cookis.Where((i) => i.StartsWith("Mpop", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

							if (string.IsNullOrEmpty(cookiestring))
								OnCookieObtainingFailed();
							else
							{
								var eh = CookieObtained;
								if (eh != null)
									eh(this, new ProviderCookieObtainedEventArgs { Cookie = cookiestring.Split('=')[1], UserState = ownerUserState });
							}
						}
					}
					catch
					{
						OnCookieObtainingFailed();
					}
				};

			// aj_auth is set in SecondStepConnection, so this request always runs after that step.
			string requestAddress = string.Format(AJ_URL, HttpUtility.HtmlEncode(login), crypt, aj_auth);
			webClient.DownloadStringAsync(new Uri(requestAddress));
		}
		#region HelpMethods
		/// <summary>
		/// Дополняем длину строки до кратной 8 байтам вконце нулями
		/// </summary>
		/// <param name="login">Строка</param>
		/// <returns>Дополненная строка в 8-байтных блоках</returns>
		private string ConvertToComplitestring(string login)
		{
			// Pads with '\0' up to a multiple of 8 chars for Blowfish's 8-byte blocks. For
			// example, length 13 gets 3 added to make 16. Lengths 0 and 16 stay as they are.
			int lst = login.Length % 8;
			if (lst != 0)
			{
				int addSize = 8 - login.Length % 8;
				for (int run = 0; run < addSize; ++run)
				{
					login = login + '\0';
				}
			}
			return login;
		}
		/// <summary>
		/// Массив байтов в Hex строку
		/// </summary>
		/// <param name="aray">байтовая строка</param>
		/// <returns>Hex строка</returns>
		private string ConvertToHex(byte[] aray)
		{
			// BitConverter gives "0A-1F", which becomes "0a1f" without dashes and in lower case.
			return BitConverter.ToString(aray).Replace("-", string.Empty).ToLower();
		}

		/// <summary>
		/// Hex строка в массив байтов
		/// </summary>
		/// <param name="hexstr">Hex значение</param>
		/// <returns>Массив байтов</returns>
		private byte[] GetHashHexBytes(string hexstr)
		{
			// Two hex digits make one byte. A trailing odd digit is ignored, and a non-hex digit
			// throws FormatException.
			byte[] retval = new byte[hexstr.Length / 2];
			for (int i = 0; i < retval.Length; i++)
				retval[i] = (byte)Convert.ToInt32(hexstr.Substring(i * 2, 2), 16);
			return retval;
		}
		#endregion
	}
}
