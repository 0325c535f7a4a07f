using System;
using System.Windows.Documents;
using TELDERIA.Data;
using TELDERIA.Server;

namespace TELDERIA.UI
{
	/// <summary>
	/// Plain text of a message, as SmiledTextBlock splits it.
	/// </summary>
	public class JustTextElement : InlineElement
	{
		private readonly string _text;

		public JustTextElement(InstantMessage im, string text)
			: base(im)
		{
			_text = text;
		}

		public override void BuildInline(Paragraph container)
		{
			container.Inlines.Add(new Run { Text = _text });
		}
	}

	/// <summary>
	/// Starts the next message of a group on a line of its own.
	/// </summary>
	public class AnnounceTextElement : InlineElement
	{
		public AnnounceTextElement(InstantMessage im)
			: base(im)
		{
		}

		public override void BuildInline(Paragraph container)
		{
			container.Inlines.Add(new LineBreak());
		}
	}

	/// <summary>
	/// A link of a message: tapped, it opens in the browser; text that makes no address stays plain text.
	/// </summary>
	public class URLElement : InlineElement
	{
		private readonly string _url;

		public URLElement(InstantMessage im, string url, InstantMessagesGroup group)
			: base(im)
		{
			_url = url;
		}

		public override void BuildInline(Paragraph container)
		{
			Uri uri;
			if (!Uri.TryCreate(_url, UriKind.Absolute, out uri))
			{
				container.Inlines.Add(new Run { Text = _url });
				return;
			}
			Hyperlink link = new Hyperlink();
			link.Inlines.Add(new Run { Text = _url });
			link.Click += (sender, e) => Helper.Navigate.OpenBrowser(null, uri);
			container.Inlines.Add(link);
		}
	}

	/// <summary>
	/// A smile of a message, shown by a SmileElement of its own.
	/// </summary>
	public class InlineSmileElement : InlineElement
	{
		private readonly SmilesData _smile;

		public InlineSmileElement(SmilesData smile)
			: base(null)
		{
			_smile = smile;
		}

		public override void BuildInline(Paragraph container)
		{
			container.Inlines.Add(new InlineUIContainer { Child = new SmileElement(_smile) });
		}
	}
}
