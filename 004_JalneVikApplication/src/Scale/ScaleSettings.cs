namespace JalneVik.Application.Scale;

/// <summary>
/// Chooses whether the price in a scale code is ignored, used, or used with a warning.
/// </summary>
public enum ScalePriceMode
{
    IgnoreCodePrice,
    UseCodePrice,
    UseCodePriceWithWarning,
}

/// <summary>
/// Unit conversion for the resolved weight, before
/// the price compute — a scale that emits integer grams would otherwise charge 1000x too much.
/// </summary>
public enum ScaleWeightUnit
{
    Kilogram,
    Gram,
}
