/*
 * Drives the cash-drawer screen's view model as a user would, by setting its properties and
 * running its commands, and checks what it then shows: shift totals and variance, movement and
 * invoice details, notes, the drawer settings dialog and who may open it, and whose shifts are
 * listed. Some tests prepare state through the services first and then call LoadAsync so the
 * screen picks it up.
 */
using JalneVik.Core.Constants;
using JalneVik.Desktop.ViewModels.CashDrawer;

namespace JalneVik.Tests.CashDrawer;

[Collection(DataFolderCollection.Name)]
public class CashDrawerScreenTests
{
    [Fact]
    public async Task A_shift_opened_on_the_screen_takes_cash_in_and_its_closed_summary_and_movement_details_show()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // The drawer must be switched on before a shift can open, as the disabled-drawer test
        // below shows.
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.IsEnabled", true);
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        screen.OpeningBalance = 100m;
        await screen.OpenShiftCommand.ExecuteAsync(null);
        // ErrorMessage is the assertion's message, so a refused open shows why.
        Assert.True(screen.HasOpenSession, screen.ErrorMessage);
        screen.TransactionType = CashDrawerTransactionType.ManualIn;
        screen.TransactionAmount = 25m;
        screen.TransactionReason = "Change";
        await screen.AddTransactionCommand.ExecuteAsync(null);
        var movement = Assert.Single(screen.Transactions);

        // Viewing a movement fills CurrentTransactionDetails, and that dialog's own CloseCommand
        // clears it from the screen again.
        await screen.ViewTransactionDetailsCommand.ExecuteAsync(movement);
        Assert.Equal(25m, screen.CurrentTransactionDetails!.Transaction.Amount);
        screen.CurrentTransactionDetails.CloseCommand.Execute(null);
        Assert.Null(screen.CurrentTransactionDetails);

