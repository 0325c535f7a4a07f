namespace TELDERIA.Server
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Класс, реализующий сравнение для сортировки контактов
    /// </summary>
    class ContactComparer : IComparer<ContactBase>, IEqualityComparer<ContactBase>
    {
        /// <summary>
        /// Статически создаваемый экземпляр, для сравнения
        /// </summary>
        public static readonly ContactComparer Instance = new ContactComparer();

        /// <summary>
        /// Сравнивает контакты для сортировки
        /// <para>Сначала идут обычные контакты, затем чаты, офлайн пользователи, телефонные контакты и неавторизованные</para>
        /// <para>При равном приоритете контакты сравниваются по отображаемому имени</para>
        /// </summary>
        /// <param name="x">Первый контакт, для сравнения</param>
        /// <param name="y">Второй контакт, для сравнения</param>
        /// <returns>Результат сравнения</returns> 
        public int Compare(ContactBase x, ContactBase y)
        {
            // Priorities: 0 not authorized, 1 phone, 2 offline, 3 chat, 4 everything else. A
            // higher priority sorts first because the final comparison is reversed.
            int priority1;
            var wimContact1 = x as Wim.WimContact;
            if (wimContact1 != null)
            {
                switch (wimContact1.State)
                {
                    case Statuses.ClientStatusGeneral.NotAuthorized:
                        priority1 = 0;
                        break;
                    case Statuses.ClientStatusGeneral.Offline:
                        priority1 = 2;
                        break;
                    default:
                        priority1 = 4;
                        break;
                }
            }
            else
            {
                // For torvono contacts the checks run in order, so an unauthorized phone contact gets
                // 0, not 1, and an offline chat gets 2, not 3.
                var torvonoContact1 = x as Torvono.torvonoContact;
                if (torvonoContact1 != null)
                {
                    if (!torvonoContact1.IsAuthorized)
                    {
                        priority1 = 0;
                    }
                    else if (torvonoContact1.IsPhone)
                    {
                        priority1 = 1;
                    }
                    else if (torvonoContact1.State == Statuses.ClientStatusGeneral.Offline)
                    {
                        priority1 = 2;
                    }
                    else if (torvonoContact1.IsChat)
                    {
                        priority1 = 3;
                    }
                    else
                    {
                        priority1 = 4;
                    }
                }
                else
                {
                    // If x is neither kind of contact (null included), it sorts after any non-null
                    // y, and two such values compare as equal.
                    if (y != null)
                    {
                        return 1;
                    }

                    return 0;
                }
            }

            int priority2;
            var wimContact2 = y as Wim.WimContact;
            if (wimContact2 != null)
            {
                switch (wimContact2.State)
                {
                    case Statuses.ClientStatusGeneral.NotAuthorized:
                        priority2 = 0;
                        break;
                    case Statuses.ClientStatusGeneral.Offline:
                        priority2 = 2;
                        break;
                    default:
                        priority2 = 4;
                        break;
                }
            }
            else
            {
                var torvonoContact2 = y as Torvono.torvonoContact;
                if (torvonoContact2 != null)
                {
                    if (!torvonoContact2.IsAuthorized)
                    {
                        priority2 = 0;
                    }
                    else if (torvonoContact2.IsPhone)
                    {
                        priority2 = 1;
                    }
                    else if (torvonoContact2.State == Statuses.ClientStatusGeneral.Offline)
                    {
                        priority2 = 2;
                    }
                    else if (torvonoContact2.IsChat)
                    {
                        priority2 = 3;
                    }
                    else
                    {
                        priority2 = 4;
                    }
                }
                else
                {
                    // If y is neither kind of contact while x is, x sorts first, which keeps the
                    // result consistent with the branch above.
                    return -1;
                }
            }

            // Equal priorities fall back to DisplayName order, so a null DisplayName on x throws
            // here.
            if (priority1 == priority2)
            {
                // сравнение лексографическое
                return x.DisplayName.CompareTo(y.DisplayName);
            }

            // Arguments are reversed so that, for example, priority 4 against 2 gives -1 and the
            // online contact comes first.
            return priority2.CompareTo(priority1);
        }

        /// <summary>
        /// Проверяет контакты на равенство
        /// </summary>
        /// <param name="x">Первый контакт</param>
        /// <param name="y">Второй контакт</param>
        /// <returns>True если равны, иначе False</returns>
        public bool Equals(ContactBase x, ContactBase y)
        {
            if (x == null)
            {
                return y == null;
            }

            return x.Equals(y);
        }

        /// <summary>
        /// Получает хеш-код контакта по его идентификатору без учета регистра
        /// </summary>
        /// <param name="obj">Объект контакта</param>
        /// <returns>Хеш-код</returns>
        public int GetHashCode(ContactBase obj)
        {
            // Hashing on the lowercased Id keeps ids that differ only in case in the same bucket;
            // Equals still decides whether they match.
            return obj.Id.ToLower().GetHashCode();
        }
    }
}
