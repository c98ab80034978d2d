/*
 * Turns a submitted sale into a stored invoice. The server recomputes every line from catalogue
 * data: variant lines, unit or weighed lines and service lines each take their own pricing path.
 * It then applies invoice and loyalty discounts, optional whole-number rounding to steps of five,
 * and extra charges. It records a cash-drawer sale, reserves an order number and saves twice so
 * the drawer entry can point at the new invoice id. All database work runs in one transaction that
 * is rolled back on any exception, and audit entries are written only after commit.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Linq;
using System.Text.Json;
using Validation;
using Messages = Localization.Messages;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Permission checks and the quantity check run before the transaction starts, so a refused or
    /// invalid sale never opens one. Any exception inside the try block rolls back every write made
    /// through db, including cash-drawer, stock and ledger changes.
    /// </summary>
    private async Task<Invoice> FinalizeInvoiceAsync(JalneVikDbContext db, Invoice invoice)
    {
        // Values are rounded to two places first, so a leftover discount below 0.005 does not
        // require the discount permission.
        if (Math.Round(invoice.DiscountAmount, 2) > 0 || Math.Round(invoice.DiscountPercentage, 2) > 0) AccessGuard.Authorize(authService, localizer, Messages.ec());

        if (invoice.PaymentType == PaymentType.Credit)
        {
            AccessGuard.Authorize(authService, localizer, Messages.eB());
        }
        else
        {
            AccessGuard.Authorize(authService, localizer, Messages.Ez());
        }

        // A single line with zero or negative quantity rejects the whole invoice.
        if (invoice.Items.Any(i => i.Quantity <= 0))
            throw new InvalidOperationException(localizer.Get(Messages.jy()));

        await using var transaction = await db.Database.BeginTransactionAsync();

        try
        {
            // Clearing these navigations means adding the invoice later attaches only its foreign
            // keys, not any customer or user objects the caller sent. Both timestamps are set
            // here, so client-supplied dates are ignored.
            invoice.Customer = null;
            invoice.User = null;
            invoice.CreatedAt = DateTime.UtcNow;
            invoice.Date = DateTime.UtcNow;

            // kgLabel equals Messages.Fw() only in kilogram mode, and later code compares against
            // it to tell kilograms from grams.
            var kgLabel = (await WeightUnit.IsKilogramsAsync(settingsService)) ? Messages.Fw() : Messages.hM();
            decimal subTotal = 0;

            // Stock is checked only when this setting is on and the product tracks stock.
            var checkStock = await settingsService.GetSettingAsync<bool>(Messages.jZ(), false);

            // Price overrides need the setting and the caller's permission.
            bool priceOverrideGranted = false;
            // The caller is the signed-in user, not the invoice's UserId. A manual
            // price is honoured only if that user exists, the setting is on and the user holds the
            // permission.
            if (invoice.Items.Any(i => i.IsPriceOverridden))
            {
                var caller = authService.CurrentUser;
                var priceOverrideAllowed = caller != null && await settingsService.GetSettingAsync<bool>(Messages.jz(), false);
                priceOverrideGranted = priceOverrideAllowed && authService.HasPermission(caller, Messages.eE());
            }

            // Collects one From/To record per honoured manual price, written to the audit log
            // after commit.
            var overrides = new List<object>();

            foreach (var item in invoice.Items)
            {
                // Units, promotions and opened bulk items are loaded because unit pricing and bulk
                // stock below read them.
                var product = await db.Products
                    .Include(p => p.Units)
                    .Include(p => p.Promotions)
                    .Include(p => p.OpenedItems)
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId);

                if (product == null)
                    throw UserErrors.WithText(new ArgumentException(Messages.KA() + item.ProductId + Messages.Ka()), Messages.KB());

                // A product with variants must name one, so it can never be priced at the base
                // level.
                if (product.HasVariants && (item.ProductVariantId == null || item.ProductVariantId <= 0))
                    throw UserErrors.WithText(new InvalidOperationException(Messages.jS()), Messages.js());

                if (item.ProductVariantId != null && item.ProductVariantId > 0)
                {
                    // The variant must belong to this product and must not be deleted, so an id
                    // from another product fails here.
                    var variant = await db.ProductVariants
                        .Include(v => v.Size)
                        .Include(v => v.Size2)
                        .Include(v => v.Size3)
                        .Include(v => v.Color)
                        .FirstOrDefaultAsync(v => v.Id == item.ProductVariantId && v.ProductId == product.Id && !v.IsDeleted);

                    if (variant == null)
                        throw UserErrors.WithText(new ArgumentException(Messages.Kb() + item.ProductVariantId + Messages.KC() + product.Name + Messages.Kc()), Messages.KD(), product.Name);

                    // Variant lines always sell one whole piece at factor 1, and note extras are
                    // dropped, so note costs and prices never apply to variants.
                    item.ProductUnitId = null;
                    item.UnitType = UnitType.Full;
                    item.ConversionFactor = 1m;
                    item.CostPrice = VariantPricing.Cost(product, variant);
                    item.NotesExtra = 0;
                    item.NotesCost = 0;
                    item.NoteDetailsJson = null;
                    item.VariantSizeName = string.IsNullOrEmpty(variant.SizeName) ? null : variant.SizeName;
                    item.VariantColorName = variant.Color?.Name;
                    item.ProductName = string.IsNullOrEmpty(variant.DisplayName)
                        ? product.Name
                        : product.Name + Messages.DA() + variant.DisplayName + Messages.Da();

                    // Keeps the price the client submitted before it is overwritten, for the
                    // manual-price branch below.
                    var decidedVariant = item.UnitPrice;
                    bool vHasWholesale = product.IsWholesaleActive && VariantPricing.ListWholesale(product, variant) > 0;
                    bool vHasRetail = product.IsRetailActive;

                    // Wholesale falls back to retail when the variant has no positive wholesale
                    // price or wholesale is off. Retail switches to wholesale only when retail is
                    // off and wholesale exists; otherwise retail stays.
                    if (item.PriceType == PriceType.Wholesale && !vHasWholesale)
                    {
                        item.PriceType = PriceType.Retail;
                    }
                    else if (item.PriceType == PriceType.Retail && !vHasRetail && vHasWholesale)
                    {
                        item.PriceType = PriceType.Wholesale;
                    }

                    // The list price becomes OriginalPrice and the effective price becomes
                    // UnitPrice, and their gap is the per-unit DiscountValue, which is never
                    // negative.
                    var originalRetailVariant = item.PriceType == PriceType.Retail ? VariantPricing.ListRetail(product, variant) : VariantPricing.ListWholesale(product, variant);
                    var retailPriceVariant = item.PriceType == PriceType.Retail ? VariantPricing.EffectiveRetail(product, variant) : VariantPricing.EffectiveWholesale(product, variant);

                    item.OriginalPrice = Math.Round(originalRetailVariant, 2);
                    item.UnitPrice = Math.Round(retailPriceVariant, 2);
                    item.DiscountValue = Math.Max(0, item.OriginalPrice - item.UnitPrice);
                    item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);

                    // Example: computed price 12.50, client price 10, quantity 3 gives an audit
                    // record From 12.50 To 10 and a total of 30. A negative client price or a
                    // missing grant clears the flag, so the catalogue price stands.
                    if (item.IsPriceOverridden && priceOverrideGranted && decidedVariant >= 0)
                    {
                        overrides.Add(new { Product = item.ProductName, From = item.UnitPrice, To = Math.Round(decidedVariant, 2) });
                        item.UnitPrice = Math.Round(decidedVariant, 2);
                        item.OriginalPrice = item.UnitPrice;
                        item.DiscountValue = 0;
                        item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);
                    }
                    else
                    {
                        item.IsPriceOverridden = false;
                    }

                    // Variant stock is checked against the variant's own quantity, not the
                    // product's.
                    if (checkStock && product.TrackStock && item.Quantity > variant.Quantity)
                        throw UserErrors.WithText(new InvalidOperationException(Messages.Kd() + product.Name + Messages.KE() + variant.DisplayName + Messages.Ke() + item.Quantity + Messages.KF() + variant.Quantity + Messages.Kf()), Messages.KG(), product.Name + Messages.DA() + variant.DisplayName + Messages.Da(), item.Quantity, variant.Quantity);

                    subTotal += item.Total;

                    item.Product = null;
                    item.ProductUnit = null;
                    item.ProductVariant = null;

                    // Skips the unit, weight and service pricing below.
                    continue;
                }

                // Service: no stock tracking.
                var isService = product.BaseUnitName == Messages.iW();

                // Snapshot of the client's price, taken before non-service pricing overwrites
                // UnitPrice.
                var originalPriceSnapshot = item.UnitPrice;
                if (isService)
                {
                    item.IsPriceOverridden = false;
                }

                if (isService)
                {
                    // Service lines keep the client's UnitPrice and Total, since the repricing
                    // block below skips them. Only negative values are rejected.
                    if (item.UnitPrice < 0 || item.Total < 0)
                        throw new InvalidOperationException(localizer.Get(Messages.jy()));
                }

                // An id that matches none of the product's units yields null, and the line is then
                // priced as the base unit.
                var unit = isService || item.ProductUnitId == null || item.ProductUnitId <= 0
                    ? null
                    : product.Units.FirstOrDefault(u => u.Id == item.ProductUnitId);

                if (!isService)
                {
                    // The base unit uses factor 1.
                    item.ConversionFactor = unit?.ConversionFactor ?? 1m;
                }

                // نحسب سعر التكلفة بناءً على الوحدة (كرتون أو قطعة)
                if (isService)
                {
                    item.CostPrice = 0;
                }
                else if (unit != null)
                {
                    // Example: no unit purchase price, product cost 2 and factor 12 give a cost of
                    // 24.
                    if (unit.PurchasePrice > 0)
                        item.CostPrice = unit.PurchasePrice;
                    else
                        item.CostPrice = product.PurchasePrice * item.ConversionFactor;
                }
                else if (item.UnitType == UnitType.Weight && product.IsBreakableBulk)
                {
                    // Weighed bulk cost is the purchase price per stock unit spread over its
                    // grams, defaulting to 1000 when WeightInGrams is missing or not positive,
                    // scaled to one display unit.
                    var gramsPerKg = product.WeightInGrams is > 0 ? product.WeightInGrams.Value : 1000m;
                    item.CostPrice = product.PurchasePrice * WeightUnit.Grams(1m, kgLabel == Messages.Fw()) / gramsPerKg;
                }
                else
                {
                    item.CostPrice = product.PurchasePrice * item.ConversionFactor;
                }

                item.NotesCost = isService ? 0 : Math.Max(0, Math.Round(item.NotesCost, 2));
                var noteDetails = NoteDetail.FromJson(item.NoteDetailsJson);
                // The note breakdown is kept only when it is non-empty and its price and cost sums
                // both match the line's totals to two places. Otherwise the JSON is dropped, but
                // NotesCost still adds to cost.
                bool noteDetailsValid = noteDetails.Count > 0
                    && Math.Round(noteDetails.Sum(o => o.Price), 2) == Math.Round(item.NotesExtra, 2)
                    && Math.Round(noteDetails.Sum(o => o.CostPrice), 2) == item.NotesCost;
                item.NoteDetailsJson = noteDetailsValid && !isService ? NoteDetail.ToJson(noteDetails) : null;
                item.CostPrice += item.NotesCost;

                if (!isService)
                {
                    // تحديد سعر البيع
                    bool hasWholesale = unit == null
                        ? (item.UnitType == UnitType.Weight && product.IsBreakableBulk
                            ? product.EffectiveWholesalePricePerGram > 0
                            : product.EffectiveWholesalePrice > 0)
                        : unit.WholesalePrice > 0 || product.EffectiveWholesalePrice > 0;

                    // Flags on the chosen unit override the product's flags.
                    bool isWholesaleActiveForUnit = (unit?.IsWholesaleActive ?? product.IsWholesaleActive) && hasWholesale;
                    bool isRetailActiveForUnit = unit?.IsRetailActive ?? product.IsRetailActive;

                    // Unlike variant lines, a line with neither a usable wholesale price nor
                    // retail enabled is rejected.
                    if (item.PriceType == PriceType.Wholesale && !isWholesaleActiveForUnit)
                    {
                        if (!isRetailActiveForUnit)
                            throw UserErrors.WithText(new ArgumentException(Messages.Kg() + product.Name + Messages.KH()), Messages.Kh(), product.Name);
                        item.PriceType = PriceType.Retail;
                    }
                    else if (item.PriceType == PriceType.Retail && !isRetailActiveForUnit && isWholesaleActiveForUnit)
                    {
                        // If retail is disabled for this unit, but wholesale exists, use wholesale
                        item.PriceType = PriceType.Wholesale;
                    }

                    // Per-gram prices are multiplied by 1000 in kilogram mode. Example: 0.02 per
                    // gram gives 20 per kg.
                    var gramMultiplier = kgLabel == Messages.Fw() ? 1000m : 1m;
                    decimal unitPrice;
                    decimal originalPrice;

                    if (unit != null)
                    {
                        // A positive unit price wins. Otherwise the product's effective price is
                        // scaled by the factor, and the original price uses the product's list
                        // price, so promotions show up as DiscountValue.
                        unitPrice = item.PriceType == PriceType.Retail
                            ? (unit.RetailPrice > 0 ? unit.RetailPrice.Value : product.EffectiveRetailPrice * item.ConversionFactor)
                            : (unit.WholesalePrice > 0 ? unit.WholesalePrice.Value : product.EffectiveWholesalePrice * item.ConversionFactor);

                        originalPrice = item.PriceType == PriceType.Retail
                            ? (unit.RetailPrice > 0 ? unit.RetailPrice.Value : product.RetailPrice * item.ConversionFactor)
                            : (unit.WholesalePrice > 0 ? unit.WholesalePrice.Value : (product.WholesalePrice ?? 0) * item.ConversionFactor);
                    }
                    else if (item.UnitType == UnitType.Weight && product.IsBreakableBulk)
                    {
                        unitPrice = item.PriceType == PriceType.Retail
                            ? product.EffectivePricePerGram * gramMultiplier
                            : product.EffectiveWholesalePricePerGram * gramMultiplier;

                        originalPrice = item.PriceType == PriceType.Retail
                            ? (product.PricePerGram ?? 0) * gramMultiplier
                            : (product.WholesalePricePerGram ?? 0) * gramMultiplier;
                    }
                    else
                    {
                        unitPrice = item.PriceType == PriceType.Retail ? product.EffectiveRetailPrice : product.EffectiveWholesalePrice;
                        originalPrice = item.PriceType == PriceType.Retail ? product.RetailPrice : (product.WholesalePrice ?? 0);
                    }

                    // Note extras are added to both prices, so they never count as a discount.
                    item.NotesExtra = Math.Max(0, Math.Round(item.NotesExtra, 2));
                    unitPrice += item.NotesExtra;
                    originalPrice += item.NotesExtra;
                    item.UnitPrice = Math.Round(unitPrice, 2);
                    item.OriginalPrice = Math.Round(originalPrice, 2);
                    item.DiscountValue = Math.Max(0, item.OriginalPrice - item.UnitPrice);
                    item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);

                    // This is the same manual-price rule as for variant lines, using the snapshot
                    // taken before repricing.
                    if (item.IsPriceOverridden && priceOverrideGranted && originalPriceSnapshot >= 0)
                    {
                        overrides.Add(new { Product = item.ProductName, From = item.UnitPrice, To = Math.Round(originalPriceSnapshot, 2) });
                        item.UnitPrice = Math.Round(originalPriceSnapshot, 2);
                        item.OriginalPrice = item.UnitPrice;
                        item.DiscountValue = 0;
                        item.Total = Math.Round(item.Quantity * item.UnitPrice, 2);
                    }
                    else
                    {
                        item.IsPriceOverridden = false;
                    }

                    // Stock check against the standalone product
                    if (checkStock && product.TrackStock)
                    {
                        decimal availableQty;
                        // Availability is expressed in the line's own unit so it can be compared
                        // directly with item.Quantity.
                        if (item.UnitType == UnitType.Weight)
                        {
                            if (product.IsBreakableBulk)
                            {
                                // Whole units in stock, converted to grams
                                decimal qtyFromProductKg = product.Quantity * (product.WeightInGrams ?? 1000);
                                // Add opened bulk item grams
                                decimal openedGrams = product.OpenedItems?.Where(o => !o.IsCompleted).Sum(o => o.GramsRemaining) ?? 0;

                                decimal totalGramsAvailable = qtyFromProductKg + openedGrams;

                                // Convert back to the ui display unit (Kg or Gram) for comparison with item.Quantity
                                availableQty = kgLabel == Messages.Fw() ? totalGramsAvailable / 1000m : totalGramsAvailable;
                            }
                            else
                            {
                                availableQty = product.Quantity;
                            }
                        }
                        else if (unit != null)
                        {
                            // Example: 48 pieces in stock with factor 12 give 4 sellable units. A
                            // factor of zero or less means nothing is available.
                            availableQty = unit.ConversionFactor > 0 ? (product.Quantity / unit.ConversionFactor) : 0;
                        }
                        else
                        {
                            availableQty = product.Quantity;
                        }

                        if (item.Quantity > availableQty)
                            throw UserErrors.WithText(new InvalidOperationException(Messages.Kd() + product.Name + Messages.KI() + item.Quantity + Messages.KF() + availableQty + Messages.Kf()), Messages.KG(), product.Name, item.Quantity, availableQty);
                    }
                }

                // Service lines reach this point with their client total unchanged.
                subTotal += item.Total;

                item.Product = null;
                item.ProductUnit = null;
            }

            // SubTotal is the sum of line totals before discounts and charges.
            invoice.SubTotal = subTotal;

            decimal loyaltyDiscount = 0;
            decimal loyaltyDiscountPercent = 0;
            // Customers without an id get no loyalty discount.
            if (invoice.CustomerId is int customerId)
            {
                (loyaltyDiscountPercent, loyaltyDiscount) = await loyaltyService.GetApplicableDiscountAsync(customerId);
            }

            // Example: a flat 2 plus 5% of a subtotal of 200 gives a loyalty discount of 12.
            loyaltyDiscount = Math.Round((loyaltyDiscount + subTotal * (loyaltyDiscountPercent / 100m)), 2, MidpointRounding.AwayFromZero);

            // Percentages are clamped to 0 to 100 and amounts to zero or more; the clamped values
            // are written back to the invoice below.
            var discountPercentage = Math.Clamp(invoice.DiscountPercentage, 0, 100);
            var discountAmount = Math.Max(0, invoice.DiscountAmount);
            var percentDiscountValue = subTotal * (discountPercentage / 100m);
            // Example: a subtotal of 200 with 10% (20), an amount of 5 and no loyalty gives a
            // discount of 25 and a total of 175. The total may go negative here and is clamped
            // after rounding.
            var totalDiscount = Math.Round(discountAmount + percentDiscountValue + loyaltyDiscount, 2, MidpointRounding.AwayFromZero);

            invoice.Total = subTotal - totalDiscount;

            var roundTotals = await settingsService.GetSettingAsync<bool>(Messages.Ki(), false);
            if (roundTotals)
            {
                var mode = await settingsService.GetSettingAsync(Messages.KJ());
                // Unrecognised or missing modes map to Messages.KM(), which matches neither
                // branch, so they round to nearest with halves away from zero.
                var normMode = (mode == "Ceiling" || mode == Messages.KK() || mode == "فوق")
                    ? "Ceiling"
                    : (mode == "Floor" || mode == Messages.Kl())
                        ? "Floor"
                        : Messages.KM();

                var stepMode = await settingsService.GetSettingAsync(Messages.Km());
                var normStepMode = (stepMode == "Ceiling" || stepMode == Messages.KK() || stepMode == "فوق")
                    ? "Ceiling"
                    : (stepMode == "Floor" || stepMode == Messages.Kl())
                        ? "Floor"
                        : Messages.KM();

                // Example for 123.4: round then step-round gives 123 and 125, ceiling gives 124
                // and 125, floor gives 123 and 120. The whole-number mode and the step mode are
                // read separately.
                invoice.Total = normMode == "Ceiling"
                    ? Math.Ceiling(invoice.Total)
                    : normMode == "Floor"
                        ? Math.Floor(invoice.Total)
                        : Math.Round(invoice.Total, 0, MidpointRounding.AwayFromZero);

                var step = invoice.Total / 5m;
                var scale = (normStepMode == "Ceiling" ? Math.Ceiling(step) : normStepMode == "Floor"
                        ? Math.Floor(step)
                        : Math.Round(step, 0, MidpointRounding.AwayFromZero)) * 5m;
                invoice.Total = scale;
            }
            else
            {
                invoice.Total = Math.Round(invoice.Total, 2, MidpointRounding.AwayFromZero);
            }

            if (invoice.Total < 0)
            {
                invoice.Total = 0;
            }

            // Charges without a type are dropped, and only the first charge of each type is kept.
            var activeCharges = invoice.Charges?
                .Where(c => c.ChargeTypeId != null)
                .GroupBy(c => c.ChargeTypeId.Value)
                .Select(g => g.First())
                .ToList() ?? [];
            var appliedCharges = new List<InvoiceCharge>();
            decimal totalChargeAmount = 0;
            decimal totalChargeProfit = 0;

            foreach (var charge in activeCharges)
            {
                // A missing or deleted charge type aborts the whole sale.
                var chargeType = await db.ChargeTypes.AsNoTracking().FirstOrDefaultAsync(ct => ct.Id == charge.ChargeTypeId && !ct.IsDeleted)
                    ?? throw UserErrors.WithText(new ArgumentException(Messages.KN()), Messages.Kn());

                // The base is the discounted, already rounded total, and charges that come out at
                // zero or less are skipped.
                var amount = ChargeCalculator.Amount(chargeType, invoice.Total, charge.Amount, roundTotals);
                if (amount <= 0) continue;

                var profit = ChargeCalculator.ProfitEffect(chargeType, amount);
                appliedCharges.Add(new InvoiceCharge { ChargeTypeId = chargeType.Id, Label = chargeType.Name, Amount = amount, ProfitEffect = profit });
                totalChargeAmount += amount;
                totalChargeProfit += profit;
            }

            invoice.Total += totalChargeAmount; // Charges are added after rounding.

            // Because charges come after rounding, the final total need not be a multiple of five.
            invoice.Charges = appliedCharges;
            invoice.ExtraChargeAmount = totalChargeAmount;
            invoice.ExtraChargeProfit = totalChargeProfit;
            invoice.ExtraChargeLabel = appliedCharges.Count == 0 ? null : string.Join(Messages.Ij(), appliedCharges.Select(c => c.Label));
            invoice.ExtraChargeTypeId = null;

            invoice.DiscountAmount = discountAmount;
            invoice.DiscountPercentage = discountPercentage;
            invoice.LoyaltyDiscount = loyaltyDiscount;
            // A percentage takes precedence over a flat amount when both are set.
            invoice.DiscountType = discountPercentage > 0 ? DiscountType.Percentage : discountAmount > 0 ? DiscountType.Total : DiscountType.None;
            invoice.ReturnedAmount = 0;

            // Both branches leave the status as Draft. Only credit sales stay unpaid.
            if (invoice.PaymentType == PaymentType.Credit)
            {
                invoice.IsPaid = false;
                invoice.PaidAmount = 0;
                invoice.Status = InvoiceStatus.Draft;
            }
            else
            {
                invoice.IsPaid = true;
                invoice.PaidAmount = invoice.Total;
                invoice.Status = InvoiceStatus.Draft;

                // Handle cash drawer deposit
                if (invoice.AffectsCashDrawer)
                {
                    // The session is looked up for the invoice's user. With no open session, no
                    // drawer record is made and the sale still goes through.
                    var currentSession = await cashDrawerService.GetCurrentSessionAsync(invoice.UserId);
                    if (currentSession != null)
                    {
                        var drawerTx = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = currentSession.Id,
                            Amount = invoice.Total,
                            Type = CashDrawerTransactionType.Sale,
                            Reason = string.Format(localizer.Get(Messages.KO(), Messages.EE()), invoice.InvoiceNumber),
                            Date = DateTime.UtcNow,
                            UserId = invoice.UserId.ToString(),
                            UserName = authService.CurrentUser?.FullName ?? Messages.Fz()
                        };
                        // The invoice has no id yet, so this record stays unlinked until after the
                        // first save.
                        db.CashDrawerTransactions.Add(drawerTx);
                    }
                }
            }

            // Receives a copy of the priced item list and runs inside the same transaction.
            await RestoreStockAsync(db, invoice.Items.ToList(), invoice.UserId);

            var orderMode = await settingsService.GetSettingAsync(Messages.Gz());
            // An order number is reserved only in this mode; otherwise any client value is
            // cleared.
            if (orderMode == Messages.Ko())
            {
                invoice.OrderNumber = await ReserveNumberInSessionAsync(db, invoice.OrderNumber);
            }
            else
            {
                invoice.OrderNumber = null;
            }

            db.Invoices.Add(invoice);
            // The first save assigns invoice.Id.
            await db.SaveChangesAsync();

            // The first tracked drawer transaction without an invoice id is linked to the new
            // invoice, then saved again.
            var drawerEntry = db.ChangeTracker.Entries<CashDrawerTransaction>()
                .FirstOrDefault(e => e.Entity.InvoiceId == null);
            if (drawerEntry != null)
            {
                drawerEntry.Entity.InvoiceId = invoice.Id;
            }

            await db.SaveChangesAsync();

            // The customer ledger is settled only for credit sales that have a customer.
            if (invoice.PaymentType == PaymentType.Credit && invoice.CustomerId is not null)
            {
                await JalneVik.Infrastructure.Ledger.CustomerLedger.SettleAsync(db, invoice.CustomerId.Value);
                await db.SaveChangesAsync();
            }

            // Audit entries follow the commit, so they only describe sales that were stored.
            await transaction.CommitAsync();

            // The audit payload holds the final server-side prices, not the client's.
            var invoiceItems = invoice.Items
                .Select(i => new { ProductName = i.ProductName, Quantity = i.Quantity, UnitPrice = i.UnitPrice, Total = i.Total })
                .ToList();

            var invoiceDetailsJson = JsonSerializer.Serialize(new { Items = invoiceItems, Total = invoice.Total, PaymentType = invoice.PaymentType.ToString() });
            await auditService.LogAsync(AuditActionType.NewSale, Messages.dC(), invoice.Id.ToString(), localizer.Get(Messages.KP(), Messages.EE()), null, invoiceDetailsJson);

            // Audit price overrides so admins can see manually applied prices.
            if (overrides.Count > 0)
            {
                // Each record holds the computed price as From and the applied manual price as To.
                var overrideJson = JsonSerializer.Serialize(new { Changes = overrides });
                await auditService.LogAsync(AuditActionType.PriceOverride, Messages.dC(), invoice.Id.ToString(), Messages.Kp() + invoice.InvoiceNumber, null, overrideJson);
            }

            return invoice;
        }
        catch (Exception)
        {
            // Rolls back the database work and rethrows the original exception to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }
}
