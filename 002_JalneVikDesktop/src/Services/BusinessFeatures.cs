/*
 * Exposes business profile switches as one shared, bindable object: each Uses flag reads from the
 * attached IBusinessProfileService and falls back to a fixed default while none is attached.
 * Attach stores the profile, forwards its Changed event as a PropertyChanged with an empty name,
 * which tells listeners that every property may have changed, and raises one such notification at
 * once. Several properties combine flags, and ZeroColumns edits comma-separated column
 * definitions.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services
{
    public sealed class BusinessFeatures : INotifyPropertyChanged
    {
        private static readonly BusinessFeatures _instance = new BusinessFeatures();
        public static BusinessFeatures Instance => _instance;

        private IBusinessProfileService? _profile;
        public event PropertyChangedEventHandler? PropertyChanged;

        private BusinessFeatures() { }

        public void Attach(IBusinessProfileService profile)
        {
            // Re-attaching the same instance returns early so the Changed handler is not
            // subscribed twice; attaching a different profile leaves the earlier handler in place.
            if (_profile == profile) return;
            _profile = profile;
            profile.Changed += (_, _) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public bool UsesWholesale => _profile?.UsesWholesale ?? true;
        public bool UsesPackaging => _profile?.UsesPackaging ?? true;
        /// <summary>
        /// With wholesale off, the middle of the three column definitions becomes "0".
        /// </summary>
        public string UnitPriceColumns => UsesWholesale ? "1,1,1" : "1,0,1";
        /// <summary>
        /// With no profile attached, packaging defaults to true and order details to false, so the
        /// unit column shows.
        /// </summary>
        public bool ShowsUnitColumn => UsesPackaging && !UsesOrderDetails;
        public bool UsesWeight => _profile?.UsesWeight ?? true;
        public bool UsesProductReference => _profile?.UsesProductReference ?? true;
        public bool UsesPosCategoryTabs => _profile?.UsesPosCategoryTabs ?? false;
        public bool ShowsTwoPriceTiles => UsesWholesale && !UsesPosCategoryTabs;
        public bool UsesBarcode => _profile?.UsesBarcode ?? true;
        public bool UsesPrintCenter => _profile?.UsesPrintCenter ?? true;
        public bool UsesOrderDetails => _profile?.UsesOrderDetails ?? false;
        public bool UsesProforma => _profile?.UsesProforma ?? true;
        public bool UsesPurchaseOrders => _profile?.UsesPurchaseOrders ?? true;
        public bool UsesSuppliers => _profile?.UsesSuppliers ?? true;
        public bool UsesZakat => _profile?.UsesZakat ?? true;
        public bool UsesVariants => _profile?.UsesVariants ?? false;
        public bool UsesServiceOrders => _profile?.UsesServiceOrders ?? false;

        /// <summary>
        /// Sets the entries at the given zero-based indexes to "0" and skips out-of-range ones,
        /// e.g. ("1,1,1", 0, 5) returns "0,1,1".
        /// </summary>
        public static string ZeroColumns(string definitions, params int[] indexes)
        {
            var parts = definitions.Split(',');
            foreach (var i in indexes)
                if (i >= 0 && i < parts.Length) parts[i] = "0";
            return string.Join(",", parts);
        }
    }
}
