/*
 * Last registration step: the user picks a secret question from a list, or types their own, and
 * gives an answer. A list item whose Tag is "1" stands for a custom question, so choosing it shows
 * and focuses a text box, and any other item hides that box. Done writes the question and answer
 * into the shared profile's form, removes "code", and sends a "register" request. Registered
 * handles the outcome: a refusal is shown, and otherwise the sign-in page opens.
 */
#pragma warning disable 1591

namespace TELDERIA.UI {
    
    
    /// <summary>
    /// AgentRegStep3bPage
    /// </summary>
    public class AgentRegStep3bPage : global::Microsoft.Phone.Controls.PhoneApplicationPage {
        
        public static TELDERIA.Server.ProfileBase Profile;

        internal global::System.Windows.Controls.Grid LayoutRoot;
        
        internal global::System.Windows.Controls.StackPanel TitlePanel;
        
        internal global::System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal global::System.Windows.Controls.TextBlock PageTitle;
        
        internal global::System.Windows.Controls.Grid ContentPanel;
        
        internal global::System.Windows.Controls.TextBlock textDescription;

        internal global::System.Windows.Controls.TextBlock textQuestion;
        
        internal global::Microsoft.Phone.Controls.ListPicker Questions;
        
        internal global::System.Windows.Controls.TextBox textBoxQuestion;
        
        internal global::System.Windows.Controls.TextBlock textBlockAnswer;
        
        internal global::System.Windows.Controls.TextBox textBoxAnswer;

        internal global::System.Windows.Controls.Button Done;
        
        internal global::System.Windows.Controls.TextBlock textNextBtn;

        internal global::System.Windows.Controls.Button Back;
        
        internal global::System.Windows.Controls.TextBlock textCancelBtn;

        private bool _contentLoaded;

        public AgentRegStep3bPage()
        {
            InitializeComponent();
        }

        private void ListPicker_Tap(object sender, global::System.Windows.Input.GestureEventArgs e)
        {
            var lp = sender as global::Microsoft.Phone.Controls.ListPicker;

            // Tag works as a toggle. A null Tag means this tap opens the picker and marks it, and
            // a set Tag means the tap only clears the mark, so taps alternate between opening the
            // picker and doing nothing.
            if (lp.Tag == null)
            {
                lp.Tag = true;
                lp.Open();
            }
            else
            {
                lp.Tag = null;
            }

        }

        private void Domain_SelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while LoadComponent applies the XAML, before
            // InitializeComponent assigns textBoxQuestion, so the null check keeps the box
            // untouched then.
            if (textBoxQuestion != null)
            {
                var lp = sender as global::Microsoft.Phone.Controls.ListPicker;

                // A Tag that is missing or is not a string counts as not "1", so the custom box is
                // hidden.
                if ((lp.SelectedItem as global::Microsoft.Phone.Controls.ListPickerItem).Tag as string != "1")
                    textBoxQuestion.Visibility = global::System.Windows.Visibility.Collapsed;
                else
                {
                    textBoxQuestion.Visibility = global::System.Windows.Visibility.Visible;

                    textBoxQuestion.Focus();
                }
            }
        }

        private void Done_Tap(object sender, global::System.Windows.Input.GestureEventArgs e)
        {
            var profile = (TELDERIA.Server.Torvono.TorvonoProfile)Profile;
            var question = (global::Microsoft.Phone.Controls.ListPickerItem)Questions.SelectedItem;
            // For the custom item the typed text is sent; otherwise the item's Content, which must
            // be a string for the cast, becomes the question.
            profile.RegistrationForm["question"] = question.Tag as string == "1" ? textBoxQuestion.Text : (string)question.Content;
            profile.RegistrationForm["answer"] = textBoxAnswer.Text;
            profile.RegistrationForm.Remove("code");
            // The callback passes this page so that Registered can navigate from it.
            profile.SendRegistration("register", refused => Registered(this, profile, refused));
        }

        /// <summary>
        /// The account is made: the sign-in page opens with its login and password, to sign in as after typing
        /// them there. A refusal is shown.
        /// </summary>
        internal static void Registered(global::Microsoft.Phone.Controls.PhoneApplicationPage page, TELDERIA.Server.Torvono.TorvonoProfile profile, string refused)
        {
            if (refused != null)
                global::System.Windows.MessageBox.Show(refused);
            else
                Helper.Navigate.Auth(page, profile, true, false);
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
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/Core;component/UI/AgentUI/AgentRegStep3bPage.xaml", global::System.UriKind.Relative));
            this.LayoutRoot = ((global::System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((global::System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((global::System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((global::System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.textDescription = ((global::System.Windows.Controls.TextBlock)(this.FindName("textDescription")));
            this.textQuestion = ((global::System.Windows.Controls.TextBlock)(this.FindName("textQuestion")));
            this.Questions = ((global::Microsoft.Phone.Controls.ListPicker)(this.FindName("Questions")));
            this.textBoxQuestion = ((global::System.Windows.Controls.TextBox)(this.FindName("textBoxQuestion")));
            this.textBlockAnswer = ((global::System.Windows.Controls.TextBlock)(this.FindName("textBlockAnswer")));
            this.textBoxAnswer = ((global::System.Windows.Controls.TextBox)(this.FindName("textBoxAnswer")));
            this.Done = ((global::System.Windows.Controls.Button)(this.FindName("Done")));
            this.textNextBtn = ((global::System.Windows.Controls.TextBlock)(this.FindName("textNextBtn")));
            this.Back = ((global::System.Windows.Controls.Button)(this.FindName("Back")));
            this.textCancelBtn = ((global::System.Windows.Controls.TextBlock)(this.FindName("textCancelBtn")));
        }
    }
}

#pragma warning restore 1591
