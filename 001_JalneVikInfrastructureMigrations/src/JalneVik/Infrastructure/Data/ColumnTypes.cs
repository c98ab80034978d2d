namespace JalneVik.Infrastructure.Data;

/// <summary>
/// Column types shared by the model's configurations, so amounts and quantities are stored alike.
/// </summary>
public static class ColumnTypes
{
    /// <summary>Amounts: two decimal places, as ServiceItem.Price and Worker.CommissionValue.</summary>
    public static string Money() => "numeric(18,2)";

    /// <summary>Quantities: three decimal places, enough for weights in kilograms.</summary>
    public static string Quantity() => "numeric(18,3)";
}
