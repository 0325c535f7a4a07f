/*
 * Collects the password and phone number for account registration and stores them in the shared
 * profile's registration form. The Next tap asks the server, through SendRegistration with "sms",
 * to text a code. A null refusal moves on to registration step 2, and any other refusal is shown
 * in a message box while the page stays. The secret-question tap leaves out the phone and goes to
 * step 3. Profile has to be assigned before either tap, because both handlers cast it to
 * TorvonoProfile.
 */
#pragma warning disable 1591

namespace TELDERIA.UI {
    
    
    /// <summary>
    /// AgentRegStep2Page
    /// </summary>
    public class AgentRegStep2Page : global::Microsoft.Phone.Controls.PhoneApplicationPage {
        
        /// <summary>
        /// Static, so all instances of this page share one value; this page reads it but never sets
        /// it.
        /// </summary>
        public static TELDERIA.Server.ProfileBase Profile;

        internal global::System.Windows.Controls.Grid LayoutRoot;
        
        internal global::System.Windows.Controls.StackPanel TitlePanel;
        
        internal global::System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal global::System.Windows.Controls.TextBlock PageTitle;
        
        internal global::System.Windows.Controls.Grid ContentPanel;
        
        internal global::System.Windows.Controls.TextBlock textBlockPass;
        
        internal global::System.Windows.Controls.TextBox passwordBox;
        
        internal global::System.Windows.Controls.TextBlock textBlock1;
        
        internal global::System.Windows.Controls.TextBox textBox1;

        internal global::System.Windows.Controls.Button Next;
        
        internal global::System.Windows.Controls.TextBlock textNextBtn;

        internal global::System.Windows.Controls.Button Back;
        
        internal global::System.Windows.Controls.TextBlock textCancelBtn;

        private bool _contentLoaded;

        public AgentRegStep2Page()
        {
            InitializeComponent();
        }

        private void Next_Tap(object sender, global::System.Windows.Input.GestureEventArgs e)
        {
            var profile = (TELDERIA.Server.Torvono.TorvonoProfile)Profile;
            profile.RegistrationForm["password"] = passwordBox.Text;
            // The phone is trimmed, but the password is stored exactly as typed, spaces included.
            profile.RegistrationForm["phone"] = textBox1.Text.Trim();
            // The code is texted to the phone before its page opens. Passes the same profile on with step 2, while
            // the secret-question tap uses step 3, so the step number alone picks the next page.
            profile.SendRegistration("sms", refused =>
            {
                if (refused != null)
                    global::System.Windows.MessageBox.Show(refused);
                else
                    Helper.Navigate.RegisterNewAccount(this, Profile, 2);
            });
        }

        private void SecretQuestion_Tap(object sender, global::System.Windows.Input.GestureEventArgs e)
        {
            var form = ((TELDERIA.Server.Torvono.TorvonoProfile)Profile).RegistrationForm;
            form["password"] = passwordBox.Text;
            // Drops any phone left in the form by an earlier Next tap, so the step-3 path carries
            // none.
            form.Remove("phone");
            Helper.Navigate.RegisterNewAccount(this, Profile, 3);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/Core;component/UI/AgentUI/AgentRegStep2Page.xaml", global::System.UriKind.Relative));
            this.LayoutRoot = ((global::System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((global::System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((global::System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((global::System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.textBlockPass = ((global::System.Windows.Controls.TextBlock)(this.FindName("textBlockPass")));
            this.passwordBox = ((global::System.Windows.Controls.TextBox)(this.FindName("passwordBox")));
            this.textBlock1 = ((global::System.Windows.Controls.TextBlock)(this.FindName("textBlock1")));
            this.textBox1 = ((global::System.Windows.Controls.TextBox)(this.FindName("textBox1")));
            this.Next = ((global::System.Windows.Controls.Button)(this.FindName("Next")));
            this.textNextBtn = ((global::System.Windows.Controls.TextBlock)(this.FindName("textNextBtn")));
            this.Back = ((global::System.Windows.Controls.Button)(this.FindName("Back")));
            this.textCancelBtn = ((global::System.Windows.Controls.TextBlock)(this.FindName("textCancelBtn")));
        }
    }
}

#pragma warning restore 1591
