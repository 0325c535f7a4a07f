/*
 * Holds layout presets for a messaging page. There are six static instances, one for each pairing
 * of orientation (portrait, landscape left, landscape right) with a typing or default state, and
 * each sets list heights, item width, margins, visibility flags and system tray settings.
 * OffsetLandscape and OffsetPortrait change a preset's pivot and contact-name top margins in place
 * and return that same instance. ApplyColorScheme fills in the tray colors, which no initializer
 * sets. Because the presets are shared statics, every change made by these methods stays visible
 * to all later readers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Shell;

namespace TELDERIA.UI
{
	public class ViewStateParams
	{
		public string                  Name;

		/// <summary>
		/// Each field ending in IfSms is the alternate value of the field it is paired with. Which
		/// of the two applies is decided outside this class.
		/// </summary>
		public double                  ListBoxHeight;
		public double                  ListBoxHeightIfSms;

		public double                  MessageItemWidth;

        public Thickness               SmilesPopupWrapMargin;

		public double                  MessageEditorMaxHeightIfSms;
        public double                  MessageEditorMaxHeight;

		/// <summary>
		/// No initializer sets the two tray colors, so they stay default(Color) until
		/// ApplyColorScheme runs. Any preset that omits SystemTrayOpacity keeps 0.
		/// </summary>
		public bool                    SystemTrayIsVisible;
		public Color                   SystemTrayBackground;
        public Color                   SystemTrayForeground;
        public double                  SystemTrayOpacity;

		public Thickness               PivotContainerMargin;
		
		public Thickness               MessageEditorContainerMargin;
		public Thickness               MessageEditorContainerMarginIfSms;
		

	    /// <summary>
	    /// Presets that leave CurrentContactDisplayNameMargin unset, such as LandscapeRightDefault
	    /// and PortraitDefault, keep a zero Thickness.
	    /// </summary>
	    public Boolean                 PivotContainerVisibily;

	    public Boolean                 CurrentContactDisplayNameVisibily;

	    public Thickness               CurrentContactDisplayNameMargin;

		/// <summary>
		/// The landscape typing presets collapse both list heights to 0, hide the pivot, show the
		/// contact name and set tray opacity to 1. The Left variants reserve 72 on the left margin,
		/// and the Right variants reserve it on the right.
		/// </summary>
		static public ViewStateParams  LandscapeLeftOnTyping = new ViewStateParams()
		{
			Name = "LandscapeLeftOnTyping",
			ListBoxHeight = 0,
			ListBoxHeightIfSms = 0,

			MessageItemWidth = 518,

			SmilesPopupWrapMargin = new Thickness(60, 24, 0, 0),

			MessageEditorMaxHeightIfSms = 72,
			MessageEditorMaxHeight = 96,

			SystemTrayIsVisible = true,
			SystemTrayOpacity = 1,

			PivotContainerMargin = new Thickness(72, 0, 0, 0),
			MessageEditorContainerMargin = new Thickness(72, 0, 0, 0),
			MessageEditorContainerMarginIfSms = new Thickness(72, 0, 0, 0),

			PivotContainerVisibily   = false,

			CurrentContactDisplayNameVisibily = true,

			CurrentContactDisplayNameMargin = new Thickness(96, 0, 0, 0)
		};

		/// <summary>
		/// The landscape default presets show the list at 284, or 260 in the IfSms case. They show
		/// the pivot, hide the contact name and set tray opacity to 0.
		/// </summary>
		static public ViewStateParams  LandscapeLeftDefault  = new ViewStateParams()
		{
			Name = "LandscapeLeftDefault",
			ListBoxHeight = 284,
			ListBoxHeightIfSms = 260,

			MessageItemWidth = 518,

			SmilesPopupWrapMargin = new Thickness(60, 24, 0, 0),

			MessageEditorMaxHeightIfSms = 72,
			MessageEditorMaxHeight = 96,

			SystemTrayIsVisible = true,
			SystemTrayOpacity = 0,

			PivotContainerMargin = new Thickness(72, -2, 0, 0),
			MessageEditorContainerMargin = new Thickness(72, 12, 0, 0),
			MessageEditorContainerMarginIfSms = new Thickness(72, 12, 0, 0),

			PivotContainerVisibily   = true,

			CurrentContactDisplayNameVisibily = false,

			CurrentContactDisplayNameMargin = new Thickness(96, 0, 0, 0)
		};

		static public ViewStateParams LandscapeRightOnTyping  = new ViewStateParams()
		{
			Name = "LandscapeRightOnTyping",
			ListBoxHeight = 0,
			ListBoxHeightIfSms = 0,

			MessageItemWidth = 518,

			SmilesPopupWrapMargin = new Thickness(24, 24, 0, 0),

			MessageEditorMaxHeightIfSms = 72,
			MessageEditorMaxHeight = 96,

			SystemTrayIsVisible = true,
			SystemTrayOpacity = 1,

			PivotContainerMargin = new Thickness(0, 0, 72, 0),
			MessageEditorContainerMargin = new Thickness(0, 0, 72, 0),
			MessageEditorContainerMarginIfSms = new Thickness(0, -16, 72, 0),

			PivotContainerVisibily   = false,

	        CurrentContactDisplayNameVisibily = true,

	        CurrentContactDisplayNameMargin = new Thickness(24, 0, 72, 0)
		};

		static public ViewStateParams  LandscapeRightDefault = new ViewStateParams()
		{
			Name = "LandscapeRightDefault",
			ListBoxHeight = 284,
			ListBoxHeightIfSms = 260,

			MessageItemWidth = 518,

			SmilesPopupWrapMargin = new Thickness(24, 24, 0, 0),

			MessageEditorMaxHeightIfSms = 72,
			MessageEditorMaxHeight = 96,

			SystemTrayIsVisible = true,
			SystemTrayOpacity = 0,

			PivotContainerMargin = new Thickness(0, -2, 72, 0),
			MessageEditorContainerMargin = new Thickness(0, 12, 72, 0),
			MessageEditorContainerMarginIfSms = new Thickness(0, 12, 72, 0),

			PivotContainerVisibily   = true,
			CurrentContactDisplayNameVisibily   = false,
		};

		/// <summary>
		/// The portrait typing preset hides the tray and leaves its opacity at 0. It shrinks the
		/// list to 127 in both cases, while the editor heights and margins match PortraitDefault.
		/// </summary>
		static public ViewStateParams PortraitOnTyping        = new ViewStateParams()
		{
			Name = "PortraitOnTyping",
			ListBoxHeight = 127,
			ListBoxHeightIfSms = 127,

			MessageItemWidth = 340,

			SmilesPopupWrapMargin = new Thickness(24, 54, 0, 0),

			MessageEditorMaxHeightIfSms = 96,
			MessageEditorContainerMarginIfSms = new Thickness(0, 12, 0, 22),
			MessageEditorMaxHeight = 149,
			MessageEditorContainerMargin = new Thickness(0, 12, 0, 56),

			SystemTrayIsVisible = false,

			PivotContainerMargin = new Thickness(0, 0, 0, 0),

			PivotContainerVisibily = true,
			CurrentContactDisplayNameVisibily = true,
			CurrentContactDisplayNameMargin = new Thickness(24, 0, 0, 0)
		};

		static public ViewStateParams PortraitDefault         = new ViewStateParams()
		{
			Name = "PortraitDefault",
			ListBoxHeight = 444,
			ListBoxHeightIfSms = 454,

			MessageItemWidth = 340,

			SmilesPopupWrapMargin = new Thickness(24, 54, 0, 0),
			
			MessageEditorMaxHeightIfSms = 96,
			MessageEditorContainerMarginIfSms = new Thickness(0, 12, 0, 22),
			MessageEditorMaxHeight = 149,
			MessageEditorContainerMargin = new Thickness(0, 12, 0, 56),

			SystemTrayIsVisible = true,
			SystemTrayOpacity = 0,

			PivotContainerMargin = new Thickness(0, 30, 0, 0),
			
			PivotContainerVisibily   = true,
			CurrentContactDisplayNameVisibily   = false,
		};


		/// <summary>
		/// Thickness is a struct, but because PivotContainerMargin is a field, setting .Top changes
		/// this preset's stored value directly. For example, offset 40 gives a pivot top of -64 and
		/// a contact-name top of -38, and the pivot stays visible because 40 &gt;= -100. An offset
		/// of -150 hides the pivot.
		/// </summary>
		public ViewStateParams OffsetLandscape(double offset)
		{
			this.PivotContainerMargin.Top = -offset - 24;

			this.PivotContainerVisibily        = offset >= -100 ? true : false;

			this.CurrentContactDisplayNameMargin.Top = -offset + 2;

			return this;
		}

		/// <summary>
		/// Works like OffsetLandscape but with portrait constants and without changing pivot
		/// visibility. For example, offset 40 gives a pivot top of -90 and a contact-name top of
		/// -30.
		/// </summary>
		public ViewStateParams OffsetPortrait(double offset)
		{
			this.PivotContainerMargin.Top = -offset - 50;

			this.CurrentContactDisplayNameMargin.Top = -offset + 10;

			return this;
		}

		/// <summary>
		/// The landscape typing presets take the app scheme's AppBar colors, and every other preset
		/// copies SystemTray's colors as they are at call time. Color is a struct, so these are
		/// snapshots, and a later change to the scheme or tray needs another call here.
		/// </summary>
		static public void ApplyColorScheme()
		{
			LandscapeLeftOnTyping.SystemTrayBackground    = TELDERIA.Data.AppResources.UiScheme.AppBarBackgroundColor;
			LandscapeLeftOnTyping.SystemTrayForeground    = TELDERIA.Data.AppResources.UiScheme.AppBarForegroundColor;
			
			LandscapeLeftDefault.SystemTrayBackground     = SystemTray.BackgroundColor;
			LandscapeLeftDefault.SystemTrayForeground     = SystemTray.ForegroundColor;
			
			LandscapeRightOnTyping.SystemTrayBackground   = TELDERIA.Data.AppResources.UiScheme.AppBarBackgroundColor;
			LandscapeRightOnTyping.SystemTrayForeground   = TELDERIA.Data.AppResources.UiScheme.AppBarForegroundColor;
			
			LandscapeRightDefault.SystemTrayBackground    = SystemTray.BackgroundColor;
			LandscapeRightDefault.SystemTrayForeground    = SystemTray.ForegroundColor;
			
			PortraitOnTyping.SystemTrayBackground         = SystemTray.BackgroundColor;
			PortraitOnTyping.SystemTrayForeground         = SystemTray.ForegroundColor;
			
			PortraitDefault.SystemTrayBackground          = SystemTray.BackgroundColor;
			PortraitDefault.SystemTrayForeground          = SystemTray.ForegroundColor;
		}
	}
}
