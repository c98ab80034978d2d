/*
 * Holds the current user and session token, both nullable and settable.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IUserSession
{
    User? CurrentUser { get; set; }
    string? SessionToken { get; set; }
}
