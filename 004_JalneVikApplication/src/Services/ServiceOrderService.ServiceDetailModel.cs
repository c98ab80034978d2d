/*
 * Implements service-order work on top of JalneVikDbContext. It creates and updates orders with
 * their asset values and lines, answers the list and detail screens, edits lines and materials,
 * and closes an order into an invoice with stock movements. Paths that change lines follow one
 * order. The line is saved first so it has an Id, ReserveMaterialsAsync then attaches materials
 * and stock movements to that Id, and RecalculateTotalsAsync rewrites line and order totals
 * afterwards. An order is closed either by FinishOrderAsync, which builds an invoice from
 * caller-supplied amounts, or by SaveChangesAsync with a closed status, which hands off to
 * FinishNoInvoice. The static behavior-type sets and usage tables at the end are shared by the
 * stock view, the reservation logic and the closing logic.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

/// <summary>
/// Each public method opens and disposes its own JalneVikDbContext. Only CreateFullAsync and
/// UpdateFullAsync wrap their writes in a transaction.
/// </summary>
public class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Creates a bare order in status 1, with no lines and no order number set here. Subtotal and
    /// Total both take the passed total. A later RecalculateTotalsAsync on this order replaces them
    /// with the sum of its lines, which is zero while it has none. The returned entity carries the
    /// database-generated Id once SaveChangesAsync completes.
    /// </summary>
    public async Task<ServiceOrder> CreateAsync(
        int customerId, ServiceCategory category, int? deviceTypeId, decimal total,
        int? userId, string? paymentMethod = null)
    {
        using var context = new JalneVikDbContext();

        var order = new ServiceOrder
        {
            CustomerId = customerId,
            Category = category,
            AssetTypeId = deviceTypeId,
            StatusId = 1,
            Subtotal = total,
            Total = total,
            UserId = userId,
            CreatedAt = DateTime.Now,
            PaymentMethod = paymentMethod
        };

        context.ServiceOrders.Add(order);
        await context.SaveChangesAsync();
        return order;
    }

    /// <summary>
    /// The order comes back untracked, with its customer and asset type loaded, or null when no
    /// order has that id.
    /// </summary>
    public async Task<ServiceOrder?> GetByIdAsync(int id)
    {
        using var context = new JalneVikDbContext();
        return await context.ServiceOrders.AsNoTracking()
            .Include(s => s.Customer)
            .Include(s => s.AssetType)
            .FirstOrDefaultAsync(s => s.Id == id);
    }

    public Task<ServiceAssetValuesDto?> GetCurrentAssetValuesAsync(int serviceOrderId) =>
        ServiceOrderValuesGuard.BuildCurrentAsync(serviceOrderId);

    /// <summary>
    /// Builds one composable IQueryable from the optional filters and runs it once, newest order
    /// number first. The result is then enriched in memory from three lookup dictionaries
    /// (statuses, customers, workers), so each row needs no further queries. A null filter, a blank
    /// search, or a zero or negative id leaves that filter off.
    /// </summary>
    public async Task<List<ServiceOrderListItemDto>> GetFilteredAsync(
        DateTime? from,
        DateTime? to,
        string? search,
        int? statusId,
        int? assetTypeId,
        int? workerId)
    {
        using var context = new JalneVikDbContext();
        var orders = context.ServiceOrders.AsNoTracking();

        // The bounds are inclusive and compare the full timestamp. A `to` value of midnight
        // therefore drops orders created later that same day.
        if (from != null)
            orders = orders.Where(x => x.CreatedAt >= from.Value);

        if (to != null)
            orders = orders.Where(x => x.CreatedAt <= to.Value);

        // A search string of only whitespace adds no text filter at all.
        if (!string.IsNullOrWhiteSpace(search))
        {
            var s = search.Trim();
            // A purely numeric search such as "42" also matches order number 42 exactly, in
            // addition to the LIKE matches below.
            var isNumber = long.TryParse(s, out var number);
            // Reemplazo los caracteres comodín habituales por '%' para permitir búsquedas como "A33-4 / Z1 / L-F" con "A33-4/Z1/L-F"
            var pattern = '%' + s.Replace(' ', '%').Replace('-', '%').Replace('/', '%') + '%';

            // A row matches on any of four things: the exact order number, the customer name, the
            // asset type name, or the Value or FreeText of any of its asset values. Example:
            // "A33-4 / Z1" becomes the pattern "%A33%4%%%Z1%". The Number column of asset values
            // is not searched.
            orders = orders.Where(x =>
                (isNumber && x.OrderNumber == number) ||
                context.Customers.Any(c => c.Id == x.CustomerId && c.Name != null && EF.Functions.Like(c.Name, pattern)) ||
                (x.AssetType != null && EF.Functions.Like(x.AssetType.Name, pattern)) ||
                x.AssetValues.Any(v =>
                    (v.Value != null && EF.Functions.Like(v.Value, pattern)) ||
                    (v.FreeText != null && EF.Functions.Like(v.FreeText, pattern))));
        }

        // The `is > 0` pattern treats null, zero and negative ids alike as "no status filter". The
        // same holds for the asset type and worker filters below.
        if (statusId is > 0) orders = orders.Where(x => x.StatusId == statusId);

        if (assetTypeId is > 0)
            orders = orders.Where(x => x.AssetTypeId == assetTypeId);

        if (workerId is > 0)
            orders = orders.Where(x => x.WorkerId == workerId);

        // LastChange is the latest history entry for the order, or null when it has none. Each
        // asset value becomes one text item, taken from Value, then FreeText, then Number.
        var query = await orders
            .OrderByDescending(x => x.OrderNumber)
            .Select(order => new
            {
                order.Id,
                order.OrderNumber,
                order.CustomerId,
                AssetTypeName = order.AssetType != null ? order.AssetType.Name : null,
                order.StatusId,
                order.WorkerId,
                order.Total,
                order.CreatedAt,
                order.IsRework,
                LastChange = context.ServiceOrderHistories
                    .Where(h => h.ServiceOrderId == order.Id)
                    .Max(h => (DateTime?)h.ChangedAt),
                Values = order.AssetValues.Select(v => v.Value ?? v.FreeText ?? v.Number.ToString()).ToList()
            })
            .ToListAsync();

        // Una sola consulta para todos los estados (no se repite por fila).
        var statuses = await context.ServiceOrderStatuses.AsNoTracking()
            .ToDictionaryAsync(x => x.Id, x => x);
        // Uses the first settings row. When the table is empty, FirstOrDefaultAsync yields the
        // type's default value.
        var threshold = await context.AppSettings.AsNoTracking()
            .Select(s => s.ReworkThresholdDays)
            .FirstOrDefaultAsync();
        // Waiting time is measured from the start of today, not from the current time. Example: a
        // last change yesterday at 18:00 is 0.25 days before midnight, which casts to 0 waiting
        // days.
        var today = DateTime.Now.Date;

        // Una sola consulta para todos los clientes de las órdenes listadas.
        var customerIds = query.Where(x => x.CustomerId != null).Select(x => x.CustomerId!.Value).Distinct().ToList();
        // The customer ids are distinct and non-null, and Contains becomes a single IN query. Rows
        // whose customer is missing from the result simply get no name or phone.
        var customers = await context.Customers.AsNoTracking()
            .Where(c => customerIds.Contains(c.Id))
            .ToDictionaryAsync(c => c.Id, c => new { c.Name, c.Phone });

        // Una sola consulta para todos los técnicos.
        var workers = await context.Workers.AsNoTracking().ToDictionaryAsync(x => x.Id, x => x.Name);

        // From here on, everything runs in memory over the materialized rows. The dictionaries
        // must be complete before this point.
        return query.Select(x =>
        {
            // An unknown status id leaves status null. The row then shows an empty name and grey,
            // counts as open, and keeps accumulating waiting days.
            statuses.TryGetValue(x.StatusId, out var status);
            // The customer stays null both when the order has no customer id and when that id was
            // not found in the batch lookup above.
            var customer = x.CustomerId is { } cid && customers.TryGetValue(cid, out var cu) ? cu : null;

            // For closed statuses, WaitingDays is 0 and IsOverdue is false. Otherwise both count
            // from LastChange, or from CreatedAt when there is no history. IsOverdue uses
            // fractional days. Example: threshold 7 and a change seven days ago at 10:00 give 6.58
            // days, so WaitingDays is 6 and the row is not overdue. Math.Max keeps future
            // timestamps from producing negative days.
            return new ServiceOrderListItemDto
            {
                Id = x.Id,
                OrderNumber = x.OrderNumber,
                CustomerName = customer?.Name,
                CustomerPhone = customer?.Phone,
                AssetTypeName = x.AssetTypeName,
                AssetSummary = string.Join(" | ", x.Values.Where(v => !string.IsNullOrWhiteSpace(v))),
                StatusId = x.StatusId,
                StatusName = status?.Name ?? string.Empty,
                StatusColor = status?.Color ?? "#999999",
                IsClosed = status?.IsClosed ?? false,
                WorkerName = x.WorkerId is { } wid && workers.TryGetValue(wid, out var wn) ? wn : null,
                Total = x.Total,
                CreatedAt = x.CreatedAt,
                WaitingDays = status?.IsClosed != true ? Math.Max(0, (int)(today - (x.LastChange ?? x.CreatedAt)).TotalDays) : 0,
                IsOverdue = status?.IsClosed != true && (today - (x.LastChange ?? x.CreatedAt)).TotalDays >= threshold,
                IsRework = x.IsRework
            };
        }).ToList();
    }

    /// <summary>
    /// Throws when the order does not exist. The order's WorkerId becomes the worker on the
    /// reserved materials. The total argument is stored, but the recalculation at the end replaces
    /// it with quantity × unit price whenever that product is positive.
    /// </summary>
    public async Task AddServiceLineAsync(int serviceOrderId, int? serviceItemId, string name,
        decimal quantity, decimal unitPrice, decimal total, List<int>? productIds)
    {
        using var context = new JalneVikDbContext();
        var order = await context.ServiceOrders.Include(s => s.Lines)
            .FirstOrDefaultAsync(s => s.Id == serviceOrderId)
            ?? throw new InvalidOperationException("Orden no encontrada.");
        var line = new ServiceOrderLine
        {
            ServiceOrderId = serviceOrderId,
            ServiceItemId = serviceItemId,
            Name = name,
            Quantity = quantity,
            UnitPrice = unitPrice,
            Total = total
        };
        // The line has to be saved on its own before the reservation step so that line.Id is
        // generated; every material and stock movement created there points at that Id.
        context.ServiceOrderLines.Add(line);
        await context.SaveChangesAsync();

        // No transaction is open here. If reservation throws, the line saved above remains in the
        // database.
        await ReserveMaterialsAsync(context, serviceOrderId, order.WorkerId, line, productIds);
        // Runs in a fresh context, so it sees only what the saves above have committed.
        await RecalculateTotalsAsync(serviceOrderId);
    }

    /// <summary>
    /// Returns quietly when the line does not exist. The totals are recalculated for the
    /// serviceOrderId passed in.
    /// </summary>
    public async Task RemoveServiceLineAsync(int serviceOrderId, int lineId)
    {
        using var context = new JalneVikDbContext();
        var line = await context.ServiceOrderLines.FirstOrDefaultAsync(l => l.Id == lineId);
        if (line is null) return;

        // The product-linked materials are only marked for removal at this point. They are deleted
        // together with the line in the single save that follows.
        context.ServiceOrderMaterials.Where(m => m.ServiceOrderLineId == lineId && m.ProductId != null)
            .ToList().ForEach(m => context.ServiceOrderMaterials.Remove(m));
        context.ServiceOrderLines.Remove(line);
        await context.SaveChangesAsync();

        await RecalculateTotalsAsync(serviceOrderId);
    }

    /// <summary>
    /// Guarda los cambios hechos en la pantalla de líneas: altas, modificaciones (recalculando su total) y bajas.
    /// - Las líneas igual que en el original se actualizan solo si cambió algo, sin retocar las que ya estaban.
    /// - Las que se quitan se borran junto con sus materiales (los stock se devuelven solos sin tocar nada a medida).
    /// - Las nuevas se crean con su mano de obra automática y, si traen productos propios, los materiales que falten.
    /// </summary>
    public async Task SaveChangesAsync(int serviceOrderId, int? workerId,
        IReadOnlyCollection<(int? Id, int? ServiceItemId, string Name, decimal Quantity, decimal Unit, decimal Total, string? Layout, string? Sidemark)> edited,
        IReadOnlyCollection<int> deletedIds,
        IReadOnlyCollection<(int? ServiceItemId, string Name, decimal Quantity, decimal Unit, decimal Total, IReadOnlyCollection<int> ProductIds, string? Layout, string? Sidemark)> added,
        int? serviceOrderStatusId = null,
        decimal? originalTotal = null)
    {
        using var context = new JalneVikDbContext();

        // Se cierra la orden (y se descuenta el stock de sus materiales) dentro de la misma
        // operación que guarda, para que no quede una orden cerrada sin sus cambios guardados.
        var order = serviceOrderStatusId is { } closeId
            ? await context.ServiceOrders.Include(o => o.Status).FirstOrDefaultAsync(o => o.Id == serviceOrderId)
                ?? throw new InvalidOperationException("Orden no encontrada.")
            : null;
        // Stays null unless a status to apply was given. It later decides whether the save ends by
        // closing the order.
        ServiceOrderStatus? closeStatus = null;
        // All three checks run before anything is modified. A missing status, a status that is not
        // closed, or an order that is already closed each throws with nothing written.
        if (serviceOrderStatusId is { } sid)
        {
            closeStatus = await context.ServiceOrderStatuses.FirstOrDefaultAsync(s => s.Id == sid)
                ?? throw new InvalidOperationException("El estado de cierre seleccionado no existe. Actualiza los datos.");
            if (!closeStatus.IsClosed)
                throw new InvalidOperationException("El estado indicado no es de tipo 'Cerrado'.");
            // The order is non-null here because it was loaded under the same serviceOrderStatusId
            // condition. The check stops an already closed order from going through
            // FinishNoInvoice a second time.
            if (order!.Status?.IsClosed == true)
                throw new InvalidOperationException("Esta orden ya estaba cerrada. No se ha cambiado nada para no descontar el stock dos veces.");
        }

        // Bloqueo optimista: si cambiaron datos del objeto mientras se editaban las líneas, no
        // se guarda — mezclar a ciegas dejaría una orden que no corresponde con lo que alguien
        // revisó. Se comprueba dentro de la misma operación que escribe, para no perder el
        // resultado de una consulta anterior.
        if (originalTotal is { } origin)
        {
            // The sum of the stored line totals, rounded to cents, is compared with the total the
            // caller saw when editing began. An order with no lines sums to 0.
            var currentTotal = await context.ServiceOrderLines.Where(l => l.ServiceOrderId == serviceOrderId).SumAsync(l => (decimal?)l.Total) ?? 0;
            // Rounding means that 120.004 and 120.00 both count as 120.00 and pass without further
            // checks.
            if (Math.Round(currentTotal, 2) != Math.Round(origin, 2))
            {
                var stillChanged = (await context.ServiceOrderLines.AsNoTracking().Where(l => l.ServiceOrderId == serviceOrderId).ToListAsync()).Any(l =>
                    edited.Any(e => e.Id == l.Id)
                    && Math.Round(l.Quantity, 2) != Math.Round(edited.First(e => e.Id == l.Id).Quantity, 2));
                if (stillChanged || deletedIds.Count > 0 || added.Count > 0)
                    throw new InvalidOperationException("El objeto se ha modificado mientras se editaban las líneas (técnico, precio, fechas o estado). No se ha guardado nada para no mezclar cambios que no corresponden; vuelve a Servicio y repite los cambios.");
            }
        }

        // Each edit overwrites all of the line's editable columns. Ids that no longer exist are
        // skipped. The Total set here is replaced by the later recalculation whenever quantity ×
        // unit price is positive.
        foreach (var e in edited)
        {
            var line = await context.ServiceOrderLines.FirstOrDefaultAsync(l => l.Id == e.Id);
            if (line is null) continue;
            line.Quantity = e.Quantity;
            line.UnitPrice = e.Unit;
            line.Total = e.Total;
            line.Name = e.Name;
            line.ServiceItemId = e.ServiceItemId;
            line.Layout = e.Layout;
            line.Sidemark = e.Sidemark;
        }

        // Missing ids are skipped silently. Each deletion is staged together with its line's stock
        // movements and only takes effect at the next save.
        foreach (var id in deletedIds)
        {
            var line = await context.ServiceOrderLines.FirstOrDefaultAsync(l => l.Id == id);
            if (line is null) continue;

            // Removing these movements takes their quantities out of any stock figure summed from
            // movements, as GetServiceStockAsync does.
            var movements = context.StockMovements.Where(sm => sm.ServiceOrderLineId == line.Id);
            context.StockMovements.RemoveRange(movements);
            context.ServiceOrderLines.Remove(line);
        }

        // Every new line gets its own save so its Id exists before reservation. The first such
        // save also commits the edits and deletions staged above.
        foreach (var a in added)
        {
            var line = new ServiceOrderLine
            {
                ServiceOrderId = serviceOrderId,
                ServiceItemId = a.ServiceItemId,
                Name = a.Name,
                Quantity = a.Quantity,
                UnitPrice = a.Unit,
                Total = a.Total,
                Layout = a.Layout,
                Sidemark = a.Sidemark
            };
            context.ServiceOrderLines.Add(line);
            await context.SaveChangesAsync();

            // Reservations here use the workerId argument, not the worker stored on the order.
            await ReserveMaterialsAsync(context, serviceOrderId, workerId, line, a.ProductIds);
        }
        // Flushes whatever is still pending when no lines were added.
        await context.SaveChangesAsync();
        // Totals are recomputed in a separate context, so only saved data counts. That context
        // writes the order's totals itself.
        await RecalculateTotalsAsync(serviceOrderId);

        // Closing happens only after the lines and totals are saved. FinishNoInvoice ends with the
        // save that persists the new status and LastChange, and EF writes only the modified
        // columns, so the recalculated totals stay intact.
        if (closeStatus is not null)
        {
            order!.StatusId = closeStatus.Id;
            order.Status = closeStatus;
            order.LastChange = DateTime.Now;
            await FinishNoInvoice(context, order.Id);
        }
        else
        {
            // Without a status to apply, this save persists anything still tracked, and nothing
            // else happens.
            await context.SaveChangesAsync();
        }
    }

    /// <summary>
    /// Throws when the line does not exist. The material is added, plus a stock movement only when
    /// a positive product id is given, and both are saved together before the order totals are
    /// recalculated.
    /// </summary>
    public async Task AddMaterialAsync(int lineId, int? productId, string name,
        decimal quantity, decimal unitPrice, decimal total)
    {
        using var context = new JalneVikDbContext();
        var line = await context.ServiceOrderLines.FirstOrDefaultAsync(l => l.Id == lineId)
            ?? throw new InvalidOperationException("La línea del servicio no existe.");
        // The result is 0 both when the order has no worker and when the order row is not found.
        var workerId = (await context.ServiceOrders.AsNoTracking()
            .Where(o => o.Id == line.ServiceOrderId)
            .Select(o => o.WorkerId)
            .FirstOrDefaultAsync()) ?? 0;

        // The caller supplies the unit price and total, which are stored as given.
        context.ServiceOrderMaterials.Add(new ServiceOrderMaterial
        {
            ServiceOrderLineId = lineId,
            ProductId = productId,
            WorkerId = workerId,
            Name = name,
            Quantity = quantity,
            UnitPrice = unitPrice,
            Total = total,
            CreatedAt = DateTime.Now
        });

        // A null, zero or negative productId records the material as free text, with no stock
        // effect.
        if (productId is > 0)
        {
            context.StockMovements.Add(new StockMovement
            {
                ProductId = productId.Value,
                Quantity = quantity,
                Type = StockMovementType.ServiceOrder,
                ServiceOrderLineId = lineId,
                CreatedAt = DateTime.Now
            });
        }

        await context.SaveChangesAsync();
        await RecalculateTotalsAsync(line.ServiceOrderId);
    }

    /// <summary>
    /// Throws when the order does not exist. When ClientCharge is set, the invoice is TAR and Paid,
    /// with no cash or pending amount. Otherwise it is CRE and Pending, with cash and pending equal
    /// to the total. Example: total 250 without ClientCharge gives cash 250, pending 250. The
    /// invoice is saved first so its Id can be stored on the order.
    /// </summary>
    public async Task FinishOrderAsync(FinishOrderRequest request)
    {
        using var context = new JalneVikDbContext();
        var order = await context.ServiceOrders.Include(s => s.Lines).Include(s => s.Status).FirstOrDefaultAsync(s => s.Id == request.ServiceOrderId)
            ?? throw new InvalidOperationException("La orden de servicio no existe.");

        // Every amount on the invoice comes from request.Total. The order's lines are not summed
        // here.
        var invoice = new Invoice
        {
            Date = DateTime.Now,
            CustomerId = order.CustomerId,
            UserId = order.UserId,
            ServiceOrderId = order.Id,
            PaymentType = request.ClientCharge ? PaymentType.TAR : PaymentType.CRE,
            CashAmount = request.ClientCharge ? 0 : request.Total,
            TotalAmount = request.Total,
            PendingAmount = request.ClientCharge ? 0 : request.Total,
            Status = request.ClientCharge ? InvoiceStatus.Paid : InvoiceStatus.Pending,
            RequestedReview = request.RequestedReview
        };
        if (request.ProductLines.Count > 0)
        {
            // Una línea ya movió stock cuando se incorporó a la orden (para poder ver el stock real
            // y desde el minuto uno en lugar de al cerrar). Tile y Flooring se siguen moviendo aquí,
            // porque su stock se agota al cerrar y no antes.
            var exists = await context.Products
                .Where(p => request.ProductLines.Select(l => (int?)l.ProductId).Contains(p.Id))
                .Select(p => p.Id)
                .ToListAsync();

            // Duplicate product ids count once, so repeating a valid product passes. Any id that
            // is not found rejects the close before the invoice is saved.
            if (exists.Count != request.ProductLines.Select(l => l.ProductId).Distinct().Count())
                throw new InvalidOperationException("Una de las líneas contiene un producto inexistente.");

            // Only lines whose category is exactly "Tile" or "Flooring" get a movement. The
            // array's Contains is case-sensitive.
            foreach (var line in request.ProductLines.Where(l =>
                new[] { "Tile", "Flooring" }.Contains(l.Category)))
            {
                context.StockMovements.Add(new StockMovement
                {
                    ProductId = line.ProductId,
                    Quantity = line.Quantity,
                    Type = StockMovementType.ServiceOrder,
                    ServiceOrderLineId = line.Id,
                    CreatedAt = DateTime.Now
                });
            }
        }

        // Saving here gives the invoice its Id. It also commits any stock movements queued above.
        context.Invoices.Add(invoice);
        await context.SaveChangesAsync();

        // Request.Total replaces the order total. NewStatusId is applied as given, with no check
        // that it exists or is closed.
        order.InvoiceId = invoice.Id;
        order.Total = request.Total;
        // This reads the status from before the change on the next line. A rework is an order that
        // was already in a closed status when it was finished again. Swapping the two lines would
        // test the new status instead.
        order.IsRework = order.Status?.IsClosed == true;
        order.StatusId = request.NewStatusId;
        order.LastChange = DateTime.Now;
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// The returned statuses are ordered by id. They were loaded with tracking, but their context
    /// is disposed on return.
    /// </summary>
    public async Task<List<ServiceOrderStatus>> GetStatusesAsync()
    {
        using var context = new JalneVikDbContext();
        return await context.ServiceOrderStatuses.OrderBy(x => x.Id).ToListAsync();
    }

    /// <summary>
    /// Returns null when the order does not exist. Otherwise it assembles everything the detail
    /// screen needs, order data plus reference lists, from one context. The DTO's Total is computed
    /// from the loaded lines, not taken from the stored order total.
    /// </summary>
    public async Task<ServiceDetailDto?> GetDetailByIdAsync(int id)
    {
        using var context = new JalneVikDbContext();

        // With several collection includes, AsSplitQuery issues one query per collection instead
        // of a single joined query that would multiply rows. Lines come back ordered by Id.
        var order = await context.ServiceOrders.AsNoTracking()
            .Include(o => o.Customer)
            .ThenInclude(c => c!.Addresses)
            .Include(o => o.AssetType)
            .Include(o => o.Status)
            .Include(o => o.AssetValues)
            .Include(o => o.Lines.OrderBy(l => l.Id))
            .Include(o => o.Invoice)
            .ThenInclude(i => i!.Customer)
            .Include(o => o.Invoice)
            .ThenInclude(i => i!.StockMovements)
            .ThenInclude(sm => sm.Product)
            .AsSplitQuery()
            .FirstOrDefaultAsync(o => o.Id == id);

        if (order == null) return null;

        // Every status is included so the screen can offer status changes. They are ordered by id.
        var statuses = await context.ServiceOrderStatuses.AsNoTracking().OrderBy(s => s.Id).ToListAsync();
        var settings = await context.AppSettings.AsNoTracking().FirstOrDefaultAsync();
        // When no settings row exists, the tax percent falls back to the Calculations default.
        var defaultTaxPercent = settings?.DefaultTaxPercent ?? Calculations.DefaultTaxPercent;

        // Largo estándar de cada categoría de comportamiento (MobileAsset, WireFence, PonyFence),
        // que define qué valor es el que se autocompleta. Se calcula aquí porque este DTO se
        // alimenta de decenas de puntos de la app y hace falta en todos ellos.
        var standardLength = await context.Products.AsNoTracking()
            .Where(p => p.Type == ProductType.Service && p.ProductCategoryId != null && p.DefaultLength != null)
            .OrderByDescending(p => p.IsBaseService)
            .ThenBy(p => p.Id)
            .GroupBy(p => p.ProductCategory!.BehaviorType)
            .Select(g => new { g.Key, p = g.Select(x => x.DefaultLength).First() })
            .ToDictionaryAsync(g => g.Key, g => g.p);

        var invoice = order.Invoice;
        var list = order.Lines.ToList();
        // The total is the MediaConIva figure for the lines, rounded to cents.
        var media = Calculations.CalculateMedia(list);
        var total = Math.Round(media.MediaConIva, 2);

        InvoiceResponse? invoiceResponse = null;
        if (invoice != null)
        {
            // Sums the absolute value of every negative movement on the invoice. Example:
            // movements +3, +2 and −1 give 1.
            decimal totalReturned = invoice.StockMovements.Where(sm => sm.Quantity < 0).Sum(sm => Math.Abs(sm.Quantity));
            // Only positive movements become product lines. Each line is priced at the product's
            // current Price, or 0 if the product is missing. Every line carries the same
            // invoice-wide returned total.
            invoiceResponse = new InvoiceResponse(
                invoice.Id,
                invoice.TotalAmount,
                invoice.CreatedAt,
                invoice.Customer?.Name ?? "Sin cliente",
                invoice.PaymentType.ToString(),
                invoice.TotalAmount,
                invoice.StockMovements.Where(sm => sm.Quantity > 0).Select(sm => new InvoiceProductLineResponse(
                    sm.Id, sm.ProductId, sm.Product?.Name ?? "", sm.Product?.Code, sm.Quantity,
                    sm.Product?.Price ?? 0, sm.Quantity * (sm.Product?.Price ?? 0),
                    Math.Max(0, totalReturned),
                    sm.CreatedAt
                )).ToList()
            );
        }

        // The awaited queries inside this initializer run one after another, which a single
        // DbContext requires. Missing customers show as "Sin cliente". Blank addresses are
        // dropped, with the main address first. Asset values are ordered by field name.
        // CategoryProductDefaults uses ToDictionary, so two categories sharing a BehaviorType
        // would throw.
        return new ServiceDetailDto
        {
            Id = order.Id,
            OrderNumber = order.OrderNumber,
            CustomerId = order.CustomerId,
            CustomerTaxId = order.Customer?.TaxId,
            CustomerEmail = order.Customer?.Email,
            CustomerPhone = order.Customer?.Phone,
            CustomerWhatsApp = order.Customer?.WhatsApp,
            CustomerAddress = order.Customer?.Address,
            CustomerType = order.Customer?.CustomerType,
            CustomerRecommendationSource = order.Customer?.RecommendationSource,
            CustomerAddresses = order.Customer?.Addresses
                .Where(a => !string.IsNullOrWhiteSpace(a.Address))
                .OrderByDescending(a => a.IsMain)
                .Select(a => new CustomerAddressInfoDto(a.Id, a.Address!, a.IsMain))
                .ToList() ?? [],
            Name = order.Customer?.Name ?? "Sin cliente",
            StatusId = order.StatusId,
            StatusName = order.Status?.Name ?? "",
            StatusColor = order.Status?.Color ?? "Gainsboro",
            IsClosed = order.Status?.IsClosed ?? false,
            StockIsCommitted = order.Status?.StockIsCommitted ?? false,
            WorkerId = order.WorkerId,
            AssetTypeName = order.AssetType?.Name,
            Note = order.Note,
            Total = total,
            CreatedAt = order.CreatedAt,
            AssetValues = order.AssetValues
                .OrderBy(v => v.FieldName)
                .Select(v => new ServiceAssetValueDto(v.FieldName, v.Number, v.FreeText, v.Value))
                .ToList(),
            Lines = order.Lines.Select(l => l.ToDto()).ToList(),
            InvoiceId = order.InvoiceId,
            Invoice = invoiceResponse,
            Statuses = statuses.Select(s => new ServiceStatusInfoDto(s.Id, s.Name, s.Color, s.IsClosed, s.StockIsCommitted)).ToList(),
            CategoryBehaviors = await context.ProductCategories.AsNoTracking()
                .Where(c => c.IsActive)
                .OrderBy(c => c.Name)
                .Select(c => new ProductCategoryInfoDto(c.BehaviorType, c.Name))
                .ToListAsync(),
            Taxes = await context.TaxTypes.AsNoTracking()
                .Where(x => x.IsActive).OrderBy(x => x.Id)
                .Select(x => new TaxTypeDto
                {
                    Id = x.Id, Code = x.Code, Name = x.Name, Percentage = x.Percentage,
                    OperationTypeBuyotSii = x.OperationTypeBuyotSii, Category = x.Category.ToString(),
                    DerivesToInvoice = x.DerivesToInvoice,
                    AppliesOnSale = x.AppliesOnSale, AppliesOnPurchase = x.AppliesOnPurchase
                }).ToListAsync(),
            Workers = await context.Workers.AsNoTracking()
                .OrderBy(w => w.Name).Select(w => new WorkerDto(w.Id, w.Name, 0, 0, 0, 0,
                 w.Email, w.Active ? "Activo" : "Inactivo", CustomerId: w.CustomerId)).ToListAsync(),
            Tile = await TileIndexSummaryBuilder.BuildByServiceAsync(context, id),
            Layouts = await context.Layouts.AsNoTracking().OrderBy(l => l.Name)
                .Select(l => new LayoutOptionDto { Id = l.Id, Name = l.Name }).ToListAsync(),
            DefaultTaxId = settings?.DefaultTaxTypeId,
            DefaultTaxPercent = defaultTaxPercent,
            IsRework = order.IsRework,
            CategoryProductDefaults = (await context.ProductCategories.AsNoTracking()
                .Select(c => new
                {
                    c.BehaviorType,
                    c.PriceStrategy
                })
                .ToListAsync())
                .ToDictionary(c => c.BehaviorType, c => new CategoryProductDefaultDto(c.PriceStrategy,
                    standardLength.TryGetValue(c.BehaviorType, out var len) ? len : null))
        };
    }

    /// <summary>
    /// Reports availability for the non-service, active products linked through ProductLayouts to
    /// this order's lines. Available is the sum of each product's stock movement quantities plus
    /// what this order already holds of it.
    /// </summary>
    public async Task<List<ServiceStockDto>> GetServiceStockAsync(int serviceOrderId)
    {
        using var context = new JalneVikDbContext();
        // Product ids come from layouts on lines of this order. Duplicates are harmless because
        // they are only used in a Contains filter.
        var productIds = await context.ProductLayouts.AsNoTracking()
            .Where(l => context.ServiceOrderLines.Any(sl => sl.Id == l.ServiceOrderLineId && sl.ServiceOrderId == serviceOrderId))
            .Select(l => l.ProductId)
            .ToListAsync();
        // Returns an empty list without running the stock queries when no layouts are linked.
        if (productIds.Count == 0)
            return [];

        // Lo que el servicio ya ha pedido de cada producto, se le suma al stock para
        // mostrar (y comprobar) el disponible real tal como lo verá el técnico.
        var reservedByProduct = await context.ServiceOrderMaterials.AsNoTracking()
            .Where(m => m.ProductId != null
                && m.ServiceOrderLine!.ServiceOrderId == serviceOrderId
                && ((m.ServiceOrderLine!.ServiceItem!.ProductCategory!.BehaviorType == ProductCategoryBehaviorType.MobileAsset)
                    ? s_mobileReservedCategories.Contains(m.ServiceOrderLine!.ServiceItem!.ProductCategory!.BehaviorType)
                    : m.ServiceOrderLine!.ServiceItem!.ProductCategory!.BehaviorType == ProductCategoryBehaviorType.WireFence || m.ServiceOrderLine!.ServiceItem!.ProductCategory!.BehaviorType == ProductCategoryBehaviorType.PonyFence))
            .GroupBy(m => m.ProductId!.Value)
            .Select(g => new { g.Key, Used = g.Sum(m => m.Quantity) })
            .ToDictionaryAsync(x => x.Key, x => x.Used);

        // Example: movements summing to 10 plus 4 held by this order's materials give 14
        // available. A negative held sum is treated as 0.
        return await context.Products.AsNoTracking()
            .Where(p => productIds.Contains(p.Id) && p.IsActive && p.Type != ProductType.Service)
            .OrderBy(p => p.Name)
            .Select(p => new
            {
                p.Id,
                p.Name,
                p.TrackStock,
                Quantity = context.StockMovements.Where(m => m.ProductId == p.Id).Sum(m => (decimal?)m.Quantity) ?? 0
            })
            .ToListAsync()
            .ContinueWith(t => t.Result.Select(x => new ServiceStockDto
            {
                ProductId = x.Id,
                Name = x.Name,
                TrackStock = x.TrackStock,
                Available = x.Quantity + Math.Max(0, reservedByProduct.GetValueOrDefault(x.Id))
            }).ToList());
    }

    /// <summary>
    /// Everything runs inside one transaction. Any failure, including the validation throws, rolls
    /// back the number increment, the order and its children, and is rethrown wrapped in
    /// InvalidOperationException.
    /// </summary>
    public async Task<ServiceOrder> CreateFullAsync(CreateServiceRequest request)
    {
        using var context = new JalneVikDbContext();

        // The transaction covers every SaveChangesAsync below, including the one inside
        // RecalculateTotalsAsyncCore, because they all share this context.
        await using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            // When there is no settings row yet, one is created, so the order number counts from
            // the new row's LastBudgetNumber.
            var settings = await context.AppSettings.FirstOrDefaultAsync();
            if (settings == null)
            {
                settings = new AppSettings();
                context.AppSettings.Add(settings);
            }
            var workNum = settings.LastBudgetNumber;
            // The next number is the last stored number plus one. Example: 41 gives order 42. The
            // new value is written back to the settings.
            workNum++;
            settings.LastBudgetNumber = workNum;

            // Checks the customer before anything else is written, so a wrong id fails without
            // creating the order.
            var customerExists = await context.Customers.AsNoTracking()
                .AnyAsync(customer => customer.Id == request.CustomerId);
            if (!customerExists)
                throw new InvalidOperationException("El cliente seleccionado no existe.");

            // With no device type, the category checks are skipped and the asset-field lookups
            // below compare against a null category.
            if (request.DeviceTypeId is int deviceTypeId)
            {
                var deviceCategory = await context.ProductCategories.AsNoTracking()
                    .Where(category => category.Id == deviceTypeId)
                    .Select(category => new { category.Name, category.BehaviorType })
                    .FirstOrDefaultAsync();

                if (deviceCategory == null)
                    throw new InvalidOperationException("La categoría de activo seleccionada no existe.");

                // The duplicate check runs only for MobileAsset categories. A detected duplicate
                // throws, which rolls the transaction back.
                if (deviceCategory.BehaviorType == ProductCategoryBehaviorType.MobileAsset)
                {
                    var duplicatedMobileAssets = await IsMobileAssetAlreadySelected(context, deviceCategory.Name, request);
                    if (duplicatedMobileAssets)
                        throw new InvalidOperationException("No se pueden repetir Móvil, Remolque o Semirremolque. Si se necesitan varios, crea varias órdenes de servicio.");
                }
            }

            // Totals start at zero and are filled in by the recalculation after the lines are
            // added.
            var order = new ServiceOrder
            {
                OrderNumber = workNum,
                CustomerId = request.CustomerId,
                WorkerId = request.WorkerId,
                Category = request.Category ?? ServiceCategory.Workshop,
                AssetTypeId = request.DeviceTypeId,
                StatusId = 1,
                Subtotal = 0,
                Total = 0,
                UserId = request.UserId,
                CreatedAt = DateTime.Now,
                LastChange = DateTime.Now,
                PaymentMethod = request.PaymentMethod
            };
            // Saved here so order.Id exists for the asset values and lines that reference it.
            context.ServiceOrders.Add(order);
            await context.SaveChangesAsync();

            foreach (var a in request.AssetValues)
            {
                // A value whose FieldId is given must name a field of the chosen category. Without
                // a FieldId, the value is matched by name within that category. Values that match
                // no field are dropped silently.
                var targetField = a.FieldId is int fieldId
                    ? await context.AssetFields
                        .Where(f => f.Id == fieldId && f.CategoryId == request.DeviceTypeId)
                        .Select(f => new { f.Id, f.Name, f.FieldType })
                        .FirstOrDefaultAsync()
                    : await context.AssetFields
                        .Where(f => f.CategoryId == request.DeviceTypeId && f.Name == a.Name)
                        .Select(f => new { f.Id, f.Name, f.FieldType })
                        .FirstOrDefaultAsync();

                if (targetField == null)
                    continue;

                // Only the column that fits the field type is filled: Number for Number fields,
                // FreeText for Text fields, Value for TileIndex fields. Any other field type
                // stores all three as null.
                context.ServiceOrderAssetValues.Add(new ServiceOrderAssetValue
                {
                    ServiceOrderId = order.Id,
                    AssetFieldId = targetField.Id,
                    FieldName = targetField.Name,
                    Number = targetField.FieldType == AssetFieldType.Number ? (int?)a.Number : null,
                    FreeText = targetField.FieldType == AssetFieldType.Text ? a.FreeText : null,
                    Value = targetField.FieldType == AssetFieldType.TileIndex ? a.Value : null
                });
            }

            // Margin and discount are both percentages.
            decimal defaultMargin = settings.DefaultMargin;

            foreach (var line in request.Lines)
            {
                // Example: quantity 2 at 50 is 100. A 20% margin makes it 120, and a 10% discount
                // makes it 108. A null discount counts as 0.
                var lineTotal = line.Quantity * line.UnitPrice;
                lineTotal = lineTotal * (1 + defaultMargin / 100);
                decimal discount = line.DiscountPercentage ?? 0;
                lineTotal = lineTotal * (1 - discount / 100);

                context.ServiceOrderLines.Add(new ServiceOrderLine
                {
                    ServiceOrderId = order.Id,
                    ServiceItemId = line.ServiceItemId,
                    Name = line.Name,
                    Quantity = line.Quantity,
                    UnitPrice = line.UnitPrice,
                    Total = lineTotal,
                    Layout = line.Layout,
                    Sidemark = line.Sidemark
                });
            }

            await context.SaveChangesAsync();

            // Runs on this context and inside the transaction, not through the public
            // RecalculateTotalsAsync, which opens its own context.
            await RecalculateTotalsAsyncCore(context, order.Id);

            await transaction.CommitAsync();
            return order;
        }
        catch (Exception ex)
        {
            // The rollback undoes every save made in this method. The original exception is kept
            // as InnerException.
            await transaction.RollbackAsync();
            throw new InvalidOperationException($"Error creando orden de servicio: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// Returns false unless the category name equals "Motorcyle", compared case-insensitively, and
    /// the request has a non-blank "Model" value. When both hold, it returns true if any existing
    /// order in a MobileAsset category has a "Model" or "Brand / Model" asset value equal to that
    /// model.
    /// </summary>
    private static async Task<bool> IsMobileAssetAlreadySelected(
        JalneVikDbContext context,
        string deviceTypeName,
        CreateServiceRequest request)
    {
        // The first request value named "Model" supplies the model, taken from its Value column.
        var model = request.AssetValues.Where(v => v.Name == "Model").Select(v => v.Value).FirstOrDefault();
        if (!deviceTypeName.Equals("Motorcyle", StringComparison.OrdinalIgnoreCase)
            || string.IsNullOrWhiteSpace(model))
        {
            return false;
        }

        return await (
            from order in context.ServiceOrders.AsNoTracking()
            join category in context.ProductCategories.AsNoTracking()
                on order.AssetTypeId equals category.Id
            where category.BehaviorType == ProductCategoryBehaviorType.MobileAsset
            from modelValue in order.AssetValues.Where(v => v.FieldName == "Model" || v.FieldName == "Brand / Model")
            where modelValue.Value == model
            select order.Id)
            .AnyAsync();
    }

    /// <summary>
    /// Rewrites the order in one transaction. The header fields are overwritten, all asset values
    /// and lines are replaced, and totals are recalculated. Any failure rolls back and rethrows
    /// wrapped. A request without an Id throws before any context is opened.
    /// </summary>
    public async Task UpdateFullAsync(CreateServiceRequest request)
    {
        if (request.Id == null)
            throw new InvalidOperationException("El ID de la orden es requerido para actualizar.");

        using var context = new JalneVikDbContext();

        await using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            var existing = await context.ServiceOrders
                .Include(o => o.Status)
                .FirstOrDefaultAsync(o => o.Id == request.Id)
                ?? throw new InvalidOperationException("La orden de servicio no existe.");

            // Null fields in the request overwrite the stored values. A null Category becomes
            // Workshop, as it does on creation.
            existing.CustomerId = request.CustomerId;
            existing.AssetTypeId = request.DeviceTypeId;
            existing.WorkerId = request.WorkerId;
            existing.Category = request.Category ?? ServiceCategory.Workshop;
            existing.LastChange = DateTime.Now;
            existing.PaymentMethod = request.PaymentMethod;

            // Si el usuario cambió el estado (p.ej. lo arregló un técnico de nuevo tras haberla
            // devuelto a "Pendiente"), también se actualiza aquí para que quede coherente con la
            // fecha de última modificación que acabamos de poner. Y si el estado nuevo no es
            // cerrado, se desmarca que fuera una reclamación, porque el marcador solo tiene
            // sentido mientras la orden está cerrada.
            if (request.StatusId is int statusId && statusId != existing.StatusId)
            {
                // An unknown status id is ignored and the status stays as it was. Reopening into a
                // status that is not closed clears IsRework.
                var newStatus = await context.ServiceOrderStatuses.FirstOrDefaultAsync(s => s.Id == statusId);
                if (newStatus != null)
                {
                    existing.StatusId = newStatus.Id;
                    existing.Status = newStatus;
                    if (!newStatus.IsClosed)
                        existing.IsRework = false;
                }
            }

            // Old values are removed and new ones added through the same tracked context, and both
            // take effect at the single save below.
            var oldValues = await context.ServiceOrderAssetValues
                .Where(v => v.ServiceOrderId == existing.Id)
                .ToListAsync();
            context.ServiceOrderAssetValues.RemoveRange(oldValues);

            foreach (var item in request.AssetValues)
            {
                var targetField = item.FieldId is int fieldId
                    ? await context.AssetFields
                        .Where(f => f.Id == fieldId && f.CategoryId == request.DeviceTypeId)
                        .Select(f => new { f.Id, f.Name, f.FieldType })
                        .FirstOrDefaultAsync()
                    : await context.AssetFields
                        .Where(f => f.CategoryId == request.DeviceTypeId && f.Name == item.Name)
                        .Select(f => new { f.Id, f.Name, f.FieldType })
                        .FirstOrDefaultAsync();

                if (targetField == null)
                    continue;

                context.ServiceOrderAssetValues.Add(new ServiceOrderAssetValue
                {
                    ServiceOrderId = existing.Id,
                    AssetFieldId = targetField.Id,
                    FieldName = targetField.Name,
                    Number = targetField.FieldType == AssetFieldType.Number ? (int?)item.Number : null,
                    FreeText = targetField.FieldType == AssetFieldType.Text ? item.FreeText : null,
                    Value = targetField.FieldType == AssetFieldType.TileIndex ? item.Value : null
                });
            }

            // Lines are loaded with their materials so that product-linked materials can be
            // removed together with them.
            var oldLines = await context.ServiceOrderLines
                .Include(l => l.Materials)
                .Where(l => l.ServiceOrderId == existing.Id)
                .ToListAsync();
            // Only materials with a positive ProductId are removed explicitly.
            var oldMaterials = oldLines.SelectMany(l => l.Materials.Where(m => m.ProductId is > 0)).ToList();

            context.ServiceOrderMaterials.RemoveRange(oldMaterials);
            context.ServiceOrderLines.RemoveRange(oldLines);

            foreach (var line in request.Lines)
            {
                // Unlike creation, no margin is applied here, only the discount. Example: 2 × 50
                // with 10% discount gives 90.
                var lineTotal = line.Quantity * line.UnitPrice;
                decimal discount = line.DiscountPercentage ?? 0;
                lineTotal = lineTotal * (1 - discount / 100);

                context.ServiceOrderLines.Add(new ServiceOrderLine
                {
                    ServiceOrderId = existing.Id,
                    ServiceItemId = line.ServiceItemId,
                    Name = line.Name,
                    Quantity = line.Quantity,
                    UnitPrice = line.UnitPrice,
                    Total = lineTotal,
                    Layout = line.Layout,
                    Sidemark = line.Sidemark
                });
            }

            // One save applies the header changes, the asset value swap and the line swap
            // together. The recalculation then runs on the same context and inside the
            // transaction.
            await context.SaveChangesAsync();
            await RecalculateTotalsAsyncCore(context, existing.Id);
            await transaction.CommitAsync();
        }
        catch (Exception ex)
        {
            await transaction.RollbackAsync();
            throw new InvalidOperationException($"Error actualizando orden de servicio: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// A null workerId clears the assignment. Throws when the order does not exist. Materials
    /// already created keep the worker id they were stored with.
    /// </summary>
    public async Task SetWorkerAsync(int serviceOrderId, int? workerId)
    {
        using var context = new JalneVikDbContext();
        var order = await context.ServiceOrders.FirstOrDefaultAsync(s => s.Id == serviceOrderId)
            ?? throw new InvalidOperationException("La orden de servicio no existe.");
        order.WorkerId = workerId;
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Closes the order's stock side within the caller's context. It reuses the invoice already
    /// linked to the order unless that invoice is TAR, and otherwise creates an empty pending CRE
    /// invoice. It then records stock movements by category behavior, ends the order's time
    /// records, removes layouts and links the invoice. The final save also persists changes the
    /// caller made to the tracked order.
    /// </summary>
    private async Task FinishNoInvoice(JalneVikDbContext context, int idSO)
    {
        // Lines are loaded with their service item and its category because every branch below
        // decides by the category's BehaviorType.
        var order = await context.ServiceOrders.Include(s => s.Lines).ThenInclude(l => l.ServiceItem).ThenInclude(i => i!.ProductCategory).FirstOrDefaultAsync(s => s.Id == idSO)
            ?? throw new InvalidOperationException("La orden de servicio no existe.");

        // Only a non-TAR invoice linked through order.InvoiceId is reused. An order without an
        // invoice, or whose invoice is TAR, gets the new one below.
        var invoice = await context.Invoices.FirstOrDefaultAsync(i => i.Id == order.InvoiceId && i.PaymentType != PaymentType.TAR);

        // The new invoice is saved right away so its Id exists when it is linked to the order at
        // the end.
        if (invoice == null)
        {
            invoice = new Invoice
            {
                Date = DateTime.Now,
                CustomerId = order.CustomerId,
                UserId = order.UserId,
                ServiceOrderId = order.Id,
                PaymentType = PaymentType.CRE,
                TotalAmount = 0,
                PendingAmount = 0,
                Status = InvoiceStatus.Pending,
                RequestedReview = false
            };
            context.Invoices.Add(invoice);
            await context.SaveChangesAsync();
        }

        // For tile orders, both id lists hold every line. Otherwise the lines are split by whether
        // their category is MobileAsset, WireFence or PonyFence.
        var isTile = order.Category == ServiceCategory.Tile;
        var lineIds = isTile ? order.Lines.Select(o => o.Id).ToList() : order.Lines.Where(o => !s_OnlyMobileWireFencePonyFence.Contains(o.ServiceItem.ProductCategory.BehaviorType)).Select(o => o.Id).ToList();
        var lineIdsMByGroup = isTile ? order.Lines.Select(o => o.Id).ToList() : order.Lines.Where(o => s_OnlyMobileWireFencePonyFence.Contains(o.ServiceItem.ProductCategory.BehaviorType)).Select(o => o.Id).ToList();
        lineIdsMByGroup.ConcatAssume(lineIds);

        // Only materials tied to a product are loaded, with their line's item category for the
        // behavior checks.
        var materials = await context.ServiceOrderMaterials
            .Include(m => m.ServiceOrderLine.ServiceItem.ProductCategory)
            .Where(m => lineIdsMByGroup.Contains(m.ServiceOrderLine.Id) && m.ProductId != null)
            .ToListAsync();


        // For orders that are not tile orders, materials in MobileAsset, WireFence or PonyFence
        // categories are handled one behavior group at a time.
        if (!isTile && materials.Any(o => s_OnlyMobileWireFencePonyFence.Contains(o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType)))
        {
            var byGroup = materials
                .Where(m => s_OnlyMobileWireFencePonyFence.Contains(m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType))
                .GroupBy(m => m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType);

            foreach (var group in byGroup)
            {
                var behaviorType = group.First().ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType;

                // MobileAsset groups record, for each material, its quantity multiplied by a
                // measure material's quantity. They skip the per-product stock check that follows.
                if (behaviorType == ProductCategoryBehaviorType.MobileAsset)
                {
                    var ofMobile = group.Where(m => s_mobileReservedCategories.Contains(m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType)).Select(m => new { m.ProductId, m.Quantity });
                    foreach (var motor in ofMobile)
                    {
                        var measure = group.First(m => m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType != behaviorType);
                        context.StockMovements.Add(new StockMovement
                        {
                            ProductId = motor.ProductId.Value,
                            Quantity = motor.Quantity * measure.Quantity,
                            Type = StockMovementType.ServiceOrder,
                            ServiceOrderLineId = measure.ServiceOrderLine.Id,
                            CreatedAt = DateTime.Now
                        });
                    }
                    continue;
                }

                // The combined quantity of every material in the group is used as the demand in
                // each product's stock check.
                var usa = group.Sum(line => line.Quantity);
                // The usage factor is looked up in the usage table.
                var totalByUsage = Usage(behaviorType);

                // Candidate products are all products in the category of the group's first line
                // item.
                var products = await context.Products.AsNoTracking().Where(p => p.ProductCategoryId == group.First().ServiceOrderLine.ServiceItem.ProductCategoryId).ToListAsync();

                var orderedProduct = group.Select(o => (o.ProductId.Value, o.Quantity));

                // Materials are tried in group order. The first one whose product is found and
                // passes the stock check gets one movement of quantity × usage factor, and the
                // loop then stops, so at most one movement is made per group.
                foreach (var (productId, quantity) in orderedProduct)
                {
                    var product = products.FirstOrDefault(p => p.Id == productId);
                    if (product is null) continue;

                    // Stock in meters is the product's Quantity times its per-roll usage. Example:
                    // 4 × (1 × 2 × 25) = 200.
                    var totalInStockInMeters = product.Quantity * UsagePerRoll(product);

                    if ((totalInStockInMeters - usa).IsLowerThan(0m))
                        continue;

                    context.StockMovements.Add(new StockMovement
                    {
                        ProductId = productId,
                        Quantity = quantity * totalByUsage,
                        Type = StockMovementType.ServiceOrder,
                        ServiceOrderLineId = group.First().ServiceOrderLine.Id,
                        CreatedAt = DateTime.Now
                    });
                    break;
                }
            }
        }
        else if (isTile || materials.Any(o => o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType == ProductCategoryBehaviorType.TilePhantonmAccessory))
        {
            // Accessory materials are grouped by the product of their line item's first
            // ServiceResource in the item's own category, and their quantities are summed per
            // product.
            var materialsByLine = materials
                .Where(o => o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType == ProductCategoryBehaviorType.TilePhantonmAccessory)
                .GroupBy(o => o.ServiceOrderLine.ServiceItem.ServiceResources.First(x => x.ProductCategoryId == o.ServiceOrderLine.ServiceItem.ProductCategoryId).ProductId)
                .Select(o => new { ProductId = o.Key, TotalQuantity = o.Sum(x => x.Quantity) }).ToList();

            // For tile orders, the required quantities are worked out from the service resources
            // and not from the stored materials.
            if (isTile)
            {
                // FirstAsync throws when no category has the TilePhantonm behavior.
                var basicationBehavior = await context.ProductCategories
                    .FirstAsync(o => o.BehaviorType == ProductCategoryBehaviorType.TilePhantonm);

                var resuorces = await context.ServiceResources
                    .AsNoTracking()
                    .Where(s => lineIds.ToArray().Contains(s.ServiceItem.ServiceOrderLine.Id) && s.ProductCategory.BehaviorType == basicationBehavior.BehaviorType)
                    .ToListAsync();

                // Each resource requires its quantity × its item's quantity. Requirements are
                // summed per SKU, using the product id of the last resource in each SKU group.
                var titlesRequired = resuorces
                    .Select(o => new { o.Product.SKU, o.ProductId, TotalQuantity = o.Quantity * o.ServiceItem.Quantity })
                    .GroupBy(o => o.SKU)
                    .Select(o => new { ProductId = o.Last().ProductId, TotalQuantity = o.Sum(x => x.TotalQuantity) })
                    .ToList();

                var products = await context.Products
                    .AsNoTracking()
                    .Where(p => titlesRequired.Select(o => o.ProductId).Contains(p.Id))
                    .ToListAsync();

                var stockMovements = new List<StockMovement>();
                foreach (var verificationProduct in titlesRequired)
                {
                    var product = products.First(p => p.Id == verificationProduct.ProductId);
                    // Products without stock tracking get no movement.
                    if (!product.TrackStock)
                        continue;

                    var totalInStock = product.Quantity;

                    if ((totalInStock - verificationProduct.TotalQuantity).IsLowerThan(0m))
                        continue;

                    stockMovements.Add(new StockMovement
                    {
                        ProductId = verificationProduct.ProductId,
                        Quantity = verificationProduct.TotalQuantity,
                        Type = StockMovementType.ServiceOrder,
                        ServiceOrderLineId = resuorces.First(r => r.ProductId == product.Id).ServiceItem.ServiceOrderLine.Id,
                        CreatedAt = DateTime.Now
                    });

                    materials.Remove(materials.FirstOrDefault(o => o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType == ProductCategoryBehaviorType.TilePhantonm));
                    context.StockMovements.AddRange(stockMovements.ToList());
                }
            }

            // El stock de cada producto se dispara desde los movimientos ServiceOrder
            // (Scalar: SUM(-quantity)), así que aquí solo hay que crearlos. Mantener
            // TrackStock en true es lo que garantiza que no se pierda el control de stock.
            foreach (var material in materialsByLine)
                context.StockMovements.Add(new StockMovement
                {
                    ProductId = material.ProductId,
                    Quantity = material.TotalQuantity,
                    Type = StockMovementType.ServiceOrder,
                    ServiceOrderLineId = materials.First(o => o.ProductId == material.ProductId).ServiceOrderLine.Id,
                    CreatedAt = DateTime.Now
                });
        }

        // For orders that are not tile orders but have accessory materials, the TilePhantonm
        // materials are filtered to a single behavior value, so there is at most one group.
        if (!isTile && materials.Any(o => o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType == ProductCategoryBehaviorType.TilePhantonmAccessory))
        {
            var byGroup = materials
                .Where(m => m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType == ProductCategoryBehaviorType.TilePhantonm)
                .GroupBy(m => m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType);

            foreach (var group in byGroup)
            {
                // The group's combined quantity is the demand checked against the stock of the
                // first product in the line item's category.
                var usa = group.Sum(line => line.Quantity);

                // FirstAsync throws when that category has no product.
                var product = await context.Products.AsNoTracking().FirstAsync(p => p.ProductCategoryId == group.First().ServiceOrderLine.ServiceItem.ProductCategoryId);

                var orderedProduct = group.Select(o => (o.ProductId.Value, o.Quantity)).First();

                var totalInStock = product.Quantity;

                if ((totalInStock - usa).IsLowerThan(0m))
                    continue;

                context.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id,
                    Quantity = orderedProduct.Quantity,
                    Type = StockMovementType.ServiceOrder,
                    ServiceOrderLineId = group.First().ServiceOrderLine.Id,
                    CreatedAt = DateTime.Now
                });
            }
        }

        // Runs for orders that are not tile orders and have MobileAsset or MobileAssetSingle
        // materials, independently of the branches above.
        if (!isTile && materials.Any(o => s_mobileReservedCategories.Contains(o.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType)))
        {
            var byGroup = materials
                .Where(m => s_mobileReservedCategories.Contains(m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType))
                .GroupBy(m => m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType);

            foreach (var group in byGroup)
            {
                // Each mobile material's movement is its quantity times the quantity of the first
                // material on the same service item whose category is outside the mobile set. The
                // movement is attached to that measure material's line.
                foreach (var motor in group)
                {
                    var serviceItem = order.Lines.First(l => l.Id == motor.ServiceOrderLineId).ServiceItem;
                    var measure = materials.Where(m => m.ServiceOrderLine.ServiceItemId == serviceItem.Id && !s_mobileReservedCategories.Contains(m.ServiceOrderLine.ServiceItem.ProductCategory.BehaviorType)).First();

                    context.StockMovements.Add(new StockMovement
                    {
                        ProductId = motor.ProductId.Value,
                        Quantity = motor.Quantity * measure.Quantity,
                        Type = StockMovementType.ServiceOrder,
                        ServiceOrderLineId = measure.ServiceOrderLine.Id,
                        CreatedAt = DateTime.Now
                    });
                }
            }
        }

        // The untracked read only checks whether any time record exists. The tracked list below is
        // what receives the new end time.
        var responseDay = await context.TimeSearchs.AsNoTracking().FirstOrDefaultAsync(t => t.IdSO == order.Id);

        // Every time record of the order gets the same end time, which is the current time.
        if (responseDay is not null)
            foreach (var time in await context.TimeSearchs.Where(o => o.IdSO == order.Id).ToListAsync())
            {
                time.EndTime = DateTime.Now;
            }

        // Only layouts of the lines in lineIds are removed. For orders that are not tile orders,
        // layouts of MobileAsset, WireFence and PonyFence lines stay.
        foreach (var moviment in context.ProductLayouts.Where(p => lineIds.Contains(p.ServiceOrderLineId)))
            context.ProductLayouts.Remove(moviment);

        // This single save writes the invoice link, the queued movements, the time record updates
        // and the layout removals, plus any pending changes from the caller.
        order.InvoiceId = invoice.Id;
        order.LastChange = DateTime.Now;
        await context.SaveChangesAsync();
    }

    #region Helpers

    /// <summary>
    /// Opens its own context, so it works only from committed data and cannot join another method's
    /// transaction.
    /// </summary>
    public async Task RecalculateTotalsAsync(int serviceOrderId)
    {
        using var context = new JalneVikDbContext();
        await RecalculateTotalsAsyncCore(context, serviceOrderId);
    }

    /// <summary>
    /// Si el precio de catálogo de un material ha cambiado desde que se abrió la pantalla y no
    /// coincide con el que se va a guardar, anula la operación en lugar de guardarlo, así nunca
    /// se cobra algo distinto a lo apuntado en una orden de trabajo. En lugar de elegir en
    /// silencio uno de los dos, se obliga a actualizar la información.
    /// </summary>
    private static void ThrowIfMaterialPriceChanged(Dictionary<int, decimal> pricesAtOpen, decimal currentPrice, int productId, decimal? committedUnitPrice)
    {
        // Returns when no price at open is recorded for the product, when the current price equals
        // the price at open, or when it equals the unit price being committed, all compared at
        // cents. Example: price at open 10, current 12 and committed 12 pass. The same with
        // committed 11 throws.
        if (!pricesAtOpen.TryGetValue(productId, out var priceAtOpen)
            || Math.Round(currentPrice, 2) == Math.Round(priceAtOpen, 2)
            || (committedUnitPrice.HasValue && Math.Round(currentPrice, 2) == Math.Round(committedUnitPrice.Value, 2)))
        {
            return;
        }

        throw new InvalidOperationException(
            "El precio de uno de los materiales ha cambiado desde que se abrió esta pantalla (probablemente lo ha modificado otra persona). " +
            "No se ha guardado nada para no mezclarlo con el precio nuevo. Vuelve a veranda pantalla y repite los cambios.");
    }

    /// <summary>
    /// Reads the ServiceResources of the line's item, reshapes that list for the chosen productIds
    /// according to the item's category behavior, and creates one material per resulting resource.
    /// Stock movements are added for tracked products as well. Callers must save the line first,
    /// because everything created here references line.Id.
    /// </summary>
    private static async Task ReserveMaterialsAsync(JalneVikDbContext context, int serviceOrderId, int? workerId, ServiceOrderLine line, IReadOnlyCollection<int>? productIds)
    {
        var serviceItemId = line.ServiceItemId;

        // With a null or unknown item id, both lookups return their type's default, so none of the
        // behavior branches below match.
        var modelRequest = await context.ServiceItems.AsNoTracking().Where(o => o.Id == serviceItemId).Select(m => m.ProductCategory.BehaviorType).FirstOrDefaultAsync();
        var categoryIdMotorcyle = await context.ServiceItems.AsNoTracking().Where(o => o.Id == serviceItemId).Select(m => m.ProductCategoryId).FirstOrDefaultAsync();

        // These are the mobile categories other than the line item's own. categoryMobileSingleId
        // is the lowest of their ids, or 0 when there are none.
        var categoryMobile = await context.ProductCategories.AsNoTracking().Where(c => s_mobileReservedCategories.Contains(c.BehaviorType) && c.Id != categoryIdMotorcyle).ToListAsync();
        var categoryMobileIds = categoryMobile.Select(c => c.Id).ToList();
        var categoryMobileSingleId = categoryMobile.OrderBy(c => c.Id).Select(c => c.Id).FirstOrDefault();

        // The item's configured resources form the starting list. They are used unchanged when no
        // productIds are given.
        var resources = await context.ServiceResources.AsNoTracking()
            .Where(r => r.ServiceItemId == serviceItemId)
            .Select(r => new { r.ProductId, r.Quantity, r.ProductCategoryId, r.Product.TrackStock, r.Description })
            .ToListAsync();

        // A null or empty productIds skips all reshaping, and the configured resources are
        // reserved as they are.
        if (productIds is { Count: > 0 })
        {
            if (modelRequest == ProductCategoryBehaviorType.MobileAsset)
            {
                // For MobileAsset items, resources from the other mobile categories are dropped,
                // and each chosen product is added with quantity 1.
                resources = resources.Where(r => !categoryMobileIds.Contains(r.ProductCategoryId)).ToList();

                foreach (var productId in productIds)
                {
                    // The category is the first row that is either the product's own category or
                    // any category listed as a child in an association. Chosen products whose
                    // category or product row cannot be found are skipped.
                    var category = await context.ProductCategories.AsNoTracking().Where(c => context.Products.First(p => p.Id == productId).ProductCategoryId == c.Id
                        || context.ProductCategoryAssociations.Any(a => a.ChildCategoryId == c.Id))
                        .FirstOrDefaultAsync();

                    if (category is null) continue;

                    var product = await context.Products.AsNoTracking().FirstOrDefaultAsync(p => p.Id == productId);

                    if (product is null) continue;

                    resources.Add(new
                    {
                        ProductId = productId,
                        Quantity = 1m,
                        ProductCategoryId = category.Id,
                        product.TrackStock,
                        Description = product.Description ?? ""
                    });
                }
            }
            else if (modelRequest == ProductCategoryBehaviorType.WireFence || modelRequest == ProductCategoryBehaviorType.PonyFence)
            {
                // For WireFence and PonyFence items, only the non-mobile resources and the
                // lowest-id mobile category are kept. Chosen products are added with quantity 1,
                // or 0 when they have a DefaultLength.
                resources = resources.Where(r => !categoryMobileIds.Contains(r.ProductCategoryId) || r.ProductCategoryId == categoryMobileSingleId).ToList();

                foreach (var productId in productIds)
                {
                    var category = await context.ProductCategories.AsNoTracking().Where(c => context.Products.First(p => p.Id == productId).ProductCategoryId == c.Id
                        || context.ProductCategoryAssociations.Any(a => a.ChildCategoryId == c.Id))
                        .FirstOrDefaultAsync();

                    if (category is null) continue;

                    var product = await context.Products.AsNoTracking().FirstOrDefaultAsync(p => p.Id == productId);

                    if (product is null) continue;

                    resources.Add(new
                    {
                        ProductId = productId,
                        Quantity = product.DefaultLength == null ? 1m : 0,
                        ProductCategoryId = category.Id,
                        product.TrackStock,
                        Description = product.Description ?? ""
                    });
                }

                // Resources in the kept mobile category take the line's quantity. Example: a
                // 30-unit line sets that resource's quantity to 30.
                if (categoryMobileSingleId != 0)
                    resources = resources
                        .Select(r => r.ProductCategoryId == categoryMobileSingleId ? r with { Quantity = line.Quantity } : r)
                        .ToList();
            }
            else
            {
                // For every other behavior, each chosen product is added with the line's quantity,
                // on top of the configured resources.
                foreach (var productId in productIds)
                {
                    var category = await context.ProductCategories.AsNoTracking().Where(c => context.Products.First(p => p.Id == productId).ProductCategoryId == c.Id
                        || context.ProductCategoryAssociations.Any(a => a.ChildCategoryId == c.Id))
                        .FirstOrDefaultAsync();

                    if (category is null) continue;

                    var product = await context.Products.AsNoTracking().FirstOrDefaultAsync(p => p.Id == productId);

                    if (product is null) continue;

                    // Example: a line of quantity 5 reserves 5 of each chosen product.
                    resources.Add(new
                    {
                        ProductId = productId,
                        Quantity = line.Quantity,
                        ProductCategoryId = category.Id,
                        product.TrackStock,
                        Description = product.Description ?? ""
                    });
                }
            }

            // When products were given but nothing is left to reserve, the method returns without
            // saving.
            if (resources.Count == 0)
                return;
        }

        // All product prices are loaded in one query. A resource whose product is missing is
        // priced at 0.
        var productById = await context.Products.AsNoTracking().Where(p => resources.Select(r => r.ProductId).Contains(p.Id)).ToDictionaryAsync(p => p.Id);

        // Si el precio de algún material ya no es el de entonces — lo ha cambiado otra persona,
        // por ejemplo —, se anula la operación.
        foreach (var resource in resources)
        {
            productById.TryGetValue(resource.ProductId, out var currentProduct);
            // The current price is SalePrice, or Price when SalePrice is zero. Example: SalePrice
            // 0 and Price 12.50 give 12.50.
            var currentPrice = currentProduct is null ? 0m : (currentProduct.SalePrice == 0m ? currentProduct.Price : currentProduct.SalePrice);
            ThrowIfMaterialPriceChanged(new() { { resource.ProductId, currentPrice } }, currentPrice, resource.ProductId, currentProduct?.SalePrice ?? currentProduct?.Price);
        }

        foreach (var resource in resources)
        {
            // The same price rule as above. Total rounds to cents, with midpoints going to even by
            // default, so 12.475 becomes 12.48 and 12.465 becomes 12.46.
            var unitPrice = productById.TryGetValue(resource.ProductId, out var product)
                ? (product.SalePrice == 0m ? product.Price : product.SalePrice)
                : 0m;

            // Stores worker id 0 when the caller gives none.
            context.ServiceOrderMaterials.Add(new ServiceOrderMaterial
            {
                ServiceOrderLineId = line.Id,
                ProductId = resource.ProductId,
                WorkerId = workerId ?? 0,
                Name = resource.Description,
                Quantity = resource.Quantity,
                UnitPrice = unitPrice,
                Total = Math.Round(resource.Quantity * unitPrice, 2),
                CreatedAt = DateTime.Now
            });

            // Los palets y el material a medida se siguen descontando con un movimiento propio
            // en cada momento. Los productos sin control de stock siguen sin descontarse.
            if (resource.TrackStock && resource.ProductCategoryId != 0 && (s_PalletsReserveds.Contains(modelRequest) || context.ProductCategories.Any(pc => pc.Id == resource.ProductCategoryId && pc.BehaviorType == ProductCategoryBehaviorType.MobileAsset)))
            {
                // The movement records the resource quantity as a positive amount against the
                // line. The category check in the condition above queries the database once for
                // each resource.
                context.StockMovements.Add(new StockMovement
                {
                    ProductId = resource.ProductId,
                    Quantity = resource.Quantity,
                    Type = StockMovementType.ServiceOrder,
                    ServiceOrderLineId = line.Id,
                    CreatedAt = DateTime.Now
                });
            }
        }

        // One save commits every material and movement added for this line.
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Recomputes each line total as effective quantity × unit price and sets the order's Subtotal
    /// and Total to their sum. Material rows are not added to the totals. It works on the context
    /// it is given, so it joins any transaction open on that context.
    /// </summary>
    private async Task RecalculateTotalsAsyncCore(JalneVikDbContext context, int serviceOrderId)
    {
        // Uses the first settings row's exchange rate, or the default value when the table is
        // empty.
        var exchangeRate = await context.AppSettings.Select(o => o.EurExchangeRate).FirstOrDefaultAsync();

        var lines = await context.ServiceOrderLines
            .Include(l => l.Materials)
            .Where(l => l.ServiceOrderId == serviceOrderId)
            .ToListAsync();

        // When the order does not exist, the method returns after loading the lines and changes
        // nothing.
        var order = await context.ServiceOrders.FirstOrDefaultAsync(o => o.Id == serviceOrderId);
        if (order is null) return;

        decimal subtotal = 0;

        // For lines with a service item, the effective quantity is reduced by a nonzero
        // PriceAdjustmentUsdPercent. Example: 10 × (1 − 20/100) = 8, and at a unit price of 5 that
        // gives 40. The Select is deferred and builds new, untracked objects, so changes to them
        // never reach the database by themselves.
        var populationOrder = lines.Select(l => new ServiceOrderLine()
        {
            Id = l.Id,
            ServiceItemId = l.ServiceItemId,
            Quantity = l.ServiceItemId == null ? l.Quantity : l.Quantity *
            (l.PriceAdjustmentUsdPercent != 0 ? (1 - l.PriceAdjustmentUsdPercent / 100) : 1),
            UnitPrice = l.UnitPrice,
            Total = Math.Round(l.Total * exchangeRate, 2),
            Layout = l.Layout,
            Sidemark = l.Sidemark,
            Materials = l.Materials
        });

        // The enumeration happens once, and every line is summed into the subtotal, including zero
        // and negative ones.
        foreach (var l in populationOrder)
        {
            var lineTotal = l.Quantity * l.UnitPrice;
            subtotal += lineTotal;
            l.Total = lineTotal;
            // Only positive totals are written back. A zero or negative computed total leaves the
            // line's stored Total unchanged.
            if (l.Total > 0)
            {
                // The projected object is untracked, so the value is copied onto the tracked line
                // loaded above.
                lines.First(x => x.Id == l.Id).Total = l.Total;
                await context.SaveChangesAsync();
            }
        }

        // Subtotal and Total are equal. No tax or discount is applied at order level.
        order.Subtotal = subtotal;
        order.Total = subtotal;
        order.LastChange = DateTime.Now;
        // Update marks every column of the order as modified, so the save writes the whole row.
        context.ServiceOrders.Update(order);
        await context.SaveChangesAsync();
    }

    #endregion

    /// <summary>
    /// Only product-linked materials count. Their cost is clamped at zero, raised by 20% and
    /// rounded up. Example: 41.50 becomes 49.80, which rounds up to 50.
    /// </summary>
    private static decimal CalculateCostCoverage(JalneVikDbContext context, ServiceOrderLine line)
    {
        var materialCost = Math.Max(0, line.Materials.Where(m => m.ProductId != null).Sum(m => m.Cost));

        return Math.Ceiling(materialCost * 1.2m);
    }

    /// <summary>
    /// The per-roll factor comes from the usage table, which has an entry only for category id 0
    /// (factor 3); all other categories use 1. Example: category 7, width 2, height 25 gives 1 × 2
    /// × 25 = 50.
    /// </summary>
    private static decimal UsagePerRoll(Product p) => s_UsagePerRoll.GetValueOrDefault(p.ProductCategoryId, 1) * p.DefaultWidth * p.DefaultHeight;
    /// <summary>
    /// The table's only entry and the fallback are both 1, so every behavior type yields 1.
    /// </summary>
    private static decimal Usage(ProductCategoryBehaviorType p) => s_Usage.GetValueOrDefault(p, 1);

    /// <summary>
    /// These two behavior types count as mobile material. The stock view, reservation and closing
    /// code all use the set to tell mobile materials apart.
    /// </summary>
    private static readonly HashSet<ProductCategoryBehaviorType> s_mobileReservedCategories = [
        ProductCategoryBehaviorType.MobileAsset,
        ProductCategoryBehaviorType.MobileAssetSingle
    ];

    private static readonly Dictionary<int, decimal> s_UsagePerRoll = new()
    {
        { 0, 3 }
    };

    private static readonly Dictionary<ProductCategoryBehaviorType, decimal> s_Usage = new()
    {
        { ProductCategoryBehaviorType.MobileAssetSingle, 1 }
    };

    /// <summary>
    /// Behavior types whose lines are kept out of lineIds for orders that are not tile orders and
    /// are closed through the grouped movement branch.
    /// </summary>
    private static readonly HashSet<ProductCategoryBehaviorType> s_OnlyMobileWireFencePonyFence =
    [
        ProductCategoryBehaviorType.MobileAsset,
        ProductCategoryBehaviorType.WireFence,
        ProductCategoryBehaviorType.PonyFence
    ];

    /// <summary>
    /// Line behaviors whose reservations record stock movements right away for tracked products, in
    /// addition to resources in MobileAsset categories.
    /// </summary>
    private static readonly HashSet<ProductCategoryBehaviorType> s_PalletsReserveds =
    [
        ProductCategoryBehaviorType.WireFence,
        ProductCategoryBehaviorType.PonyFence
    ];
}
