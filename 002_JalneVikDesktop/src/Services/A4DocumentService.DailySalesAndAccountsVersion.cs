/*
 * Adds print entry points to A4DocumentService for daily sales, an invoice or account summary, a
 * supplier's debt history, a supplier's purchase orders log and shortcut lists. Four of the five
 * await an overload of A with their arguments to get a document, then await
 * qlt.PrintA4DocumentAsync with it, so printing starts only once the document is built. The
 * purchase orders log instead awaits A() and two qls.GetSettingAsync calls before building its
 * document itself with Document.Create.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Models;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService : IA4DocumentService
    {
        public async Task PrintDailySalesAsync(DateTime dateFrom, DateTime dateTo, List<SoldProductDto> reportData)
        {
            var document = await A(dateFrom, dateTo, reportData);
            await qlt.PrintA4DocumentAsync(document);
        }
        /// <summary>
        /// All ten figures are forwarded positionally, with isInvoice last, and nine of them are
        /// decimals, so a swapped argument still compiles; the order must match the A overload's
        /// parameters.
        /// </summary>
        public async Task PrintInvoiceAsync(decimal financialDebt, decimal cashReceived, decimal remainder, decimal totalOriginalSales, decimal totalWholesale, decimal totalDiscounts, decimal netSales, decimal totalPurchases, decimal netProfit, bool isInvoice)
        {
            var document = await A(financialDebt, cashReceived, remainder, totalOriginalSales, totalWholesale, totalDiscounts, netSales, totalPurchases, netProfit, isInvoice);
            await qlt.PrintA4DocumentAsync(document);
        }

        public async Task PrintSupplierAccountAsync(JalneVik.Core.Entities.Supplier supplier, List<DebtHistoryItemDto> debtHistory)
        {
            var document = await A(supplier, debtHistory);
            await qlt.PrintA4DocumentAsync(document);
        }
        public async Task PrintPurchaseOrdersLogAsync(JalneVik.Core.Entities.Supplier supplier, List<JalneVik.Core.Entities.PurchaseOrder> orders)
        {
            var infoFont = await A();
            // The company name falls back to eaa.fkk.uC() when the lookup returns null, while the
            // address has no fallback and can stay null.
            var companyName = await qls.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
            var companyAddress = await qls.GetSettingAsync(eaa.fkk.Mx());
            var document = Document.Create(container =>
            {

            });
            await qlt.PrintA4DocumentAsync(document);
        }
        /// <summary>
        /// Both the standard and the custom action lists go into one call, so a single document
        /// covers them.
        /// </summary>
        public async Task PrintShortcutsAsync(List<ShortcutAction> actions, List<ShortcutAction> customActions)
        {
            var document = await A(actions, customActions);
            await qlt.PrintA4DocumentAsync(document);
        }
    }
}
