/*
 * Loads cash drawer sessions through short-lived contexts from _contextFactory: either one session
 * by id with its transactions, turned into a summary, or the sessions still open, optionally for
 * one user.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class CashDrawerService : ICashDrawerService
    {
        public async Task<CashDrawerSessionSummaryDto> GetByIdAsync(int id)
        {
            // The context stays alive until BuildSummaryAsync finishes, because that method is
            // given both the context and the loaded session.
            using var context = await _contextFactory.CreateDbContextAsync();
            var session = await context.CashDrawerSessions
                .Include(d => d.Transactions)
                .FirstOrDefaultAsync(d => d.Id == id);
            // A missing id surfaces as an ArgumentException instead of a null result.
            if (session == null) throw new ArgumentException("Cash drawer session not found");
            return await BuildSummaryAsync(context, session);
        }

        private async Task<IEnumerable<CashDrawerSession>> GetOpenSessionsAsync(int? userId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.CashDrawerSessions
                .Where(d => d.ClosedAt == null);

            // When userId is null this filter is skipped, so open sessions of every user are
            // returned.
            if (userId.HasValue)
                query = query.Where(d => d.UserId == userId.Value);

            // Listed here because the context is disposed on return; only sessions with ClosedAt
            // unset.
            return await query
                .Include(d => d.User)
                .OrderByDescending(d => d.ClosedAt)
                .ToListAsync();
        }
    }
}
