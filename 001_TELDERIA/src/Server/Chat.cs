// Saved state of an open chat (missing from the tree; written from AppDataWriter.Write(Dictionary<int, Chat>)).
using System;

namespace TELDERIA.Server
{
    /// <summary>
    /// Состояние открытого чата с контактом, в том виде, в каком его сохраняет
    /// AppDataWriter.Write(Dictionary&lt;int, Chat&gt;).
    /// </summary>
    public class Chat
    {
        /// <summary>
        /// Контакт чата.
        /// </summary>
        public ContactBase Contact;

        /// <summary>
        /// Набранный, но не отправленный текст.
        /// </summary>
        public string unsentMessage;
        public bool currentMessageWasHere;

        /// <summary>
        /// Число сообщений в чате.
        /// </summary>
        public uint Messages;
        public int inputUpdateTimer;
        public bool userTyping;
        public int Flags;
        public TELDERIA.Server.Wim.TypingStatus State;
        public int currentUserTypingCondition;
        public int uniqueNewMessageLoadingTicket;
        public int ltimer;

        /// <summary>
        /// Последнее сообщение чата, его время и id.
        /// </summary>
        public bool hasLastMessage;
        public string lastMessage;
        public DateTime LastMessageTime;
        public long LastMessageId;
    }
}
