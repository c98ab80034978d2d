/*
 * Backs a settings screen for weighed-item barcodes: it mirrors a ScaleBarcodeConfig into bindable
 * properties, validates the template or regex as the user edits, parses a sample barcode live and
 * saves on its own after a pause. Edits flow through the generated change hooks into
 * OnFormatFieldsChanged or OnFormatFieldsAffectTest, which refresh PatternError, rerun the test
 * and restart a 700 ms debounce that ends in SaveAsync. Hand-edited format fields also switch the
 * preset to Custom. The _ignoreChanges flag is shared by all hooks, so bulk loads from stored
 * settings or a preset don't cascade into preset switches, tests or saves. Unsaved changes are
 * found by comparing a serialized snapshot of the last loaded or saved config with the current
 * one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Scale;
using JalneVik.Desktop.Localization;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.ViewModels.Settings;

public partial class ScaleSettingsViewModel : ViewModelBase
{
    private readonly ILocalizationService _localizationService;
    private readonly ISettingsService _settingsService;
    private readonly IProductService _productService;
    private readonly IDialogService _dialogService;
    private readonly IErrorTranslationService _errorTranslationService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Incremented by each RunTestAsync call; a run whose captured version no longer matches has
    /// been superseded, so it drops its product lookup result instead of overwriting a newer one.
    /// </summary>
    private int _testVersion;

    /// <summary>
    /// Starts true so the property assignments made by the constructor's LoadFromConfig don't
    /// trigger preset switching, tests or saves; the constructor clears it once the baseline
    /// snapshot is taken.
    /// </summary>
    private bool _ignoreChanges = true;
    /// <summary>
    /// Serialized config as last loaded or successfully saved; HasChanges compares against it, so
    /// it must be refreshed after every load and save.
    /// </summary>
    private string _loadedConfigJson = string.Empty;

    public ObservableCollection<ScaleOption> PresetOptions { get; } = new();
    public ObservableCollection<ScaleOption> WeightUnitOptions { get; } = new();
    public ObservableCollection<ScaleOption> PriceModeOptions { get; } = new();
    /// <summary>
    /// Offers 0 through 6 decimals, since Enumerable.Range(0, 7) yields seven values starting at 0.
    /// </summary>
    public ObservableCollection<int> DecimalOptions { get; } = new(Enumerable.Range(0, 7));

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private bool _isEnabled;
    [ObservableProperty] private ScaleOption? _selectedPreset;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private string _template = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges)), NotifyPropertyChangedFor(nameof(IsTemplateMode))]
    private bool _useRegex;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private string _pattern = string.Empty;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private ScaleOption? _selectedWeightUnit;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private int _weightDecimals = 3;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private int _priceDecimals = 2;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private bool _validateEan13Checksum;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private bool _trimPluLeadingZeros = true;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasChanges))] private ScaleOption? _selectedPriceMode;

    [ObservableProperty] private string _testInput = string.Empty;
    [ObservableProperty] private string _testResult = string.Empty;
    [ObservableProperty] private bool _testSucceeded;
    [ObservableProperty] private string _testProduct = string.Empty;
    [ObservableProperty] private string _patternError = string.Empty;
    [ObservableProperty] private bool _isSaving;
    /// <summary>
    /// Each ScheduleTest cancels and replaces this source, so only the last edit within a 700 ms
    /// window leads to a save.
    /// </summary>
    private CancellationTokenSource? _testCts;

    public bool IsTemplateMode => !UseRegex;
    public bool HasPatternError => !string.IsNullOrEmpty(PatternError);
    public bool HasTestFailure => !string.IsNullOrEmpty(TestResult) && !TestSucceeded;
    public bool HasTestProduct => !string.IsNullOrEmpty(TestProduct);
    /// <summary>
    /// Requires a signed-in user who holds the SettingsManage permission; the debounced auto-save
    /// checks this before writing.
    /// </summary>
    public bool CanEdit => _authService.CurrentUser != null && _authService.HasPermission(_authService.CurrentUser, JalneVik.Core.Constants.PermissionKeys.SettingsManage);
    /// <summary>
    /// Rebuilds and serializes the whole config on every read, so setting a field back to its
    /// loaded value clears the dirty state; template and pattern are trimmed in ToConfig, so
    /// whitespace at their ends never counts as a change.
    /// </summary>
    public bool HasChanges => _loadedConfigJson != ScaleBarcodeSettings.Serialize(ToConfig());

    public ScaleSettingsViewModel(
        ISettingsService settingsService,
        IProductService productService,
        IDialogService dialogService,
        ILocalizationService localizationService,
        IErrorTranslationService errorTranslationService,
        IAuthService authService)
    {
        _localizationService = localizationService;
        _settingsService = settingsService;
        _productService = productService;
        _dialogService = dialogService;
        _errorTranslationService = errorTranslationService;
        _authService = authService;

        // Presets come first, then a Custom entry that OnFormatFieldsChanged selects whenever the
        // user edits a format field by hand.
        foreach (var preset in ScaleBarcodePresets.All)
            PresetOptions.Add(new ScaleOption(preset.Id, T(preset.NameKey)));
        PresetOptions.Add(new ScaleOption(ScaleBarcodePresets.CustomId, T(TKeys.Scale_PresetCustom)));

        WeightUnitOptions.Add(new ScaleOption(ScaleWeightUnit.Kilogram.ToString(), T(TKeys.Scale_WeightUnitKg)));
        WeightUnitOptions.Add(new ScaleOption(ScaleWeightUnit.Gram.ToString(), T(TKeys.Scale_WeightUnitGrams)));
        PriceModeOptions.Add(new ScaleOption(ScalePriceMode.IgnoreCodePrice.ToString(), T(TKeys.Scale_PriceModeTotal)));
        PriceModeOptions.Add(new ScaleOption(ScalePriceMode.UseCodePrice.ToString(), T(TKeys.Scale_PriceModePerKg)));
        PriceModeOptions.Add(new ScaleOption(ScalePriceMode.UseCodePriceWithWarning.ToString(), T(TKeys.Scale_PriceModePerGram)));

        // Fills the form synchronously from the settings currently held in memory and snapshots
        // that as the baseline; change handling is enabled only after the snapshot, and the
        // asynchronous reload below may replace both.
        LoadFromConfig(ScaleBarcodeSettings.Instance.Current);
        _loadedConfigJson = ScaleBarcodeSettings.Serialize(ToConfig());
        _ignoreChanges = false;
        _ = LoadConfigAsync();
    }

    /// <summary>
    /// Falls back to the key itself when the service is null or returns null.
    /// </summary>
    private string T(string key) => _localizationService?.Get(key) ?? key;

    private async Task LoadConfigAsync()
    {
        try
        {
            await ScaleBarcodeSettings.Instance.LoadAsync(_settingsService);
            // Suppresses the hooks so reloaded values aren't treated as user edits; the finally
            // block restores handling and raises HasChanges even if LoadAsync throws.
            _ignoreChanges = true;
            LoadFromConfig(ScaleBarcodeSettings.Instance.Current);
            _loadedConfigJson = ScaleBarcodeSettings.Serialize(ToConfig());
        }
        finally
        {
            _ignoreChanges = false;
            OnPropertyChanged(nameof(HasChanges));
        }
    }

    private void LoadFromConfig(ScaleBarcodeConfig config)
    {
        IsEnabled = config.Enabled;
        Template = config.Template;
        UseRegex = config.UseRegex;
        Pattern = config.Pattern;
        WeightDecimals = config.WeightDecimals;
        PriceDecimals = config.PriceDecimals;
        ValidateEan13Checksum = config.ValidateEan13Checksum;
        TrimPluLeadingZeros = config.TrimPluLeadingZeros;
        // First throws InvalidOperationException if no option key matches the config's unit or
        // price mode.
        SelectedWeightUnit = WeightUnitOptions.First(o => o.Key == config.WeightUnit.ToString());
        SelectedPriceMode = PriceModeOptions.First(o => o.Key == config.PriceMode.ToString());
        // An unknown preset id maps to the Custom entry.
        SelectedPreset = PresetOptions.FirstOrDefault(o => o.Key == config.PresetId)
            ?? PresetOptions.First(o => o.Key == ScaleBarcodePresets.CustomId);
        // Only revalidates the pattern; callers decide whether to also run the test, notify
        // HasChanges or schedule a save.
        RefreshDerivedPatternsOnly();
    }

    private ScaleBarcodeConfig ToConfig()
    {
        // When a selection is null or its key doesn't parse, TryParse leaves the enum's default
        // value rather than failing.
        Enum.TryParse<ScaleWeightUnit>(SelectedWeightUnit?.Key, out var unit);
        Enum.TryParse<ScalePriceMode>(SelectedPriceMode?.Key, out var mode);
        return new ScaleBarcodeConfig
        {
            Enabled = IsEnabled,
            PresetId = SelectedPreset?.Key ?? ScaleBarcodePresets.CustomId,
            Template = Template?.Trim() ?? string.Empty,
            UseRegex = UseRegex,
            Pattern = Pattern?.Trim() ?? string.Empty,
            WeightUnit = unit,
            WeightDecimals = WeightDecimals,
            PriceDecimals = PriceDecimals,
            ValidateEan13Checksum = ValidateEan13Checksum,
            TrimPluLeadingZeros = TrimPluLeadingZeros,
            PriceMode = mode
        };
    }

    private void OnFormatFieldsChanged()
    {
        if (_ignoreChanges)
            return;

        // LoadFromConfig assigns only instances taken from PresetOptions, so the reference
        // comparison below detects whether Custom is already selected.
        var custom = PresetOptions.First(o => o.Key == ScaleBarcodePresets.CustomId);
        if (SelectedPreset != custom)
        {
            // The flag makes OnSelectedPresetChanged return early, so selecting Custom doesn't
            // reload preset values over the user's edit.
            _ignoreChanges = true;
            try
            {
                SelectedPreset = custom;
            }
            finally
            {
                _ignoreChanges = false;
            }
        }

        RefreshDerivedPatterns();
    }

    partial void OnSelectedPresetChanged(ScaleOption? value)
    {
        if (_ignoreChanges)
            return;

        if (value is not { } option)
            return;

        var preset = ScaleBarcodePresets.Find(option.Key);
        // When no preset matches the key, the current fields are left as they are.
        if (preset is null)
            return;

        var config = preset.Create();
        // Carries over the on/off state, since picking a preset should change only the format.
        config.Enabled = IsEnabled;
        _ignoreChanges = true;
        try
        {
            LoadFromConfig(config);
        }
        finally
        {
            _ignoreChanges = false;
        }

        // The preset was loaded under suppression, so one refresh afterwards runs the test,
        // schedules the auto-save and updates HasChanges.
        RefreshDerivedPatterns();
    }

    /// <summary>
    /// IsEnabled and the price mode go through OnFormatFieldsAffectTest, which refreshes and saves
    /// without switching the preset to Custom.
    /// </summary>
    partial void OnIsEnabledChanged(bool value) => OnFormatFieldsAffectTest();

    partial void OnTemplateChanged(string value) => OnFormatFieldsChanged();

    partial void OnUseRegexChanged(bool value) => OnFormatFieldsChanged();

    partial void OnPatternChanged(string value) => OnFormatFieldsChanged();

    partial void OnSelectedWeightUnitChanged(ScaleOption? value) => OnFormatFieldsChanged();

    partial void OnWeightDecimalsChanged(int value) => OnFormatFieldsChanged();

    partial void OnPriceDecimalsChanged(int value) => OnFormatFieldsChanged();

    partial void OnValidateEan13ChecksumChanged(bool value) => OnFormatFieldsChanged();

    partial void OnTrimPluLeadingZerosChanged(bool value) => OnFormatFieldsChanged();

    partial void OnSelectedPriceModeChanged(ScaleOption? value) => OnFormatFieldsAffectTest();

    /// <summary>
    /// Every change to the sample reparses it at once; this path neither debounces nor saves.
    /// </summary>
    partial void OnTestInputChanged(string value) => _ = RunTestAsync();

    /// <summary>
    /// Computed properties get no generated notifications, so these hooks raise them when their
    /// source fields change.
    /// </summary>
    partial void OnTestResultChanged(string value) => OnPropertyChanged(nameof(HasTestFailure));

    partial void OnTestSucceededChanged(bool value) => OnPropertyChanged(nameof(HasTestFailure));

    partial void OnTestProductChanged(string value) => OnPropertyChanged(nameof(HasTestProduct));

    partial void OnPatternErrorChanged(string value) => OnPropertyChanged(nameof(HasPatternError));

    private void RefreshDerivedPatterns()
    {
        RefreshDerivedPatternsOnly();
        OnPropertyChanged(nameof(HasChanges));
        // The test isn't awaited; _testVersion keeps a slower, older lookup from overwriting a
        // newer result.
        _ = RunTestAsync();
        ScheduleTest();
    }

    private void OnFormatFieldsAffectTest()
    {
        if (_ignoreChanges)
            return;

        RefreshDerivedPatterns();
    }

    private void RefreshDerivedPatternsOnly()
    {
        var config = ToConfig();
        if (config.UseRegex)
        {
            if (string.IsNullOrWhiteSpace(config.Pattern))
            {
                PatternError = T(TKeys.Scale_PatternRequired);
                return;
            }

            try
            {
                // Constructing a Regex parses the pattern and throws ArgumentException on bad
                // syntax; that message becomes the shown error.
                _ = new Regex(config.Pattern);
                // The check is literal text, so only the (?<plu> spelling of the named group is
                // accepted; for example "^2(?<plu>\d{5})" passes.
                PatternError = config.Pattern.Contains("(?<plu>")
                    ? string.Empty
                    : T(TKeys.Scale_PatternNeedsProduct);
            }
            catch (ArgumentException ex)
            {
                PatternError = ex.Message;
            }
        }
        else
        {
            // A null result from TryBuildPattern means the template built fine and becomes an
            // empty error.
            PatternError = ScaleBarcodeParser.TryBuildPattern(config.Template, out _) ?? string.Empty;
        }
    }

    [RelayCommand]
    private void InsertToken(string token)
    {
        if (string.IsNullOrEmpty(token))
            return;

        // Appends at the end regardless of caret position; the assignment fires OnTemplateChanged,
        // which switches to Custom and refreshes.
        Template = (Template ?? string.Empty) + token;
    }

    private void ScheduleTest()
    {
        _testCts?.Cancel();
        _testCts?.Dispose();
        // The local copy lets the started task keep the token it was created with after _testCts
        // is replaced.
        var cts = _testCts = new CancellationTokenSource();
        _ = TestDebounceAsync(cts.Token);
    }

    private async Task TestDebounceAsync(CancellationToken token)
    {
        try
        {
            // A newer edit cancels this wait and ends it without saving; for example, edits at 0
            // ms and 500 ms leave a single save attempt at about 1200 ms.
            await Task.Delay(700, token);
        }
        catch (TaskCanceledException)
        {
            return;
        }

        // An invalid pattern, an unchanged config or a user without permission means nothing is
        // written.
        if (CanEdit && HasChanges && !HasPatternError)
            await SaveAsync();
    }

    private async Task RunTestAsync()
    {
        // The version is captured before any await, so later runs can be told apart after the
        // lookup.
        var version = ++_testVersion;
        var input = TestInput?.Trim();
        // Blank input clears all test output.
        if (string.IsNullOrEmpty(input))
        {
            TestSucceeded = false;
            TestResult = string.Empty;
            TestProduct = string.Empty;
            return;
        }

        var outcome = ScaleBarcodeParser.Parse(input, ToConfig());
        if (!outcome.Success)
        {
            TestSucceeded = false;
            TestProduct = string.Empty;
            // Only NoMatch includes the parser's detail in the message; every other failure gets a
            // fixed text.
            TestResult = outcome.Failure switch
            {
                ScaleParseFailure.NoMatch => string.Format(T(TKeys.Scale_TestPatternMismatch), outcome.Detail),
                ScaleParseFailure.BadChecksum => T(TKeys.Scale_TestInvalidChecksum),
                _ => T(TKeys.Scale_TestInvalidFormat)
            };
            return;
        }

        var result = outcome.Result!;
        var parts = new List<string> { string.Format(T(TKeys.Scale_TestProductCode), result.Code) };
        if (result.WeightKg is { } weight)
            parts.Add(string.Format(T(TKeys.Scale_TestWeight), weight.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)));
        if (result.Price is { } price)
            parts.Add(string.Format(T(TKeys.Scale_TestPrice), price.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

        TestSucceeded = true;
        TestResult = string.Join(" · ", parts);
        // Clears the product line before the lookup so an earlier match isn't shown beside the new
        // parse.
        TestProduct = string.Empty;

        try
        {
            var product = await ScaleBarcodeSettings.FindProductAsync(_productService, result);
            // A newer run started during the lookup, so this result is dropped.
            if (version != _testVersion)
                return;

            TestProduct = product != null
                ? string.Format(T(TKeys.Scale_TestProductMatched), product.Name)
                : string.Format(T(TKeys.Scale_TestProductNotFound), result.Code);
        }
        catch (Exception ex)
        {
            // Lookup errors are shown only for the current run, just like successful results.
            if (version == _testVersion)
                TestProduct = _errorTranslationService.GetFriendlyMessage(ex);
        }
    }

    private async Task SaveAsync()
    {
        IsSaving = true;
        try
        {
            var config = ToConfig();
            await ScaleBarcodeSettings.Instance.SaveAsync(_settingsService, config);
            // The baseline moves only on success; after a failure HasChanges stays true, so the
            // next edit's debounce tries the save again.
            _loadedConfigJson = ScaleBarcodeSettings.Serialize(config);
        }
        catch (Exception ex)
        {
            _dialogService.ShowToast(T(TKeys.Error), _errorTranslationService.GetFriendlyMessage(ex), NotificationType.Error);
        }
        finally
        {
            IsSaving = false;
            // Raised in finally so the dirty state reflects the outcome whether or not the save
            // succeeded.
            OnPropertyChanged(nameof(HasChanges));
        }
    }
}
