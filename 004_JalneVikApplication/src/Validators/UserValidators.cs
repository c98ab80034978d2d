/*
 * Holds two validators: one checks a User's name, job title and optional phone, and the other
 * checks a bare password string. Both read their messages from the localizer in their
 * constructors.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class UserValidator : AbstractValidator<User>
{
    public UserValidator(IStringLocalizer localizer)
    {
        RuleFor(u => u.FullName).NotEmpty().WithMessage(localizer.Get(Resources.User_FullName_Empty)).MaximumLength(100).WithMessage(localizer.Get(Resources.User_FullName_TooLong));
        RuleFor(u => u.JobTitle).NotEmpty().WithMessage(localizer.Get(Resources.User_JobTitle_Empty));
        RuleFor(u => u.Phone).Matches(Message.PhoneRegex).WithMessage(localizer.Get(Resources.User_Phone_Invalid)).When(u => !string.IsNullOrEmpty(u.Phone));
    }
}

public class UserPasswordValidator : AbstractValidator<string>
{
    public UserPasswordValidator(IStringLocalizer localizer)
    {
        // The When condition skips empty passwords, so an empty string passes. "abc" fails the
        // four-character minimum, while "abcd" passes.
        RuleFor(p => p).MinimumLength(4).WithMessage(localizer.Get(Resources.User_Password_TooShort)).When(p => !string.IsNullOrEmpty(p));
    }
}
