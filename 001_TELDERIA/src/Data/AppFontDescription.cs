using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELDERIA.Data;

namespace TELDERIA.Data
{
	/// <summary>
	/// Шрифт текста сообщений в чате: размер, начертание и ширины символов, по которым текст
	/// раскладывается по строкам вручную.
	/// </summary>
	public class AppFontDescription
	{
		public static readonly AppFontDescription MessageText = new AppFontDescription(22.667, null);
		public static readonly AppFontDescription LinkText = new AppFontDescription(22.667, TextDecorations.Underline);

		private readonly Dictionary<char, double> _widths = new Dictionary<char, double>();

		public AppFontDescription(double fontSize, TextDecorationCollection decorations)
		{
			FontSize = fontSize;
			Decorations = decorations;
		}

		public double FontSize { get; private set; }
		public TextDecorationCollection Decorations { get; private set; }

		/// <summary>
		/// Widths of the characters measured so far; the indexer throws for one not measured yet.
		/// </summary>
		public Dictionary<char, double> CharacterWidths
		{
			get { return _widths; }
		}

		public void ApplyTo(TextBlock textBlock)
		{
			textBlock.FontSize = FontSize;
			textBlock.TextDecorations = Decorations;
		}

		/// <summary>
		/// Measures the character in this font and remembers its width.
		/// </summary>
		public double GetCharacterWidth(char character)
		{
			double width = MeasureString(character.ToString()).Width;
			_widths[character] = width;
			return width;
		}

		public Size MeasureString(string text)
		{
			TextBlock textBlock = new TextBlock { Text = text };
			ApplyTo(textBlock);
			textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			return textBlock.DesiredSize;
		}
	}
}

namespace TELDERIA.UI
{
	/// <summary>
	/// The message fonts as the older message panel (TextBlockEx) names them: drs the message text, drt a link.
	/// </summary>
	internal sealed class jo
	{
		internal static readonly jo drs = new jo(AppFontDescription.MessageText);
		internal static readonly jo drt = new jo(AppFontDescription.LinkText);

		private readonly AppFontDescription _font;

		private jo(AppFontDescription font)
		{
			_font = font;
		}

		internal Dictionary<char, double> drv { get { return _font.CharacterWidths; } }

		internal double dry(char character) { return _font.GetCharacterWidth(character); }

		internal void drx(TextBlock textBlock) { _font.ApplyTo(textBlock); }
	}
}
