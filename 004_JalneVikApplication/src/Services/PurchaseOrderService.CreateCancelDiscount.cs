/*
 * Creates and cancels purchase orders, each call using its own short-lived database context from
 * the factory. Creating an order assigns a unique order number if none is given, forces Draft
 * status, recalculates totals, saves, then applies the configured default general discount by the
 * new id and writes an audit entry. The save must come before the discount because the discount
 * call works from the id that the save produces. Cancelling only succeeds for Draft orders; it
 * appends a note and writes an audit entry. The console gets how long each creation phase took.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services
{
    public partial class PurchaseOrderService : IPurchaseOrderService
    {
        public async Task<PurchaseOrder> CreatePurchaseOrderAsync(PurchaseOrder order)
        {
            // One stopwatch is restarted before each phase, so each printed time covers only that
            // phase.
            var sw = Stopwatch.StartNew();
            using var context = await _contextFactory.CreateDbContextAsync();
            
            // Generate number if empty
            if (string.IsNullOrEmpty(order.OrderNumber))
            {
                 bool exists;
                 do
                 {
                     // The number is "PO-", the local date as six digits, and the first four GUID
                     // characters in upper case, which leaves few combinations per day.
                     order.OrderNumber = $"PO-{DateTime.Now:yyMMdd}-{Guid.NewGuid().ToString().Substring(0, 4).ToUpper()}";
                     // IgnoreQueryFilters makes the uniqueness check include rows that the
                     // context's global filters would otherwise hide.
                     exists = await context.PurchaseOrders.IgnoreQueryFilters().AnyAsync(o => o.OrderNumber == order.OrderNumber);
                 }
                 while (exists);
            }

            order.Status = PurchaseOrderStatus.Draft;
            order.OrderDate = DateTime.UtcNow;
            
            // Totals are computed from the items before the first save, so the stored Total
            // matches the lines.
            await RecalculateOrderTotalsInternal(context, order.Items);
            
            context.PurchaseOrders.Add(order);
            await context.SaveChangesAsync();
            Console.WriteLine($"[Optimization] CreatePO: Saved in {sw.ElapsedMilliseconds}ms");
            
            sw.Restart();
            await ApplyPurchaseOrderGeneralDiscount(order.Id, _settings.Get(SettingKeys.PO_DEFAULT_DISCOUNT, "0"), decimal.Zero);
            Console.WriteLine($"[Optimization] CreatePO: Logic in {sw.ElapsedMilliseconds}ms");

            sw.Restart();
            // ItemCount falls back to 0 when Items is null.
            var auditJson = JsonSerializer.Serialize(new { order.OrderNumber, SupplierId = order.SupplierId.ToString(), order.Total, order.OrderDate, ItemCount = order.Items?.Count ?? 0 });
            await _auditService.LogAsync(AuditActionType.ORDER_CREATED, "PURCHASE_ORDER", order.Id.ToString(), _settings.Get(SettingKeys.PO_DEFAULT_DISCOUNT, "0"), null, auditJson);
            Console.WriteLine($"[Optimization] CreatePO: Audit in {sw.ElapsedMilliseconds}ms");
            sw.Stop();

            return order;
        }

        public async Task CancelPurchaseOrderAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            
            var order = await context.PurchaseOrders.FirstOrDefaultAsync(o => o.Id == id);
            // An unknown id returns without error and writes no audit entry.
            if (order != null)
            {
                if (order.Status != PurchaseOrderStatus.Draft) 
                    throw new InvalidOperationException(_settings.Get("Only Draft orders can be cancelled."));
                    
                order.Status = PurchaseOrderStatus.Cancelled;
                // The user name falls back to "User" when no one is signed in.
                order.Notes += $"\n[CANCELLED {DateTime.UtcNow:yyyy-MM-dd HH:mm}] by {_sessionService.CurrentUser?.FullName ?? "User"}";
                await context.SaveChangesAsync();

                // Audit Log
                var auditData = new 
                { 
                    Id = order.Id, 
                    OrderNumber = order.OrderNumber, 
                    SupplierId = order.SupplierId,
                    Total = order.Total,
                    Status = order.Status.ToString(),
                    CancelledAt = DateTime.UtcNow
                };
                // The audit entry is written only after the status change has been saved.
                await _auditService.LogAsync(
                    AuditActionType.PURCHASE_CANCELLED, 
                    "PURCHASE_ORDER", 
                    order.Id.ToString(), 
                    _settings.Get("CurrentUserId", "0"),
                    System.Text.Json.JsonSerializer.Serialize(auditData));
            }
        }
    }
}
