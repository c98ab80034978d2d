namespace JalneVik.Core.Entities;

/// <summary>
/// One key/value setting of the shop, grouped by Category.
/// </summary>
public class Setting
{
    public int Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public string? Category { get; set; }
}
