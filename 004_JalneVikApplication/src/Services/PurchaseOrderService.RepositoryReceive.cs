// ============================================================
// File: JalneVik.Application/Services/PurchaseOrderService.cs
// ============================================================
using System;
using System.Linq;
using System.Text.Json;

using System.Threading.Tasks;

using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Repositories;
using JalneVik.Infrastructure.Data;

using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
   /// <summary>
   /// Lists purchase orders a page at a time, optionally filtered by a substring of the supplier's
   /// name, and records a supplier payment when an order is received. Listing opens its own
   /// short-lived database context. Receiving only writes a cash drawer transaction for the current
   /// user's open drawer session and never rethrows errors.
   /// </summary>
   public async Task<PagedResult<PurchaseOrder>> GetPOsAsync(PurchaseOrderListQuery query)
   {
      using var dbContext = await _dbContextFactory.CreateDbContextAsync();
      var q = dbContext.PurchaseOrders.AsQueryable();
      // A null search keeps every order, including those without a supplier.
      if (query.Search != null) {
         q = q.Where(x => x.Supplier != null && x.Supplier.Name.Contains(query.Search));
      }

      // Counting before paging makes TotalCount cover all matches, not just this page.
      var totalCount = await q.CountAsync();
      // Ordering by Id keeps pages stable between calls. For page 3 of size 20, 40 rows are
      // skipped. A page number below 1 is clamped to an offset of zero.
      var items = await q.OrderBy(p => p.Id).Skip(Math.Max(0, ( query.PageNumber - 1 ) * query.PageSize)).Take(query.PageSize).Include(p => p.Supplier).Include(p => p.Warehouse).ToListAsync();

      return new PagedResult<PurchaseOrder> {

         Items = items,
         TotalCount = totalCount,
         PageNumber = query.PageNumber,
         PageSize = query.PageSize
      };
   }

   public async Task ReceivePOAsync(int poId, decimal? amountPaid, string paymentMethod)
   {
      try {
         var user = _currentSession.CurrentUser;
         // With no user or no open drawer session, nothing is recorded and no error is raised.
         if (user != null) {
            var activeSession = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
            if (activeSession != null) {
               await _cashDrawerService.RecordTransactionAsync(
                   activeSession.Id,
                   amountPaid ?? 0,
                   CashDrawerTransactionType.SupplierPayment,
                   paymentMethod,
                   poId
               );
            }
         }
      }
      catch (Exception ex) {
         // Failures are only written to the console, so the caller sees the receive as having
         // succeeded.
         Console.WriteLine("Error recording supplier payment: " + ex.Message);
      }
   }
}
