/*
 * Groups a friendly name with a list of phones, with no serialization attributes.
 */
using System.Xml.Serialization;

namespace TELDERIA.Server.Wim
{
    public class UpdatePhoneContactsItem
    { public string Friendly;
        public Phone[] Phones;
     }
}
