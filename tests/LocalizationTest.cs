using System.Globalization;
using System.Linq;
using TELDERIA.Localization;
using Xunit;

namespace Tests
{
    public class LocalizationTest
    {
        [Fact]
        public void CountryAndLanguageListsLoadFromTheirResourcesInTheAppCulture()
        {
            // The app sets the thread's UI culture and UI.Culture to the saved language (App.xaml.cs).
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            UI.Culture = CultureInfo.CurrentUICulture;

            // Dialing list: preferred countries first, names from the Countries resource.
            Country first = Country.CountryCodes[0];
            Assert.Equal("RU", first.Id);
            Assert.Equal("Russia", first.Name);
            Assert.Equal("+7", first.CountryCode);
            Assert.Equal(3, Country.CountryCodes.Count(c => c.Id == "DO"));
            Assert.DoesNotContain(Country.CountryCodes, c => string.IsNullOrEmpty(c.Name));

            // Selection list: the placeholder sorts first, every resource entry follows.
            Assert.Equal("", Country.Countries[0].Id);
            Assert.Equal("\t" + UI.SelectCountry, Country.Countries[0].Name);
            Assert.Contains(Country.Countries, c => c.Id == "DE" && c.Name == "Germany");

            Assert.Contains(Language.Languages, l => l.Id == "RUS" && l.Name == "Russian");
            Assert.Contains(Language.Languages, l => l.Id == "" && l.Name == UI.SelectLanguage);
        }
    }
}
