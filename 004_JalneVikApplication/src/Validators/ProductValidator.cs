/*
 * Validates a product and each of its units. The product needs a name of 3 to 100 characters, a
 * non-negative purchase price, a positive retail price and a base unit name, and every unit is
 * checked by the unit validator.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class ProductValidator : AbstractValidator<Product>
{
    public ProductValidator(IStringLocalizer localizer)
    {
        // By default, rules on one property keep running after a failure, so an empty name reports
        // both the required message and the too-short message.
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage(localizer.Get("Validation_ProductNameRequired"))
            .MinimumLength(3).WithMessage(localizer.Get("Validation_ProductNameTooShort"))
            .MaximumLength(100).WithMessage(localizer.Get("Validation_ProductNameTooLong"));

        RuleFor(x => x.PurchasePrice)
            .GreaterThanOrEqualTo(0).WithMessage(localizer.Get("Validation_ProductPurchasePriceNonNegative"));

        RuleFor(x => x.RetailPrice)
            .GreaterThan(0).WithMessage(localizer.Get("Validation_ProductRetailPricePositive"));

        RuleFor(x => x.BaseUnitName)
            .NotEmpty().WithMessage(localizer.Get("Validation_ProductBaseUnitNameRequired"));

        RuleForEach(x => x.Units).SetValidator(new ProductUnitValidator(localizer));
    }
}

public class ProductUnitValidator : AbstractValidator<ProductUnit>
{
    public ProductUnitValidator(IStringLocalizer localizer)
    {
        RuleFor(x => x.UnitName)
            .NotEmpty().WithMessage(localizer.Get("Validation_ProductUnitNameRequired"));

        RuleFor(x => x.ConversionFactor)
            .GreaterThan(0).WithMessage(localizer.Get("Validation_ProductUnitConversionFactorPositive"));

        // Unlike the product's own retail price, a unit's retail price may be zero.
        RuleFor(x => x.RetailPrice)
            .GreaterThanOrEqualTo(0).WithMessage(localizer.Get("Validation_ProductUnitRetailPriceNonNegative"));
    }
}
