/*
 * Data contract for a postal address made of five optional string parts. ToString joins those
 * parts into one display line using a localized format. It then trims the separators that empty
 * parts leave behind.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using TELDERIA.UI;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class Address {
        private String city = null;
        [DataMember(Name = "city")]
        public String City {
            get { return city; }
            set { city = value; }
        }

        private String country = null;
        [DataMember(Name = "country")]
        public String Country {
            get { return country; }
            set { country = value; }
        }

        private String state = null;
        [DataMember(Name = "state")]
        public String State {
            get { return state; }
            set { state = value; }
        }

        private String street = null;
        [DataMember(Name = "street")]
        public String Street {
            get { return street; }
            set { street = value; }
        }

        private String zip = null;
        [DataMember(Name = "zip")]
        public String Zip {
            get { return zip; }
            set { zip = value; }
        }

        public override string ToString() {
            // Null parts become empty strings. The country value is mapped through
            // CountryToIndexConverter to an index into Localization.Country.Countries, and that
            // entry's Name is printed.
            string Result = String.Format(TELDERIA.Localization.UI.AddressFormat,
                                          Street == null ? "" : Street,
                                          City == null ? "" : City,
                                          State == null ? "" : State,
                                          Country == null ? "" : Localization.Country.Countries[CountryToIndexConverter.Convert(Country)].Name,
                                          Zip == null ? "" : Zip
                                         );
            // Trims spaces and commas from both ends, then collapses ", ," to ",". Replace skips
            // overlapping matches, so runs need repeated passes: "A, , , , B" becomes "A, , B"
            // after one pass and "A, B" after the second.
            Result = Result.Trim(new[] { ' ', ',' }).Replace(", ,", ",").Replace(", ,", ",").Replace(", ,", ",");
            return Result;
        }
    }
}
