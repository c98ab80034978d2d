/*
 * Computes three money figures from injected services: stock value at retail price, positive
 * customer debts, and the total of pending purchase orders. Each method loads a full list from one
 * service and filters or sums it in memory, so the calls share no state and can run in any order.
 */
using JalneVik.Application.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public class ZakatService : IZakatService
{
    private readonly IProductService _productService;
    private readonly ICustomerService _customerService;
    private readonly IPurchaseOrderService _purchaseOrderService;

    public ZakatService(IProductService productService, ICustomerService customerService, IPurchaseOrderService purchaseOrderService)
    {
        _productService = productService;
        _customerService = customerService;
        _purchaseOrderService = purchaseOrderService;
    }

    public async Task<decimal> GetInventoryMarketValueAsync()
    {
        var products = await _productService.GetAllAsync();
        // Non-positive quantities are dropped. For example, 3 units at 10 plus an item at quantity
        // -2 gives 30. An empty list gives 0.
        return products.Where(p => p.Quantity > 0)
            .Sum(p => p.Quantity * p.RetailPrice);
    }

    public async Task<List<CustomerDebtDto>> GetReceivablesAsync()
    {
        var customers = await _customerService.GetAllAsync();
        // Only positive debts are kept. Every entry is given a null LastPaymentDate and IsGoodDebt
        // true, whatever the customer record holds.
        return customers.Where(c => c.TotalDebt > 0)
            .Select(c => new CustomerDebtDto
            {
                CustomerId = c.Id,
                Name = c.Name,
                DebtAmount = c.TotalDebt,
                LastPaymentDate = null,
                IsGoodDebt = true
            }).ToList();
    }

    public async Task<decimal> GetTotalPayablesAsync()
    {
        var orders = await _purchaseOrderService.GetPendingAsync();
        // All pending orders are summed unfiltered. No orders yields 0.
        return orders.Sum(o => o.Total);
    }
}
