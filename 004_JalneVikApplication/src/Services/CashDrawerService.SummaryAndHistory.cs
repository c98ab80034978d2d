/*
 * Each call opens its own database context from the factory and disposes it when the method
 * returns. A summary loads one session with its transactions and passes both to the summary
 * builder, while history filters and sorts closed sessions inside the database query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class CashDrawerService : ICashDrawerService
    {
        public async Task<CashDrawerSessionSummaryDto> GetSessionSummaryAsync(int sessionId)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            var session = await dbContext.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.Id == sessionId);
            
            if (session == null)
            {
                throw UserErrors.WithText<ArgumentException>(new ArgumentException("Session not found"), "حدث خطأ ما");
            }

            // Awaiting here keeps the context alive until the summary is built, because it is
            // disposed when this method returns.
            return await BuildSessionSummaryAsync(dbContext, session);
        }

        public async Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            var query = dbContext.CashDrawerSessions.Where(s => s.ClosedAt != null);
            
            if (userId.HasValue)
            {
                // A null userId skips this filter, so closed sessions of every user are returned.
                query = query.Where(s => s.UserId == userId.Value);
            }

            // ToListAsync runs the query before the context is disposed.
            return await query.Include(s => s.User).OrderByDescending(s => s.ClosedAt).ToListAsync();
        }
    }
}
