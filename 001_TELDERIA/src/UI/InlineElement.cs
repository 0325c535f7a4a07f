/*
 * Abstract base for inline rich-text builders that passes the message straight to
 * RichTextBoxInlineBuilder.
 */
using System.Windows;
using System.Windows.Controls;
using TELDERIA.Server;

namespace TELDERIA.UI 
{
	public abstract class InlineElement : RichTextBoxInlineBuilder 
	{
		public InlineElement(InstantMessage im)
			: base(im)
		{
		}
	}
}
