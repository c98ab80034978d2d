namespace JalneVik.Application.DTOs;

/// <summary>
/// Filter value of the sales list that applies no filter.
/// </summary>
public static class SalesListValues
{
    public const string All = "all";
}
