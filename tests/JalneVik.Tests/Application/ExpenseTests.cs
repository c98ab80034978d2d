/*
 * Exercises the expense service and the expenses screen with a signed-in admin: deleting an
 * expense and then its category, the audit entries that adding an expense and changing a category
 * leave, and how the screen treats one category name typed twice in different case.
 */
using JalneVik.Application.DTOs;
using JalneVik.Desktop.ViewModels.Expenses;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class ExpenseTests
{
    [Fact]
    public async Task A_deleted_expense_leaves_the_list_and_the_total_and_frees_its_category()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var expenses = sp.GetRequiredService<IExpenseService>();
        // Each expense names its category as text; the bill's CategoryId below shows that a
        // category record is made from that name.
        await expenses.AddExpenseAsync(1200m, DateTime.Today, "Rent", "December", admin.Id);
        var bill = await expenses.AddExpenseAsync(300m, DateTime.Today, "Electricity", "Bill", admin.Id);

        Assert.True(await expenses.DeleteExpenseAsync(bill!.Id));

        var page = await expenses.QueryExpensesAsync(new ExpenseListQuery());
        // The one item left must be the rent, not the deleted bill, and the total sums only what
        // is left: 1200.
        Assert.NotEqual(bill.Id, Assert.Single(page.Items).Id);
        Assert.Equal(1200m, page.TotalAmount);
        // With its only expense gone the Electricity category can be deleted, leaving Rent, made
        // by the first expense, as the only category.
        Assert.True(await expenses.DeleteCategoryAsync(bill.CategoryId!.Value));
        Assert.Equal("Rent", Assert.Single(await expenses.GetCategoriesAsync()).Name);
    }

    [Fact]
    public async Task An_expense_added_for_a_user_leaves_an_audit_entry_in_that_users_name()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();

        await sp.GetRequiredService<IExpenseService>().AddExpenseAsync(300m, DateTime.Today, "Electricity", "Bill", admin.Id);

        var entry = Assert.Single(await sp.GetRequiredService<IAuditService>().GetAuditLogsAsync(type: AuditActionType.ExpenseAdded));
        // The entry carries the full name the admin was created with in ApplicationContainer.
        Assert.Equal("Admin", entry.UserFullName);
    }

    [Fact]
    public async Task A_category_renamed_and_deleted_is_audited_as_a_category_change_not_an_expense_change()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var expenses = sp.GetRequiredService<IExpenseService>();
        var audit = sp.GetRequiredService<IAuditService>();
        var category = await expenses.AddCategoryAsync("Rent");

        await expenses.UpdateCategoryAsync(category!.Id, "Shop rent");
        Assert.True(await expenses.DeleteCategoryAsync(category.Id));

        // Renaming and deleting a category must log one entry each of the category action types
        // and none of the expense action types.
        Assert.Empty(await audit.GetAuditLogsAsync(type: AuditActionType.ExpenseUpdated));
        Assert.Empty(await audit.GetAuditLogsAsync(type: AuditActionType.ExpenseDeleted));
        Assert.Single(await audit.GetAuditLogsAsync(type: AuditActionType.ExpenseCategoryUpdated));
        Assert.Single(await audit.GetAuditLogsAsync(type: AuditActionType.ExpenseCategoryDeleted));
    }

    [Fact]
    public async Task A_category_added_again_on_the_screen_is_listed_once()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var screen = sp.GetRequiredService<AdditionalExpensesViewModel>();
        await screen.InitializeAsync();

        foreach (var name in new[] { "Rent", "rent" })
        {
            screen.NewCategoryName = name;
            await screen.AddCategoryCommand.ExecuteAsync(null);
        }

        // "Rent" and "rent" count as one category, so the list holds a single entry under the
        // first spelling.
        Assert.Equal("Rent", Assert.Single(screen.Categories).Name);
    }
}
