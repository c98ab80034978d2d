/*
 * Manages a product's size and colour variants and builds the data for printing their labels,
 * opening a fresh database context from the factory for every call. Barcode rules are shared by
 * several paths: a typed or generated code is checked against variants, box packs and biometric
 * units, and against a set of codes already claimed by the lines in the same save.
 * SaveVariantsAsync matches each incoming line to an existing row, revives a deleted row or adds a
 * new one, then hides or removes the rows the list dropped. It saves once so new rows get ids,
 * then records opening stock movements and saves again, all inside one transaction that is
 * committed only at the end. The two label readers apply the same sort and pricing through
 * MakeLine.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Holds no per-call state beyond the injected services, so one instance can serve calls that
    /// each open and dispose their own context.
    /// </summary>
    public class ProductVariantService : IProductVariantService
    {
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;
        private readonly INetworkChangeNotifier _changeNotifier;

        // Upper bound for a barcode typed on a variant line.
        internal const int MaxBarcodeLength = 64;

        public ProductVariantService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService auditService,
            IAuthService authService,
            INetworkChangeNotifier changeNotifier)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
            _changeNotifier = changeNotifier;
        }

        /// <summary>
        /// Sizes and colours are loaded with each variant because the sort below reads their
        /// SortOrder values.
        /// </summary>
        public async Task<List<ProductVariant>> GetByProductAsync(int productId, bool includeInactive = false)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            var query = db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Where(v => v.ProductId == productId && !v.IsDeleted);

            if (!includeInactive)
                query = query.Where(v => v.IsActive);

            // The sort runs in memory on the loaded rows; a missing size or colour sorts last
            // through int.MaxValue, and equal sort orders fall back to the id. For example, sizes
            // with SortOrder 2 and 1 and a variant with no size come out as 1, 2, then the unsized
            // one.
            return (await query.ToListAsync())
                .OrderBy(v => v.Size?.SortOrder ?? int.MaxValue).ThenBy(v => v.SizeId)
                .ThenBy(v => v.Size2?.SortOrder ?? int.MaxValue).ThenBy(v => v.Size2Id)
                .ThenBy(v => v.Size3?.SortOrder ?? int.MaxValue).ThenBy(v => v.Size3Id)
                .ThenBy(v => v.Color?.SortOrder ?? int.MaxValue).ThenBy(v => v.ColorId)
                .ToList();
        }

        /// <summary>
        /// The barcode must match exactly as stored, and only active, undeleted variants are found;
        /// null means no match. The product and its promotions come along for the caller.
        /// </summary>
        public async Task<ProductVariant?> GetByBarcodeAsync(string barcode)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            IQueryable<ProductVariant> ActiveVariants() => db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Include(v => v.Product).ThenInclude(p => p.Promotions)
                .Where(v => !v.IsDeleted && v.IsActive);

            return await ActiveVariants().FirstOrDefaultAsync(v => v.Barcode == barcode);
        }

        /// <summary>
        /// Returns null without opening a context when the code is null or only whitespace;
        /// otherwise the trimmed code is looked up, and exceptVariantId keeps a variant from
        /// colliding with its own barcode.
        /// </summary>
        public async Task<BarcodeOwner?> FindBarcodeOwnerAsync(string barcode, int? exceptVariantId = null)
        {
            // A blank barcode belongs to nobody.
            var normalized = (barcode ?? string.Empty).Trim();
            if (normalized.Length == 0) return null;

            using var db = await _contextFactory.CreateDbContextAsync();
            return await LookupBarcodeOwner(db, normalized, exceptVariantId);
        }

        // Resolves a barcode against all three ranges a code can live in: variant, box pack, biometric unit.
        internal static async Task<BarcodeOwner?> LookupBarcodeOwner(JalneVikDbContext db, string barcode, int? exceptVariantId)
        {
            // Query filters are ignored so that rows they would hide still count as owners, while
            // deleted rows are left out explicitly. A blank size name shows as a dash: a product
            // "Shirt" in colour Red with no size name gives "Shirt  (-, Red)".
            var variant = await db.ProductVariants.AsNoTracking().IgnoreQueryFilters()
                .Where(v => v.Barcode == barcode && !v.IsDeleted
                            && (exceptVariantId == null || v.Id != exceptVariantId))
                .Select(v => v.Product.Name + "  (" + (v.SizeName == "" ? "-" : v.SizeName) + ", " + v.ColorName + ")")
                .FirstOrDefaultAsync();

            if (variant != null)
                return new BarcodeOwner(variant, BarcodeOwnerKind.ProductVariant);

            // Box packs are checked only when no variant owns the code; the description carries
            // the pack quantity, for example "Shirt  (6-pack)".
            var pack = await db.ProductBarcodes.AsNoTracking().IgnoreQueryFilters()
                .Where(p => p.Barcode == barcode && !p.IsDeleted)
                .Select(p => p.Product.Name + "  (" + p.Quantity + "-pack)")
                .FirstOrDefaultAsync();

            if (pack != null)
                return new BarcodeOwner(pack, BarcodeOwnerKind.BoxPack);

            // Units are checked last, through the normal query filters, and are described by their
            // status.
            var unit = await db.ProductUnits.AsNoTracking()
                .Where(u => u.Barcode == barcode)
                .Select(u => u.Product.Name + "  (" + u.Status + ")")
                .FirstOrDefaultAsync();

            return unit != null ? new BarcodeOwner(unit, BarcodeOwnerKind.BiometricUnit) : null;
        }

        // A typed barcode must fit, must not repeat within the list being saved and must not belong to anything else.
        private static async Task AssertBarcodeAvailableAsync(JalneVikDbContext db, string barcode,
            int? exceptVariantId, HashSet<string> plannedBarcodes)
        {
            // The length is checked before the code is added to the planned set, so an overlong
            // code never claims a slot there.
            if (barcode.Length > MaxBarcodeLength)
                throw UserErrors.WithText(
                    new ArgumentException($"Barcode '{barcode}' is longer than {MaxBarcodeLength} characters"),
                    "الباركود {0} أطول من {1} حرفاً", barcode, MaxBarcodeLength);

            // The set holds upper-cased codes, so "ab12" and "AB12" on two lines of one save count
            // as a repeat; Add returns false on the second one.
            if (!plannedBarcodes.Add(barcode.ToUpperInvariant()))
                throw UserErrors.WithText(
                    new ArgumentException("Barcode '" + barcode + "' appears more than once in the variant list"),
                    "الباركود {0} مكرر في القائمة", barcode);

            // The database lookup leaves out exceptVariantId, so a row that keeps its own code
            // does not report itself as the owner.
            var owner = await LookupBarcodeOwner(db, barcode, exceptVariantId);
            if (owner != null)
                throw UserErrors.WithText(
                    new ArgumentException($"Barcode '{barcode}' is already used by {owner.Describe()}"),
                    "الباركود {0} مستخدم بالفعل: {1}", barcode, owner.Describe());
        }

        /// <summary>
        /// The product must exist or the call throws before anything is changed. A fresh planned
        /// set is passed because only one variant is created here, so only collisions with stored
        /// codes matter.
        /// </summary>
        public async Task<ProductVariant> GetOrCreateAsync(int productId, int? sizeId, int? colorId, int? size2Id = null, int? size3Id = null)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == productId)
                ?? throw UserErrors.WithText(new ArgumentException("Product not found"), "حدث خطأ في استعلام البيانات");

            // Generate a barcode that collides with nothing, so the row can be saved.
            var variant = await CreateVariantAsync(db, product, sizeId, size2Id, size3Id, colorId, new HashSet<string>());

            // Marks the product as having variants in the same save that inserts or reactivates
            // the row.
            product.HasVariants = true;
            await db.SaveChangesAsync();

            // Read back after the save, because a new row only has its id once SaveChangesAsync
            // has run.
            return await db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .FirstAsync(v => v.Id == variant.Id);
        }

        // Uses the product resolved from a screen line, so a product that isn't saved yet still works.
        internal static async Task<ProductVariant> CreateVariantAsync(JalneVikDbContext db, Product product,
            int? sizeId, int? size2Id, int? size3Id, int? colorId, HashSet<string> plannedBarcodes)
        {
            // Rows are narrowed by product and colour in the query, and the size key is compared
            // in memory on those rows. Deleted and inactive rows are included, so an existing
            // combination is reused and never duplicated.
            var sizeKey = VariantText.SizeKey(sizeId, size2Id, size3Id);

            var existing = (await db.ProductVariants
                .Where(v => v.ProductId == product.Id
                    && v.ColorId == colorId)
                .ToListAsync())
                .FirstOrDefault(v => v.SizeKey == sizeKey);

            if (existing != null)
            {
                // A revived row keeps its earlier barcode, prices and quantity; only its flags
                // change.
                if (existing.IsDeleted || !existing.IsActive)
                {
                    existing.IsDeleted = false;
                    existing.IsActive = true;
                }
                return existing;
            }

            // A new row is only added to the context here; the caller's SaveChangesAsync inserts
            // it.
            var variant = new ProductVariant
            {
                ProductId = product.Id,
                SizeId = sizeId,
                Size2Id = size2Id,
                Size3Id = size3Id,
                ColorId = colorId,
            };

            // The generated code is also put into plannedBarcodes, so later lines sharing that set
            // cannot draw it again.
            variant.Barcode = await GenerateUniqueBarcode(db, plannedBarcodes);

            variant.CreatedAt = DateTime.UtcNow;
            db.ProductVariants.Add(variant);
            return variant;
        }

        // Generates a code that is collision-free across variants, box packs and biometric units,
        // and across the codes already planned for the lines being saved.
        internal static async Task<string> GenerateUniqueBarcode(JalneVikDbContext db, HashSet<string> plannedBarcodes)
        {
            // Candidates are eight-digit numbers from 10000000 to 99999998, because the upper
            // bound of Random.Next is exclusive. After 200 attempts that all collide, the call
            // throws.
            var random = new Random();
            for (int attempt = 0; attempt < 200; attempt++)
            {
                var candidate = random.Next(10000000, 99999999).ToString();
                // A code already planned in this save is skipped without querying the database.
                if (plannedBarcodes.Contains(candidate)) continue;

                // The three checks short-circuit: packs are queried only when no variant has the
                // code, and units only when neither variants nor packs have it.
                bool takenByVariant = await db.ProductVariants.AnyAsync(v => v.Barcode == candidate);
                bool takenByPack = !takenByVariant && await db.ProductBarcodes.AnyAsync(p => p.Barcode == candidate);
                bool takenByUnit = !takenByVariant && !takenByPack &&
                    await db.ProductUnits.AnyAsync(u => u.Barcode == candidate);

                if (!takenByVariant && !takenByPack && !takenByUnit)
                {
                    // Recording the code here matters because rows added in this save are not in
                    // the database until SaveChangesAsync runs.
                    plannedBarcodes.Add(candidate);
                    return candidate;
                }
            }
            throw UserErrors.WithText(new InvalidOperationException("Failed to generate a unique barcode"), "حدث خطأ في استعلام البيانات");
        }

        /// <summary>
        /// The list is the whole wanted set for the product: lines with an id update that row,
        /// lines without one revive or create a row, and saved rows missing from the list are
        /// hidden or removed.
        /// </summary>
        public async Task<List<ProductVariant>> SaveVariantsAsync(int productId, List<ProductVariant> variants)
        {
            // A null list becomes empty, which sends every live saved variant to the removal loop
            // below; any of them that still holds stock makes the save throw.
            variants ??= new List<ProductVariant>();

            // Reject duplicate size combinations before opening the transaction. Two rows with
            // the same size+color would fail on the unique index at commit. Full (size+color)
            // identity, so the same size is fine in different colors.
            var duplicateKeys = variants.Select(v => (v.SizeKey, v.ColorId)).ToList();
            // Distinct on the tuples finds repeats: lines (M, Red) and (M, Red) give 2 keys but 1
            // distinct, so the save is rejected, while (M, Red) and (M, Blue) pass.
            if (duplicateKeys.Count != duplicateKeys.Distinct().Count())
            {
                throw UserErrors.WithText(
                    new ArgumentException("Duplicate size entries in variant list"),
                    "حدث خطأ في استعلام البيانات");
            }

            // Negative stock levels or prices are never saved.
            if (variants.Any(v => v.QuantityWasNegative || v.MinStockLevel < 0
                || v.RetailPrice < 0 || v.WholesalePrice < 0 || v.PurchasePrice < 0))
            {
                throw UserErrors.WithText(new ArgumentException("Negative values in variant list"), "لا يمكن حفظ قيم سالبة");
            }

            // Both validations above run before this point, so a rejected list never opens a
            // context.
            using var db = await _contextFactory.CreateDbContextAsync();

            // The loop below records stock movements and removes variants; all of it is
            // one atomic unit, or a failed save leaves quantities out of step with the ledger.
            using var transaction = await db.Database.BeginTransactionAsync();

            // The product is loaded with its variants, deleted ones included, because the loop
            // below searches them for rows to revive.
            var product = await db.Products.Include(p => p.Variants).FirstOrDefaultAsync(p => p.Id == productId)
                ?? throw UserErrors.WithText(new ArgumentException("Product not found"), "حدث خطأ في استعلام البيانات");

            // May be null when nobody is signed in; it is stored as is on the opening stock
            // movements.
            var currentUserId = _authService.CurrentUser?.Id;

            // Barcodes already claimed by the lines of this save.
            var added = new HashSet<string>();

            // Saved rows that the list keeps.
            var productVariants = new HashSet<int>();

            // Opening quantities are recorded after the save, collected here with the saved row.
            var newVariantQuantities = new List<(ProductVariant Variant, decimal Quantity)>();

            foreach (var v in variants)
            {
                // An id only matches a live row of this product, so an id from another product or
                // of a deleted row ends in the throw below.
                ProductVariant? variant = v.Id > 0
                    ? product.Variants.FirstOrDefault(x => x.Id == v.Id && !x.IsDeleted)
                    : null;

                if (v.Id > 0 && variant == null)
                    throw UserErrors.WithText(new ArgumentException($"Variant {v.Id} does not belong to this product"), "حدث خطأ في استعلام البيانات");

                var enteredBarcode = (v.Barcode ?? string.Empty).Trim();

                if (variant != null)
                {
                    // The size and colour of a saved row are fixed; changing them means removing
                    // the line and adding a new one.
                    if (variant.SizeKey != v.SizeKey || variant.ColorId != v.ColorId)
                        throw new ArgumentException("Size or Color changes are not allowed on SaveVariantsAsync");

                    // A blank or unchanged barcode keeps the row's current code, so a blank entry
                    // never clears it.
                    if (enteredBarcode.Length > 0 && enteredBarcode != variant.Barcode)
                    {
                        await AssertBarcodeAvailableAsync(db, enteredBarcode, variant.Id, added);
                        variant.Barcode = enteredBarcode;
                    }
                    else
                    {
                        // The kept code still goes into the planned set, so a later line in the
                        // list cannot claim it.
                        added.Add(variant.Barcode.ToUpperInvariant());
                    }
                }
                else
                {
                    // A new line with the size and color of a deleted row brings that row back.
                    variant = product.Variants.FirstOrDefault(x =>
                        x.IsDeleted &&
                        x.SizeKey == v.SizeKey &&
                        x.ColorId == v.ColorId);

                    // A revived row comes back through the same path as a new one, including its
                    // opening quantity below.
                    if (variant != null)
                    {
                        variant.IsDeleted = false;

                        // A barcode typed on a line that lands on an existing row is written onto that row.
                        if (enteredBarcode.Length > 0 && enteredBarcode != variant.Barcode)
                        {
                            await AssertBarcodeAvailableAsync(db, enteredBarcode, variant.Id, added);
                            variant.Barcode = enteredBarcode;
                        }
                        else
                        {
                            // The kept code goes into the planned set, so a later line in the
                            // list cannot claim it.
                            added.Add(variant.Barcode.ToUpperInvariant());
                        }
                    }
                    else
                    {
                        // A typed code is checked before the row is built; a blank one gets a
                        // generated code instead.
                        if (enteredBarcode.Length > 0)
                            await AssertBarcodeAvailableAsync(db, enteredBarcode, null, added);

                        variant = new ProductVariant
                        {
                            ProductId = product.Id,
                            SizeId = v.SizeId,
                            Size2Id = v.Size2Id,
                            Size3Id = v.Size3Id,
                            ColorId = v.ColorId,
                        };

                        variant.Barcode = enteredBarcode.Length > 0
                            ? enteredBarcode
                            : await GenerateUniqueBarcode(db, added);

                        variant.CreatedAt = DateTime.UtcNow;
                        db.ProductVariants.Add(variant);
                        // The new row must be in the product's collection so the removal loop, the
                        // stock recalculation and the HasVariants check below all see it; the
                        // Contains check keeps it from being listed twice.
                        if (!product.Variants.Contains(variant))
                            product.Variants.Add(variant);
                    }

                    // Only positive quantities are recorded as opening stock; zero adds no
                    // movement.
                    if (v.Quantity > 0)
                        newVariantQuantities.Add((variant, v.Quantity));
                }

                // Limits, prices and the active flag are copied from every line, whether the row
                // is updated, revived or new.
                variant.MinStockLevel = v.MinStockLevel;

                variant.RetailPrice = v.RetailPrice;
                variant.WholesalePrice = v.WholesalePrice;
                variant.PurchasePrice = v.PurchasePrice;

                variant.IsActive = v.IsActive;
                variant.UpdatedAt = DateTime.UtcNow;
                // New rows still have id 0 here, so only saved rows are recorded as kept; the
                // removal loop also skips id 0.
                if (variant.Id != 0) productVariants.Add(variant.Id);
            }

            // The query is copied into a list first because the loop may remove items from the
            // same collection.
            foreach (var variant in product.Variants.Where(v => v.Id != 0 && !v.IsDeleted && !productVariants.Contains(v.Id)).ToList())
            {
                // A variant with a quantity left in it cannot just disappear, removing it would
                // erase that stock from the ledger.
                if (variant.Quantity > 0)
                    throw UserErrors.WithText(
                        new InvalidOperationException("Variant has stock and cannot be removed"),
                        "تعذر حذف الصنف لأنه تحول لجديد بدون رصيد");

                // Each later check runs only when the earlier ones found nothing, so a variant
                // with sales costs one query.
                var hasSales = await db.InvoiceItems.AnyAsync(i => i.ProductVariantId == variant.Id);
                var hasPurchases = !hasSales && await db.PurchaseOrderItems.AnyAsync(i => i.ProductVariantId == variant.Id);
                var hasHistory = hasSales || hasPurchases
                    || await db.StockMovements.AnyAsync(m => m.ProductVariantId == variant.Id);

                if (hasHistory)
                {
                    // Has sales, purchases or a movement history: keep the row so those references
                    // stay valid, just hide it.
                    variant.IsDeleted = true;
                    // A hidden row is also made inactive, so lookups that filter on IsActive skip
                    // it too.
                    variant.IsActive = false;
                }
                else
                {
                    // With no stock and no history, the row is removed from both the collection
                    // and the context and is deleted outright.
                    product.Variants.Remove(variant);
                    db.ProductVariants.Remove(variant);
                }
            }

            // This first save assigns ids to new rows, which the stock movements below need for
            // ProductVariantId.
            await db.SaveChangesAsync();

            // Each new row's opening quantity goes through a stock movement, so the ledger has no gap.
            foreach (var (variant, quantity) in newVariantQuantities)
            {
                // For a new row the balance before is 0, so an opening quantity of 5 records 0
                // before and 5 after; a revived row starts from the quantity it kept.
                var balanceBefore = variant.Quantity;
                variant.Quantity += quantity;

                db.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id,
                    ProductVariantId = variant.Id,
                    UserId = currentUserId,
                    Type = MovementType.Manual,
                    Quantity = quantity,
                    BalanceBefore = balanceBefore,
                    BalanceAfter = variant.Quantity,
                    Reason = "رصيد افتتاحي عند إضافة الصنف",
                    Reference = "",
                    Date = DateTime.UtcNow
                });
            }

            // Runs after the opening quantities are applied and on the full collection, so the
            // product's totals reflect this save's changes.
            StockHelper.RecalculateQuantity(product, product.Variants);

            // The product counts as having variants only while at least one row is left undeleted.
            product.HasVariants = product.Variants.Any(v => !v.IsDeleted);
            product.UpdatedAt = DateTime.UtcNow;
            // The second save writes the movements and product changes in the same transaction; if
            // anything throws before the commit, disposing the uncommitted transaction rolls back
            // both saves.
            await db.SaveChangesAsync();
            await transaction.CommitAsync();

            // The audit entry is written after the commit, so an error here reaches the caller
            // even though the variants are already saved.
            await _auditService.LogAsync(
                AuditActionType.VariantsUpdated,
                "Product", product.Id.ToString(),
                $"Updated variants for: {product.Name} — {product.Variants.Count(v => !v.IsDeleted)} variants");

            // The result is read again in a new context and includes inactive rows, so the caller
            // sees every row that was kept.
            return await GetByProductAsync(productId, includeInactive: true);
        }

        /// <summary>Label lines for one product's active variants, each with the quantity it was last received in.</summary>
        public async Task<List<VariantLabelLine>> GetLabelLinesAsync(int productId)
        {
            using var db = await _contextFactory.CreateDbContextAsync();

            var product = await db.Products.AsNoTracking().FirstOrDefaultAsync(p => p.Id == productId);
            // An unknown product gives an empty list, not an error.
            if (product == null) return new List<VariantLabelLine>();

            // Only active, undeleted variants get labels here.
            var variants = await db.ProductVariants.AsNoTracking()
                .Include(v => v.Size).Include(v => v.Size2).Include(v => v.Size3).Include(v => v.Color)
                .Where(v => v.ProductId == productId && !v.IsDeleted && v.IsActive)
                .ToListAsync();

            // IgnoreQueryFilters for the brand: the product still shows its brand when the brand
            // was deleted later; a missing brand shows a dash.
            var brandName = product.BrandId == null ? "—"
                : await db.Brands.IgnoreQueryFilters().Where(b => b.Id == product.BrandId).Select(b => b.Name).FirstOrDefaultAsync() ?? "—";

            // Quantity of each variant's most recent received purchase.
            var ids = variants.Select(v => v.Id).ToList();
            // Only lines from received orders count; an order without a received date is dated by
            // its order date.
            var lastReceived = await db.PurchaseOrderItems.AsNoTracking()
                .Where(i => i.ProductVariantId != null && ids.Contains(i.ProductVariantId!.Value)
                    && i.PurchaseOrder.Status == PurchaseOrderStatus.Received)
                .Select(i => new { VariantId = i.ProductVariantId!.Value, i.Quantity, Date = i.PurchaseOrder.ReceivedDate ?? i.PurchaseOrder.OrderDate })
                .ToListAsync();

            // Per variant, the newest line wins: lines received earlier with 10 and later with 4
            // give 4.
            var receivedQuantityByVariant = lastReceived
                .GroupBy(r => r.VariantId)
                .ToDictionary(g => g.Key, g => g.OrderByDescending(r => r.Date).First().Quantity);

            // Variants never received get 0 from GetValueOrDefault. The sort uses the three
            // sizes and the colour, with the same last-place rule for missing values as
            // GetByProductAsync.
            return variants
                .OrderBy(v => v.Size?.SortOrder ?? int.MaxValue).ThenBy(v => v.SizeId)
                .ThenBy(v => v.Size2?.SortOrder ?? int.MaxValue).ThenBy(v => v.Size2Id)
                .ThenBy(v => v.Size3?.SortOrder ?? int.MaxValue).ThenBy(v => v.Size3Id)
                .ThenBy(v => v.Color?.SortOrder ?? int.MaxValue).ThenBy(v => v.ColorId)
                .Select(v => MakeLine(product, v, receivedQuantityByVariant.GetValueOrDefault(v.Id), brandName))
                .ToList();
        }

        /// <summary>
        /// Label lines for the most recently received purchase order: one per variant line,
        /// each with the quantity received on that order.
        /// </summary>
        public async Task<List<VariantLabelLine>> GetLastReceivedOrderLinesAsync()
        {
            // Each call finds the order again, so labels follow whichever received order is newest
            // at that moment.
            using var db = await _contextFactory.CreateDbContextAsync();

            // An order qualifies only if it was received and has at least one variant line; ties
            // on the date go to the higher id.
            var lastOrder = await db.PurchaseOrders.AsNoTracking()
                .Where(o => o.Status == PurchaseOrderStatus.Received && o.Items.Any(i => i.ProductVariantId != null))
                .OrderByDescending(o => o.ReceivedDate ?? o.OrderDate)
                .ThenByDescending(o => o.Id)
                .FirstOrDefaultAsync();

            if (lastOrder == null)
                return new List<VariantLabelLine>();

            var orderLines = await db.PurchaseOrderItems.AsNoTracking()
                .Where(i => i.PurchaseOrderId == lastOrder.Id && i.ProductVariantId != null)
                .Select(i => new { VariantId = i.ProductVariantId!.Value, i.Quantity })
                .ToListAsync();

            // The same variant can appear on several lines, and each line becomes its own label.
            var variantIds = orderLines.Select(l => l.VariantId).ToList();

            // Deleted variants still get a label: the order received them.
            var variants = await db.ProductVariants.AsNoTracking().IgnoreQueryFilters()
                .Include(v => v.Size).Include(v => v.Size2).Include(v => v.Size3).Include(v => v.Color)
                .Include(v => v.Product)
                .Where(v => variantIds.Contains(v.Id))
                .ToListAsync();

            // All brand names are fetched in one query, ignoring filters, so a brand deleted after
            // the order still shows.
            var brandIds = variants.Where(v => v.Product?.BrandId != null).Select(v => v.Product.BrandId!.Value).Distinct().ToList();
            var brandNamesById = await db.Brands.IgnoreQueryFilters()
                .Where(b => brandIds.Contains(b.Id))
                .ToDictionaryAsync(b => b.Id, b => b.Name);

            // Lines whose variant or product could not be loaded are dropped; the rest are sorted
            // by product name, size text and colour.
            return orderLines
                .Select(line => (Line: line, Variant: variants.FirstOrDefault(v => v.Id == line.VariantId)))
                .Where(x => x.Variant?.Product != null)
                .Select(x => MakeLine(
                    x.Variant!.Product!,
                    x.Variant,
                    x.Line.Quantity,
                    x.Variant.Product!.BrandId == null ? "—" : brandNamesById.GetValueOrDefault(x.Variant.Product.BrandId.Value) ?? "—"))
                .OrderBy(l => l.ProductName).ThenBy(l => l.SizeText).ThenBy(l => l.ColorName)
                .ToList();
        }

        /// <summary>
        /// The brand name defaults to an empty string. The retail price always comes from
        /// VariantPricing, while the wholesale price is null unless wholesale is active on the
        /// product and VariantPricing returns a value above zero.
        /// </summary>
        private static VariantLabelLine MakeLine(Product product, ProductVariant variant, decimal lastReceived, string brandName = "")
        {
            return new VariantLabelLine
            {
                ProductId = product.Id,
                ProductName = product.Name,
                VariantId = variant.Id,
                Barcode = variant.Barcode,
                SizeText = variant.SizeName,
                ColorName = variant.ColorName,
                ColorHex = variant.ColorHex,
                BrandName = brandName,
                Stock = variant.Quantity,
                LastReceived = lastReceived,
                RetailPrice = VariantPricing.ListRetail(product, variant),
                // The wholesale price is only shown when wholesale is active and the price is set.
                WholesalePrice = product.IsWholesaleActive && VariantPricing.ListWholesale(product, variant) > 0 ? VariantPricing.ListWholesale(product, variant) : null,
            };
        }

    }
}
