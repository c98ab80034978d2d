/*
 * Calls CustomerLedger.SettleAsync directly on a DbContext. With two on-account invoices and one
 * payment not yet allocated, it should spread the money oldest invoice first and set the
 * customer's debt to what is left.
 */
using JalneVik.Infrastructure.Ledger;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Infrastructure;

[Collection(DataFolderCollection.Name)]
public class CustomerLedgerTests
{
    [Fact]
    public async Task SettleAsync_allocates_a_payment_to_the_oldest_open_on_account_invoice()
    {
        var factory = await FreshDatabase.CreateAsync();
        await using var context = await factory.CreateDbContextAsync();

        var user = new User { FullName = "Admin", IsAdmin = true };
        // The stored debt of 150 matches the two invoices below before any payment is counted.
        var customer = new Customer { Name = "Amina", TotalDebt = 150m };
        context.AddRange(user, customer);
        await context.SaveChangesAsync();
        var older = new Invoice { InvoiceNumber = "1", CustomerId = customer.Id, UserId = user.Id, Total = 100m, PaymentType = PaymentType.OnAccount, Date = DateTime.Now.AddDays(-2) };
        var newer = new Invoice { InvoiceNumber = "2", CustomerId = customer.Id, UserId = user.Id, Total = 50m, PaymentType = PaymentType.OnAccount, Date = DateTime.Now.AddDays(-1) };
        context.Invoices.AddRange(older, newer);
        // A payment of 120 with no allocations yet: 100 should cover the older invoice and 20 go
        // to the newer one.
        context.DebtPayments.Add(new DebtPayment { CustomerId = customer.Id, UserId = user.Id, Amount = 120m });
        await context.SaveChangesAsync();

        // SettleAsync changes tracked entities, and the SaveChangesAsync after it writes them
        // before the allocations are queried.
        var result = await CustomerLedger.SettleAsync(context, customer.Id);
        await context.SaveChangesAsync();

        // Expected figures after the trace: 100 + 50 − 120 = 30 left, with one invoice still open.
        Assert.Equal(new CustomerLedger.Result(30m, 30m, 0m, 1), result);
        Assert.True(older.IsPaid);
        // The newer invoice has 20 of its 50 paid.
        Assert.Equal(20m, newer.PaidAmount);
        Assert.Equal(30m, customer.TotalDebt);
        var allocations = await context.PaymentAllocations.OrderBy(a => a.InvoiceId).Select(a => new { a.InvoiceId, a.Amount }).ToListAsync();
        // InvoiceId is cast to int? so the expected anonymous objects have the same property types
        // as the queried ones and compare equal.
        Assert.Equal([new { InvoiceId = (int?)older.Id, Amount = 100m }, new { InvoiceId = (int?)newer.Id, Amount = 20m }], allocations);
    }
}
