/*
 * Holds the current User for the session; it is null until assigned.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Services;

public class UserSession : IUserSession
{
    public User? CurrentUser { get; set; }
}
