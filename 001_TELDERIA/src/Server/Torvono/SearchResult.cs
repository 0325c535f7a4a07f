// Replacement of the missing TorvonoProfile.SearchResult: one reply to a contact search.
using System.Collections.Generic;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// SearchId is the id the search request returned; Contacts are the contacts found.
        /// </summary>
        public class SearchResult
        {
            public uint SearchId;
            public List<torvonoContact> Contacts = new List<torvonoContact>();
        }
    }
}
