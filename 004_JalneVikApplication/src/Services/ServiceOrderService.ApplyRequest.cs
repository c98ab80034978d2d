/*
 * Merges request lines into an already loaded service order and recomputes its total. All product
 * ids used by the lines and their materials are fetched in one query. That lookup validates line
 * products here and is handed to UpdateLineMaterials for the materials. Each request line updates
 * the saved line with the same Id or becomes a new line. Saved lines missing from the request are
 * then removed. The total is computed only after those removals and is checked against a range.
 */
using System.IO.Compression;
using System.Text.Json;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs.Requests;
using JalneVik.Application.DTOs.Responses;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using SkiaSharp;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    private async Task ApplyRequestToExistingOrderAsync(
        JalneVikDbContext db,
        List<ServiceOrderLine> lines,
        ServiceOrder existing,
        decimal adjustment)
    {
        // Collects ids from line products and from each line's materials, so one query serves both
        // checks; Distinct keeps repeated ids out of the lookup.
        var requestedProductIds = lines
            .Where(l => l.ProductId.HasValue)
            .Select(l => l.ProductId!.Value)
            .Concat(lines
                .SelectMany(l => l.Materials)
                .Select(m => m.ProductId))
            .Distinct()
            .ToList();

        // With nothing to look up, the database call is skipped and the dictionary stays empty.
        var validProductIds = requestedProductIds.Count == 0
            ? new Dictionary<int, Product>()
            : await db.Products
                .Where(p => requestedProductIds.Contains(p.Id))
                .ToDictionaryAsync(p => p.Id);

        var incomingLineIds = new HashSet<int>();

        foreach (var requestLine in lines)
        {
            // An Id of 0, or an Id not found on this order, makes a fresh line, so unknown ids are
            // added as new lines rather than rejected.
            var existingLine = requestLine.Id == 0
                ? null
                : existing.Lines.FirstOrDefault(l => l.Id == requestLine.Id);

            if (existingLine is null)
            {
                existingLine = new ServiceOrderLine();
                existing.Lines.Add(existingLine);
            }

            if (requestLine.ProductId is int productIdForLine)
            {
                // El producto debe existir; si no, bail temprano. NO asignamos el objeto "product" a la
                // línea; solo asignamos el ProductId (FK), que es exactamente lo que queremos guardar.
                if (!validProductIds.TryGetValue(productIdForLine, out _))
                {
                    throw UserErrors.WithText(new ArgumentException($"Producto {requestLine.Name} no existe."),
                        ErrorCodes.ProductNotFound,
                        requestLine.Name);
                }

                if (requestLine.ServiceItemId is int)
                {
                    throw UserErrors.WithText(new ArgumentException("Una linea no puede ser producto y servicio a la vez."),
                        ErrorCodes.LineProductServiceConflict);
                }

                // Snapshot del costo de compra al momento de crear o editar (solo si es alta o cambio de producto).
                if (existingLine.Id == 0 || requestLine.ProductId != existingLine.ProductId)
                {
                    // Math.Round on decimals rounds half to even by default, so a price of 12.345
                    // is stored as 12.34.
                    existingLine.UnitCost = Math.Round(validProductIds[productIdForLine].PurchasePrice, 2);
                }
            }
            else
            {
                // Lines without a product, such as service or free-text lines, carry no purchase
                // cost.
                existingLine.UnitCost = 0m;
            }

            existingLine.ProductId = requestLine.ProductId;
            existingLine.ServiceItemId = requestLine.ServiceItemId;
            existingLine.Name = requestLine.Name.Trim();
            existingLine.Quantity = requestLine.Quantity;
            existingLine.UnitPrice = requestLine.UnitPrice;
            // For example, 3 × 19.99 gives 59.97.
            existingLine.LineTotal = Math.Round(requestLine.Quantity * requestLine.UnitPrice, 2);
            existingLine.WorkerId = requestLine.WorkerId;

            UpdateLineMaterials(db, existingLine, requestLine, validProductIds);

            // New lines keep Id 0 until saved, so only lines that were already saved are recorded;
            // this set decides the removals below.
            if (existingLine.Id != 0)
            {
                incomingLineIds.Add(existingLine.Id);
            }
        }

        // ToList takes a copy so the collection can be changed inside the loop; each line is
        // dropped from the context and from the navigation list.
        foreach (var line in existing.Lines.Where(l => l.Id != 0 && !incomingLineIds.Contains(l.Id)).ToList())
        {
            db.ServiceOrderLines.Remove(line);
            existing.Lines.Remove(line);
        }

        existing.Adjustment = adjustment;
        // Soft-deleted lines do not count toward the total.
        var activeLines = existing.Lines.Where(l => !l.IsDeleted).ToList();
        // For example, line totals of 100, materials of 20 and an adjustment of -15 give 105.
        existing.Total = Math.Round(
            activeLines.Sum(l => l.LineTotal) +
            activeLines.Sum(l => _orderMetrics.GetMaterialsTotal(l)) +
            adjustment, 2);

        // Lines and the adjustment are already changed on the entity when either of these checks
        // throws.
        if (existing.Total < 0)
        {
            throw UserErrors.WithText(new ArgumentException("El total no puede ser negativo."),
                ErrorCodes.TotalNegative);
        }

        if (existing.Total > 1_000_000_000m)
        {
            throw UserErrors.WithText(new ArgumentException("El total supera el limite permitido."),
                ErrorCodes.TotalExceedsLimit);
        }
    }
}
