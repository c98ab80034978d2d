/*
 * Defines one Entity Framework Core migration that creates twelve independent tables when applied
 * and drops the same twelve when reverted. Up builds each table in the same way: a column lambda
 * whose anonymous-object property names become the column names, an auto-incrementing integer key,
 * and a primary-key constraint. Table names and store types all come from the shared Schema
 * constants, so editing a constant changes the DDL this migration emits. None of the tables
 * declares a foreign key, index or check, so the database enforces only key uniqueness and
 * nullability here. Down must keep listing exactly the tables Up creates.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

/// <inheritdoc />
public partial class AddMaterialPrice : Migration
{
    /// <summary>
    /// The suppression only silences the MA0051 length analyzer for Up. It has no runtime effect,
    /// and removing it changes only build diagnostics.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "MA0051:Method is too long", Justification = "Generated migration point-type builder closures cannot be decomposed safely.")]
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Each table follows this pattern. The "Sqlite:Autoincrement" annotation tells the SQLite
        // provider to emit AUTOINCREMENT on the integer key, so new rows get a fresh Id and the
        // database does not reuse a deleted one. Other providers ignore annotations with this
        // prefix.
        migrationBuilder.CreateTable(
            name: $"{Schema.ArtifactLocks}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                TargetType = table.Column<string>(type: Schema.String400, nullable: false),
                TargetId = table.Column<int>(type: Schema.KeyType, nullable: false),
                LockedBy = table.Column<string>(type: Schema.String100, nullable: false),
                LockedAt = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                ExpiresAt = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                IsActive = table.Column<bool>(type: Schema.BooleanType, nullable: false)
            },
            constraints: table =>
            {
                // The constraint name reuses the table's Schema constant. The lambda's x is the
                // anonymous column object built above, so x.Id must match a declared property name
                // or the migration will not compile.
                table.PrimaryKey($"{Schema.ArtifactLocks}", x => x.Id);
            });

        // Only Hex and Desc accept nulls. IsUsed and IsDeleted are plain non-null booleans, and
        // nothing at the table level ties them together.
        migrationBuilder.CreateTable(
            name: $"{Schema.ColorSettings}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Name = table.Column<string>(type: Schema.String100, nullable: false),
                Hex = table.Column<string>(type: Schema.String10, nullable: true),
                Sort = table.Column<int>(type: Schema.KeyType, nullable: false),
                IsUsed = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                IsDeleted = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                Desc = table.Column<string>(type: Schema.String2000, nullable: true)
            },
            constraints: table =>
            {
                // The ColorSettings key is the single Id column. Sort has no uniqueness, so two
                // colours may share a sort value.
                table.PrimaryKey($"{Schema.ColorSettings}", x => x.Id);
            });

        // Weekday and Status are stored as integers through KeyType. Any meaning given to their
        // values lives in application code, not in this table.
        migrationBuilder.CreateTable(
            name: $"{Schema.CoolanDistributions}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                MachineNo = table.Column<string>(type: Schema.String50, nullable: false),
                Weekday = table.Column<int>(type: Schema.KeyType, nullable: false),
                IssueAt = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                ColorSettingId = table.Column<int>(type: Schema.KeyType, nullable: true),
                Desc = table.Column<string>(type: Schema.String100, nullable: true),
                AddedAt = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                ConfirmedAt = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true),
                ProcessRouteId = table.Column<int>(type: Schema.KeyType, nullable: true),
                RecorderEmployeeNo = table.Column<string>(type: Schema.String100, nullable: true),
                Status = table.Column<int>(type: Schema.KeyType, nullable: false),
                CurrentUser = table.Column<string>(type: Schema.String100, nullable: true),
                CurrentUserId = table.Column<int>(type: Schema.KeyType, nullable: true),
                CurrentUserEmployeeNo = table.Column<string>(type: Schema.String100, nullable: true)
            },
            constraints: table =>
            {
                // ColorSettingId and ProcessRouteId are nullable integers without foreign keys.
                // The database therefore accepts values that match no existing row, and it keeps
                // them when a referenced row is removed.
                table.PrimaryKey($"{Schema.CoolanDistributions}", x => x.Id);
            });

        // Every Departments column is required. An insert must supply Name, Sort and both boolean
        // flags, or the database rejects it.
        migrationBuilder.CreateTable(
            name: $"{Schema.Departments}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Name = table.Column<string>(type: Schema.String100, nullable: false),
                Sort = table.Column<int>(type: Schema.KeyType, nullable: false),
                IsEngineering = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                IsFront = table.Column<bool>(type: Schema.BooleanType, nullable: false)
            },
            constraints: table =>
            {
                // Departments gets only a primary key. Duplicate names are allowed because no
                // unique constraint is declared.
                table.PrimaryKey($"{Schema.Departments}", x => x.Id);
            });

        // ClaimStart and ClaimEnd are both required, but no check orders them. A row whose end
        // precedes its start is stored as given.
        migrationBuilder.CreateTable(
            name: $"{Schema.DieClaims}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                ClaimName = table.Column<string>(type: Schema.String50, nullable: false),
                ClaimStart = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                ClaimEnd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                PdfFile = table.Column<string>(type: Schema.String100, nullable: false),
                RecorderEmployeeNo = table.Column<string>(type: Schema.String100, nullable: true)
            },
            constraints: table =>
            {
                // PdfFile is a required string capped by String100, so the stored value must fit
                // that length.
                table.PrimaryKey($"{Schema.DieClaims}", x => x.Id);
            });

        // Apart from the key, Cd, Ud, DamageNumber, Sort and IsHandle, every column here accepts
        // null. DieDetailId and CarTypeID are loose integer references with no constraint behind
        // them.
        migrationBuilder.CreateTable(
            name: $"{Schema.DoorDamageProcesses}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                DieDetailId = table.Column<int>(type: Schema.KeyType, nullable: true),
                DamageElement = table.Column<string>(type: Schema.String100, nullable: true),
                DamageStatus = table.Column<string>(type: Schema.String100, nullable: true),
                ExpCause = table.Column<string>(type: Schema.String100, nullable: true),
                ProcessMeasures = table.Column<string>(type: Schema.String100, nullable: true),
                DamageDesc = table.Column<string>(type: Schema.String100, nullable: true),
                DamagePics = table.Column<string>(type: Schema.String100, nullable: true),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                Ud = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                DamageNumber = table.Column<int>(type: Schema.KeyType, nullable: false),
                ShutDownWay = table.Column<string>(type: Schema.String100, nullable: true),
                Sort = table.Column<int>(type: Schema.KeyType, nullable: false),
                IsHandle = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                CarTypeID = table.Column<int>(type: Schema.KeyType, nullable: true)
            },
            constraints: table =>
            {
                // The DoorDamageProcesses key is Id. All the textual damage fields share the
                // String100 type, so any change to that constant widens or narrows them together.
                table.PrimaryKey($"{Schema.DoorDamageProcesses}", x => x.Id);
            });

        // This table names its key ID rather than Id. The column lambda and the primary-key lambda
        // below must use the same spelling.
        migrationBuilder.CreateTable(
            name: $"{Schema.FileCategoryAuth}",
            columns: table => new
            {
                ID = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PositionGroupId = table.Column<int>(type: Schema.KeyType, nullable: false),
                FileClassify = table.Column<string>(type: Schema.String30, nullable: false),
                ReadAuth = table.Column<string>(type: Schema.String20, nullable: false),
                EditAuth = table.Column<string>(type: Schema.String20, nullable: false),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false)
            },
            constraints: table =>
            {
                // x.ID refers to the upper-case property declared above. Renaming one without the
                // other breaks compilation.
                table.PrimaryKey($"{Schema.FileCategoryAuth}", x => x.ID);
            });

        // MachineClassifyID and PositionGroupId are required integers, but nothing stops two rows
        // granting the same pair, because no unique index is declared.
        migrationBuilder.CreateTable(
            name: $"{Schema.MachineCategoryAuth}",
            columns: table => new
            {
                ID = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                PositionGroupId = table.Column<int>(type: Schema.KeyType, nullable: false),
                MachineClassifyID = table.Column<int>(type: Schema.KeyType, nullable: false),
                AuthType = table.Column<string>(type: Schema.String20, nullable: false),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false)
            },
            constraints: table =>
            {
                // MachineCategoryAuth follows the same key convention as FileCategoryAuth, with
                // the upper-case ID both in the column list and in the key lambda.
                table.PrimaryKey($"{Schema.MachineCategoryAuth}", x => x.ID);
            });

        // MaterialCode is required while MaterialID may be null, so a price row can be stored by
        // code alone. EffectiveTo accepts null, so a row may have no end date. No constraint
        // prevents two price ranges for the same code from overlapping.
        migrationBuilder.CreateTable(
            name: $"{Schema.MaterialPrices}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                MaterialID = table.Column<int>(type: Schema.KeyType, nullable: true),
                MaterialCode = table.Column<string>(type: Schema.String100, nullable: false),
                Price = table.Column<decimal>(type: Schema.DecimalType, nullable: false),
                EffectiveFrom = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                EffectiveTo = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true),
                SourceSystem = table.Column<string>(type: Schema.String100, nullable: true),
                SourceRecordId = table.Column<int>(type: Schema.KeyType, nullable: true),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                IsDeleted = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                DeleteTime = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true)
            },
            constraints: table =>
            {
                // Price is a required DecimalType column. IsDeleted and the nullable DeleteTime
                // are independent columns, and the table does not require DeleteTime when
                // IsDeleted is true.
                table.PrimaryKey($"{Schema.MaterialPrices}", x => x.Id);
            });

        // Quantity and InventoryAdd are required decimals, while UnitPrice and IssuedQuantity are
        // optional. Code reading this table must handle null for the latter two but never for the
        // former.
        migrationBuilder.CreateTable(
            name: $"{Schema.Materials}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Code = table.Column<string>(type: Schema.String100, nullable: false),
                Characteristic = table.Column<string>(type: Schema.String100, nullable: true),
                Specification = table.Column<string>(type: Schema.String100, nullable: true),
                Quantity = table.Column<decimal>(type: Schema.DecimalType, nullable: false),
                Date = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                WorkOrderTransfer = table.Column<int>(type: Schema.KeyType, nullable: true),
                StockNumber = table.Column<string>(type: Schema.String100, nullable: false),
                UnitPrice = table.Column<decimal>(type: Schema.DecimalType, nullable: true),
                IssueDate = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true),
                InventoryAdd = table.Column<decimal>(type: Schema.DecimalType, nullable: false),
                IssuedQuantity = table.Column<decimal>(type: Schema.DecimalType, nullable: true),
                Unit = table.Column<string>(type: Schema.String100, nullable: true),
                RecorderEmployeeNo = table.Column<string>(type: Schema.String100, nullable: false),
                CustomerNo = table.Column<string>(type: Schema.String100, nullable: true),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                IsDeleted = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                DeleteTime = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true),
                MaterialType = table.Column<int>(type: Schema.KeyType, nullable: true)
            },
            constraints: table =>
            {
                // Materials has no link to MaterialPrices at the database level. Any relation
                // between their code columns is kept by application code only.
                table.PrimaryKey($"{Schema.Materials}", x => x.Id);
            });

        // Only QueryCode and ProductStatus are required. All the other filter columns are
        // nullable, so a stored preference may leave any of them unset.
        migrationBuilder.CreateTable(
            name: $"{Schema.QueryPreferences}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                UserEmail = table.Column<string>(type: Schema.String100, nullable: true),
                QueryCode = table.Column<string>(type: Schema.String100, nullable: false),
                Leader = table.Column<string>(type: Schema.String100, nullable: true),
                MachineNo = table.Column<string>(type: Schema.String20, nullable: true),
                VinCode = table.Column<string>(type: Schema.String100, nullable: true),
                CoolantId = table.Column<int>(type: Schema.KeyType, nullable: true),
                Coolant = table.Column<string>(type: Schema.String20, nullable: true),
                Customer = table.Column<string>(type: Schema.String100, nullable: true),
                CaptainNo = table.Column<string>(type: Schema.String100, nullable: true),
                ProductStage = table.Column<string>(type: Schema.String100, nullable: true),
                OldDieNo = table.Column<string>(type: Schema.String100, nullable: true),
                ProductStatus = table.Column<int>(type: Schema.KeyType, nullable: false)
            },
            constraints: table =>
            {
                // QueryPreferences has no uniqueness on UserEmail or QueryCode, so several rows
                // with the same pair can coexist.
                table.PrimaryKey($"{Schema.QueryPreferences}", x => x.Id);
            });

        // Unlike the other tables, Cd is nullable here. Status is a boolean in this table but an
        // integer in CoolanDistributions, so the two columns cannot share a mapping type.
        migrationBuilder.CreateTable(
            name: $"{Schema.RecyclingLedgers}",
            columns: table => new
            {
                Id = table.Column<int>(type: Schema.KeyType, nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                RecorderEmployeeNo = table.Column<string>(type: Schema.String100, nullable: true),
                Cd = table.Column<DateTime>(type: Schema.DateTimeType, nullable: true),
                RecycleTime = table.Column<DateTime>(type: Schema.DateTimeType, nullable: false),
                Cycle = table.Column<int>(type: Schema.KeyType, nullable: false),
                PressQuantity = table.Column<int>(type: Schema.KeyType, nullable: false),
                Unit = table.Column<string>(type: Schema.String100, nullable: false),
                Status = table.Column<bool>(type: Schema.BooleanType, nullable: false),
                DiePressQuantity = table.Column<int>(type: Schema.KeyType, nullable: true),
                DieUnit = table.Column<string>(type: Schema.String100, nullable: true),
                DieDetailId = table.Column<int>(type: Schema.KeyType, nullable: true),
                DieType = table.Column<string>(type: Schema.String100, nullable: true),
                DieNo = table.Column<string>(type: Schema.String100, nullable: true)
            },
            constraints: table =>
            {
                // RecyclingLedgers keys on Id alone. DieDetailId, like the other loose references
                // in this migration, is not enforced against any table.
                table.PrimaryKey($"{Schema.RecyclingLedgers}", x => x.Id);
            });
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Revert drops all twelve tables in the same order Up created them. Dropping removes every
        // stored row, so applying Down discards this data.
        migrationBuilder.DropTable(
            name: $"{Schema.ArtifactLocks}");

        migrationBuilder.DropTable(
            name: $"{Schema.ColorSettings}");

        // The drop targets the same Schema constant as its CreateTable. Changing the constant
        // between applying and reverting would make Down look for a table name that does not
        // exist.
        migrationBuilder.DropTable(
            name: $"{Schema.CoolanDistributions}");

        migrationBuilder.DropTable(
            name: $"{Schema.Departments}");

        migrationBuilder.DropTable(
            name: $"{Schema.DieClaims}");

        migrationBuilder.DropTable(
            name: $"{Schema.DoorDamageProcesses}");

        // FileCategoryAuth and MachineCategoryAuth are dropped in sequence, mirroring their
        // creation. Neither depends on the other, so either order succeeds.
        migrationBuilder.DropTable(
            name: $"{Schema.FileCategoryAuth}");

        migrationBuilder.DropTable(
            name: $"{Schema.MachineCategoryAuth}");

        // MaterialPrices is dropped before Materials, but no declared constraint links them, so
        // the order is not required for success.
        migrationBuilder.DropTable(
            name: $"{Schema.MaterialPrices}");

        migrationBuilder.DropTable(
            name: $"{Schema.Materials}");

        migrationBuilder.DropTable(
            name: $"{Schema.QueryPreferences}");

        // This last drop matches the last table Up creates. A table added to Up must also get a
        // DropTable here, or reverting leaves it behind.
        migrationBuilder.DropTable(
            name: $"{Schema.RecyclingLedgers}");
    }
}
