/*
 * Describes, for Entity Framework Core, the full target model that the LongServiceOrderNumber
 * migration leaves the database in. Up and Down apply no schema operations, so running or
 * reverting this migration changes no tables and only records this model as the state after it.
 * BuildTargetModel registers each entity by its string name, with its columns, store types, keys,
 * indexes and table name. EF Core compares this model with the next migration's model to work out
 * what that migration must change. No relationships between entities are configured here, so
 * columns such as CustomerId or JobId appear only as indexed integers.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261108131021_LongServiceOrderNumber")]
    public partial class LongServiceOrderNumber : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These annotations apply to the whole model. EF Core uses the maximum identifier
            // length when it shortens generated key and index names that would otherwise be too
            // long.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.8")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Entities are named by string rather than by CLR type, so this model stays fixed even
            // if the Customer class later gains or loses properties. The INTEGER and TEXT store
            // types follow the SQLite provider's mapping: integers and booleans become INTEGER,
            // while decimal and DateTime values are kept as TEXT.
            modelBuilder.Entity("JalneVik.Core.Entities.Customer", o => {
                // ValueGeneratedOnAdd means the database supplies Id on insert. Every entity below
                // configures Id the same way and uses it as its single-column primary key.
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Decimal>("CreditLimit").HasColumnType("TEXT");
                o.Property<Int32>("CreditTerms").HasColumnType("INTEGER");
                o.Property<Int32>("CustomerCategory").HasColumnType("INTEGER");
                o.Property<Decimal>("HourlyRate").HasColumnType("TEXT");
                o.Property<String>("ImageData").HasColumnType("TEXT");
                o.Property<DateTime>("LastActivity").HasColumnType("TEXT");
                o.Property<Int32>("UserId").HasColumnType("INTEGER");
                o.HasKey("Id");
                // Each single-column HasIndex here builds a non-unique index, so many customers
                // may share the same CreditTerms, CustomerCategory or UserId value.
                o.HasIndex("CreditTerms");
                o.HasIndex("CustomerCategory");
                o.HasIndex("UserId");
                o.ToTable("Customers");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.DemarcationPoint", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Decimal>("Altitude").HasColumnType("TEXT");
                o.Property<DateTime>("InstallationDate").HasColumnType("TEXT");
                o.Property<Int32>("RingSize").HasColumnType("INTEGER");
                // TestResult and TestResultIsPass are separate boolean columns, each stored as 0
                // or 1 in an INTEGER column.
                o.Property<Boolean>("TestResult").HasColumnType("INTEGER");
                o.Property<Boolean>("TestResultIsPass").HasColumnType("INTEGER");
                o.Property<Boolean>("WeatherProof").HasColumnType("INTEGER");
                // Only Latitude carries precision 18 and scale 2 in the model; other decimals
                // here, such as Altitude, have no precision set.
                o.Property<Decimal>("Latitude").HasPrecision(18, 2).HasColumnType("TEXT");
                // PointCode is this entity's only required string, with a recorded maximum length
                // of 100. The value-type columns are non-nullable because their CLR types are not
                // nullable.
                o.Property<String>("PointCode").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                o.HasKey("Id");
                o.ToTable("DemarcationPoints");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.EquipmentModel", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Int32>("ModelMarketPrice").HasColumnType("INTEGER");
                o.Property<Boolean>("RequireDuplicateSerialVerification").HasColumnType("INTEGER");
                o.Property<Int32>("ReturnedToStock").HasColumnType("INTEGER");
                o.HasKey("Id");
                // The unique index covers the pair of columns, not each column alone. Rows with
                // (ReturnedToStock, ModelMarketPrice) of (3, 500) and (4, 500) can coexist, but a
                // second (3, 500) row is rejected on insert or update.
                o.HasIndex("ReturnedToStock", "ModelMarketPrice").IsUnique();
                o.ToTable("EquipmentModel");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.InventoryItem", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // BranchId and ItemId are non-nullable here, unlike Item.BranchId, so every
                // inventory item row must hold a value for both.
                o.Property<Int32>("BranchId").HasColumnType("INTEGER");
                o.Property<Decimal>("Cost").HasColumnType("TEXT");
                o.Property<Int32>("CreatedBy").HasColumnType("INTEGER");
                o.Property<Int32>("ItemId").HasColumnType("INTEGER");
                o.Property<DateTime>("ReceivedDate").HasColumnType("TEXT");
                o.HasKey("Id");
                o.HasIndex("BranchId");
                o.HasIndex("ItemId");
                o.ToTable("InventoryItems");
            });

            // This entity declares no index besides its primary key.
            modelBuilder.Entity("JalneVik.Core.Entities.InventoryTransferRequest", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Decimal>("ApprovedQuantity").HasColumnType("TEXT");
                o.Property<Decimal>("DeliveredQuantity").HasColumnType("TEXT");
                o.Property<Boolean>("IsDeleted").HasColumnType("INTEGER");
                o.Property<Boolean>("IsModified").HasColumnType("INTEGER");
                o.Property<Decimal>("RequestedQuantity").HasColumnType("TEXT");
                o.Property<Int32>("RequestedToUserId").HasColumnType("INTEGER");
                o.Property<DateTime>("UpdatedAt").HasColumnType("TEXT");
                o.HasKey("Id");
                o.ToTable("InventoryTransferRequests");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.InventoryMovement", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // decimal and Decimal name the same type, so HourlyRateRecord and TotalAmount map
                // to TEXT like the other decimals.
                o.Property<decimal>("HourlyRateRecord").HasColumnType("TEXT");
                o.Property<DateTime>("MovementDate").HasColumnType("TEXT");
                o.Property<Int32>("MovementTypeId").HasColumnType("INTEGER");
                o.Property<decimal>("TotalAmount").HasColumnType("TEXT");
                o.HasKey("Id");
                o.HasIndex("MovementDate");
                o.HasIndex("MovementTypeId");
                o.ToTable("InventoryMovements");
            });

            // Job keeps only its key, ConfirmedBy and CreatedAt. ServiceOrder.JobId refers to it
            // only by value, because no relationship is configured.
            modelBuilder.Entity("JalneVik.Core.Entities.Job", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Int32>("ConfirmedBy").HasColumnType("INTEGER");
                o.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                o.HasKey("Id");
                o.HasIndex("CreatedAt");
                o.ToTable("Jobs");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.InventoryTransaction", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // IsRequired makes Comment, Destination, Reference and Source NOT NULL columns, so
                // inserting a row where any of them is null fails.
                o.Property<string>("Comment").IsRequired().HasColumnType("TEXT");
                o.Property<string>("Destination").IsRequired().HasColumnType("TEXT");
                o.Property<decimal>("AvailableQuantity").HasColumnType("TEXT");
                o.Property<decimal>("CostPrice").HasColumnType("TEXT");
                o.Property<string>("Reference").IsRequired().HasColumnType("TEXT");
                o.Property<decimal>("ModelId").HasColumnType("TEXT");
                o.Property<string>("Source").IsRequired().HasColumnType("TEXT");
                o.Property<decimal>("Quantity").HasColumnType("TEXT");
                o.Property<DateTime>("LastModified").HasColumnType("TEXT");
                o.Property<decimal>("TotalValue").HasColumnType("TEXT");
                o.HasKey("Id");
                o.ToTable("InventoryTransactions");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Item", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // AssetTag is required but also has a database default together with
                // ValueGeneratedOnAdd. An insert that leaves it unset therefore takes the database
                // default instead of failing the NOT NULL check.
                o.Property<String>("AssetTag").IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue("");
                // Nullable<Int32> gives nullable columns, so an item may have no branch or
                // category, unlike the non-nullable BranchId on InventoryItem.
                o.Property<Nullable<Int32>>("BranchId").HasColumnType("INTEGER");
                o.Property<Nullable<Int32>>("CategoryId").HasColumnType("INTEGER");
                o.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                o.Property<Boolean>("Discontinued").HasColumnType("INTEGER");
                o.Property<String>("ItemCode").HasColumnType("TEXT");
                o.Property<Boolean>("IsActive").HasColumnType("INTEGER");
                o.Property<Boolean>("IsAsset").HasColumnType("INTEGER");
                o.Property<Boolean>("IsDeleted").HasColumnType("INTEGER");
                o.Property<Boolean>("IsService").HasColumnType("INTEGER");
                o.Property<Boolean>("IsSerialized").HasColumnType("INTEGER");
                o.Property<Boolean>("IsTaxable").HasColumnType("INTEGER");
                o.Property<Boolean>("Restock").HasColumnType("INTEGER");
                o.Property<Decimal>("MinimumStock").HasColumnType("TEXT");
                o.Property<String>("Name").IsRequired().HasColumnType("TEXT");
                // MarkupPercent, UnitCost, UnitPrice and UnitWeight are nullable decimals, so a
                // missing value is stored as NULL rather than zero.
                o.Property<Nullable<decimal>>("MarkupPercent").HasColumnType("TEXT");
                o.Property<Decimal>("Quantity").HasColumnType("TEXT");
                o.Property<Decimal>("ReorderLevel").HasColumnType("TEXT");
                o.Property<String>("SerialNumber").HasColumnType("TEXT");
                o.Property<Decimal>("StandardCost").HasColumnType("TEXT");
                // SerialNumberPrefix is limited to 40 characters in the model and is indexed; the
                // other strings in this entity have no length set.
                o.Property<String>("SerialNumberPrefix").HasMaxLength(40).HasColumnType("TEXT");
                o.Property<Boolean>("SerialNumberSequenceEnable").HasColumnType("INTEGER");
                o.Property<Nullable<DateTime>>("SubmittedAt").HasColumnType("TEXT");
                o.Property<Nullable<DateTime>>("UpdatedAt").HasColumnType("TEXT");
                o.Property<Nullable<decimal>>("UnitCost").HasColumnType("TEXT");
                o.Property<Nullable<decimal>>("UnitPrice").HasColumnType("TEXT");
                o.Property<Nullable<decimal>>("UnitWeight").HasColumnType("TEXT");
                // Item has seven single-column, non-unique indexes, so duplicate values of Name or
                // SerialNumber are allowed.
                o.HasKey("Id");
                o.HasIndex("BranchId");
                o.HasIndex("CategoryId");
                o.HasIndex("IsActive");
                o.HasIndex("IsDeleted");
                o.HasIndex("Name");
                o.HasIndex("SerialNumber");
                o.HasIndex("SerialNumberPrefix");
                o.ToTable("Items");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.ServiceOrder", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // ServiceOrderNumber is required TEXT with no maximum length set in this model, so
                // its length is not limited here.
                o.Property<String>("ServiceOrderNumber").IsRequired().HasColumnType("TEXT");
                o.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                o.Property<Boolean>("IsClosed").HasColumnType("INTEGER");
                o.Property<Boolean>("IsPosted").HasColumnType("INTEGER");
                o.Property<Int32>("CustomerId").HasColumnType("INTEGER");
                // JobId is nullable, so a service order may exist without a job; CustomerId is not
                // nullable.
                o.Property<Nullable<Int32>>("JobId").HasColumnType("INTEGER");
                o.HasKey("Id");
                // This unique index rejects two service orders with the same number: saving a
                // second order whose number matches an existing one fails. The CustomerId and
                // JobId indexes allow repeats.
                o.HasIndex("ServiceOrderNumber").IsUnique();
                o.HasIndex("CustomerId");
                o.HasIndex("JobId");
                o.ToTable("ServiceOrders");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.JobCategory", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                // ColorCode is required with a maximum length of 9 characters, and JobCategoryName
                // with 100. Both limits are model metadata recorded for migrations.
                o.Property<String>("ColorCode").IsRequired().HasMaxLength(9).HasColumnType("TEXT");
                o.Property<Boolean>("IsActive").HasColumnType("INTEGER");
                o.Property<Boolean>("Deleted").HasColumnType("INTEGER");
                o.Property<String>("JobCategoryName").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                o.Property<Int32>("WarningDays").HasColumnType("INTEGER");
                o.HasKey("Id");
                o.ToTable("JobCategories");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.JobSubCategory", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<Boolean>("IsActive").HasColumnType("INTEGER");
                o.Property<Boolean>("Deleted").HasColumnType("INTEGER");
                o.Property<String>("Name").IsRequired().HasMaxLength(50).HasColumnType("TEXT");
                // JobCategoryId is a required, indexed integer, so each subcategory row names a
                // category by value. No relationship in this model enforces that the category
                // exists.
                o.Property<Int32>("JobCategoryId").HasColumnType("INTEGER");
                o.Property<Int32>("WarningDays").HasColumnType("INTEGER");
                o.HasKey("Id");
                o.HasIndex("JobCategoryId");
                o.ToTable("JobSubCategories");
            });

            // Line items point at their order through the indexed ServiceOrderId column.
            // Description is the only required string, while ItemCode, Notes and SerialNumber may
            // be null.
            modelBuilder.Entity("JalneVik.Core.Entities.ServiceOrderLineItem", o => {
                o.Property<Int32>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                o.Property<String>("ItemCode").HasColumnType("TEXT");
                o.Property<Decimal>("Discount").HasColumnType("TEXT");
                o.Property<Decimal>("Quantity").HasColumnType("TEXT");
                o.Property<Boolean>("IsPosted").HasColumnType("INTEGER");
                o.Property<Boolean>("IsDeleted").HasColumnType("INTEGER");
                o.Property<Boolean>("IsTaxable").HasColumnType("INTEGER");
                o.Property<Boolean>("IsService").HasColumnType("INTEGER");
                o.Property<Int32>("ServiceOrderId").HasColumnType("INTEGER");
                o.Property<Decimal>("UnitPrice").HasColumnType("TEXT");
                // UnitCost and TaxRate are nullable, while UnitPrice, Discount and Quantity are
                // not. Every line therefore stores a price, discount and quantity, and zero is
                // possible for each.
                o.Property<Nullable<decimal>>("UnitCost").HasColumnType("TEXT");
                o.Property<String>("Description").IsRequired().HasColumnType("TEXT");
                o.Property<String>("Notes").HasColumnType("TEXT");
                o.Property<String>("SerialNumber").HasColumnType("TEXT");
                o.Property<Nullable<decimal>>("TaxRate").HasColumnType("TEXT");
                o.HasKey("Id");
                // These are two separate single-column indexes, not one composite index, and
                // neither is unique.
                o.HasIndex("IsDeleted");
                o.HasIndex("ServiceOrderId");
                // The table name is given explicitly, so renaming the entity class would not
                // rename the table in this model.
                o.ToTable("ServiceOrderLineItem");
            });
        }
    }
}
