/*
 * Backs a stock-adjustment dialog for one product. The constructor builds the selectable units: a
 * synthetic base unit with Id 0, then the product's non-deleted units sorted by conversion factor.
 * It also builds the opened-item list, then selects the base unit and the first opened item. The
 * user picks a movement type, a target (closed or opened stock) and a unit. The computed labels,
 * book balances and watermark follow those choices through NotifyPropertyChangedFor attributes on
 * the backing fields. CanSave gates saving on the quantity's sign, Validate adds precision checks,
 * and a messenger registration refreshes labels when branding changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalneVik.Desktop.ViewModels.Inventory;

public partial class StockAdjustmentViewModel : ViewModelBase
{
    /// <summary>
    /// Resolves ILocalizationService from App.Services on every call and returns Get(c); if the
    /// container, the service or its result is null, the key itself comes back unchanged. Being
    /// static, it also serves the field initializer and the nested OpenedItemDisplay.
    /// </summary>
    private static string A(string c) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(c) ?? c;

    /// <summary>
    /// Reads only the quantity and movement type, so it can be true while Validate still fails,
    /// e.g. 2.5 pieces of closed, non-weight stock.
    /// </summary>
    public bool CanSave
    {
        get
        {
            if (!Quantity.HasValue)
                return false; // لم يكتب الرقم بعد

            // 🚀 السماح بالقيمة الصفرية فقط في حركة التسوية المطلقة
            if (SelectedMovementType == MovementType.Adjustment)
                return Quantity.Value >= 0;

            // باقي الحركات (بيع، شراء، تلف) يجب أن تكون أكبر من صفر
            return Quantity.Value > 0;
        }
    }

    /// <summary>
    /// The unit picker shows only for closed stock, and never for a pure weight product (sold by
    /// weight and not breakable bulk); hybrid products keep it.
    /// </summary>
    public bool IsUnitTargetingVisible => SelectedTarget == AdjustmentTarget.ClosedStock && (!Product.IsSoldByWeight || Product.IsBreakableBulk);

    public string QuantityWatermark
    {
        get
        {
            // Same condition as QuantityInputLabel: opened stock or a pure weight product means
            // the quantity is a weight, so the weight unit from App.WeightUnitDisplay is shown
            // instead of the selected unit's name.
            if (SelectedTarget == AdjustmentTarget.OpenedStock || (Product.IsSoldByWeight && !Product.IsBreakableBulk))
                return App.WeightUnitDisplay == Strings.Label_KG ? A(eaa.fkk.amL()) : A(eaa.fkk.amM());

            return SelectedUnit?.DisplayName ?? eaa.fkk.TH();
        }
    }

    public double ClosedBookBalance
    {
        get
        {
            // The base option (Id 0), no selection, or a factor of 1 or less returns the raw
            // quantity, which also avoids dividing by zero. Otherwise quantity 24 with a factor-12
            // unit gives 2.
            if (SelectedUnit == null || SelectedUnit.Id == 0 || SelectedUnit.ConversionFactor <= 1)
                return (double)Product.Quantity;

            return (double)Product.Quantity / (double)SelectedUnit.ConversionFactor;
        }
    }

    public string ClosedBookBalanceUnitName
    {
        get
        {
            // Base-unit cases fall back to the product's localized base unit name rather than the
            // synthetic option's stored name.
            if (SelectedUnit == null || SelectedUnit.Id == 0 || SelectedUnit.IsBaseUnit)
            {
                var locSvc = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
                return SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, locSvc, null);
            }
            return SelectedUnit.UnitName;
        }
    }

    /// <summary>
    /// Sums RemainingWeight of opened items with a positive weight only, divided by 1000 when the
    /// display unit is Strings.Label_KG; items of 1500 and 250 give 1.75.
    /// </summary>
    public double OpenedBookBalance => Product.OpenedItems?.Any() == true
        ? (double)Product.OpenedItems.Where(i => i.RemainingWeight > 0).Sum(i => i.RemainingWeight) / (App.WeightUnitDisplay == Strings.Label_KG ? 1000d : 1d)
        : 0;

    /// <summary>
    /// Same positive-weight sum as OpenedBookBalance but formatted per display unit; with no opened
    /// items a fixed string for that unit is returned.
    /// </summary>
    public string OpenedBookBalanceDisplay => Product.OpenedItems?.Any() == true
        ? App.WeightUnitDisplay == Strings.Label_KG
            ? ((double)Product.OpenedItems.Where(i => i.RemainingWeight > 0).Sum(i => i.RemainingWeight) / 1000d).ToString(eaa.fkk.atW())
            : ((double)Product.OpenedItems.Where(i => i.RemainingWeight > 0).Sum(i => i.RemainingWeight)).ToString(eaa.fkk.aml())
        : App.WeightUnitDisplay == Strings.Label_KG ? eaa.fkk.dsl() : eaa.fkk.nh();

    public string OpenedBookBalanceUnitName => A(App.WeightUnitDisplay == Strings.Label_KG ? eaa.fkk.amL() : eaa.fkk.amM());
    /// <summary>
    /// Product quantity as stored, with no unit conversion.
    /// </summary>
    public double TotalSealedPieces => (double)Product.Quantity;
    public string TotalSealedPiecesDisplay => Product.IsSoldByWeight && App.WeightUnitDisplay == Strings.Label_KG
        ? Product.Quantity.ToString(eaa.fkk.atW())
        : Product.Quantity.ToString(eaa.fkk.aml());

    public string MinStockLevelDisplay => Product.IsSoldByWeight && App.WeightUnitDisplay == Strings.Label_KG
        ? Product.MinStockLevel.ToString(eaa.fkk.atW())
        : Product.MinStockLevel.ToString(eaa.fkk.aml());

    public string TotalSealedPiecesUnitName => Product.IsSoldByWeight
            ? A(App.WeightUnitDisplay == Strings.Label_KG ? eaa.fkk.amL() : eaa.fkk.amM())
            : SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService, null);
    public bool IsHybrid => Product.IsBreakableBulk;

    /// <summary>
    /// The opened-stock target is offered only for breakable-bulk products.
    /// </summary>
    public bool ShowOpenedStockOption => IsHybrid;

    public string QuantityInputLabel
    {
        get
        {
            // typeLabel is used only by the closed-stock branch below; the weight branch builds
            // its own contextLabel.
            var typeLabel = SelectedMovementType switch
            {
                MovementType.StockIn => A(eaa.fkk.bWC()), // إضافة في المخزن
                MovementType.Sale => A(eaa.fkk.bWc()),
                MovementType.Adjustment => A(eaa.fkk.bWb()),
                MovementType.Damage => A(eaa.fkk.bWD()),
                MovementType.Return => A(eaa.fkk.bWd()),
                _ => A(eaa.fkk.bWE())
            };

            if (SelectedTarget == AdjustmentTarget.OpenedStock || (Product.IsSoldByWeight && !Product.IsBreakableBulk))
            {
                var unit = App.WeightUnitDisplay == Strings.Label_KG ? A(eaa.fkk.amL()) : A(eaa.fkk.amM());

                var contextLabel = SelectedMovementType switch
                {
                    MovementType.StockIn => A(eaa.fkk.Cbb()),
                    MovementType.Sale => A(eaa.fkk.Cbc()),
                    MovementType.Adjustment => A(eaa.fkk.Cbd()),
                    MovementType.Damage => A(eaa.fkk.Cbe()),
                    MovementType.Return => A(eaa.fkk.Cbf()),
                    _ => A(eaa.fkk.Cbg())
                };

                return string.Format(A(eaa.fkk.CbH()), contextLabel, unit);
            }

            // The selected unit's display name is wrapped between two fixed pieces; with no unit
            // selected a fixed fallback is used.
            var targetUnit = SelectedUnit != null ? $"{eaa.fkk.ace()}{SelectedUnit.DisplayName}{eaa.fkk.acF()}" : eaa.fkk.TH();
            return string.Format(A(eaa.fkk.bWA()), typeLabel, targetUnit);
        }
    }

    public (bool IsValid, string ErrorMessage) Validate()
    {
        // Checks run in order: missing, negative, then zero (rejected for every type except
        // Adjustment), then precision for the chosen target. The first failure returns its
        // localized message.
        if (!Quantity.HasValue) return (false, A(eaa.fkk.bWB()));
        if (Quantity < 0) return (false, A(eaa.fkk.bWa()));
        if (SelectedMovementType != MovementType.Adjustment)
        {
            if (Quantity == 0)
                return (false, A(eaa.fkk.bvz()));
        }
        if (SelectedTarget == AdjustmentTarget.ClosedStock)
        {
            if (!Product.IsSoldByWeight)
            {
                double qty = Quantity.Value;
                // Closed stock of a non-weight product must be whole within 0.0001; 2.4 is
                // rejected and the message suggests 2.
                if (Math.Abs(qty - Math.Round(qty)) > 0.0001)
                    return (false, string.Format(A(eaa.fkk.bvy()), Math.Round(qty)));
            }
        }
        else if (SelectedTarget == AdjustmentTarget.OpenedStock)
        {
            double qty = Quantity.Value;
            if (App.WeightUnitDisplay == Strings.Label_KG)
            {
                // In kilograms, qty*1000 must be whole, so at most three decimals: 1.234 passes
                // and 1.2345 fails.
                if (Math.Abs((qty * 1000) - Math.Round(qty * 1000)) > 0.0001)
                    return (false, A(eaa.fkk.CbI()));
            }
            else if (Math.Abs(qty - Math.Round(qty)) > 0.0001)
                return (false, string.Format(A(eaa.fkk.bvY()), Math.Round(qty)));
        }
        // Success carries an empty message.
        return (true, string.Empty);
    }

    [ObservableProperty]
    private Product _product;

    /// <summary>
    /// Nullable so an empty box differs from zero, which Adjustment accepts.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private double? _quantity;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private string _reason = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuantityInputLabel))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private MovementType _selectedMovementType;

    [ObservableProperty]
    private ObservableCollection<ProductUnit> _availableUnits = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuantityInputLabel))]
    [NotifyPropertyChangedFor(nameof(ClosedBookBalance))]
    [NotifyPropertyChangedFor(nameof(ClosedBookBalanceUnitName))]
    [NotifyPropertyChangedFor(nameof(QuantityWatermark))]
    private ProductUnit _selectedUnit;

    /// <summary>
    /// Changing the target flips between unit and weight input, so balances, visibility, label and
    /// watermark are all re-raised.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuantityInputLabel))]
    [NotifyPropertyChangedFor(nameof(ClosedBookBalance))]
    [NotifyPropertyChangedFor(nameof(ClosedBookBalanceUnitName))]
    [NotifyPropertyChangedFor(nameof(OpenedBookBalance))]
    [NotifyPropertyChangedFor(nameof(IsUnitTargetingVisible))]
    [NotifyPropertyChangedFor(nameof(QuantityWatermark))]
    private AdjustmentTarget _selectedTarget;

    [ObservableProperty]
    private ObservableCollection<OpenedItemDisplay> _availableOpenedItems = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(OpenedBookBalance))]
    private OpenedItemDisplay _selectedOpenedItem;

    public IRelayCommand SaveCommand { get; set; }
    public IRelayCommand CloseCommand { get; set; }

    public enum AdjustmentTarget { ClosedStock, OpenedStock }

    public record MovementOption(MovementType Value, string Label);
    /// <summary>
    /// Wraps an opened item for the picker, reading App.WeightUnitDisplay on each access.
    /// DisplayText shows remaining weight divided by 1000 with three decimals in kilograms, or as
    /// stored with two decimals otherwise.
    /// </summary>
    public class OpenedItemDisplay
    {
        public OpenedProductItem Entity { get; }
        public OpenedItemDisplay(OpenedProductItem entity) => Entity = entity;
        public string DisplayText => App.WeightUnitDisplay == Strings.Label_KG
            ? $"{Entity.RemainingWeight / 1000m:N3} {A(eaa.fkk.amL())}"
            : $"{Entity.RemainingWeight:N2} {A(eaa.fkk.amM())}";
        public DateTime OpenedAt => Entity.OpenedAt;
        public string FormattedOpenedAt => Entity.OpenedAt.ToString(eaa.fkk.avJ());
        public int Id => Entity.Id;
    }

    /// <summary>
    /// These labels are built with the language active at construction. The branding handler
    /// rebuilds them in a new list instance, which MovementOptions then returns.
    /// </summary>
    private List<MovementOption> _movementOptions = new()
    {
        new MovementOption(MovementType.StockIn, A(eaa.fkk.bWe())),
        new MovementOption(MovementType.Sale, A(eaa.fkk.bWf())),
        new MovementOption(MovementType.Adjustment, A(eaa.fkk.bWg())),
        new MovementOption(MovementType.Damage, A(eaa.fkk.bWH())),
        new MovementOption(MovementType.Return, A(eaa.fkk.bWI()))
    };

    public StockAdjustmentViewModel(Product product)
    {
        Product = product;

        // Id 0 marks this synthetic option; ClosedBookBalance and the branding handler rely on
        // that to recognize the base unit.
        var baseUnitOption = new ProductUnit
        {
            Id = 0,
            UnitName = SmartUnitConverter.LocalizeUnitName(product.BaseUnitName, App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService, null),
            ConversionFactor = 1m,
            ProductId = product.Id,
            InStock = product.Quantity
        };
        AvailableUnits.Add(baseUnitOption);

        if (product.Units != null)
        {
            // Deleted units are skipped and the rest sorted ascending by factor. InStock is
            // written onto the product's own unit objects, e.g. quantity 24 with factor 6 gives 4.
            foreach (var unit in product.Units.Where(u => !u.IsDeleted).OrderBy(u => u.ConversionFactor))
            {
                unit.InStock = product.Quantity / unit.ConversionFactor;
                AvailableUnits.Add(unit);
            }
        }

        if (product.OpenedItems != null)
        {
            foreach (var item in product.OpenedItems)
                AvailableOpenedItems.Add(new OpenedItemDisplay(item));
        }

        // Selections are made after both lists are filled; SelectedOpenedItem stays null when the
        // product has no opened items.
        SelectedUnit = baseUnitOption;
        SelectedOpenedItem = AvailableOpenedItems.FirstOrDefault();

        // WeakReferenceMessenger holds this recipient weakly, so the registration alone does not
        // keep the view model alive.
        WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(this, (r, m) =>
        {
            OnPropertyChanged(eaa.fkk.Ld());
            OnPropertyChanged(eaa.fkk.aza());
            OnPropertyChanged(eaa.fkk.azC());
            OnPropertyChanged(eaa.fkk.Lc());
            OnPropertyChanged(eaa.fkk.LF());
            OnPropertyChanged(eaa.fkk.azA());
            OnPropertyChanged(eaa.fkk.azb());
            OnPropertyChanged(eaa.fkk.aZz());

            // A fresh list instance followed by a MovementOptions change notification makes
            // bindings re-read it, since a List raises no change events itself.
            _movementOptions = new List<MovementOption>();
            MovementOptions.AddRange(new[]
            {
                new MovementOption(MovementType.StockIn, A(eaa.fkk.bWe())),
                new MovementOption(MovementType.Sale, A(eaa.fkk.bWf())),
                new MovementOption(MovementType.Adjustment, A(eaa.fkk.bWg())),
                new MovementOption(MovementType.Damage, A(eaa.fkk.bWH())),
                new MovementOption(MovementType.Return, A(eaa.fkk.bWI()))
            });
            OnPropertyChanged(nameof(MovementOptions));

            // Renamed in place only when the first entry is still the synthetic base option.
            if (AvailableUnits.Count > 0 && AvailableUnits[0].Id == 0)
            {
                AvailableUnits[0].UnitName = SmartUnitConverter.LocalizeUnitName(
                    Product.BaseUnitName, App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService, null);
            }
        });
    }

    /// <summary>
    /// Returns whichever list instance is current; a caller holding the previous reference keeps
    /// the old labels.
    /// </summary>
    public List<MovementOption> MovementOptions => _movementOptions;
}
