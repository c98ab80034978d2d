using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces
{
    /// <summary>
    /// The shop's own "what kind of business is this" profile, and the feature gates that
    /// follow from it.
    /// </summary>
    public interface IBusinessProfileService
    {
        /// <summary>
        /// The settings-table key under which the chosen business type is stored.
        /// </summary>
        public const string SettingKey = "Business_Type";

        JalneVik.Core.Enums.BusinessType Current { get; }

        /// <summary>Wholesale price tier.</summary>
        bool UsesWholesale { get; }

        /// <summary>Packaging/loose-unit costing.</summary>
        bool UsesPackaging { get; }

        /// <summary>Weight-based measurement units.</summary>
        bool UsesWeight { get; }

        /// <summary>Product reference numbers.</summary>
        bool UsesProductReference { get; }

        /// <summary>POS category tab bar.</summary>
        bool UsesPosCategoryTabs { get; }

        /// <summary>Barcode printing on labels.</summary>
        bool UsesBarcode { get; }

        /// <summary>Kitchen tickets and the print center.</summary>
        bool UsesPrintCenter { get; }

        /// <summary>Customer/driver/delivery-time/pickup-time order details.</summary>
        bool UsesOrderDetails { get; }

        /// <summary>Proforma flow (price quote before committing a sale).</summary>
        bool UsesProforma { get; }

        /// <summary>Purchase-order flow.</summary>
        bool UsesPurchaseOrders { get; }

        /// <summary>Supplier master.</summary>
        bool UsesSuppliers { get; }
        /// <summary>
        /// Whether the zakat features are switched on for this business type.
        /// </summary>
        bool UsesZakat { get; }

        /// <summary>
        /// The business types that may be chosen - see <see cref="IsAvailable"/>.
        /// </summary>
        IReadOnlyList<JalneVik.Core.Enums.BusinessType> AvailableTypes { get; }

        /// <summary>
        /// Whether the given type may be picked; AvailableTypes lists the same choices.
        /// </summary>
        bool IsAvailable(JalneVik.Core.Enums.BusinessType type);

        /// <summary>Reads the persisted business type.</summary>
        Task<JalneVik.Core.Enums.BusinessType> LoadAsync();

        /// <summary>Persists a new business type.</summary>
        Task SetAsync(JalneVik.Core.Enums.BusinessType type);

        /// <summary>
        /// Raised when the business type changes, so that feature gates can be read again.
        /// </summary>
        event System.EventHandler? Changed;
    }
}
