// Small helpers the WIM client calls and no file declared: Unix time, list sync.
using System;
using System.Collections.Generic;

namespace TELDERIA
{
    internal static class UnixDateConverter
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        internal static int ToUnixDate(DateTime time)
        {
            return (int)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        internal static int ToUnixTime(DateTime time) { return ToUnixDate(time); }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, as a local time.
        /// </summary>
        internal static DateTime ReadMillisecondsUnixDate(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }
    }
}

namespace TELDERIA.Server.Wim
{
    internal enum SyncMode
    {
        Replace
    }

    internal static class CollectionHelper
    {
        /// <summary>
        /// Makes the target hold the source's items, keeping the target instance.
        /// </summary>
        internal static void Synchronize<T>(IList<T> target, IEnumerable<T> source, SyncMode mode)
        {
            var items = new List<T>(source ?? new T[0]);
            target.Clear();
            foreach (var item in items)
                target.Add(item);
        }
    }
}