        var invoices = sp.GetRequiredService<IInvoiceService>();
        // The line has no product, only a name and a cost price of 1, which gives the invoice cost
        // checked at the end.
        await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            SubTotal = 6m, Total = 6m,
            Items = { new InvoiceItem { ProductName = "Tea", Quantity = 3, UnitPrice = 2m, CostPrice = 1m, Total = 6m } }
        });

        screen.ActualBalance = 126m;
        await screen.CloseShiftCommand.ExecuteAsync(null);
        Assert.False(screen.HasOpenSession);
        Assert.True(screen.IsSessionDetailsOpen);
        // Expected balance is opening 100 plus cash in 25 plus the cash sale 6 = 131; counting 126
        // gives 126 - 131 = -5.
        Assert.Equal(131m, screen.SelectedSessionDetails!.Summary.ExpectedBalance);
        var closed = Assert.Single(screen.Sessions);
        Assert.Equal(-5m, closed.Variance);

        await screen.ViewInvoiceDetailsCommand.ExecuteAsync(Assert.Single(screen.SelectedSessionDetails.Invoices));
        // Cost is 3 × 1 = 3 against a total of 6, so the profit is 3 and not a loss.
        Assert.Equal(3m, screen.CurrentInvoiceDetails!.TotalCost);
        Assert.Equal(3m, screen.CurrentInvoiceDetails.AbsProfit);
        Assert.False(screen.CurrentInvoiceDetails.IsLoss);
    }

    [Fact]
    public async Task The_summary_shown_on_closing_a_shift_is_that_shifts_count_and_variance()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var screen = sp.GetRequiredService<CashDrawerViewModel>();
        await sp.OpenShiftAsync(100m, admin.Id);
        // The shift was opened through the service, so LoadAsync is what lets the screen see it
        // before closing.
        await screen.LoadAsync();

        screen.ActualBalance = 90m;
        await screen.CloseShiftCommand.ExecuteAsync(null);

        Assert.True(screen.IsSessionDetailsOpen, screen.ErrorMessage);
        // The details opened on closing are those of the shift just closed: counted 90 against 100
        // expected.
        Assert.Equal((90m, -10m), (screen.SelectedSession?.ActualBalance, screen.SelectedSession?.Variance));
    }

    [Fact]
    public async Task A_note_written_on_opening_a_shift_is_kept_once_and_not_carried_to_the_next_shift()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.IsEnabled", true);
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        screen.Notes = "Morning float";
        await screen.OpenShiftCommand.ExecuteAsync(null);
        await screen.CloseShiftCommand.ExecuteAsync(null);
        await screen.OpenShiftCommand.ExecuteAsync(null);
        await screen.CloseShiftCommand.ExecuteAsync(null);

        // Ordered by id, the first shift keeps the note and the second has none, so the screen
        // clears the note once a shift is opened.
        Assert.Equal(["Morning float", null], screen.Sessions.OrderBy(s => s.Id).Select(s => s.Notes));
    }

    [Fact]
    public async Task With_the_drawer_switched_off_opening_a_shift_is_refused_with_the_services_message()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.IsEnabled", false);
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        await screen.OpenShiftCommand.ExecuteAsync(null);

        Assert.False(screen.HasOpenSession);
        // The screen shows the service's refusal text unchanged.
        Assert.Equal("Cash Drawer system is disabled.", screen.ErrorMessage);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task The_drawer_switched_on_or_off_in_its_settings_lets_a_shift_open_or_refuses_it(bool on)
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.DefaultOpeningBalance", 150m);
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        screen.OpenSettingsCommand.Execute(null);
        var settings = screen.DrawerSettings!;
        // The settings load after the view model is made; the opening balance is read last.
        for (var i = 0; i < 100 && settings.DefaultOpeningBalance != 150m; i++) await Task.Delay(20);
        settings.IsDrawerEnabled = on;
        await settings.SaveCommand.ExecuteAsync(null);
        // Saving closes the dialog, which clears DrawerSettings.
        Assert.Null(screen.DrawerSettings);

        await screen.LoadAsync();
        Assert.Equal(150m, screen.OpeningBalance); // the shift starts from the saved default
        await screen.OpenShiftCommand.ExecuteAsync(null);
        // The shift opens only when the drawer was saved as switched on.
        Assert.Equal(on, screen.HasOpenSession);
    }

    [Fact]
    public async Task An_opening_balance_typed_before_saving_the_drawer_settings_is_kept()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var screen = sp.GetRequiredService<CashDrawerViewModel>();
        await screen.LoadAsync();

        screen.OpeningBalance = 200m;
        await screen.LoadAsync(); // as the settings' save does

        // Reloading keeps a balance the user typed rather than resetting it to the default.
        Assert.Equal(200m, screen.OpeningBalance);
    }

    [Fact]
    public async Task A_user_without_the_drawer_settings_permission_does_not_open_them()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var sp = root.CreateScope().ServiceProvider;
        var auth = sp.GetRequiredService<IAuthService>();
        // In a fresh database the first user may be created with no one signed in, here a
        // non-admin with no permissions granted.
        var cashier = await auth.CreateUserAsync("1234", "Cashier", "Cashier", isAdmin: false);
        await auth.LoginAsync(cashier.Id, "1234");
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        screen.OpenSettingsCommand.Execute(null);

        Assert.False(screen.CanManageSettings);
        // Without the permission the command leaves the dialog unopened.
        Assert.Null(screen.DrawerSettings);
    }

    [Fact]
    public async Task The_admin_lists_every_users_closed_shifts_and_a_cashier_only_their_own()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var cashier = await auth.CreateUserAsync("1234", "Cashier2", permissions: new() { [PermissionKeys.CashDrawerAccess] = true });
        var drawer = sp.GetRequiredService<ICashDrawerService>();
        // Each user gets one shift opened and closed at 50, so there are two closed shifts, one
        // per user.
        foreach (var user in new[] { admin, cashier }) await drawer.EndSessionAsync((await sp.OpenShiftAsync(50m, user.Id)).Id, 50m);
        var screen = sp.GetRequiredService<CashDrawerViewModel>();

        await screen.LoadAsync();
        // Signed in as admin, the screen lists both users' shifts, compared sorted by name.
        Assert.Equal(["Admin", "Cashier2"], screen.Sessions.Select(s => s.User.FullName).Order());
        // Logging in as the cashier switches the current user without signing the admin out, and
        // the same screen reloads for that user.
        await auth.LoginAsync(cashier.Id, "1234");
        await screen.LoadAsync();
        Assert.Equal("Cashier2", Assert.Single(screen.Sessions).User.FullName);
    }

    [Fact]
    public async Task A_closed_shift_takes_no_more_entries_and_cannot_be_closed_twice()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var session = await sp.OpenShiftAsync(50m, admin.Id);
        var drawer = sp.GetRequiredService<ICashDrawerService>();
        await drawer.EndSessionAsync(session.Id, 50m);

        // Once closed, a shift refuses a new movement and a second close alike, each with
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            drawer.RecordTransactionAsync(session.Id, 10m, CashDrawerTransactionType.ManualIn, "late"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => drawer.EndSessionAsync(session.Id, 50m));
    }
}
