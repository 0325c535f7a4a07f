/*
 * Holds one phone entry for data binding, splitting a phone's number into a country and a local
 * number. A static table of "+digits" prefixes built from Country.CountryCodes is sorted longest
 * first, and the Phone constructor takes the first prefix the number starts with. The split is
 * kept twice: read-only as CountryOnServer and NumberOnServer, and as editable Country and Number.
 * A new entry made without a phone gets a country picked from the current culture. IsVisible and
 * Country raise PropertyChanged through a lock-free handler field, and equality compares phone
 * numbers.
 */
namespace TELDERIA.UI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using TELDERIA.Localization;
    using TELDERIA.Server.Wim;
    
    public class WimPhoneItem : INotifyPropertyChanged
    {
        private static CountryPrefix[] prefixes;
        
        public readonly Phone Phone;
        
        public readonly Country CountryOnServer;
        
        public readonly string NumberOnServer;
        
        private Visibility isVisible;
        
        private Country country;
        
        public WimPhoneItem Next;
        
        private PropertyChangedEventHandler propertyChanged;
        
        private string header;
        
        private string number;
        
        public WimPhoneItem()
        {
            Country[] codes = Country.CountryCodes;
            // The region part after the last '-' of the culture name is matched to a country Id,
            // e.g. "en-GB" gives "GB"; with no match Country stays null.
            Country = codes.FirstOrDefault((Localization.Country c) => c.Id == System.Globalization.CultureInfo.CurrentCulture.Name.Split('-').LastOrDefault());
            Phone = null;
        }
        
        public WimPhoneItem(Phone p)
        {
            string phoneNumber = Helper.cgt(p.PhoneNumber);
            // Prefixes are ordered longest first, so for "+1234567" with both "+1" and "+123"
            // known, "+123" wins and the local number is "4567".
            for (int i = 0; i < prefixes.Length; i++)
            {
                if (phoneNumber.StartsWith(prefixes[i].Prefix))
                {
                    CountryOnServer = prefixes[i].Country;
                    NumberOnServer = phoneNumber.Substring(prefixes[i].Prefix.Length);
                    break;
                }
            }
            // No prefix matched: the whole number is kept and both countries stay null.
            if (CountryOnServer == null)
            {
                NumberOnServer = phoneNumber;
            }
            Country = CountryOnServer;
            Number = NumberOnServer;
            Phone = p;
        }
        
        static WimPhoneItem()
        {
            Country[] codes = Country.CountryCodes;
            // Sorting on negative length puts the longest prefixes first, which the Phone
            // constructor's first-match loop depends on.
            prefixes = codes.Select(delegate(Country c)
            {
                return new CountryPrefix(c);
            }).OrderBy(delegate(CountryPrefix c)
            {
                return -c.Prefix.Length;
            }).ToArray();
        }
        
        public Visibility IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        
        public string Header
        {
            get
            {
                return header;
            }
            // Unlike IsVisible and Country, setting this raises no PropertyChanged.
            set
            {
                header = value;
            }
        }
        
        public Country Country
        {
            get
            {
                return country;
            }
            set
            {
                country = value;
                OnPropertyChanged("Country");
            }
        }
        
        public string Number
        {
            get
            {
                return number;
            }
            // Raises no PropertyChanged, so bindings are not told about a change made here.
            set
            {
                number = value;
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler expected;
                PropertyChangedEventHandler current = this.propertyChanged;
                // Retries until CompareExchange finds the field still holding the delegate that
                // was combined, so a concurrent add or remove on another thread is not lost.
                do
                {
                    expected = current;
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, (PropertyChangedEventHandler)System.Delegate.Combine(expected, value), expected);
                }
                while ((object)current != (object)expected);
            }
            remove
            {
                PropertyChangedEventHandler expected;
                PropertyChangedEventHandler current = this.propertyChanged;
                do
                {
                    expected = current;
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, (PropertyChangedEventHandler)System.Delegate.Remove(expected, value), expected);
                }
                while ((object)current != (object)expected);
            }
        }
        
        private void OnPropertyChanged(string propertyName)
        {
            // Reading the field once into a local means a handler removed on another thread
            // between the null check and the call cannot cause a null call.
            PropertyChangedEventHandler handler = this.propertyChanged;
            if ((object)handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        public override bool Equals(object obj)
        {
            WimPhoneItem other = obj as WimPhoneItem;
            if (other != null)
            {
                // Two entries without a phone are equal; an entry without a phone never equals one
                // with a phone.
                if (this.Phone == null)
                {
                    return other.Phone == null;
                }
                if (other.Phone != null)
                {
                    return (this.Phone.PhoneNumber == other.Phone.PhoneNumber);
                }
            }
            return false;
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        
        private class CountryPrefix
        {
            public Country Country;
            public string Prefix;
            
            public CountryPrefix(Country a)
            {
                Country = a;
                // Non-digit characters of the country code are dropped, e.g. a code "1-684"
                // becomes "+1684".
                this.Prefix = "+" + new string(a.CountryCode.Where(delegate(char ch)
                {
                    return char.IsDigit(ch);
                }).ToArray());
            }
        }
    }
    public enum ContactListStyle { Grouped, Plain, FullTree }
    public enum ContactStyle { Classic, Tomb } 
}
