/*
 * Checks a Supplier with FluentValidation. Each error message is read from the localizer once,
 * when the validator is constructed, so a later change of language does not change this instance's
 * messages.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class SupplierValidator : AbstractValidator<Supplier>
{
    public SupplierValidator(IStringLocalizer localizer)
    {
        RuleFor(s => s.Name).NotEmpty().WithMessage(localizer.Get(Resources.Supplier_Name_Empty)).MaximumLength(100).WithMessage(localizer.Get(Resources.Supplier_Name_TooLong));
        RuleFor(s => s.Phone).NotEmpty().WithMessage(localizer.Get(Resources.Supplier_Phone_Empty)).Matches(Message.PhoneRegex).WithMessage(localizer.Get(Resources.Supplier_Phone_Invalid));
        RuleFor(s => s.Email).EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible).When(s => !string.IsNullOrEmpty(s.Email)).WithMessage(localizer.Get(Resources.Supplier_Email_Invalid));
        // The debt floor applies only while Id is 0. A supplier with Id 0 and TotalDebt -10 fails,
        // but one with Id 7 and the same debt passes.
        RuleFor(s => s.TotalDebt).GreaterThanOrEqualTo(0).When(s => s.Id == 0).WithMessage(localizer.Get(Resources.Supplier_InitialBalance_Negative));
    }
}
