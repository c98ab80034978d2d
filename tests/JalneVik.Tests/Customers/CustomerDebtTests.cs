/*
 * Exercises the debt service on a fresh application container per test: on-account sales, payments
 * in oldest-first or chosen order, manual debts and their voids, the statement ledger, credit and
 * its payout. SellOnAccountAsync, shared with CustomerRuleTests, creates an on-account invoice
 * that leaves the cash drawer alone, with a chosen total and date, so tests control which invoice
 * counts as older. Each test creates a root container, signs the admin in, creates a customer, and
 * then checks balances and debt history, in two cases through CustomersViewModel and its details
 * card. A negative balance is credit the shop owes the customer.
 */
using JalneVik.Application.Services;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Tests.Customers;

[Collection(DataFolderCollection.Name)]
public class CustomerDebtTests
{
    /// <summary>
    /// Builds an invoice with no items whose subtotal and total are both the given amount; the
    /// number comes from GenerateInvoiceNumberAsync, and the date lets tests order invoices by age.
    /// </summary>
    internal static async Task<Invoice> SellOnAccountAsync(IServiceProvider sp, int userId, int customerId, decimal total, DateTime date)
    {
        var invoices = sp.GetRequiredService<IInvoiceService>();
        return await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = userId, CustomerId = customerId,
            PaymentType = PaymentType.OnAccount, AffectsCashDrawer = false, SubTotal = total, Total = total, Date = date
        });
    }

    [Fact]
    public async Task A_payment_on_account_settles_the_oldest_invoice_first()
    {
        // await using disposes the container when the test ends, so each test starts from a fresh
        // one.
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Amina", Phone = "0770 123 4567" });
        var older = await SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-2));
        var newer = await SellOnAccountAsync(sp, admin.Id, customer.Id, 50m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();

        // 120 paid against 100 then 50: the older invoice takes 100 and is closed, and the
        // remaining 20 goes to the newer one, leaving 30.
        await debts.RecordPaymentAsync(customer.Id, 120m, "cash", admin.Id);

        Assert.Equal(30m, await debts.GetCurrentBalanceAsync(customer.Id));
        var history = (await debts.GetDebtHistoryAsync(customer.Id)).ToList();
        Assert.Equal(0m, history.Single(h => h.InvoiceId == older.Id).RemainingAmount);
        Assert.Equal(30m, history.Single(h => h.InvoiceId == newer.Id).RemainingAmount);
        // The payment appears in the history as -120, and its Settles text lists the invoices it
        // covered, oldest first, separated by a comma.
        var payment = history.Single(h => h.Amount == -120m);
        Assert.Equal($"{older.InvoiceNumber}, {newer.InvoiceNumber}", payment.Settles);
    }

    [Fact]
    public async Task A_payment_to_a_chosen_invoice_settles_that_one_and_more_than_the_debt_is_refused()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Bilal" });
        var older = await SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-2));
        var newer = await SellOnAccountAsync(sp, admin.Id, customer.Id, 50m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();

        // invoiceIds directs the payment to the newer invoice instead of the oldest-first order,
        // so the older one keeps its full 100.
        await debts.RecordPaymentAsync(customer.Id, 50m, "", admin.Id, invoiceIds: [newer.Id]);

        var history = (await debts.GetDebtHistoryAsync(customer.Id)).ToList();
        Assert.Equal(100m, history.Single(h => h.InvoiceId == older.Id).RemainingAmount);
        Assert.True(history.Single(h => h.InvoiceId == newer.Id).IsPaid);
        // 100.01 is one cent above the 100 still owed, so the payment is refused and the balance
        // stays at 100.
        await Assert.ThrowsAsync<BusinessRuleException>(() => debts.RecordPaymentAsync(customer.Id, 100.01m, "", admin.Id));
        Assert.Equal(100m, await debts.GetCurrentBalanceAsync(customer.Id));
    }

    [Fact]
    public async Task A_manual_debt_raises_the_balance_and_its_void_takes_it_back()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Chiara" });
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.AddManualDebtAsync(customer.Id, 40m, "old tab", admin.Id);
        Assert.Equal(40m, await debts.GetCurrentBalanceAsync(customer.Id));

        var debt = Assert.Single(await debts.GetManualDebtsAsync(customer.Id));
        // Voiding the manual debt takes its 40 back off the balance and removes it from
        // GetManualDebtsAsync.
        await debts.VoidManualDebtAsync(debt.Id, "written by mistake", admin.Id);

        Assert.Equal(0m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.Empty(await debts.GetManualDebtsAsync(customer.Id));
    }

    [Fact]
    public async Task A_user_who_may_void_customer_payments_voids_a_manual_debt()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Chiara" });
        var debts = sp.GetRequiredService<IDebtService>();
        await debts.AddManualDebtAsync(customer.Id, 40m, "old tab", admin.Id);
        var auth = sp.GetRequiredService<IAuthService>();
        // The clerk gets only the customer-view and void-payment permissions, not the permission
        // to add a debt.
        var clerk = await auth.CreateUserAsync("Secret#123", "Clerk", permissions: new[] { JalneVik.Core.Constants.PermissionKeys.CustomerView, JalneVik.Core.Constants.PermissionKeys.CustomerVoidPayment }.ToDictionary(k => k, _ => true));
        // Signing the clerk in makes the void below run with the clerk's permissions instead of
        // the admin's.
        await auth.LoginAsync(clerk.Id, "Secret#123");

        await debts.VoidManualDebtAsync(Assert.Single(await debts.GetManualDebtsAsync(customer.Id)).Id, "written by mistake", clerk.Id);

        Assert.Equal(0m, await debts.GetCurrentBalanceAsync(customer.Id)); // was refused: the void asked Customer.AddDebt, not the permission its route asks
    }

    [Fact]
    public async Task A_voided_manual_debt_shows_nothing_left_to_pay_on_the_customer_card()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Chiara" });
        await sp.GetRequiredService<IDebtService>().AddManualDebtAsync(customer.Id, 40m, "old tab", admin.Id);
        var list = sp.GetRequiredService<CustomersViewModel>();
        await list.InitializeAsync();
        // The details card is opened for the only customer, and its debt history holds the single
        // manual debt.
        await list.OpenDetailsCommand.ExecuteAsync(list.Customers.Single());
        var card = list.DetailsViewModel!;

        await card.VoidManualDebtCommand.ExecuteAsync(card.DebtHistory.Single());
        // The card reloads on its own after the void; this polls up to 100 times at 50 ms until
        // the line shows as voided.
        for (var i = 0; i < 100 && !card.DebtHistory.Single().IsVoided; i++) await Task.Delay(50);

        // Both the card's customer total and the voided line's remaining amount must read zero.
        Assert.Equal((0m, 0m), (card.Customer.TotalDebt, card.DebtHistory.Single().RemainingAmount));
    }

    [Fact]
    public async Task A_debt_given_at_creation_stays_on_the_account_after_a_payment()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // A debt given at creation is stored as an opening manual debt, so a payment is set
        // against it: 25 - 5 = 20.
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Elif", TotalDebt = 25m });
        var debts = sp.GetRequiredService<IDebtService>();

        await debts.RecordPaymentAsync(customer.Id, 5m, "", admin.Id);

        Assert.Equal(20m, await debts.GetCurrentBalanceAsync(customer.Id));
    }

    [Fact]
    public async Task The_statement_lists_the_account_oldest_first_without_voided_lines_and_sums_to_the_balance()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Emre" });
        var sale = await SellOnAccountAsync(sp, admin.Id, customer.Id, 80m, DateTime.Now.AddDays(-1));
        var debts = sp.GetRequiredService<IDebtService>();
        await debts.RecordPaymentAsync(customer.Id, 30m, "", admin.Id);
        await debts.AddManualDebtAsync(customer.Id, 10m, "tab", admin.Id);
        await debts.VoidManualDebtAsync(Assert.Single(await debts.GetManualDebtsAsync(customer.Id)).Id, "mistake", admin.Id);
        // A second sale of 15 is voided right away; together with the voided manual debt of 10 it
        // must not appear on the statement.
        var cancelled = await SellOnAccountAsync(sp, admin.Id, customer.Id, 15m, DateTime.Now);
        await sp.GetRequiredService<IInvoiceService>().VoidInvoiceAsync(cancelled.Id, admin.Id, "wrong customer");
        // The debt is recalculated after the voids, before the statement is read.
        await debts.RecalculateDebtAsync(customer.Id);

        var statement = await debts.GetDebtStatementLedgerAsync(customer.Id);

        // Only the sale of 80 and the payment of -30 remain, in that order; their sum, 50, must
        // equal the current balance.
        Assert.Equal([80m, -30m], statement.Select(l => l.Amount));
        Assert.Equal(sale.InvoiceNumber, statement[0].Reference);
        Assert.Equal(await debts.GetCurrentBalanceAsync(customer.Id), statement.Sum(l => l.Amount));
    }

    [Fact]
    public async Task An_on_account_sale_to_a_customer_in_credit_is_settled_from_that_credit()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Elif" });
        var debts = sp.GetRequiredService<IDebtService>();
        // Credit: a manual debt paid, then voided.
        await debts.AddManualDebtAsync(customer.Id, 50m, "tab", admin.Id);
        await debts.RecordPaymentAsync(customer.Id, 50m, "", admin.Id);
        // After the void, the 50 payment has nothing left to cover, leaving a balance of -50.
        await debts.VoidManualDebtAsync(Assert.Single(await debts.GetManualDebtsAsync(customer.Id)).Id, "mistake", admin.Id);

        // The 20 sale is covered from the credit: -50 + 20 = -30, and the invoice is marked paid.
        var sale = await SellOnAccountAsync(sp, admin.Id, customer.Id, 20m, DateTime.Now);

        Assert.Equal(-30m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.True((await debts.GetDebtHistoryAsync(customer.Id)).Single(h => h.InvoiceId == sale.Id).IsPaid);
    }

    [Fact]
    public async Task Credit_is_paid_out_from_the_customers_screen_and_the_open_shift_and_no_more_than_the_credit()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // Credit: an on-account sale paid in full, then returned.
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Dario" });
        var product = new Product { Name = "Tea", RetailPrice = 10m, Quantity = 10 };
        await sp.SeedAsync(product);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, CustomerId = customer.Id,
            PaymentType = PaymentType.OnAccount, AffectsCashDrawer = false, SubTotal = 30m, Total = 30m,
            Items = { new InvoiceItem { ProductId = product.Id, ProductName = "Tea", Quantity = 3, UnitPrice = 10m, Total = 30m } }
        });
        var debts = sp.GetRequiredService<IDebtService>();
        await debts.RecordPaymentAsync(customer.Id, 30m, "", admin.Id);
        // The return takes all three items back on an invoice already paid in full, which turns
        // the 30 into credit.
        await invoices.ReturnItemAsync((await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id, 3, true, "unwanted", null);
        await debts.RecalculateDebtAsync(customer.Id);
        // The balance must be -30 before any payout is tried.
        Assert.Equal(-30m, await debts.GetCurrentBalanceAsync(customer.Id));
        // The shift opens with 100 in the drawer, so the payout's effect shows in the closing
        // balance.
        var shift = await sp.OpenShiftAsync(100m, admin.Id);
        var drawer = sp.GetRequiredService<ICashDrawerService>();

        // 30.01 is one cent above the 30 of credit, so the payout is refused.
        await Assert.ThrowsAsync<BusinessRuleException>(() => debts.PayOutCreditAsync(customer.Id, 30.01m, shift.Id));
        // The customers screen pays out the whole credit from the open shift.
        var list = sp.GetRequiredService<CustomersViewModel>();
        await list.InitializeAsync();
        var row = list.Customers.Single();
        await list.OpenDetailsCommand.ExecuteAsync(row);
        // The card's command takes no amount, so it pays out the whole credit from the open shift.
        await list.DetailsViewModel!.PayOutCreditCommand.ExecuteAsync(null);

        Assert.Null(list.DetailsViewModel.ErrorMessage);
        Assert.Equal(0m, await debts.GetCurrentBalanceAsync(customer.Id));
        // The list behind the card is read anew, as after a payment: its row shows the new balance.
        for (var i = 0; i < 100 && !list.Customers.Any(c => c != row); i++) await Task.Delay(50);
        Assert.Equal(0m, list.Customers.Single(c => c != row).TotalDebt);
        await drawer.EndSessionAsync(shift.Id, 70m);
        var closed = Assert.Single(await drawer.GetSessionHistoryAsync(admin.Id));
        // 100 opening float minus the 30 paid out gives an expected 70, showing that the payout
        // was drawn from this shift's cash.
        Assert.Equal(70m, closed.ExpectedBalance);
    }
}
