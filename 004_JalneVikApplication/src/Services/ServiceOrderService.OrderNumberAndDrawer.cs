/*
 * Computes the next service order number within the current day's numeric range, and finds the
 * open cash drawer session for a user, honouring a shared-drawer setting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ServiceOrderService : IServiceOrderService
    {
        #region Query methods — reads only

        private static async Task<long> GenerateOrderNumberAsync(JalneVikDbContext db)
        {
            long dayBase = DailyOrderNumberBase(DateTime.Now);

            // Only numbers above the day base and at most base plus 999 count, so a day holds up
            // to 999 numbers.
            long? maxNumber = await db.ServiceOrders
                .Where(o => o.OrderNumber > dayBase && o.OrderNumber <= dayBase + 999L)
                .MaxAsync(o => (long?)o.OrderNumber);

            // With no orders yet today, numbering starts at base plus one; a latest of base+41
            // yields base+42.
            long lastNumber = maxNumber ?? dayBase;
            if (lastNumber >= dayBase + 999L)
            {
                throw UserErrors.WithText(
                    new InvalidOperationException($"The daily limit of {MaxOrdersPerDay} service orders has been reached."),
                    "ServiceOrders.DailyLimitReached",
                    MaxOrdersPerDay);
            }

            return lastNumber + 1L;
        }

        private async Task<CashDrawerSession?> GetOpenCashDrawerSessionAsync(JalneVikDbContext db, int? userId)
        {
            if (!userId.HasValue)
                return null;

            // When the drawer is shared, any open session matches regardless of owner; otherwise
            // only the user's own.
            bool sharedDrawer = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);

            return await db.CashDrawerSessions
                .FirstOrDefaultAsync(s => s.ClosedAt == null && (sharedDrawer || s.UserId == userId));
        }

        #endregion
    }
}
