/*
 * Backs the size-group catalog screen and defines the option and filter types used by a variant
 * grid's size and color filters. SizesViewModel reloads every group, inactive ones included, after
 * each change and hands the rows to the base list through SetAll. Add and Edit fill Form and open
 * the dialog; SaveFormAsync checks the form, saves it, closes the dialog and reloads.
 * VariantSizeFilter holds its options and runs a callback whenever the selection changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using static JalneVik.Desktop.Strings;
using System.Collections.ObjectModel;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class SizesViewModel : CatalogListViewModel<SizeGroupRowViewModel>
{
    /// <summary>
    /// The services are looked up once, as fields are initialized; each is null when App.Services
    /// is null or lacks the service, so every method checks before using them.
    /// </summary>
    private readonly IClothingCatalogService? _service = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
    private readonly IDialogService? _dialogs = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
    private readonly IAuthService? _auth = App.Services?.GetService(typeof(IAuthService)) as IAuthService;
    private readonly bool _canManage;

    [ObservableProperty] private bool _isDialogOpen;
    [ObservableProperty] private SizeGroupRowViewModel? _form;
    [ObservableProperty] private string _dialogTitle = string.Empty;

    public SizesViewModel()
    {
        var me = _auth?.CurrentUser;
        // Permission is read once at construction, so a later change of user or rights does not
        // affect this instance.
        _canManage = me != null && _auth!.HasPermission(me, JalneVik.Core.Constants.PermissionKeys.ClothingCatalogManage);
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    /// <summary>
    /// Falls back to the key itself when no localization service is registered or when Get returns
    /// null.
    /// </summary>
    internal static string Localize(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public bool CanManage => _canManage;

    public async Task LoadAsync()
    {
        if (_service == null) return;
        try
        {
            // Defaults are ensured before reading, so the list already contains them the first
            // time it loads.
            await _service.EnsureDefaultsAsync();
            var all = await _service.GetSizeGroupsAsync(includeInactive: true);
            SetAll(all.Select(Map));
        }
        catch (Exception ex)
        {
            // Load failures are only logged; the rows already shown stay as they were.
            Serilog.Log.Error(ex, Loc.lpi_ui_load_failed);
        }
    }

    [RelayCommand] private void Add()
    {
        if (!_canManage) return;
        Form = new SizeGroupRowViewModel(this, null);
        DialogTitle = Localize("Catalog.Size.Add");
        IsDialogOpen = true;
    }
    internal void Edit(SizeGroupRowViewModel g)
    {
        if (!_canManage) return;
        // The form is a new row view model built from the entity that g.ToEntity() returns, not
        // the row object that is displayed in the list.
        Form = new SizeGroupRowViewModel(this, g.ToEntity());
        DialogTitle = Localize("Catalog.Size.Edit");
        IsDialogOpen = true;
    }
    [RelayCommand] private void CloseDialog() { IsDialogOpen = false; Form = null; }

    [RelayCommand]
    private async Task SaveFormAsync()
    {
        var form = Form;
        if (_service == null || form == null) return;
        if (string.IsNullOrWhiteSpace(form.Name))
        { _dialogs?.ShowToast(Loc.pxT_notifications, Localize("Common.Validation.NameRequired"), NotificationType.Warning); return; }
        // Text still typed in the new-sizes box is added first, so a group whose sizes exist only
        // in that box passes the check that follows.
        if (!string.IsNullOrWhiteSpace(form.NewSizesText)) form.AddSizesCommand.Execute(null);
        if (form.Sizes.Count == 0)
        { _dialogs?.ShowToast(Loc.pxT_notifications, Localize("Catalog.Size.NeedsSizes"), NotificationType.Warning); return; }
        try
        {
            await _service.SaveSizeGroupAsync(form.ToEntity());
            // The dialog closes only after the save succeeds; on an exception it stays open with
            // its input and an error toast appears.
            CloseDialog();
            _dialogs?.ShowToast(Loc.pxT_notifications, Loc.lpi_ui_saved, NotificationType.Success);
            await LoadAsync();
        }
        catch (Exception ex) { _dialogs?.ShowToast(Loc.pxT_notifications, ex.Message, NotificationType.Error); }
    }

    internal async Task CopyAsync(SizeGroupRowViewModel g)
    {
        // Rows with Id 0 and users without the manage permission are ignored.
        if (_service == null || g.Id == 0 || !_canManage) return;
        try
        {
            await _service.CopySizeGroupAsync(g.Id, string.Format(Localize("Catalog.Size.CopyName"), g.Name));
            await LoadAsync();
        }
        catch (Exception ex) { _dialogs?.ShowToast(Loc.pxT_notifications, ex.Message, NotificationType.Error); }
    }
    internal async Task DeleteAsync(SizeGroupRowViewModel g)
    {
        if (_service == null || g.Id == 0 || !_canManage) return;
        // The group is deleted only when the user confirms.
        if (_dialogs != null && !await _dialogs.ShowConfirmationAsync(Loc.pxT_notifications, string.Format(Localize("Catalog.Size.DeleteConfirm"), g.Name)))
            return;
        try
        {
            // A toast appears only for CatalogDeleteResult.Deleted; for any other result the list
            // is still reloaded, but no message is shown.
            if (await _service.DeleteSizeGroupAsync(g.Id) == CatalogDeleteResult.Deleted)
                _dialogs?.ShowToast(Loc.pxT_notifications, string.Format(Localize("Catalog.DeletedToast"), g.Name), NotificationType.Information);
            await LoadAsync();
        }
        catch (Exception ex) { _dialogs?.ShowToast(Loc.pxT_notifications, ex.Message, NotificationType.Error); }
    }

    private SizeGroupRowViewModel Map(SizeGroup g) => new(this, g);
}

/// <summary>One entry of the variant grid's size filter — a concrete size, or `isAll` for "every size".</summary>
public sealed class VariantSizeOption
{
    public VariantSizeOption(int id, string name, bool isAll = false) { Id = id; Name = name; IsAll = isAll; }

    public int Id { get; }
    public string Name { get; }
    public bool IsAll { get; }
}

/// <summary>The size dimension of the variant grid's filter bar.</summary>
public partial class VariantSizeFilter : ObservableObject
{
    private readonly ObservableCollection<VariantSizeOption> _options = [];
    private readonly Action _changed;
    private readonly string _label;

    public VariantSizeFilter(string label, IEnumerable<VariantSizeOption> options, Action changed)
    {
        _label = label;
        _changed = changed;
        foreach (var o in options) Options.Add(o);
        // Setting the field rather than the property skips OnSelectedChanged, so the callback does
        // not run during construction; options must contain at least one entry, and the first one
        // is selected.
        _selected = Options[0];
    }

    public string Label => _label;
    public ObservableCollection<VariantSizeOption> Options => _options;
    /// <summary>
    /// False when nothing is selected or when the "every size" entry is selected; for example,
    /// choosing a concrete size with IsAll false makes it true.
    /// </summary>
    public bool IsActive => Selected != null && !Selected.IsAll;

    [ObservableProperty]
    private VariantSizeOption? _selected;

    partial void OnSelectedChanged(VariantSizeOption? value) => _changed();
}

/// <summary>One entry of the variant grid's color filter — a concrete color, or `isAll` for "every color".</summary>
public sealed class VariantColorOption
{
    public VariantColorOption(int id, string name, Avalonia.Media.IBrush? brush, bool isAll = false)
    {
        Id = id; Name = name; Brush = brush; IsAll = isAll;
    }

    public int Id { get; }
    public string Name { get; }
    public Avalonia.Media.IBrush? Brush { get; }
    public bool IsAll { get; }
    /// <summary>
    /// True only for options built with a brush.
    /// </summary>
    public bool HasColor => Brush != null;
}
