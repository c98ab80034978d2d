using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Tests.Application;
using JalneVik.Tests.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Customers;

[Collection(DataFolderCollection.Name)]
public class CustomerDebtTests
{
    private static async Task<(IServiceProvider Sp, User Admin)> LoggedInAsync(ServiceProvider root)
    {
        var sp = root.CreateScope().ServiceProvider;
        var auth = sp.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, "1234");
        return (sp, admin);
    }

    private static async Task<Invoice> SellOnAccountAsync(IServiceProvider sp, int userId, int customerId, decimal total, DateTime date)
    {
        var invoices = sp.GetRequiredService<IInvoiceService>();
        return await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = userId, CustomerId = customerId,
            PaymentType = PaymentType.OnAccount, AffectsCashDrawer = false, SubTotal = total, Total = total, Date = date
        });
    }

    private static async Task<decimal[]> PaidAsync(IServiceProvider sp, params int[] invoiceIds)
    {
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        var paid = await db.Invoices.Where(i => invoiceIds.Contains(i.Id)).ToDictionaryAsync(i => i.Id, i => i.PaidAmount);
        return invoiceIds.Select(id => paid[id]).ToArray();
    }

    [Fact]
    public async Task A_payment_on_account_settles_the_oldest_invoice_first()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await LoggedInAsync(root);
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Amina", Phone = "0770 123 4567" });
        var older = await SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-2));
        var newer = await SellOnAccountAsync(sp, admin.Id, customer.Id, 50m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.RecordPaymentAsync(customer.Id, 120m, "cash", admin.Id);

        Assert.Equal(30m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.Equal([100m, 20m], await PaidAsync(sp, older.Id, newer.Id));
    }

    [Fact]
    public async Task A_payment_to_a_chosen_invoice_settles_that_one()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await LoggedInAsync(root);
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Bilal" });
        var older = await SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-2));
        var newer = await SellOnAccountAsync(sp, admin.Id, customer.Id, 50m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.RecordPaymentAsync(customer.Id, 50m, "", admin.Id, invoiceIds: [newer.Id]);

        Assert.Equal([0m, 50m], await PaidAsync(sp, older.Id, newer.Id));
        Assert.Equal(100m, await debts.GetCurrentBalanceAsync(customer.Id));
    }

    [Fact]
    public async Task A_manual_debt_raises_the_balance_and_its_void_takes_it_back()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await LoggedInAsync(root);
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Chiara" });
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.AddManualDebtAsync(customer.Id, 40m, "old tab", admin.Id);
        Assert.Equal(40m, await debts.GetCurrentBalanceAsync(customer.Id));

        var debt = Assert.Single(await debts.GetManualDebtsAsync(customer.Id));
        await debts.VoidManualDebtAsync(debt.Id, "written by mistake", admin.Id);

        Assert.Equal(0m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.Empty(await debts.GetManualDebtsAsync(customer.Id));
    }

    [Fact]
    public async Task A_debt_given_at_creation_stays_on_the_account_after_a_payment()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await LoggedInAsync(root);
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Elif", TotalDebt = 25m });
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.RecordPaymentAsync(customer.Id, 5m, "", admin.Id);

        Assert.Equal(20m, await debts.GetCurrentBalanceAsync(customer.Id));
    }

    [Fact]
    public async Task The_statement_lists_the_account_oldest_first_without_voided_lines_and_sums_to_the_balance()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await LoggedInAsync(root);
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Emre" });
        var sale = await SellOnAccountAsync(sp, admin.Id, customer.Id, 80m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();
        await debts.RecordPaymentAsync(customer.Id, 30m, "", admin.Id);
        await debts.AddManualDebtAsync(customer.Id, 10m, "tab", admin.Id);
        await debts.VoidManualDebtAsync(Assert.Single(await debts.GetManualDebtsAsync(customer.Id)).Id, "mistake", admin.Id);

        var statement = await debts.GetDebtStatementLedgerAsync(customer.Id);

        Assert.Equal([80m, -30m], statement.Select(l => l.Amount));
        Assert.Equal(sale.InvoiceNumber, statement[0].Reference);
        Assert.Equal(await debts.GetCurrentBalanceAsync(customer.Id), statement.Sum(l => l.Amount));
    }
}
