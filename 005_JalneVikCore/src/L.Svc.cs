namespace JalneVik.Core;

/// <summary>
/// Text keys of the desktop's screens; each value is the key's own name, shown until
/// translations ship. Members of the services, stations and tables screens.
/// </summary>
public static partial class L
{
    public const string CommissionNone = "CommissionNone";
    public const string Percent = "Percent";
    public const string FixedDirham = "FixedDirham";
    public const string Manat = "Manat";
    public const string CommissionInvalid = "CommissionInvalid";
    public const string PercentRange = "PercentRange";
    public const string NameRequired = "NameRequired";
    public const string CatalogSaved = "CatalogSaved";
    public const string CatalogLoadFailed = "CatalogLoadFailed";
    public const string CatalogDeleteConfirm = "CatalogDeleteConfirm";
    public const string CatalogDeactivated = "CatalogDeactivated";
    public const string All = "All";
    public const string OrderBy = "OrderBy";
}

public static partial class L
{
    /// <summary>Keys of the admin screens (order statuses).</summary>
    public static partial class Admin
    {
        public const string OrderStatuses = "Admin.OrderStatuses";
        public const string AddOrderStatus = "Admin.AddOrderStatus";
        public const string EditOrderStatuses = "Admin.EditOrderStatuses";
    }
}

public static partial class L
{
    /// <summary>Keys of the error lines ErrorMessages gives.</summary>
    public static partial class Errors
    {
        public const string Generic = "Errors.Generic";
    }
}

public static partial class L
{
    /// <summary>Keys of the floors and tables screen.</summary>
    public static partial class Tables
    {
        public const string DialogAddFloorTitle = "Tables.DialogAddFloorTitle";
        public const string DialogAddTableTitle = "Tables.DialogAddTableTitle";
        public const string DialogDeleteFloorMessageFmt = "Tables.DialogDeleteFloorMessageFmt";
        public const string DialogDeleteFloorTitle = "Tables.DialogDeleteFloorTitle";
        public const string DialogDeleteTableMessageFmt = "Tables.DialogDeleteTableMessageFmt";
        public const string DialogDeleteTableTitle = "Tables.DialogDeleteTableTitle";
        public const string DialogFloorNamePrompt = "Tables.DialogFloorNamePrompt";
        public const string DialogRenameFloorTitle = "Tables.DialogRenameFloorTitle";
        public const string DialogTableNamePrompt = "Tables.DialogTableNamePrompt";
        public const string ErrorRange = "Tables.ErrorRange";
        public const string ErrorTableNameEmpty = "Tables.ErrorTableNameEmpty";
        public const string LabelsTableCountFmt = "Tables.LabelsTableCountFmt";
        public const string RangeAddedFmt = "Tables.RangeAddedFmt";
        public const string RangeAddedPartialFmt = "Tables.RangeAddedPartialFmt";
    }

    /// <summary>Keys shared by the screens' message boxes.</summary>
    public static partial class Ui
    {
        public const string ModalInfoTitle = "Ui.ModalInfoTitle";
    }
}
