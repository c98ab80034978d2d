/*
 * Bindable row for one product line change: old and new quantity, cost and price, plus remaining
 * and added quantities, unit, supplied quantity and supplier name. Setters raise PropertyChanged
 * for their own property and for the computed values that depend on them, so bindings refresh
 * without extra calls.
 */
using System.ComponentModel;

using static eaa.fkk;

namespace JalneVik.Desktop.ViewModels.Audit;

public class ProductChangeItem : INotifyPropertyChanged
{
    /// <summary>
    /// Declared non-null for the compiler but null until ProductName is assigned, so Name and
    /// DisplayName can return null before that.
    /// </summary>
    private string _productName = null!;
    public string ProductName
    {
        get => _productName;
        // Also notifies DisplayName, because DisplayName returns the product name unless
        // ReturnType selects the unit name.
        set { _productName = value; OnPropertyChanged(nameof(ProductName)); OnPropertyChanged(nameof(DisplayName)); }
    }

    private decimal _oldQty;
    public decimal OldQty
    {
        get => _oldQty;
        set 
        { 
            _oldQty = value; 
            OnPropertyChanged(nameof(OldQty)); 
            // RemainingTotalStockQty reads both quantities, so either setter must announce it.
            OnPropertyChanged(nameof(RemainingQty));
            OnPropertyChanged(nameof(RemainingTotalStockQty));
        }
    }

    private decimal _newQty;
    public decimal NewQty
    {
        get => _newQty;
        set 
        { 
            _newQty = value; 
            OnPropertyChanged(nameof(NewQty)); 
            OnPropertyChanged(nameof(RemainingQty));
            OnPropertyChanged(nameof(RemainingTotalStockQty));
        }
    }

    private decimal _oldCost;
    public decimal OldCost
    {
        get => _oldCost;
        set { _oldCost = value; OnPropertyChanged(nameof(OldCost)); }
    }

    private decimal _newCost;
    public decimal NewCost
    {
        get => _newCost;
        set { _newCost = value; OnPropertyChanged(nameof(NewCost)); }
    }

    private decimal _oldPrice;
    public decimal OldPrice
    {
        get => _oldPrice;
        set { _oldPrice = value; OnPropertyChanged(nameof(OldPrice)); }
    }

    private decimal _newPrice;
    public decimal NewPrice
    {
        get => _newPrice;
        set { _newPrice = value; OnPropertyChanged(nameof(NewPrice)); }
    }

    private decimal _remainingQty;
    public decimal RemainingQty
    {
        get => _remainingQty;
        set { _remainingQty = value; OnPropertyChanged(nameof(RemainingQty)); }
    }

    private decimal _addedQty;
    public decimal AddedQty
    {
        get => _addedQty;
        set { _addedQty = value; OnPropertyChanged(nameof(AddedQty)); }
    }

    /// <summary>
    /// Falls back to NewQty only when OldQty is exactly zero. For example, OldQty 5 and NewQty 8
    /// give 5; OldQty 0 and NewQty 8 give 8.
    /// </summary>
    public decimal RemainingTotalStockQty => OldQty != 0 ? OldQty : NewQty;

    /// <summary>
    /// Returns the stored product name and raises no notification of its own.
    /// </summary>
    public string Name => _productName;
    /// <summary>
    /// A plain auto-property that raises no PropertyChanged. DisplayName checks it against the
    /// three CIs*() values whenever the binding reads it.
    /// </summary>
    public string? ReturnType { get; set; }
    
    // DisplayName is Product or Unit depending on type
    public string? DisplayName => (ReturnType == CIsB() || ReturnType == CIsY() || ReturnType == CIsZ()) ? _unitName : _productName;

    private string? _unitName;
    public string? UnitName 
    { 
        get => _unitName; 
        // Notifies DisplayName as well, since the unit name is what DisplayName returns for the
        // matching return types.
        set { _unitName = value; OnPropertyChanged(nameof(UnitName)); OnPropertyChanged(nameof(DisplayName)); } 
    }

    private string? _suppliedQty;
    public string? SuppliedQty
    {
        get => _suppliedQty;
        set { _suppliedQty = value; OnPropertyChanged(nameof(SuppliedQty)); }
    }

    private string? _supplierName;
    public string? SupplierName
    {
        get => _supplierName;
        set { _supplierName = value; OnPropertyChanged(nameof(SupplierName)); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Virtual so a derived row can react to or extend notifications; with no subscribers it does
    /// nothing.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
