/*
 * Lists the item notes screen's text keys as constants. Each value is "ItemNote." followed by the
 * member's own name.
 */
namespace JalneVik.Desktop.Resources.Localization;

/// <summary>Text keys of the windows, each the key's own name until translations ship.</summary>
public static partial class WindowTexts
{
    /// <summary>The item notes screen.</summary>
    public static partial class ItemNote
    {
        /// <summary>
        /// Members are kept in alphabetical order. A new key follows the same pattern, e.g.
        /// ApplyAllItems maps to "ItemNote.ApplyAllItems".
        /// </summary>
        public const string ApplyAllItems = "ItemNote.ApplyAllItems";
        public const string ApplySelected = "ItemNote.ApplySelected";
        public const string ConfirmDelete = "ItemNote.ConfirmDelete";
        public const string CopyAllItemsToCategory = "ItemNote.CopyAllItemsToCategory";
        public const string CopyToCategory = "ItemNote.CopyToCategory";
        public const string CostNumberHint = "ItemNote.CostNumberHint";
        public const string LoadError = "ItemNote.LoadError";
        public const string SalePriceNumberHint = "ItemNote.SalePriceNumberHint";
        public const string Saved = "ItemNote.Saved";
        public const string TextRequired = "ItemNote.TextRequired";
        /// <summary>
        /// Title follows the same pattern, so its value is "ItemNote.Title".
        /// </summary>
        public const string Title = "ItemNote.Title";
    }
}
