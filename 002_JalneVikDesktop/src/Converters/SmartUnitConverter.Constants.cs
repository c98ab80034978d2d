namespace JalneVik.Desktop.Converters
{
    /// <summary>
    /// The unit spellings SmartUnitConverter recognises and the text keys of the labels it maps
    /// them to. Keys are looked up through ILocalizationService, which shows a missing key as
    /// itself.
    /// </summary>
    internal static class Constants
    {
        public const string LangEn = "en";
        public const string LangAr = "ar";
        public const string LangTr = "tr";
        public const string Default = "piece";

        // Text keys of the unit labels.
        public const string SystemDefaultUnit = "Units.Piece";
        public const string SystemDefaultUnit2 = "Units.Pack";
        public const string SystemDefaultUnit2Singular = "Units.Package";
        public const string SystemDefaultUnit3 = "Units.Box";
        public const string SystemMeasurePiece = "Units.Measure.Piece";
        public const string SystemMeasurePack = "Units.Measure.Pack";
        public const string SystemMeasurePackage = "Units.Measure.Package";
        public const string SystemMeasureBox = "Units.Measure.Box";
        public const string SystemPackUnit = "Units.PackUnit";
        public const string SystemBoxUnit = "Units.BoxUnit";

        /// <summary>Prefix of a per-unit key: the unit's own name follows it.</summary>
        public const string SystemProductUnit = "Units.Product.";

        // Spellings, compared trimmed and lower-cased.
        public const string UnitPiece = "piece";
        public const string UnitPC1 = "pieces";
        public const string UnitPC2 = "pcs";
        public const string UnitPC3 = "pc.";
        public const string UnitPC4 = "pcs.";
        public const string UnitPC5 = "unit";
        public const string UnitPC6 = "units";
        public const string UnitPack = "pack";
        public const string UnitPack1 = "packs";
        public const string UnitPack2 = "pk";
        public const string UnitPack3 = "pkt";
        public const string UnitPack4 = "packet";
        public const string UnitPack5 = "packets";
        public const string UnitPackage = "package";
        public const string UnitPackage1 = "packages";
        public const string UnitBox = "carton";

        // TimeSpanToReadableStringConverter: text keys and their fallbacks; Empty starts the text.
        public const string keyJustNow = "keyJustNow";
        public const string DefaultValue = "DefaultValue";
        public const string Empty = "";
        public const string SystemHourUnit = "SystemHourUnit";
        public const string HourUnit = "HourUnit";
        public const string SystemMinuteUnit = "SystemMinuteUnit";
        public const string MinuteUnit = "MinuteUnit";
    }
}
