using System.Linq;
using System.Reflection;

namespace TELDERIA.Localization
{
    public class Language
    {
        /// <summary>
        /// Filled once by the static constructor and sorted by display name, with one extra entry
        /// whose Id is empty.
        /// </summary>
        public static readonly Language[] Languages;

        private string id;
        private string name;

        /// <summary>
        /// Placeholder entry that shows the language-selection prompt instead of a real language.
        /// </summary>
        private Language()
        {
            Id = "";
            Name = UI.SelectLanguage;
        }

        /// <summary>
        /// Reads the property as a static one, so Name is its current string value.
        /// </summary>
        private Language(PropertyInfo info)
        {
            Id = info.Name;
            Name = info.GetValue(null, null).ToString();
        }

        static Language()
        {
            var props = typeof (Languages).GetProperties();

            // Only string properties become entries; Union compares by reference, so the
            // placeholder is always kept.
            Languages = props
                .Where(a => a.PropertyType == typeof (string))
                .Select(a => new Language(a))
                .Union(new[] {new Language()})
                .OrderBy(a => a.Name)
                .ToArray();
        }

        public string Id
        {
            get { return id; }
            private set { id = value; }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
