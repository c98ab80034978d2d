/*
 * Tests for the audit log screen, resolved from the program's container after logging in. Each
 * test waits while IsLoading is true and then calls LoadLogsAsync(reset: true) itself, so it
 * asserts on a finished load instead of one the screen may have begun by itself. Entries come from
 * what the test does through the services: the login, a saved setting, or seeded AuditLog rows.
 * The class sits in DataFolderCollection, so xUnit does not run it in parallel with the other
 * tests in that collection.
 */
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.Audit;
using JalneVik.Tests.Catalog;

namespace JalneVik.Tests.Reports;

/// <summary>The audit log screen as the program's container builds it.</summary>
[Collection(DataFolderCollection.Name)]
public class AuditLogTests
{
    [Fact]
    public async Task The_audit_log_screen_lists_a_login()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();

        // Waiting for IsLoading to clear first keeps the explicit reload from overlapping a load
        // that is already running.
        var screen = sp.GetRequiredService<AuditLogViewModel>();
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);

        // No entry is seeded, so the Login entry can only come from the login done by
        // LoggedInAsync.
        Assert.Contains(screen.AuditLogs, l => l.ActionType == AuditActionType.Login);
    }

    [Fact]
    public async Task An_entry_of_the_audit_log_opens_its_details_in_the_shell_and_closes_them()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var shell = sp.GetRequiredService<MainWindowViewModel>();
        var screen = sp.GetRequiredService<AuditLogViewModel>();
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);
        var login = screen.AuditLogs.First(l => l.ActionType == AuditActionType.Login);

        // CurrentModal is set as soon as the command runs, but the details load Log later, so the
        // loop below polls up to 100 times at 20 ms, about two seconds.
        screen.ShowDetailsCommand.Execute(login);

        var details = Assert.IsType<AuditLogDetailsViewModel>(shell.CurrentModal);
        for (var i = 0; i < 100 && details.Log == null; i++) await Task.Delay(20);
        Assert.Equal(login.Id, details.Log!.Id);
        // Closing from the details view model must clear the shell's modal slot as well.
        details.CloseCommand.Execute(null);
        Assert.Null(shell.CurrentModal);
    }

    [Fact]
    public async Task The_audit_log_search_finds_a_setting_by_its_key_as_written()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var settings = sp.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
        // Saving a general setting is what creates the audit entry; the search term is the key
        // exactly as written, and it is found again as the entry's EntityId.
        settings.CompanyName = "Shop A";
        await settings.SaveCommand.ExecuteAsync(null);

        var screen = sp.GetRequiredService<AuditLogViewModel>();
        screen.SearchTerm = "CompanyName";
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);

        Assert.Contains(screen.AuditLogs, l => l.EntityId == "CompanyName");
    }

    [Fact]
    public async Task Clearing_the_filters_of_the_audit_log_lists_every_entry_again()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var screen = sp.GetRequiredService<AuditLogViewModel>();
        // The Today filter plus a term that matches nothing must give an empty list first, so the
        // later Login entry proves that clearing removed both filters.
        screen.SetDateFilterCommand.Execute("Audit.Filter.Today");
        screen.SearchTerm = "nobody";
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);
        Assert.Empty(screen.AuditLogs);

        await screen.ClearFiltersCommand.ExecuteAsync(null);
        // ClearFiltersCommand starts its own reload, so the loop waits up to 100 × 20 ms for
        // loading to end and the Login entry to reappear.
        for (var i = 0; i < 100 && (screen.IsLoading || !screen.AuditLogs.Any(l => l.ActionType == AuditActionType.Login)); i++) await Task.Delay(20);

        Assert.Contains(screen.AuditLogs, l => l.ActionType == AuditActionType.Login);
    }

    [Fact]
    public async Task The_today_filter_chosen_after_yesterday_was_picked_warns_of_no_inverted_range()
    {
        // AgreeingDialogs replaces the dialog service so every toast the screen raises is recorded
        // for the assertion.
        await using var root = await ApplicationContainer.CreateAsync(s => s.AddSingleton<IDialogService, AgreeingDialogs>());
        var (sp, _) = await root.LoggedInAsync();
        var dialogs = (AgreeingDialogs)sp.GetRequiredService<IDialogService>();
        var screen = sp.GetRequiredService<AuditLogViewModel>();
        // With yesterday as both start and end, moving to today could briefly put the start after
        // the end; the test requires that no warning toast results.
        screen.StartDate = DateTime.Today.AddDays(-1);
        screen.EndDate = DateTime.Today.AddDays(-1);
        while (screen.IsLoading) await Task.Delay(20);

        screen.SetDateFilterCommand.Execute("Audit.Filter.Today");
        while (screen.IsLoading) await Task.Delay(20);

        Assert.Empty(dialogs.Toasts);
        Assert.Equal("Audit.Filter.Today", screen.SelectedQuickFilter);
        Assert.Contains(screen.AuditLogs, l => l.ActionType == AuditActionType.Login);
    }

    [Fact]
    public async Task The_auto_refresh_of_the_audit_log_reloads_the_second_page_without_adding_it_again()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        // 60 update entries stamped now are enough to need more than one page, which the assertion
        // shown > PageSize checks.
        await sp.SeedAsync(Enumerable.Range(1, 60).Select(i => (object)new AuditLog { UserName = "Admin", ActionType = AuditActionType.Update, EntityName = "Product", EntityId = i.ToString(), Timestamp = DateTime.UtcNow }).ToArray());
        var screen = sp.GetRequiredService<AuditLogViewModel>();
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);
        await screen.LoadNextPageAsync();
        var shown = screen.AuditLogs.Count;

        // What the screen's 60-second timer runs.
        await screen.LoadLogsAsync(reset: false);

        // Two pages loaded and then refreshed without reset must keep the same count with no
        // repeated Id, so the refresh replaces the loaded rows instead of appending them again.
        Assert.True(shown > screen.PageSize);
        Assert.Equal(shown, screen.AuditLogs.Select(l => l.Id).Distinct().Count());
        Assert.Equal(shown, screen.AuditLogs.Count);
    }

    [Fact]
    public Task The_today_filter_of_the_audit_log_takes_the_local_day_of_the_stored_utc_moments() => ReportsTests.EastOfUtcAsync(async () =>
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        // A minute after local midnight is 21:01 UTC of the day before.
        var justAfterMidnight = new DateTime(DateTime.Today.Ticks, DateTimeKind.Local).ToUniversalTime().AddMinutes(1);
        // The stored UTC moment falls on the previous UTC date, so the Today filter finds it only
        // if it compares local days.
        await sp.SeedAsync(new AuditLog { UserName = "Admin", ActionType = AuditActionType.Update, EntityName = "Product", Timestamp = justAfterMidnight });

        var screen = sp.GetRequiredService<AuditLogViewModel>();
        screen.SetDateFilterCommand.Execute("Audit.Filter.Today");
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);

        Assert.Contains(screen.AuditLogs, l => l.Timestamp == justAfterMidnight);
    });
}
