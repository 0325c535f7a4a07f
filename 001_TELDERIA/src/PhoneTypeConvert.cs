/*
 * Converts a Windows Phone contact number kind into the Wim server's phone type through one
 * extension method, so callers can write kind.AsWimPhoneType(). The mapping is many-to-one, so the
 * original kind cannot be recovered from the result.
 */
namespace TELDERIA
{
    using Microsoft.Phone.UserData;

    /// <summary>
    /// Класс для преобразовани типов телефонных номеров
    /// </summary>
    static class PhoneTypeConvert
    {
        /// <summary>
        /// Преобразует телефонный тип текущего контакта
        /// </summary>
        /// <param name="source">Текущий тип</param>
        /// <returns>Новый результирующий тип телефонного номера</returns>
        public static TELDERIA.Server.Wim.PhoneType AsWimPhoneType(this PhoneNumberKind source)
        {
            switch (source)
            {
                // Company and Work both give PhoneType.Work, so the two kinds cannot be told apart
                // after conversion.
                case PhoneNumberKind.Company:
                    return TELDERIA.Server.Wim.PhoneType.Work;
                case PhoneNumberKind.Home:
                    return TELDERIA.Server.Wim.PhoneType.Home;
                case PhoneNumberKind.HomeFax:
                    return TELDERIA.Server.Wim.PhoneType.HomeFax;
                case PhoneNumberKind.Mobile:
                    return TELDERIA.Server.Wim.PhoneType.Mobile;
                // Pager gives Other, the same value as the default branch.
                case PhoneNumberKind.Pager:
                    return TELDERIA.Server.Wim.PhoneType.Other;
                case PhoneNumberKind.Work:
                    return TELDERIA.Server.Wim.PhoneType.Work;
                case PhoneNumberKind.WorkFax:
                    return TELDERIA.Server.Wim.PhoneType.WorkFax;
                // Any value not listed above, including an integer cast to the enum, gives Other
                // instead of throwing.
                default:
                    return TELDERIA.Server.Wim.PhoneType.Other;
            }
        }
    }
}
