namespace JalneVik.Desktop.ViewModels.Analytics.Tabs
{
    // En çok borcu olan bir cari: sıra, ad, telefon, bakiye, açık belgeler,
    // en eski açık belge ve gecikme vurgusu.
    public sealed class DebtorRow
    {
        public int Rank { get; init; }
        public string Name { get; init; } = string.Empty;
        public string Phone { get; init; } = string.Empty;
        /// <summary>
        /// Derived rather than set, so a row with an empty Phone reports no phone.
        /// </summary>
        public bool HasPhone => Phone.Length > 0;
        public decimal Balance { get; init; }
        public int OpenDocuments { get; init; }
        /// <summary>
        /// Oldest open age comes as preformatted text, not a number.
        /// </summary>
        public string OldestText { get; init; } = string.Empty;
        public bool IsLate { get; init; }
    }
}
