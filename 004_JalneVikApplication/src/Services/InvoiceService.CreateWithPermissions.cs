/*
 * Creates a sale invoice in one database transaction, after checking the caller's permissions for
 * the invoice kind and for any discount. Each line is repriced on the server from the product,
 * unit or variant data, and its cost is recomputed. A price the client entered survives only as an
 * authorised override, or on a weighed line. The subtotal then takes loyalty and manual discounts,
 * optional whole-number and step-of-five rounding, and extra charges, and payment state,
 * cash-drawer entry, stock use and order number follow. After commit, audit entries are written,
 * and a failure there still returns the saved invoice.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs.Invoice;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        // Permissions are demanded before any data is read, so a refused caller fails without
        // opening a transaction.
        if (Math.Round(invoice.DiscountAmount, 2) > 0 || Math.Round(invoice.DiscountPercentage, 2) > 0)
            PermissionGuard.Demand(_au, _ls, Permissions.ApplyInvoiceDiscount);
        PermissionGuard.Demand(_au, _ls, invoice.PaymentType == PaymentType.Credit ? Permissions.CreateCredit : Permissions.CreateInvoice);
        // Lines without a positive product id are rejected before the transaction starts.
        if (invoice.Items.Any(i => i.ProductId <= 0))
            throw new InvalidOperationException(_ls.Get(LocalizationKeys.InvalidInvoiceItem));

        // Every SaveChangesAsync below runs inside this transaction, so the rollback in the catch
        // undoes all of them together.
        using var tx = await _db.Database.BeginTransactionAsync();
        // Tells the catch block whether the failure came before or after commit.
        bool committed = false;

        try
        {
            // Clearing the navigation objects leaves only the foreign keys, so the Add below
            // doesn't insert or attach customer and user objects sent by the client.
            invoice.Customer = null!;
            invoice.User = null!;
            invoice.CreatedAt = DateTime.UtcNow;
            invoice.Date = DateTime.UtcNow;

            // The weight-unit choice is read once and used later for per-gram price scaling and
            // bulk stock conversion.
            var useKg = await WeightUnit.IsKilogramsAsync(_ss);
            string weightUnit = useKg ? "KG" : "G";
            decimal subTotal = 0;

            var preventNegativeStock = await _ss.GetSettingAsync(SettingsKeys.PreventNegativeStock, false);
            // Stays false unless some line asks for an override, so a request without overrides
            // never loads the user.
            bool userCanOverride = false;
            if (invoice.Items.Any(i => i.IsPriceOverridden))
            {
                // The user is reloaded from the database by the session id without tracking, and
                // permissions are checked on that record rather than on the session object.
                var sessionUser = _au.CurrentUser;
                var currentUser = sessionUser == null
                    ? null
                    : await _db.Users.AsNoTracking().FirstOrDefaultAsync(u => u.Id == sessionUser.Id);
                if (currentUser != null)
                {
                    var allowOverride = await _ss.GetSettingAsync(SettingsKeys.AllowPriceOverride, false);
                    // Both the global AllowPriceOverride setting and the user's ApplyPriceOverride
                    // permission must hold. If either is missing, requested overrides are dropped
                    // later, not rejected.
                    userCanOverride = allowOverride && _au.HasPermission(currentUser, Permissions.ApplyPriceOverride);
                }
            }
            // Collects one from/to entry per applied override, written to the audit log only after
            // commit.
            var overrideLog = new List<object>();

            foreach (var item in invoice.Items)
            {
                // Units, promotions and opened pieces are loaded with the product because the
                // pricing, cost and bulk-stock steps below read them.
                var product = await _db.Products
                    .Include(p => p.Units)
                    .Include(p => p.Promotions)
                    .Include(p => p.OpenedItems)
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId);
                if (product == null) throw new ArgumentException($"Product ID {item.ProductId} not found.");

                // A product with variants can't be sold without one: a null, zero or negative
                // variant id fails here.
                if (product.HasVariants && item.ProductVariantId is null or <= 0)
                    throw new InvalidOperationException("A variant must be selected for this product.");

                // ── Variant line: priced from the chosen size/colour, never from anything the
                // client supplied. Stale or forged pricing fields are overwritten below.
                if (item.ProductVariantId is > 0)
                {
                    var variant = await _db.ProductVariants
                        .Include(v => v.Size)
                        .Include(v => v.Size2)
                        .Include(v => v.Size3)
                        .Include(v => v.Color)
                        .FirstOrDefaultAsync(v => v.Id == item.ProductVariantId.Value && v.ProductId == product.Id && !v.IsDeleted);
                    if (variant == null)
                        throw new ArgumentException($"Variant not found [VariantId: {item.ProductVariantId}] for '{product.Name}'.");

                    // Variants are individual items — no unit conversion applies.
                    item.ProductUnitId = null;
                    item.UnitType = UnitType.Units;
                    item.ConversionFactor = 1;

                    // Notes are not supported on variant lines, so all note fields are cleared,
                    // whatever the client sent.
                    item.CostPrice = VariantPricing.Cost(product, variant);
                    item.NotesExtra = 0;
                    item.NotesCost = 0;
                    item.NoteDetailsJson = null;
                    item.VariantSizeName = string.IsNullOrEmpty(variant.SizeName) ? null : variant.SizeName;
                    item.VariantColorName = variant.Color?.Name;
                    item.ProductName = string.IsNullOrEmpty(variant.DisplayName)
                        ? product.Name
                        : $"{product.Name} ({variant.DisplayName})";

                    // The client's UnitPrice is kept before it is overwritten, because it is the
                    // requested override price.
                    var requestedOverridePrice = item.UnitPrice;
                    // Wholesale counts as available only if the product has it active and the
                    // variant's list wholesale price is positive. Retail falls to wholesale only
                    // when retail is inactive and wholesale is available. Otherwise the requested
                    // type stays.
                    var hasWholesale = product.IsWholesaleActive && VariantPricing.ListWholesale(product, variant) > 0;
                    var hasRetail = product.IsRetailActive;
                    if (item.PriceType == PriceType.Wholesale && !hasWholesale) item.PriceType = PriceType.Retail;
                    else if (item.PriceType == PriceType.Retail && !hasRetail && hasWholesale) item.PriceType = PriceType.Wholesale;

                    // The list price goes to OriginalPrice and the effective price to UnitPrice,
                    // so any gap between them is stored as DiscountValue, never negative.
                    var originalPrice = item.PriceType == PriceType.Retail
                        ? VariantPricing.ListRetail(product, variant)
                        : VariantPricing.ListWholesale(product, variant);
                    var effectivePrice = item.PriceType == PriceType.Retail
                        ? VariantPricing.EffectiveRetail(product, variant)
                        : VariantPricing.EffectiveWholesale(product, variant);

                    item.OriginalPrice = Math.Round(originalPrice, 2);
                    item.UnitPrice = Math.Round(effectivePrice, 2);
                    item.DiscountValue = Math.Max(0, item.OriginalPrice - item.UnitPrice);
                    item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);

                    // An applied override replaces both prices with the requested one and zeroes
                    // the discount. The audit entry records the server price as from and the
                    // request as to.
                    if (item.IsPriceOverridden && userCanOverride && requestedOverridePrice >= 0)
                    {
                        overrideLog.Add(new { product = item.ProductName, from = item.UnitPrice, to = Math.Round(requestedOverridePrice, 2) });
                        item.UnitPrice = Math.Round(requestedOverridePrice, 2);
                        item.OriginalPrice = item.UnitPrice;
                        item.DiscountValue = 0;
                        item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);
                    }
                    else item.IsPriceOverridden = false;

                    // Variant stock is checked against the variant's own quantity, and only when
                    // negative stock is blocked and the product tracks stock.
                    if (preventNegativeStock && product.TrackStock && item.Quantity > variant.Quantity)
                        throw new InvalidOperationException($"Insufficient stock for {product.Name} ({variant.DisplayName}). Required: {item.Quantity}, Available: {variant.Quantity}");

                    subTotal += item.Total;

                    // Navigation properties are cleared so that the invoice Add inserts only the
                    // line and keeps its foreign keys. The continue skips the non-variant path.
                    item.Product = null!;
                    item.ProductUnit = null!;
                    item.ProductVariant = null!;
                    continue;
                }

                // A product whose base unit is the weighing unit keeps the price entered at the
                // counter; it cannot carry a price override.
                bool isWeight = product.BaseUnitName == "Kilos";

                // The flag is cleared so that a weighed line is never logged or saved as
                // overridden.
                if (isWeight)
                    item.IsPriceOverridden = false;

                // The client price, kept before repricing, is the override target for non-weighed
                // lines.
                var requestedOverridePrice = item.UnitPrice;

                // Weighed lines skip the repricing block below, so their client UnitPrice and
                // Total stand. Only negative values are rejected.
                if (isWeight && (item.UnitPrice < 0 || item.Total < 0))
                    throw new InvalidOperationException(_ls.Get(LocalizationKeys.InvalidInvoiceItem));

                // A missing, zero or unknown ProductUnitId leaves unit null, and the line is then
                // priced per base unit or per bulk weight.
                var unit = isWeight
                    ? null
                    : (!item.ProductUnitId.HasValue || item.ProductUnitId.Value <= 0
                        ? null
                        : product.Units.FirstOrDefault(u => u.Id == item.ProductUnitId.Value));

                if (!isWeight)
                    item.ConversionFactor = unit?.ConversionFactor ?? 1;

                if (isWeight)
                {
                    item.CostPrice = 0;
                }
                else if (unit != null)
                {
                    // A unit's own purchase price wins when positive. Otherwise the base purchase
                    // price is scaled by the unit's conversion factor.
                    item.CostPrice = unit.PurchasePrice > 0
                        ? unit.PurchasePrice
                        : product.PurchasePrice * item.ConversionFactor;
                }
                else if (item.UnitType == UnitType.Weight && product.IsBreakableBulk)
                {
                    // Cost of one weight unit taken from the bulk piece.
                    var cost = product.PurchasePrice * WeightUnit.Grams(1, useKg) / (product.WeightInGrams is > 0 ? product.WeightInGrams.Value : 1000m);
                    // A bulk piece's purchase price is spread over its weight, 1000 g when none is
                    // set, and multiplied by the grams in one selling unit.
                    item.CostPrice = cost;
                }
                else
                {
                    item.CostPrice = product.PurchasePrice * item.ConversionFactor;
                }

                // Notes selected at the counter: persist the line's total notes cost and its note
                // list, and fold the notes cost into the unit cost. A weighed line drops notes.
                item.NotesCost = isWeight ? 0 : Math.Max(0, Math.Round(item.NotesCost, 2));
                // The parsed note list is kept only if it is non-empty and its Extra and Cost sums
                // match the line's NotesExtra and rounded NotesCost. Otherwise the stored JSON is
                // cleared while the totals remain.
                var noteDetails = NoteDetail.FromJson(item.NoteDetailsJson);
                var noteDetailsConsistent = noteDetails.Count > 0
                    && Math.Round(noteDetails.Sum(n => n.Extra), 2) == Math.Round(item.NotesExtra, 2)
                    && Math.Round(noteDetails.Sum(n => n.Cost), 2) == item.NotesCost;
                item.NoteDetailsJson = noteDetailsConsistent && !isWeight ? NoteDetail.ToJson(noteDetails) : null;
                // Notes cost is added to cost after the unit or bulk cost has been chosen, so it
                // applies once per unit sold.
                item.CostPrice += item.NotesCost;

                // A chosen unit gets its own retail/wholesale price (falling back to the
                // product's); a breakable bulk product sells by its per-gram prices.
                if (!isWeight)
                {
                    // With a unit, wholesale counts as priced if either the unit or the product
                    // has a positive wholesale price. For a bulk weight line, the per-gram
                    // wholesale price decides.
                    bool unitHasWholesalePrice;
                    if (unit == null)
                        unitHasWholesalePrice = item.UnitType == UnitType.Weight && product.IsBreakableBulk
                            ? product.EffectiveWholesalePricePerGram > 0
                            : product.EffectiveWholesalePrice > 0;
                    else unitHasWholesalePrice = (unit.WholesalePrice ?? 0) > 0 || product.EffectiveWholesalePrice > 0;
                    bool unitWholesaleActive = (unit?.IsWholesaleActive ?? product.IsWholesaleActive) && unitHasWholesalePrice;
                    bool unitRetailActive = unit?.IsRetailActive ?? product.IsRetailActive;
                    // If the line's price type has no active price, fall over to the kind that
                    // does rather than selling at a missing/zero price.
                    if (item.PriceType == PriceType.Wholesale && !unitWholesaleActive)
                    {
                        // Only a wholesale line with neither kind available throws. A retail line
                        // with retail inactive moves to wholesale only when wholesale is
                        // available.
                        if (!unitRetailActive) throw new ArgumentException($"Product cannot be sold at retail or wholesale: \"{product.Name}\".");
                        item.PriceType = PriceType.Retail;
                    }
                    else if (item.PriceType == PriceType.Retail && !unitRetailActive && unitWholesaleActive)
                        item.PriceType = PriceType.Wholesale;

                    // Per-gram prices are scaled to the selling weight unit: an effective price of
                    // 0.05 per gram gives 50 per kilogram.
                    var toGrams = weightUnit == "KG" ? 1000m : 1m;
                    decimal newPrice;
                    decimal basePrice;
                    if (unit != null)
                    {
                        // A positive unit price serves as both effective and base price. Otherwise
                        // the product's effective and list prices are scaled by the conversion
                        // factor: effective retail 8, list 10 and factor 12 give 96 and 120, so
                        // DiscountValue is 24.
                        newPrice = item.PriceType == PriceType.Retail
                            ? (unit.RetailPrice > 0 ? unit.RetailPrice.Value : product.EffectiveRetailPrice * item.ConversionFactor)
                            : (unit.WholesalePrice > 0 ? unit.WholesalePrice.Value : product.EffectiveWholesalePrice * item.ConversionFactor);
                        basePrice = item.PriceType == PriceType.Retail
                            ? (unit.RetailPrice > 0 ? unit.RetailPrice.Value : product.RetailPrice * item.ConversionFactor)
                            : (unit.WholesalePrice > 0 ? unit.WholesalePrice.Value : (product.WholesalePrice ?? 0) * item.ConversionFactor);
                    }
                    else if (item.UnitType == UnitType.Weight && product.IsBreakableBulk)
                    {
                        newPrice = (item.PriceType == PriceType.Retail
                            ? product.EffectivePricePerGram
                            : product.EffectiveWholesalePricePerGram) * toGrams;
                        basePrice = (item.PriceType == PriceType.Retail
                            ? product.PricePerGram ?? 0
                            : product.WholesalePricePerGram ?? 0) * toGrams;
                    }
                    else
                    {
                        newPrice = item.PriceType == PriceType.Retail ? product.EffectiveRetailPrice : product.EffectiveWholesalePrice;
                        basePrice = item.PriceType == PriceType.Retail ? product.RetailPrice : product.WholesalePrice ?? 0;
                    }

                    // Note surcharges apply to the customer price and the base price alike.
                    item.NotesExtra = Math.Max(0, Math.Round(item.NotesExtra, 2));
                    // NotesExtra is clamped and rounded, then added to both prices, so it never
                    // changes DiscountValue.
                    item.UnitPrice = Math.Round(newPrice + item.NotesExtra, 2);
                    item.OriginalPrice = Math.Round(basePrice + item.NotesExtra, 2);
                    item.DiscountValue = Math.Max(0, item.OriginalPrice - item.UnitPrice);

                    item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);

                    // Same override rule as on variant lines, using the client price kept before
                    // repricing.
                    if (item.IsPriceOverridden && userCanOverride && requestedOverridePrice >= 0)
                    {
                        overrideLog.Add(new { product = item.ProductName, from = item.UnitPrice, to = Math.Round(requestedOverridePrice, 2) });
                        item.UnitPrice = Math.Round(requestedOverridePrice, 2);
                        item.OriginalPrice = item.UnitPrice;
                        item.DiscountValue = 0;
                        item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);
                    }
                    else item.IsPriceOverridden = false;

                    if (preventNegativeStock && product.TrackStock)
                    {
                        decimal availableInBase = 0;
                        if (item.UnitType == UnitType.Weight)
                        {
                            if (product.IsBreakableBulk)
                            {
                                // Bulk stock combines sealed pieces at their weight with unsold
                                // opened remainders. Three sealed 500 g pieces plus 200 g opened
                                // give 1700 g, or 1.7 when selling by the kilogram.
                                var sealedGrams = product.Quantity * (product.WeightInGrams ?? 1000m);
                                var opened = product.OpenedItems?.Where(o => !o.IsSold).Sum(o => o.RemainingWeight) ?? 0m;
                                var totalGrams = sealedGrams + opened;
                                availableInBase = useKg ? totalGrams / 1000m : totalGrams;
                            }
                            else
                            {
                                availableInBase = product.Quantity;
                            }
                        }
                        else if (unit != null)
                        {
                            // Base stock is turned into units: 30 pieces with a 12-piece unit give
                            // 2.5, so an order for 3 units throws. A non-positive factor makes
                            // availability 0.
                            availableInBase = unit.ConversionFactor > 0 ? product.Quantity / unit.ConversionFactor : 0;
                        }
                        else
                        {
                            availableInBase = product.Quantity;
                        }

                        if (item.Quantity > availableInBase)
                            throw new InvalidOperationException($"Insufficient stock for {product.Name}. Required: {item.Quantity}, Available: {availableInBase}");
                    }
                }

                // Variant lines add to the subtotal before their continue, so each line is counted
                // exactly once.
                subTotal += item.Total;

                item.Product = null!;
                item.ProductUnit = null!;
            }

            // The subtotal is the sum of the rounded line totals, before any invoice-level
            // discount or charge.
            invoice.SubTotal = subTotal;

            // Start the grand total from the subtotal, then layer the loyalty discount, the
            // %/amount discount, the rounding and finally the extra charges.
            decimal loyaltyDiscountPercent = 0;
            decimal loyaltyDiscountAmount = 0;

            // A loyalty discount is looked up only when the invoice has a customer. Otherwise both
            // parts stay 0.
            if (invoice.CustomerId.HasValue)
            {
                (loyaltyDiscountPercent, loyaltyDiscountAmount) =
                    await _loyalty.GetApplicableDiscountAsync(invoice.CustomerId.Value);
            }

            // Loyalty, percentage and amount discounts all apply to the full subtotal, not one
            // after another. With subtotal 200, loyalty 5% plus 3, 10% and 5, the total discount
            // is 13 + 20 + 5 = 38, leaving 162.
            var loyaltyDiscountValue = Math.Round(
                loyaltyDiscountAmount + subTotal * (loyaltyDiscountPercent / 100m),
                2, System.MidpointRounding.AwayFromZero);

            // The stored discount values are clamped here: percentage to 0–100 and amount to at
            // least 0.
            decimal discountPercentage = Math.Clamp(invoice.DiscountPercentage, 0m, 100m);
            decimal discountAmount = Math.Max(0m, invoice.DiscountAmount);
            var percentDiscount = subTotal * (discountPercentage / 100m);

            var totalDiscount = Math.Round(
                discountAmount + percentDiscount + loyaltyDiscountValue,
                2, System.MidpointRounding.AwayFromZero);

            decimal computedTotal = subTotal - totalDiscount;

            // Rounding has two independent settings. The first rounds to a whole number, and the
            // second rounds that to a multiple of 5.
            bool roundTotal = await _ss.GetSettingAsync(SettingsKeys.RoundInvoiceTotal, false);
            if (roundTotal)
            {
                var roundTypeStr = await _ss.GetSettingAsync(SettingsKeys.InvoiceRoundingType);
                // Accepted setting texts are reduced to three canonical modes. "Up" and its
                // aliases use the ceiling, "Down" and its aliases use the floor, and any other or
                // missing value uses ordinary away-from-zero rounding.
                var roundType = (roundTypeStr == "تقريب للأعلى" || roundTypeStr == "رفع" || roundTypeStr == "Up") ? "تقريب للأعلى"
                              : (roundTypeStr == "تقريب للأقل" || roundTypeStr == "تقليل" || roundTypeStr == "Down") ? "تقريب للأقل"
                              : "تقريب اعتيادي";

                switch (roundType)
                {
                    case "تقريب للأعلى": computedTotal = Math.Ceiling(computedTotal); break;
                    case "تقريب للأقل": computedTotal = Math.Floor(computedTotal); break;
                    default: computedTotal = Math.Round(computedTotal, 0, System.MidpointRounding.AwayFromZero); break;
                }

                var roundToStr = await _ss.GetSettingAsync(SettingsKeys.RoundToValue);
                var roundToType = (roundToStr == "تقريب للأعلى" || roundToStr == "رفع" || roundToStr == "Up") ? "تقريب للأعلى"
                                : (roundToStr == "تقريب للأقل" || roundToStr == "تقليل" || roundToStr == "Down") ? "تقريب للأقل"
                                : "تقريب اعتيادي";

                decimal roundToDecimal = 5m;
                // With 123.4 and ordinary rounding at both steps: 123, then 123 / 5 = 24.6, which
                // rounds to 25, giving 125. With both steps set to round down: 123, then 24 × 5 =
                // 120.
                var roundedPrice = computedTotal / roundToDecimal;
                decimal finalRounded;

                switch (roundToType)
                {
                    case "تقريب للأعلى": finalRounded = Math.Ceiling(roundedPrice) * roundToDecimal; break;
                    case "تقريب للأقل": finalRounded = Math.Floor(roundedPrice) * roundToDecimal; break;
                    default: finalRounded = Math.Round(roundedPrice, 0, System.MidpointRounding.AwayFromZero) * roundToDecimal; break;
                }
                computedTotal = finalRounded;
            }
            else
            {
                // Without rounding enabled, the total is just rounded to cents.
                computedTotal = Math.Round(computedTotal, 2, System.MidpointRounding.AwayFromZero);
            }

            // Discounts larger than the subtotal floor the total at 0 before charges are added.
            if (computedTotal < 0) computedTotal = 0;

            // Resolve the extra charges, one per charge type. Each charge is computed from its
            // own type / amount against the total after discounts and rounding; zero-amount
            // charges are skipped.
            var requestedCharges = invoice.Charges?
                .Where(c => c.ChargeTypeId.HasValue)
                .GroupBy(c => c.ChargeTypeId!.Value)
                .Select(g => g.First())
                .ToList() ?? new List<InvoiceCharge>();
            var resolvedCharges = new List<InvoiceCharge>();
            decimal extraChargeAmount = 0m, extraChargeProfit = 0m;
            foreach (var reqCharge in requestedCharges)
            {
                // An unknown or deleted charge type fails the whole invoice.
                var chargeType = await _db.ChargeTypes.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.Id == reqCharge.ChargeTypeId!.Value && !c.IsDeleted)
                    ?? throw new ArgumentException("Charge type not found.");

                // Each charge is computed from the discounted, rounded total and the requested
                // amount, not from totals that include other charges. The result is added after
                // rounding, so the final total need not be a multiple of 5.
                var chargeAmount = ChargeCalculator.Amount(chargeType, computedTotal, reqCharge.Amount, roundTotal);
                if (chargeAmount <= 0) continue;

                var profitEffect = ChargeCalculator.ProfitEffect(chargeType, chargeAmount);
                resolvedCharges.Add(new InvoiceCharge
                {
                    ChargeTypeId = chargeType.Id, Label = chargeType.Name, Amount = chargeAmount, ProfitEffect = profitEffect
                });
                extraChargeAmount += chargeAmount;
                extraChargeProfit += profitEffect;
            }
            computedTotal += extraChargeAmount;

            invoice.Charges = resolvedCharges;
            invoice.ExtraChargeAmount = extraChargeAmount;
            invoice.ExtraChargeProfit = extraChargeProfit;
            // The label joins the resolved charge names with " + ". ExtraChargeTypeId is cleared
            // because charges are now kept as a list.
            invoice.ExtraChargeLabel = resolvedCharges.Count == 0 ? null : string.Join(" + ", resolvedCharges.Select(c => c.Label));
            invoice.ExtraChargeTypeId = null;
            invoice.DiscountAmount = discountAmount;
            invoice.DiscountPercentage = discountPercentage;
            invoice.LoyaltyDiscount = loyaltyDiscountValue;
            // Percentage takes precedence when both a percentage and an amount are set.
            invoice.DiscountType = discountPercentage > 0 ? DiscountType.Percentage : discountAmount > 0 ? DiscountType.Amount : DiscountType.None;
            invoice.Total = computedTotal;
            invoice.ReturnedAmount = 0;

            // Credit sales start unpaid. Any other payment type is recorded as fully paid at the
            // final total.
            if (invoice.PaymentType == PaymentType.Credit)
            {
                invoice.IsPaid = false;
                invoice.PaidAmount = 0;
                invoice.Status = InvoiceStatus.Active;
            }
            else
            {
                invoice.IsPaid = true;
                invoice.PaidAmount = invoice.Total;
                invoice.Status = InvoiceStatus.Active;

                if (invoice.AffectsCashDrawer)
                {
                    // A drawer entry is made only if the invoice user has a current session.
                    // Without one, the sale saves without a drawer record.
                    var session = await _cds.GetCurrentSessionAsync(invoice.UserId);
                    if (session != null)
                    {
                        var drawerTx = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = session.Id,
                            Amount = invoice.Total,
                            Type = CashDrawerTransactionType.Sale,
                            Reason = string.Format(_ls.Get(LocalizationKeys.SaleCashDrawerReason, "Created"), invoice.InvoiceNumber),
                            Date = DateTime.UtcNow,
                            UserId = invoice.UserId.ToString(),
                            UserName = _au.CurrentUser?.FullName ?? "UnknownUser"
                        };
                        _db.CashDrawerTransactions.Add(drawerTx);
                    }
                }
            }

            // Stock is consumed with the repriced items inside the same transaction, before the
            // invoice is saved.
            await ConsumeStockAsync(_db, invoice.Items.ToList(), invoice.UserId);

            // Order numbers are resolved only when the setting is exactly the string "true".
            // Otherwise any client-sent number is cleared.
            if (await _ss.GetSettingAsync(SettingsKeys.OrderNumbersEnabled) == "true")
                invoice.OrderNumber = await ResolveOrderNumberAsync(_db, invoice.OrderNumber);
            else
                invoice.OrderNumber = null;

            _db.Invoices.Add(invoice);
            // The first save gives the invoice its Id, which the drawer transaction needs.
            await _db.SaveChangesAsync();

            // The tracked drawer entry that has no invoice yet is linked to the new invoice and
            // saved again, still inside the transaction.
            var drawerEntity = _db.ChangeTracker.Entries<CashDrawerTransaction>()
                .FirstOrDefault(e => e.Entity.InvoiceId == null);
            if (drawerEntity != null)
                drawerEntity.Entity.InvoiceId = invoice.Id;
            await _db.SaveChangesAsync();

            if (invoice.PaymentType == PaymentType.Credit && invoice.CustomerId.HasValue)
            {
                // For a credit sale to a customer, the customer's ledger is settled after the
                // invoice is stored, so the new debt is included.
                await CustomerLedger.SettleAsync(_db, invoice.CustomerId.Value);
                await _db.SaveChangesAsync();
            }

            // After commit the sale is final. Later failures, such as in audit logging, reach the
            // catch block, which then returns the invoice.
            await tx.CommitAsync();
            committed = true;

            // The audit snapshot records only each line's name, quantity, unit price and total,
            // plus the invoice total and payment type.
            var financialSnapshot = new
            {
                items = invoice.Items.Select(i => new { i.ProductName, i.Quantity, i.UnitPrice, i.Total }).ToList(),
                total = invoice.Total,
                paymentType = invoice.PaymentType.ToString()
            };
            await _audit.LogAsync(
                AuditActionType.InvoiceCreated,
                "Invoice",
                invoice.Id.ToString(),
                _ls.Get(LocalizationKeys.InvoiceCreatedAudit, "Created"),
                null,
                JsonSerializer.Serialize(financialSnapshot)
            );

            // The override entry is written only if at least one override was actually applied.
            if (overrideLog.Count > 0)
            {
                await _audit.LogAsync(
                    AuditActionType.InvoicePriceOverridden,
                    "Invoice",
                    invoice.Id.ToString(),
                    "Price overridden on invoice " + invoice.InvoiceNumber,
                    null,
                    JsonSerializer.Serialize(new { overrides = overrideLog })
                );
            }

            return invoice;
        }
        catch (Exception)
        {
            // Once committed, the sale stands and an audit failure is not reported.
            if (committed) return invoice;
            // Before commit, rollback undoes the stock use, invoice, drawer and ledger saves, and
            // the original exception is rethrown.
            await tx.RollbackAsync();
            throw;
        }
    }
}
