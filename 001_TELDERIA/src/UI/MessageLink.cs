using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELDERIA.Data;

namespace TELDERIA.UI
{
	/// <summary>
	/// Ссылка в тексте сообщения: все строки, на которые разбита ссылка, подсвечиваются вместе при
	/// нажатии и открывают адрес в браузере.
	/// </summary>
	public class MessageLink
	{
		private readonly Uri _uri;

		public MessageLink(Uri uri)
		{
			_uri = uri;
		}

		public Uri Uri
		{
			get { return _uri; }
		}

		public void ApplyToElement(TextBlock textBlock)
		{
			textBlock.MouseLeftButtonDown += (sender, e) => textBlock.Foreground = AppResources.UiScheme.ActiveTextForeground;
			textBlock.MouseLeftButtonUp += (sender, e) => textBlock.Foreground = AppResources.UiScheme.ChatItem.Incoming.Foreground;
			textBlock.Tap += (sender, e) => Helper.Navigate.OpenBrowser(null, _uri);
		}
	}
}
