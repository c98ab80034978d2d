using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Painting;
using JalneVik.Desktop.Printing;
using JalneVik.Desktop.ViewModels.Shared;
using JalneVik.Desktop.Services;
using SkiaSharp;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using QuestPDF.Previewer;
using JalneVik.Desktop.ViewModels.Reports;

namespace JalneVik.Desktop.ViewModels.Settings;

/// <summary>
/// Manages system settings loading, editing, validation, and persistence in the desktop UI.
/// </summary>
public partial class GeneralSettingsViewModel : ViewModelBase
{
    private readonly ShellViewModel _shell;
    private readonly IJalneVikApiClient? _apiClient;
    private readonly TranslationManager _translationManager;
    private readonly IPrinterService _printerService;
    private readonly IDesktopPathService _desktopPathService;
    private bool _hasPendingLanguageChangePopup;
    /// <summary>
    /// "en" is the initial pending language code while no language-change popup is pending.
    /// </summary>
    private string _pendingLanguageChangeCode = "en";
    /// <summary>
    /// This starts as an empty list, never null.
    /// </summary>
    private List<JalneVik.Core.Models.DashboardMetricCardSetting> _availableDashboardMetricCardSettings = new();
    public GeneralSettingsViewModel(
        ShellViewModel shell,
        IJalneVikApiClient? apiClient = null,
        TranslationManager? translationManager = null,
        IPrinterService? printerService = null,
        IDesktopPathService? desktopPathService = null
        )
    {
        _shell = shell;
        _apiClient = apiClient;
        // Each collaborator falls back to a default instance when none is injected, so the view
        // model can be built from just a shell. _apiClient has no fallback and may stay null.
        _translationManager = translationManager ?? TranslationManager.Instance;
        _printerService = printerService ?? new PrinterService();
        _desktopPathService = desktopPathService ?? new DesktopPathService();
        // This task is discarded. The constructor does not wait for it, so the lines below read
        // AvailableLanguages and continue whether or not initialization has finished.
        _ = _translationManager.InitializeAsync();
        // Both staff-admin and idle-logout switches start enabled for a new instance.
        IsBusinessOwnerAdminEnabled = true;
        IsIdleAutoLogoutEnabled = true;
        // The base URL shown in settings is the normalized form of the built-in constant, not the
        // raw value.
        ApiBaseUrl = NormalizeApiBaseUrl(Constants.BaseUrl);
        // The printer type starts as the literal "unknown" rather than null.
        ReceiptPrinterType = "unknown";
        AvailableAppearanceModes = ["Light", "Dark", "System"];
        AvailableLanguages = _translationManager.AvailableLanguages
            .Select(language => new TranslationLanguageOption(language))
            .ToList();
        // This runs last, after every default above has been assigned.
        UpdateLicenseMeta();
    }

    /// <summary>
    /// Gets or sets the business name.
    /// </summary>
    [ObservableProperty]
    public partial string? BusinessName { get; set; }

    /// <summary>
    /// Gets a value indicating whether a business name is set.
    /// </summary>
    public bool HasBusinessName => !string.IsNullOrWhiteSpace(BusinessName);

    /// <summary>
    /// Gets or sets the business address.
    /// </summary>
    [ObservableProperty]
    public partial string? BusinessAddress { get; set; }

    /// <summary>
    /// Gets or sets the business icon path.
    /// </summary>
    [ObservableProperty]
    public partial string? BusinessIconPath { get; set; }

    /// <summary>
    /// Gets or sets the selected business nature.
    /// </summary>
    [ObservableProperty]
    public partial string? BusinessNature { get; set; }

    /// <summary>
    /// Receipt printer paper width - 80mm when set, otherwise 58mm.
    /// </summary>
    [ObservableProperty]
    public partial bool IsReceiptPaperWidth80mm { get; set; }

    /// <summary>
    /// Gets or sets the receipt printer metadata.
    /// </summary>
    [ObservableProperty]
    public partial string? ReceiptPrinterMetadata { get; set; }

    /// <summary>
    /// Gets the available languages for printing.
    /// </summary>
    public IReadOnlyList<PrintLanguageChoice> PrintLanguageChoices => MultilingualReceipt.AvailableLanguages
        .Select(code => new PrintLanguageChoice(code, GetPrintLanguageDisplayName(code), GetPrintLanguageScript(code)))
        .ToList();

    /// <summary>
    /// Every print-type language starts as English/Latin. PrintLanguageChoices builds a new list on
    /// each read, so these defaults are separate instances from that list's items.
    /// </summary>
    [ObservableProperty]
    public partial PrintLanguageChoice ReceiptPrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    [ObservableProperty]
    public partial PrintLanguageChoice ShelfTagPrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    [ObservableProperty]
    public partial PrintLanguageChoice LabelPrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    [ObservableProperty]
    public partial PrintLanguageChoice JewelryPrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    [ObservableProperty]
    public partial PrintLanguageChoice A4PrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    [ObservableProperty]
    public partial PrintLanguageChoice PdfPrintLanguageChoice { get; set; } = new("en", "English", "Latin");

    /// <summary>
    /// Gets or sets the receipt printer type.
    /// </summary>
    [ObservableProperty]
    public partial string? ReceiptPrinterType { get; set; }

    [ObservableProperty]
    public partial bool IsCurrentPageColored { get; set; }

    [ObservableProperty]
    public partial bool ShowInvoiceSizeOption { get; set; }

    [ObservableProperty]
    public partial bool PrintA4InvoiceHalfPage { get; set; }

    [ObservableProperty]
    public partial bool ReceiptUseDefaultBottomMargin { get; set; }

    /// <summary>
    /// This margin sits beside ReceiptUseDefaultBottomMargin and starts at 0 until it is assigned.
    /// </summary>
    [ObservableProperty]
    public partial double ReceiptBottomMargin { get; set; }

    [ObservableProperty]
    public partial bool PrintA4UseColor { get; set; }

    /// <summary>
    /// Gets or sets whether business owners/admins can manually grant admin rights to standard staff.
    /// </summary>
    [ObservableProperty]
    public partial bool IsBusinessOwnerAdminEnabled { get; set; }

    /// <summary>
    /// Gets or sets whether inactive sessions should be logged out automatically.
    /// </summary>
    [ObservableProperty]
    public partial bool IsIdleAutoLogoutEnabled { get; set; }

    /// <summary>
    /// Metric card selection payload used by Reports dashboard.
    /// </summary>
    [ObservableProperty]
    public partial string? DashboardMetricCardSelectionJson { get; set; }
}
