/*
 * Edits one product's promotion for a single price target, optionally narrowed to one variant
 * through SetScope. LoadPromotion fills the discount fields from a stored promotion. StartCreate
 * and StartEdit open editing, and StartEdit also snapshots the fields so CancelEdit can restore
 * them and CanSave can insist on a change. Save asks for confirmation when a dialog service
 * exists, converts the dates to UTC and adds a new active promotion; Delete deactivates the
 * promotions for the same product, target and variant. After either succeeds, the code broadcasts
 * ProductUpdatedMessage, raises Changed and shows a toast, while failures show a translated error
 * toast.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core.Entities;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using System;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Promotions
{
    public partial class PromotionEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Optional; when it is null, L returns the key itself as the text.
        /// </summary>
        private readonly ILocalizationService? _localizationService;
        private readonly Product _product;
        private readonly IProductService _productService;
        private readonly PromotionTarget _target;
        /// <summary>
        /// Null means the promotion applies to the whole product rather than to a variant.
        /// </summary>
        private int? _variantId;
        /// <summary>
        /// Set by SetScope to the variant's list price; when null, OriginalPrice falls back to the
        /// product's own prices.
        /// </summary>
        private decimal? _originalPriceOverride;
        /// <summary>
        /// Backing delegate for the Changed event, invoked after a successful Save or Delete.
        /// </summary>
        private Action? _changed;

        // UI State
        [ObservableProperty]
        private bool _isEditing;

        [ObservableProperty]
        private bool _isExpanded;

        [ObservableProperty]
        private bool _hasActivePromotion;

        /// <summary>
        /// Also returns the key when the service returns null for it.
        /// </summary>
        private string L(string key)
        {
            return _localizationService?.Get(key) ?? key;
        }

        public string Title
        {
            // Any target other than Retail or Wholesale gets the shared label.
            get => _target switch
            {
                PromotionTarget.Retail => L("Catalog.RetailPromo"),
                PromotionTarget.Wholesale => L("Catalog.WholesalePromo"),
                _ => L("Catalog.PromoShared")
            };
        }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NewPrice))]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private PromotionType _discountType = PromotionType.Percentage;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(NewPrice))]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private decimal _discountValue;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private DateTimeOffset _startDate = DateTimeOffset.Now;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private DateTimeOffset? _endDate;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private bool _isPermanent = true;

        private readonly IAuthService _authService;
        private readonly IDialogService? _dialogService;
        private readonly IErrorTranslationService _errorTranslationService;

        // Original values for cancellation
        private bool _tempExpirySet;
        /// <summary>
        /// Snapshot filled by StartEdit. CancelEdit restores from it, and CanSave compares against
        /// it, but only while _tempExpirySet is true.
        /// </summary>
        private decimal _origDiscountValue;
        private PromotionType _origDiscountType;
        private DateTimeOffset _origStartDate;
        private DateTimeOffset? _origEndDate;
        private bool _origIsPermanent;

        // Permissions
        public bool CanAdd { get; private set; }
        /// <summary>
        /// These are set only by RefreshPermissions, which runs once in the constructor. With no
        /// current user all three stay false, so every command returns early.
        /// </summary>
        public bool CanEdit { get; private set; }
        public bool CanDelete { get; private set; }

        /// <summary>
        /// The conditional binds looser than ??, so a non-Retail target uses the wholesale price,
        /// or 0 when that is null. A shared target therefore prices against wholesale.
        /// </summary>
        public decimal OriginalPrice => _originalPriceOverride ?? (_target == PromotionTarget.Retail ? _product.RetailPrice : _product.WholesalePrice ?? 0m);

        /// <summary>
        /// Passing null returns to product scope. Editing is closed without restoring snapshot
        /// values, and the computed properties are raised by hand because they have no backing
        /// fields.
        /// </summary>
        public void SetScope(ProductVariant? variant)
        {
            _variantId = variant?.Id;
            _originalPriceOverride = variant != null
                ? (_target == PromotionTarget.Retail
                    ? VariantPricing.ListRetail(_product, variant)
                    : VariantPricing.ListWholesale(_product, variant))
                : null;
            IsEditing = false;
            OnPropertyChanged(nameof(OriginalPrice));
            OnPropertyChanged(nameof(NewPrice));
            OnPropertyChanged(nameof(Title));
        }

        public event Action? Changed
        {
            add => _changed += value;
            remove => _changed -= value;
        }

        /// <summary>
        /// For example, an original price of 200 with a 15 percent discount gives 200 - 30 = 170. A
        /// fixed discount of 250 on 200 gives -50, which is clamped to 0, as is any percentage over
        /// 100.
        /// </summary>
        public decimal NewPrice
        {
            get
            {
                decimal original = OriginalPrice;
                decimal result;
                
                if (DiscountType == PromotionType.Percentage)
                {
                    result = original - (original * (DiscountValue / 100m));
                }
                else
                {
                    result = original - DiscountValue;
                }

                return result < 0 ? 0 : result;
            }
        }

        public PromotionEditorViewModel(Product product, IProductService productService, IAuthService authService, PromotionTarget target, ILocalizationService localizationService, IErrorTranslationService errorTranslationService, IDialogService? dialogService = null)
        {
            _localizationService = localizationService;
            _product = product;
            _productService = productService;
            _authService = authService;
            _target = target;
            _errorTranslationService = errorTranslationService;
            _dialogService = dialogService;
            // Permissions are read only here, so later changes to the signed-in user are not
            // reflected.
            RefreshPermissions();
        }

        private void RefreshPermissions()
        {
            var user = _authService.CurrentUser;
            if (user != null)
            {
                CanAdd = _authService.HasPermission(user, PermissionKeys.PromotionAdd);
                CanEdit = _authService.HasPermission(user, PermissionKeys.PromotionEdit);
                CanDelete = _authService.HasPermission(user, PermissionKeys.PromotionDelete);
            }
        }

        /// <summary>
        /// A null promotion resets only DiscountValue and IsPermanent; DiscountType, StartDate and
        /// any earlier values keep what they had.
        /// </summary>
        public void LoadPromotion(Promotion? promotion)
        {
            if (promotion != null)
            {
                HasActivePromotion = true;
                
                DiscountType = promotion.DiscountType;
                DiscountValue = promotion.DiscountValue;
                
                // The dates are stored in UTC (Save sends UtcDateTime), so they are read as UTC
                // and shown in local time.
                StartDate = new DateTimeOffset(DateTime.SpecifyKind(promotion.StartDate, DateTimeKind.Utc)).ToLocalTime();
                
                // EndDate is assigned before IsPermanent is cleared, so OnIsPermanentChanged finds
                // a value and does not substitute its one-week default.
                if (promotion.EndDate.HasValue) {
                    EndDate = new DateTimeOffset(DateTime.SpecifyKind(promotion.EndDate.Value, DateTimeKind.Utc)).ToLocalTime();
                    IsPermanent = false;
                } else {
                    IsPermanent = true;
                }
            }
            else
            {
                HasActivePromotion = false;
                DiscountValue = 0m;
                IsPermanent = true;
            }
        }

        partial void OnDiscountTypeChanged(PromotionType value)
        {
            OnPropertyChanged(nameof(NewPrice));
        }

        partial void OnDiscountValueChanged(decimal value)
        {
            OnPropertyChanged(nameof(NewPrice));
        }

        /// <summary>
        /// Turning permanence on clears the end date. Turning it off supplies an end date one week
        /// from now only if none is set.
        /// </summary>
        partial void OnIsPermanentChanged(bool value)
        {
            if (value)
            {
                EndDate = null;
            }
            else if (!EndDate.HasValue)
            {
                EndDate = DateTimeOffset.Now.AddDays(7);
            }
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void StartCreate()
        {
            // Setting IsPermanent clears EndDate through OnIsPermanentChanged only when the flag
            // actually changes from false.
            if (!CanAdd) return;
            
            DiscountValue = 0m;
            DiscountType = PromotionType.Percentage;
            StartDate = DateTimeOffset.Now;
            IsPermanent = true;
            // With no snapshot in use, CanSave accepts any valid values and CancelEdit leaves the
            // fields as they are.
            _tempExpirySet = false;
            IsEditing = true;
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void StartEdit()
        {
            if (!CanEdit) return;
            _origDiscountValue = DiscountValue;
            _origDiscountType = DiscountType;
            _origStartDate = StartDate;
            _origEndDate = EndDate;
            _origIsPermanent = IsPermanent;
            // From here on, CanSave rejects a save until at least one field differs from the
            // snapshot.
            _tempExpirySet = true;
            IsEditing = true;
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void CancelEdit()
        {
            IsEditing = false;
            if (_tempExpirySet)
            {
                DiscountValue = _origDiscountValue;
                DiscountType = _origDiscountType;
                StartDate = _origStartDate;
                EndDate = _origEndDate;
                IsPermanent = _origIsPermanent;
            }
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        private async Task Save()
        {
            // Repeats the CanExecute check for direct calls. The existing-promotion flag chooses
            // whether edit or add permission is required, although both paths add a new record.
            if ((IsEditing && !CanSave())
                || (HasActivePromotion && !CanEdit)
                || (!HasActivePromotion && !CanAdd)) {
                return;
            }

            if (_dialogService != null)
            {
                bool? confirmed = await _dialogService.ShowConfirmationAsync(
                    L("Catalog.EditPromoTitle"),
                    L("Catalog.EditPromoMessage"));
                // A dismissed dialog returns null, which counts as a refusal.
                if (confirmed != true) {
                    return;
                }
            }

            DateTime? endTime = null;
            if (!IsPermanent && EndDate.HasValue)
            {
                // Moves the end to the last tick of the chosen calendar day in its own offset. For
                // example, a date picked at any hour with offset +02:00 becomes 23:59:59.9999999
                // local, which is 21:59:59.9999999 UTC that same day.
                DateTime dayEnd = EndDate.Value.Date.AddDays(1).AddTicks(-1);
                DateTimeOffset dayEndOffset = new DateTimeOffset(dayEnd, EndDate.Value.Offset);
                endTime = dayEndOffset.UtcDateTime;
            }

            // Always a new record marked active; edits are saved as new promotions rather than as
            // updates.
            var promo = new Promotion
            {
                ProductId = _product.Id,
                ProductVariantId = _variantId,
                DiscountType = DiscountType,
                AppliesTo = _target,
                DiscountValue = DiscountValue,
                StartDate = StartDate.UtcDateTime,
                EndDate = endTime,
                IsActive = true
            };
            try {
                await _productService.AddPromotionAsync(promo);
                // From now on, a further Save is checked against edit permission instead of add
                // permission.
                HasActivePromotion = true;
                IsEditing = false;
                OnPropertyChanged(nameof(NewPrice));
                WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(_product.Id));
                _changed?.Invoke();
                _dialogService?.ShowToast(
                    L("Common.Success"),
                    L("Catalog.PromoSaved"),
                    NotificationType.Success);
            }
            catch (System.Exception ex) {
                // Editing stays open and the fields stay as entered, so the user can retry.
                _dialogService?.ShowToast(
                    L("Common.Error"),
                    _errorTranslationService.GetFriendlyMessage(ex),
                    NotificationType.Error);
            }
        }

        /// <summary>
        /// The order matters: editing must be open and the discount must be positive before the
        /// change test runs.
        /// </summary>
        private bool CanSave()
        {
            if (!IsEditing)
                return false;

            if (DiscountValue <= 0)
                return false;

            // Compares calendar dates only, so an end on the same day as the start is allowed.
            if (!IsPermanent && EndDate.HasValue && EndDate.Value.Date < StartDate.Date)
                return false;

            // A new promotion has no snapshot to compare with, so passing validation is enough.
            if (!_tempExpirySet)
                return true;

            // Detect any field change
            if (DiscountValue != _origDiscountValue ||
                DiscountType != _origDiscountType ||
                StartDate != _origStartDate ||
                EndDate != _origEndDate ||
                IsPermanent != _origIsPermanent)
                return true;

            // An edit that matches the snapshot exactly cannot be saved.
            return false;
        }

        [RelayCommand]
        private async Task Delete()
        {
            if (!CanDelete) {
                return;
            }

            if (_dialogService != null)
            {
                var confirmed = await _dialogService.ShowConfirmationAsync(
                    L("Common.Confirm"),
                    L("Catalog.RemovePromoMessage"));
                if (confirmed != true) return;
            }

            try
            {
                // Affects every promotion for this product, target and variant scope, not one
                // chosen record.
                await _productService.DeactivatePromotionsAsync(_product.Id, _target, _variantId);
                
                HasActivePromotion = false;
                IsEditing = false;
                // Only the amount is reset; type and dates keep their last values for the next
                // StartCreate or StartEdit.
                DiscountValue = 0m;
                
                WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(_product.Id));
                _changed?.Invoke();
                _dialogService?.ShowToast(L("Common.Success"), L("Catalog.PromoRemoved"), NotificationType.Success);
            }
            catch (System.Exception ex)
            {
                _dialogService?.ShowToast(L("Common.Error"), _errorTranslationService.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }
    }
}
