/*
 * A closed set of zodiac signs that works like an enumeration: the constructor is private, so the
 * thirteen static fields are the only instances. Each sign pairs a localized name from the UI
 * resources with an icon and an integer Id. The icons are BitmapImage objects built once, when the
 * type is first used, and every reader of a field shares that same image. The Any entry has Id 0
 * and a null Icon, so code that shows icons must handle null.
 */
using System.Windows.Media.Imaging;

namespace TELDERIA.Localization
{
    public class Zodiac
    {
        public string Name { get; private set; }
        public BitmapImage Icon { get; private set; }

        /// <summary>
        /// Ids follow declaration order: Any is 0, Capricorn is 1 and so on up to Sagittarius at
        /// 12; nothing here maps an Id back to its instance.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Private, so no code outside this class can add a sign beyond the static fields below.
        /// </summary>
        private Zodiac(string name, BitmapImage icon, int id)
        {
            Name = name;
            Icon = icon;
            Id = id;
        }

        //Enumeration
        public static readonly Zodiac Any = new Zodiac(UI.Zodiac_Any, null, 0);
        /// <summary>
        /// Each icon path is relative, and the image object is created here during type
        /// initialization rather than when it is first displayed.
        /// </summary>
        public static readonly Zodiac Capricorn = new Zodiac(UI.Zodiac_Capricorn, new BitmapImage(new System.Uri("/Images/Zodiac/Capricorn.png", System.UriKind.Relative)), 1);
        public static readonly Zodiac Aquarius = new Zodiac(UI.Zodiac_Aquarius, new BitmapImage(new System.Uri("/Images/Zodiac/Aquarius.png", System.UriKind.Relative)), 2);
        public static readonly Zodiac Pisces = new Zodiac(UI.Zodiac_Pisces, new BitmapImage(new System.Uri("/Images/Zodiac/Pisces.png", System.UriKind.Relative)), 3);
        public static readonly Zodiac Aries = new Zodiac(UI.Zodiac_Aries, new BitmapImage(new System.Uri("/Images/Zodiac/Aries.png", System.UriKind.Relative)), 4);
        public static readonly Zodiac Taurus = new Zodiac(UI.Zodiac_Taurus, new BitmapImage(new System.Uri("/Images/Zodiac/Taurus.png", System.UriKind.Relative)), 5);
        public static readonly Zodiac Gemini = new Zodiac(UI.Zodiac_Gemini, new BitmapImage(new System.Uri("/Images/Zodiac/Gemini.png", System.UriKind.Relative)), 6);
        public static readonly Zodiac Cancer = new Zodiac(UI.Zodiac_Cancer, new BitmapImage(new System.Uri("/Images/Zodiac/Cancer.png", System.UriKind.Relative)), 7);
        public static readonly Zodiac Leo = new Zodiac(UI.Zodiac_Leo, new BitmapImage(new System.Uri("/Images/Zodiac/Leo.png", System.UriKind.Relative)), 8);
        public static readonly Zodiac Virgo = new Zodiac(UI.Zodiac_Virgo, new BitmapImage(new System.Uri("/Images/Zodiac/Virgo.png", System.UriKind.Relative)), 9);
        public static readonly Zodiac Libra = new Zodiac(UI.Zodiac_Libra, new BitmapImage(new System.Uri("/Images/Zodiac/Libra.png", System.UriKind.Relative)), 10);
        public static readonly Zodiac Scorpio = new Zodiac(UI.Zodiac_Scorpio, new BitmapImage(new System.Uri("/Images/Zodiac/Scorpio.png", System.UriKind.Relative)), 11);
        public static readonly Zodiac Sagittarius = new Zodiac(UI.Zodiac_Sagittarius, new BitmapImage(new System.Uri("/Images/Zodiac/Sagittarius.png", System.UriKind.Relative)), 12);
    }
}
