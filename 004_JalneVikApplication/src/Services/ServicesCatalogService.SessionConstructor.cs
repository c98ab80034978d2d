/*
 * Primary constructor of the partial catalog service; it keeps the context factory, audit service
 * and current-session service in fields shared by the save methods.
 */
using Microsoft.EntityFrameworkCore;

using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Numerics;
using JalneVik.Core.Entities;
using JalneVik.Core.Utils;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Handles service catalog mutations including saving services and workers.
/// </summary>
public partial class ServicesCatalogService(
    IDbContextFactory<JalneVikDbContext> contextFactory,
    IAuditService audit,
    ICurrentSessionService sessionService) : IServicesCatalogService
{
  /// <summary>
  /// Each save method opens its own context from this factory and disposes it on return.
  /// </summary>
  private readonly IDbContextFactory<JalneVikDbContext> _contextFactory = contextFactory;
  private readonly IAuditService _audit = audit;
  private readonly ICurrentSessionService _sessionService = sessionService;
}
