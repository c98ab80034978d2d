namespace JalneVik.Core.Localization;

/// <summary>
/// Filter and column names the customer list passes back to the customer service (the program
/// shows the key until translations ship).
/// </summary>
public static partial class Loc
{
    public const string Status_Active = "Status_Active";
    public const string Status_Inactive = "Status_Inactive";
    public const string Debt_WithDebt = "Debt_WithDebt";
    public const string Debt_NoDebt = "Debt_NoDebt";
    public const string Column_Name = "Column_Name";
    public const string Column_Debt = "Column_Debt";
    public const string Column_Sold = "Column_Sold";
    public const string Column_Date = "Column_Date";
}
