/*
 * Shows the download state of one file transfer view model with an icon, a progress bar with size
 * text, and an action button. Each view model event is queued onto the UI thread and leads to
 * UpdateControlsToState, which decides visibility. Progress events also refresh the size text and
 * the bar.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TELDERIA;
using TELDERIA.UI.Controls;


namespace TELDERIA.UI.Controls
{
	public partial class FileDownloadStatusPanel : UserControl
	{
		private static BitmapImage DownloadIcon = new BitmapImage(), OkIcon = new BitmapImage(), CancelIcon = new BitmapImage();

		/// <summary>
		/// Loads the three icons once from the Core assembly's resources, and every panel shares
		/// them.
		/// </summary>
		static FileDownloadStatusPanel()
		{
			DownloadIcon.SetSource(Application.GetResourceStream(new System.Uri("/Core;component/Images/FT-Download-Icon.png", UriKind.Relative)).Stream);
			OkIcon.SetSource(Application.GetResourceStream(new System.Uri("/Core;component/Images/FT-Download-Complete-Icon.png", UriKind.Relative)).Stream);
			CancelIcon.SetSource(Application.GetResourceStream(new System.Uri("/Core;component/Images/FT-White-cross-icon.png", UriKind.Relative)).Stream);
		}


		public FileDownloadStatusPanel()
		{
			InitializeComponent();

			// Создаем с пустыми данными
			FileDownloadInfo = new FileTransferCellViewModel();

			// This is queued through the dispatcher, so it runs after the synchronous
			// UpdateControlsToState call below.
			ProgressChanged(this, new DataEventArgs<double>(0d));

			UpdateControlsToState();
		}

		/// <summary>
		/// Shows whole kilobytes below 1024 KB and megabytes with one decimal above that. For
		/// example, 2048 gives "2 KB", and 3145728 is 3072 KB, so it gives "3.0 MB". Negative
		/// counts and counts of 0xFFFFFFFF or more return the fixed placeholder.
		/// </summary>
		private string GetFileSize(long len)
		{
			string result = "O_o";
			if (len >= 0L && len < 0xFFFFFFFFL)
			{
				float f = len / 1024F;
				if (f < 1024F)
					result = string.Format("{0:F0} KB", f);
				else
				{
					float f1 = f / 1024F;
					result = string.Format("{0:F1} MB", f1);
				}
			}
			return result;
		}

		private FileTransferCellViewModel _filedownloadinfo;

		internal FileTransferCellViewModel FileDownloadInfo
		{
			get { return _filedownloadinfo; }
			set
			{
				// Detaches from the previous view model first so that its events stop driving this
				// panel.
				if (_filedownloadinfo != null)
				{
					_filedownloadinfo.IconChanged -= StatusChanged;
					_filedownloadinfo.ImageChanged -= DisabledChanged;
					_filedownloadinfo.ImageProgress -= ProgressChanged;
				}
				_filedownloadinfo = value;
				if (_filedownloadinfo != null)
				{
					_filedownloadinfo.IconChanged += StatusChanged;
					_filedownloadinfo.ImageChanged += DisabledChanged;
					_filedownloadinfo.ImageProgress += ProgressChanged;
					UpdateControlsToState();
				}
			}
		}

		private void ProgressChanged(object sender, DataEventArgs<double> e)
		{
			// BeginInvoke runs the update on the control's own thread, whichever thread raised the
			// event.
			Dispatcher.BeginInvoke(new Action<double>(ProgressChange), e.Data);
		}

		private void DisabledChanged(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(UpdateControlsToState));
		}

		private void StatusChanged(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(UpdateControlsToState));
		}

		/// <summary>
		/// Needs a non-null view model. The panel stays visible only while CreateStarted is true
		/// and FileLoaded is not true. In the else branch the first condition always holds, so the
		/// panel collapses there.
		/// </summary>
		public void UpdateControlsToState()
		{
			Visibility = Visibility.Visible;
			if (_filedownloadinfo.CreateStarted)
			{
				DownloadProgressBarPanel.Visibility = Visibility.Visible;
				DownloadActionsButton.IsEnabled = true;
				DownloadStatusIcon.Source = CancelIcon;
			}
			else
			{
				DownloadStatusIcon.Source = DownloadIcon;
				if (_filedownloadinfo.CreateStarted == false
					|| _filedownloadinfo.FileLoaded != true
					|| _filedownloadinfo.FileLoaded != true)
					Visibility = Visibility.Collapsed;
				DownloadProgressBarPanel.Visibility = Visibility.Collapsed;
				DownloadProgressText.Text = "";
				DownloadProgressBar.SetValue(0, 0);
				DownloadActionsButton.IsEnabled = !_filedownloadinfo.CreateStarted;
			}
			if (_filedownloadinfo.FileLoaded == true)
				Visibility = Visibility.Collapsed;
			if (_filedownloadinfo.FileLoaded == true)
				Visibility = Visibility.Collapsed;
		}

		private void DownloadActionsButton_Click(object sender, RoutedEventArgs e)
		{
			if (_filedownloadinfo != null)
			{
				if (_filedownloadinfo.CreateStarted)
					_filedownloadinfo.RequestDownload(true);
				else
					_filedownloadinfo.Cancel();
			}
		}

		private void ProgressChange(double Progress)
		{
			UpdateControlsToState();

			if (_filedownloadinfo.CreateStarted)
			{
				// Downloaded bytes are Progress times FileSize: 0.5 of 2097152 bytes shows "1.0 MB
				// / 2.0 MB".
				DownloadProgressText.Text = string.Format("{0} / {1}", GetFileSize((long)(Progress * _filedownloadinfo.FileSize)), GetFileSize(_filedownloadinfo.FileSize));

				// The bar moves unless the new Progress is more than 0.7 below its current value,
				// and it is set 0.1 ahead of Progress.
				if (Progress - DownloadProgressBar.GetValue() >= -0.7)
					DownloadProgressBar.SetValue(Progress + 0.1, 1000);
			}
		}
	}
}
