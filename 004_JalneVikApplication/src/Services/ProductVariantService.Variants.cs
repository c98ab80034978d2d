using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

    public partial class ProductVariantService : IProductVariantService
    {
        /// <summary>
        /// Each method creates and disposes its own short-lived context from this factory.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;
        private readonly JalneVik.Application.Interfaces.INetworkChangeNotifier _changeNotifier;

        internal const int MaxBarcodeLength = 64;

        public ProductVariantService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService auditService,
            IAuthService authService,
            JalneVik.Application.Interfaces.INetworkChangeNotifier changeNotifier)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
            _changeNotifier = changeNotifier;
        }

        /// <summary>
        /// Loads every variant (active and inactive when
        /// <paramref name="includeInactive"/>) for the given product, with
        /// its size and colour navigation properties populated so the UI
        /// can display friendly names without another round-trip.
        /// </summary>
        public async Task<List<ProductVariant>> GetByProductAsync(int productId, bool includeInactive = false)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            var variants = await db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Where(v => v.ProductId == productId && !v.IsDeleted && (includeInactive || v.IsActive))
                .ToListAsync();

            // Sorting happens in memory after loading. Rows without a size or colour sort last
            // through int.MaxValue, and the id tie-breaks keep the order fixed between calls.
            return variants
                .OrderBy(v => v.Size != null ? v.Size.SortOrder : int.MaxValue).ThenBy(v => v.SizeId)
                .ThenBy(v => v.Size2 != null ? v.Size2.SortOrder : int.MaxValue).ThenBy(v => v.Size2Id)
                .ThenBy(v => v.Size3 != null ? v.Size3.SortOrder : int.MaxValue).ThenBy(v => v.Size3Id)
                .ThenBy(v => v.Color != null ? v.Color.SortOrder : int.MaxValue).ThenBy(v => v.ColorId)
                .ToList();
        }

        /// <summary>
        /// Exact barcode lookup over active, non-deleted variants. Returns
        /// <c>null</c> when the barcode isn't recognised.
        /// </summary>
        public async Task<ProductVariant?> GetByBarcodeAsync(string barcode)
        {
            // Null and whitespace-only input return null without opening a database context.
            var trimmed = (barcode ?? string.Empty).Trim();
            if (trimmed.Length == 0) return null;

            using var db = await _contextFactory.CreateDbContextAsync();
            return await db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Include(v => v.Product).ThenInclude(p => p.Promotions)
                .Where(v => !v.IsDeleted && v.IsActive)
                .FirstOrDefaultAsync(v => v.Barcode == trimmed);
        }

        /// <summary>
        /// Finds whichever sellable thing (a variant, an extra product
        /// barcode, or a unit code) already owns <paramref name="barcode"/>,
        /// or <c>null</c> if the code is free. <paramref name="exceptVariantId"/>
        /// is the variant being edited, so its own existing code isn't
        /// reported as a conflict.
        /// </summary>
        public async Task<BarcodeOwner?> FindBarcodeOwnerAsync(
            string barcode,
            int? exceptVariantId = null)
        {
            var trimmed = (barcode ?? string.Empty).Trim();
            if (trimmed.Length == 0) return null;

            using var db = await _contextFactory.CreateDbContextAsync();
            return await GetOwnerCoreAsync(db, trimmed, exceptVariantId);
        }

        private static async Task FindTakenBarcodeAsync(
            JalneVikDbContext db, string trimmed, int? exceptVariantId, HashSet<string> batchSeen)
        {
            // The length check runs before the batch add, so a code that is too long is never
            // recorded in batchSeen.
            if (trimmed.Length > MaxBarcodeLength)
                throw UserErrors.WithText(
                    new ArgumentException(
                        $"The barcode '{trimmed}' is longer than the {MaxBarcodeLength} " +
                        "characters allowed. Store a shorter code (something the " +
                        "scanner can actually print and read back); this one is too long " +
                        "to be useful."),
                    ErrorCatalog.BarcodeTooLong, trimmed, MaxBarcodeLength);

            // Two variants in the same batch must not share a barcode; the
            // comparison is case-insensitive.
            if (!batchSeen.Add(trimmed.ToUpperInvariant()))
            {
                throw UserErrors.WithText(
                    new ArgumentException(
                        $"The same barcode '{trimmed}' is already in use by another " +
                        "variant being added at the same time. Every barcode has to be " +
                        "different. Fix one of the two, then save again."),
                    ErrorCatalog.BarcodeDuplicateInBatch, trimmed);
            }

            // exceptVariantId stops the variant being edited from being reported as the owner of
            // its own code.
            var owner = await GetOwnerCoreAsync(db, trimmed, exceptVariantId);
            if (owner is not null)
            {
                throw UserErrors.WithText(
                    new ArgumentException(
                        $"The barcode '{trimmed}' is already in use by {owner.Describe()}. " +
                        "Every barcode has to be unique. Look the code up first if you want " +
                        "to find that existing item quickly, or give this one a different barcode."),
                    ErrorCatalog.BarcodeInUse, trimmed, owner.Describe());
            }
        }

        /// <summary>
        /// Generates a fresh 8-digit numeric barcode that isn't used by any
        /// product barcode, unit or variant yet, nor by
        /// <paramref name="taken"/> (codes already handed out in the current
        /// batch). Loops a bounded number of times, then gives up rather
        /// than looping forever. The new code is added to
        /// <paramref name="taken"/>.
        /// </summary>
        internal static async Task<string> GenerateUniqueVariantBarcodeAsync(
            JalneVikDbContext db, HashSet<string> taken)
        {
            var random = new Random();
            // Bounded at 200 tries. Each try that is not already in taken costs up to three
            // database queries.
            for (int attempt = 0; attempt < 200; attempt++)
            {
                // The upper bound of Random.Next is exclusive, so candidates run from 10000000 to
                // 99999998: always 8 digits with no leading zero.
                var candidate = random.Next(10_000_000, 99_999_999).ToString();
                // The batch set is checked first to avoid a round-trip. Candidates contain only
                // digits, so the upper-casing used in the batch set does not affect the match.
                if (taken.Contains(candidate)) continue;
                // The || operator short-circuits, so later tables are queried only while the code
                // has not yet been found.
                var inUse = await db.ProductBarcodes
                                .AnyAsync(b => b.Barcode == candidate)
                            || await db.ProductUnits
                                .AnyAsync(u => u.Barcode == candidate)
                            || await db.ProductVariants
                                .AnyAsync(v => v.Barcode == candidate);
                if (!inUse)
                {
                    // The code is reserved in taken right away so a later call in the same batch
                    // cannot issue it again before anything is saved.
                    taken.Add(candidate);
                    return candidate;
                }
            }
            throw new InvalidOperationException(
                "Unable to generate a unique barcode after 200 attempts. " +
                "Please enter the barcode manually.");
        }

        /// <summary>
        /// Finds the variant matching <paramref name="productId"/> +
        /// sizes + <paramref name="colorId"/>, reviving it when it is
        /// soft-deleted or inactive, or creates a brand-new one. Marks the
        /// product as having variants, saves, and returns the variant with
        /// its size and colour loaded.
        /// </summary>
        public async Task<ProductVariant> GetOrCreateAsync(
            int productId, int? sizeId, int? colorId,
            int? size2Id = null, int? size3Id = null)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            var product = await db.Products
                .FirstOrDefaultAsync(p => p.Id == productId)
                ?? throw new ArgumentException("Product not found.");

            // The barcode set starts empty because only one variant is handled in this call.
            var variant = await GetOrCreateCoreAsync(
                db, product, sizeId, size2Id, size3Id, colorId, new HashSet<string>());
            // Set even when an existing row was found or revived, since the product now has at
            // least one live variant.
            product.HasVariants = true;
            await db.SaveChangesAsync();

            // Reloaded without tracking so the caller gets the size and colour navigations;
            // variant.Id is valid because SaveChangesAsync has already run.
            return await db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .FirstAsync(v => v.Id == variant.Id);
        }

        /// <summary>
        /// Reconciles a batch of variants coming out of the inline grid
        /// editor with what's currently persisted for the product. The
        /// grid sends the entire desired set; this method:
        /// <list type="bullet">
        ///   <item>UPDATEs anything that already has an Id.</item>
        ///   <item>Revives a soft-deleted row with the same size/colour combo, or INSERTs a new one.</item>
        ///   <item>For any variant currently in the DB but missing from the incoming list: soft-deletes it when it has history (movements, invoice items, PO items), otherwise removes it.</item>
        /// </list>
        /// Toggles <see cref="Product.HasVariants"/> based on whether the
        /// final set has anything left, so the POS layer can immediately
        /// decide which picker to show.
        /// </summary>
        public async Task<List<ProductVariant>> SaveVariantsAsync(
            int productId, List<ProductVariant> variants)
        {
            // A null list is treated as an empty one, so every persisted variant becomes stale:
            // any with stock aborts the save, and otherwise all are removed or soft-deleted and
            // HasVariants ends up false.
            if (variants is null) variants = new();

            // Fail fast on obviously malformed input -- two variants with
            // the same (sizeKey, colorId) would silently merge into one row.
            var keys = variants
                .Select(v => (v.SizeKey, v.ColorId))
                .ToList();
            // Duplicates are rejected before any database work. Tuple equality treats two null
            // colours as equal, so two colourless rows with the same sizes count as a clash.
            if (keys.Distinct().Count() != keys.Count)
                throw new ArgumentException(
                    "Two variants cannot share the same size and colour combination. " +
                    "Each row in the variant grid must describe a unique SKU. " +
                    "Change one of the duplicate rows and try again.");

            if (variants.Any(v => v.QuantityWasNegative ||
                                  v.MinStockLevel < 0 ||
                                  v.RetailPrice < 0 ||
                                  v.WholesalePrice < 0 ||
                                  v.PurchasePrice < 0))
                throw new ArgumentException(
                    "A variant has a negative value somewhere it has nowhere meaningful to be " +
                    "negative: the quantity, the minimum stock level, its retail or wholesale price, " +
                    "or its purchase price. Each of these must be zero or greater. Fix that variant's " +
                    "value and try again.");

            using var db = await _contextFactory.CreateDbContextAsync();
            // One transaction covers both SaveChanges calls, so variants and their opening-stock
            // movements commit together. An exception before CommitAsync leaves nothing written
            // once the transaction is disposed.
            using var transaction = await db.Database.BeginTransactionAsync();

            // The revival search and the stale scan both read this loaded collection, including
            // rows flagged IsDeleted, instead of querying again.
            var product = await db.Products
                .Include(p => p.Variants)
                .FirstOrDefaultAsync(p => p.Id == productId)
                ?? throw new ArgumentException("Product not found.");

            var currentUserId = _authService.CurrentUser?.Id;

            // Tracks barcodes already assigned to one of the variants in
            // this same batch but not saved yet.
            var batchBarcodes = new HashSet<string>();

            // Ids of persisted variants that the incoming set still references.
            var keptIds = new HashSet<int>();

            // (variant, quantity) for every new or revived row that comes
            // with stock; recorded as stock movements after the first save.
            var stockToRecord = new List<(ProductVariant Variant, decimal Quantity)>();

            foreach (var incoming in variants)
            {
                // An Id that belongs to another product or to a soft-deleted row finds no match
                // here and is rejected just below.
                ProductVariant? existing = incoming.Id > 0
                    ? product.Variants.FirstOrDefault(v => v.Id == incoming.Id && !v.IsDeleted)
                    : null;
                if (incoming.Id > 0 && existing is null)
                    throw new ArgumentException(
                        $"Variant with id {incoming.Id} no longer exists for this product.");

                // A blank incoming barcode on an existing or revived row keeps the stored barcode.
                var incomingBarcode = (incoming.Barcode ?? string.Empty).Trim();

                if (existing is not null)
                {
                    // An existing row keeps its size and colour.
                    if (existing.SizeKey != incoming.SizeKey || existing.ColorId != incoming.ColorId)
                        throw new ArgumentException(
                            "The size or colour of an existing variant can't be changed. " +
                            "Add a new row for the new combination instead.");

                    if (incomingBarcode.Length > 0 && incomingBarcode != existing.Barcode)
                    {
                        await FindTakenBarcodeAsync(db, incomingBarcode, existing.Id, batchBarcodes);
                        existing.Barcode = incomingBarcode;
                    }
                    else
                    {
                        // The unchanged barcode is still registered in the batch set, so a new row
                        // later in the same batch cannot claim it.
                        batchBarcodes.Add(existing.Barcode.ToUpperInvariant());
                    }
                }
                else
                {
                    // Try to revive a soft-deleted row with the same size and
                    // colour, so a "remove then re-add" doesn't create a duplicate.
                    existing = product.Variants.FirstOrDefault(v =>
                        v.IsDeleted &&
                        v.SizeKey == incoming.SizeKey &&
                        v.ColorId == incoming.ColorId);

                    if (existing is not null)
                    {
                        // IsActive is not set here; it is taken from the incoming row further
                        // down, the same as for updated and new rows.
                        existing.IsDeleted = false;

                        if (incomingBarcode.Length > 0 && incomingBarcode != existing.Barcode)
                        {
                            await FindTakenBarcodeAsync(db, incomingBarcode, existing.Id, batchBarcodes);
                            existing.Barcode = incomingBarcode;
                        }
                        else
                        {
                            // The kept barcode is registered in the batch set, so a later row
                            // cannot claim it.
                            batchBarcodes.Add(existing.Barcode.ToUpperInvariant());
                        }
                    }
                    else
                    {
                        // Brand-new variant: use the given barcode when it is
                        // free, otherwise generate one.
                        var barcode = incomingBarcode;
                        if (barcode.Length > 0)
                        {
                            await FindTakenBarcodeAsync(db, barcode, null, batchBarcodes);
                        }
                        else
                        {
                            barcode = await GenerateUniqueVariantBarcodeAsync(db, batchBarcodes);
                        }
                        var newVariant = new ProductVariant
                        {
                            ProductId = productId,
                            SizeId = incoming.SizeId,
                            Size2Id = incoming.Size2Id,
                            Size3Id = incoming.Size3Id,
                            ColorId = incoming.ColorId,
                            Barcode = barcode,
                            CreatedAt = DateTime.UtcNow,
                        };
                        existing = newVariant;
                        db.ProductVariants.Add(newVariant);
                        // Adding through the DbSet can already place the new variant in
                        // product.Variants through relationship fix-up, so the Contains check
                        // keeps it from being listed twice.
                        if (!product.Variants.Contains(newVariant))
                            product.Variants.Add(newVariant);
                    }

                    // Opening stock is recorded only for new or revived rows; incoming.Quantity on
                    // an existing row is never copied, so stock on kept rows is not changed by
                    // this save.
                    if (incoming.Quantity > 0)
                        stockToRecord.Add((existing, incoming.Quantity));
                }

                // These fields are applied the same way whether the row was updated, revived or
                // newly created.
                existing.MinStockLevel = incoming.MinStockLevel;
                existing.RetailPrice = incoming.RetailPrice;
                existing.WholesalePrice = incoming.WholesalePrice;
                existing.PurchasePrice = incoming.PurchasePrice;
                existing.IsActive = incoming.IsActive;
                existing.UpdatedAt = DateTime.UtcNow;

                // New rows still have Id 0 here, so only persisted rows enter keptIds; the stale
                // scan below also skips Id 0, so rows added in this call are never treated as
                // removal candidates.
                if (existing.Id != 0) keptIds.Add(existing.Id);
            }

            // Anything currently in the database for this product that
            // the incoming set doesn't reference becomes a removal
            // candidate. A variant with history (invoice items, PO items,
            // movements) is only soft-deleted so the records still resolve.
            foreach (var stale in product.Variants
                         .Where(v => v.Id != 0 && !v.IsDeleted && !keptIds.Contains(v.Id))
                         .ToList())
            {
                // One stale row with stock aborts the whole save. Nothing has been committed at
                // this point, so the variants edited earlier in the loop are discarded as well.
                if (stale.Quantity > 0)
                    throw new InvalidOperationException(
                        "A size or colour that still has stock can't be removed from " +
                        "the list right now. First uncheck it and save, that adds it " +
                        "to the variant grid instead and removes the stock entry, so " +
                        "the stock history stays accurate in its place. Once that's " +
                        "done, you can check it again later with anything you like.");

                var hasHistory =
                    await db.InvoiceItems.AnyAsync(i => i.ProductVariantId == stale.Id) ||
                    await db.PurchaseOrderItems.AnyAsync(i => i.ProductVariantId == stale.Id) ||
                    await db.StockMovements.AnyAsync(m => m.ProductVariantId == stale.Id);

                if (hasHistory)
                {
                    // Keep row for back-references but flip it inactive.
                    stale.IsDeleted = true;
                    stale.IsActive = false;
                }
                else
                {
                    // No history -- safe to remove the row outright.
                    product.Variants.Remove(stale);
                    db.ProductVariants.Remove(stale);
                }
            }

            // This first save assigns ids to the new variants, which the movements below need for
            // ProductVariantId. It runs inside the transaction, so a later failure still undoes
            // it.
            await db.SaveChangesAsync();

            // Now that new variants have ids, book their opening stock as
            // movements.
            foreach (var (variant, quantity) in stockToRecord)
            {
                // A new row starts from 0, while a revived row starts from whatever quantity it
                // still holds. For example, a revived row holding 3 with 5 incoming gives
                // BalanceBefore 3 and BalanceAfter 8.
                var balanceBefore = variant.Quantity;
                variant.Quantity += quantity;
                db.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id,
                    ProductVariantId = variant.Id,
                    UserId = currentUserId,
                    Type = MovementType.Adjustment,
                    Quantity = quantity,
                    BalanceBefore = balanceBefore,
                    BalanceAfter = variant.Quantity,
                    Reason = "Inital Stock (Variant Setup)",
                    Reference = "Manual (Single Variant Product)",
                    Date = DateTime.UtcNow,
                });
            }

            // The sync runs after the opening stock is added, so product totals include the new
            // quantities.
            Validation.StockHelper.RecalculateQuantity(product, product.Variants);
            // Products.HasVariants mirrors "are there any non-deleted
            // variants left?" for fast filtering on POS screens.
            product.HasVariants = product.Variants.Any(v => !v.IsDeleted);
            product.UpdatedAt = DateTime.UtcNow;
            await db.SaveChangesAsync();
            await transaction.CommitAsync();

            // The audit entry is written after commit, so a failure here cannot roll back the
            // saved variants. The count includes inactive rows as well as active ones.
            await _auditService.LogAsync(
                AuditActionType.VariantsUpdated,
                "Product",
                product.Id.ToString(),
                $"Saved variants for '{product.Name}': {product.Variants.Count(v => !v.IsDeleted)} active",
                null, null, null);

            // Returns inactive variants too, so the grid shows the full set it just saved.
            return await GetByProductAsync(productId, true);
        }

        /// <summary>
        /// Finds the variant for <paramref name="product"/> + sizes +
        /// <paramref name="colorId"/> (including soft-deleted or inactive
        /// rows, which are revived), or adds a new tracked variant with a
        /// generated barcode. Does not save.
        /// </summary>
        internal static async Task<ProductVariant> GetOrCreateCoreAsync(
            JalneVikDbContext db,
            Product product, int? sizeId,
            int? size2Id, int? size3Id, int? colorId,
            HashSet<string> batchSeen)
        {
            // The size key is compared after loading, so only product and colour are filtered in
            // the database and the sizes are matched in memory.
            var sizeKey = VariantText.SizeKey(sizeId, size2Id, size3Id);
            var existing = (await db.ProductVariants
                    .Where(v => v.ProductId == product.Id && v.ColorId == colorId)
                    .ToListAsync())
                .FirstOrDefault(v => v.SizeKey == sizeKey);

            if (existing is not null)
            {
                // This path always reactivates a found row, unlike SaveVariantsAsync, which takes
                // IsActive from the caller.
                if (existing.IsDeleted || !existing.IsActive)
                {
                    existing.IsDeleted = false;   // revive
                    existing.IsActive = true;
                }
                return existing;
            }

            var variant = new ProductVariant
            {
                ProductId = product.Id,
                SizeId = sizeId,
                Size2Id = size2Id,
                Size3Id = size3Id,
                ColorId = colorId,
                Barcode = await GenerateUniqueVariantBarcodeAsync(db, batchSeen),
                CreatedAt = DateTime.UtcNow,
            };
            // Only tracked here; the Id stays 0 until the caller saves.
            db.ProductVariants.Add(variant);
            return variant;
        }

        private static VariantLabelLine ToLabelLine(
            Product product, ProductVariant v, decimal latestDate, string brand = "")
        {
            return new VariantLabelLine
            {
                ProductId = product.Id,
                ProductName = product.Name,
                VariantId = v.Id,
                Barcode = v.Barcode,
                SizeText = v.SizeName,
                ColorName = v.ColorName,
                ColorHex = v.ColorHex,
                BrandName = brand,
                Stock = v.Quantity,
                LastReceived = latestDate,
                RetailPrice = VariantPricing.ListRetail(product, v),
                WholesalePrice = product.IsWholesaleActive
                    ? VariantPricing.ListWholesale(product, v) is > 0m and var w ? w : null
                    : null,
            };
        }

        /// <summary>
        /// Converts the product's active, non-deleted variants into rows
        /// shaped for the label sheet, each carrying the quantity of its
        /// latest received purchase-order line. Items are sorted by size
        /// then colour.
        /// </summary>
        public async Task<List<VariantLabelLine>> GetLabelLinesAsync(int productId)
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            var product = await db.Products
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.Id == productId);
            // An unknown product returns an empty list rather than throwing.
            if (product is null) return new List<VariantLabelLine>();

            var variants = await db.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Where(v => v.ProductId == productId && !v.IsDeleted && v.IsActive)
                .ToListAsync();

            string brand;
            if (!product.BrandId.HasValue)
            {
                brand = string.Empty;
            }
            else
            {
                // IgnoreQueryFilters lets a brand hidden by a global filter still supply the
                // label's brand name.
                brand = await db.Brands
                    .IgnoreQueryFilters()
                    .Where(b => b.Id == product.BrandId)
                    .Select(b => b.Name)
                    .FirstOrDefaultAsync() ?? string.Empty;
            }

            var variantIds = variants.Select(v => v.Id).ToList();
            // Only lines on received orders count; when an order has no ReceivedDate its OrderDate
            // is used instead.
            var receipts = await db.PurchaseOrderItems
                .AsNoTracking()
                .Where(i => i.ProductVariantId != null &&
                            variantIds.Contains(i.ProductVariantId.Value) &&
                            i.PurchaseOrder.Status == PurchaseOrderStatus.Received)
                .Select(i => new
                {
                    VariantId = i.ProductVariantId!.Value,
                    i.Quantity,
                    Date = i.PurchaseOrder.ReceivedDate ?? i.PurchaseOrder.OrderDate,
                })
                .ToListAsync();

            // For each variant the quantity comes from its latest-dated line. For example, 10
            // received on day 1 and 4 on day 5 gives 4. Variants with no receipt get 0 through
            // GetValueOrDefault below.
            var lastReceived = receipts
                .GroupBy(r => r.VariantId)
                .ToDictionary(g => g.Key, g => g.OrderByDescending(r => r.Date).First().Quantity);

            return variants
                .OrderBy(v => v.Size != null ? v.Size.SortOrder : int.MaxValue).ThenBy(v => v.SizeId)
                .ThenBy(v => v.Size2 != null ? v.Size2.SortOrder : int.MaxValue).ThenBy(v => v.Size2Id)
                .ThenBy(v => v.Size3 != null ? v.Size3.SortOrder : int.MaxValue).ThenBy(v => v.Size3Id)
                .ThenBy(v => v.Color != null ? v.Color.SortOrder : int.MaxValue).ThenBy(v => v.ColorId)
                .Select(v => ToLabelLine(product, v, lastReceived.GetValueOrDefault(v.Id), brand))
                .ToList();
        }

        /// <summary>
        /// Label rows for every variant line of the most recently received
        /// purchase order, with the received quantity, sorted by product,
        /// size and colour. Returns an empty list when no received order
        /// has variant lines.
        /// </summary>
        public async Task<List<VariantLabelLine>> GetLastReceivedOrderLinesAsync()
        {
            using var db = await _contextFactory.CreateDbContextAsync();
            // The newest order by received date, falling back to order date; ties go to the higher
            // Id.
            var order = await db.PurchaseOrders
                .AsNoTracking()
                .Where(o => o.Status == PurchaseOrderStatus.Received &&
                            o.Items.Any(i => i.ProductVariantId != null))
                .OrderByDescending(o => o.ReceivedDate ?? o.OrderDate)
                .ThenByDescending(o => o.Id)
                .FirstOrDefaultAsync();
            if (order is null) return new List<VariantLabelLine>();

            var lines = await db.PurchaseOrderItems
                .AsNoTracking()
                .Where(i => i.PurchaseOrderId == order.Id && i.ProductVariantId != null)
                .Select(i => new { VariantId = i.ProductVariantId!.Value, i.Quantity })
                .ToListAsync();

            var variantIds = lines.Select(l => l.VariantId).ToList();
            // IgnoreQueryFilters and the lack of any IsDeleted or IsActive test mean variants on
            // the order get labels whatever their current state.
            var variants = await db.ProductVariants
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Include(v => v.Product)
                .Where(v => variantIds.Contains(v.Id))
                .ToListAsync();

            var brandIds = variants
                .Where(v => v.Product != null && v.Product.BrandId.HasValue)
                .Select(v => v.Product.BrandId!.Value)
                .Distinct()
                .ToList();
            var brands = await db.Brands
                .IgnoreQueryFilters()
                .Where(b => brandIds.Contains(b.Id))
                .ToDictionaryAsync(b => b.Id, b => b.Name);

            // One row per order line, so a variant on two lines of the order yields two rows;
            // lines whose variant or product is not found are dropped.
            return lines
                .Select(l => (Line: l, Variant: variants.FirstOrDefault(v => v.Id == l.VariantId)))
                .Where(x => x.Variant?.Product != null)
                .Select(x => ToLabelLine(
                    x.Variant!.Product,
                    x.Variant,
                    x.Line.Quantity,
                    x.Variant.Product.BrandId.HasValue
                        ? brands.GetValueOrDefault(x.Variant.Product.BrandId.Value) ?? string.Empty
                        : string.Empty))
                .OrderBy(l => l.ProductName)
                .ThenBy(l => l.SizeText)
                .ThenBy(l => l.ColorName)
                .ToList();
        }

}
