using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Resources;
using System.Diagnostics;
using TELDERIA.Server;
using TELDERIA.Data;

#if !CORE
#endif

namespace TELDERIA
{
	public class App : Application
	{
		bool _phoneApplicationInitialized = false;
		bool _contentLoaded = false;

		public App()
		{
			UnhandledException += Application_UnhandledException;

			InitializeComponent();
			InitializePhoneApplication();

			if ( Debugger.IsAttached )
				Application.Current.Host.Settings.EnableFrameRateCounter = true;

			try
			{
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
				PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
			}
			catch ( Exception ) { }

			PhoneApplicationFrame frame = ( Application.Current as App ).RootFrame;
			frame.Obscured += new EventHandler<ObscuredEventArgs>( OnAppObscured );
			frame.Unobscured += new EventHandler( OnAppUnobscured );
			DeviceNetworkInformation.NetworkAvailabilityChanged += new EventHandler<NetworkNotificationEventArgs>( OnNetworkAvailabilityChanged );
		}

		public event EventHandler Activated;

		private void Application_Launching( object sender, LaunchingEventArgs e )
		{
		}

		private void Application_Activated( object sender, ActivatedEventArgs e )
		{
			foreach ( ProfileBase profile in AppData.Instance.Profiles )
				profile.OnAppActivated();

			if ( Activated != null )
				Activated( this, EventArgs.Empty );
		}

		private void Application_Deactivated( object sender, DeactivatedEventArgs e )
		{
			AppData.SaveToFile( AppDataElement.Profiles );

			foreach ( ProfileBase profile in AppData.Instance.Profiles )
				profile.OnAppDeactivated();
		}

		private void Application_Closing( object sender, ClosingEventArgs e )
		{
			AppData.SaveToFile( AppDataElement.Profiles );
		}

		private void OnAppUnobscured( object sender, EventArgs e )
		{
			foreach ( ProfileBase profile in AppData.Instance.Profiles )
				profile.OnAppUnobscured();
		}

		private void OnAppObscured( object sender, ObscuredEventArgs e )
		{
			foreach ( ProfileBase profile in AppData.Instance.Profiles )
				profile.OnAppObscured();
		}

		private void OnNetworkAvailabilityChanged( object sender, NetworkNotificationEventArgs e )
		{
			bool mobile = e.NetworkInterface.InterfaceSubtype != NetworkInterfaceSubType.WiFi && e.NetworkInterface.InterfaceSubtype != NetworkInterfaceSubType.Desktop_PassThru;
			foreach ( ProfileBase profile in AppData.Instance.Profiles )
				profile.OnNetworkAvailabilityChanged( e.NetworkInterface.InterfaceType != Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None, mobile );
		}

		private void RootFrame_NavigationFailed( object sender, NavigationFailedEventArgs e )
		{
			if ( System.Diagnostics.Debugger.IsAttached )
				System.Diagnostics.Debugger.Break();
		}

		private void Application_UnhandledException( object sender, ApplicationUnhandledExceptionEventArgs e )
		{
			if ( Debugger.IsAttached )
				Debugger.Break();
			else
				MessageBox.Show( sender + "\n" + e.ToString() );
		}

		private void InitializePhoneApplication()
		{
			if ( _phoneApplicationInitialized )
				return;

			RootFrame = new PhoneApplicationFrame();
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			_phoneApplicationInitialized = true;
		}

		private void CompleteInitializePhoneApplication( object sender, NavigationEventArgs e )
		{
			if ( RootVisual != RootFrame )
				RootVisual = RootFrame;

			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}

		public PhoneApplicationFrame RootFrame { get; private set; }

		[System.Diagnostics.DebuggerNonUserCode()]
		public void InitializeComponent()
		{
			if ( _contentLoaded )
				return;

			_contentLoaded = true;
			Application.LoadComponent( this, new System.Uri( "/Core;component/App.xaml", System.UriKind.Relative ) );
		}
	}
}
