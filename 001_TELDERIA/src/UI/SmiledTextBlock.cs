/*
 * Shows a group of chat messages as rich text with inline smiles and links. A change to the bound
 * group drops the cached inline builders. The next measure pass rebuilds them by splitting each
 * message with one regular expression, then clears the first paragraph and lets each builder
 * append to it. Update events only mark the builders stale and ask the enclosing ChatPage to
 * relayout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.UI.Settings;

namespace TELDERIA.UI
{
	/// <summary>
	/// Base for the pieces a message is split into. Each piece appends its own inlines to the
	/// shared paragraph during measure.
	/// </summary>
	public abstract class RichTextBoxInlineBuilder
	{
		public InstantMessage IM;

		public RichTextBoxInlineBuilder(InstantMessage im)
		{
			IM = im;
		}

		public abstract void BuildInline(Paragraph container);
	}

	public class SmiledTextBlock : UserControl
	{
		#region static

		internal static Regex Filter;
		public static readonly DependencyProperty MessagesProperty;

		static SmiledTextBlock()
		{
			// The pattern has one group per escaped smile key, followed by the URL schemes, and
			// matches case-insensitively. Smile keys come first, so where a smile and a URL both
			// match at one position, the smile wins.
			Filter = new Regex(
				@"(" + string.Join(@")|(",
					SmileElement.InlineSmiles.Keys.Select(a => Regex.Escape(a))) + @")|(http://\S+)|(ftp://\S+)|(https://\S+)|(zune://\S+)",
				RegexOptions.IgnoreCase);

			MessagesProperty = DependencyProperty.Register("Messages",
				typeof(InstantMessagesGroup), typeof(SmiledTextBlock),
				new PropertyMetadata(new PropertyChangedCallback(OnMessagesPropertyChanged)));
		}

		private static void OnMessagesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SmiledTextBlock)d).OnMessagesPropertyChanged((InstantMessagesGroup)e.OldValue);
		}

		#endregion

		public InstantMessagesGroup Messages
		{
			get { return (InstantMessagesGroup)GetValue(MessagesProperty); }
			set { SetValue(MessagesProperty, value); }
		}

		public static event EventHandler Updated;
		public static void OnUpdated(InstantMessagesGroup img)
		{
			EventHandler evnt = Updated;
			if (evnt != null)
				evnt.Invoke(img.Chat, EventArgs.Empty);
		}

		readonly RichTextBox _RichTextBox;

		public SmiledTextBlock()
		{
			_RichTextBox = new RichTextBox()
			{
				TextWrapping = TextWrapping.Wrap
			};
			Content = _RichTextBox;
		}
		
		/// <summary>
		/// Null means the builders must be recreated from Messages. A non-null list with
		/// _ValidInlineBuilders false means only the paragraph is redrawn.
		/// </summary>
		List<RichTextBoxInlineBuilder> _InlineBuilders;

		bool _ValidInlineBuilders = false;

		protected override Size MeasureOverride(Size availableSize)
		{
			if (!_ValidInlineBuilders)
			{
				if (_InlineBuilders == null)
				{
					_InlineBuilders = new List<RichTextBoxInlineBuilder>();
					if (Messages != null)
					foreach (InstantMessage message in Messages)
					{
						BuildInline(Messages, message);
					}
				}
				_RichTextBox.Foreground = Foreground;
				Paragraph container =
					_RichTextBox.Blocks.
					Count > 0 ? (Paragraph)_RichTextBox.Blocks[0]
					: null;
				if (container != null)
				{
					// Inlines are copied to an array first, so the live collection isn't changed
					// while it is being enumerated.
					Inline[] oldInlines = container.Inlines.ToArray();
					foreach (var oldInline in oldInlines)
						container.Inlines.Remove(oldInline);
				}
				else
				{
					container = new Paragraph();
					_RichTextBox.Blocks.Add(container);
				}
				foreach (var inlineBuilder in _InlineBuilders)
				{
					inlineBuilder.BuildInline(container);
				}

				_ValidInlineBuilders = true;
			}

			return base.MeasureOverride(availableSize);
		}

		protected override void OnDoubleTap(GestureEventArgs e)
		{
			base.OnDoubleTap(e);
			Messages.Copy();
		}

		/// <summary>
		/// разбивка текста сообщений на элементы. Делается это разбором строк. Выделяется текст сообщения 
		/// (элемент JustTextElement), гиперссылки(элемент URLTextElement), смайл(SmileElement) и другое
		/// </summary>
		private void BuildInline(InstantMessagesGroup img, InstantMessage message)
		{
			// The list is empty only while the first message is handled, so every later message
			// gets an AnnounceTextElement ahead of its text.
			int last = _InlineBuilders.Count;
			int announce = 0;
			if (last > announce) _InlineBuilders.Add(new AnnounceTextElement(message));

			string s = message.Text;
			MatchCollection matches = Filter.Matches(s);
			int start = 0;
			for (int id = 0; id < matches.Count; id++)
			{
				//в нужной позиции при первом циклу начало из [0]
				Match match = matches[id];
				int matchStart = match.Index;
				//если текст не целиком состоит из упоминаний, добавляем текст в конвейер объектов
				if (matchStart > start)
					_InlineBuilders.Add(new JustTextElement(message, s.Substring(start, matchStart - start)));
				try
				{
					_InlineBuilders.Add(SmileElement.InlineSmiles[match.Value]);					
				}
				catch
				{
					_InlineBuilders.Add(new URLElement(message, match.Value, img));
				}
				start = matchStart + match.Length; //начальная позиция сдвигается на начала+длину
			}

			if (s.Length > start)
				_InlineBuilders.Add(new JustTextElement(message, s.Substring(start, s.Length - start)));
		}

		private void OnMessagesPropertyChanged(InstantMessagesGroup oldMessages)
		{
			if (oldMessages != null)
			{
				oldMessages.Updated -= OnMessagesUpdated;
				oldMessages.CollectionChanged -= OnMessagesCollectionChanged;
			}
			if (Messages != null)
			{
				Messages.Updated += OnMessagesUpdated;
				Messages.CollectionChanged += OnMessagesCollectionChanged;
			}

			// The rebuild is deferred to the dispatcher, whose InvalidateMeasure makes
			// MeasureOverride recreate the builders.
			_InlineBuilders = null;
			_ValidInlineBuilders = false;
			Dispatcher.BeginInvoke(InvalidateMeasure);
		}

		private void OnMessagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_InlineBuilders = null;
			_ValidInlineBuilders = false;
			Dispatcher.BeginInvoke(InvalidateMeasure);
		}

		private void OnMessagesUpdated(object sender, EventArgs e)
		{
			// The builder list is kept and only the paragraph is redrawn; the relayout runs later
			// on the dispatcher.
			_ValidInlineBuilders = false;
			Dispatcher.BeginInvoke(OnMessagesUpdated);
		}

		private void OnMessagesUpdated()
		{
			InvalidateMeasure();
			// Walks up the visual tree from the parent's parent until it finds a ChatPage, then
			// asks that page to relayout.
			FrameworkElement parent = (FrameworkElement)VisualTreeHelper.GetParent(Parent);
			while (parent != null)
			{
				ChatPage page = parent as ChatPage;
				if (page != null)
				{
					page.RelayoutPage();
					break;
				}
				parent = (FrameworkElement)VisualTreeHelper.GetParent(parent);
			}
		}
	}
}
