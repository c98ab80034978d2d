/*
 * Fills the expense categories, then the expenses a page at a time through LoadNextPageAsync, with
 * ReloadAsync starting again from page one. The add and delete commands each run through RunAsync,
 * which puts any exception's message in ErrorMessage. Adding or deleting an expense reads the list
 * again from the first page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Expenses;

/// <summary>
/// Expenses screen: the expense categories, and the expenses list read a page at a time with a
/// form to add one.
/// </summary>
public partial class AdditionalExpensesViewModel : ViewModelBase
{
    private const int PageSize = 25;
    private readonly IExpenseService _expenseService;
    private readonly IAuthService _authService;
    /// <summary>
    /// _page counts the pages read so far, and _totalCount is the total that the last page's answer
    /// gave.
    /// </summary>
    private int _page;
    private int _totalCount;

    public ObservableCollection<AdditionalExpense> Expenses { get; } = new();
    public ObservableCollection<ExpenseCategory> Categories { get; } = new();

    [ObservableProperty]
    private decimal _totalAmount;

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private string _newCategoryName = string.Empty;

    [ObservableProperty]
    private ExpenseCategory? _selectedCategory;

    [ObservableProperty]
    private decimal _amount;

    [ObservableProperty]
    private DateTime? _date = DateTime.Today;

    [ObservableProperty]
    private string _notes = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    public AdditionalExpensesViewModel(IExpenseService expenseService, IAuthService authService)
    {
        _expenseService = expenseService;
        _authService = authService;
    }

    public async Task InitializeAsync()
    {
        Categories.Clear();
        foreach (var c in await _expenseService.GetCategoriesAsync()) Categories.Add(c);
        // ??= keeps a category chosen earlier. With no categories it stays null, and
        // AddExpenseAsync then does nothing.
        SelectedCategory ??= Categories.FirstOrDefault();
        await ReloadAsync();
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        _page = 0;
        _totalCount = 0;
        Expenses.Clear();
        await LoadNextPageAsync();
    }

    /// <summary>
    /// Page 0 always allows the first read. After that, more pages load while fewer items are
    /// listed than the total: with a total of 60, Count 50 after two pages allows a third, and
    /// Count 60 after it stops.
    /// </summary>
    private bool CanLoadNextPage() => _page == 0 || Expenses.Count < _totalCount;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private async Task LoadNextPageAsync()
    {
        var page = await _expenseService.QueryExpensesAsync(new ExpenseListQuery { Search = SearchText, Page = _page + 1, PageSize = PageSize });
        _page++;
        _totalCount = page.TotalCount;
        // Each page's answer sets TotalAmount again, so the value from the last page read is the
        // one shown.
        TotalAmount = page.TotalAmount;
        foreach (var e in page.Items) Expenses.Add(e);
        // CanLoadNextPage reads plain fields, so the button only rechecks it when told to here.
        LoadNextPageCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private async Task AddCategoryAsync()
    {
        // A blank or whitespace-only name is ignored, with no message.
        if (string.IsNullOrWhiteSpace(NewCategoryName)) return;
        await RunAsync(async () =>
        {
            var category = await _expenseService.AddCategoryAsync(NewCategoryName.Trim());
            // A name already there (any letter case) comes back as the stored category: it is selected, not listed again.
            if (category != null) { if (Categories.All(c => c.Id != category.Id)) Categories.Add(category); SelectedCategory = Categories.First(c => c.Id == category.Id); }
            NewCategoryName = string.Empty;
        });
    }

    [RelayCommand]
    private async Task DeleteCategoryAsync(ExpenseCategory? category)
    {
        if (category == null) return;
        await RunAsync(async () =>
        {
            // The category leaves the list only when the service reports the delete done.
            if (await _expenseService.DeleteCategoryAsync(category.Id)) Categories.Remove(category);
        });
    }

    [RelayCommand]
    private async Task AddExpenseAsync()
    {
        // A zero or negative amount, or no chosen category, returns without a message.
        if (Amount <= 0 || SelectedCategory == null) return;
        await RunAsync(async () =>
        {
            // A cleared date falls back to the current time, and the category is passed by its
            // name.
            await _expenseService.AddExpenseAsync(Amount, Date ?? DateTime.Now, SelectedCategory.Name, Notes, _authService.CurrentUser?.Id);
            Amount = 0;
            Notes = string.Empty;
            await ReloadAsync();
        });
    }

    [RelayCommand]
    private async Task DeleteExpenseAsync(AdditionalExpense? expense)
    {
        if (expense == null) return;
        await RunAsync(async () =>
        {
            if (await _expenseService.DeleteExpenseAsync(expense.Id)) await ReloadAsync();
        });
    }

    private async Task RunAsync(Func<Task> action)
    {
        // Clearing first means a call that succeeds hides the error left by an earlier one; errors
        // are not thrown on.
        ErrorMessage = null;
        try { await action(); }
        catch (Exception ex) { ErrorMessage = ex.Message; }
    }
}
