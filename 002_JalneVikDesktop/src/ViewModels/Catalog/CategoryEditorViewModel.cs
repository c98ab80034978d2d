/*
 * Drives the add and edit category form. It holds basic info, packaging, pricing and variant
 * fields, keeps a chip list of variant options, and writes a ProductCategory through the category
 * service on save. Prices are recomputed whenever cost, margin or profit mode changes. Chips come
 * from generated ranges, comma-typed text or the stored VariantPackaging text, and flags record
 * whether the grid holds real data and whether it is numeric or letters. When an edited category
 * with existing products has variants on, saving first opens a migration wizard, whose commit
 * callback validates, marks the session as migrated and re-enters the save. InitializeForAdd or
 * LoadDataForEdit must run before the form is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Catalog;
using JalneVik.Application.Catalog.Extensions;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services.Notifications;
using JalneVik.Desktop.ViewModels.Inventory;

namespace JalneVik.Desktop.ViewModels.Catalog
{
    // ✅ NEW: Small model for UI Chips
    public partial class VariantSizeOption : ObservableObject
    {
        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private bool _isSelected;

        /// <summary>
        /// Id of the stored variant this chip came from; Guid.Empty marks a chip that has no stored
        /// variant. On save, a generated variant that matches a chip with a non-empty ExistingId
        /// takes over that id.
        /// </summary>
        public Guid ExistingId { get; set; } = Guid.Empty;
    }

    public partial class CategoryEditorViewModel : ViewModelBase, IReloadable
    {
        private readonly ICategoryService _categoryService;
        private readonly IServiceProvider _serviceProvider;
        private readonly INotificationService _notificationService;
        private readonly MainWindowViewModel _mainVm;

        // Form Mode Trackers
        private bool _isNumericGrid = false;
        /// <summary>
        /// Together with _isNumericGrid, records which kind of generated grid is shown, so a later
        /// type switch can tell whether the chips must be regenerated for the other kind.
        /// </summary>
        private bool _isLetterGrid = false;
        /// <summary>
        /// Set true only by the wizard's commit callback, around its nested save, so that the
        /// re-entered SaveCategoryAsync skips the migration branch.
        /// </summary>
        private bool _hasVariantMigrationCompletedThisSession = false;

        [ObservableProperty] private string? _statusMessage;
        /// <summary>
        /// Set through SetExistingProductsFlag. Together with edit mode and HasVariants it decides
        /// whether saving opens the migration wizard.
        /// </summary>
        [ObservableProperty]
        private bool _hasExistingProducts;
        // --- Basic Info ---
        [ObservableProperty] private string? _name;
        [ObservableProperty] private string? _color;
        [ObservableProperty] private string? _description;
        [ObservableProperty] private PackagingProfile? _selectedPackagingProfile;
        public void SetExistingProductsFlag(bool hasProducts)
        {
            HasExistingProducts = hasProducts;
        }


        // --- Feature Toggles ---
        [ObservableProperty] private bool _hasVariants;
        [ObservableProperty] private bool _hasPackaging;
        [ObservableProperty] private bool _isVariantAvailable;
        [ObservableProperty] private bool _isDualUnit;
        [ObservableProperty] private bool _isActive = true;

        // --- Packaging ---
        [ObservableProperty] private string? _packUnitName;
        [ObservableProperty] private int _unitsPerPack;
        [ObservableProperty] private string? _innerUnitName;
        [ObservableProperty] private int _innerUnitsPerPack;
        [ObservableProperty] private string? _variantPackaging;

        // --- Pieces ---
        [ObservableProperty] private int _piecesNumber;

        // --- Variant Expression & Generation ---
        [ObservableProperty] private VariantExpressionType _expressionType = VariantExpressionType.Text;
        [ObservableProperty] private string? _rangeFrom = "1";
        [ObservableProperty] private string? _rangeTo = "10";
        [ObservableProperty] private string? _customPrefix;
        [ObservableProperty] private string? _customSuffix;
        [ObservableProperty] private string _textInput = string.Empty;

        public ObservableCollection<VariantSizeOption> Options { get; } = new();
        /// <summary>
        /// Rebuilt on every read from the current fields, always with the Custom preset. The range
        /// and affix hooks below raise its change notification so bindings pick up the new object.
        /// </summary>
        public VariantGenerationOptions GenerationOptions => new() { Preset = VariantPresetMode.Custom, ExpressionType = ExpressionType, RangeFrom = RangeFrom, RangeTo = RangeTo, CustomPrefix = CustomPrefix, CustomSuffix = CustomSuffix };

        partial void OnRangeFromChanged(string? value) => OnPropertyChanged(nameof(GenerationOptions));
        partial void OnRangeToChanged(string? value) => OnPropertyChanged(nameof(GenerationOptions));
        partial void OnCustomPrefixChanged(string? value) => OnPropertyChanged(nameof(GenerationOptions));
        partial void OnCustomSuffixChanged(string? value) => OnPropertyChanged(nameof(GenerationOptions));

        // ✅ Auto-Generate when Variant toggle is FIRST turned on
        partial void OnHasVariantsChanged(bool value)
        {
            // Only auto-generate from placeholder if:
            // 1. The toggle is being turned ON
            // 2. We haven't generated from real data yet (still in placeholder mode)
            // 3. Expression type is Numeric (so we get "1","2","3..." not rarely used bounds placeholder A..Z)
            if (value && !_isVariantGridRealData && ExpressionType == VariantExpressionType.Numeric)
            {
                GenerateVariants();
            }
        }
        // --- Profit Mode ---
        [ObservableProperty] private ProductProfitMode _profitMode = ProductProfitMode.Percentage;
        [ObservableProperty] private string? _purchasePrice;
        [ObservableProperty] private decimal _targetMarginPercent;
        [ObservableProperty] private string? _targetMarginValue;
        [ObservableProperty] private string? _retailPrice;
        [ObservableProperty] private string? _wholesalePrice;

        [ObservableProperty] private bool _isEditMode;
        private Guid _editingId;
        private ProductCategory? _editingCategory;

        public IRelayCommand AddToListCommand { get; }
        public IRelayCommand RemoveOptionCommand { get; }
        public IRelayCommand SaveCategoryCommand { get; }
        public IRelayCommand CancelCommand { get; }

        public CategoryEditorViewModel(ICategoryService categoryService, IServiceProvider serviceProvider, INotificationService notificationService, MainWindowViewModel mainVm)
        {
            _categoryService = categoryService;
            _serviceProvider = serviceProvider;
            _notificationService = notificationService;
            _mainVm = mainVm;

            AddToListCommand = new RelayCommand(AddToList);
            RemoveOptionCommand = new RelayCommand<VariantSizeOption>(RemoveOption);
            SaveCategoryCommand = new RelayCommand(async () => await SaveCategoryAsync());
            CancelCommand = new RelayCommand(() => { _mainVm.ReloadActiveScreensCommand?.Execute(null); _mainVm.GoToInventoryCommand?.Execute(null); });
        }

        partial void OnProfitModeChanged(ProductProfitMode value) => CalculatePrices();
        partial void OnPurchasePriceChanged(string? value) => CalculatePrices();
        partial void OnTargetMarginPercentChanged(decimal value) => CalculatePrices();
        partial void OnTargetMarginValueChanged(string? value) => CalculatePrices();

        /// <summary>
        /// Percentage mode derives retail from cost and percent: cost 20 at 25% gives 20 + 5 =
        /// 25.0000 and a margin value of 5.0000. Any other mode derives retail and percent from
        /// cost and margin value: cost 20 with margin 5 gives 25.0000 and 25%.
        /// </summary>
        private void CalculatePrices()
        {
            // Nothing is recomputed when the cost does not parse or is zero or negative, which
            // also keeps the percent division below from dividing by zero.
            if (decimal.TryParse(PurchasePrice, out decimal baseCost) && baseCost > 0)
            {
                if (ProfitMode == ProductProfitMode.Percentage)
                {
                    decimal price = Math.Round(baseCost + (baseCost * (TargetMarginPercent / 100m)), 4);
                    RetailPrice = price.ToString("F4");
                    // Setting TargetMarginValue re-enters this method through its change hook.
                    // That pass computes the same strings, so no further change is raised and the
                    // recursion stops.
                    TargetMarginValue = (price - baseCost).ToString("F4");
                }
                else
                {
                    // An unparsable, zero or negative margin value leaves the prices untouched.
                    if (decimal.TryParse(TargetMarginValue, out decimal margin) && margin > 0)
                    {
                        decimal price = Math.Round(baseCost + margin, 4);
                        RetailPrice = price.ToString("F4");
                        // The percent is rounded to two places. Its change hook re-enters this
                        // method, which takes this same branch and sets equal values, so the
                        // recursion ends.
                        TargetMarginPercent = Math.Round((margin / baseCost) * 100m, 2);
                    }
                }
            }
        }

        // ✅ Generate triggered when switching Mode
        partial void OnExpressionTypeChanged(VariantExpressionType value)
        {
            OnPropertyChanged(nameof(GenerationOptions));

            // In edit mode a type switch only flags the grid as real data and adds any pending
            // comma-typed text; existing chips are kept.
            if (IsEditMode)
            {
                _isVariantGridRealData = true;
                AddToList();
                return;
            }

            bool isCurrentlyNumeric = value == VariantExpressionType.Numeric;
            bool isCurrentlyText = value == VariantExpressionType.Text;

            // With four or fewer selected chips, both grid flags are cleared. The grid-swap branch
            // is then skipped, and the outcome rests on the real-data flag alone.
            if (Options.Where(o => o.IsSelected).Count() <= 4) _isNumericGrid = _isLetterGrid = false;

            // If we're swapping the grid type (Letters -> Numbers) AND the user had added custom items,
            // we MUST reset the real data flag so GenerateVariants() overwrites the grid!
            if ((isCurrentlyNumeric && _isLetterGrid) || (isCurrentlyText && _isNumericGrid))
            {
                _isVariantGridRealData = false;

                // Auto-generate immediately on the new side!
                if (HasVariants) GenerateVariants();
            }
            else if (!_isVariantGridRealData)
            {
                if (HasVariants) GenerateVariants();
            }
            else
            {
                // Still in real data mode, rebuild the grid shape using our existing list
                var customItems = Options.Where(o => o.IsSelected && !string.IsNullOrWhiteSpace(o.Name)).Select(o => o.Name).ToList();
                // The chips are rebuilt from their names alone, so unselected chips and every
                // ExistingId are dropped. Numeric mode sorts numbers with non-numbers last, so 10,
                // 2, S become 2, 10, S; other modes use default string order.
                Options.Clear();

                if (isCurrentlyNumeric)
                    foreach (var item in customItems.OrderBy(x => int.TryParse(x, out int num) ? num : int.MaxValue)) Options.Add(new VariantSizeOption { Name = item, IsSelected = true });
                else
                    foreach (var item in customItems.OrderBy(x => x)) Options.Add(new VariantSizeOption { Name = item, IsSelected = true });
            }
        }

        /// <summary>
        /// Refills the chips from the generator's output for the current options, skipping
        /// case-insensitive duplicates, and records whether the result is a numeric grid, a letter
        /// grid or neither.
        /// </summary>
        private void GenerateVariants()
        {
            // Only when real data is present and variants are off are the selected chips kept and
            // the unselected ones removed. In every other case the grid is cleared first.
            if (_isVariantGridRealData && !HasVariants)
            {
                foreach (var opt in Options.Where(o => !o.IsSelected).ToList()) Options.Remove(opt);
            }
            else
            {
                Options.Clear();
            }

            // Guid.Empty and the fallback name Temp suffice here, because only each item's
            // VariantValue string is used.
            var expandedItems = VariantExpressionGenerator.Generate(Guid.Empty, Name ?? "Temp", GenerationOptions);

            foreach (var item in expandedItems)
            {
                if (!Options.Any(o => o.Name?.Equals(item.VariantValue, StringComparison.OrdinalIgnoreCase) == true))
                {
                    Options.Add(new VariantSizeOption { Name = item.VariantValue, IsSelected = true });
                }
            }

            if (ExpressionType == VariantExpressionType.Numeric)
            {
                _isNumericGrid = true;
                _isLetterGrid = false;
            }
            else if (ExpressionType == VariantExpressionType.Text)
            {
                _isNumericGrid = false;
                _isLetterGrid = true;
            }
            else
            {
                _isNumericGrid = false;
                _isLetterGrid = false;
            }
        }
        /// <summary>
        /// Splits TextInput on commas, trims entries, drops empty ones and adds each value not
        /// already present, ignoring case. With an existing chip M, the input " S, m ,,M " adds
        /// only S. The input box is cleared afterwards.
        /// </summary>
        private void AddToList()
        {
            var inputs = TextInput.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (var input in inputs)
            {
                if (!Options.Any(s => s.Name?.Equals(input, StringComparison.OrdinalIgnoreCase) == true))
                {
                    Options.Add(new VariantSizeOption { Name = input, IsSelected = true });
                }
            }
            TextInput = string.Empty;
        }

        private void RemoveOption(VariantSizeOption? size)
        {
            if (size != null) Options.Remove(size);
        }

        /// <summary>
        /// Resets every field for a new category. The entity gets a fresh id, but _editingId stays
        /// Guid.Empty, and that is the id the save builds the entity with.
        /// </summary>
        public void InitializeForAdd()
        {
            StatusMessage = string.Empty;
            IsEditMode = false;
            _editingId = Guid.Empty;
            _editingCategory = new ProductCategory { Id = Guid.NewGuid() };
            Name = string.Empty;
            Color = string.Empty;
            Description = string.Empty;
            HasVariants = false;
            HasPackaging = false;
            _hasVariantMigrationCompletedThisSession = false;
        

        PackUnitName = string.Empty;
            UnitsPerPack = 0;
            InnerUnitName = string.Empty;
            InnerUnitsPerPack = 0;
            VariantPackaging = string.Empty;

            PiecesNumber = 0;

            IsDualUnit = false;
            IsActive = true;

            // HasVariants is already false here, so the type hook does not generate chips. Options
            // is cleared after this anyway, discarding whatever the hook rebuilt.
            ExpressionType = VariantExpressionType.Text;
            RangeFrom = "1";
            RangeTo = "10";
            CustomPrefix = string.Empty;
            CustomSuffix = string.Empty;
            TextInput = string.Empty;
            Options.Clear();
            ProfitMode = ProductProfitMode.Percentage;
            PurchasePrice = "0";
            TargetMarginPercent = 0m;
            TargetMarginValue = "0";
            RetailPrice = "0";
            WholesalePrice = "0";
        }

       

        /// <summary>
        /// True once the chips hold values supplied by the user or the stored category. While it is
        /// false, turning variants on or switching type may overwrite the chips with generated
        /// values.
        /// </summary>
        private bool _isVariantGridRealData = false;
        /// <summary>
        /// Copies a stored category into the form, mapping null text to empty strings and null
        /// numbers to zero, and sets edit mode so later type switches take the hook's edit branch.
        /// </summary>
        public void LoadDataForEdit(ProductCategory category)
        {
            StatusMessage = string.Empty;
            IsEditMode = true;
            _hasVariantMigrationCompletedThisSession = false;
            _editingId = category.Id;
            _editingCategory = category;
            Name = category.Name ?? string.Empty;
            Color = category.Color ?? string.Empty;
            Description = category.Description ?? string.Empty;
            // HasVariants is assigned while _isVariantGridRealData still holds its previous value,
            // so the toggle hook may generate numeric chips here. The chips are rebuilt further
            // down.
            HasVariants = category.UsesVariants;
            HasPackaging = category.IsPackagingEnabled;
            IsVariantAvailable = category.Variants != null && category.Variants.Count != 0;



            PackUnitName = category.PackUnitName ?? string.Empty;
            UnitsPerPack = category.UnitsPerPack ?? 0;
            InnerUnitName = category.InnerUnitName ?? string.Empty;
            InnerUnitsPerPack = category.InnerUnitsPerPack ?? 0;
            VariantPackaging = category.VariantPackaging ?? string.Empty;

            PiecesNumber = (int)(category.PiecesPerUnit ?? 0);
            IsDualUnit = category.IsDualUnit;
            IsActive = category.IsActive;

            ProfitMode = category.ProfitMode;
            // Prices are formatted with four decimals, the same text ValidateForm compares against
            // to detect edits.
            PurchasePrice = category.PurchasePrice.ToString("F4");

            _isVariantGridRealData = false;
            _profileChangedFromDropdown = false;

            // ✅ Link the profile from the loaded generic category entity
            SelectedPackagingProfile = category.PackagingProfile;

            TargetMarginPercent = category.TargetMarginPercent ?? 0m;
            TargetMarginValue = category.TargetMarginValue?.ToString("F4") ?? "0";
            RetailPrice = category.RetailPrice?.ToString("F4") ?? "0";
            WholesalePrice = category.WholesalePrice?.ToString("F4") ?? "0";

            if (category.Variants != null && category.Variants.Any())
            {
                // In edit mode this change runs the type hook's edit branch, which flags real data
                // and adds pending typed text, before the chips are refilled from the stored
                // variants together with their ids.
                ExpressionType = VariantExpressionType.Custom;
                Options.Clear();

                foreach (var variant in category.Variants)
                {
                    if (!Options.Any(o => o.Name == variant.VariantValue))
                    {
                        Options.Add(new VariantSizeOption { Name = variant.VariantValue, IsSelected = true, ExistingId = variant.Id });
                    }
                }
                _isVariantGridRealData = false;
            }

            // The displayed chips are then rebuilt, without ExistingId values, from the
            // VariantPackaging text split on dashes, commas and whitespace. For example, "S, M L"
            // gives S, M and L and marks a letter grid.
            Options.Clear();
            if (category.UsesVariants && !string.IsNullOrWhiteSpace(category.VariantPackaging))
            {
                var split = new System.Text.RegularExpressions.Regex(@"[-,\s]+");
                var items = split.Split(category.VariantPackaging).Where(v => !string.IsNullOrWhiteSpace(v)).ToList();
                foreach (var item in items) Options.Add(new VariantSizeOption { Name = item, IsSelected = true });
                _isVariantGridRealData = true;
                // A grid is numeric when every item parses as an int, and letters when every item
                // is one letter. An empty split leaves both flags false.
                _isNumericGrid = items.Count > 0 && items.All(x => int.TryParse(x, out _));
                _isLetterGrid = items.Count > 0 && items.All(x => x.Length == 1 && char.IsLetter(x[0]));
            }
            else
            {
                ExpressionType = VariantExpressionType.Numeric;
            }
        }

        /// <summary>
        /// Validates the form, then routes through the migration wizard when needed, builds the
        /// entity from the form, expands variants while keeping stored ids, calls the service and
        /// refreshes the main window's screens. IsBusy is cleared on the validation,
        /// wizard-failure, empty-variants and exception exits.
        /// </summary>
        private async Task SaveCategoryAsync()
        {
            _mainVm.IsBusy = true;
            StatusMessage = string.Empty;

            // A failed check keeps the message ValidateForm set and clears the busy flag after a
            // short delay.
            if (!ValidateForm())
            {

                await Task.Delay(100);
                _mainVm.IsBusy = false;
                return;
            }


            // ───────────────────────────────────────────────────────────────
            // ✅ MIGRATION ENGINE TRIGGER
            // If Variants were turned ON during this session and the category has products,
            // we intercept the save, wait for admin permission, and migrate stock.
            // ───────────────────────────────────────────────────────────────
            if (IsEditMode &&
                HasVariants &&
                !_hasVariantMigrationCompletedThisSession &&
                HasExistingProducts)
            {
                // The entity held while the wizard runs always has UsesVariants true. Its
                // packaging string comes from the chips in Custom mode and from the generator
                // otherwise, and Status is carried over from the previous entity.
                _editingCategory = new ProductCategory
                {
                    Id = _editingId,
                    Name = Name!.Trim(),
                    Color = Color?.Trim(),
                    Description = Description?.Trim(),
                    Status = _editingCategory?.Status ?? ProductStatus.Unknown,
                    UsesVariants = true,
                    IsPackagingEnabled = HasPackaging,
                    PackUnitName = PackUnitName?.Trim(),
                    UnitsPerPack = UnitsPerPack > 0 ? (int?)UnitsPerPack : null,
                    InnerUnitName = InnerUnitName?.Trim(),
                    InnerUnitsPerPack = InnerUnitsPerPack > 0 ? (int?)InnerUnitsPerPack : null,
                    VariantPackaging = GenerationOptions.ExpressionType == VariantExpressionType.Custom
                        ? GenerateCustomVariantPackaging()
                        : VariantExpressionGenerator.GeneratePackagingString(GenerationOptions),
                    PiecesPerUnit = PiecesNumber > 0 ? (decimal?)PiecesNumber : null,
                    IsDualUnit = IsDualUnit,
                    IsActive = IsActive,
                    ProfitMode = ProfitMode,
                    PurchasePrice = decimal.TryParse(PurchasePrice, out var migrationPurchasePrice) ? migrationPurchasePrice : 0,
                    TargetMarginPercent = TargetMarginPercent > 0 ? TargetMarginPercent : null,
                    TargetMarginValue = decimal.TryParse(TargetMarginValue, out var migrationTargetMarginValue) ? migrationTargetMarginValue : 0,
                    RetailPrice = decimal.TryParse(RetailPrice, out var migrationRetailPrice) ? migrationRetailPrice : null,
                    WholesalePrice = decimal.TryParse(WholesalePrice, out var migrationWholesalePrice) ? migrationWholesalePrice : null
                };

                // The wizard view model is built through the service provider, which fills its
                // constructor. Its commit callback re-enters this method through
                // OnWizardCommitAsync, with the migrated flag set.
                var migrationVm = ActivatorUtilities.CreateInstance<VariantMigrationDialogViewModel>(_serviceProvider);
                migrationVm.CategoryId = _editingId;
                migrationVm.WizardCloseRequested += OnWizardCloseRequested;
                migrationVm.CommitRequested = OnWizardCommitAsync;

           
                // The wizard stays the main window's active dialog until its LoadAsync returns. A
                // successful result then falls through to the standard save below.
                _mainVm.ActiveDialogViewModel= migrationVm;


                // Process the UI Wizard if there are existing products
                var migrationResult = await migrationVm.LoadAsync();
                _mainVm.ActiveDialogViewModel = null;
                // Check if the user cancelled from Step 1 or a local error
                if (!migrationResult.IsSuccess)
                {
                    StatusMessage = migrationResult.ErrorMessage;
                    _notificationService.Notify(null, "does not ready", migrationResult.ErrorMessage, NotificationThemeSeverity.Info, 5000);
                    await Task.Delay(200);

                    _mainVm.IsBusy = false;
                    return;
                }

                
            }

            // ───────────────────────────────────────────────────────────────
            // Standard Save Pipeline (For New Categories OR No-Migration Updates)
            // ───────────────────────────────────────────────────────────────
            _editingCategory = new ProductCategory
            {
                Id = _editingId,
                Name = Name!.Trim(),
                Color = Color?.Trim(),
                Description = Description?.Trim(),
                Status = _editingCategory?.Status ?? ProductStatus.Unknown,
                UsesVariants = HasVariants,
                IsPackagingEnabled = HasPackaging,
                PackUnitName = PackUnitName?.Trim(),
                UnitsPerPack = UnitsPerPack > 0 ? (int?)UnitsPerPack : null,
                InnerUnitName = InnerUnitName?.Trim(),
                InnerUnitsPerPack = InnerUnitsPerPack > 0 ? (int?)InnerUnitsPerPack : null,
                VariantPackaging = HasVariants
                    ? (GenerationOptions.ExpressionType == VariantExpressionType.Custom
                        ? GenerateCustomVariantPackaging()
                        : VariantExpressionGenerator.GeneratePackagingString(GenerationOptions))
                    : VariantPackaging?.Trim(),
                PiecesPerUnit = PiecesNumber > 0 ? (decimal?)PiecesNumber : null,
                IsDualUnit = IsDualUnit,
                IsActive = IsActive,
                ProfitMode = ProfitMode,
                PurchasePrice = decimal.TryParse(PurchasePrice, out var purchasePrice) ? purchasePrice : 0,
                TargetMarginPercent = TargetMarginPercent > 0 ? TargetMarginPercent : null,
                TargetMarginValue = decimal.TryParse(TargetMarginValue, out var targetMarginValue) ? targetMarginValue : 0,
                RetailPrice = decimal.TryParse(RetailPrice, out var retailPrice) ? retailPrice : null,
                WholesalePrice = decimal.TryParse(WholesalePrice, out var wholesalePrice) ? wholesalePrice : null,
                PackagingProfileId = SelectedPackagingProfile?.Id

            };

            // Variants are expanded again from the current options, this time with the real id and
            // name. An empty result stops the save with a message.
            if (HasVariants)
            {
                var expandedItems = VariantExpressionGenerator.Generate(_editingId, Name!, GenerationOptions);
                if (expandedItems.Count > 0)
                {
                    _editingCategory.Variants = expandedItems;

                    foreach (var expandedItem in expandedItems)
                    {
                        // Generated variants get new ids, so each one is matched to a loaded chip
                        // by value, or by the last ten characters of its id in D format. It then
                        // takes that chip's ExistingId: a generated S matching a chip S whose
                        // ExistingId is X becomes X.
                        var existingMatch = Options.FirstOrDefault(o =>
                            o.ExistingId != Guid.Empty &&
                            (o.Name == expandedItem.VariantValue ||
                             o.Name == expandedItem.Id.ToString("D")[^10..]) // ✅ Check if button Name matches the exported 10-char segment
                        );

                        if (existingMatch != null)
                        {
                            // ✅ OVERWRITE the newly generated random GUID with our persistent historical ExistingId!
                            expandedItem.Id = existingMatch.ExistingId;
                        }
                    }
                }
                else
                {
                    StatusMessage = "No valid variants provided for custom mode! Please type at least one.";
                    _notificationService.Notify(null, "Selection Required", StatusMessage, NotificationThemeSeverity.Info, 6000);
                    await Task.Delay(200);
                    _mainVm.IsBusy = false;
                    return;
                }
            }

            try
            {
                // With variants the variant-aware update is called, otherwise the plain update. A
                // new category goes through the same calls with _editingId still Guid.Empty.
                if (HasVariants)
                {
                    await _categoryService.UpdateVariantsForCategoryAsync(_editingCategory);
                }
                else
                {
                    await _categoryService.UpdateCategoryAsync(_editingCategory);
                }

                // The category list is reloaded first, and then the filters, the product and
                // inventory screens, and the navigation to inventory follow.
                await _mainVm.CategoryManagerViewModel.LoadCategoriesAsync();
                _mainVm.RefreshCategoryFilters();

                _mainVm.CatalogProductsViewModel?.ReloadCommand?.Execute(null);

                _mainVm.InventoryViewModel?.ReloadCommand?.Execute(null);

                _mainVm.Inventory.ReloadCommand?.Execute(null);
                _mainVm.GoToInventoryCommand.Execute(null);
                _notificationService.Notify(null, "Success", "Category saved successfully.", NotificationThemeSeverity.Success);
                await Task.Delay(200);

               
            }
            catch (Exception ex)
            {
                // Any failure from the service or the refreshes is shown in the status line and as
                // an error notification. The form keeps its values.
                StatusMessage = $"Failed to save category {_editingCategory?.Name}.\n {ex.Message}";
                _notificationService.Notify(null, "Error", StatusMessage, NotificationThemeSeverity.Error, 6000);
                await Task.Delay(200);
                _mainVm.IsBusy = false;

            }
        }
        /// <summary>
        /// Requires a name. In Manual profit mode it also rejects the save when any price text
        /// differs from the loaded entity's four-decimal text while purchase and retail are both
        /// blank. Each failure sets StatusMessage and sends a notification.
        /// </summary>
        private bool ValidateForm()
        {


            if(string.IsNullOrWhiteSpace(Name))
            {
                StatusMessage = "Category name is required.";
                _notificationService.Notify(null, "Information", StatusMessage, NotificationThemeSeverity.Info, 6000);
                return false;
            }


            if ((_editingCategory?.PurchasePrice.ToString("F4") != PurchasePrice ||
                    _editingCategory?.RetailPrice?.ToString("F4") != RetailPrice ||
                    _editingCategory?.WholesalePrice?.ToString("F4") != WholesalePrice) && ProfitMode == ProductProfitMode.Manual && string.IsNullOrWhiteSpace(PurchasePrice) && string.IsNullOrWhiteSpace(RetailPrice))
            {

                StatusMessage = "You have selected Manual prices mode, you have to set both: purchase and retail price in this mode.";
                _notificationService.Notify(null, "Information", StatusMessage, NotificationThemeSeverity.Info, 6000);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins the selected, trimmed, non-blank names with dashes inside brackets, so S, M, L
        /// gives [S-M-L]; with no such chips the result is [].
        /// </summary>
        private string GenerateCustomVariantPackaging()
        {
            var tokens = Options.Where(o => o.IsSelected && !string.IsNullOrWhiteSpace(o.Name)).Select(o => o.Name!.Trim()).Where(v => !string.IsNullOrWhiteSpace(v)).ToList();
            return tokens.Any() ? $"[{string.Join("-", tokens)}]" : "[]"; // Explicit safe empty state
        }

        // ───────────────────────────────────────────────────────────────────────────────
        // Migration Engine Helpers
        // ───────────────────────────────────────────────────────────────────────────────

        private void OnWizardCloseRequested(object? sender, EventArgs e)
        {
            // Closing the wizard reloads the inventory screens and returns to inventory without
            // saving the category.
            _mainVm.InventoryViewModel?.ReloadCommand?.Execute(null);
            _mainVm.Inventory.ReloadCommand?.Execute(null);
            _mainVm.GoToInventoryCommand.Execute(null);
        }

        /// <summary>
        /// Wizard commit callback. Pending transfers are saved first, the form is validated next,
        /// and only then is the category saved, with the migration branch bypassed.
        /// </summary>
        private async Task OnWizardCommitAsync()
        {
            // 1. Save Pending Transfers (Caps and Boxes)
            if (_mainVm.ActiveDialogViewModel is VariantMigrationDialogViewModel wizard)
            {
                // The transfers are committed only while the wizard is still the active dialog.
                await wizard.CommitPendingTransfersAsync();
            }

            // Because the transfers are already committed at this point, a validation failure here
            // leaves them in place while the category itself stays unsaved.
            if (!ValidateForm())
            {
                _hasVariantMigrationCompletedThisSession = false;
                return; // Validation failed, keep wizard open so user can try again
            }

            // 2. Mark Category Editor as safely migrated for this UI session
            _hasVariantMigrationCompletedThisSession = true;

            // 3. Save Variants / Main Category  entity
            await SaveCategoryAsync();

            
            // Cleared after the nested save, so a later save in the same session opens the wizard
            // again.
            _hasVariantMigrationCompletedThisSession = false;

           
        }

    }
}
