namespace TELDERIA
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Класс для расширенных функций коллекций
    /// </summary>
    static class CollectionExtension
    {
        /// <summary>
        /// Обновление коллекции
        /// </summary>
        /// <typeparam name="T">Типо данных объекта</typeparam>
        /// <param name="target">Коллекция на обновление</param>
        /// <param name="source">Новая коллекция</param>
        /// <param name="comparer">Сравнение объектов и проверка их на равенство</param>
        public static void Merge<T>(this ObservableCollection<T> target, IEnumerable<T> source, IEqualityComparer<T> comparer)
            where T : ICanMerge<T>
        {
            // The source is copied so matched items can be removed; whatever is left at the end is
            // the set of new items.
            var sourceList = source.ToList();
            var remove = new List<T>();
            var insert = new List<T>();
            foreach (T dest in target)
            {
                T elem = dest;
                var eq = sourceList.FirstOrDefault(t => comparer.Equals(t, elem));
                // Comparing with null needs T to be a reference type for a missing match to be
                // recognised, since FirstOrDefault returns default(T).
                if (eq != null)
                {
                    sourceList.Remove(eq);
                    // Existing items are updated in place at once, while removals and additions
                    // are sent to the UI dispatcher, because an ObservableCollection bound to the
                    // UI must change on the UI thread.
                    dest.Merge(eq);
                    continue;
                }

                remove.Add(elem);
            }

            insert.AddRange(sourceList);

            var action = new Action(
                () =>
                    {
                        foreach (T x in remove)
                        {
                            target.Remove(x);
                        }

                        foreach (T y in insert)
                        {
                            target.Add(y);
                        }
                    });

            // BeginInvoke is asynchronous, so target has not changed yet when Merge returns.
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Обновление с изменением
        /// </summary>
        /// <typeparam name="T">Типо данных объекта</typeparam>
        /// <param name="target">Коллекция на обновление</param>
        /// <param name="source">Новая коллекция</param>
        /// <param name="comparer">Сравнение объектов и проверка их на равенство</param>
        /// <returns>True, если коллекция или ее элементы изменились</returns>
        public static bool MergeWithChanged<T>(this ICollection<T> target, IEnumerable<T> source, IEqualityComparer<T> comparer)
            where T : ICanMerge<T>
        {
            bool result = false;
            var updatedList = source.ToList();
            var toRemove = new List<T>();
            foreach (T elemOfCurrent in target)
            {
                T elem = elemOfCurrent;
                var updateItem = updatedList.FirstOrDefault(t => comparer.Equals(t, elem));
                if (updateItem == null)
                {
                    result = true;
                    toRemove.Add(elem);
                    continue;
                }

                updatedList.Remove(updateItem);
                // The result is also true when Merge reports a change to an existing item, not
                // only when items are added or removed.
                result |= elem.Merge(updateItem);
            }

            foreach (T elemOfRemove in toRemove)
            {
                target.Remove(elemOfRemove);
            }

            foreach (T elemOfUpdated in updatedList)
            {
                result = true;

                // just attach new item
                target.Add(elemOfUpdated);
            }

            return result;
        }

        /// <summary>
        /// Обновление списка
        /// </summary>
        /// <typeparam name="T">Типо данных объекта</typeparam>
        /// <param name="target">Коллекция на обновление</param>
        /// <param name="source">Новая коллекция</param>
        /// <param name="comparer">Сравнение элементов с целью проверки на равенство</param>
        public static void Merge<T>(this IList<T> target, IEnumerable<T> source, IComparer<T> comparer)
            where T : ICanMerge<T>
        {
            var newContacts = source.ToList();
            var toRemove = new List<T>();
            foreach (T elemOfCurrent in target)
            {
                T current = elemOfCurrent;

                // from new - find old
                T updateItem = newContacts.FirstOrDefault(item => comparer.Compare(item, current) == 0);

                // not found in new
                if (updateItem == null)
                {
                    toRemove.Add(current);
                    continue;
                }

                // found update - remove from new
                newContacts.Remove(updateItem);

                // update data in old contact
                T contact = current;
                // Here matches are found by a comparison result of 0, so with ContactBaseComparer
                // two contacts with the same priority and display name count as the same item.
                contact.Merge(updateItem);
            }

            // remove not founded in new
            foreach (T elemOfRemove in toRemove)
            {
                // remove old contact
                target.Remove(elemOfRemove);
            }

            // add new contacts, which not founded in old
            foreach (T elemOfUpdated in newContacts)
            {
                // insert into order place
                target.Insert(target.GetInsertPosition(elemOfUpdated, comparer), elemOfUpdated);
            }
        }

        /// <summary>
        /// Вставка необходимых элементов
        /// </summary>
        /// <typeparam name="T">Типо данных объекта</typeparam>
        /// <param name="target">Коллекция на обновление</param>
        /// <param name="element">Новый элемент</param>
        /// <param name="comparer">Сравнение порядковых номеров на равенство</param>
        /// <returns>Порядковый номер вставляемого объекта</returns>
        public static int GetInsertPosition<T>(this ICollection<T> target, T element, IComparer<T> comparer)
        {
            // Returns the index just before the first item that sorts after element, so equal
            // items keep their order and the new one goes after them; an empty collection gives 0.
            int position = 0;
            foreach (T item in target)
            {
                if (comparer.Compare(item, element) > 0)
                {
                    break;
                }

                position++;
            }

            return position;
        }
    }
}
