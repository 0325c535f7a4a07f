/*
 * Enumerates twenty religion choices valued 0 to 19, each paired with a camel-case string by its
 * JsonString attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum ReligionCode
    {
        /// <summary>
        /// Unknown, 0, is the default for an unset value and is a separate member from NoAnswer, 1,
        /// so code that treats both as missing must check each.
        /// </summary>
        [JsonString( "unknown" )] Unknown = 0,
        [JsonString( "noAnswer" )] NoAnswer = 1,
        [JsonString( "agnostic" )] Agnostic = 2,
        [JsonString( "atheist" )] Atheist = 3,
        [JsonString( "bahai" )] Bahai = 4,
        [JsonString( "buddhist" )] Buddhist = 5,
        [JsonString( "christian" )] Christian = 6,
        [JsonString( "hindu" )] Hindu = 7,
        [JsonString( "jain" )] Jain = 8,
        [JsonString( "jewish" )] Jewish = 9,
        [JsonString( "muslim" )] Muslim = 10,
        [JsonString( "mormon" )] Mormon = 11,
        [JsonString( "neoPaganist" )] NeoPaganist = 12,
        [JsonString( "rastafarian" )] Rastafarian = 13,
        [JsonString( "shinto" )] Shinto = 14,
        [JsonString( "sikh" )] Sikh = 15,
        [JsonString( "spiritualButNotReligious" )] SpiritualButNotReligious = 16,
        [JsonString( "unitarian" )] Unitarian = 17,
        [JsonString( "zoroastrian" )] Zoroastrian = 18,
        /// <summary>
        /// Other is last at 19; a member added after it would take 20 unless given an explicit
        /// number.
        /// </summary>
        [JsonString( "other" )] Other = 19
    }
}
