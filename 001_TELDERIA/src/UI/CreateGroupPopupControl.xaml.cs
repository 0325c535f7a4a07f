/*
 * Asks for a group name and creates the group through the profile that the caller sets as
 * DataContext. AfterShow captures that profile, so Create depends on it having run. Create
 * subscribes to a static completion event, calls AddGroup and starts the progress bar. The
 * completion handler ignores other profiles, unsubscribes, then stops the bar on the UI thread and
 * hides the popup with the trimmed name as its result. The indeterminate progress bar doubles as a
 * busy flag while a request is pending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TELDERIA.Localization;
using TELDERIA.Server;
namespace TELDERIA.UI
{
    public partial class CreateGroupPopupControl : PopupControlBase
    {
        /// <summary>
        /// Stays null until AfterShow, and Create dereferences it.
        /// </summary>
        ProfileBase user = null;

        public CreateGroupPopupControl()
        {
            InitializeComponent();

            Data.AppData.Instance.Resources.PropertyChanged += Resources_PropertyChanged;
        }

        public override void AfterShow()
        {
            base.AfterShow();
            user = ((ProfileBase)DataContext);
            textBox1.Focus();
        }

        private void textBox1_GotFocus( object sender, RoutedEventArgs e )
        {
            var control = sender as Control;
            Helper.RefreshControlToNewTheme( control );
        }

        private void textBox1_LostFocus( object sender, RoutedEventArgs e )
        {
            var control = sender as Control;
            Helper.RefreshControlToOldTheme( control );
        }

        private void textBox1_KeyDown( object sender, System.Windows.Input.KeyEventArgs e )
        {
            if( e.Key == System.Windows.Input.Key.Enter )
                Create();
        }

        private void Accept_Click( object sender, RoutedEventArgs e )
        {
            Create();
        }

        private void Create()
        {
            var state = user.State;
            switch( state )
            {
                case ClientState.Online:
                    // While a request is pending, IsIndeterminate is true, so pressing Enter again
                    // sends nothing. Blank or whitespace-only names are ignored without a message.
                    if( !performanceProgressBar.IsIndeterminate && !string.IsNullOrEmpty( textBox1.Text.Trim() ) )
                    {
                        // The event is static and fires for every profile. Subscribing before
                        // AddGroup means a completion that arrives quickly is still caught.
                        TELDERIA.Server.ProfileBase.CreateGroupWidthNameCompleted += user_CreateGroupWidh_Completed;
                        user.AddGroup( textBox1.Text.Trim() );
                        performanceProgressBar.IsIndeterminate = true;
                    }
                    break;
                default:
                    // show error message
                    MessageBox.Show( string.Format( Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline ) );
                    break;
            }
        }

        void user_CreateGroupWidh_Completed( object sender, EventArgs e )
        {
            // Completions from other profiles leave the subscription in place until this user's
            // group is done.
            if( sender != user )
                return;

            TELDERIA.Server.ProfileBase.CreateGroupWidthNameCompleted -= user_CreateGroupWidh_Completed;
            // The controls are updated through the Dispatcher because the completion event can be
            // raised off the UI thread.
            Dispatcher.BeginInvoke( () =>
            {
                performanceProgressBar.IsIndeterminate = false;
                // The text box is read again here, and its trimmed content becomes the popup's
                // result.
                Hide( textBox1.Text.Trim() );
            } );
        }

        private void Cancel_Click( object sender, RoutedEventArgs e )
        {
            Hide();
        }

        private void Resources_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // Only a Scheme change matters here. It restores the unfocused theme on the text box.
            if( e.PropertyName == "Scheme" )
                Helper.RefreshControlToOldTheme( this.textBox1 );
        }
    }
}
