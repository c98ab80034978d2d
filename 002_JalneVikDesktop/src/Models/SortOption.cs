namespace JalneVik.Desktop.Models
{
    /// <summary>
    /// One way a list can be sorted: the key the list sorts by and the text its button shows.
    /// </summary>
    public class SortOption
    {
        public string Key { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;

        public override string ToString() => DisplayName;

        /// <summary>The keys the catalog lists sort by.</summary>
        public static class SortKeys
        {
            public const string DateCreated = "dateCreated";
            public const string NameAlphabetical = "nameAlphabetical";
        }
    }
}
