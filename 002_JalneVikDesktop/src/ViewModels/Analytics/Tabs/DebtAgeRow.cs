namespace JalneVik.Desktop.ViewModels.Analytics.Tabs
{
    // Bir borç yaşı kovasının satırı: tutar, belge sayısı, pay ve gecikme vurgusu.
    public sealed class DebtAgeRow
    {
        public string Label { get; init; } = string.Empty;
        public decimal Amount { get; init; }
        public int Documents { get; init; }
        public string ShareText { get; init; } = string.Empty;
        /// <summary>
        /// Share is held twice, as ready text and as a width, and nothing here keeps the two in
        /// step.
        /// </summary>
        public double ShareWidth { get; init; }
        public bool IsLate { get; init; }
    }
}
