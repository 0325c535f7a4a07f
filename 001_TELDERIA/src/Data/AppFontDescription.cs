using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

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
