namespace JalneVik.Application.Services;

/// <summary>
/// Base unit names with a meaning of their own: an order-detail line of a restaurant is a product
/// under this unit name, and the Excel import and export pass it over.
/// </summary>
public static class BaseUnitType
{
    public const string OrderDetail = "OrderDetail";
}
