/*
 * Holds the observable state of a point-of-sale screen for staging one item before it joins the
 * sale, and for its charge, table and variant pickers. Table assignments arrive as JSON whose
 * nested "Pos" object carries Id and Name. They are either written into SelectedTableId and
 * SelectedTableName or returned as a tuple without touching state. Choosing a floor marks it
 * selected and rebuilds its table list and map sizes. Variant staging runs the ordinary product
 * staging with a flag set, then overrides the name, wholesale availability and unit options, and
 * TryApplyVariantPricing supplies rounded prices for the staged variant.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Inventory;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        [ObservableProperty]
        private ObservableCollection<ChargeChoice> _chargeChoices;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasNoChargeChoices))]
        private bool _hasChargeChoices;

        [ObservableProperty]
        private bool _isChargePickerOpen;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FormattedChargeAmount))]
        private decimal _chargeAmount;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasSelectedChargeChoice))]
        private ChargeChoice? _selectedChargeChoice;

        [ObservableProperty]
        private string? _newChargeAmountText;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(StagedQuantityLabel))]
        private Product? _stagedProduct;

        [ObservableProperty]
        private QuickButton? _stagedQuickButton;

        [ObservableProperty]
        private string _stagedQuantityText;

        [ObservableProperty]
        private PriceType _stagedPriceType;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsRetailMode))]
        [NotifyPropertyChangedFor(nameof(IsWholesaleMode))]
        private PriceType _saleMode;

        /// <summary>
        /// Besides the derived labels, a change here re-evaluates whether
        /// ToggleStagedEntryModeCommand can execute, so the toggle's enabled state follows the unit
        /// type.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanToggleStagedEntryMode))]
        [NotifyPropertyChangedFor(nameof(StagedEntryModeLabel))]
        [NotifyPropertyChangedFor(nameof(StagedQuantityLabel))]
        [NotifyPropertyChangedFor(nameof(IsStagedByWeight))]
        [NotifyPropertyChangedFor(nameof(IsStagedByBox))]
        [NotifyCanExecuteChangedFor(nameof(ToggleStagedEntryModeCommand))]
        private UnitType _stagedUnitType;

        [ObservableProperty]
        private bool _hasStagedItem;

        [ObservableProperty]
        private bool _showStagingModal;

        [ObservableProperty]
        private string _weightUnitLabel;

        [ObservableProperty]
        private string _stagedItemName;

        [ObservableProperty]
        private bool _hasSpecificUnit;

        [ObservableProperty]
        private bool _canSelectWholesale;

        [ObservableProperty]
        private decimal _stagedUnitPrice;

        [ObservableProperty]
        private decimal _stagedTotal;

        [ObservableProperty]
        private decimal _stagedOriginalUnitPrice;

        /// <summary>
        /// Shares the entry-mode dependants of _stagedUnitType, so picking or clearing a specific
        /// unit also refreshes the toggle command and its label.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanToggleStagedEntryMode))]
        [NotifyPropertyChangedFor(nameof(StagedEntryModeLabel))]
        [NotifyCanExecuteChangedFor(nameof(ToggleStagedEntryModeCommand))]
        private int? _stagedSpecificUnitId;

        [ObservableProperty]
        private decimal _stagedOriginalTotal;

        [ObservableProperty]
        private bool _isStagedDiscounted;

        [ObservableProperty]
        private string? _stagedImagePath;

        [ObservableProperty]
        private bool _canSellByWeight;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(StagedQuantityLabel))]
        private bool _isStagedPriceEntryMode;

        [ObservableProperty]
        private bool _isA4PrinterConfigured;

        [ObservableProperty]
        private bool _isGrandTotalDark;

        // <summary>Returns this terminal to untouched sale mode (e.g. after a sale completes).</summary>
        private void ClearSelectedTable()
        {
            SelectedTableId = null;
            SelectedTableName = null;
        }

        // <summary>The table name to mark a newly saved sale with, if and only if this POS has a concrete table assignment decided.</summary>
        private string? AssignedTableNameForSave()
        {
            // A table name is returned only when order details are in use and a table applies;
            // even then it is null if no table has been chosen.
            if (!UsesOrderDetails || !TableApplies)
            {
                return null;
            }
            return SelectedTableName;
        }

        private object? CurrentSelectedTable()
        {
            // The name alone is never enough: with no Id the result is null even if
            // SelectedTableName still holds text.
            if (SelectedTableId == null) return null;
            return new { Id = SelectedTableId.Value, Name = SelectedTableName };
        }

        private void TryApplyTableSelection(System.Text.Json.JsonElement tableJson)
        {
            // Clearing first means any element without a "Pos" object or a numeric Id leaves no
            // table selected. For example, {"Pos": null} drops the earlier selection instead of
            // keeping it.
            ClearSelectedTable();
            if (tableJson.TryGetProperty("Pos", out var pos) && pos.ValueKind == System.Text.Json.JsonValueKind.Object)
            {
                if (pos.TryGetProperty("Id", out var id) && id.ValueKind == System.Text.Json.JsonValueKind.Number)
                {
                    SelectedTableId = id.GetInt32();
                    // The Id is kept even when Name is missing or not a JSON string, in which case
                    // the name becomes null.
                    SelectedTableName = pos.TryGetProperty("Name", out var nm) && nm.ValueKind == System.Text.Json.JsonValueKind.String
                        ? nm.GetString()
                        : null;
                }
            }
        }

        /// <summary>
        /// Id and Name are read independently, so {"Pos":{"Name":"T1"}} gives (null, "T1").
        /// GetInt32 throws if the number does not fit an Int32.
        /// </summary>
        private static (int? TableId, string? TableName) TableAssignmentFromJson(System.Text.Json.JsonElement table)
        {
            if (!table.TryGetProperty("Pos", out var pos) || pos.ValueKind != System.Text.Json.JsonValueKind.Object)
            {
                return (null, null);
            }
            var id = pos.TryGetProperty("Id", out var idEl) && idEl.ValueKind == System.Text.Json.JsonValueKind.Number
                ? idEl.GetInt32()
                : (int?)null;
            var name = pos.TryGetProperty("Name", out var nameEl) && nameEl.ValueKind == System.Text.Json.JsonValueKind.String
                ? nameEl.GetString()
                : null;
            return (id, name);
        }

        [RelayCommand]
        private void CloseTablePicker()
        {
            IsTablePickerOpen = false;
            // The search box regains focus once the picker closes, so scanning or typing can
            // continue right away.
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }

        [RelayCommand]
        private void SelectPickerFloor(PickerFloor? floor)
        {
            if (floor == null)
            {
                return;
            }
            // Reference equality means only the instance passed in is marked selected, even if
            // another floor would compare equal to it.
            foreach (var f in PickerFloors)
            {
                f.IsSelected = ReferenceEquals(f, floor);
            }
            SelectedPickerFloor = floor;
            LoadPickerTables();
        }

        private void LoadPickerTables()
        {
            var floor = SelectedPickerFloor;
            // This check also keeps Max from running on an empty sequence, which would throw. On
            // an early return, PickerTables is emptied and the map sizes follow the floor's own size.
            if (floor == null || floor.Tables.Count == 0)
            {
                PickerTables = new ObservableCollection<PickerTable>();
                PickerMapWidth = floor?.MapWidth ?? 0;
                PickerMapHeight = floor?.MapHeight ?? 0;
                PickerMaxWidth = PickerMapWidth * 1.5;
                PickerMaxHeight = PickerMapHeight * 1.5;
                return;
            }
            var tables = floor.Tables.ToList();
            PickerTables = new ObservableCollection<PickerTable>(tables);
            // The map widens to reach the farthest table. With MapWidth 500 and a largest X of
            // 600, the width is max(500, 600 + 96 + 8) = 704.
            PickerMapWidth = Math.Max(floor.MapWidth ?? 0, tables.Max(t => t.X) + 96 + 8);
            PickerMapHeight = Math.Max(floor.MapHeight ?? 0, tables.Max(t => t.Y) + 76 + 8);
            // The maximum sizes are 1.5 times the map size, so a width of 704 allows up to 1056.
            PickerMaxWidth = PickerMapWidth * 1.5;
            PickerMaxHeight = PickerMapHeight * 1.5;
        }

        /// <summary>
        /// The service is resolved from App.Services on every access. The result is null when
        /// App.Services is null or the service is not registered.
        /// </summary>
        private static JalneVik.Application.Interfaces.IProductVariantService? VariantService
            => App.Services?.GetService(typeof(JalneVik.Application.Interfaces.IProductVariantService)) as JalneVik.Application.Interfaces.IProductVariantService;

        public ObservableCollection<VariantPickCard> VariantCards => _variantCards;

        private static bool RequiresVariantPick(Product product)
        {
            // A variant pick is needed only when the product has variants and the business feature
            // for variants is on; either flag alone is not enough.
            return product.HasVariants && BusinessFeatures.Instance.UsesVariants;
        }

        [RelayCommand]
        private void CloseVariantPicker()
        {
            IsVariantPickerOpen = false;
            // The product and cards are dropped and any half-typed barcode is cleared, so the next
            // scan starts fresh.
            _variantPickerProduct = null;
            VariantCards.Clear();
            BarcodeInput = string.Empty;
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }

        private void StageVariant(Product product, ProductVariant variant, PriceType priceType)
        {
            // The flag is set only while StageProduct runs and is reset in finally, even if
            // StageProduct throws. _stagedVariant is assigned only after StageProduct returns.
            _isStagingVariant = true;
            try
            {
                StageProduct(product, null, null, priceType);
            }
            finally
            {
                _isStagingVariant = false;
            }
            _stagedVariant = variant;
            string variantName = variant.DisplayName;
            // A variant named "Red" on product "Shirt" gives "Shirt (Red)"; an empty display name
            // leaves just "Shirt".
            StagedItemName = string.IsNullOrEmpty(variantName) ? product.Name : product.Name + " (" + variantName + ")";
            // Wholesale is offered only when the product's wholesale is active and the variant's
            // list wholesale price is above zero. Otherwise the price type is forced to Retail.
            CanSelectWholesale = product.IsWholesaleActive && VariantPricing.ListWholesale(product, variant) > 0m;
            if (!CanSelectWholesale)
            {
                StagedPriceType = PriceType.Retail;
            }
            // Variants are sold by the piece only: weight selling is switched off and Piece
            // becomes the single unit option.
            CanSellByWeight = false;
            StagedUnitType = UnitType.Piece;
            StagedUnitOptions.Clear();
            StagedUnitOptions.Add(new PosUnitOption { Name = L("Piece"), UnitType = UnitType.Piece });
            // Both recalculations run after the price type and unit are settled, so they see the
            // final values before the modal opens.
            RecalculateStagedPrice();
            RecalculateStagedTotal();
            OpenStagingModal();
        }

        private bool TryApplyVariantPricing()
        {
            // False means no variant pricing was applied, and the staged prices are left as they
            // were.
            if (_stagedVariant == null || StagedProduct == null)
            {
                return false;
            }
            // Every price type other than Retail takes the wholesale branch.
            if (StagedPriceType == PriceType.Retail)
            {
                StagedUnitPrice = VariantPricing.EffectiveRetail(StagedProduct, _stagedVariant);
                StagedOriginalUnitPrice = VariantPricing.ListRetail(StagedProduct, _stagedVariant);
            }
            else
            {
                StagedUnitPrice = VariantPricing.EffectiveWholesale(StagedProduct, _stagedVariant);
                StagedOriginalUnitPrice = VariantPricing.ListWholesale(StagedProduct, _stagedVariant);
            }
            // Math.Round defaults to rounding half to even, so 2.345 becomes 2.34 while 2.355
            // becomes 2.36.
            StagedUnitPrice = Math.Round(StagedUnitPrice, 2);
            StagedOriginalUnitPrice = Math.Round(StagedOriginalUnitPrice, 2);
            return true;
        }
    }
}
