/*
 * Lets the user finish a registration step with a texted code, or have the code sent again. Both
 * taps cast the shared static Profile to TorvonoProfile and call SendRegistration, one with
 * "register" and one with "sms", each with a callback that gets a refusal text or null. Done first
 * trims the typed code into the profile's RegistrationForm, then hands the refusal result, the
 * page and the profile to AgentRegStep3bPage.Registered. Send again only shows a message box when
 * the server refuses.
 */
namespace MobileAgent.UI
{
    using Microsoft.Phone.Controls;
    using MobileAgent;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    
    /// <summary>
    /// Page for entering the code from a registration SMS: Done sends the form with it, send again has
    /// another code texted.
    /// </summary>
    public class AgentRegStep3aPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared by every instance of the page and read on each tap, so it must hold a
        /// TorvonoProfile beforehand; any other profile type makes the cast throw.
        /// </summary>
        public static TELDERIA.Server.ProfileBase Profile;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal System.Windows.Controls.TextBlock textBlock1;
        
        internal System.Windows.Controls.TextBox textBox1;
        
        internal System.Windows.Controls.Button Done;
        
        internal System.Windows.Controls.TextBlock textNextBtn;
        
        internal System.Windows.Controls.Button Back;
        
        internal System.Windows.Controls.TextBlock textCancelBtn;
        
        private bool contentLoaded;
        
        public AgentRegStep3aPage()
        {
            this.InitializeComponent();
        }
        
        private void Done_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var profile = (TELDERIA.Server.Torvono.TorvonoProfile)Profile;
            // Stored before sending so the "register" request carries the code; surrounding spaces
            // from the keyboard are dropped.
            profile.RegistrationForm["code"] = this.textBox1.Text.Trim();
            profile.SendRegistration("register", refused => TELDERIA.UI.AgentRegStep3bPage.Registered(this, profile, refused));
        }
        
        private void SendAgain_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ((TELDERIA.Server.Torvono.TorvonoProfile)Profile).SendRegistration("sms", refused =>
            {
                // A null refusal means the resend went through, so nothing is shown.
                if (refused != null)
                    MessageBox.Show(refused);
            });
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Core;component/UI/AgentUI/AgentRegStep3aPage.xaml", System.UriKind.Relative));

            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.textBlock1 = ((System.Windows.Controls.TextBlock)(this.FindName("textBlock1")));
            this.textBox1 = ((System.Windows.Controls.TextBox)(this.FindName("textBox1")));
            this.Done = ((System.Windows.Controls.Button)(this.FindName("Done")));
            this.textNextBtn = ((System.Windows.Controls.TextBlock)(this.FindName("textNextBtn")));
            this.Back = ((System.Windows.Controls.Button)(this.FindName("Back")));
            this.textCancelBtn = ((System.Windows.Controls.TextBlock)(this.FindName("textCancelBtn")));
        }
    }
}
