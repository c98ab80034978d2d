/*
 * Runs a rotating customer-facing display of current promotions. LoadOffersAsync fetches products,
 * keeps promotions that are active, visible and inside their date window, pre-caches their images,
 * then hands them to FilterAndPopulate, which narrows them by Pool and SelectedFilter into
 * ActivePromotions. A DispatcherTimer raises ProgressValue once per tick, and at 100 it resets and
 * RotateOffer moves to the next promotion, rebuilding CurrentOffer through
 * UpdateCurrentOfferModel. A ProductUpdatedMessage reloads everything on the UI thread, and
 * Cleanup stops the timer and drops the messenger registration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Promotions;

public partial class CustomerOffersViewModel : ViewModelBase
{
    /// <summary>
    /// Returns the key itself when no service is registered or the lookup yields null.
    /// </summary>
    private static string Localize(string d)
        => (App.Services
            ?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService))
            as JalneVik.Desktop.Services.ILocalizationService)?.Get(d) ?? d;

    /// <summary>
    /// Unfiltered set from the last successful load; ActivePromotions is the filtered view that
    /// _currentOfferIndex indexes into.
    /// </summary>
    private List<Promotion> _allOffers = new();
    private int _currentOfferIndex;
    private readonly IProductService _productService;
    private readonly IErrorTranslationService _errorTranslationService;
    private readonly DispatcherTimer _timer;

    public OfferPool Pool { get; set; } = new();

    [ObservableProperty]
    private OfferDisplayModel _currentOffer;

    [ObservableProperty]
    private bool _hasOffers;

    [ObservableProperty]
    private OfferFilter _selectedFilter;

    /// <summary>
    /// Rotation takes 100 ticks, so the default 10 matches the constructor's 100 ms interval (100 ×
    /// 100 ms = 10 s) even though the change handler never runs for the initial value.
    /// </summary>
    [ObservableProperty]
    private int _secondsPerOffer = 10;

    [ObservableProperty]
    private bool _isFilterVisible;

    [ObservableProperty]
    private double _progressValue;

    [RelayCommand]
    private void ToggleFilterVisibility() => IsFilterVisible = !IsFilterVisible;

    public ObservableCollection<Promotion> ActivePromotions { get; } = new();

    public CustomerOffersViewModel(
        IProductService productService,
        IErrorTranslationService errorTranslationService)
    {
        _productService = productService;
        _errorTranslationService = errorTranslationService;
        _timer = new DispatcherTimer();
        _timer.Interval = TimeSpan.FromMilliseconds(100);
        // Each tick adds 1, so one offer stays visible for 100 intervals before rotating and the
        // progress bar restarts.
        _timer.Tick += (s, e) =>
        {
            ProgressValue += 1;
            if (ProgressValue >= 100)
            {
                ProgressValue = 0;
                RotateOffer();
            }
        };

        CurrentOffer = new OfferDisplayModel { ProductName = Localize(SLKey.Loading ) };

        // The reload is marshalled onto the UI thread so ActivePromotions, the bound properties
        // and the timer are only touched there.
        WeakReferenceMessenger.Default.Register<ProductUpdatedMessage>(this, async (r, m) =>
        {
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                await LoadOffersAsync();
            });
        });
    }

    public async Task LoadOffersAsync()
    {
        try
        {
            var imageCacheService = App.Services?.GetService(typeof(IImageCacheService)) as IImageCacheService;
            var now = DateTime.UtcNow;

            var products = await _productService.GetProductsWithActivePromotionsAsync();
            
            var activePromos = new List<Promotion>();
            foreach (var p in products)
            {
                foreach (var promo in p.Promotions)
                {
                    // Both date bounds are inclusive, and a missing EndDate means the promotion
                    // never expires.
                    if (promo.IsActive && !promo.IsHiddenFromDisplay && promo.StartDate <= now && (!promo.EndDate.HasValue || promo.EndDate.Value >= now))
                    {
                        // Links the promotion back to its product so image caching and the pricing
                        // and naming in UpdateCurrentOfferModel can reach it.
                        promo.Product = p;
                        activePromos.Add(promo);
                    }
                }
            }

            // Pre-cache all promotion images in parallel.
            if (imageCacheService != null)
            {
                // Distinct keeps several promotions on one product from caching the same image
                // path twice.
                var urls = activePromos
                    .Where(a => !string.IsNullOrEmpty(a.Product?.ImagePath))
                    .Select(a => a.Product!.ImagePath!)
                    .Distinct();
                await Task.WhenAll(urls.Select(url => imageCacheService.ResolveAndCacheAsync(url)));
            }

            _allOffers = activePromos;
            FilterAndPopulate();

            // FilterAndPopulate has already set these values; on an empty result this branch
            // additionally clears CurrentOffer and leaves the timer stopped.
            var hasActive = ActivePromotions.Any();
            HasOffers = hasActive;
            if (hasActive)
            {
                _currentOfferIndex = 0;
                UpdateCurrentOfferModel(ActivePromotions[_currentOfferIndex]);
                ProgressValue = 0;
                _timer.Start();
            }
            else
            {
                CurrentOffer = null;
                _timer.Stop();
            }
        }
        catch (Exception ex)
        {
            // On failure the friendly message is shown in the product-name slot, and the previous
            // _allOffers and timer state are kept.
            var msg = _errorTranslationService.GetFriendlyMessage(ex);
            CurrentOffer = new OfferDisplayModel { ProductName = msg };
        }
    }



    [RelayCommand]
    private void SetFilter(string value)
    {
        // Strings that do not parse are ignored; setting the filter it already has raises no
        // change, so no re-filter happens.
        if (Enum.TryParse<OfferFilter>(value, out var filter))
        {
            SelectedFilter = filter;
        }
    }

    partial void OnSelectedFilterChanged(OfferFilter value)
    {
        FilterAndPopulate();
    }

    private void FilterAndPopulate()
    {
        // The timer stays stopped unless some offer survives filtering, and rotation then restarts
        // from the first offer with progress at zero.
        _timer.Stop();
        ActivePromotions.Clear();

        var now = DateTime.UtcNow;
        // A single timestamp is taken so every promotion is checked against the same moment.
        IEnumerable<Promotion> filtered = _allOffers.AsEnumerable()
            .Where(p => Pool.Matches(p, now));

        switch (SelectedFilter)
        {
            case OfferFilter.Retail:
                filtered = filtered.Where(p => p.AppliesTo == PromotionTarget.Retail || p.AppliesTo == PromotionTarget.Both);
                break;
            case OfferFilter.Wholesale:
                filtered = filtered.Where(p => p.AppliesTo == PromotionTarget.Wholesale || p.AppliesTo == PromotionTarget.Both);
                break;
            case OfferFilter.LimitedTime:
                // Limited-time means any promotion with an end date, regardless of its target.
                filtered = filtered.Where(p => p.EndDate.HasValue);
                break;
            case OfferFilter.All:
            default:
                break;
        }

        foreach (var offer in filtered)
        {
            ActivePromotions.Add(offer);
        }

        HasOffers = ActivePromotions.Any();
        if (HasOffers)
        {
            _currentOfferIndex = 0;
            UpdateCurrentOfferModel(ActivePromotions[_currentOfferIndex]);
            ProgressValue = 0;
            _timer.Start();
        }
        else
        {
            CurrentOffer = new OfferDisplayModel { ProductName = Localize(SLKey.NoOffersAvailableCurrentlyExclam) };
        }
    }

    partial void OnSecondsPerOfferChanged(int value)
    {
        // Adjust interval based on seconds per offer
        _timer.Interval = TimeSpan.FromMilliseconds(Math.Clamp(value, 2, 120) * 10);
    }

    private void RotateOffer()
    {
        // Guards the modulo-style wrap below against an empty collection.
        if (!ActivePromotions.Any()) return;
        
        // Wraps cyclically: with three offers the index goes 0, 1, 2, then back to 0.
        _currentOfferIndex++;
        if (_currentOfferIndex >= ActivePromotions.Count)
        {
            _currentOfferIndex = 0;
        }
            
        UpdateCurrentOfferModel(ActivePromotions[_currentOfferIndex]);
    }

    private void UpdateCurrentOfferModel(Promotion promo)
    {
        // Without a product the name falls back to the localized bundle label, and both prices
        // keep their defaults.
        var model = new OfferDisplayModel
        {
            ProductName = promo.Product != null ? VariantPricing.PromotionName(promo.Product, promo) : Localize(SLKey.BundleDeal),
            ProductImage = promo.Product?.ImagePath,
            EndDate = promo.EndDate
        };

        if (promo.Product != null)
        {
            model.OriginalPrice = VariantPricing.PromotionBasePrice(promo.Product, promo);
            model.CurrentPrice = VariantPricing.PromotionalPrice(promo.Product, promo);
        }


        // Promotions for both targets and any unlisted target share the Special badge styling.
        switch (promo.AppliesTo)
        {
            case PromotionTarget.Retail:
                model.BadgeText = Localize(SLKey.Retail);
                model.BadgeColor = SystemColors.Entry.SaleBadgeColor;
                model.BadgeForeground = SystemColors.Entry.Background;
                break;
            case PromotionTarget.Wholesale:
                model.BadgeText = Localize(SLKey.Wholesale);
                model.BadgeColor = SystemColors.Click.BtnActive;
                model.BadgeForeground = SystemColors.Click.Btn;
                break;
            case PromotionTarget.Both:
            default:
                model.BadgeText = Localize(SLKey.Special);
                model.BadgeColor = SystemColors.Inset.And[SystemColors.Entry.SaleBadgeUsageCount];
                model.BadgeForeground = SystemColors.Text.BtnCancel;
                break;
        }

        CurrentOffer = model;
    }

    [RelayCommand]
    private void Close()
    {
        _timer.Stop();
        RequestClose?.Invoke();
    }

    public event Action RequestClose;
    /// <summary>
    /// Call when the view goes away so the messenger no longer reloads this instance and the timer
    /// stops ticking.
    /// </summary>
    public void Cleanup()
    {
        _timer.Stop();
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
