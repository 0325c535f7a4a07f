/*
 * Groups consecutive instant messages for display as one block and relays their changes upward.
 * Membership changes keep each message's Parent pointing at this group, so a message's Text setter
 * ends in PushUpdated and raises Updated, as adding or removing messages does. The display
 * properties take direction and file-transfer state from the first message, so a group must hold
 * at least one message before they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using TELDERIA.Server.FilesTeldeRia;
using System.ComponentModel;
using System.Linq;

namespace TELDERIA.Server
{
    /// <summary>
    /// Группа IM.
    /// </summary>
    public class InstantMessagesGroup : ObservableCollection<InstantMessage>
    {
		private DateTime dateTime;
        public ContactBase Chat;

        /// <summary>
        /// Индекс в списке.
        /// </summary>
        public int Index;
        /// <summary>
        /// Attaches the handler that keeps Parent in sync and raises Updated on every later change.
        /// </summary>
        public InstantMessagesGroup()
        {
            this.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(InstantMessagesGroup_CollectionChanged);
        }
        /// <summary>
        /// The base constructor copies the sequence without raising CollectionChanged, and the
        /// handler is attached only afterwards, so Parent is set by hand for the starting messages.
        /// </summary>
        public InstantMessagesGroup(IEnumerable<InstantMessage> data) : base(data)
        {
            foreach (InstantMessage im in data)
            {
                im.Parent = this;
            }

            this.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(InstantMessagesGroup_CollectionChanged);
        }

		private IContactCommonInfo sender;
		public IContactCommonInfo Sender
		{
			get
			{
				return this.sender;
			}

			set
			{
				this.sender = value;
			}
		}

		public DateTime DateTime
		{
			get
			{
				return this.dateTime;
			}
			set
			{
				dateTime = value;
				// Time is computed from dateTime, so bindings to Time are told to refresh whenever
				// the date changes.
				OnPropertyChanged(new PropertyChangedEventArgs("Time"));
			}
		}

        public string Time 
        { 
            get 
            {
                DateTime now = DateTime.Now;

                // A message from another day shows date and time on two lines; one from today
                // shows only the time.
                if (dateTime.Date != now.Date)
                {
                    return dateTime.ToShortDateString() + '\n' + dateTime.ToShortTimeString();
                }
                else
                {
                    return dateTime.ToShortTimeString();
                }
            }
        }

		/// <summary>
		/// Reads only the first message; if it carries the EOF flag, IsIncoming and IsOutgoing are
		/// both false, so it aligns right and both visibility properties below are Collapsed.
		/// </summary>
		public HorizontalAlignment UIAlign { get { return this[0].IsIncoming ? HorizontalAlignment.Left : HorizontalAlignment.Right; } }
        public bool IsIncoming { get { return this[0].IsIncoming; } }
        /// <summary>
        /// Outgoing groups get the larger gap above, incoming groups the larger gap below.
        /// </summary>
        internal static Thickness itemOutgoingMargin = new Thickness(12, 12, 12,  4);
        internal static Thickness itemIncomingMargin = new Thickness(12, 4,  12, 12);
		internal static Brush flashBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0));

		public Thickness UIMargin { get { return this[0].IsIncoming ? itemIncomingMargin : itemOutgoingMargin; } }

        /// <summary>
        /// Форматирует для отображения в UI, в Incoming или в Outgoing.
        /// </summary>
		public Visibility UIIsIncoming { get { return this[0].IsIncoming ? Visibility.Visible : Visibility.Collapsed; } }
        /// <summary>
        /// Форматирует для отображения в UI, в Incoming или в Outgoing.
        /// </summary>
		public Visibility UIIsOutgoing { get { return this[0].IsOutgoing ? Visibility.Visible : Visibility.Collapsed; } }

		public bool IsFileTransfer { get { return this[0].IsFileTransfer; } }

        private void InstantMessagesGroup_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removed messages lose their back-reference, so their later Text edits no longer
            // raise this group's Updated.
            if (e.OldItems != null)
            {
                foreach (InstantMessage im in e.OldItems)
                {
                    im.Parent = null;
                }
            }

            if (e.NewItems != null)
            {
                foreach (InstantMessage im in e.NewItems)
                {
                    im.Parent = this;
                }
            }

            this.PushUpdated();
        }

		private EventHandler Updated_;
		public event EventHandler Updated
		{
			add
			{
				EventHandler eh = Updated_;
				EventHandler eh2;
				// Retries when CompareExchange finds another thread swapped the delegate between
				// the read and the write, so no concurrent subscription is lost.
				do
				{
					eh2 = eh;
					EventHandler eh3 = (EventHandler)Delegate.Combine(eh2, value);
					eh = Interlocked.CompareExchange<EventHandler>(ref Updated_, eh3, eh2);
				} while (eh != eh2);
			}
			remove
			{
				EventHandler eh = Updated_;
				EventHandler eh2;
				do
				{
					eh2 = eh;
					EventHandler eh3 = (EventHandler)Delegate.Remove(eh2, value);
					eh = Interlocked.CompareExchange<EventHandler>(ref Updated_, eh3, eh2);
				} while (eh != eh2);
			}
		}

        internal void PushUpdated()
        {
			// Copies the field first so a subscriber removed on another thread cannot leave the
			// call on null.
			EventHandler eh = this.Updated_;
			if (eh != null)
				eh(this, EventArgs.Empty);
        }

		internal void TryCopyLink()
		{
			int FileId = -1;

			// For an outgoing file, Text holds the upload id; the method returns here even when no
			// upload or friendly link is found, copying nothing.
			if (this[0].IsOutgoing && this[0].IsFileTransfer && int.TryParse(this[0].Text, out FileId))
			{
				FileUpload upload = FileUploader.Find(FileId);
				if (upload != null && !string.IsNullOrEmpty(upload.FriendlyLink))
					Clipboard.SetText(upload.FriendlyLink);
				return;
			}

			if (this[0].IsIncoming && this[0].IsFileTransfer && int.TryParse(this[0].Text, out FileId))
			{
				var mlr_file = FileTransferCellViewModel.FindTransferItem(FileId);
				if (mlr_file == null)
					return;

				string downloadPath = mlr_file.Text;

				// Strips the metadata query, so "path?json=1&meta=1" becomes "path".
				if (downloadPath.EndsWith("?json=1&meta=1"))
				{
					downloadPath = downloadPath.Substring(0, downloadPath.LastIndexOf("?json=1&meta=1"));
				}

				Clipboard.SetText(downloadPath);
				return;
			}

			// Any other group, including a file transfer whose Text is not a number, copies all
			// message texts joined by line breaks.
			Clipboard.SetText(String.Join(Environment.NewLine, this.Select((im) => im.Text)));
		}

		/// <summary>
		/// Копирует в буфер обмена ссылку на файл или текст группы (см. TryCopyLink()).
		/// </summary>
		internal void Copy() { TryCopyLink(); }
		internal void RepeatToClipboard() { TryCopyLink(); }

        public override string ToString()
        {
            if (this.Sender == null)
                return "";

            return string.Format("{0}: {1}",
                this.Sender.DisplayName,
                String.Join("\n", this.Select((im) => im.Text))
            );
        }
    }
}
