/*
 * Checks the rules the customer and debt services enforce: opening debts and who may give them,
 * the payment and void permissions, phone search with the debt filter, loyalty counting, refused
 * deletion, and voided payments. Each test starts a fresh container with the admin signed in and
 * switches users through IAuthService where a permission check is under test. Balances are read
 * from IDebtService after each step so that a refused action shows as an unchanged balance.
 */
using JalneVik.Application.Services;
using JalneVik.Core.Constants;

namespace JalneVik.Tests.Customers;

[Collection(DataFolderCollection.Name)]
public class CustomerRuleTests
{
    [Fact]
    public async Task A_debt_given_at_creation_becomes_an_opening_line_and_a_user_without_the_debt_permission_may_not_give_one()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var customers = sp.GetRequiredService<ICustomerService>();
        // The cashier is created with only the permission to add customers, so giving an opening
        // debt and voiding a payment must both be refused.
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier", false,
            new Dictionary<string, bool> { [PermissionKeys.CustomerAdd] = true });

        // The customer is created while the admin is still signed in, so the opening debt of 25 is
        // allowed.
        var customer = await customers.CreateAsync(new Customer { Name = "Elif", TotalDebt = 25m });

        var debts = sp.GetRequiredService<IDebtService>();
        Assert.Equal(25m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.Equal(DebtAdjustmentKind.Opening, Assert.Single(await debts.GetManualDebtsAsync(customer.Id)).Kind);
        // The 5 payment goes through the customer service, bringing the balance down to 20 and
        // giving the one payment that the void below targets.
        await customers.RecordPaymentAsync(customer.Id, 5m);
        var payment = (await customers.GetByIdAsync(customer.Id))!.DebtPayments.Single();
        await auth.Logout();
        await auth.LoginAsync(cashier.Id, "5678");
        // The cashier may create customers, but not with a debt: the same call without TotalDebt
        // succeeds at the end.
        await Assert.ThrowsAsync<PermissionDeniedException>(() => customers.CreateAsync(new Customer { Name = "Farid", TotalDebt = 10m }));
        await Assert.ThrowsAsync<PermissionDeniedException>(() => customers.VoidPaymentAsync(payment.Id, cashier.Id, "mistake"));
        // Both refusals leave the balance at 20.
        Assert.Equal(20m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.NotNull(await customers.CreateAsync(new Customer { Name = "Farid" }));
    }

    [Fact]
    public async Task A_user_given_the_customer_payment_permissions_voids_a_payment_he_took_and_takes_one()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var customers = sp.GetRequiredService<ICustomerService>();
        var debts = sp.GetRequiredService<IDebtService>();
        var customer = await customers.CreateAsync(new Customer { Name = "Karim" });
        await debts.AddManualDebtAsync(customer.Id, 60m, "tab", admin.Id);
        // The clerk gets the view, pay-debt and void-payment permissions and nothing else.
        var clerk = await auth.CreateUserAsync("Secret#123", "Clerk", permissions: new[] { PermissionKeys.CustomerView, PermissionKeys.CustomerPayDebt, PermissionKeys.CustomerVoidPayment }.ToDictionary(k => k, _ => true));
        await auth.LoginAsync(clerk.Id, "Secret#123");

        await debts.RecordPaymentAsync(customer.Id, 20m, "", clerk.Id);
        var payment = (await customers.GetByIdAsync(customer.Id))!.DebtPayments.Single();
        // The clerk takes a 20 payment, bringing 60 to 40, and then voids it, so the balance must
        // return to 60.
        await customers.VoidPaymentAsync(payment.Id, clerk.Id, "mistake");

        Assert.Equal(60m, await debts.GetCurrentBalanceAsync(customer.Id)); // was refused: the void asked a text key as the permission
        await customers.RecordPaymentAsync(customer.Id, 5m);
        Assert.Equal(55m, await debts.GetCurrentBalanceAsync(customer.Id)); // was refused: the payment asked a text key as the permission
    }

    [Fact]
    public async Task Search_finds_a_customer_by_part_of_the_phone_and_the_debt_filter_keeps_those_who_owe()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customers = sp.GetRequiredService<ICustomerService>();
        var owes = await customers.CreateAsync(new Customer { Name = "Hana", Phone = "0612345678" });
        await customers.CreateAsync(new Customer { Name = "Ivo", Phone = "0798765432" });
        await sp.GetRequiredService<IDebtService>().AddManualDebtAsync(owes.Id, 5m, "tab", admin.Id);

        // "2345" is found inside the first phone number only, so search must match any part of the
        // phone.
        Assert.Equal(["Hana"], (await customers.SearchAsync("2345")).Select(c => c.Name));
        // The debt filter is passed as the localized with-debt label; page 1 of size 10 must hold
        // just the customer who owes.
        var (items, total) = await customers.GetPagedCustomersAsync(null, null, JalneVik.Core.Localization.Loc.Debt_WithDebt, null, 1, 10);
        Assert.Equal(1, total);
        Assert.Equal("Hana", Assert.Single(items).Name);
    }

    [Fact]
    public async Task A_sale_on_account_earns_no_loyalty_purchase_and_a_paid_sale_does()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var loyalty = sp.GetRequiredService<ILoyaltyService>();
        // Loyalty is switched on with two counted invoices needed for the reward.
        await loyalty.SaveSettingsAsync(new LoyaltySettings { IsEnabled = true, RequiredInvoiceCount = 2, DiscountAmount = 2m });
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Jana" });
        var invoices = sp.GetRequiredService<IInvoiceService>();

        await CustomerDebtTests.SellOnAccountAsync(sp, admin.Id, customer.Id, 40m, DateTime.Now);
        await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, CustomerId = customer.Id,
            PaymentType = PaymentType.Cash, SubTotal = 40m, Total = 40m
        });

        // Only the cash sale counts, so the status must show one purchase out of the two required.
        Assert.Equal((1, 2), await loyalty.GetLoyaltyStatusAsync(customer.Id));
    }

    [Fact]
    public async Task A_customer_who_owes_is_not_deleted_and_a_voided_payment_puts_the_debt_back()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customers = sp.GetRequiredService<ICustomerService>();
        var debts = sp.GetRequiredService<IDebtService>();
        var customer = await customers.CreateAsync(new Customer { Name = "Goran" });
        await debts.AddManualDebtAsync(customer.Id, 60m, "tab", admin.Id);
        // The first 60 debt is paid in full, so only the 5 added next is owed.
        await debts.RecordPaymentAsync(customer.Id, 60m, "", admin.Id);

        await debts.AddManualDebtAsync(customer.Id, 5m, "tab", admin.Id);
        // With 5 still owed, the delete is refused.
        await Assert.ThrowsAsync<BusinessRuleException>(() => customers.DeleteAsync(customer.Id));

        var payment = (await customers.GetByIdAsync(customer.Id))!.DebtPayments.Single();
        await customers.VoidPaymentAsync(payment.Id, admin.Id, "wrong customer");

        // Voiding the 60 payment puts its debt back: 60 + 5 = 65, and the payment's history line
        // is marked voided.
        Assert.Equal(65m, await debts.GetCurrentBalanceAsync(customer.Id));
        Assert.True((await debts.GetDebtHistoryAsync(customer.Id)).Single(h => h.Amount == -60m).IsVoided);
        // No manual debt keeps a paid amount after the void, so the payment's allocation to the
        // debts is undone.
        Assert.Equal(0m, (await debts.GetManualDebtsAsync(customer.Id)).Sum(d => d.PaidAmount));
    }
}
