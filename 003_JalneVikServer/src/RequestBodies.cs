/*
 * Declares the JSON bodies for the stock-update, void and soft-delete routes in InvoiceEndpoints.
 */
using System.ComponentModel.DataAnnotations;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Server
{
   
    record UpdateStockAfterSaleRequest(List<InvoiceItem> Items, int UserId);

    /// <summary>
    /// Shared by the void and soft-delete routes; CurrentSessionId may be null.
    /// </summary>
    record VoidInvoiceRequest(int UserId, string Reason, int? CurrentSessionId);

}
