namespace TELDERIA.Server.Wim
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TELDERIA.Data;

    /// <summary>
    /// Отправленная ошибка
    /// </summary>
    class WimError : Exception
    {
        /// <summary>
        /// Словарь с локализованными ошибками, которые прислал сервер
        /// </summary>
        static readonly Dictionary<int, string> errorList = new[]
        {
            new KeyValuePair<int, string>(0x000000, ""),
            new KeyValuePair<int, string>(0x000BC3, TELDERIA.Localization.UI.Wim_ErrorCode_3011),
            new KeyValuePair<int, string>(0x000BC4, TELDERIA.Localization.UI.Wim_ErrorCode_3012),
            new KeyValuePair<int, string>(0x000BC5, TELDERIA.Localization.UI.Wim_ErrorCode_3013),
            new KeyValuePair<int, string>(0x000BC6, TELDERIA.Localization.UI.Wim_ErrorCode_3014),
            new KeyValuePair<int, string>(0x000BC7, TELDERIA.Localization.UI.Wim_ErrorCode_3015),
            new KeyValuePair<int, string>(0x000BC8, TELDERIA.Localization.UI.Wim_ErrorCode_3016),
            new KeyValuePair<int, string>(0x000BC9, TELDERIA.Localization.UI.Wim_ErrorCode_3017),
            new KeyValuePair<int, string>(0x000BCA, TELDERIA.Localization.UI.Wim_ErrorCode_3018),
            new KeyValuePair<int, string>(0x000BCB, TELDERIA.Localization.UI.Wim_ErrorCode_3019),
            new KeyValuePair<int, string>(0x000BCC, TELDERIA.Localization.UI.Wim_ErrorCode_3020),
            new KeyValuePair<int, string>(0x000BCD, TELDERIA.Localization.UI.Wim_ErrorCode_3021),
            new KeyValuePair<int, string>(0x0003EC, TELDERIA.Localization.UI.Wim_ErrorCode_1004),
            new KeyValuePair<int, string>(0x0003F6, TELDERIA.Localization.UI.Wim_ErrorCode_1014),
            new KeyValuePair<int, string>(0x0003F7, TELDERIA.Localization.UI.Wim_ErrorCode_1015),
            new KeyValuePair<int, string>(0x000001, TELDERIA.Localization.UI.Wim_ErrorCode_1),
            new KeyValuePair<int, string>(0x000002, TELDERIA.Localization.UI.Wim_ErrorCode_2),
            new KeyValuePair<int, string>(0x000005, TELDERIA.Localization.UI.Wim_ErrorCode_5),
            new KeyValuePair<int, string>(0x000006, TELDERIA.Localization.UI.Wim_ErrorCode_6),
            new KeyValuePair<int, string>(0x000007, TELDERIA.Localization.UI.Wim_ErrorCode_7),
            new KeyValuePair<int, string>(0x000008, TELDERIA.Localization.UI.Wim_ErrorCode_8),
        }.ToDictionary(pair => pair.Key, pair => pair.Value);

        /// <summary>
        /// Тип ошибки
        /// </summary>
        readonly ushort errorCode;

        /// <summary>
        /// Текст ошибки
        /// </summary>
        readonly string errorDescription;

        /// <summary>
        /// Ответ, который прислал сервер
        /// </summary>
        readonly ushort answerCode;

        /// <summary>
        /// Инициализирует обект ошибки
        /// </summary>
        /// <param name="errorCode">Тип ошибки</param>
        /// <param name="errorDescription">Текст ошибки</param>
        /// <param name="answerCode">Полученный от сервера ответ</param>
        public WimError(ushort errorCode, string errorDescription, ushort answerCode)
            : base("AIM server returns error")
        {
            // The description and the answer code are kept separately, so a localized text for the
            // answer code can still be looked up through AnswerCodeDescription.
            this.errorCode = errorCode;
            this.errorDescription = errorDescription;
            this.answerCode = answerCode;
        }

        /// <summary>
        /// Тип ошибки
        /// </summary>
        public ushort ErrorCode
        {
            get
            {
                // Returns the type passed to the constructor unchanged; the base exception message
                // is always the same fixed text, whatever the error.
                return errorCode;
            }
        }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string ErrorDescription
        {
            get { return errorDescription; }
        }

        /// <summary>
        /// Полученный от сервера ответ
        /// </summary>
        public ushort AnswerCode
        {
            get
            {
                return answerCode;
            }
        }

        /// <summary>
        /// Локализованное описание кода ответа
        /// </summary>
        public string AnswerCodeDescription
        {
            get
            {
                // Only the codes in errorList, including 0, have a description; 0 and any answer
                // code not listed in the table give an empty string.
                string description;
                return errorList.TryGetValue(answerCode, out description) ? description : string.Empty;
            }
        }
    }
}
