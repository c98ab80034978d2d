/*
 * Holds one product's old and new quantity and cost as plain properties over private fields, with
 * no validation or change notification.
 */
using System;

namespace JalneVik.Desktop.ViewModels.Audit;

public class ProductChangeItem
{
    /// <summary>
    /// Starts empty rather than null, as ProductName does.
    /// </summary>
    private string _type = string.Empty;
    public string Type
    {
        get => _type;
        set => _type = value;
    }

    private string _productName = string.Empty;
    public string ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    /// <summary>
    /// Left null by default, so readers must handle a missing image.
    /// </summary>
    private string? _imagePath;
    public string? ImagePath
    {
        get => _imagePath;
        set => _imagePath = value;
    }

    /// <summary>
    /// Quantities and costs start at zero.
    /// </summary>
    private decimal _oldQty;
    public decimal OldQty
    {
        get => _oldQty;
        set => _oldQty = value;
    }

    private decimal _newQty;
    public decimal NewQty
    {
        get => _newQty;
        set => _newQty = value;
    }

    private decimal _oldCost;
    public decimal OldCost
    {
        get => _oldCost;
        set => _oldCost = value;
    }

    private decimal _newCost;
    public decimal NewCost
    {
        get => _newCost;
        set => _newCost = value;
    }
}
