/*
 * Sort orders for stored messages: None at 0, then ascending and descending variants of From and
 * of Date.
 */
namespace TELDERIA.Server.Wim
{
    public enum StoredIMSortOrderType
    {
        [JsonString( "none" )] None = 0,
        [JsonString( "ascendingFrom" )] AscendingFrom = 1,
        [JsonString( "descendingFrom" )] DescendingFrom = 2,
        [JsonString( "ascendingDate" )] AscendingDate = 3,
        [JsonString( "descendingDate" )] DescendingDate = 4
    }
}
