namespace TELDERIA.Server
{
    using System;
    using System.Linq;
    using TELDERIA.Data;
    using TELDERIA.Server.Torvono;

    /// <summary>
    /// Класс для сообщения
    /// </summary>
    class TorvonoInstantMessage : InstantMessage
    {
        /// <summary>
        /// Флаги сообщения
        /// </summary>
        readonly uint flags;

        /// <summary>
        /// Идентификатор сообщения в очереди
        /// </summary>
        readonly uint queuePosition;

        /// <summary>
        /// Результат доставки
        /// </summary>
        TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS deliveryStatus;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="from">Объект контакта отправителя</param>
        /// <param name="to">Объект получателя</param>
        /// <param name="flags">Флаги сообщения</param>
        /// <param name="dateTime">Время отправки сообщения</param>
        /// <param name="msg">Текст сообщения</param>
        /// <param name="messageFlag">Тип сообщения</param>
        /// <param name="queuePosition">Идентификатор в очереди</param>
        public TorvonoInstantMessage(ContactBase from, IContactCommonInfo to, uint flags, DateTime dateTime, string msg, InstantMessageFlags messageFlag, uint queuePosition = 0)
            : base(from, to, dateTime, msg, messageFlag)
        {
            this.flags = flags;
            this.queuePosition = queuePosition;

            // A queue position of 0 marks the message as already delivered; any other value starts
            // it as in progress until an acknowledgement sets the status.
            DeliveryStatus = queuePosition == 0 ? TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS.MESSAGE_DELIVERED : TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS._InProgress;
        }

        /// <summary>
        /// Получает значение флага 0x00000001
        /// </summary>
        public bool Offline
        {
            get
            {
                return (flags & 0x00000001u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000004
        /// </summary>
        public bool NoReceipt
        {
            get
            {
                return (flags & 0x00000004u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000008
        /// </summary>
        public bool Authorize
        {
            get
            {
                return (flags & 0x00000008u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000040
        /// </summary>
        public bool SystemMessage
        {
            get
            {
                return (flags & 0x00000040u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000080
        /// </summary>
        public bool Rtf
        {
            get
            {
                return (flags & 0x00000080u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000200
        /// </summary>
        public bool Contact
        {
            get
            {
                return (flags & 0x00000200u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00000400
        /// </summary>
        public bool Notify
        {
            get
            {
                return (flags & 0x00000400u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00001000
        /// </summary>
        public bool Multicast
        {
            get
            {
                return (flags & 0x00001000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00002000
        /// </summary>
        public bool SmsDeliveryReport
        {
            get
            {
                return (flags & 0x00002000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00004000
        /// </summary>
        public bool Alarm
        {
            get
            {
                return (flags & 0x00004000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00008000
        /// </summary>
        public bool Flash
        {
            get
            {
                return (flags & 0x00008000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00010000
        /// </summary>
        public bool Spam
        {
            get
            {
                return (flags & 0x00010000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00200000
        /// </summary>
        public bool Cp1251
        {
            get
            {
                return (flags & 0x00200000u) != 0;
            }
        }

        /// <summary>
        /// Получает значение флага 0x00400000
        /// </summary>
        public bool Chat
        {
            get
            {
                return (flags & 0x00400000u) != 0;
            }
        }

        /// <summary>
        /// Получает, устанавливает статус доставки сообщения
        /// </summary>
        public TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS DeliveryStatus
        {
            get
            {
                return deliveryStatus;
            }

            set
            {
                deliveryStatus = value;
                // IsDelivered is derived here, so change the status only through this setter to
                // keep the two in step.
                IsDelivered = value == TorvonoProfile.TORVONO_CS_MESSAGE_ACK_STATUS.MESSAGE_DELIVERED;

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Получает идентификатор сообщения в очереди
        /// </summary>
        public uint QueuePosition
        {
            get
            {
                return queuePosition;
            }
        }

        /// <summary>
        /// Формирует смайлы с алтернативным значением
        /// </summary>
        /// <param name="text">Текст сообщения</param>
        /// <returns>Отфильтрованное сообщение</returns>
        public static string FormatSmilesFromTorvonoToMai(string text)
        {
            int lastPosition = 0;
            // Each <SMILE>...</SMILE> block is replaced by plain text; an unclosed tag stops
            // processing and leaves the rest as it is.
            while ((lastPosition = text.IndexOf("<SMILE>", lastPosition)) != -1)
            {
                int endSmileTagPosition = text.IndexOf("</SMILE>", lastPosition);
                if (endSmileTagPosition == -1)
                {
                    break;
                }

                // 7 is the length of "<SMILE>", so the substring is just the tag body; 8 further
                // down is the length of "</SMILE>".
                string smileText = text.Substring(lastPosition + 7, endSmileTagPosition - lastPosition - 7);

                int idPosition = smileText.IndexOf("id=");
                // The id must be followed by a space inside the tag; if "id=" is missing or
                // nothing follows it, Substring throws.
                int idEndPosition = smileText.IndexOf(" ", idPosition + 3);
                string smileId = smileText.Substring(idPosition + 3, idEndPosition - idPosition - 3);

                Func<SmilesData, bool> predict = smile => smile.Id.ToString() == smileId;
                string altSmile;
                SmilesData smilesData = SmilesData.AllSmiles.FirstOrDefault(predict);
                if (smilesData != null)
                {
                    altSmile = smilesData.Alt;
                    text = text.Substring(0, lastPosition) + altSmile + text.Substring(endSmileTagPosition + 8);
                    // Moving past the inserted text stops it from being scanned again as the
                    // search goes on.
                    lastPosition += altSmile.Length;
                    continue;
                }

                // Smiles that are not in the local table fall back to the text between alt=' and
                // the next quote; 5 is the length of "alt='".
                int startTextPosition = smileText.IndexOf("alt='");
                int endTextPosition = smileText.IndexOf("'", startTextPosition + 5);
                altSmile = smileText.Substring(startTextPosition + 5, endTextPosition - startTextPosition - 5);
                text = text.Substring(0, lastPosition) + altSmile + text.Substring(endSmileTagPosition + 8);
                lastPosition += altSmile.Length;
            }

            return text;
        }

        /// <summary>
        /// Формирует смайлы для мэйла
        /// </summary>
        /// <param name="text">Текст сообщения</param>
        /// <returns>Отфильтрованное сообщение</returns>
        public static string FormatSmilesFromMaiToTorvono(string text)
        {
            TELDERIA.Data.SmilesData[] arrSmilesData = SmilesData.AllSmiles;
            // Only smiles with a TextAlt can be turned back into tags, since the tag needs it for
            // its alt attribute.
            Func<SmilesData, bool> predict = smile => !string.IsNullOrEmpty(smile.TextAlt);
            foreach (TELDERIA.Data.SmilesData altSmile in arrSmilesData.Where(predict))
            {
                int index = 0;
                while ((index = text.IndexOf(altSmile.Alt, index)) != -1)
                {
                    string tag = string.Format("<SMILE>id={0} alt=':{1}:'</SMILE>", altSmile.Id, altSmile.TextAlt);
                    text = text.Substring(0, index) + tag
                                                    + text.Substring(index + altSmile.Alt.Length);
                    // The index moves past the whole inserted tag, so the tag is not scanned again.
                    index += tag.Length;
                }
            }

            return text;
        }
    }
}
