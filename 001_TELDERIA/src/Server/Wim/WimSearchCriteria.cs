namespace TELDERIA.Server.Wim
{
    /// <summary>
    /// What a member directory search asks for: a keyword (name, nick or id) and the filters of the
    /// search page. Zero ages and an unknown gender filter nothing.
    /// </summary>
    public class WimSearchCriteria
    {
        public string Keyword { get; set; }
        public bool AuthRequired { get; set; }
        public string Language { get; set; }
        public bool Online { get; set; }
        public bool Photo { get; set; }
        public int AgeMin { get; set; }
        public int AgeMax { get; set; }
        public Gender Gender { get; set; }
    }
}
