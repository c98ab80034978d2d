/*
 * Registers the HTTP endpoints under /api/expenses for expense categories and expenses. Each
 * handler forwards its input to an IExpenseService and wraps whatever it returns in a 200 OK
 * response. Map is called with the app and a service provider, and every handler resolves the
 * service through that provider on each request. Request bodies bind to the records at the end of
 * the file, and the handlers that add or update an expense also pass the caller id taken from
 * Caller.Id.
 */
namespace JalneVik.Server;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

internal static class ExpenseEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Resolves the service again on every call from the provider handed to Map, not from the
        // request's own services; GetRequiredService throws if no IExpenseService is registered.
        IExpenseService svc() => appServices.GetRequiredService<IExpenseService>();

        var group = app.MapGroup("/api/expenses");

        // ---- Categories.
        group.MapGet("/categories", async () =>
        {
            var categories = await svc().GetCategoriesAsync();
            return Results.Ok(categories);
        });
        group.MapPost("/categories", async (AddExpenseCategoryRequest r) =>
        {
            var category = await svc().AddCategoryAsync(r.Name);
            return Results.Ok(category);
        });
        // The int route constraint means a non-numeric id never matches this route, so the handler
        // is not reached.
        group.MapPut("/categories/{id:int}", async (int id, UpdateExpenseCategoryRequest r) =>
        {
            var updated = await svc().UpdateCategoryAsync(id, r.NewName);
            return Results.Ok(updated);
        });
        group.MapDelete("/categories/{id:int}", async (int id) =>
        {
            var removed = await svc().DeleteCategoryAsync(id);
            return Results.Ok(removed);
        });

        // ---- Expenses (all additional spending).
        group.MapPost("/query", async (ExpenseListQuery query) =>
        {
            // This query receives its filter as a JSON body and returns the service's paged
            // result.
            var page = await svc().QueryExpensesAsync(query);
            return Results.Ok(page);
        });
        // Each filter is optional and comes from the query string; a missing one arrives as null
        // and is passed to the service as null.
        group.MapGet("/", async (DateTime? start, DateTime? end, string? categoryName, string? search) =>
        {
            var expenses = await svc().GetExpensesAsync(start, end, categoryName, search);
            return Results.Ok(expenses);
        });
        group.MapPost("/", async (AddExpenseRequest r) =>
        {
            var expense = await svc().AddExpenseAsync(r.Amount, r.Date, r.CategoryName, r.Notes, Caller.Id(appServices));
            return Results.Ok(expense);
        });
        group.MapPut("/{id:int}", async (int id, UpdateExpenseRequest r) =>
        {
            var expense = await svc().UpdateExpenseAsync(id, r.Amount, r.Date, r.CategoryName, r.Notes, Caller.Id(appServices));
            return Results.Ok(expense);
        });
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var removed = await svc().DeleteExpenseAsync(id);
            return Results.Ok(removed);
        });
    }
}

// ---- Expense request records ----
record AddExpenseCategoryRequest(string Name);
record UpdateExpenseCategoryRequest(string NewName);
record AddExpenseRequest(decimal Amount, DateTime Date, string CategoryName, string Notes, int? UserId);
record UpdateExpenseRequest(decimal Amount, DateTime Date, string CategoryName, string Notes, int? UserId);
