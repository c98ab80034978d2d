/*
 * Shows the brand list and runs its add, edit, save and delete flow through the catalog service.
 * Rows load when the view model is created and reload after each successful save or delete. Add
 * and edit share one dialog bound to Form. When a service from App.Services is missing, the steps
 * that need it do nothing.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class BrandsViewModel : CatalogListViewModel<BrandRowViewModel>
{
    /// <summary>
    /// Returns the key itself when no localization service is registered or it returns null.
    /// </summary>
    internal static string T(string key) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    private readonly IClothingCatalogService? _catalogService = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
    private readonly IDialogService? _dialog = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
    private readonly IAuthService? _authService = App.Services?.GetService(typeof(IAuthService)) as IAuthService;
    private readonly bool _canManage;

    [ObservableProperty] private bool _isDialogOpen;
    [ObservableProperty] private BrandRowViewModel? _form;
    [ObservableProperty] private string _dialogTitle = string.Empty;

    public BrandsViewModel()
    {
        var user = _authService?.CurrentUser;
        // Without a signed-in user the page is read-only; the permission is read only here, so a
        // later login change does not affect this instance.
        _canManage = user != null && _authService!.HasPermission(user, PermissionKeys.ClothingCatalogManage);
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    public bool CanManage => _canManage;

    public async Task LoadAsync()
    {
        if (_catalogService == null) return;
        try
        {
            // Inactive brands are loaded too; a failure is only logged, and this call then leaves
            // the rows as they were.
            var rows = await _catalogService.GetBrandsAsync(includeInactive: true);
            SetAll(rows.Select(ev => new BrandRowViewModel(this, ev)));
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, LocalizationKeys.Brands_LoadFailed);
        }
    }

    [RelayCommand]
    private void Add()
    {
        if (!CanManage) return;
        Form = new BrandRowViewModel(this);
        DialogTitle = T(LocalizationKeys.Brands_DialogAddTitle);
        IsDialogOpen = true;
    }

    internal void Edit(BrandRowViewModel row)
    {
        if (!CanManage) return;
        // The dialog edits a copy built from the row's entity, so cancelling leaves the listed row
        // unchanged until the next reload.
        Form = new BrandRowViewModel(this, row.ToEntity());
        DialogTitle = T(LocalizationKeys.Brands_DialogEditTitle);
        IsDialogOpen = true;
    }

    [RelayCommand]
    private void CloseDialog()
    {
        IsDialogOpen = false;
        Form = null;
    }

    [RelayCommand]
    private async Task SaveFormAsync()
    {
        // Taken into a local so the checks and the save use the same form even if Form changes
        // during the await.
        var form = Form;
        if (_catalogService == null || form == null) return;
        if (string.IsNullOrWhiteSpace(form.Name))
        {
            _dialog?.ShowToast(T(LocalizationKeys.Catalog_FormOp), T(LocalizationKeys.Brands_BrandNameRequired), NotificationType.Warning);
            return;
        }
        try
        {
            await _catalogService.SaveBrandAsync(form.ToEntity());
            // The dialog closes only after a successful save; on an error it stays open with its
            // input so the user can retry.
            CloseDialog();
            _dialog?.ShowToast(T(LocalizationKeys.Catalog_FormOp), T(LocalizationKeys.Brands_BrandSaved), NotificationType.Success);
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialog?.ShowToast(T(LocalizationKeys.Catalog_FormOp), ex.Message, NotificationType.Error);
        }
    }

    internal async Task DeleteAsync(BrandRowViewModel row)
    {
        // Unsaved rows (Id 0) have nothing to delete. With no dialog service, the delete runs
        // without asking for confirmation.
        if (_catalogService == null || row.Id == 0 || !CanManage) return;
        if (_dialog != null)
        {
            var confirmed = await _dialog.ShowConfirmationAsync(T(LocalizationKeys.Catalog_FormOp), string.Format(T(LocalizationKeys.Brands_DeleteConfirmMessage), row.Name));
            if (!confirmed) return;
        }
        try
        {
            var result = await _catalogService.DeleteBrandAsync(row.Id);
            // Only a Deleted result shows a toast; every other result just reloads the list.
            if (result == CatalogDeleteResult.Deleted)
            {
                _dialog?.ShowToast(T(LocalizationKeys.Catalog_FormOp), string.Format(T(LocalizationKeys.Brands_BrandDeleted), row.Name), NotificationType.Information);
            }
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialog?.ShowToast(T(LocalizationKeys.Catalog_FormOp), ex.Message, NotificationType.Error);
        }
    }
}
