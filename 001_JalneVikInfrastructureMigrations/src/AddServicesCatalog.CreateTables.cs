/*
 * Builds the schema for a service catalog and invoice pricing settings as an Entity Framework Core
 * migration aimed at SQLite, as the Sqlite:Autoincrement annotations on every integer key show. Up
 * creates four tables in dependency order: InvoiceConfigurations and ServicesLanguages stand
 * alone, ServicesCategories refers to ServicesLanguages and to itself, and ServicesItems refers to
 * ServicesCategories. Up then adds non-unique lookup indexes. Down drops the tables in an order
 * where each dependent table goes before the table it references, so rolling back never removes a
 * principal that rows still point at.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVik.Infrastructure.Data.JalneVikDbContext))]
    [Migration("20261102184756_AddServicesCatalog")]
    public partial class AddServicesCatalog : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Pricing presets with no foreign keys, so this table could be created at any point in
            // Up. The text columns for rules and tiers default to literal "{}" and "[]" strings,
            // so a row inserted without them holds empty JSON-shaped text rather than null.
            // IsDefault and IsActive are nullable even though they carry defaults, so readers have
            // to allow for null when the default was bypassed.
            migrationBuilder.CreateTable(
                name: JalneVik.Infrastructure.Data.SourceSchema.TableNames.InvoiceConfigurations,
                columns: table => new
                {
                    Id = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false, defaultValue: JalneVik.Infrastructure.Data.SourceSchema.PricingPresetNames.Standard),
                    MarkupPercent = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    VatPercent = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    MinimumMarginPercent = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    MaximumDiscountPercent = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    DefaultCurrency = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false, defaultValue: JalneVik.Infrastructure.Data.SourceSchema.PricingPresetNames.DefaultCurrency),
                    RoundingMethod = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true, defaultValue: JalneVik.Infrastructure.Data.SourceSchema.PricingPresetNames.RoundingMethod),
                    CustomerTypePricingRules = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true, defaultValue: "{}"),
                    QuantityDiscountTiers = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true, defaultValue: "[]"),
                    IsDefault = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: false),
                    IsActive = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: true),
                    CreatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_InvoiceConfigurations", x => x.Id));

            // Created before ServicesCategories because the LanguageId foreign key there has to
            // point at a table that already exists. Rows are keyed by an autoincrement Id.
            // ServiceGuid and LanguageCode are plain required text, and the ServiceGuid and
            // LanguageCode pair is not held unique here, so one GUID may carry several rows for
            // the same code.
            migrationBuilder.CreateTable(
                name: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesLanguages,
                columns: table => new
                {
                    Id = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceGuid = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false),
                    LanguageCode = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false),
                    Name = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false),
                    Description = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true),
                    CreatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false),
                    IsDeleted = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: false),
                    DisplayOrder = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_ServicesLanguages", x => x.Id));

            // Categories belong to one language row through the required LanguageId and may nest
            // under another category through the optional ParentCategoryId. A null
            // ParentCategoryId marks a top-level category. IsSystemCategory defaults to false and
            // is only a stored flag at the schema level.
            migrationBuilder.CreateTable(
                name: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesCategories,
                columns: table => new
                {
                    Id = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LanguageId = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false),
                    Name = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false),
                    Description = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true),
                    IsDeleted = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: false),
                    IsSystemCategory = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: false),
                    DisplayOrder = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true),
                    ColorHex = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true, defaultValue: "#3b82f6"),
                    ParentCategoryId = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true)
                },
                constraints: table =>
                {
                    // The autoincrement Id is the target of both the self-reference below and
                    // ServicesItems.CategoryId.
                    table.PrimaryKey("PK_ServicesCategories", x => x.Id);
                    // Self-referencing key for the category tree. No onDelete is given, so the
                    // builder's default of NoAction applies. Deleting a parent neither removes its
                    // children nor clears their ParentCategoryId through this key.
                    table.ForeignKey(
                        name: "FK_ServicesCategories_ServicesCategories_ParentCategoryId",
                        column: x => x.ParentCategoryId,
                        principalTable: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesCategories,
                        principalColumn: "Id");
                    // Cascade means deleting a ServicesLanguages row also deletes every category
                    // whose LanguageId matches it. For example, removing language Id 3 removes all
                    // categories with LanguageId 3. The SetNull key on ServicesItems then leaves
                    // those categories' items in place with CategoryId null.
                    table.ForeignKey(
                        name: "FK_ServicesCategories_ServicesLanguages_LanguageId",
                        column: x => x.LanguageId,
                        principalTable: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesLanguages,
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Catalog entries priced per unit. CategoryId is optional, so an item can exist
            // outside any category. CurrencyId is required, and EffectiveTaxId is optional, yet
            // neither gets a foreign key in this migration, only an index. PricingUpdatedAt is a
            // DateTime property stored with the same column type constant as the string columns,
            // not the DateTime one. MinumunQuantity defaults to 1 when an insert omits it.
            migrationBuilder.CreateTable(
                name: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                columns: table => new
                {
                    Id = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: false, defaultValue: ""),
                    CreatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.DateTime, nullable: false),
                    IsDeleted = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: false),
                    CategoryId = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true),
                    CurrencyId = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: false),
                    EffectiveUnitPrice = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    QuantityPerUnit = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    RecommendedUnitPrice = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    UnitCost = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: false),
                    EffectiveIsTaxable = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: true),
                    DisplayOrder = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true, defaultValue: 0),
                    IsActive = table.Column<bool>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Boolean, nullable: true, defaultValue: true),
                    PricingPreset = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true, defaultValue: JalneVik.Infrastructure.Data.SourceSchema.PricingPresetNames.Standard),
                    PricingUpdatedAt = table.Column<DateTime>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true),
                    UnitOfMeasure = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true),
                    Code = table.Column<string>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Text, nullable: true),
                    EffectiveTaxId = table.Column<int>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Int32, nullable: true),
                    MinumunQuantity = table.Column<decimal>(type: JalneVik.Infrastructure.Data.SourceSchema.SqlColumnTypes.Decimal, nullable: true, defaultValue: 1m)
                },
                constraints: table =>
                {
                    // Primary key on the autoincrement Id; the item's Code column is separate and
                    // not part of any key.
                    table.PrimaryKey("PK_ServicesItems", x => x.Id);
                    // SetNull keeps an item when its category is deleted and clears its CategoryId
                    // instead. This only works because CategoryId was declared nullable above. A
                    // non-nullable column here would make the delete action impossible to satisfy.
                    table.ForeignKey(
                        name: "FK_ServicesItems_ServicesCategories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesCategories,
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // None of the indexes in Up pass unique: true. They speed up lookups but allow
            // duplicate values, including duplicate item codes and names.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceConfigurations_IsActive",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.InvoiceConfigurations,
                column: "IsActive");

            // Indexed for finding the default preset. Since the flag is not unique, more than one
            // row may be marked default.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceConfigurations_IsDefault",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.InvoiceConfigurations,
                column: "IsDefault");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceConfigurations_Name",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.InvoiceConfigurations,
                column: "Name");

            // Index on the cascade key, so the cascade from ServicesLanguages and lookups of a
            // language's categories do not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesCategories_LanguageId",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesCategories,
                column: "LanguageId");

            // Supports finding a category's children, which the NoAction self-reference does not
            // clean up on its own.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesCategories_ParentCategoryId",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesCategories,
                column: "ParentCategoryId");

            // Backs the SetNull key, letting a category delete find its items to clear.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_CategoryId",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "CategoryId");

            // Non-unique, so two items may share a Code, and items with a null Code are all
            // allowed.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_Code",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "Code");

            // CurrencyId is indexed even though no foreign key enforces it in this migration.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_CurrencyId",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_EffectiveIsTaxable",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "EffectiveIsTaxable");

            // EffectiveTaxId is likewise indexed without a foreign key; null means the item has no
            // tax row referenced.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_EffectiveTaxId",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "EffectiveTaxId");

            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_IsActive",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "IsActive");

            migrationBuilder.CreateIndex(
                name: "IX_ServicesItems_Name",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesItems,
                column: "Name");

            // Language codes are indexed for lookup but not constrained unique, so the same code
            // can appear on many rows.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesLanguages_LanguageCode",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesLanguages,
                column: "LanguageCode");

            migrationBuilder.CreateIndex(
                name: "IX_ServicesLanguages_Name",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesLanguages,
                column: "Name");

            // Lets callers gather all language rows for one service GUID without a table scan.
            migrationBuilder.CreateIndex(
                name: "IX_ServicesLanguages_ServiceGuid",
                table: JalneVik.Infrastructure.Data.SourceSchema.TableNames.ServicesLanguages,
                column: "ServiceGuid");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // InvoiceConfigurations has no relationships with the other tables, so it can be
            // dropped first. Down names tables by literal strings while Up uses the TableNames
            // constants, so these literals must match the names those constants give.
            migrationBuilder.DropTable(
                name: "InvoiceConfigurations");

            // Items go before categories because ServicesItems holds the foreign key into
            // ServicesCategories.
            migrationBuilder.DropTable(
                name: "ServicesItems");

            // Categories go after items and before languages, since they are referenced by items
            // and themselves reference languages.
            migrationBuilder.DropTable(
                name: "ServicesCategories");

            // ServicesLanguages is dropped last because it is the principal of the LanguageId key
            // and nothing it references remains.
            migrationBuilder.DropTable(
                name: "ServicesLanguages");
        }
    }
}
