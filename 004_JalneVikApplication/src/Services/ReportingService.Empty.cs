namespace JalneVik.Application.Services;

using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;

public partial class ReportingService : IReportingService
{
}
