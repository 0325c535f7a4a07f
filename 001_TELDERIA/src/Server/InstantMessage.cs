using System;

namespace TELDERIA.Server
{
    /// <summary>
    /// IM.
    /// </summary>
    public class InstantMessage
    {
        /// <summary>
        /// Outside code cannot set the flags directly. They change only in the constructor and
        /// through the bool properties below.
        /// </summary>
        private InstantMessageFlags flags;
        /// <summary>
        /// Id сообщения. Внутренний айдишник для нумерации IM внутри списка - ИНДЕКС в списке.
        /// </summary>
        public uint Index;

        /// <summary>
        /// Контакт.
        /// </summary>
        public IContactCommonInfo Contact;

        /// <summary>
        /// Флаги.
        /// </summary>
        public InstantMessageFlags Flags { get { return this.flags; } }

        /// <summary>
        /// Текст.
        /// </summary>
        private string text;
        /// <summary>
        /// Текст.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
                // Of all the members, only Text notifies the parent group. Changes to Sender,
                // DateTime or the flags raise no Updated.
                PushUpdated();
            }
        }

        /// <summary>
        /// Группа.
        /// </summary>
        public InstantMessagesGroup Parent;

        private IContactCommonInfo sender;
        /// <summary>
        /// От кого.
        /// </summary>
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

        private DateTime dateTime;
        /// <summary>
        /// Дата.
        /// </summary>
        public DateTime DateTime                    
        {
            get
            {
                return this.dateTime;
            }

            set
            {
                this.dateTime = value;
            }
        }

        public InstantMessage() { }
        /// <summary>
        /// Инициализация.
        /// </summary>
        /// <param name="Contact">Контакт.</param>
        /// <param name="Sender">Контакт-отправитель.</param>
        /// <param name="DateTime">Дата.</param>
        /// <param name="Text">Текст.</param>
        /// <param name="Flags">Флаги.</param>
        internal InstantMessage(IContactCommonInfo Contact, IContactCommonInfo Sender, DateTime DateTime, string Text, InstantMessageFlags Flags)
        {
            this.Contact = Contact;
            this.Sender = Sender;
            this.DateTime = DateTime;
            // This goes through the property, so PushUpdated runs. Parent is still null at this
            // point, so nothing is raised.
            this.Text = Text;
            this.flags = Flags;
        }

        public static void InitStatic()
        {
        }

        /// <summary>
        /// Является ли передачей файла.
        /// </summary>
        public virtual bool IsFileTransfer
        {
            get
            {
                return ((this.flags & InstantMessageFlags.FileTransfer) == InstantMessageFlags.FileTransfer);
            }
            set
            {
                if (value)
                    this.flags |= InstantMessageFlags.FileTransfer;
                else
                    this.flags &= ~InstantMessageFlags.FileTransfer;
            }
        }
        /// <summary>
        /// Входящее ли сообщение.
        /// </summary>
        public bool IsIncoming
        {
            get
            {
                // With EOF set, a message is neither incoming nor outgoing, whatever the Incoming
                // bit says.
                if ((flags & InstantMessageFlags.EOF) == InstantMessageFlags.EOF)
                    return false;
                else
                    return (flags & InstantMessageFlags.Incoming) == InstantMessageFlags.Incoming;
            }
            private set
            {
                if (value)
                    this.flags |= InstantMessageFlags.Incoming;
                else
                    this.flags &= ~InstantMessageFlags.Incoming;
            }
        }
        /// <summary>
        /// Исходящее ли сообщение.
        /// </summary>
        public bool IsOutgoing
        {
            get
            {
                if ((flags & InstantMessageFlags.EOF) == InstantMessageFlags.EOF)
                    return false;
                else
                    return (flags & InstantMessageFlags.Incoming) != InstantMessageFlags.Incoming;
            }
            private set
            {
                // Outgoing has no flag of its own. It is just the Incoming bit cleared.
                this.IsIncoming = !value;
            }
        }

        public override string ToString()
        {
            // Sender must be set, or this throws NullReferenceException.
            return this.Sender.DisplayName + ": " + this.Text;
        }

		/// <summary>
		/// Доставлено ли сообщение.
		/// </summary>
		public virtual bool IsDelivered 
		{ 
			get 
			{
				return ((this.flags & InstantMessageFlags.Delivered) == InstantMessageFlags.Delivered);
			}
			set
			{
				if (value)
					this.flags |= InstantMessageFlags.Delivered;
				else
					this.flags &= ~InstantMessageFlags.Delivered;
			}
		}

        /// <summary>
        /// Сообщает о том, что IM обновлено, при этом происходит PushUpdated() в родительской группе.
        /// </summary>
        internal void PushUpdated()
        {
            // Parent is read once into a local, so it cannot turn null between the check and the
            // call.
            InstantMessagesGroup group = this.Parent;

            if (group != null)
            {
                group.PushUpdated();
            }
        }

        /// <summary>
        /// Сообщает об изменении свойств IM (то же, что PushUpdated()).
        /// </summary>
        protected void NotifyPropertyChanged()
        {
            PushUpdated();
        }
    }
}
