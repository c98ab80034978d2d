namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>Text keys of the scale barcode messages (PosViewModel.ScaleBarcode), each its own name; a format keeps its arguments.</summary>
internal static class LocalizationClass
{
    internal static class AppLanguage
    {
        public const string notFoundTitle_key = "notFoundTitle_key";
        public const string warningTitle_key = "warningTitle_key";
        public const string ScaleProductNotFound_Format_key = "ScaleProductNotFound_Format_key {0}";
        public const string ScaleProductNotWeighted_Format_key = "ScaleProductNotWeighted_Format_key {0}";
        public const string ScaleWeightNotFound_Format_key = "ScaleWeightNotFound_Format_key {0}";
        public const string ScalePriceMismatch_Format_key = "ScalePriceMismatch_Format_key {0} {1} {2}";
        /// <summary>The weight unit text App.WeightUnitDisplay holds for kilograms.</summary>
        public const string weightKgKey = "kg";
        public const string CurrencyInputFormat = "0.00";
        public const string NumericQuantityFormat = "0.###";
    }
}
