/*
 * Backs the inventory screen. It loads every product into list item view models, recomputes KPI
 * totals whenever that list changes, and opens the variant, packaging and stock-adjustment dialogs
 * by setting a current dialog view model and an open flag. A load reuses the list staged by
 * TriggerPreLoad when that task has finished, and otherwise builds a new one, giving up after five
 * seconds; any failure leaves the list empty. Each adjustment goes to the inventory service and is
 * followed by a full reload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Inventory;
using JalneVik.Desktop.ViewModels.Products;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace JalneVik.Desktop.ViewModels.Inventory
{
    public partial class InventoryViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private readonly IInventoryService _inventoryService;
        private readonly IProductVariantService _variantService;
        private readonly IViewNavigationService _navigationService;
        /// <summary>
        /// Resolved from the app's service container when the object is built. It is null when none
        /// is registered, and the toast calls below are then skipped.
        /// </summary>
        private readonly IDialogService? _dialogService = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
        
        [ObservableProperty]
        private ObservableCollection<ProductListItemViewModel> _products;

        [ObservableProperty]
        private bool _isLoading;

        // ✅ KPI Properties
        [ObservableProperty]
        private decimal _totalInventoryInvestment;

        [ObservableProperty]
        private decimal _totalInventorySalesValue;

        [ObservableProperty]
        private decimal _totalInventoryNetProfit;

        [ObservableProperty]
        private int _lowStockCount;

        [ObservableProperty]
        private decimal _totalWeightRemnants;

        /// <summary>
        /// True only for an admin user. It is refreshed on every load and every KPI recalculation.
        /// </summary>
        [ObservableProperty]
        private bool _canAdjustStock;

        // ✅ Packaging Dialog State
        [ObservableProperty]
        private bool _isPackagingDialogOpen;

        [ObservableProperty]
        private PackagingBreakdownViewModel? _currentPackagingViewModel;

        // ✅ Variant Dialog State
        [ObservableProperty]
        private bool _isVariantsDialogOpen;

        [ObservableProperty]
        private VariantStockDialogViewModel? _currentVariantsViewModel;

        // ✅ Adjustment Dialog State
        [ObservableProperty]
        private bool _isAdjustmentDialogOpen;

        [ObservableProperty]
        private StockAdjustmentViewModel? _currentAdjustmentViewModel;

        public IAsyncRelayCommand<Product?> ShowVariantsCommand { get; }
        public IAsyncRelayCommand<Product?> ShowPackagingCommand { get; }
        public IAsyncRelayCommand<Product?> AdjustStockCommand { get; }
        // The list is loaded whole, so the view's paging has no next page to ask for.
        public IRelayCommand LoadNextPageCommand { get; } = new RelayCommand(() => { }, () => false);

        public InventoryViewModel(
            IProductService productService,
            IInventoryService inventoryService,
            IProductVariantService variantService,
            IViewNavigationService navigationService)
        {
            _productService = productService;
            _inventoryService = inventoryService;
            _variantService = variantService;
            _navigationService = navigationService;
            // The collection-changed subscription makes every Add and Clear recompute the KPIs, so
            // a load recalculates once per added item.
            _products = new ObservableCollection<ProductListItemViewModel>();
            ((INotifyCollectionChanged)_products).CollectionChanged += OnProductsCollectionChanged;
            ShowVariantsCommand = new AsyncRelayCommand<Product?>(OnShowVariantsAsync);
            ShowPackagingCommand = new AsyncRelayCommand<Product?>(OnShowPackagingAsync);
            AdjustStockCommand = new AsyncRelayCommand<Product?>(OnAdjustStockAsync);
            // Loading starts from the constructor without being awaited; its errors are caught
            // inside the method.
            _ = LoadInventoryDataAsync();
        }

        partial void OnCanAdjustStockChanged(bool value)
        {
            foreach (var item in Products)
            {
                OnPropertyChanged(nameof(item.HasImage));
            }
        }
        
        /// <summary>
        /// Opens an adjustment dialog for the product. Its save validates, sends the adjustment,
        /// closes the dialog and reloads the list. A validation or service failure shows a toast
        /// and leaves the dialog open.
        /// </summary>
        private async Task OnAdjustStockAsync(Product? product)
        {
            if (product == null) return;
            
            // The commands are set before the dialog gets the view model: they raise no change.
            var adjustment = new StockAdjustmentViewModel(product);
            adjustment.CloseCommand = new RelayCommand(() => IsAdjustmentDialogOpen = false);
            adjustment.SaveCommand = new AsyncRelayCommand(async () =>
            {
                var (isValid, error) = adjustment.Validate();
                if (!isValid) { _dialogService?.ShowToast(error, error, NotificationType.Warning); return; }
                try
                {
                    // An opened sack's weight is typed in the shown unit and kept in grams; with no sack open, -1 has the service open one.
                    var grams = adjustment.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock && App.WeightUnitDisplay == Strings.Label_KG ? 1000 : 1;
                    // Quantity is read with ! because Validate has passed. An Adjustment movement
                    // is sent as Set. A unit id goes only with closed stock and a positive id, and
                    // an opened-item id only with opened stock, so 1.5 kg of opened stock sends
                    // 1500.
                    await _inventoryService.AdjustStockAsync(product.Id, adjustment.Quantity!.Value * grams, adjustment.SelectedMovementType == MovementType.Adjustment ? MovementType.Set : adjustment.SelectedMovementType, adjustment.Reason,
                        adjustment.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.ClosedStock && adjustment.SelectedUnit?.Id > 0 ? adjustment.SelectedUnit.Id : null,
                        adjustment.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ? adjustment.SelectedOpenedItem?.Id ?? -1 : null);
                }
                catch (Exception ex)
                {
                    // A refused adjustment (a product with variants needs its variant) keeps the dialog open.
                    _dialogService?.ShowToast(product.Name, ex.Message, NotificationType.Error);
                    return;
                }
                // The dialog closes and the list reloads only after the service call has returned.
                IsAdjustmentDialogOpen = false;
                await LoadInventoryDataAsync();
            });
            CurrentAdjustmentViewModel = adjustment;
            IsAdjustmentDialogOpen = true;
        }

        [RelayCommand]
        private void NavigateToAdjustments()
        {
            _navigationService.NavigateTo("Inventory/Adjustments");
        }

        // ───────────────────────────────────────────────────────────────
        // Background Data Staging
        // ───────────────────────────────────────────────────────────────
        private Task<List<ProductListItemViewModel>>? _preLoadTask;

        /// <summary>
        /// Starts a background build unless one is still running, so repeated calls share the
        /// pending task.
        /// </summary>
        public void TriggerPreLoad()
        {
            if (_preLoadTask == null || _preLoadTask.IsCompleted)
            {
                _preLoadTask = BuildInventoryViewModelListAsync();
            }
        }

        /// <summary>
        /// Waits at most five seconds for the product fetch. On timeout it throws without
        /// cancelling the fetch, and the caller's catch then empties the list.
        /// </summary>
        public async Task<List<ProductListItemViewModel>> BuildInventoryViewModelListAsync()
        {
            var readyList = new List<ProductListItemViewModel>();

            // 1. Fetch Products
            List<Product> productList;
            var fetchTask = _productService.GetAllAsync();
            var timeoutTask = Task.Delay(5000);
            if (await Task.WhenAny(fetchTask, timeoutTask) != fetchTask)
            {
                throw new TimeoutException("Primary product fetch timed out.");
            }
            productList = await fetchTask;

            // 2. Stage all ViewModels and portioned regional images listwise
            foreach (var product in productList)
            {
                var vm = new ProductListItemViewModel(product); // its constructor loads the thumbnail
                readyList.Add(vm);
            }

            return readyList;
        }

        /// <summary>
        /// A finished preload is used once and then dropped, so the next load builds a fresh list.
        /// An unfinished preload is ignored and a new list is built alongside it.
        /// </summary>
        public async Task LoadInventoryDataAsync()
        {
            CanAdjustStock = (App.Services?.GetService(typeof(IAuthService)) as IAuthService)?.CurrentUser?.IsAdmin == true;
            IsLoading = true;

            try
            {
                if (_preLoadTask != null && _preLoadTask.IsCompleted)
                {
                    var pending = _preLoadTask;
                    _preLoadTask = null;
                    var finished = await pending;
                    // Here the old rows stay visible until the staged list is ready. In the other
                    // branch they are cleared before the build starts.
                    Products.Clear();
                    foreach (var item in finished) Products.Add(item);
                }
                else
                {
                    Products.Clear();
                    var freshList = await BuildInventoryViewModelListAsync();
                    foreach (var item in freshList) Products.Add(item);
                }
            }
            catch
            {
                // Safety Net: Clean uninitialized empty screens on error
                Products.Clear();
            }
            finally
            {
                IsLoading = false;
            }
        }
        private void OnProductsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            CalculateKpis();
        }
        /// <summary>
        /// Calculates dashboard KPIs from the tree data currently loaded in memory.
        /// </summary>
        private void CalculateKpis()
        {
            CanAdjustStock = (App.Services?.GetService(typeof(IAuthService)) as IAuthService)?.CurrentUser?.IsAdmin == true;

            // Totals are rounded to two places, and a product with a missing quantity or price
            // counts as zero. Quantity 10 at purchase 2.5 and retail 4 adds 25 to investment and
            // 40 to sales value.
            TotalInventoryInvestment = Math.Round(
                Products.Sum(p => p.Product?.Quantity * p.Product?.PurchasePrice ?? 0m), 2);

            TotalInventorySalesValue = Math.Round(
                Products.Sum(p => p.Product?.Quantity * p.Product?.RetailPrice ?? 0m), 2);

            // Profit is the difference of the two already-rounded totals.
            TotalInventoryNetProfit = TotalInventorySalesValue - TotalInventoryInvestment;

            // Low stock means stock above zero and at or below the minimum level, so empty
            // products are not counted. Quantity 3 with minimum 5 counts; quantity 0 does not.
            LowStockCount = Products.Where(p =>
            {
                var totalStock = p.Product?.Quantity ?? 0m;

                return totalStock > 0 &&
                    totalStock <= (p.Product?.MinStockLevel ?? 0m);
            })
        .Count();

            TotalWeightRemnants = Products.Sum(p => p.LooseWeightShown);
        }

        /// <summary>
        /// The variant dialog is loaded before its open flag is raised, and it receives
        /// LoadInventoryDataAsync as a callback along with the current CanAdjustStock value.
        /// </summary>
        private async Task OnShowVariantsAsync(Product? product)
        {
            if (product == null) return;

            var variants = new VariantStockDialogViewModel(product, _variantService, _inventoryService, _dialogService!, CanAdjustStock, LoadInventoryDataAsync);
            variants.CloseCommand = new RelayCommand(() => IsVariantsDialogOpen = false);
            CurrentVariantsViewModel = variants;
            await CurrentVariantsViewModel.LoadAsync();
            IsVariantsDialogOpen = true;
        }

        private async Task OnShowPackagingAsync(Product? product)
        {
            if (product == null) return;

            // The dialog's view model is set before the open flag, the same order the other
            // dialogs use.
            var packaging = new PackagingBreakdownViewModel(product);
            packaging.CloseCommand = new RelayCommand(() => IsPackagingDialogOpen = false);
            CurrentPackagingViewModel = packaging;
            IsPackagingDialogOpen = true;
        }
    }
}
