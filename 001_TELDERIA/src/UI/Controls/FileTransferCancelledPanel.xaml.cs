/*
 * Turns a click on the retry button into a RetryClicked event sent with EventArgs.Empty; the
 * handler is copied to a local before the null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELDERIA.UI.Controls
{
	/// <summary>
	/// Картинка в чате, передача которой отменена: кнопка повтора.
	/// </summary>
	public partial class FileTransferCancelledPanel : UserControl
	{
		public FileTransferCancelledPanel()
		{
			InitializeComponent();
		}

		public event EventHandler<EventArgs> RetryClicked;

		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			EventHandler<EventArgs> handler = RetryClicked;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
