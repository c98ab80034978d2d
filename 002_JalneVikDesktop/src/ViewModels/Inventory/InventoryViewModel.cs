using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Catalog.Extensions;
using JalneVik.Application.Inventory;
using JalneVik.Application.Inventory.Extensions;
using JalneVik.Application.Inventory.Models;
using JalneVik.Application.Packaging;
using JalneVik.Application.Variants;
using JalneVik.Core.Entities;
using JalneVik.Core.Utilities;
using JalneVik.Desktop.Services.Navigation;
using JalneVik.Desktop.ViewModels.Inventory;
using JalneVik.Desktop.ViewModels.Products;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace JalneVik.Desktop.ViewModels.Inventory
{
    public partial class InventoryViewModel : ViewModelBase, IReloadable
    {
        private readonly IProductService _productService;
        private readonly IPackagingCalculatorService _packagingService;
        private readonly IVariantService _variantService;
        private readonly NavigationService _navigationService;
        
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

        public InventoryViewModel(
            IProductService productService,
            IPackagingCalculatorService packagingService,
            IVariantService variantService,
            NavigationService navigationService)
        {
            _productService = productService;
            _packagingService = packagingService;
            _variantService = variantService;
            _navigationService = navigationService;
            _products = new ObservableCollection<ProductListItemViewModel>();
            ((INotifyCollectionChanged)_products).CollectionChanged += OnProductsCollectionChanged;
            ShowVariantsCommand = new AsyncRelayCommand<Product?>(OnShowVariantsAsync);
            ShowPackagingCommand = new AsyncRelayCommand<Product?>(OnShowPackagingAsync);
            AdjustStockCommand = new AsyncRelayCommand<Product?>(OnAdjustStockAsync);
        }

        partial void OnCanAdjustStockChanged(bool value)
        {
            foreach (var item in Products)
            {
                OnPropertyChanged(nameof(item.HasImage));
            }
        }
        
        private async Task OnAdjustStockAsync(Product? product)
        {
            if (product == null) return;
            
            CurrentAdjustmentViewModel = new StockAdjustmentViewModel(product, CanAdjustStock, _productService);
            CurrentAdjustmentViewModel.CloseCommand = new RelayCommand(() => IsAdjustmentDialogOpen = false);
            CurrentAdjustmentViewModel.StockAdjusted += async (sender, args) => await LoadInventoryDataAsync();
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

        public void TriggerPreLoad()
        {
            if (_preLoadTask == null || _preLoadTask.IsCompleted)
            {
                _preLoadTask = BuildInventoryViewModelListAsync();
            }
        }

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
                var vm = product.ToInventoryViewModel(CanAdjustStock);
                await vm.LoadThumbnailAsync();
                readyList.Add(vm);
            }

            return readyList;
        }

        public async Task LoadInventoryDataAsync()
        {
            CanAdjustStock = AuthenticationHelper.IsUserAdminOrConfigurator();
            IsLoading = true;

            try
            {
                if (_preLoadTask != null && _preLoadTask.IsCompleted)
                {
                    var finished = await _preLoadTask;
                    _preLoadTask = null;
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
            CanAdjustStock = AuthenticationHelper.IsUserAdminOrConfigurator();

            TotalInventoryInvestment = Math.Round(
                Products.Sum(p => p.Product?.StockBalance * p.Product?.PurchasePrice ?? 0m), 2);

            TotalInventorySalesValue = Math.Round(
                Products.Sum(p => p.Product?.StockBalance * p.Product?.RetailPrice ?? 0m), 2);

            TotalInventoryNetProfit = TotalInventorySalesValue - TotalInventoryInvestment;

            LowStockCount = Products.Where(p =>
            {
                var totalStock = p.Product?.StockBalance ?? 0m;

                return totalStock > 0 &&
                    totalStock <= (p.Product?.MinStockLevel ?? 0m);
            })
        .Count();

            TotalWeightRemnants = Products.Where(p => p.Product?.IsRemnantEnabled == true)
                .Sum(p => p.Product?.GetTotalRemnantWeight() ?? 0m);
        }

        private async Task OnShowVariantsAsync(Product? product)
        {
            if (product == null) return;

            CurrentVariantsViewModel = new VariantStockDialogViewModel(product, CanAdjustStock, _productService, _variantService);
            CurrentVariantsViewModel.CloseCommand = new RelayCommand(() => IsVariantsDialogOpen = false);
            CurrentVariantsViewModel.StockAdjusted += async (sender, args) => await LoadInventoryDataAsync();
            await CurrentVariantsViewModel.LoadDataAsync();
            IsVariantsDialogOpen = true;
        }

        private async Task OnShowPackagingAsync(Product? product)
        {
            if (product == null) return;

            CurrentPackagingViewModel = await _packagingService.GetBreakdownAsync(product);
            CurrentPackagingViewModel.CloseCommand = new RelayCommand(() => IsPackagingDialogOpen = false);
            IsPackagingDialogOpen = true;
        }
    }
}
