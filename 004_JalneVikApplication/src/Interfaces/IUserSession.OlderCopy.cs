/*
 * Holds a readable and writable current user that may be null.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IUserSession
{
    User? CurrentUser { get; set; }
}
