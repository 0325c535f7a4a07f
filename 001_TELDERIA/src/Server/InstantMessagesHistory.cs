using System.Collections.ObjectModel;

namespace TELDERIA.Server
{
    /// <summary>
    /// История переписки с контактом: подряд идущие сообщения одного отправителя собираются в группу.
    /// </summary>
    public class InstantMessagesHistory : ObservableCollection<InstantMessagesGroup>
    {
        readonly ContactBase m_Chat;

        public InstantMessagesHistory(ContactBase chat)
        {
            m_Chat = chat;
        }

        /// <summary>
        /// Число групп сообщений.
        /// </summary>
        public int InnerCount
        {
            get { return Count; }
        }

        /// <summary>
        /// Adds the message to the last group when that group has the same sender and neither is
        /// a file transfer; otherwise opens a new group. A message already in a group is skipped,
        /// so adding the same message twice keeps one copy.
        /// </summary>
        public void Add(InstantMessage im)
        {
            if (im == null || im.Parent != null)
                return;
            lock (this)
            {
                var last = Count > 0 ? this[Count - 1] : null;
                if (last == null || last.Count == 0 || !Equals(last.Sender, im.Sender) || last.IsFileTransfer || im.IsFileTransfer)
                {
                    last = new InstantMessagesGroup { Chat = m_Chat, Sender = im.Sender, DateTime = im.DateTime, Index = Count };
                    Add(last);
                }
                last.Add(im);
            }
        }
    }
}
