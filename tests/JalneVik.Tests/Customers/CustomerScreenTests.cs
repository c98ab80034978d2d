/*
 * Drives the customers screen's view models as a signed-in user sees them: the quick-add form, the
 * customer card, its payment dialog, and the void and note commands. It checks the debt and profit
 * figures each step leaves. Each test builds its own application container on a fresh data folder
 * and makes on-account sales with CustomerDebtTests.SellOnAccountAsync. It reaches the card
 * through the list's OpenDetailsCommand after InitializeAsync or a reload. The payment dialog's
 * ConfirmCommand is executed without being awaited, so tests poll a card property every 50 ms, up
 * to 100 times, before asserting.
 */
using JalneVik.Core.Constants;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Tests.Customers;

[Collection(DataFolderCollection.Name)]
public class CustomerScreenTests
{
    [Fact]
    public async Task A_customer_added_from_the_list_pays_against_two_on_account_invoices_and_the_debt_falls()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var list = sp.GetRequiredService<CustomersViewModel>();
        // The list must be initialised before its commands are used; the quick-add and details
        // commands below read what it loaded.
        await list.InitializeAsync();

        list.OpenQuickAddCommand.Execute(null);
        list.CustomerForm!.FormName = "Hana";
        list.CustomerForm.FormPhone = "0612345678";
        // A successful save sets CustomerForm back to null, which is what the next assertion
        // relies on to know the save went through.
        await list.CustomerForm.SaveCustomerCommand.ExecuteAsync(null);
        Assert.Null(list.CustomerForm);
        // The test reloads before reading Customers and does not rely on the save adding the row
        // itself.
        await list.ReloadCommand.ExecuteAsync(null);
        var customer = Assert.Single(list.Customers);

