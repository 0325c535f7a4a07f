/*
 * Builds two static, sorted lists of Country objects for selection lists in the interface. The
 * first list comes from reflection over the public static string properties of the Countries type.
 * Its entries have flags and no calling code, plus one placeholder entry. The second list comes
 * from the acr table. Each two-letter key gets a flag, a name looked up in the Countries
 * resources, and its calling-code string. Both lists are built once during the type's static
 * initialization by immediately invoked lambdas, so they stay fixed for the life of the process.
 * The formatting members derive their text from the stored fields on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TELDERIA.Localization
{
	public class Country
	{
		/// <summary>
		/// Stores the four values as given, without checks. Both lists pass a null for something:
		/// Countries entries get a null code, and the placeholder entry gets a null flag.
		/// </summary>
		public Country(string id, string name, BitmapImage flag, string code)
		{
			Id = id;
			Name = name;
			Flag = flag;
			CountryCode = code;
		}

		/// <summary>
		/// Ordered table of two-letter keys and calling-code strings, read only by CountryCodes.
		/// Keys can repeat: DO appears three times, and PR and VA twice each. Each pair becomes its
		/// own Country, so CountryCodes holds several entries that share one Id but have different
		/// codes. Static fields initialize in textual order, so this array must stay above
		/// CountryCodes. Otherwise that lambda would read null and the type initializer would
		/// throw.
		/// </summary>
		private static readonly KeyValuePair<string, string>[] acr =
		{
			new KeyValuePair<string, string>("", ""),//empty
			new KeyValuePair<string, string> ("AC", "+247"),
			new KeyValuePair<string, string> ("AD", "+376"),
			new KeyValuePair<string, string> ("AE", "+971"),
			new KeyValuePair<string, string> ("AF", "+93"),
			new KeyValuePair<string, string> ("AG", "+1 268"),
			new KeyValuePair<string, string> ("AI", "+1 264"),
			new KeyValuePair<string, string> ("AL", "+355"),
			new KeyValuePair<string, string> ("AM", "+374"),
			new KeyValuePair<string, string> ("AO", "+244"),
			new KeyValuePair<string, string> ("AQ", "+672"),
			new KeyValuePair<string, string> ("AR", "+54"),
			new KeyValuePair<string, string> ("AS", "+1 684"),
			new KeyValuePair<string, string> ("AT", "+43"),
			new KeyValuePair<string, string> ("AU", "+61"),
			new KeyValuePair<string, string> ("AW", "+297"),
			new KeyValuePair<string, string> ("AX", "+358"),
			new KeyValuePair<string, string> ("AZ", "+994"),
			new KeyValuePair<string, string> ("BA", "+387"),
			new KeyValuePair<string, string> ("BB", "+1 246"),
			new KeyValuePair<string, string> ("BD", "+880"),
			new KeyValuePair<string, string> ("BE", "+32"),
			new KeyValuePair<string, string> ("BF", "+226"),
			new KeyValuePair<string, string> ("BG", "+359"),
			new KeyValuePair<string, string> ("BH", "+973"),
			new KeyValuePair<string, string> ("BI", "+257"),
			new KeyValuePair<string, string> ("BJ", "+229"),
			new KeyValuePair<string, string> ("BL", "+590"),
			new KeyValuePair<string, string> ("BM", "+1 441"),
			new KeyValuePair<string, string> ("BN", "+673"),
			new KeyValuePair<string, string> ("BO", "+591"),
			new KeyValuePair<string, string> ("BQ", "+599"),
			new KeyValuePair<string, string> ("BR", "+55"),
			new KeyValuePair<string, string> ("BS", "+1 242"),
			new KeyValuePair<string, string> ("BT", "+975"),
			new KeyValuePair<string, string> ("BW", "+267"),
			new KeyValuePair<string, string> ("BY", "+375"),
			new KeyValuePair<string, string> ("BZ", "+501"),
			new KeyValuePair<string, string> ("CA", "+1"),
			new KeyValuePair<string, string> ("CC", "+61"),
			new KeyValuePair<string, string> ("CD", "+243"),
			new KeyValuePair<string, string> ("CF", "+236"),
			new KeyValuePair<string, string> ("CG", "+242"),
			new KeyValuePair<string, string> ("CH", "+41"),
			new KeyValuePair<string, string> ("CI", "+225"),
			new KeyValuePair<string, string> ("CK", "+682"),
			new KeyValuePair<string, string> ("CL", "+56"),
			new KeyValuePair<string, string> ("CM", "+237"),
			new KeyValuePair<string, string> ("CN", "+86"),
			new KeyValuePair<string, string> ("CO", "+57"),
			new KeyValuePair<string, string> ("CR", "+506"),
			new KeyValuePair<string, string> ("CU", "+53"),
			new KeyValuePair<string, string> ("CV", "+238"),
			new KeyValuePair<string, string> ("CW", "+599"),
			new KeyValuePair<string, string> ("CX", "+61"),
			new KeyValuePair<string, string> ("CY", "+357"),
			new KeyValuePair<string, string> ("CZ", "+420"),
			new KeyValuePair<string, string> ("DE", "+49"),
			new KeyValuePair<string, string> ("DJ", "+253"),
			new KeyValuePair<string, string> ("DK", "+45"),
			new KeyValuePair<string, string> ("DM", "+1 767"),
			new KeyValuePair<string, string> ("DO", "+1 809"),
			new KeyValuePair<string, string> ("DO", "+1 829"),
			new KeyValuePair<string, string> ("DO", "+1 849"),
			new KeyValuePair<string, string> ("DZ", "+213"),
			new KeyValuePair<string, string> ("EC", "+593"),
			new KeyValuePair<string, string> ("EE", "+372"),
			new KeyValuePair<string, string> ("EG", "+20"),
			new KeyValuePair<string, string> ("EH", "+212"),
			new KeyValuePair<string, string> ("ER", "+291"),
			new KeyValuePair<string, string> ("ES", "+34"),
			new KeyValuePair<string, string> ("ET", "+251"),
			new KeyValuePair<string, string> ("EU", "+388"),
			new KeyValuePair<string, string> ("FI", "+358"),
			new KeyValuePair<string, string> ("FJ", "+679"),
			new KeyValuePair<string, string> ("FK", "+500"),
			new KeyValuePair<string, string> ("FM", "+691"),
			new KeyValuePair<string, string> ("FO", "+298"),
			new KeyValuePair<string, string> ("FR", "+33"),
			new KeyValuePair<string, string> ("GA", "+241"),
			new KeyValuePair<string, string> ("GB", "+44"),
			new KeyValuePair<string, string> ("GD", "+1 473"),
			new KeyValuePair<string, string> ("GE", "+995"),
			new KeyValuePair<string, string> ("GF", "+594"),
			new KeyValuePair<string, string> ("GG", "+44"),
			new KeyValuePair<string, string> ("GH", "+233"),
			new KeyValuePair<string, string> ("GI", "+350"),
			new KeyValuePair<string, string> ("GL", "+299"),
			new KeyValuePair<string, string> ("GM", "+220"),
			new KeyValuePair<string, string> ("GN", "+224"),
			new KeyValuePair<string, string> ("GP", "+590"),
			new KeyValuePair<string, string> ("GQ", "+240"),
			new KeyValuePair<string, string> ("GR", "+30"),
			new KeyValuePair<string, string> ("GT", "+502"),
			new KeyValuePair<string, string> ("GU", "+1 671"),
			new KeyValuePair<string, string> ("GW", "+245"),
			new KeyValuePair<string, string> ("GY", "+592"),
			new KeyValuePair<string, string> ("HK", "+852"),
			new KeyValuePair<string, string> ("HN", "+504"),
			new KeyValuePair<string, string> ("HR", "+385"),
			new KeyValuePair<string, string> ("HT", "+509"),
			new KeyValuePair<string, string> ("HU", "+36"),
			new KeyValuePair<string, string> ("ID", "+62"),
			new KeyValuePair<string, string> ("IE", "+353"),
			new KeyValuePair<string, string> ("IL", "+972"),
			new KeyValuePair<string, string> ("IM", "+44"),
			new KeyValuePair<string, string> ("IN", "+91"),
			new KeyValuePair<string, string> ("IO", "+246"),
			new KeyValuePair<string, string> ("IQ", "+964"),
			new KeyValuePair<string, string> ("IR", "+98"),
			new KeyValuePair<string, string> ("IS", "+354"),
			new KeyValuePair<string, string> ("IT", "+39"),
			new KeyValuePair<string, string> ("JE", "+44"),
			new KeyValuePair<string, string> ("JM", "+1 876"),
			new KeyValuePair<string, string> ("JO", "+962"),
			new KeyValuePair<string, string> ("JP", "+81"),
			new KeyValuePair<string, string> ("KE", "+254"),
			new KeyValuePair<string, string> ("KG", "+996"),
			new KeyValuePair<string, string> ("KH", "+855"),
			new KeyValuePair<string, string> ("KI", "+686"),
			new KeyValuePair<string, string> ("KM", "+269"),
			new KeyValuePair<string, string> ("KN", "+1 869"),
			new KeyValuePair<string, string> ("KP", "+850"),
			new KeyValuePair<string, string> ("KR", "+82"),
			new KeyValuePair<string, string> ("KW", "+965"),
			new KeyValuePair<string, string> ("KY", "+1 345"),
			new KeyValuePair<string, string> ("KZ", "+7"),
			new KeyValuePair<string, string> ("LA", "+856"),
			new KeyValuePair<string, string> ("LB", "+961"),
			new KeyValuePair<string, string> ("LC", "+1 758"),
			new KeyValuePair<string, string> ("LI", "+423"),
			new KeyValuePair<string, string> ("LK", "+94"),
			new KeyValuePair<string, string> ("LR", "+231"),
			new KeyValuePair<string, string> ("LS", "+266"),
			new KeyValuePair<string, string> ("LT", "+370"),
			new KeyValuePair<string, string> ("LU", "+352"),
			new KeyValuePair<string, string> ("LV", "+371"),
			new KeyValuePair<string, string> ("LY", "+218"),
			new KeyValuePair<string, string> ("MA", "+212"),
			new KeyValuePair<string, string> ("MC", "+377"),
			new KeyValuePair<string, string> ("MD", "+373"),
			new KeyValuePair<string, string> ("ME", "+382"),
			new KeyValuePair<string, string> ("MF", "+590"),
			new KeyValuePair<string, string> ("MG", "+261"),
			new KeyValuePair<string, string> ("MH", "+692"),
			new KeyValuePair<string, string> ("MK", "+389"),
			new KeyValuePair<string, string> ("ML", "+223"),
			new KeyValuePair<string, string> ("MM", "+95"),
			new KeyValuePair<string, string> ("MN", "+976"),
			new KeyValuePair<string, string> ("MO", "+853"),
			new KeyValuePair<string, string> ("MP", "+1 670"),
			new KeyValuePair<string, string> ("MQ", "+596"),
			new KeyValuePair<string, string> ("MR", "+222"),
			new KeyValuePair<string, string> ("MS", "+1 664"),
			new KeyValuePair<string, string> ("MT", "+356"),
			new KeyValuePair<string, string> ("MU", "+230"),
			new KeyValuePair<string, string> ("MV", "+960"),
			new KeyValuePair<string, string> ("MW", "+265"),
			new KeyValuePair<string, string> ("MX", "+52"),
			new KeyValuePair<string, string> ("MY", "+60"),
			new KeyValuePair<string, string> ("MZ", "+258"),
			new KeyValuePair<string, string> ("NA", "+264"),
			new KeyValuePair<string, string> ("NC", "+687"),
			new KeyValuePair<string, string> ("NE", "+227"),
			new KeyValuePair<string, string> ("NF", "+672"),
			new KeyValuePair<string, string> ("NG", "+234"),
			new KeyValuePair<string, string> ("NI", "+505"),
			new KeyValuePair<string, string> ("NL", "+31"),
			new KeyValuePair<string, string> ("NO", "+47"),
			new KeyValuePair<string, string> ("NP", "+977"),
			new KeyValuePair<string, string> ("NR", "+674"),
			new KeyValuePair<string, string> ("NU", "+683"),
			new KeyValuePair<string, string> ("NZ", "+64"),
			new KeyValuePair<string, string> ("OM", "+968"),
			new KeyValuePair<string, string> ("PA", "+507"),
			new KeyValuePair<string, string> ("PE", "+51"),
			new KeyValuePair<string, string> ("PF", "+689"),
			new KeyValuePair<string, string> ("PG", "+675"),
			new KeyValuePair<string, string> ("PH", "+63"),
			new KeyValuePair<string, string> ("PK", "+92"),
			new KeyValuePair<string, string> ("PL", "+48"),
			new KeyValuePair<string, string> ("PM", "+508"),
			new KeyValuePair<string, string> ("PR", "+1 787"),
			new KeyValuePair<string, string> ("PR", "+1 939"),
			new KeyValuePair<string, string> ("PS", "+970"),
			new KeyValuePair<string, string> ("PT", "+351"),
			new KeyValuePair<string, string> ("PW", "+680"),
			new KeyValuePair<string, string> ("PY", "+595"),
			new KeyValuePair<string, string> ("QA", "+974"),
			new KeyValuePair<string, string> ("QN", "+374"),
			new KeyValuePair<string, string> ("QS", "+252"),
			new KeyValuePair<string, string> ("QY", "+90"),
			new KeyValuePair<string, string> ("RE", "+262"),
			new KeyValuePair<string, string> ("RO", "+40"),
			new KeyValuePair<string, string> ("RS", "+381"),
			new KeyValuePair<string, string> ("RU", "+7"),
			new KeyValuePair<string, string> ("RW", "+250"),
			new KeyValuePair<string, string> ("SA", "+966"),
			new KeyValuePair<string, string> ("SB", "+677"),
			new KeyValuePair<string, string> ("SC", "+248"),
			new KeyValuePair<string, string> ("SD", "+249"),
			new KeyValuePair<string, string> ("SE", "+46"),
			new KeyValuePair<string, string> ("SG", "+65"),
			new KeyValuePair<string, string> ("SH", "+290"),
			new KeyValuePair<string, string> ("SI", "+386"),
			new KeyValuePair<string, string> ("SJ", "+47"),
			new KeyValuePair<string, string> ("SK", "+421"),
			new KeyValuePair<string, string> ("SL", "+232"),
			new KeyValuePair<string, string> ("SM", "+378"),
			new KeyValuePair<string, string> ("SN", "+221"),
			new KeyValuePair<string, string> ("SO", "+252"),
			new KeyValuePair<string, string> ("SR", "+597"),
			new KeyValuePair<string, string> ("SS", "+211"),
			new KeyValuePair<string, string> ("ST", "+239"),
			new KeyValuePair<string, string> ("SV", "+503"),
			new KeyValuePair<string, string> ("SX", "+1 721"),
			new KeyValuePair<string, string> ("SY", "+963"),
			new KeyValuePair<string, string> ("SZ", "+268"),
			new KeyValuePair<string, string> ("TA", "+290"),
			new KeyValuePair<string, string> ("TC", "+1 649"),
			new KeyValuePair<string, string> ("TD", "+235"),
			new KeyValuePair<string, string> ("TG", "+228"),
			new KeyValuePair<string, string> ("TH", "+66"),
			new KeyValuePair<string, string> ("TJ", "+992"),
			new KeyValuePair<string, string> ("TK", "+690"),
			new KeyValuePair<string, string> ("TL", "+670"),
			new KeyValuePair<string, string> ("TM", "+993"),
			new KeyValuePair<string, string> ("TN", "+216"),
			new KeyValuePair<string, string> ("TO", "+676"),
			new KeyValuePair<string, string> ("TR", "+90"),
			new KeyValuePair<string, string> ("TT", "+1 868"),
			new KeyValuePair<string, string> ("TV", "+688"),
			new KeyValuePair<string, string> ("TW", "+886"),
			new KeyValuePair<string, string> ("TZ", "+255"),
			new KeyValuePair<string, string> ("UA", "+380"),
			new KeyValuePair<string, string> ("UG", "+256"),
			new KeyValuePair<string, string> ("US", "+1"),
			new KeyValuePair<string, string> ("UY", "+598"),
			new KeyValuePair<string, string> ("UZ", "+998"),
			new KeyValuePair<string, string> ("VA", "+39"),
			new KeyValuePair<string, string> ("VA", "+379"),
			new KeyValuePair<string, string> ("VC", "+1 784"),
			new KeyValuePair<string, string> ("VE", "+58"),
			new KeyValuePair<string, string> ("VG", "+1 284"),
			new KeyValuePair<string, string> ("VI", "+1 340"),
			new KeyValuePair<string, string> ("VN", "+84"),
			new KeyValuePair<string, string> ("VU", "+678"),
			new KeyValuePair<string, string> ("WF", "+681"),
			new KeyValuePair<string, string> ("WS", "+685"),
			new KeyValuePair<string, string> ("YE", "+967"),
			new KeyValuePair<string, string> ("YT", "+262"),
			new KeyValuePair<string, string> ("ZA", "+27"),
			new KeyValuePair<string, string> ("ZM", "+260"),
			new KeyValuePair<string, string> ("ZW", "+263"),
		};
		/// <summary>
		/// Selection list built by reflection. The dictionary only collects the entries; their
		/// final order comes from the sort by Name at the end.
		/// </summary>
		public static readonly Country[] Countries = new Func<Country[]>(() =>
		{
			// Keyed by Id, so Add would throw on a repeated Id and fail the whole type
			// initialization. The empty key added first cannot collide with a property name.
			var dic = new Dictionary<string, Country>();
			// Placeholder entry with an empty Id, an empty code and a null Flag. Its Name is a tab
			// followed by the UI.SelectCountry text. The tab stays part of Name, so it takes part
			// in the sort and appears in ToString.
			dic.Add("", new Country("", "\t" + UI.SelectCountry, null, ""));
			// The type filter keeps only string-typed properties, so any other public static
			// properties of Countries are skipped. Each getter is called with a null target
			// because the properties are static.
			foreach (var pr in typeof(Countries).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(a => a.PropertyType == typeof(string)))
			{
				// Property name becomes Id and the property's value becomes Name. The flag path is
				// derived from the name: a property DE gives the relative Uri
				// /Images/CountryFlags/DE.png. CountryCode is null, so CodeAndName for these
				// entries ends in an empty pair of parentheses.
				var c = new Country(pr.Name, pr.GetValue(null, null).ToString(), new BitmapImage(new Uri(string.Format("/Images/CountryFlags/{0}.png", pr.Name), UriKind.Relative)), null);
				dic.Add(c.Id, c);
			}
			// Sorting uses the default culture-sensitive string comparer on Name. The dictionary's
			// own enumeration order plays no part in the result.
			return dic.Values.OrderBy(a => a.Name).ToArray();
		})();

		/// <summary>
		/// Calling-code list with one Country per acr pair. The name is looked up by key in the
		/// Countries resources, and the code is the pair's value. Unlike Countries, this list keeps
		/// duplicate keys and drops its placeholder.
		/// </summary>
		public static readonly Country[] CountryCodes = new Func<Country[]>(() =>
		{
			// Opens the resources by base name in the assembly that contains the Countries type.
			// GetString on this manager uses the current UI culture and returns null for a key
			// with no entry, which leaves that Country with a null Name.
			var rm = new ResourceManager("TELDERIA.Localization.Countries", typeof(Countries).Assembly);
			// Every pair is mapped first, including the empty first pair. The Id filter that
			// follows then removes that entry, so it never reaches the result.
			return acr
				.Select(a =>
				{
					// Same path rule as in Countries, driven by the table key: the key AT gives
					// /Images/CountryFlags/AT.png.
					var image = new BitmapImage(new Uri(string.Format("/Images/CountryFlags/{0}.png", a.Key), UriKind.Relative));
					var name = rm.GetString(a.Key);
					return new Country(a.Key, name, image, a.Value);
				})
				.Where(a => !string.IsNullOrEmpty(a.Id))
				.OrderBy(a =>
				{
					// Sort key: the seven Ids below get fixed keys "_0" to "_6", which keeps them
					// in the order RU, DE, CZ, US, IL, BG, BR among themselves. Every other entry
					// is keyed by its localized Name. Where this pinned block falls relative to
					// the rest depends on how the current culture compares the underscore with
					// letters. OrderBy is stable, so the three DO entries, which share one Name,
					// keep their table order +1 809, +1 829, +1 849. A null Name sorts before any
					// string.
					switch (a.Id)
					{
						case "RU": return "_0";
						case "DE": return "_1";
						case "CZ": return "_2";
						case "US": return "_3";
						case "IL": return "_4";
						case "BG": return "_5";
						case "BR": return "_6";
						default: return a.Name;
					}
				})
				.ToArray();
		})();

		/// <summary>
		/// Setters are private and only the constructor assigns them, so a Country never changes
		/// after creation.
		/// </summary>
		public string Id { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// Declared as ImageSource, though both lists store a BitmapImage here, or null for the
		/// placeholder.
		/// </summary>
		public ImageSource Flag { get; private set; }
		public string CountryCode { get; private set; }
		public string CodeAndName
		{
			get
			{
				// Name comes first despite the argument order. For example, Name Germany with
				// CountryCode +49 gives "Germany (+49)". A null code is formatted as empty, giving
				// "Germany ()".
				return string.Format("{1} ({0})", CountryCode, Name);
			}
		}
		public string Code2
		{
			get
			{
				// Only the code in parentheses, for example "(+49)". Entries from Countries have a
				// null code, so they yield "()".
				return string.Format("({0})", CountryCode);
			}
		}

		public override string ToString()
		{
			// Plain concatenation with no separator: Id DE and Name Germany give "DEGermany". A
			// null Name adds nothing, and the placeholder yields the tab plus the UI.SelectCountry
			// text.
			return Id + Name;
		}
	}
}
