// TorvonoProfile members of the registration pages (AgentRegStep1Page to AgentRegStep3a/3bPage): the form they fill
// is posted to the portal's signup service, the address that the sign-in page's register link opened. Its answer is
// the text "OK" or what is wrong with the form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        const string SignupUrl = "http://m.portal.example/cgi-bin/signup";

        Dictionary<string, string> m_RegistrationForm;

        /// <summary>
        /// The registration form by field: login, domain, first_name, last_name, sex, birthday (step 1), password and
        /// phone (step 2), then code (3a: the code texted to the phone) or question and answer (3b).
        /// </summary>
        internal Dictionary<string, string> RegistrationForm
        {
            get { return m_RegistrationForm ?? (m_RegistrationForm = new Dictionary<string, string>()); }
        }

        /// <summary>
        /// Posts the form with the action: "sms" has a code texted to the phone, "register" makes the account, whose
        /// login and password the profile then has. done gets, on the UI thread, null when the service agreed, else its answer.
        /// </summary>
        internal void SendRegistration(string action, Action<string> done)
        {
            string body = "action=" + action + string.Concat(RegistrationForm.Select(f => "&" + f.Key + "=" + Uri.EscapeDataString(f.Value ?? "")));
            HttpWebRequest request = WebRequest.CreateHttp(SignupUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            Action<string> answer = text =>
            {
                if (text == "OK" && action == "register")
                {
                    Login = RegistrationForm["login"] + "@" + RegistrationForm["domain"];
                    Password = RegistrationForm["password"];
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => done(text == "OK" ? null : text));
            };
            request.BeginGetRequestStream(sent =>
            {
                try
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    using (Stream stream = request.EndGetRequestStream(sent))
                        stream.Write(bytes, 0, bytes.Length);
                    request.BeginGetResponse(got =>
                    {
                        try
                        {
                            using (WebResponse response = request.EndGetResponse(got))
                                answer(new StreamReader(response.GetResponseStream()).ReadToEnd());
                        }
                        catch (WebException e)
                        {
                            answer(e.Message);
                        }
                    }, null);
                }
                catch (WebException e)
                {
                    answer(e.Message);
                }
            }, null);
        }
    }
}
