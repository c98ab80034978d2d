#pragma warning disable 219, 612, 618
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations
{
    public partial class CustomerLedgerTables : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "10.0.7");
        }
    }
}
