/*
 * Validates a product's name, prices and base unit, then runs a nested unit validator over every
 * entry in its Units collection. All messages are looked up through the localizer once, when the
 * validator is constructed.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators
{
    public class ProductValidator : AbstractValidator<Product>
    {
        public ProductValidator(IStringLocalizer localizer)
        {
            RuleFor(p => p.Name)
                .NotEmpty().WithMessage(localizer.Get("Validator_Product_NameRequired"))
                .MinimumLength(3).WithMessage(localizer.Get("Validator_Product_NameTooShort"))
                .MaximumLength(100).WithMessage(localizer.Get("Validator_Product_NameTooLong"));

            // Zero passes here, unlike RetailPrice below, which must be strictly positive.
            RuleFor(p => p.PurchasePrice)
                .GreaterThanOrEqualTo(0).WithMessage(localizer.Get("Validator_Product_PurchasePriceNegative"));

            RuleFor(p => p.RetailPrice)
                .GreaterThan(0).WithMessage(localizer.Get("Validator_Product_RetailPriceZeroOrNegative"));

            RuleFor(p => p.BaseUnitName)
                .NotEmpty().WithMessage(localizer.Get("Validator_Product_BaseUnitRequired"));
                
            // Validate each unit in the collection
            RuleForEach(p => p.Units).SetValidator(new ProductUnitValidator(localizer));
        }
    }
    
    /// <summary>
    /// Receives the same localizer that ProductValidator was given, so product and unit messages
    /// come from one source.
    /// </summary>
    public class ProductUnitValidator : AbstractValidator<ProductUnit>
    {
        public ProductUnitValidator(IStringLocalizer localizer)
        {
            RuleFor(u => u.UnitName)
                .NotEmpty().WithMessage(localizer.Get("Validator_Product_UnitNameRequired"));

            // Must be above zero, so a factor of 0 or -1 fails.
            RuleFor(u => u.ConversionFactor)
                .GreaterThan(0).WithMessage(localizer.Get("Validator_Product_ConversionFactorZeroOrNegative"));
            
            // A unit price of 0 is accepted, even though the product's own RetailPrice must be
            // above 0.
            RuleFor(u => u.RetailPrice)
                .GreaterThanOrEqualTo(0).WithMessage(localizer.Get("Validator_Product_UnitRetailPriceNegative"));
        }
    }
}
