/*
 * Turns cart line view models into InvoiceItem entities and decides whether a new entry can merge
 * into an existing line. Three builders copy a line's fields: the basic one drops override,
 * variant and note-detail data, while the detailed and held ones carry all of it. The rest of this
 * part reacts to messenger events, closes the add-product dialog, parses positive amounts from
 * JSON strings, clears search state and exposes checkout command guards.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    /// <summary>
    /// Each key joins the "setting." prefix to a name. Together they cover the service, cover,
    /// packaging and tax charges, their modes and destinations, and the default charge types.
    /// </summary>
    private static readonly string[] ChargeTaggedSettings =
    {
        "setting." + "Service" + "Charge" + "Percent", "setting." + "Service" + "Charge" + "Mode", "setting." + "Cover" + "Charge" + "Amount", "setting." + "Packaging" + "Charge" + "Amount",
        "setting." + "Tax" + "Percent", "setting." + "Tax" + "Mode", "setting." + "Default" + "Charge" + "Types",
        "setting." + "Service" + "Charge" + "Destination", "setting." + "Packaging" + "Charge" + "Destination", "setting." + "Tax" + "Destination",
    };

    /// <summary>
    /// A quarter of a second, 250 milliseconds.
    /// </summary>
    private static readonly TimeSpan ClockTickInterval = TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// The basic mapping leaves out IsPriceOverridden, the variant id and names, NotesExtra,
    /// NotesCost and NoteDetailsJson, so those stay at their defaults on items built here. Other
    /// items get a fixed base unit name from eaa.fkk.atm() in place of the line's unit type name.
    /// </summary>
    private InvoiceItem BuildInvoiceItem(InvoiceItemViewModel item)
    {
        return new InvoiceItem
        {
            ProductId = item.ProductId,
            ProductName = item.ProductName,
            Quantity = item.Quantity,
            UnitPrice = item.UnitPrice,
            PriceType = item.PriceType,
            UnitType = item.UnitType,
            UnitName = item.UnitName,
            BaseUnitName = item.IsOtherItem ? eaa.fkk.atm() : item.UnitTypeName,
            Total = item.Total,
            OriginalPrice = item.OriginalPrice,
            DiscountValue = item.DiscountValue,
            DiscountPercentage = item.DiscountPercentage,
            IsPercentageDiscount = item.IsPercentageDiscount,
            ProductUnitId = item.ProductUnitId,
            ConversionFactor = item.ConversionFactor,
            Notes = item.Notes,
            OrderType = EntryModeValue(item)
        };
    }

    /// <summary>
    /// The flag is cleared and the child view model dropped before the message goes out. Any
    /// recipient registered for FocusSearchBoxMessage on the default weak messenger can then move
    /// focus to search.
    /// </summary>
    private void CloseAddProductDialog()
    {
        IsAddProductDialogOpen = false;
        AddProductViewModel = null;
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    /// <summary>
    /// The message content is never read; the handler only logs and recomputes the totals.
    /// </summary>
    private void OnInvoiceTotalsRefresh(object recipient, InvoiceTotalsRefreshMessage message)
    {
        Log.Information(eaa.fkk.dsK());
        UpdateTotals();
    }

    /// <summary>
    /// Source identity is checked first. When a product is staged, it matches on product id. When
    /// none is staged, it matches on quick button id. When neither is staged, it returns false. The
    /// staged unit and variant are compared through ?.Id, so with no unit staged only lines with a
    /// null ProductUnitId match. A line with any non-blank notes never merges.
    /// </summary>
    private bool MatchesStagedItem(InvoiceItemViewModel item)
    {
        bool sameSource = (StagedProduct != null && item.ProductId == StagedProduct.Id)
            || (StagedProduct == null && StagedQuickButton != null && item.QuickButtonId == StagedQuickButton.Id);
        if (!sameSource)
            return false;

        // With an override price set, the line must be overridden at exactly that unit price. Without one,
        // the line must not be overridden at all.
        return item.UnitType == StagedUnitType
            && item.ProductUnitId == _stagedProductUnit?.Id
            && item.ProductVariantId == _stagedVariant?.Id
            && item.PriceType == StagedPriceType
            && item.IsPriceOverridden == _stagedUnitPriceOverride.HasValue
            && (!_stagedUnitPriceOverride.HasValue || item.UnitPrice == _stagedUnitPriceOverride.Value)
            && string.IsNullOrWhiteSpace(item.Notes)
            // The new line takes the order's type, so a line of another type (dine in, take away) stays apart.
            && item.OrderType == DefaultOrderType;
    }

    /// <summary>
    /// Copies every field the held builder copies, with note details serialized by
    /// NoteDetail.ToJson and the order type taken from EntryModeValue.
    /// </summary>
    private InvoiceItem BuildDetailedInvoiceItem(InvoiceItemViewModel item)
    {
        return new InvoiceItem
        {
            ProductId = item.ProductId,
            ProductName = item.ProductName,
            Quantity = item.Quantity,
            UnitPrice = item.UnitPrice,
            PriceType = item.PriceType,
            UnitType = item.UnitType,
            UnitName = item.UnitName,
            BaseUnitName = item.IsOtherItem ? eaa.fkk.atm() : item.UnitTypeName,
            Total = item.Total,
            OriginalPrice = item.OriginalPrice,
            DiscountValue = item.DiscountValue,
            DiscountPercentage = item.DiscountPercentage,
            IsPercentageDiscount = item.IsPercentageDiscount,
            IsPriceOverridden = item.IsPriceOverridden,
            ProductUnitId = item.ProductUnitId,
            ProductVariantId = item.ProductVariantId,
            VariantSizeName = item.VariantSizeName,
            VariantColorName = item.VariantColorName,
            ConversionFactor = item.ConversionFactor,
            Notes = item.Notes,
            NotesExtra = item.NotesExtra,
            NotesCost = item.NotesCost,
            NoteDetailsJson = NoteDetail.ToJson(item.NoteDetails),
            OrderType = EntryModeValue(item)
        };
    }

    /// <summary>
    /// Keeps the same full field set as the detailed builder, so held lines retain their override
    /// flag, variant data and note details.
    /// </summary>
    private InvoiceItem BuildHeldInvoiceItem(InvoiceItemViewModel item)
    {
        return new InvoiceItem
        {
            ProductId = item.ProductId,
            ProductName = item.ProductName,
            Quantity = item.Quantity,
            UnitPrice = item.UnitPrice,
            PriceType = item.PriceType,
            UnitType = item.UnitType,
            UnitName = item.UnitName,
            BaseUnitName = item.IsOtherItem ? eaa.fkk.atm() : item.UnitTypeName,
            Total = item.Total,
            OriginalPrice = item.OriginalPrice,
            DiscountValue = item.DiscountValue,
            DiscountPercentage = item.DiscountPercentage,
            IsPercentageDiscount = item.IsPercentageDiscount,
            IsPriceOverridden = item.IsPriceOverridden,
            ProductUnitId = item.ProductUnitId,
            ProductVariantId = item.ProductVariantId,
            VariantSizeName = item.VariantSizeName,
            VariantColorName = item.VariantColorName,
            ConversionFactor = item.ConversionFactor,
            Notes = item.Notes,
            NotesExtra = item.NotesExtra,
            NotesCost = item.NotesCost,
            NoteDetailsJson = NoteDetail.ToJson(item.NoteDetails),
            OrderType = EntryModeValue(item)
        };
    }

    /// <summary>
    /// Only a string-valued property counts. The text has one substring replaced, then is parsed
    /// with NumberStyles.Any and invariant culture. For example, "12.50" gives true, while "0",
    /// "-3", a JSON number or a missing property give false. A null string falls back to
    /// eaa.fkk.TH() before parsing.
    /// </summary>
    internal static bool HasPositiveDecimalString(JsonElement element, string propertyName)
    {
        if (element.TryGetProperty(propertyName, out JsonElement value) && value.ValueKind == JsonValueKind.String)
        {
            string text = (value.GetString() ?? eaa.fkk.TH()).Replace(eaa.fkk.MV(), eaa.fkk.Mu());
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal amount))
                return amount > 0m;
        }
        return false;
    }

    private void ClearSearchResults()
    {
        // Exceptions are swallowed, so if Clear throws, ShowSearchResults and SearchErrorMessage
        // keep their earlier values.
        try
        {
            SearchResults.Clear();
            ShowSearchResults = false;
            SearchErrorMessage = null;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the property's current value each time the command queries it.
    /// </summary>
    private bool CanExecuteCheckoutCash()
    {
        return CanCheckoutCash;
    }

    /// <summary>
    /// Same pattern as the cash guard, reading CanCheckoutDebt.
    /// </summary>
    private bool CanExecuteCheckoutDebt()
    {
        return CanCheckoutDebt;
    }
}
