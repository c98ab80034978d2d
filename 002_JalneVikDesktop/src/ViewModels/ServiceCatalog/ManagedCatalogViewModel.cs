using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Catalog;
using Serilog;
using Keys = JalneVik.Core.L;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

// The ViewModel half of the shared catalog page: the header, the grid, search
// and the sheet dialog are bound to this one VM and to the abstract member
// strings below.
public abstract partial class ManagedCatalogViewModel<TRow>
    : Catalog.CatalogListViewModel<TRow> where TRow : class, ICatalogRow
{
    // Header: the dictionary keys the page/dialog pick their words from.
    protected abstract string TitleKey { get; }
    protected abstract string AddKey { get; }
    protected abstract string EditKey { get; }

    // Persistence, supplied by each concrete catalog.
    protected abstract Task<IEnumerable<TRow>> FetchAsync();
    protected abstract TRow NewRow();
    protected abstract TRow CopyOf(TRow row);
    protected abstract int IdOf(TRow row);
    protected abstract Task SaveAsync(TRow row);
    protected abstract Task<CatalogDeleteResult> DeleteAsync(TRow row);

    protected IServicesCatalogService? Service { get; }

    /// <summary>
    /// Falls back to the key itself when no localization service is registered or it returns null.
    /// </summary>
    internal static string L(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    // Resolves the shared services the same way every other VM does.
    protected ManagedCatalogViewModel()
    {
        Service = App.Services?.GetService(typeof(IServicesCatalogService)) as IServicesCatalogService;
        _dialogService = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
        _authService = App.Services?.GetService(typeof(IAuthService)) as IAuthService;
        // Computed once here, so CanManage keeps this value for the whole life of the view model.
        // It is false when there is no auth service or no current user.
        _canManage = _authService?.CurrentUser is { } user
                     && _authService.HasPermission(user, JalneVik.Core.Constants.PermissionKeys.ServicesCatalogManage);
        _dialogTitle = string.Empty;
        // Each visit makes a new view model, so entering the page reads the catalog afresh.
        _ = LoadAsync();
    }

    // Whether this session may change the catalog. The CRUD surface is bound to
    // this, so a reader sees no add/edit/delete controls at all. The commands
    // also re-check it, so a binding cannot be the only line of defence.
    public bool CanManage => _canManage;
    private readonly bool _canManage;

    // The permission as it stands for the current session right now.
    protected bool CanManageNow() =>
        _authService?.CurrentUser is { } user
        && _authService.HasPermission(user, JalneVik.Core.Constants.PermissionKeys.ServicesCatalogManage);

    // Returning the reason blocks the save and shows it. The default is the one
    // check every managed catalog shares: a row needs a name. Only ever reached
    // on save: loading existing rows goes straight to SetAll and never validates.
    protected virtual string? Validate(TRow row) =>
        string.IsNullOrWhiteSpace(row.Name) ? L(Keys.NameRequired) : null;

    // Anything a concrete catalog must settle before its rows can load.
    // No-op by default; awaited by LoadAsync before FetchAsync.
    protected virtual Task PrepareAsync() => Task.CompletedTask;

    // Re-entering the page reloads from the database; a failure is logged
    // rather than thrown.
    public async Task LoadAsync()
    {
        // Without the catalog service nothing loads, and the grid keeps whatever rows it already
        // had.
        if (Service is null) return;
        try
        {
            // Defaults are ensured, then the catalog prepares, and only then are rows fetched. A
            // failure at any step skips SetAll, so the previous rows stay shown.
            await Service.EnsureDefaultsAsync();
            await PrepareAsync();
            var rows = await FetchAsync();
            SetAll(rows);
        }
        catch (Exception ex)
        {
            Log.Error(ex, Keys.CatalogLoadFailed, GetType().Name);
        }
    }

    [ObservableProperty] private bool _isDialogOpen;
    [ObservableProperty] private TRow? _form;

    // Bound into the dialog header, so it must never be null from the start.
    [ObservableProperty] private string _dialogTitle;

    [RelayCommand]
    private void Add()
    {
        if (!CanManage) return;
        Form = NewRow();
        DialogTitle = L(AddKey);
        IsDialogOpen = true;
    }

    [RelayCommand]
    private void Edit(TRow row)
    {
        if (!CanManage) return;
        // The dialog edits the result of CopyOf rather than the grid row, and CloseDialog simply
        // drops it.
        Form = CopyOf(row);
        DialogTitle = L(EditKey);
        IsDialogOpen = true;
    }

    [RelayCommand]
    private void CloseDialog()
    {
        IsDialogOpen = false;
        Form = null;
    }

    [RelayCommand]
    private async Task SaveForm()
    {
        // Form is captured as row, so validation and the awaited save work on the same instance
        // even if Form is replaced meanwhile.
        if (Service is null || Form is not { } row) return;
        // And refused here too, not only as a missing button: a page still
        // holding an open dialog when the session changes must not write.
        if (!CanManageNow()) return;
        // Refused before saving: reported as the warning it is, and the dialog
        // stays open so the inputs can be corrected.
        if (Validate(row) is { } problem)
        {
            _dialogService?.ShowToast(L(TitleKey), problem, NotificationType.Warning);
            return;
        }
        try
        {
            await SaveAsync(row);
            // Closed only after a successful save. On an exception the catch skips this, and the
            // form stays open with its inputs.
            CloseDialog();
            _dialogService?.ShowToast(L(TitleKey), L(Keys.CatalogSaved), NotificationType.Success);
            // LoadAsync logs its own failures, so a failed reload after a good save shows no error
            // toast.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialogService?.ShowToast(L(TitleKey), ErrorMessages.Translate(ex), NotificationType.Error);
        }
    }

    [RelayCommand]
    private async Task DeleteRow(TRow? row)
    {
        // A row whose id is 0 is ignored before any prompt.
        if (Service is null || row is null || IdOf(row) == 0) return;
        if (!CanManageNow()) return;
        // With no dialog service there is no prompt, and the delete goes ahead.
        if (_dialogService is not null &&
            !await _dialogService.ShowConfirmationAsync(
                L(TitleKey),
                string.Format(L(Keys.CatalogDeleteConfirm), row.Name))) return;
        try
        {
            // A row still in use is deactivated instead of deleted, and the
            // operator is told so.
            var result = await DeleteAsync(row);
            // Any other result gets no toast. The list is reloaded either way.
            if (result == CatalogDeleteResult.Deactivated)
                _dialogService?.ShowToast(L(TitleKey), string.Format(L(Keys.CatalogDeactivated), row.Name), NotificationType.Information);
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialogService?.ShowToast(L(TitleKey), ErrorMessages.Translate(ex), NotificationType.Error);
        }
    }

    /// <summary>
    /// Lets subclasses report under the same catalog title as the built-in toasts.
    /// </summary>
    protected void Toast(string message, NotificationType type) =>
        _dialogService?.ShowToast(L(TitleKey), message, type);

    private readonly IDialogService? _dialogService;
    private readonly IAuthService? _authService;
}
