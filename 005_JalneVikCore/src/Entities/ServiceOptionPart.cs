namespace JalneVik.Core.Entities;

public class ServiceOptionPart
{
    public int Id { get; set; }
    public int ServiceOptionId { get; set; }
    public int ProductId { get; set; }
    public string? ProductName { get; set; }
    public decimal Quantity { get; set; } = 1;
}
