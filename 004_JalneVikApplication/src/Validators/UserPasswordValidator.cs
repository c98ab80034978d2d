/*
 * Requires a password of at least four characters, but only when one is given: null or empty
 * passes, "abc" fails, "abcd" passes.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators
{
    public class UserPasswordValidator : AbstractValidator<string>
    {
         public UserPasswordValidator(IStringLocalizer localizer)
         {
            RuleFor(x => x)
                .MinimumLength(4).WithMessage(localizer.Get("Validator_User_PasswordTooShort"))
                .When(x => !string.IsNullOrEmpty(x));
         }
    }
}