        // Two on-account invoices, 100 two days ago and 50 yesterday, so their dates set the order
        // in which a payment is spread over them.
        await CustomerDebtTests.SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-2));
        await CustomerDebtTests.SellOnAccountAsync(sp, admin.Id, customer.Id, 50m, DateTime.Now.AddDays(-1));
        await list.ReloadCommand.ExecuteAsync(null);
        await list.OpenDetailsCommand.ExecuteAsync(list.Customers.Single());
        var details = list.DetailsViewModel!;
        // Both figures are 100 + 50 = 150, with nothing paid yet.
        Assert.Equal((150m, 150m), (details.Customer.TotalDebt, details.ExpectedProfit)); // lines without cost: all of it profit, all still owed
        Assert.Equal("0 / 0", details.LoyaltyStatus); // no loyalty programme set up

        await details.OpenPaymentDialogCommand.ExecuteAsync(null);
        var payment = details.PaymentViewModel!;
        payment.IsChooseInvoices = true;
        // Choosing invoices and selecting each open one fills the amount with their sum: 100 + 50
        // = 150.
        foreach (var invoice in payment.OpenInvoices) invoice.IsSelected = true;
        Assert.Equal(150m, payment.Amount);
        // A part payment of 120 goes oldest first: 100 settles the older invoice and 20 goes to
        // the newer one, leaving 30 owed.
        payment.AmountText = "120";
        payment.ConfirmCommand.Execute(null);
        // Confirm runs in the background, so the loop waits up to 100 × 50 ms for the dialog to
        // close before reading the debt.
        for (var i = 0; i < 100 && details.IsPaymentDialogOpen; i++) await Task.Delay(50);

        Assert.Equal(30m, details.Customer.TotalDebt);
        // Reopening the dialog rebuilds its list of open invoices, so only the newer invoice, with
        // 50 − 20 = 30 left, is listed.
        await details.OpenPaymentDialogCommand.ExecuteAsync(null);
        var left = Assert.Single(details.PaymentViewModel!.OpenInvoices);
        Assert.Equal(30m, left.Remaining);
    }

    [Fact]
    public async Task A_user_who_may_only_view_customers_cannot_open_the_new_customer_form()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        // The viewer's permissions hold CustomerView alone, set to true, with no add permission.
        var viewer = await auth.CreateUserAsync("Secret#123", "Viewer", permissions: new Dictionary<string, bool> { [JalneVik.Core.Constants.PermissionKeys.CustomerView] = true });
        await auth.LoginAsync(viewer.Id, "Secret#123");

        // A fresh CustomersViewModel resolved after the viewer's login checks the signed-in user's
        // permissions when CanExecute is asked.
        Assert.False(sp.GetRequiredService<CustomersViewModel>().OpenQuickAddCommand.CanExecute(null));
    }

    [Fact]
    public async Task A_user_who_may_add_debts_saves_a_new_customer_with_the_opening_debt_the_form_offers()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        // The clerk gets view, add and add-debt, each mapped to true, so the form offers the
        // opening-debt field.
        var clerk = await auth.CreateUserAsync("Secret#123", "Clerk", permissions: new[] { PermissionKeys.CustomerView, PermissionKeys.CustomerAdd, PermissionKeys.CustomerAddDebt }.ToDictionary(k => k, _ => true));
        await auth.LoginAsync(clerk.Id, "Secret#123");
        var list = sp.GetRequiredService<CustomersViewModel>();
        await list.InitializeAsync();

        list.OpenQuickAddCommand.Execute(null);
        Assert.True(list.CustomerForm!.ShowInitialDebt);
        list.CustomerForm.FormName = "Hana";
        // An opening debt of 25 set on the form before saving should become the new customer's
        // TotalDebt.
        list.CustomerForm.FormInitialDebt = 25m;
        await list.CustomerForm.SaveCustomerCommand.ExecuteAsync(null);

        await list.ReloadCommand.ExecuteAsync(null);
        Assert.Equal(25m, Assert.Single(list.Customers).TotalDebt); // was refused: the service asked a text key as the permission
    }

    /// <summary>The card of a customer who bought 100 on account yesterday and has since paid 40 with the given note.</summary>
    private static async Task<CustomerDetailsViewModel> CardAfterAPaymentAsync(IServiceProvider sp, User admin, string note)
    {
        // Helper shared by the void and note tests: a new customer, an on-account sale of 100
        // yesterday, and a payment of 40 recorded straight through IDebtService, leaving 60 owed.
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Nadia" });
        await CustomerDebtTests.SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-1));
        await sp.GetRequiredService<IDebtService>().RecordPaymentAsync(customer.Id, 40m, note, admin.Id);
        // A fresh list is resolved and initialised after the data exists, so the card it opens
        // shows the sale and the payment.
        var list = sp.GetRequiredService<CustomersViewModel>();
        await list.InitializeAsync();
        await list.OpenDetailsCommand.ExecuteAsync(list.Customers.Single());
        return list.DetailsViewModel!;
    }

    [Fact]
    public async Task Voiding_a_payment_on_the_customer_card_puts_the_debt_back_on_the_card()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var details = await CardAfterAPaymentAsync(sp, admin, "");
        Assert.Equal(60m, details.Customer.TotalDebt);

        // The payment appears in DebtHistory as an entry of −40, and voiding it restores 60 + 40 =
        // 100.
        await details.VoidPaymentCommand.ExecuteAsync(details.DebtHistory.Single(h => h.Amount == -40m));

        Assert.Equal(100m, details.Customer.TotalDebt);
    }

    [Fact]
    public async Task A_payment_on_the_customer_card_leaves_the_profit_still_owed_and_with_no_shift_open_stays_out_of_the_drawer()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Samir" });
        // A single on-account line of 100 with no cost, so expected profit equals the debt.
        await CustomerDebtTests.SellOnAccountAsync(sp, admin.Id, customer.Id, 100m, DateTime.Now.AddDays(-1));
        var list = sp.GetRequiredService<CustomersViewModel>();
        await list.InitializeAsync();
        await list.OpenDetailsCommand.ExecuteAsync(list.Customers.Single());
        var details = list.DetailsViewModel!;
        Assert.Equal(100m, details.ExpectedProfit); // a line without cost: all of it profit

        await details.OpenPaymentDialogCommand.ExecuteAsync(null);
        details.PaymentViewModel!.AmountText = "40";
        details.PaymentViewModel.ConfirmCommand.Execute(null);
        // Confirm is not awaited, so the loop waits for the profit to drop from 100 to 60 after
        // the payment of 40.
        for (var i = 0; i < 100 && details.ExpectedProfit != 60m; i++) await Task.Delay(50);

        Assert.Equal((60m, 60m), (details.Customer.TotalDebt, details.ExpectedProfit));

        // Taken with no shift open, its void takes nothing from a later shift.
        var shift = await sp.OpenShiftAsync(100m, admin.Id);
        // The shift is opened with 100 after the payment. Voiding the payment brings the debt back
        // to 100 and must leave the shift's expected cash at its opening 100.
        await details.VoidPaymentCommand.ExecuteAsync(details.DebtHistory.Single(h => h.Amount == -40m));
        Assert.Equal(100m, details.Customer.TotalDebt);
        Assert.Equal(100m, (await sp.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id)).ExpectedBalance);
    }

    [Fact]
    public async Task The_note_of_a_payment_on_the_customer_card_shows_what_the_cashier_wrote()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var details = await CardAfterAPaymentAsync(sp, admin, "paid by her brother");

        // OpenNoteCommand is synchronous and puts the chosen entry's note into SelectedNote.
        details.OpenNoteCommand.Execute(details.DebtHistory.Single(h => h.Amount == -40m));

        Assert.Equal("paid by her brother", details.SelectedNote);
    }
}
