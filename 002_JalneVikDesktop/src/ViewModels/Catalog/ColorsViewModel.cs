/*
 * Backs a product-color catalog screen: it loads color rows from the clothing catalog service,
 * opens an add or edit dialog around a form row, validates and saves that form, and deletes colors
 * after confirmation, reloading the list after each save or removal. Services come from
 * App.Services and may each be null, so loading, saving and removing return early without the
 * catalog service. Edit rights are read once at construction and gate adding, editing and
 * removing. It also defines a fixed palette of color presets and a size chip that hands its own
 * removal back to its owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using Serilog;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class ColorsViewModel : CatalogListViewModel<ColorRowViewModel>
{
    private readonly bool _canManage;

    [ObservableProperty] private bool _isDialogOpen;
    [ObservableProperty] private ColorRowViewModel? _form;

    /// <summary>
    /// Falls back to the key itself when no localization service is registered or it returns null.
    /// </summary>
    internal static string Translate(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    private readonly IClothingCatalogService? _service = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
    private readonly IDialogService? _dialog = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
    private readonly IAuthService? _auth = App.Services?.GetService(typeof(IAuthService)) as IAuthService;

    [ObservableProperty] private string _dialogTitle = string.Empty;

    public ColorsViewModel()
    {
        var user = _auth?.CurrentUser;
        // Computed once, so a later change of user or permissions is not reflected in CanManage;
        // with no current user, managing is denied.
        _canManage = user != null && _auth!.HasPermission(user, PermissionKeys.ClothingCatalogManage);
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    public bool CanManage => _canManage;

    public async Task LoadAsync()
    {
        if (_service == null) return;
        try
        {
            // Defaults are ensured before every read, and the rows built from the result replace
            // the whole list through SetAll.
            await _service.EnsureDefaultsAsync();
            var colors = await _service.GetColorsAsync(true);
            SetAll(colors.Select(ToRow));
        }
        catch (Exception ex) { Log.Error(ex, "ColorsViewModel.LoadAsync failed"); }
    }

    [RelayCommand]
    private void Add()
    {
        if (!CanManage) return;
        // A null entity gives an empty form for a new color, whereas Edit builds the form from the
        // listed row's entity.
        Form = new ColorRowViewModel(this, null);
        DialogTitle = Translate(LocalizationKeys.ColorsTitleAdd);
        IsDialogOpen = true;
    }

    internal void Edit(ColorRowViewModel color)
    {
        if (!CanManage) return;
        Form = new ColorRowViewModel(this, color.ToEntity());
        DialogTitle = Translate(LocalizationKeys.ColorsTitleEdit);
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
        // Captured locally because CloseDialog sets Form to null partway through this method.
        var form = Form;
        if (_service == null || form == null) return;
        if (string.IsNullOrWhiteSpace(form.Name))
        {
            _dialog?.ShowToast(Translate(LocalizationKeys.SizesDialogTitle), Translate(LocalizationKeys.ColorsValidationNameRequired), NotificationType.Warning);
            return;
        }

        try
        {
            await _service.SaveColorAsync(form.ToEntity());
            // The dialog closes only after the save succeeds; on failure it stays open with its
            // values and the exception message is shown.
            CloseDialog();
            _dialog?.ShowToast(Translate(LocalizationKeys.SizesDialogTitle), Translate(LocalizationKeys.ColorsRecordSaved), NotificationType.Success);
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialog?.ShowToast(Translate(LocalizationKeys.SizesDialogTitle), ex.Message, NotificationType.Error);
        }
    }

    internal async Task RemoveAsync(ColorRowViewModel color)
    {
        // A row with Id 0 is skipped, since there is no stored record to delete.
        if (_service == null || color.Id == 0 || !CanManage) return;
        // Without a dialog service the deletion goes ahead with no confirmation.
        if (_dialog != null && !await _dialog.ShowConfirmationAsync(Translate(LocalizationKeys.SizesDialogTitle), string.Format(Translate(LocalizationKeys.ColorsDeleteConfirm), color.Name))) return;

        try
        {
            var result = await _service.DeleteColorAsync(color.Id);
            // Only the deactivated outcome is announced; any other result just reloads the list.
            if (result == CatalogDeleteResult.Deactivated)
                _dialog?.ShowToast(Translate(LocalizationKeys.SizesDialogTitle), string.Format(Translate(LocalizationKeys.ColorsDeactivated), color.Name), NotificationType.Information);
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialog?.ShowToast(Translate(LocalizationKeys.SizesDialogTitle), ex.Message, NotificationType.Error);
        }
    }

    private ColorRowViewModel ToRow(ProductColor entity) => new(this, entity);
}

/// <summary>A curated color preset with its solid brush for swatches and pickers.</summary>
public sealed class PresetColor
{
    public PresetColor(string hex)
    {
        // Parse throws on a string it cannot read, so every preset string must be a valid color;
        // the brush is created once per preset.
        Color = Avalonia.Media.Color.Parse(hex);
        Hex = hex;
        Brush = new SolidColorBrush(Color);
    }

    public Avalonia.Media.Color Color { get; }
    public string Hex { get; }
    public IBrush Brush { get; }

    /// <summary>
    /// Built once when the type is first used, giving 24 presets in this order.
    /// </summary>
    public static readonly IReadOnlyList<PresetColor> All = new[]
    {
        "#1565C0", "#16A34A", "#D4AF37", "#B45309", "#DC2626", "#EA580C", "#CA8A04",
        "#65A30D", "#059669", "#0F766E", "#0891B2", "#0284C7", "#2563EB", "#4F46E5",
        "#7C3AED", "#C026D3", "#DB2777", "#E11D48", "#78716C", "#44403C", "#64748B",
        "#334155", "#171717", "#F5F5F4"
    }.Select(h => new PresetColor(h)).ToList();
}

public partial class SizeChipViewModel : ObservableObject
{
    private readonly Action<SizeChipViewModel> _remove;

    [ObservableProperty] private string _name = string.Empty;
    private int _id;

    /// <summary>
    /// The owner supplies the removal callback, and the Remove command passes this chip to it.
    /// </summary>
    public SizeChipViewModel(Action<SizeChipViewModel> remove) => _remove = remove;

    public int Id { get => _id; set => _id = value; }

    [RelayCommand]
    private void Remove() => _remove(this);
}
