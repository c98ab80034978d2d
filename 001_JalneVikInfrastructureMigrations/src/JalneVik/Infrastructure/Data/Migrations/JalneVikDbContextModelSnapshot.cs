/*
 * Holds the EF Core model snapshot for JalneVikDbContext that new migrations are diffed against.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Data.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    partial class JalneVikDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Empty, so the snapshot records no entities.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
        }
    }
}
