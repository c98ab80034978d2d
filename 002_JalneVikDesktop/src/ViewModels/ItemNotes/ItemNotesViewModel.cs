/*
 * Backs an editable list of item notes: it loads categories into a shared scope editor, then fills
 * Items with one row view model per stored note, inactive ones included. Each row gets this view
 * model as its owner and calls back into Save, Remove and CopyToCategory. HasItems follows the row
 * count after every load, add and remove. Services come from App.Services and may be null, in
 * which case loading, saving and deleting stop early and dialogs are skipped.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Resources.Localization;
using JalneVik.Desktop.Services;
using Serilog;

namespace JalneVik.Desktop.ViewModels.ItemNotes;

public partial class ItemNotesViewModel : ViewModelBase
{
    /// <summary>
    /// Each of these stays null when App.Services is null or has no such service; every use checks
    /// for null.
    /// </summary>
    private readonly IItemNoteService? _itemNoteService = App.Services?.GetService(typeof(IItemNoteService)) as IItemNoteService;
    private readonly ICategoryService? _categoryService = App.Services?.GetService(typeof(ICategoryService)) as ICategoryService;
    private readonly IDialogService? _dialogs = App.Services?.GetService(typeof(IDialogService)) as IDialogService;

    private readonly ObservableCollection<ItemNoteRowViewModel> _items = [];
    private readonly SectionScopeEditor _scope = new();

    /// <summary>
    /// LoadAsync is started without being awaited; its own catch logs failures, so none escape
    /// here.
    /// </summary>
    public ItemNotesViewModel()
    {
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    [ObservableProperty] private bool _hasItems;

    public ObservableCollection<ItemNoteRowViewModel> Items => _items;

    public SectionScopeEditor Scope => _scope;

    /// <summary>
    /// Returns the key itself when there is no localization service or Get yields null.
    /// </summary>
    internal static string L(string key) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
    internal string SectionName(int section) => _scope.SectionName(section);

    public async Task LoadAsync()
    {
        if (_itemNoteService is null) return;
        try
        {
            // Categories load before the rows; with no category service the scope gets an empty
            // list.
            _scope.Load(_categoryService is null ? [] : await _categoryService.GetAllAsync());

            // Inactive notes are listed too.
            var items = await _itemNoteService.GetAllAsync(includeInactive: true);

            // Clearing first makes a second load replace the rows rather than append to them.
            _items.Clear();
            foreach (var item in items)
                _items.Add(new ItemNoteRowViewModel(this, item));

            HasItems = _items.Count > 0;
        }
        catch (Exception ex)
        {
            Log.Error(ex, WindowTexts.ItemNote.LoadError);
        }
    }

    [RelayCommand]
    private void Add()
    {
        // A new row starts with no entity, so its Id is 0 until it is first saved.
        _items.Add(new ItemNoteRowViewModel(this, null));
        HasItems = true;
    }

    /// <summary>
    /// Checks run text, then cost, then price; the first failure shows a warning and nothing is
    /// stored.
    /// </summary>
    internal async Task Save(ItemNoteRowViewModel row)
    {
        if (_itemNoteService is null) return;
        if (string.IsNullOrWhiteSpace(row.Text))
            { _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), L(WindowTexts.ItemNote.TextRequired), NotificationType.Warning); return; }
        if (row.ParseCost() is null)
            { _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), L(WindowTexts.ItemNote.CostNumberHint), NotificationType.Warning); return; }
        if (row.ParsePrice() is null)
            { _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), L(WindowTexts.ItemNote.SalePriceNumberHint), NotificationType.Warning); return; }
        try
        {
            var entity = row.ToEntity();
            // An Id of 0 means the note was never stored, so it is created; the returned Id is
            // kept so the next save updates it.
            var saved = row.Id == 0 ? await _itemNoteService.CreateAsync(entity) : await _itemNoteService.UpdateAsync(entity);
            row.Id = saved.Id;
            _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), L(WindowTexts.ItemNote.Saved), NotificationType.Success);
        }
        catch (Exception ex) { _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), ex.Message, NotificationType.Error); }
    }
    internal async Task Remove(ItemNoteRowViewModel row)
    {
        // A row with Id 0 was never stored, so it is dropped from the list without confirmation or
        // a service call.
        if (row.Id != 0)
        {
            if (_itemNoteService is null) return;
            // With no dialog service the delete goes ahead without asking.
            if (_dialogs is not null && !await _dialogs.ShowConfirmationAsync(L(WindowTexts.ItemNote.Title), string.Format(L(WindowTexts.ItemNote.ConfirmDelete), row.Text)))
                return;
            // If the delete fails the row stays in the list.
            try { await _itemNoteService.DeleteAsync(row.Id); } catch (Exception ex) { _dialogs?.ShowToast(L(WindowTexts.ItemNote.Title), ex.Message, NotificationType.Error); return; }
        }
        _items.Remove(row);
        HasItems = _items.Any();
    }
    /// <summary>
    /// The heading uses the trimmed row text, or the note title when the text is blank; the chosen
    /// decisions are handed back to the row.
    /// </summary>
    internal void CopyToCategory(ItemNoteRowViewModel row)
        => _scope.Open(
            string.Format(L(row.IncludeAllItems ? WindowTexts.ItemNote.CopyAllItemsToCategory : WindowTexts.ItemNote.CopyToCategory), string.IsNullOrWhiteSpace(row.Text) ? L(WindowTexts.ItemNote.Title) : row.Text.Trim()),
            L(row.IncludeAllItems ? WindowTexts.ItemNote.ApplyAllItems : WindowTexts.ItemNote.ApplySelected),
            row.IncludeAllItems,
            row.Decisions,
            screenDecisions => row.ApplyDecisions(screenDecisions));
}
