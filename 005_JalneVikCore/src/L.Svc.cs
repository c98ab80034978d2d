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
