/*
 * Supplies Entity Framework Core with the model snapshot this migration targets, which records
 * only a product version annotation and no entities.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

public partial class AddClothingCatalog : Migration
{
    /// <summary>
    /// Entity Framework Core reads this as the model state after the migration runs.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        modelBuilder
            .HasAnnotation("ProductVersion", "10.0.4")
            ;
#pragma warning restore 612, 618
    }
}
