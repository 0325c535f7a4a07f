/*
 * Runs phone-number registration as a chain of asynchronous form POSTs, each sent through
 * RegistrationRequest and parsed from a JSON response container. RegisterPhone normalizes the
 * number, and its callback requests SMS validation; the result is then raised through
 * SmsRequested. The caller must then pass the same PhoneRegistrationState to ConfirmSms, which
 * logs in and raises LoginCompleted with the token and session fields. That one state object
 * travels through every step via each request's State property. All outcomes reach callers through
 * static events with a null sender, raised on the asynchronous callback threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Net;
using TELDERIA;
using TELDERIA.Server.Wim;
using System.Globalization;

class PhoneRegistrationController
{
    const string ResponseFormat = "json";
    const string SmsFormatType = "human";
    #region интерфейсная часть
    #region 1) регистрация
    #region 1.1) Отправка и проверка номера телефона для регистрации

    public static event EventHandler<DataEventArgs<PhoneRegistrationState>> SmsRequested;
    /// <summary>
    /// Copies the delegate to a local before the null check, so an unsubscribe on another thread
    /// between check and call cannot leave a null handler.
    /// </summary>
    protected static void OnSmsRequested(PhoneRegistrationState state)
    {
        EventHandler<DataEventArgs<PhoneRegistrationState>> handler = SmsRequested;
        if (handler != null) handler(null, new DataEventArgs<PhoneRegistrationState>(state));
    }
    public static void RegisterPhone(string countryCode, string phoneNumber)
    {
        // R is the whole number of seconds elapsed since a fixed reference moment, as a string; it
        // is reused unchanged in every later request for this state.
        PhoneRegistrationState state = new PhoneRegistrationState() { CountryCode = countryCode, PhoneNumber = phoneNumber, R = ((int)(DateTime.Now - new DateTime(2011, 12, 7)).TotalSeconds).ToString() };
        NormalizePhoneNumber(state);
    }

    #endregion
    #region 1.2) Отправка и проверка Sms

    public static event EventHandler<DataEventArgs<PhoneRegistrationState>> LoginCompleted;
    protected static void OnLoginCompleted(PhoneRegistrationState state)
    {
        EventHandler<DataEventArgs<PhoneRegistrationState>> handler = LoginCompleted;
        if (handler != null) handler(null, new DataEventArgs<PhoneRegistrationState>(state));
    }
    /// <summary>
    /// The state must already hold MSISDN and ValidationTransId from OnPhoneValidationRequested,
    /// because LoginWithPhoneNumber sends both.
    /// </summary>
    public static void ConfirmSms(PhoneRegistrationState state, string smsCode)
    {
        state.SmsCode = smsCode;
        LoginWithPhoneNumber(state);
    }

    #endregion
    #region 1.3) Нормализация номера телефона регистрации
    /// <summary>
    /// Lets the untyped completion handlers recover the shared state by casting the event sender,
    /// whatever TData the request was built with.
    /// </summary>
    interface IRegistrationRequest
    {
        PhoneRegistrationState State { get; }
    }
    class RegistrationRequest<TData> : IRegistrationRequest where TData : class, new()
    {
        public RegistrationRequest(string url, Dictionary<string, string> parameters, PhoneRegistrationState state)
        {
            this.parameters = parameters;
            this.url = url;
            State = state;
        }
        public PhoneRegistrationState State { get; private set; }
        /// <summary>
        /// Being static in a generic class, one serializer exists per closed TData type. TData is
        /// passed as a known type so the data member of the container can be read as it.
        /// </summary>
        static readonly DataContractJsonSerializer Serializer = new DataContractJsonSerializer(typeof(ResponseContainer<TData>), new[] { typeof(TData) });
        public event EventHandler<DataEventArgs<TData>> Completed;
        void OnCompleted(TData data)
        {
            EventHandler<DataEventArgs<TData>> handler = Completed;
            if (handler != null) handler(this, new DataEventArgs<TData>(data));
        }

        /// <summary>
        /// Each call builds a fresh HttpWebRequest, so calling Send again repeats the whole POST
        /// with the same parameters.
        /// </summary>
        public void Send()
        {
            var request = (System.Net.HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.BeginGetRequestStream(requestResult =>
            {
                var pendingRequest = (System.Net.HttpWebRequest)requestResult.AsyncState;
                System.IO.Stream requestStream;
                try
                {
                    requestStream = pendingRequest.EndGetRequestStream(requestResult);
                }
                catch (WebException exception)
                {
                    PhoneRegistrationController.OnFailed(exception.Message);
                    return;
                }
                using (requestStream)
                {
                    // Each value is URI-escaped, keys are not, and the "key=value" strings are
                    // sorted before joining. For example, {phoneNumber=5, countryCode=1} becomes
                    // "countryCode=1&phoneNumber=5".
                    var body = string.Join("&", parameters.Select(pair => string.Format("{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value))).OrderBy(pair => pair).ToArray());
                    var bytes = Encoding.UTF8.GetBytes(body);
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                pendingRequest.BeginGetResponse(responseResult =>
                {
                    var answeredRequest = (System.Net.WebRequest)responseResult.AsyncState;
                    WebResponse response = null;
                    try
                    {
                        response = answeredRequest.EndGetResponse(responseResult);
                    }
                    catch (WebException exception)
                    {
                        // A canceled request is retried by sending it again from scratch. Any
                        // other WebException falls through with response still null and is
                        // reported below as a failure with an empty message.
                        if (exception.Status == WebExceptionStatus.RequestCanceled)
                        {
                            Send();
                            return;
                        }
                    }
                    if (response == null)
                    {
                        PhoneRegistrationController.OnFailed("");
                        return;
                    }
                    using (var responseStream = response.GetResponseStream())
                    {
                        // Completed subscribers run inside this try, so an exception thrown by a
                        // later step is also reported through Failed with its message.
                        var container = (ResponseContainer<TData>)null;
                        try
                        {
                            var stream = responseStream;
                            container = (ResponseContainer<TData>)Serializer.ReadObject(stream);
                            if (container.response.statusCode != 200U)
                            {
                                // A server CODE_MISMATCH detail raises RestartRequired instead of
                                // Failed. Any other non-200 status is reported with the server's
                                // statusText.
                                if (container.response.statusDetailCode == "CODE_MISMATCH")
                                    PhoneRegistrationController.OnRestartRequired();
                                else
                                    PhoneRegistrationController.OnFailed(container.response.statusText);
                            }
                            else
                            {
                                OnCompleted(container.response.data);
                            }
                        }
                        catch (Exception ex)
                        {
                            PhoneRegistrationController.OnFailed(ex.Message);
                        }
                    }
                }, pendingRequest);
            }, request);
        }
        private readonly Dictionary<string, string> parameters;
        private readonly string url;
    }
    static void NormalizePhoneNumber(PhoneRegistrationState state)
    {
        // These are the first parameters of the chain. The same state object is handed to the
        // request so that OnPhoneNormalized can continue with it.
        var parameters = new Dictionary<string, string>() { { "countryCode", state.CountryCode }, { "k", WimProfile.btx }, { "phoneNumber", state.PhoneNumber }, { "r", state.R } };
        var request = new RegistrationRequest<NormalizedPhoneData>("https://registration.example/smsreg/normalizePhoneNumber.php", parameters, state);
        request.Completed += OnPhoneNormalized;
        request.Send();
    }
    static void OnPhoneNormalized(object sender, DataEventArgs<NormalizedPhoneData> args)
    {
        var state = ((IRegistrationRequest)sender).State;
        // The normalized msisdn replaces the raw country code and number for all later requests.
        state.MSISDN = args.Data.msisdn;
        // This sends the literal "human" rather than the SmsFormatType constant. The locale is the
        // current UI culture name in lower case.
        var parameters = new Dictionary<string, string>() { { "k", WimProfile.btx }, { "locale", CultureInfo.CurrentUICulture.Name.ToLower() }, { "msisdn", state.MSISDN }, { "smsFormatType", "human" }, { "r", state.R.ToString() } };
        var request = new RegistrationRequest<PhoneValidationData>("https://registration.example/smsreg/requestPhoneValidation.php", parameters, state);
        request.Completed += OnPhoneValidationRequested;
        request.Send();
    }
    static void OnPhoneValidationRequested(object sender, DataEventArgs<PhoneValidationData> args)
    {
        var state = ((IRegistrationRequest)sender).State;
        // The msisdn is taken again from the validation response, and trans_id is stored; both are
        // required by the login request.
        state.MSISDN = args.Data.msisdn;
        state.ValidationTransId = args.Data.trans_id;
        OnSmsRequested(state);
    }
    static void LoginWithPhoneNumber(PhoneRegistrationState state)
    {
        // create_account is always "1", and f is set from ResponseFormat.
        var parameters = new Dictionary<string, string>() { { "msisdn", state.MSISDN }, { "trans_id", state.ValidationTransId }, { "k", WimProfile.btx }, { "sms_code", state.SmsCode }, { "f", ResponseFormat }, { "r", state.R.ToString() }, { "create_account", "1" } };
        var request = new RegistrationRequest<LoginWithPhoneNumberData>("https://registration.example/smsreg/loginWithPhoneNumber.php", parameters, state);
        request.Completed += OnLoggedIn;
        request.Send();
    }
    static void OnLoggedIn(object sender, DataEventArgs<LoginWithPhoneNumberData> args)
    {
        var state = ((IRegistrationRequest)sender).State;
        // Copies every token and session field into the shared state before LoginCompleted fires,
        // so subscribers see a complete state.
        state.expiresIn = args.Data.token.expiresIn;
        state.a = args.Data.token.a;
        state.SessionKey = args.Data.sessionKey;
        state.LoginId = args.Data.loginId;
        state.AutoCreated = args.Data.autoCreated;
        state.HostTime = args.Data.hostTime;
        OnLoginCompleted(state);
    }
    public static void ReplaceAccount(WimProfile oldProfile, WimProfile newProfile)
    {
        // Both profiles must hold fkp data, and the new profile's session secret is sent as
        // sig_sha256. The old profile's token and secret go through WimProfile.bxj twice to form
        // fromUinSignedUrl.
        var parameters = new Dictionary<string, string>() { { "k", WimProfile.btx }, { "a", newProfile.fkp.token.a }, { "ts", newProfile.fkp.hostTime.ToString() }, { "sig_sha256", newProfile.fkp.sessionSecret }, { "fromUin", oldProfile.Login }, { "fromUinSignedUrl", WimProfile.bxj("http://registration.example/replaceAccount", WimProfile.bxj(oldProfile.fkp.token.a, oldProfile.fkp.sessionSecret)) } };
        // No registration state is attached, so State is null for this request.
        var request = new RegistrationRequest<LoginWithPhoneNumberData>("https://registration.example/smsreg/replaceAccount.php", parameters, null);
        request.Completed += OnAccountReplaced;
        request.Send();
    }
    /// <summary>
    /// On success nothing further happens or is raised; failures and restarts still reach callers
    /// through Failed and RestartRequired.
    /// </summary>
    static void OnAccountReplaced(object sender, DataEventArgs<LoginWithPhoneNumberData> args)
    {
    }

    #endregion
    #region 1.4) Событие Необходимо повторить регистрацию


    public static event EventHandler RestartRequired;
    /// <summary>
    /// Raised when the server reports CODE_MISMATCH; subscribers are expected to begin again from
    /// RegisterPhone.
    /// </summary>
    static void OnRestartRequired()
    {
        EventHandler handler = RestartRequired;
        if (handler != null) handler(null, EventArgs.Empty);
    }
    #endregion
    #region 1.5) Событие Ошибка


    public static event EventHandler<DataEventArgs<string>> Failed;

    /// <summary>
    /// The message may be empty when no response was received, or otherwise a WebException message,
    /// server statusText, or parse exception message.
    /// </summary>
    static void OnFailed(string message)
    {
        EventHandler<DataEventArgs<string>> handler = Failed;
        if (handler != null) handler(null, new DataEventArgs<string>(message));
    }
    #endregion
    #endregion
    #endregion
}
