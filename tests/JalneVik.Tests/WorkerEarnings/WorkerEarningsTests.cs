/*
 * Seeds a fresh database with one worker, two service orders and one payout, then asks the
 * earnings service for today's totals. Only the closed, invoiced order counts toward commission,
 * and the payout is subtracted from it to give the balance.
 */
using JalneVik.Application.Services;

namespace JalneVik.Tests.WorkerEarnings;

[Collection(DataFolderCollection.Name)]
public class WorkerEarningsTests
{
    [Fact]
    public async Task Commission_counts_closed_orders_only_and_payouts_lower_the_balance()
    {
        var factory = await FreshDatabase.CreateAsync();
        await using (var context = await factory.CreateDbContextAsync())
        {
            var worker = new Worker { Name = "Ali" };
            var status = new ServiceOrderStatus { Name = "Done" };
            var invoice = new Invoice { InvoiceNumber = "SO-1", User = new User { FullName = "Admin" } };
            context.AddRange(worker, status, invoice);
            // Saving first sets the worker, status and invoice Ids that the order helper below
            // reads.
            await context.SaveChangesAsync();
            // An order with no close time also gets no invoice, so the open order is both unclosed
            // and uninvoiced.
            ServiceOrder Order(long number, DateTime? closedAt, decimal commission) => new()
            {
                OrderNumber = number, StatusId = status.Id, ClosedAt = closedAt, InvoiceId = closedAt == null ? null : invoice.Id,
                Lines = { new ServiceOrderLine { Name = "Fix", LineTotal = 500m, CommissionAmount = commission, CommissionWorkerId = worker.Id } }
            };
            // Closed order earns 150, open order would add 70, payout is 100: expected earned 150,
            // balance 150 − 100 = 50.
            context.AddRange(Order(1, DateTime.UtcNow, 150m), Order(2, null, 70m),
                new WorkerPayment { WorkerId = worker.Id, Amount = 100m });
            await context.SaveChangesAsync();
        }

        // Only the factory is supplied, so this test relies on GetEarningsAsync using none of the
        // three null dependencies.
        var service = new WorkerEarningsService(factory, null!, null!, null!);
        // Single checks that the one worker yields exactly one row for the today-to-today range.
        var row = Assert.Single(await service.GetEarningsAsync(DateTime.Today, DateTime.Today));

        Assert.Equal(150m, row.CommissionEarned);
        Assert.Equal(50m, row.Balance);
    }
}
