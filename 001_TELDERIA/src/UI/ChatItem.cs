/*
 * Lays out one chat bubble for a group of instant messages as a custom panel. Text is wrapped by
 * hand into positioned text blocks, smileys and links are found by a regex, and file transfers
 * appear as a thumbnail with status panels. MeasureOverride rebuilds everything on each pass. It
 * clears the children and the shared _allrects dictionary, then MeasureMessageBlock and
 * MeasureTimeBlock create elements and record each one's rectangle in _allrects. ArrangeOverride
 * then places each element at its recorded rectangle, so an arrange relies on the measure before
 * it. Changes to the group, its items, its settings or the page orientation all go through Reset,
 * which clears state and invalidates the measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using TELDERIA.Server.FilesTeldeRia;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using TELDERIA.Data;
using static TELDERIA.Data.AppScheme;
using static TELDERIA.Data.AppScheme.ChatItemScheme;
using TELDERIA.Server;
using TELDERIA.UI.Controls;
using Environment = System.Environment;

namespace TELDERIA.UI
{
	/// <summary>
	/// The panel has no template: its children are created and positioned in code on every measure.
	/// </summary>
	public class ChatItem : Panel
	{
		private const double AST = 32.333;
		/// <summary>
		/// LineWidth returns LST in any landscape orientation. It returns NST in portrait and for
		/// every file-transfer group.
		/// </summary>
		private const double LST = 518;
		private const double NST = 340;
		/// <summary>
		/// Used as a left offset, both for a smiley moved to a new line and for the gap between the
		/// bubble and its time text.
		/// </summary>
		private const int OST = 8;

		#region Private Members
		PageOrientation _pageOrientation;

		/// <summary>
		/// Shown for an outgoing upload that has no thumbnail location yet. It is built once and
		/// shared by every item.
		/// </summary>
		static readonly BitmapImage NoThumb = new BitmapImage(new Uri("/Images/FT-NoThumb.png", UriKind.Relative))
			{
				CreateOptions = BitmapCreateOptions.None
			};

		/// <summary>
		/// Setting the property runs MessagesChanged, which moves the collection and settings
		/// subscriptions from the old group to the new one.
		/// </summary>
		public static readonly DependencyProperty MessagesProperty =
			DependencyProperty.Register(
				"Messages",
				typeof (InstantMessagesGroup),
				typeof (ChatItem),
				new PropertyMetadata(MessagesChanged)
				);

		internal static Regex MessageRegex = new Regex(
			"(" + string.Join(")|(", SmilesData.AllSmiles.Select(s => Regex.Escape(s.Alt))) + ")|(www.\\S+)|(http://\\S+)|(ftp://\\S+)|(https://\\S+)|(zune://\\S+)",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		private MessageScheme _scheme;
		TextBlock _displayName;
		Canvas _canvas;
		Polygon _polyIncoming, _polyOutgoing;
		TextBlock _dateTime;
		/// <summary>
		/// Maps every element, on the canvas or on the panel, to its layout rectangle. Canvas
		/// children are positioned relative to the canvas. Dictionary.Add throws on a duplicate
		/// key, so each element may be entered only once per measure.
		/// </summary>
		Dictionary<UIElement, Rect> _allrects = new Dictionary<UIElement, Rect>();
		// Handlers that a measure hangs on file transfers: the next measure, or the item's unloading,
		// takes them off, so that the transfers keep no old panels or items.
		List<Action> _detach = new List<Action>();
		#endregion

		#region Ctor
		/// <summary>
		/// The canvas, both triangles and the time text are built once here. Each measure then adds
		/// them again.
		/// </summary>
		public ChatItem()
		{
			_canvas = new Canvas();

			// The incoming triangle has its right angle at the bottom left; the outgoing one has
			// it at the top right. MeasureTimeBlock places the first above the bubble's left edge
			// and the second below its right edge.
			_polyIncoming = new Polygon
			{
				Points = new PointCollection {
					new System.Windows.Point (0, 0),
					new System.Windows.Point (0, 12),
					new System.Windows.Point (16, 12)
				}
			};
			_polyOutgoing = new Polygon
			{
				Points = new PointCollection {
					new System.Windows.Point (0, 0),
					new System.Windows.Point (16, 0),
					new System.Windows.Point (16, 12)
				}
			};
			_dateTime = new TextBlock { FontSize = 16 };
			PhoneApplicationFrame rootFrame = (Application.Current.RootVisual as PhoneApplicationFrame);
			if (rootFrame != null)
			{
				// Reading the orientation here lets LineWidth be correct for a measure that runs
				// before Loaded.
				_pageOrientation = rootFrame.Orientation;
				// The frame holds the item only while it is shown; shown again, it takes up the
				// orientation it missed.
				Loaded += (sender, e) =>
				{
					rootFrame.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(ChatItem_OrientationChanged);
					ChatItem_OrientationChanged(rootFrame, new OrientationChangedEventArgs(rootFrame.Orientation));
				};
				Unloaded += (sender, e) =>
				{
					rootFrame.OrientationChanged -= ChatItem_OrientationChanged;
					Detach();
				};
			}

			// The menu has a single Copy item. ContextMenu_Opened decides on each opening whether
			// the menu is enabled.
			var contextMenu = new ContextMenu();
			contextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
			contextMenu.IsZoomEnabled = false;

			MenuItem mi = new MenuItem() { Header = TELDERIA.Localization.UI.MenuItem_Copy };
			mi.Click += new RoutedEventHandler(MI_Copy_Click);
			contextMenu.Items.Add(mi);
			ContextMenuService.SetContextMenu(this, contextMenu);

			// Reset leaves the item empty and invalidated, so the first measure builds from
			// nothing.
			Reset();
		}
		#endregion

		#region Public Members
		public InstantMessagesGroup Messages
		{
			get
			{
				return GetValue(MessagesProperty) as InstantMessagesGroup;
			}
			set
			{
				SetValue(MessagesProperty, value);
				// Besides the Reset that MessagesChanged runs right away, a second Reset is queued
				// on the dispatcher. A binding sets the dependency property without this setter,
				// so only the callback's Reset runs in that case.
				Dispatcher.BeginInvoke((Action)Reset);
			}
		}

		private static void MessagesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((ChatItem)obj).MessagesChanged((InstantMessagesGroup)args.OldValue);
		}

		/// <summary>
		/// Handlers come off the old group before they go on the new one, so the item only follows
		/// its current group. Removing with a new delegate still works, because delegates compare
		/// equal by target and method.
		/// </summary>
		private void MessagesChanged(InstantMessagesGroup oldValue)
		{
			InstantMessagesGroup oldV = oldValue;
			if (oldV != null)
			{
				oldV.Updated -= new EventHandler(SettingsUpdated);
				oldV.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(messages_CollectionChanged);
			}

			if (Messages != null)
			{
				Messages.Updated += new EventHandler(SettingsUpdated);
				Messages.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(messages_CollectionChanged);
			}

			Reset();

			_scheme = null;
		}

		/// <summary>
		/// Only the first message decides file-transfer width. For example, a text group is 340
		/// wide in portrait and 518 in landscape, while a file-transfer group is 340 in either.
		/// </summary>
		double LineWidth
		{
			get
			{
				if (Messages != null && Messages[0].IsFileTransfer)
					return NST;

				switch (_pageOrientation)
				{
					case PageOrientation.Landscape:
					case PageOrientation.LandscapeLeft:
					case PageOrientation.LandscapeRight:
						return LST;

					default:
						return NST;
				}
			}
		}

		/// <summary>
		/// The scheme is cached until Reset or MessagesChanged clears it. An incoming first message
		/// gives Incoming. Otherwise the last message gives Outgoing if delivered, else Delivering.
		/// If reading the messages throws, for instance because Messages is null, the catch falls
		/// back to Incoming.
		/// </summary>
		public MessageScheme Scheme
		{
			get
			{
				if (_scheme == null)
				{
					try
					{
						_scheme = Messages[0].IsIncoming
							? AppResources.UiScheme.ChatItem.Incoming
							: (Messages.Last().IsDelivered
								   ? AppResources.UiScheme.ChatItem.Outgoing
								   : AppResources.UiScheme.ChatItem.Delivering);
					}
					catch
					{
						_scheme = AppResources.UiScheme.ChatItem.Incoming;
					}
				}
				return _scheme;
			}
		}

		/// <summary>
		/// Created once and reused across measures. MeasureMessageBlock adds it to the canvas only
		/// for incoming messages in a group chat.
		/// </summary>
		public TextBlock DisplayName
		{
			get
			{
				if (_displayName == null)
				{
					_displayName = new TextBlock
					{
						FontSize = 15.0,
						TextWrapping = TextWrapping.Wrap,
						Foreground = AppResources.UiScheme.ChatItem.AuthorForeground
					};
				}
				return _displayName;
			}
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Runs every stored unsubscribe action, then empties the list, so no handler is removed
		/// twice.
		/// </summary>
		void Detach()
		{
			foreach (Action detach in _detach)
				detach();
			_detach.Clear();
		}

		/// <summary>
		/// Reset does not call Detach: transfer handlers stay attached until the next measure or
		/// until the item unloads.
		/// </summary>
		void Reset()
		{
			// The bubble's colours are picked again: the last message may have been delivered since.
			_scheme = null;
			this._allrects.Clear();
			this.Children.Clear();
			this._canvas.Children.Clear();
			base.InvalidateMeasure();
		}
		#endregion

		#region Protected Members
		/// <summary>
		/// A stickers-only group gets no layout. An element with no recorded rectangle makes the
		/// dictionary lookup throw; the empty catch skips it and leaves it unarranged. Canvas
		/// children are arranged first, then the canvas itself.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if ((Messages[0].Flags & InstantMessageFlags.StickersOnly) != 0)
				return Size.Empty;
			foreach (UIElement element in base.Children)
			{
				if (element is Canvas)
				{
					Canvas canvas = element as Canvas;
					foreach (UIElement element2 in canvas.Children)
					{
						try
						{
							element2.Arrange(this._allrects[element2]);
						}
						catch
						{
						}
					}
				}
				try
				{
					element.Arrange(this._allrects[element]);
				}
				catch
				{
				}
			}
			return base.ArrangeOverride(finalSize);
		}

		/// <summary>
		/// Everything built by the previous measure is thrown away and its transfer handlers are
		/// detached before the rebuild. The line is the available width clamped to LineWidth. For
		/// example, 480 available in portrait gives 340.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			base.Children.Clear();
			this._allrects.Clear();
			this._canvas.Children.Clear();
			Detach();
			if ((Messages[0].Flags & InstantMessageFlags.StickersOnly) != 0)
				return Size.Empty;
			Size lineSize = availableSize;
			if (lineSize.Width > this.LineWidth)
				lineSize = new Size(LineWidth, availableSize.Height);

			base.Children.Add(this._canvas);
			this.SetCommonProperties();
			Size messageSize = this.MeasureMessageBlock(lineSize);
			// Size.Empty means a file transfer could not be found. In that case no time text or
			// triangle is laid out, and the panel reports no size.
			if (!(messageSize == Size.Empty))
			{
				this.MeasureTimeBlock(messageSize, availableSize);

				// The height is the lowest Bottom among all rectangles, including the time text
				// and the triangles added by MeasureTimeBlock.
				double num;
				if (this._allrects.Count != 0)
					num = this._allrects.Values.Max((Rect a) => a.Bottom);
				else
					num = 0.0;

				double num2 = num;
				return new Size(lineSize.Width, num2);
			}
			return Size.Empty;
		}

		/// <summary>
		/// Sets the panel width, the bubble and triangle colours, and the alignment from the group.
		/// A transparent brush, unlike a null background, makes the empty area hit-testable, so the
		/// context menu opens anywhere on the item.
		/// </summary>
		private void SetCommonProperties()
		{
			base.Width = this.LineWidth;
			this._canvas.Background = this.Scheme.Background;
			this._polyIncoming.Fill = this.Scheme.Background;
			this._polyOutgoing.Fill = this.Scheme.Background;
			this._dateTime.Foreground = AppResources.UiScheme.ChatItem.MessageDateTimeForeground;

			base.HorizontalAlignment = Messages.UIAlign;
			this.Background = AppResources.UiScheme.TransparentClickable;
		}

		/// <summary>
		/// The ref y value (num) carries the running vertical position from one message to the
		/// next. If any file message cannot be found, everything built so far is cleared and
		/// Size.Empty is returned.
		/// </summary>
		private Size MeasureMessageBlock(Size availableSize)
		{
			bool flag = base.Children.Contains(this._canvas);
			if (!flag)
				base.Children.Add(this._canvas);

			double num = 0;
			foreach (InstantMessage current in Messages)
			{
				if (current.IsFileTransfer)
				{
					bool flag2 = this.tryAddFileMessage(availableSize, ref num, current);
					if (flag2)
						continue;

					base.Children.Clear();
					this._allrects.Clear();
					this._canvas.Children.Clear();
					return Size.Empty;
				}
				else
					this.MeasureTextMessage(availableSize, ref num, current);
			}

			double value = 0;

			var ctx = Messages[0].Contact as ContactBase;
			if (ctx != null && ctx.IsChat && Messages.IsIncoming)
			{
				if (!_canvas.Children.Contains(this.DisplayName))
					_canvas.Children.Add(this.DisplayName);

				this.DisplayName.Text = Messages[0].Sender.DisplayName;
				this.DisplayName.Measure(availableSize);
				double xx = 8;
				// The name sits 16 below the text. For file transfers it goes at the fixed 160,
				// just under the 160-high transfer canvas.
				double yy = (num + 16);
				if (Messages.IsFileTransfer)
					yy = 160;
				_allrects.Add(this._displayName, new Rect(xx, yy, _displayName.DesiredSize.Width, _displayName.DesiredSize.Height + 8));
			}

			if (this._allrects.Count != 0)
				value = this._allrects.Values.Max((Rect a) => a.Bottom);
			else
				value = 0;

			double num2 = value;
			// The file-transfer methods have already entered the canvas rectangle, so adding it
			// again here would throw. A text canvas starts 8 lower for incoming messages, clearing
			// the 8-high triangle at y 0.
			if (!Messages.IsFileTransfer)
				this._allrects.Add(this._canvas, new Rect(0.0, (double)(Messages.IsIncoming ? 8 : 0), availableSize.Width, num2));

			this._canvas.Measure(availableSize);
			return new Size(availableSize.Width, num2);
		}

		/// <summary>
		/// The time text sits outside the bubble, with its bottom level with the message block. For
		/// incoming text it starts at LineWidth + 8, for example 348 when the bubble is 340 wide.
		/// For an incoming file it starts at 192 + 8 + 16 = 216, which is 8 past the 208-wide
		/// canvas.
		/// </summary>
		private void MeasureTimeBlock(Size messageSize, Size availableSize)
		{
			bool flag = base.Children.Remove(this._polyIncoming);
			bool flag2 = base.Children.Remove(this._polyOutgoing);
			bool flag3 = base.Children.Contains(this._dateTime);
			if (!flag3)
				base.Children.Add(_dateTime);

			this._dateTime.Text = Messages.Time;
			// Messages flagged EOF keep their time text in the layout but collapsed.
			this._dateTime.Visibility = (Messages[0].Flags & InstantMessageFlags.EOF) != 0 ? Visibility.Collapsed : Visibility.Visible;
			this._dateTime.Measure(availableSize);
			Size desiredSize = this._dateTime.DesiredSize;
			if (Messages.IsIncoming)
			{
				base.Children.Add(_polyIncoming);
				this._polyIncoming.Measure(availableSize);
				this._allrects.Add(this._polyIncoming, new Rect(10, 0, 12, 8));
				double xx = (Messages.IsFileTransfer ? 192 : LineWidth) + OST;
				if (Messages.IsFileTransfer)
					xx += 16;
				_allrects.Add(_dateTime, new Rect(xx, messageSize.Height - desiredSize.Height, desiredSize.Width, desiredSize.Height));
			}
			else
			{
				base.Children.Add(_polyOutgoing);
				this._polyOutgoing.Measure(availableSize);
				this._allrects.Add(this._polyOutgoing, new Rect(base.Width - 22, messageSize.Height, 12, 8));
				double xx = (Messages.IsFileTransfer ? 192 : LineWidth) + OST;
				// For outgoing text this gives -8 - width, which puts the time text 8 left of the
				// bubble. For an outgoing file in portrait it gives 340 - 200 - width - 16 = 124 -
				// width; the canvas starts at 132, so the gap is again 8.
				xx = LineWidth - xx - desiredSize.Width;
				if (Messages.IsFileTransfer)
					xx -= 16;
				_allrects.Add(_dateTime, new Rect(xx, messageSize.Height - desiredSize.Height, desiredSize.Width, desiredSize.Height));
			}
		}
		#endregion

		#region Private Members
		/// <summary>
		/// The message text holds the integer id of the transfer. The direction of the message
		/// decides whether an upload or a download is looked up.
		/// </summary>
		private bool tryAddFileMessage(Size availableSize, ref double y, InstantMessage current)
		{
			int txy = Int32.Parse(current.Text);

			if (current.IsIncoming)
				return tryAddIncomingFileMessage(availableSize, ref y, txy);

			return tryAddOutgoingFileMessage(availableSize, ref y, txy);
		}

		/// <summary>
		/// A missing upload returns false, which empties the whole bubble. The canvas is 208 by 160
		/// and sits at LineWidth - 208, for example 132 in portrait, so the bubble hugs the right
		/// edge. The status, failed and cancelled panels overlap, and the events below switch which
		/// one is visible.
		/// </summary>
		private bool tryAddOutgoingFileMessage(Size availableSize, ref double y, int txy)
		{
			availableSize = new Size(192, availableSize.Height);
			FileUpload upload = FileUploader.Find(txy);

			if (upload != null)
			{
				var img = new Image()
				{
					MaxHeight = 144,
					MaxWidth = 192,
					Stretch = Stretch.None,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					Tag = upload
				};

				var src = NoThumb;
				if (!string.IsNullOrWhiteSpace(upload.ThumbLocation))
				{
					var vm = Data.ViewModel.ImageViewModel.ImageByUriCache(new Uri(upload.ThumbLocation, UriKind.RelativeOrAbsolute));
					vm.BeginLoading();
					src = vm.Bitmap;
				}
				else
				{
					// Until a thumbnail exists, NoThumb is shown. When ThumbCreated fires, the
					// dispatcher swaps in the cached thumbnail and stores its view model in Tag,
					// so a tap then takes the ImageViewModel branch of LinkedImage_Tap.
					EventHandler<EventArgs> thumbCreated = (obj, ea) => Dispatcher.BeginInvoke(() =>
					{
						var thumbUri = Data.ViewModel.ImageViewModel.ImageByUriCache(new Uri(upload.ThumbLocation, UriKind.RelativeOrAbsolute));
						thumbUri.BeginLoading();
						img.Tag = thumbUri;

						img.Source = thumbUri.Bitmap;
					});
					upload.ThumbCreated += thumbCreated;
					_detach.Add(() => upload.ThumbCreated -= thumbCreated);
				}

				img.Source = src;

				img.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(LinkedImage_Tap);
				this._canvas.Children.Add(img);
				img.Measure(availableSize);

				// The 192 by 144 image sits 8 in from the canvas edge, which gives the 208 by 160
				// canvas size.
				this._allrects.Add(img, new Rect(8, 8, 192, 144));


				var pnl = new FileUploadStatusPanel();
				int ph = 35;
				this._canvas.Children.Add(pnl);
				pnl.Width = 192;
				pnl.Height = ph;
				pnl.Measure(availableSize);
				pnl.Upload = upload;
				pnl.UpdateControlsToStateUndispatchered(upload.State);

				var pnlFailed = new FileTransferFailedPanel();
				pnlFailed.Visibility = upload.State == FileUploadState.Failed ? Visibility.Visible : Visibility.Collapsed;
				this._canvas.Children.Add(pnlFailed);
				pnlFailed.Width = 192;
				pnlFailed.Measure(availableSize);

				var pnlCancelled = new FileTransferCancelledPanel();
				pnlCancelled.Visibility = upload.State == FileUploadState.Cancelled ? Visibility.Visible : Visibility.Collapsed;
				this._canvas.Children.Add(pnlCancelled);
				pnlCancelled.Width = 192;
				pnlCancelled.Measure(availableSize);

				// Both handlers go through the dispatcher before touching the panels. Each one
				// shows its own panel, hides the other two and requests an arrange.
				var failed = new EventHandler<UploadFailedEventArgs>((object failObj, UploadFailedEventArgs failEa) => Dispatcher.BeginInvoke(() =>
					{
						pnlFailed.Visibility = Visibility.Visible;
						pnl.Visibility = Visibility.Collapsed;
						pnlCancelled.Visibility = Visibility.Collapsed;
						InvalidateArrange();
					}));
				var cancelled = new EventHandler<EventArgs>((object cancelObj, EventArgs cancelEa) => Dispatcher.BeginInvoke(() =>
						{
							pnlCancelled.Visibility = Visibility.Visible;
							pnl.Visibility = Visibility.Collapsed;
							pnlFailed.Visibility = Visibility.Collapsed;
							InvalidateArrange();
						}));
				upload.Failed += failed;
				upload.Cancelled += cancelled;
				_detach.Add(() => { upload.Failed -= failed; upload.Cancelled -= cancelled; });

				// Retry hangs only on panels created in this measure, which the next measure
				// discards, so it is not put in _detach.
				EventHandler<EventArgs> retryClicked = (retryObj, retryEa) =>
					{
						FileUploader.Retry(upload);
						pnlFailed.Visibility = Visibility.Collapsed;
						pnlCancelled.Visibility = Visibility.Collapsed;
						pnl.Visibility = Visibility.Visible;
						pnl.UpdateControlsToStateUndispatchered(upload.State);
						InvalidateArrange();
					};
				pnlFailed.RetryClicked += retryClicked;
				pnlCancelled.RetryClicked += retryClicked;

				// The status panel goes at y 144 - 35 + 8 = 117, so its bottom is at 152, level
				// with the bottom of the image.
				this._allrects.Add(pnlFailed, new Rect(8, 144 - pnlFailed.Height + 14, pnlFailed.Width, pnlFailed.Height));
				this._allrects.Add(pnlCancelled, new Rect(8, 144 - pnlCancelled.Height + 13, pnlCancelled.Width, pnlCancelled.Height));
				this._allrects.Add(pnl, new Rect(8, (144 - ph) + 8, pnl.Width, ph));
				this._allrects.Add(_canvas, new Rect(LineWidth - 192 - 16, 0, 208, 160));

				return true;
			}

			return false;
		}

		/// <summary>
		/// If the cell throws while it is being built after the download was found, the download's
		/// text is laid out as a link instead and still counts as added. A null download makes the
		/// first member access throw, and the method returns false.
		/// </summary>
		private bool tryAddIncomingFileMessage(Size availableSize, ref double y, int txy)
		{
			availableSize = new Size(192, availableSize.Height);
			FileTransferCellViewModel download = null;
			try
			{
				download = FileTransferCellViewModel.FindTransferItem(txy);
				var img = new Image()
				{
					Width = 192,
					Height = 144,
					Stretch = Stretch.None,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					Source = download.Thumbnail
				};
				// The flag belongs to this measure's closure, so progress events request at most
				// one arrange until the next measure builds a new handler.
				bool arrangeRequested = false;
				var imageProgress = new EventHandler<DataEventArgs<double>>((obj, ea) =>
				{
					if (!arrangeRequested)
					{
						Dispatcher.BeginInvoke(() => InvalidateArrange());
						arrangeRequested = true;
					}
				});
				download.ImageProgress += imageProgress;
				_detach.Add(() => download.ImageProgress -= imageProgress);
				img.Tag = download;
				img.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(LinkedImage_Tap);
				this._canvas.Children.Add(img);
				img.Measure(availableSize);
				this._allrects.Add(img, new Rect(8, 8, 192, 144));

				var pnl = new FileDownloadStatusPanel();
				this._canvas.Children.Add(pnl);
				pnl.Width = 192;
				pnl.Height = 35;
				pnl.Measure(availableSize);
				pnl.FileDownloadInfo = download;
				pnl.UpdateControlsToState();

				var textChanged = new EventHandler<EventArgs>((obj, ea) => Dispatcher.BeginInvoke(() =>
					{
						img.Source = download.Thumbnail;
						pnl.UpdateControlsToState();
						InvalidateArrange();
					}));
				download.TextChanged += textChanged;
				_detach.Add(() => download.TextChanged -= textChanged);

				var pnlFailed = new FileTransferFailedPanel();
				// The failed panel shows for an error only when the download is not link-only.
				pnlFailed.Visibility = (download.HasError && !download.IsLinkOnly) ? Visibility.Visible : Visibility.Collapsed;
				this._canvas.Children.Add(pnlFailed);
				pnlFailed.Width = 192;
				pnlFailed.Measure(availableSize);

				var imageError = new EventHandler<EventArgs>((object failObj, EventArgs failEa) => Dispatcher.BeginInvoke(() =>
					{
						pnl.Visibility = Visibility.Collapsed;
						pnlFailed.Visibility = Visibility.Visible;
						pnlFailed.InvalidateArrange();
						InvalidateArrange();
					}));
				download.ImageError += imageError;
				_detach.Add(() => download.ImageError -= imageError);

				EventHandler<EventArgs> retryClicked = (retryObj, retryEa) =>
					{
						download.RequestDownload(true);
						pnl.Visibility = Visibility.Visible;
						pnl.UpdateControlsToState();
						pnlFailed.Visibility = Visibility.Collapsed;
						InvalidateArrange();
					};
				pnlFailed.RetryClicked += retryClicked;

				// Tapping the image does nothing once the file is loaded, or if it is not an
				// image, or if it is only a link. After an error, a tap restarts the download and
				// swaps the panels back. Otherwise a tap starts a download that has not begun.
				// LinkedImage_Tap, attached above, runs for the same tap.
				img.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>((obj, ea) =>
					{
						if (download.FileLoaded || download.IsNotImage || download.IsLinkOnly)
							return;

						if (download.HasError)
						{
							download.RequestDownload(true);
							pnl.Visibility = Visibility.Visible;
							pnl.UpdateControlsToState();
							pnlFailed.Visibility = Visibility.Collapsed;
							InvalidateArrange();
						}
						else if (!download.CreateStarted)
						{
							download.RequestDownload(true);
							pnl.UpdateControlsToState();
							InvalidateArrange();
						}
					});

				this._allrects.Add(pnlFailed, new Rect(8, 144 - pnlFailed.Height + 14, pnlFailed.Width, pnlFailed.Height));
				this._allrects.Add(pnl, new Rect(8, 144 - pnl.Height + 8, pnl.Width, pnl.Height));

				// The extra 28 leaves room for the display name that MeasureMessageBlock places at
				// y 160 in group chats.
				int rheight = 160;

				var ctx = Messages[0].Contact as ContactBase;
				if (ctx != null && ctx.IsChat && Messages.IsIncoming)
				{
					rheight += 28; // Space for display name
				}

				this._allrects.Add(this._canvas, new Rect(0, 8, 208, rheight));

				return true;
			}
			catch
			{
				if (download != null)
				{
					// ye is passed as the x position, so the link text starts 8 in.
					double ye = 8;
					MessageInstant(download.Text, 0, download.Text.Length, availableSize, AppFontDescription.LinkText, ref ye, ref y, 32.333, new MessageLink(new Uri(download.Text)));
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The action depends on the type in Tag. An ImageViewModel opens the image viewer. A
		/// download opens the viewer once loaded, or the browser. An upload opens the viewer once
		/// it has a Location. Cast and null-reference exceptions are swallowed, so a failed tap
		/// does nothing.
		/// </summary>
		private void LinkedImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			try
			{
				var img = (Image)sender;

				var attr = (img.Tag as Data.ViewModel.ImageViewModel);
				if (attr != null)
				{
					Helper.Navigate.ToImageViewer(null as Uri, attr.OriginalUri);
					return;
				}

				var downloadEntry = img.Tag as FileTransferCellViewModel;
				if (downloadEntry != null)
				{
					if (downloadEntry.FileLoaded)
					{
						var frame = Application.Current.RootVisual as PhoneApplicationFrame;
						frame.Navigate(new Uri("/Core;component/UI/ImageViewerPage.xaml?DownloadID=" + downloadEntry.Identifier, UriKind.Relative));
						return;
					}

					// The tap continues to the browser only for a link-only download, or for a
					// non-image whose info is ready.
					if ((!downloadEntry.IsNotImage || !downloadEntry.IsInfoReady) && !downloadEntry.IsLinkOnly)
						return;

					var browserTask = new WebBrowserTask();
					string url = downloadEntry.Text;
					// The query suffix is stripped for the browser; for example
					// "…/f?json=1&meta=1" becomes "…/f". A link-only entry uses its text
					// unchanged.
					if (url.EndsWith("?json=1&meta=1"))
						url = url.Substring(0, url.LastIndexOf("?json=1&meta=1"));
					if (downloadEntry.IsLinkOnly)
						url = downloadEntry.Text;
					browserTask.Uri = new Uri(url);
					browserTask.Show();
				}
				else if (img.Tag is FileUpload)
				{
					FileUpload upload = (FileUpload)img.Tag;

					if (string.IsNullOrWhiteSpace(upload.Location))
						return; // Still uploading

					var frame = Application.Current.RootVisual as PhoneApplicationFrame;
					frame.Navigate(new Uri("/Core;component/UI/ImageViewerPage.xaml?UploadID=" + upload.ID, UriKind.Relative));
				}
			}
			catch (InvalidCastException) { }
			catch (NullReferenceException) { }
		}
		/// <summary>
		/// Adds one text block for a single line segment. The rectangle is 8 lower and 8 taller
		/// than the text. The width is returned so the caller can continue x after it.
		/// </summary>
		private double MessageInstant(double x, double y, Size size, AppFontDescription fontDesc, string text, MessageLink link)
		{
			var line = new TextBlock();

			fontDesc.ApplyTo(line);
			line.Text = text;
			line.Foreground = this.Scheme.Foreground;
			this._canvas.Children.Add(line);
			line.Measure(size);
			_allrects.Add(line, new Rect(x, y + 8, line.DesiredSize.Width, line.DesiredSize.Height + 8));

			if (link != null)
				link.ApplyToElement(line);

			return line.DesiredSize.Width;
		}
		/// <summary>
		/// Wraps text[startLoc..endLoc) into lines that are at most size.Width - 16 wide, for
		/// example 324 on a 340 line. x tracks the pen position. originX is where the current
		/// segment is drawn: the caller's x on the first line, 8 on later ones. On return, x and y
		/// point just past the last segment, so smileys and links can continue on the same line.
		/// </summary>
		private void MessageInstant(string text, int startLoc, int endLoc, Size size, AppFontDescription fonts, ref double x, ref double y, double lineHeight = 32.333, MessageLink mlink = null)
		{
			double margin = size.Width - 16;

			double textWidth = margin;

			double originX = x;

			int lastcheck = startLoc;
			for (int i = startLoc; i < endLoc; ++i)
			{
				var chr = text[i];

				if (chr == '\n')
				{
					// A newline always advances y, so an empty line still takes up height.
					if (i > lastcheck)
						MessageInstant(originX, y, size, fonts, text.Substring(lastcheck, i - lastcheck), mlink);

					lastcheck = i + 1;
					y = y + lineHeight;
					x = 0;
					originX = 8;
					continue;
				}

				double lenn;
				try
				{
					lenn = x + fonts.CharacterWidths[chr];
				}
				catch
				{
					if (chr != '\t')
					{
						double spaceLength = fonts.GetCharacterWidth(chr);

						lenn = x + spaceLength;
					}
					else
					{
						double spaceLength = fonts.GetCharacterWidth(' ');
						double qubitLength = spaceLength * 4;

						// ((x/q)+1)*q equals x + q, so a tab advances by four space widths,
						// truncated to a whole number by the cast.
						lenn = (ushort)(((x / qubitLength) + 1) * qubitLength);
					}
				}

				// A character that does not fit starts a wrap. The scan skips spaces, runs to the
				// end of the current word, and measures the segment from lastcheck.
				if (lenn <= textWidth)
				{
					x = lenn;
					continue;
				}

				// WRAP!
				int wrapStart = i;

				// SKIP spaces
				while (i < endLoc)
				{
					chr = text[i];

					if (!char.IsWhiteSpace(chr) || chr == '\n')
						break;
					i++;
				}
				while (i < endLoc && !char.IsWhiteSpace(text[i]))
					i++;
				var testCharSize = fonts.MeasureString(text.Substring(lastcheck, i - lastcheck));

				double nextAtStr = originX + testCharSize.Width;
				if (nextAtStr > textWidth)
				{
					// NOT FIT!
					i--;
					// If the segment overflows, the cut backs up to the last whitespace. With no
					// whitespace in the segment, the word is cut at the first character that
					// overflowed (wrapStart). Whitespace after the cut stays on the emitted line.
					while (i > lastcheck && !char.IsWhiteSpace(text[i]))
						i--;

					// WHOLE WORD SHIFT!
					if (i == lastcheck)
						i = wrapStart;
				}
				while (i < endLoc && char.IsWhiteSpace(text[i]))
					i++;

				MessageInstant(originX, y, size, fonts, text.Substring(lastcheck, i - lastcheck), mlink);
				lastcheck = i;
				y = y + lineHeight;
				x = 0;
				originX = 8;
			}
			if (endLoc > lastcheck)
				x = (MessageInstant(originX, y, size, fonts, text.Substring(lastcheck, endLoc - lastcheck), mlink) + originX);
			originX = 8;
		}
		/// <summary>
		/// A smiley rectangle gets the same 8 extra height as a text block.
		/// </summary>
		private void AddSmile(double x, double y, Size size, SmileElement se)
		{
			_canvas.Children.Add(se);
			_allrects.Add(se, new Rect(x, y, se.Width, se.Height + 8));
		}

		/// <summary>
		/// Normalises CRLF and CR to LF, then lays out the text between regex matches. A match
		/// whose value equals a smiley Alt becomes a SmileElement. First throws for any other
		/// match, which sends it to the catch that builds a link. Every message ends one line step
		/// lower.
		/// </summary>
		private void MeasureTextMessage(Size availableSize, ref double y, InstantMessage current)
		{
			string text = current.Text.Replace("\r\n", "\n").Replace('\r', '\n');

			double x = 8;
			int startLoc = 0;

			var matches = MessageRegex.Matches(text);

			var nextIsSmile = false;
			var wasSmile = false;
			foreach (Match @match in matches)
			{
				int smileIndex = @match.Index;
				if (smileIndex > startLoc)
					MessageInstant(text, startLoc, smileIndex, availableSize, AppFontDescription.MessageText, ref x, ref y, nextIsSmile ? 40 : 32.333);

				try
				{
					var smile = SmilesData.AllSmiles.Where(_ => _.Alt == @match.Value).First();

					var element = new SmileElement()
					{
						SmileData = smile,
					};
					// A smiley takes 40 plus an 8 gap. For example, at x 300 on a 340 line, 300 +
					// 48 + 8 = 356 exceeds 340, so the smiley moves to the next line at OST and x
					// becomes 48.
					double BaselineSmileWidth = x + 40 + 8;

					if (BaselineSmileWidth + 8 > availableSize.Width)
					{
						y = y + (nextIsSmile ? 40 : 32.333);
						AddSmile(OST, y, availableSize, element);
						x = 48;
						wasSmile = true;
					}
					else
					{
						if (x == 0)
							x += 8;
						AddSmile(x, y, availableSize, element);
						x = BaselineSmileWidth;
						wasSmile = true;
					}
					startLoc = smileIndex + @match.Length;
				}
				catch
				{
					var linkLength = @match.Length;
					try
					{
						for (; linkLength > 0 && @match.Value[linkLength - 1] == '.'; linkLength--) ;

						var link = (linkLength == @match.Length) ? @match.Value : @match.Value.Substring(0, linkLength);
						if (link.StartsWith("www.", StringComparison.InvariantCultureIgnoreCase))
							link = "http://" + link;

						var uri = new Uri(link, UriKind.Absolute);

						var clickable = new MessageLink(uri);

						MessageInstant(text, smileIndex, @match.Index + linkLength, availableSize, AppFontDescription.LinkText, ref x, ref y, 32.333, clickable);
					}
					catch
					{
						// If the link is not a valid absolute URI, the matched text is laid out as
						// plain message text.
						MessageInstant(@match.Value, 0, @match.Length, availableSize, AppFontDescription.MessageText, ref x, ref y);
					}
					startLoc = smileIndex + linkLength;
				}
				// Carries a smiley forward by one match: the text run after a smiley, and a smiley
				// wrapped after one, step down 40 instead of 32.333.
				nextIsSmile = wasSmile;
				wasSmile = false;
			}

			MessageInstant(text, startLoc, text.Length, availableSize, AppFontDescription.MessageText, ref x, ref y);

			y = y + 32.333;
		}
		#endregion

		/// <summary>
		/// itemCopy is the menu itself, so the whole menu is enabled or disabled. Text groups are
		/// always enabled. A file transfer is enabled only when the download's info is ready, or
		/// when the upload has reached MessageSent.
		/// </summary>
		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			var contextMenu = sender as ContextMenu;
			var itemCopy = contextMenu;
			bool isEnabled = true;
			itemCopy.IsEnabled = isEnabled;

			int txy = 0;

			if (!Messages[0].IsFileTransfer)
				return;

			if (Messages[0].IsIncoming
				&& (int.TryParse(Messages[0].Text, out txy)))
			{
				var download = FileTransferCellViewModel.FindTransferItem(txy);
				if (download == null || !download.IsInfoReady)
					itemCopy.IsEnabled = false;
			}

			if ((Messages[0].IsOutgoing)
				&& (int.TryParse(Messages[0].Text, out txy)))
			{
				FileUpload upload = FileUploader.Find(txy);

				if (upload == null || upload.State != FileUploadState.MessageSent)
					itemCopy.IsEnabled = false;
			}
		}

		private void MI_Copy_Click(object sender, RoutedEventArgs e)
		{
			this.Messages.RepeatToClipboard();
		}

		/// <summary>
		/// Reset is queued through the dispatcher, so the rebuild runs on the UI thread.
		/// </summary>
		private void SettingsUpdated(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(() =>
				{
					Reset();
				});
		}

		private void messages_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			Dispatcher.BeginInvoke(() =>
				{
					Reset();
				});
		}

		/// <summary>
		/// Width and Reset are applied only when the orientation really changes; the Loaded call
		/// with an unchanged orientation just invalidates. Any exception is swallowed.
		/// </summary>
		void ChatItem_OrientationChanged(object sender, OrientationChangedEventArgs e)
		{
			try
			{
				var oldOrientation = _pageOrientation;
				_pageOrientation = e.Orientation;
				if (oldOrientation != _pageOrientation)
				{
					Width = LineWidth;
					Reset();
				}
				InvalidateMeasure();
				InvalidateArrange();
			}
			catch (Exception) { }
		}
	}
}
