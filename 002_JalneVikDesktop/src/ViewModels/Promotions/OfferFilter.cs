/*
 * Four offer filter choices, with All as the enum's default zero value.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.Promotions;

public enum OfferFilter
{
    All,
    Retail,
    Wholesale,
    LimitedTime
}
