/*
 * Creates the SQLite tables for sales invoices, products with units and variants, stock movements,
 * customer and supplier debts, purchasing, the cash drawer, dining floors, stations and service
 * orders, and removes them again. Up creates the tables in an order where each one comes after
 * every table its foreign keys point at. It then adds an index on each foreign-key column, plus an
 * index on ServiceOrderLines.CommissionWorkerId and a unique index on ProductVariants.Barcode.
 * Down drops the tables so that no table goes before a table that still references it. Columns
 * follow the EF Core SQLite mapping: int and bool become INTEGER, DateTime and most decimals
 * become TEXT, and double becomes REAL. The referential action on each foreign key decides whether
 * deleting a parent row cascades, clears the key or is refused.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class JalneVikSchema : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every table with an Id column marks it Sqlite:Autoincrement, so SQLite declares it
            // AUTOINCREMENT and never hands out an Id again once it has been used, even after its
            // row is deleted. The 100-character limit on Name is kept only in the EF model. The
            // column type stays TEXT and SQLite stores longer strings as given. AssetFields rows
            // depend on this table through a cascading key.
            migrationBuilder.CreateTable(
                name: "AssetTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // An INTEGER PRIMARY KEY is SQLite's rowid alias, so lookups by Id go straight
                    // to the row without a separate index. The PK_ names are the ones a later
                    // migration would have to use to change these keys.
                    table.PrimaryKey("PK_AssetTypes", x => x.Id);
                });

            // UserId is nullable and has no foreign key, so an audit row is accepted for any user
            // id and is never touched when a user is deleted. UserName is NOT NULL, so each entry
            // still carries a name even when UserId is null or points at a removed user.
            // OldValues, NewValues and Details are free text that the database does not interpret.
            migrationBuilder.CreateTable(
                name: "AuditLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", nullable: false),
                    ActionType = table.Column<int>(type: "INTEGER", nullable: false),
                    EntityName = table.Column<string>(type: "TEXT", nullable: false),
                    EntityId = table.Column<string>(type: "TEXT", nullable: true),
                    Details = table.Column<string>(type: "TEXT", nullable: true),
                    OldValues = table.Column<string>(type: "TEXT", nullable: true),
                    NewValues = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false),
                    MachineName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AuditLogs", x => x.Id);
                });

            // No other table has a foreign key to Brands. Products.BrandId is a plain integer, so
            // deleting a brand is never refused, and products keep a BrandId that no longer
            // matches any row. The IsDeleted flag lets a brand be hidden without that physical
            // delete.
            migrationBuilder.CreateTable(
                name: "Brands",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    ImagePath = table.Column<string>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Brands", x => x.Id);
                });

            // ParentCategoryId is a plain nullable integer with no foreign key to this table. The
            // database therefore accepts a missing parent or a cycle, and deleting a parent leaves
            // its children pointing at a gone Id. Three tables reference Categories with different
            // rules: Products and QuickButtons refuse the delete while they still use the
            // category, and ServiceItems has its CategoryId set to null.
            migrationBuilder.CreateTable(
                name: "Categories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    ParentCategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    ImagePath = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Categories", x => x.Id);
                });

            // A join table between categories and size groups with no Id column and no foreign
            // keys. Neither id is checked against Categories or SizeGroups, and deleting either
            // parent leaves its pairs in place.
            migrationBuilder.CreateTable(
                name: "CategorySizeGroups",
                columns: table => new
                {
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: false),
                    SizeGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key covers both columns, so each (CategoryId, SizeGroupId) pair can
                    // appear only once. For example, inserting (4, 2) a second time fails with a
                    // constraint error, while (4, 3) and (5, 2) are both accepted.
                    table.PrimaryKey("PK_CategorySizeGroups", x => new { x.CategoryId, x.SizeGroupId });
                });

            // Value is a decimal stored as TEXT, so it keeps its exact decimal digits rather than
            // a binary float. Neither InvoiceCharges.ChargeTypeId nor Invoices.ExtraChargeTypeId
            // has a foreign key here. Removing a charge type therefore never fails, and those rows
            // keep their own Label and Amount.
            migrationBuilder.CreateTable(
                name: "ChargeTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Mode = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<decimal>(type: "TEXT", nullable: false),
                    ProfitEffect = table.Column<int>(type: "INTEGER", nullable: false),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ChargeTypes", x => x.Id);
                });

            // TotalDebt is a NOT NULL decimal held on the row and not computed by the database
            // from payments or adjustments. Rc, Nif, Nis, Art and Activity are optional text.
            // Deleting a customer cascades to DebtAdjustments, DebtPayments and
            // LoyaltyRedemptions. The same delete is refused while an Invoices or ServiceOrders
            // row still points at the customer through its no-action key.
            migrationBuilder.CreateTable(
                name: "Customers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    PostalCode = table.Column<string>(type: "TEXT", nullable: true),
                    Gender = table.Column<int>(type: "INTEGER", nullable: true),
                    TotalDebt = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rc = table.Column<string>(type: "TEXT", nullable: true),
                    Nif = table.Column<string>(type: "TEXT", nullable: true),
                    Nis = table.Column<string>(type: "TEXT", nullable: true),
                    Art = table.Column<string>(type: "TEXT", nullable: true),
                    Activity = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Customers", x => x.Id);
                });

            // AdditionalExpenses points here through a nullable no-action key and also stores its
            // own CategoryName. A category that is in use cannot be physically deleted, so
            // IsDeleted is the route for hiding it.
            migrationBuilder.CreateTable(
                name: "ExpenseCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExpenseCategories", x => x.Id);
                });

            // MapWidth and MapHeight are nullable doubles stored as REAL, so a floor can exist
            // without map dimensions. Deleting a floor deletes its DiningTables through a
            // cascading key. Invoices keep only a TableName string, so they are unaffected.
            migrationBuilder.CreateTable(
                name: "Floors",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    MapWidth = table.Column<double>(type: "REAL", nullable: true),
                    MapHeight = table.Column<double>(type: "REAL", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Floors", x => x.Id);
                });

            // Price and Cost are NOT NULL decimals stored as TEXT. ItemNoteSections rows pair a
            // note with a CategoryId and an IsExcluded flag, next to the note's own
            // IncludeAllItems flag. Those rows are deleted with the note. Stations and
            // StationItems use the same shape.
            migrationBuilder.CreateTable(
                name: "ItemNotes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Text = table.Column<string>(type: "TEXT", nullable: false),
                    Price = table.Column<decimal>(type: "TEXT", nullable: false),
                    Cost = table.Column<decimal>(type: "TEXT", nullable: false),
                    IncludeAllItems = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemNotes", x => x.Id);
                });

            // PartyId is paired with a PartyType string instead of a foreign key, so the same
            // column can hold ids from different tables; the database checks neither. PartyName,
            // the three balance figures and DocumentsSettled are stored as written and are not
            // derived by the database. RunAt is NOT NULL, so each row records when it was written.
            migrationBuilder.CreateTable(
                name: "LedgerBridgeEntries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PartyId = table.Column<int>(type: "INTEGER", nullable: false),
                    PartyType = table.Column<string>(type: "TEXT", nullable: false),
                    PartyName = table.Column<string>(type: "TEXT", nullable: false),
                    BalanceBefore = table.Column<decimal>(type: "TEXT", nullable: false),
                    DocumentsBalance = table.Column<decimal>(type: "TEXT", nullable: false),
                    OpeningDifference = table.Column<decimal>(type: "TEXT", nullable: false),
                    DocumentsSettled = table.Column<int>(type: "INTEGER", nullable: false),
                    RunAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LedgerBridgeEntries", x => x.Id);
                });

            // DiscountPercentage and DiscountAmount are both NOT NULL, so every row carries both
            // values whatever IsPercentageDiscount says. Nothing in the schema limits the table to
            // one row. UpdatedAt is NOT NULL here, unlike the nullable UpdatedAt columns of other
            // tables.
            migrationBuilder.CreateTable(
                name: "LoyaltySettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IsEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    RequiredInvoiceCount = table.Column<int>(type: "INTEGER", nullable: false),
                    MinimumInvoiceAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountPercentage = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsPercentageDiscount = table.Column<bool>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltySettings", x => x.Id);
                });

            // Number has no index, unique or otherwise. The database does not stop two rows from
            // holding the same Number, and finding a number means scanning the table. Any
            // uniqueness has to come from the code that writes here.
            migrationBuilder.CreateTable(
                name: "OrderNumberReservations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Number = table.Column<int>(type: "INTEGER", nullable: false),
                    ReservedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderNumberReservations", x => x.Id);
                });

            // Each id column here is a plain integer with no foreign key, so the database accepts
            // any value and leaves rows in place when the customer, payment, adjustment or invoice
            // they name is deleted. Amount is a NOT NULL decimal stored as TEXT.
            migrationBuilder.CreateTable(
                name: "PaymentAllocations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: false),
                    DebtPaymentId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreditAdjustmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    DebtAdjustmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsChosen = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentAllocations", x => x.Id);
                });

            // Every column is NOT NULL, including Details and RawJson, so a writer must supply
            // each string even when it has nothing to record. The money and quantity columns are
            // decimals stored as TEXT. Nothing references this table, so rows can be deleted
            // freely.
            migrationBuilder.CreateTable(
                name: "PosDiagnosticLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Action = table.Column<string>(type: "TEXT", nullable: false),
                    ProductName = table.Column<string>(type: "TEXT", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    UnitPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    ItemTotal = table.Column<decimal>(type: "TEXT", nullable: false),
                    SubTotal = table.Column<decimal>(type: "TEXT", nullable: false),
                    GrandTotal = table.Column<decimal>(type: "TEXT", nullable: false),
                    Details = table.Column<string>(type: "TEXT", nullable: false),
                    RawJson = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PosDiagnosticLogs", x => x.Id);
                });

            // ProductVariants.ColorId points here with a Restrict key. A color still used by any
            // variant cannot be deleted, so IsActive or IsDeleted are the ways to retire one that
            // is in use.
            migrationBuilder.CreateTable(
                name: "ProductColors",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    HexValue = table.Column<string>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductColors", x => x.Id);
                });

            // Color has a 9-character limit in the model only; SQLite stores the TEXT as given.
            // Deleting a status cascades to every ServiceOrders row using it. History rows that
            // named the status only lose their StatusId, which is set to null, and keep
            // StatusName.
            migrationBuilder.CreateTable(
                name: "ServiceOrderStatuses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Color = table.Column<string>(type: "TEXT", maxLength: 9, nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsClosed = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeductsStock = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderStatuses", x => x.Id);
                });

            // Key and Value are NOT NULL text and Category is optional. Key has no index, so
            // reading a setting by key scans the table, and the database accepts two rows with the
            // same Key.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    Category = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // ProductSizes rows are deleted with their group through a cascading key.
            // CategorySizeGroups has no key to this table, so its pairs survive the group's
            // deletion.
            migrationBuilder.CreateTable(
                name: "SizeGroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SizeGroups", x => x.Id);
                });

            // PrinterIp is optional but PrinterPort and PaperWidthMm are NOT NULL integers, so a
            // station always carries a port and width even without an address. TicketOptionsJson
            // is plain TEXT that the database does not parse. StationItems rows are deleted with
            // their station.
            migrationBuilder.CreateTable(
                name: "Stations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PrinterIp = table.Column<string>(type: "TEXT", nullable: true),
                    PrinterPort = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperWidthMm = table.Column<int>(type: "INTEGER", nullable: false),
                    IncludeAllItems = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseCustomTicket = table.Column<bool>(type: "INTEGER", nullable: false),
                    TicketOptionsJson = table.Column<string>(type: "TEXT", nullable: true),
                    PrintLanguage = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Stations", x => x.Id);
                });

            // The supplier-side counterpart of PaymentAllocations, with the same layout and the
            // same lack of foreign keys. Values in SupplierId, SupplierPaymentId,
            // CreditAdjustmentId, PurchaseOrderId and DebtAdjustmentId are not checked and are
            // never cleared by a delete elsewhere.
            migrationBuilder.CreateTable(
                name: "SupplierPaymentAllocations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<int>(type: "INTEGER", nullable: false),
                    SupplierPaymentId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreditAdjustmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    PurchaseOrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    DebtAdjustmentId = table.Column<int>(type: "INTEGER", nullable: true),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsChosen = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SupplierPaymentAllocations", x => x.Id);
                });

            // Deleting a supplier cascades to PurchaseOrders, SupplierDebtAdjustments and
            // SupplierPayments, and through PurchaseOrders on to PurchaseOrderItems and
            // PurchaseOrderExpenses. The delete fails if a CashDrawerTransactions row still points
            // at one of those orders or payments, because those keys have no action. TotalDebt is
            // stored, not derived.
            migrationBuilder.CreateTable(
                name: "Suppliers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    TotalDebt = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rc = table.Column<string>(type: "TEXT", nullable: true),
                    Nif = table.Column<string>(type: "TEXT", nullable: true),
                    Nis = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Suppliers", x => x.Id);
                });

            // Permissions and Preferences are NOT NULL text that the schema does not structure. No
            // column is unique, so the database does not prevent two users with the same FullName.
            // Deleting a user cascades to CashDrawerSessions, Invoices, PurchaseOrders,
            // SupplierDebtAdjustments, SupplierPayments, SuspendedInvoices and DebtPayments. The
            // delete is refused while AdditionalExpenses or StockMovements rows still point at the
            // user.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PasswordHash = table.Column<string>(type: "TEXT", nullable: false),
                    FullName = table.Column<string>(type: "TEXT", nullable: false),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    JobTitle = table.Column<string>(type: "TEXT", nullable: true),
                    Permissions = table.Column<string>(type: "TEXT", nullable: false),
                    IsAdmin = table.Column<bool>(type: "INTEGER", nullable: false),
                    Preferences = table.Column<string>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LastLoginAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // WorkerId is a plain NOT NULL integer with no foreign key to Workers, so payments are
            // not checked against existing workers and stay when a worker row is deleted. UserName
            // is stored beside the optional UserId.
            migrationBuilder.CreateTable(
                name: "WorkerPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    WorkerId = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPayments", x => x.Id);
                });

            // CommissionValue uses the column type numeric(18,2), which gives it NUMERIC affinity
            // in SQLite, unlike the TEXT used for most decimals here. SQLite does not enforce the
            // precision or scale. Name and Phone lengths are model-only limits.
            // ServiceOrderLines.WorkerId is cleared to null when a worker is deleted, while
            // CommissionWorkerId has no key and keeps its value.
            migrationBuilder.CreateTable(
                name: "Workers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Phone = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CommissionType = table.Column<int>(type: "INTEGER", nullable: false),
                    CommissionValue = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Workers", x => x.Id);
                });

            // Options allows 2000 characters and Name 100, both enforced only by the EF model.
            // IsRequired and FieldType are stored per field. The values an order records for these
            // fields live in ServiceOrderAssetValues, which keeps its own FieldName copy.
            migrationBuilder.CreateTable(
                name: "AssetFields",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AssetTypeId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FieldType = table.Column<int>(type: "INTEGER", nullable: false),
                    Options = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    IsRequired = table.Column<bool>(type: "INTEGER", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AssetFields", x => x.Id);
                    // Deleting an asset type deletes its fields. Through the SetNull key on
                    // ServiceOrderAssetValues, each value recorded on an order then has its
                    // AssetFieldId set to null but keeps FieldName and Value. For example,
                    // removing type 2 with fields 7 and 8 leaves the orders' values with
                    // AssetFieldId null.
                    table.ForeignKey(
                        name: "FK_AssetFields_AssetTypes_AssetTypeId",
                        column: x => x.AssetTypeId,
                        principalTable: "AssetTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Quantity and MinStockLevel are decimals, so stock can be fractional. The prices,
            // weights and per-gram prices are decimals stored as TEXT, and WholesalePrice and the
            // per-gram columns are optional. BrandId has no foreign key. Deleting a product
            // cascades to ProductUnits, ProductBarcodes, ProductVariants, OpenedProductItems,
            // Promotions, StockMovements, ServiceResources and PurchaseOrderItems, and clears
            // ServiceOrderLines.ProductId. It is refused while InvoiceItems, QuickButtons,
            // ServiceOptionParts or ServiceOrderMaterials still reference the product.
            migrationBuilder.CreateTable(
                name: "Products",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    ImagePath = table.Column<string>(type: "TEXT", nullable: true),
                    Reference = table.Column<string>(type: "TEXT", nullable: true),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    BrandId = table.Column<int>(type: "INTEGER", nullable: true),
                    PurchasePrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    RetailPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    WholesalePrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    MinStockLevel = table.Column<decimal>(type: "TEXT", nullable: false),
                    BaseUnitName = table.Column<string>(type: "TEXT", nullable: false),
                    IsSoldByWeight = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsBreakableBulk = table.Column<bool>(type: "INTEGER", nullable: false),
                    WeightInGrams = table.Column<decimal>(type: "TEXT", nullable: true),
                    PricePerGram = table.Column<decimal>(type: "TEXT", nullable: true),
                    WholesalePricePerGram = table.Column<decimal>(type: "TEXT", nullable: true),
                    ScaleCode = table.Column<string>(type: "TEXT", nullable: true),
                    IsRetailActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsWholesaleActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    TrackStock = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsUnavailable = table.Column<bool>(type: "INTEGER", nullable: false),
                    UnavailableSince = table.Column<DateTime>(type: "TEXT", nullable: true),
                    HasVariants = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the integer Id; Reference and ScaleCode are optional text with no
                    // uniqueness, so neither can serve as a lookup key enforced by the database.
                    table.PrimaryKey("PK_Products", x => x.Id);
                    // No onDelete is given, so EF emits no ON DELETE clause and SQLite's default
                    // NO ACTION applies. When foreign-key enforcement is on, deleting a category
                    // that any product still uses fails at the end of the statement. The same rule
                    // holds for every other key here without an onDelete.
                    table.ForeignKey(
                        name: "FK_Products_Categories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "Categories",
                        principalColumn: "Id");
                });

            // Price and CommissionValue are numeric(18,2) with NUMERIC affinity rather than TEXT.
            // DurationMinutes is optional. The 150-character Name limit is model-only.
            migrationBuilder.CreateTable(
                name: "ServiceItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 150, nullable: false),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    CommissionType = table.Column<int>(type: "INTEGER", nullable: false),
                    CommissionValue = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    DurationMinutes = table.Column<int>(type: "INTEGER", nullable: true),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceItems", x => x.Id);
                    // SetNull means deleting a category clears CategoryId on its service items
                    // instead of refusing the delete. Products and QuickButtons, which point at
                    // the same table, refuse it instead.
                    table.ForeignKey(
                        name: "FK_ServiceItems_Categories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "Categories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Amount and PaidAmount are both NOT NULL decimals stored as TEXT, and Kind is
            // optional text. UserId is a plain NOT NULL integer with no foreign key here, while
            // SupplierDebtAdjustments has a cascading key on its UserId. IsVoided marks a row
            // without deleting it.
            migrationBuilder.CreateTable(
                name: "DebtAdjustments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaidAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Kind = table.Column<string>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    IsVoided = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DebtAdjustments", x => x.Id);
                    // Deleting a customer deletes their adjustments. Customers.TotalDebt is a
                    // separate stored value and is not changed by this cascade.
                    table.ForeignKey(
                        name: "FK_DebtAdjustments_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PosX and PosY are NOT NULL doubles stored as REAL that give a table's position on
            // its floor. MapWidth and MapHeight on Floors are optional.
            migrationBuilder.CreateTable(
                name: "DiningTables",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FloorId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PosX = table.Column<double>(type: "REAL", nullable: false),
                    PosY = table.Column<double>(type: "REAL", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DiningTables", x => x.Id);
                    // Removing a floor removes all its dining tables in the same statement. No
                    // other table has a foreign key to DiningTables, so nothing else blocks or
                    // follows that cascade.
                    table.ForeignKey(
                        name: "FK_DiningTables_Floors_FloorId",
                        column: x => x.FloorId,
                        principalTable: "Floors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CategoryId is a plain integer with no foreign key to Categories. Deleting a category
            // leaves these rows in place, and an unknown id is accepted.
            migrationBuilder.CreateTable(
                name: "ItemNoteSections",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ItemNoteId = table.Column<int>(type: "INTEGER", nullable: false),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: false),
                    IsExcluded = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemNoteSections", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ItemNoteSections_ItemNotes_ItemNoteId",
                        column: x => x.ItemNoteId,
                        principalTable: "ItemNotes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // OrderNumber is a 64-bit integer with no index, so the database does not refuse
            // duplicates. WorkerId, AssetTypeId, ReworkOfOrderId, InvoiceId and CreatedByUserId
            // have no foreign keys and are not checked. Total and Adjustment are TEXT decimals,
            // while the lines use numeric(18,2). EditVersion is a NOT NULL integer, and
            // StockDeductedAt and ClosedAt stay null until written.
            migrationBuilder.CreateTable(
                name: "ServiceOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OrderNumber = table.Column<long>(type: "INTEGER", nullable: false),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: true),
                    WorkerId = table.Column<int>(type: "INTEGER", nullable: true),
                    StatusId = table.Column<int>(type: "INTEGER", nullable: false),
                    AssetTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    AssetTypeName = table.Column<string>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    Total = table.Column<decimal>(type: "TEXT", nullable: false),
                    Adjustment = table.Column<decimal>(type: "TEXT", nullable: false),
                    ReworkOfOrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    EditVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    StockDeductedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedByUserId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ClosedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrders", x => x.Id);
                    // No action: a customer with service orders cannot be deleted while they
                    // exist. CustomerId itself may be null, and a null is never checked.
                    table.ForeignKey(
                        name: "FK_ServiceOrders_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id");
                    // Cascade on the status key means deleting a status deletes its orders, and
                    // through their own cascades their lines, materials, payments, history and
                    // asset values. For example, removing a status used by 2 orders removes both
                    // orders. That delete fails if a material points at a product through a
                    // Restrict key? No: Restrict concerns only product deletes, so it proceeds.
                    table.ForeignKey(
                        name: "FK_ServiceOrders_ServiceOrderStatuses_StatusId",
                        column: x => x.StatusId,
                        principalTable: "ServiceOrderStatuses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each size belongs to exactly one group through a NOT NULL SizeGroupId.
            // ProductVariants can point at a size through any of its three size columns.
            migrationBuilder.CreateTable(
                name: "ProductSizes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SizeGroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductSizes", x => x.Id);
                    // The cascade from SizeGroups tries to delete every size of the group. If any
                    // variant still uses one of those sizes, the Restrict key on ProductVariants
                    // refuses, and the whole group delete fails.
                    table.ForeignKey(
                        name: "FK_ProductSizes_SizeGroups_SizeGroupId",
                        column: x => x.SizeGroupId,
                        principalTable: "SizeGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CategoryId is a plain integer with no foreign key. The database does not stop a
            // category id from being listed twice for the same station, because there is no unique
            // index on the pair.
            migrationBuilder.CreateTable(
                name: "StationItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StationId = table.Column<int>(type: "INTEGER", nullable: false),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: false),
                    IsExcluded = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StationItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_StationItems_Stations_StationId",
                        column: x => x.StationId,
                        principalTable: "Stations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CategoryName is NOT NULL text stored beside the optional CategoryId, so an expense
            // keeps a readable category name whether or not the id is set. Both keys below have no
            // action.
            migrationBuilder.CreateTable(
                name: "AdditionalExpenses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    CategoryName = table.Column<string>(type: "TEXT", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AdditionalExpenses", x => x.Id);
                    // With no action, an expense category cannot be deleted while any expense
                    // points at it. A null CategoryId is allowed.
                    table.ForeignKey(
                        name: "FK_AdditionalExpenses_ExpenseCategories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "ExpenseCategories",
                        principalColumn: "Id");
                    // UserId is nullable, but a non-null value blocks deleting that user, since
                    // this key has no action.
                    table.ForeignKey(
                        name: "FK_AdditionalExpenses_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // OpeningBalance is NOT NULL, while ExpectedBalance, ActualBalance, Variance and
            // ClosedAt are nullable, so a row can exist without closing figures. The database does
            // not derive Variance from the other balances.
            migrationBuilder.CreateTable(
                name: "CashDrawerSessions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    OpenedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ClosedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OpeningBalance = table.Column<decimal>(type: "TEXT", nullable: false),
                    ExpectedBalance = table.Column<decimal>(type: "TEXT", nullable: true),
                    ActualBalance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Variance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CashDrawerSessions", x => x.Id);
                    // Deleting a user deletes their sessions. CashDrawerTransactions points at a
                    // session through a no-action key, so that delete fails while transactions
                    // remain for any of those sessions.
                    table.ForeignKey(
                        name: "FK_CashDrawerSessions_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoiceNumber is NOT NULL text with no unique index. OrderNumber is an optional
            // 32-bit integer, unlike the 64-bit ServiceOrders.OrderNumber. The totals and
            // discounts are decimals stored as TEXT. ServiceOrderId and ExtraChargeTypeId have no
            // foreign keys, and ServiceOrders.InvoiceId has none either, so neither side of the
            // invoice–order link is checked. IsDeleted, DeletedAt and DeletedReason mark a removed
            // invoice while keeping its row.
            migrationBuilder.CreateTable(
                name: "Invoices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    OrderNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    SubTotal = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountPercentage = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountType = table.Column<int>(type: "INTEGER", nullable: false),
                    LoyaltyDiscount = table.Column<decimal>(type: "TEXT", nullable: false),
                    ExtraChargeAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    ExtraChargeLabel = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraChargeProfit = table.Column<decimal>(type: "TEXT", nullable: false),
                    ExtraChargeTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    Total = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaidAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    ReturnedAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaymentType = table.Column<int>(type: "INTEGER", nullable: false),
                    PaymentMethod = table.Column<int>(type: "INTEGER", nullable: false),
                    IsPaid = table.Column<bool>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    AffectsCashDrawer = table.Column<bool>(type: "INTEGER", nullable: false),
                    OrderType = table.Column<string>(type: "TEXT", nullable: true),
                    TableName = table.Column<string>(type: "TEXT", nullable: true),
                    ServiceOrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedReason = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Invoices", x => x.Id);
                    // No action: a customer who has invoices cannot be deleted. CustomerId may be
                    // null, and null values are not checked.
                    table.ForeignKey(
                        name: "FK_Invoices_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id");
                    // Deleting a user deletes their invoices, which in turn cascades to
                    // InvoiceItems, InvoiceCharges, InvoiceReturns and LoyaltyRedemptions. If a
                    // DebtPayments or CashDrawerTransactions row still points at one of those
                    // invoices through its no-action key, the whole user delete fails.
                    table.ForeignKey(
                        name: "FK_Invoices_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // OrderNumber here is NOT NULL text, unlike the integer order numbers on Invoices and
            // ServiceOrders, and has no index. ReceivedDate stays null until set. Total and
            // PaidAmount are stored decimals that the database does not recompute from
            // PurchaseOrderItems or PurchaseOrderExpenses.
            migrationBuilder.CreateTable(
                name: "PurchaseOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<int>(type: "INTEGER", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    OrderNumber = table.Column<string>(type: "TEXT", nullable: false),
                    OrderDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ReceivedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Total = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaidAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaymentMethod = table.Column<int>(type: "INTEGER", nullable: false),
                    AffectsCashDrawer = table.Column<bool>(type: "INTEGER", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PurchaseOrders", x => x.Id);
                    // Removing a supplier removes their purchase orders and, through them, the
                    // order lines and expenses.
                    table.ForeignKey(
                        name: "FK_PurchaseOrders_Suppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "Suppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // A second cascade path to PurchaseOrders: deleting the user who created an
                    // order removes it too, with its lines and expenses.
                    table.ForeignKey(
                        name: "FK_PurchaseOrders_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The same layout as DebtAdjustments but keyed to Suppliers. UserId also carries a
            // cascading key here, so an adjustment is deleted with either its supplier or its
            // user.
            migrationBuilder.CreateTable(
                name: "SupplierDebtAdjustments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaidAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Kind = table.Column<string>(type: "TEXT", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    IsVoided = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SupplierDebtAdjustments", x => x.Id);
                    // Deleting a supplier deletes their debt adjustments. Suppliers.TotalDebt is
                    // not recalculated by this cascade.
                    table.ForeignKey(
                        name: "FK_SupplierDebtAdjustments_Suppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "Suppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SupplierDebtAdjustments_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PurchaseOrderId is a plain nullable integer with no key to PurchaseOrders. The
            // payment is not deleted with the order, and its PurchaseOrderId is not cleared.
            // IsVoided marks a payment without removing it.
            migrationBuilder.CreateTable(
                name: "SupplierPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SupplierId = table.Column<int>(type: "INTEGER", nullable: false),
                    PurchaseOrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaymentDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PaymentMethod = table.Column<int>(type: "INTEGER", nullable: false),
                    AffectsCashDrawer = table.Column<bool>(type: "INTEGER", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    IsVoided = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SupplierPayments", x => x.Id);
                    // Deleting a supplier deletes their payments. A CashDrawerTransactions row
                    // pointing at one of those payments through its no-action key makes that
                    // delete fail.
                    table.ForeignKey(
                        name: "FK_SupplierPayments_Suppliers_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "Suppliers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SupplierPayments_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Data is NOT NULL text that holds the suspended content as a single value, which the
            // database does not parse. Rows are deleted with their user.
            migrationBuilder.CreateTable(
                name: "SuspendedInvoices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Data = table.Column<string>(type: "TEXT", nullable: false),
                    SuspendedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SuspendedInvoices", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SuspendedInvoices_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InitialWeight and RemainingWeight are NOT NULL decimals stored as TEXT.
            // StockMovements.OpenedProductItemId has no key here, so deleting an opened item
            // leaves that id on its movements.
            migrationBuilder.CreateTable(
                name: "OpenedProductItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    InitialWeight = table.Column<decimal>(type: "TEXT", nullable: false),
                    RemainingWeight = table.Column<decimal>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OpenedProductItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OpenedProductItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ConversionFactor and PurchasePrice are NOT NULL decimals, while the retail and
            // wholesale prices are optional. UnitNameAr and UnitNameFr hold optional alternative
            // names. Barcode here is optional text with no index, separate from the
            // ProductBarcodes table, which can also link to a unit. Nothing in the schema limits a
            // product to one IsBaseUnit row.
            migrationBuilder.CreateTable(
                name: "ProductUnits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    UnitName = table.Column<string>(type: "TEXT", nullable: false),
                    ConversionFactor = table.Column<decimal>(type: "TEXT", nullable: false),
                    UnitNameAr = table.Column<string>(type: "TEXT", nullable: true),
                    UnitNameFr = table.Column<string>(type: "TEXT", nullable: true),
                    RetailPrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    WholesalePrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    PurchasePrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsBaseUnit = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsRetailActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsWholesaleActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    Barcode = table.Column<string>(type: "TEXT", nullable: true),
                    InStock = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductUnits", x => x.Id);
                    // Deleting a product deletes its units. Because InvoiceItems and
                    // PurchaseOrderItems point at units with no-action keys, the delete fails if a
                    // removed unit is still used on an invoice line or an order line that survives
                    // the statement.
                    table.ForeignKey(
                        name: "FK_ProductUnits_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProductVariantId is a plain nullable integer with no key to ProductVariants. EndDate
            // is optional. StartDate and EndDate are TEXT in SQLite, so date-range filters written
            // in SQL compare the stored strings.
            migrationBuilder.CreateTable(
                name: "Promotions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductVariantId = table.Column<int>(type: "INTEGER", nullable: true),
                    DiscountType = table.Column<int>(type: "INTEGER", nullable: false),
                    DiscountValue = table.Column<decimal>(type: "TEXT", nullable: false),
                    AppliesTo = table.Column<int>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsHiddenFromDisplay = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Promotions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Promotions_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProductId and CategoryId are both optional and checked by no-action keys.
            // ShortcutSlot has no unique index, so the database allows two buttons with the same
            // slot. RetailPrice and WholesalePrice are NOT NULL on the button itself, apart from
            // the product's own prices.
            migrationBuilder.CreateTable(
                name: "QuickButtons",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    NameAr = table.Column<string>(type: "TEXT", nullable: true),
                    NameFr = table.Column<string>(type: "TEXT", nullable: true),
                    Label = table.Column<string>(type: "TEXT", nullable: false),
                    ImagePath = table.Column<string>(type: "TEXT", nullable: true),
                    Color = table.Column<string>(type: "TEXT", nullable: false),
                    RetailPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    WholesalePrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    DisplayOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: true),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    ShortcutSlot = table.Column<int>(type: "INTEGER", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QuickButtons", x => x.Id);
                    // No action: a category used by a quick button cannot be deleted until the
                    // button's CategoryId changes or the button row is removed.
                    table.ForeignKey(
                        name: "FK_QuickButtons_Categories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "Categories",
                        principalColumn: "Id");
                    // No action: a product used by a quick button cannot be deleted. This holds
                    // even though most of the product's other dependents cascade.
                    table.ForeignKey(
                        name: "FK_QuickButtons_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            // Quantity, BalanceBefore and BalanceAfter are NOT NULL decimals recorded per
            // movement. The database does not compare them with Products.Quantity.
            // ProductVariantId, ProductUnitId and OpenedProductItemId carry no keys.
            migrationBuilder.CreateTable(
                name: "StockMovements",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductVariantId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProductUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    OpenedProductItemId = table.Column<int>(type: "INTEGER", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    BalanceBefore = table.Column<decimal>(type: "TEXT", nullable: false),
                    BalanceAfter = table.Column<decimal>(type: "TEXT", nullable: false),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    Reference = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StockMovements", x => x.Id);
                    // Deleting a product deletes its whole movement history in the same statement.
                    table.ForeignKey(
                        name: "FK_StockMovements_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // UserId is optional, but a non-null value blocks deleting that user, because
                    // this key has no action. This also stops a user delete that would otherwise
                    // cascade through invoices and sessions.
                    table.ForeignKey(
                        name: "FK_StockMovements_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id");
                });

            // Price uses numeric(18,2) affinity and Name a model-only 150-character limit. Each
            // option belongs to one service item and is deleted with it. ServiceOptionParts rows
            // are then deleted with the option.
            migrationBuilder.CreateTable(
                name: "ServiceOptions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceItemId = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 150, nullable: false),
                    Price = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOptions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ServiceOptions_ServiceItems_ServiceItemId",
                        column: x => x.ServiceItemId,
                        principalTable: "ServiceItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProductName is optional text stored beside the NOT NULL ProductId. Quantity is a
            // decimal stored as TEXT, unlike the numeric(18,3) quantity on ServiceOptionParts.
            migrationBuilder.CreateTable(
                name: "ServiceResources",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceItemId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductName = table.Column<string>(type: "TEXT", nullable: true),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceResources", x => x.Id);
                    // Deleting a product deletes the service resources that use it, unlike
                    // ServiceOptionParts and ServiceOrderMaterials, which refuse the delete.
                    table.ForeignKey(
                        name: "FK_ServiceResources_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a service item deletes its resources.
                    table.ForeignKey(
                        name: "FK_ServiceResources_ServiceItems_ServiceItemId",
                        column: x => x.ServiceItemId,
                        principalTable: "ServiceItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FieldName is NOT NULL and stored on the value row, so a recorded value stays
            // readable after its AssetField is deleted and AssetFieldId becomes null. Value allows
            // 500 characters in the model only.
            migrationBuilder.CreateTable(
                name: "ServiceOrderAssetValues",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    AssetFieldId = table.Column<int>(type: "INTEGER", nullable: true),
                    FieldName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Value = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderAssetValues", x => x.Id);
                    // SetNull clears the link when an asset field is deleted, instead of deleting
                    // the order's recorded value or refusing the delete.
                    table.ForeignKey(
                        name: "FK_ServiceOrderAssetValues_AssetFields_AssetFieldId",
                        column: x => x.AssetFieldId,
                        principalTable: "AssetFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // The values belong to the order and are deleted with it.
                    table.ForeignKey(
                        name: "FK_ServiceOrderAssetValues_ServiceOrders_ServiceOrderId",
                        column: x => x.ServiceOrderId,
                        principalTable: "ServiceOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row records a status change with a StatusName copy, an optional user id and
            // name, and a NOT NULL ChangedAt. The table name is singular, unlike the other
            // ServiceOrder tables, and the foreign key and index names below follow it.
            migrationBuilder.CreateTable(
                name: "ServiceOrderHistory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    StatusId = table.Column<int>(type: "INTEGER", nullable: true),
                    StatusName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    Note = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    ChangedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderHistory", x => x.Id);
                    // Deleting a status sets StatusId to null on history rows of orders that
                    // remain, while StatusName keeps the old label. History rows of orders using
                    // that status are removed along with the orders by the cascade on
                    // ServiceOrders.
                    table.ForeignKey(
                        name: "FK_ServiceOrderHistory_ServiceOrderStatuses_StatusId",
                        column: x => x.StatusId,
                        principalTable: "ServiceOrderStatuses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // History rows belong to their order and are deleted with it.
                    table.ForeignKey(
                        name: "FK_ServiceOrderHistory_ServiceOrders_ServiceOrderId",
                        column: x => x.ServiceOrderId,
                        principalTable: "ServiceOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ServiceItemId and ProductId are both optional, so a line may name a service, a
            // product, both or neither. Name is NOT NULL and holds the line's label either way.
            // Quantity, the unit prices, LineTotal and CommissionAmount are numeric(18,2), and
            // LineTotal is stored, not computed by the database. CommissionWorkerId is a plain
            // integer with an index but no foreign key, separate from WorkerId.
            migrationBuilder.CreateTable(
                name: "ServiceOrderLines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceItemId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: true),
                    WorkerId = table.Column<int>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    UnitPrice = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    UnitCost = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    LineTotal = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    CommissionAmount = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    CommissionWorkerId = table.Column<int>(type: "INTEGER", nullable: true),
                    MaterialsSet = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderLines", x => x.Id);
                    // Deleting a product clears ProductId on lines that used it, but
                    // ServiceOrderMaterials refuses the same delete through its Restrict key if
                    // any material row names the product.
                    table.ForeignKey(
                        name: "FK_ServiceOrderLines_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Deleting a service item clears ServiceItemId on order lines while Name keeps
                    // the label. The item's options and resources are deleted by their own
                    // cascades.
                    table.ForeignKey(
                        name: "FK_ServiceOrderLines_ServiceItems_ServiceItemId",
                        column: x => x.ServiceItemId,
                        principalTable: "ServiceItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Lines are deleted with their order, and their ServiceOrderMaterials rows
                    // follow through the cascade on ServiceOrderLineId.
                    table.ForeignKey(
                        name: "FK_ServiceOrderLines_ServiceOrders_ServiceOrderId",
                        column: x => x.ServiceOrderId,
                        principalTable: "ServiceOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a worker clears WorkerId on lines. CommissionWorkerId is not
                    // covered by any key and keeps its value.
                    table.ForeignKey(
                        name: "FK_ServiceOrderLines_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Kind is an integer and Amount a numeric(18,2) value. The database does not relate
            // the sum of payments to the order's Total.
            migrationBuilder.CreateTable(
                name: "ServiceOrderPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    Kind = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    Note = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderPayments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ServiceOrderPayments_ServiceOrders_ServiceOrderId",
                        column: x => x.ServiceOrderId,
                        principalTable: "ServiceOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The five quantity and price columns are decimals stored as REAL, so they hold binary
            // floating-point values, unlike the TEXT decimals on Products and ProductUnits.
            // SizeId, Size2Id, Size3Id and ColorId are optional and each points at its table with
            // a Restrict key. Barcode is NOT NULL with a model-only 64-character limit and a
            // unique index.
            migrationBuilder.CreateTable(
                name: "ProductVariants",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    SizeId = table.Column<int>(type: "INTEGER", nullable: true),
                    Size2Id = table.Column<int>(type: "INTEGER", nullable: true),
                    Size3Id = table.Column<int>(type: "INTEGER", nullable: true),
                    ColorId = table.Column<int>(type: "INTEGER", nullable: true),
                    Quantity = table.Column<decimal>(type: "REAL", nullable: false),
                    MinStockLevel = table.Column<decimal>(type: "REAL", nullable: false),
                    RetailPrice = table.Column<decimal>(type: "REAL", nullable: true),
                    WholesalePrice = table.Column<decimal>(type: "REAL", nullable: true),
                    PurchasePrice = table.Column<decimal>(type: "REAL", nullable: true),
                    Barcode = table.Column<string>(type: "TEXT", maxLength: 64, nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductVariants", x => x.Id);
                    // Restrict makes SQLite refuse deleting a color still used by a variant as
                    // soon as the delete runs, rather than at the end of the statement as with the
                    // no-action keys.
                    table.ForeignKey(
                        name: "FK_ProductVariants_ProductColors_ColorId",
                        column: x => x.ColorId,
                        principalTable: "ProductColors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Size2Id points at the same ProductSizes table as SizeId and Size3Id, so a
                    // size used in any of the three slots blocks its own deletion, and through the
                    // cascade from SizeGroups the deletion of its group.
                    table.ForeignKey(
                        name: "FK_ProductVariants_ProductSizes_Size2Id",
                        column: x => x.Size2Id,
                        principalTable: "ProductSizes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ProductVariants_ProductSizes_Size3Id",
                        column: x => x.Size3Id,
                        principalTable: "ProductSizes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_ProductVariants_ProductSizes_SizeId",
                        column: x => x.SizeId,
                        principalTable: "ProductSizes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a product deletes its variants. If a variant is still on an
                    // InvoiceItems or PurchaseOrderItems row, those no-action keys make the delete
                    // fail.
                    table.ForeignKey(
                        name: "FK_ProductVariants_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoiceId is checked by a no-action key, but CashDrawerSessionId is a plain integer
            // with no key to CashDrawerSessions. AffectsCashDrawer and IsVoided are stored flags.
            // A voided payment keeps its row.
            migrationBuilder.CreateTable(
                name: "DebtPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    PaymentDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PaymentMethod = table.Column<int>(type: "INTEGER", nullable: false),
                    AffectsCashDrawer = table.Column<bool>(type: "INTEGER", nullable: false),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    CashDrawerSessionId = table.Column<int>(type: "INTEGER", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    IsVoided = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DebtPayments", x => x.Id);
                    // Deleting a customer deletes their debt payments. A CashDrawerTransactions
                    // row pointing at one of them through its no-action key makes that delete
                    // fail.
                    table.ForeignKey(
                        name: "FK_DebtPayments_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No action: an invoice with debt payments cannot be deleted, including
                    // through the cascade from Users.
                    table.ForeignKey(
                        name: "FK_DebtPayments_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id");
                    // Debt payments are deleted with the user who recorded them, subject to the
                    // same CashDrawerTransactions check.
                    table.ForeignKey(
                        name: "FK_DebtPayments_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProfitEffect is a decimal amount here, while ChargeTypes.ProfitEffect is an integer.
            // ChargeTypeId has no foreign key, and Label and Amount are stored per charge.
            migrationBuilder.CreateTable(
                name: "InvoiceCharges",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: false),
                    ChargeTypeId = table.Column<int>(type: "INTEGER", nullable: true),
                    Label = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    ProfitEffect = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceCharges", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InvoiceCharges_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoiceItemId is a NOT NULL integer with no key to InvoiceItems, so a return is not
            // removed or refused when its line changes. Restocked is a nullable bool, so it has
            // three states: true, false and unset. ExchangeVariantId and VoidedByUserId are
            // unchecked integers, and ExchangeAmount is NOT NULL.
            migrationBuilder.CreateTable(
                name: "InvoiceReturns",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: false),
                    InvoiceItemId = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    ProfitEffect = table.Column<decimal>(type: "TEXT", nullable: false),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    ReturnDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Restocked = table.Column<bool>(type: "INTEGER", nullable: true),
                    ExchangeVariantId = table.Column<int>(type: "INTEGER", nullable: true),
                    ExchangeAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsVoided = table.Column<bool>(type: "INTEGER", nullable: false),
                    VoidedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    VoidedByUserId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceReturns", x => x.Id);
                    // Returns are deleted with their invoice, unless a CashDrawerTransactions row
                    // still points at one, in which case the delete fails.
                    table.ForeignKey(
                        name: "FK_InvoiceReturns_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each redemption names both a customer and an invoice. Deleting either parent deletes
            // it. EligibleInvoiceCount and DiscountApplied are stored as written.
            migrationBuilder.CreateTable(
                name: "LoyaltyRedemptions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerId = table.Column<int>(type: "INTEGER", nullable: false),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: false),
                    DiscountApplied = table.Column<decimal>(type: "TEXT", nullable: false),
                    EligibleInvoiceCount = table.Column<int>(type: "INTEGER", nullable: false),
                    RedeemedAt = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyRedemptions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoyaltyRedemptions_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LoyaltyRedemptions_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // IsCashPayment and AffectsCashDrawer are separate stored flags. Description is NOT
            // NULL. Each expense belongs to one purchase order.
            migrationBuilder.CreateTable(
                name: "PurchaseOrderExpenses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsCashPayment = table.Column<bool>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    AffectsCashDrawer = table.Column<bool>(type: "INTEGER", nullable: false),
                    PurchaseOrderId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PurchaseOrderExpenses", x => x.Id);
                    // Expenses are deleted with their purchase order, including when that order is
                    // itself removed by the cascade from Suppliers or Users.
                    table.ForeignKey(
                        name: "FK_PurchaseOrderExpenses_PurchaseOrders_PurchaseOrderId",
                        column: x => x.PurchaseOrderId,
                        principalTable: "PurchaseOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Barcode here has no index, unique or otherwise, unlike ProductVariants.Barcode. The
            // database does not stop the same barcode on two products, nor more than one IsDefault
            // row per product. ProductUnitId is optional.
            migrationBuilder.CreateTable(
                name: "ProductBarcodes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    Barcode = table.Column<string>(type: "TEXT", nullable: false),
                    IsGenerated = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ProductUnitId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductBarcodes", x => x.Id);
                    // No action to ProductUnits. Because the check runs at the end of the
                    // statement, deleting the product removes its units and barcodes together
                    // without tripping this key. Deleting only a unit that still has barcodes
                    // fails.
                    table.ForeignKey(
                        name: "FK_ProductBarcodes_ProductUnits_ProductUnitId",
                        column: x => x.ProductUnitId,
                        principalTable: "ProductUnits",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ProductBarcodes_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Quantity uses numeric(18,3), one more decimal place than the prices in the service
            // tables. ProductName is an optional copy beside the NOT NULL ProductId.
            migrationBuilder.CreateTable(
                name: "ServiceOptionParts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOptionId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductName = table.Column<string>(type: "TEXT", nullable: true),
                    Quantity = table.Column<decimal>(type: "numeric(18,3)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOptionParts", x => x.Id);
                    // Restrict refuses deleting a product used as an option part, even though
                    // ServiceResources rows for the same product would cascade.
                    table.ForeignKey(
                        name: "FK_ServiceOptionParts_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Parts are deleted with their option, and options with their service item, so
                    // deleting a service item clears this whole chain.
                    table.ForeignKey(
                        name: "FK_ServiceOptionParts_ServiceOptions_ServiceOptionId",
                        column: x => x.ServiceOptionId,
                        principalTable: "ServiceOptions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Quantity is numeric(18,3), while UnitPrice and UnitCost are numeric(18,2). Each
            // material belongs to one order line.
            migrationBuilder.CreateTable(
                name: "ServiceOrderMaterials",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ServiceOrderLineId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(18,3)", nullable: false),
                    UnitPrice = table.Column<decimal>(type: "numeric(18,2)", nullable: false),
                    UnitCost = table.Column<decimal>(type: "numeric(18,2)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceOrderMaterials", x => x.Id);
                    // Restrict: a product named by any material cannot be deleted. This is
                    // stricter than the SetNull key ServiceOrderLines has on the same product.
                    table.ForeignKey(
                        name: "FK_ServiceOrderMaterials_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Materials go with their line, and lines with their order, so deleting a
                    // service order removes its materials too.
                    table.ForeignKey(
                        name: "FK_ServiceOrderMaterials_ServiceOrderLines_ServiceOrderLineId",
                        column: x => x.ServiceOrderLineId,
                        principalTable: "ServiceOrderLines",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ProductName, UnitName, BaseUnitName, ConversionFactor, VariantSizeName and
            // VariantColorName are stored on the line beside the optional ProductId, ProductUnitId
            // and ProductVariantId, so the line reads without joins. CostPrice, OriginalPrice,
            // UnitPrice and Total are NOT NULL decimals recorded per line. SourceProductId and
            // SourceServiceItemId have no keys. NoteDetailsJson is plain TEXT.
            migrationBuilder.CreateTable(
                name: "InvoiceItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProductVariantId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProductUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    ProductName = table.Column<string>(type: "TEXT", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    UnitPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    OriginalPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    CostPrice = table.Column<decimal>(type: "TEXT", nullable: false),
                    Total = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountValue = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountPercentage = table.Column<decimal>(type: "TEXT", nullable: false),
                    IsPercentageDiscount = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsPriceOverridden = table.Column<bool>(type: "INTEGER", nullable: false),
                    PriceType = table.Column<int>(type: "INTEGER", nullable: false),
                    UnitType = table.Column<int>(type: "INTEGER", nullable: false),
                    UnitName = table.Column<string>(type: "TEXT", nullable: true),
                    BaseUnitName = table.Column<string>(type: "TEXT", nullable: true),
                    ConversionFactor = table.Column<decimal>(type: "TEXT", nullable: false),
                    VariantSizeName = table.Column<string>(type: "TEXT", nullable: true),
                    VariantColorName = table.Column<string>(type: "TEXT", nullable: true),
                    SourceProductId = table.Column<int>(type: "INTEGER", nullable: true),
                    SourceServiceItemId = table.Column<int>(type: "INTEGER", nullable: true),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    NotesExtra = table.Column<decimal>(type: "TEXT", nullable: false),
                    NotesCost = table.Column<decimal>(type: "TEXT", nullable: false),
                    NoteDetailsJson = table.Column<string>(type: "TEXT", nullable: true),
                    OrderType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceItems", x => x.Id);
                    // Lines are deleted with their invoice.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No action: a product unit that appears on an invoice line cannot be deleted,
                    // neither directly nor through the cascade from Products.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_ProductUnits_ProductUnitId",
                        column: x => x.ProductUnitId,
                        principalTable: "ProductUnits",
                        principalColumn: "Id");
                    // No action: a variant on an invoice line blocks its own deletion and the
                    // product's.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_ProductVariants_ProductVariantId",
                        column: x => x.ProductVariantId,
                        principalTable: "ProductVariants",
                        principalColumn: "Id");
                    // No action: a product sold on any invoice cannot be physically deleted while
                    // those lines exist, and IsDeleted on Products is the alternative. A null
                    // ProductId is allowed.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            // Quantity and ReceivedQuantity are separate NOT NULL decimals, so a line can be
            // partly received. UnitCost, Total and ConversionFactor are stored, and the database
            // does not recompute PurchaseOrders.Total from them.
            migrationBuilder.CreateTable(
                name: "PurchaseOrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PurchaseOrderId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProductVariantId = table.Column<int>(type: "INTEGER", nullable: true),
                    VariantSizeName = table.Column<string>(type: "TEXT", nullable: true),
                    VariantColorName = table.Column<string>(type: "TEXT", nullable: true),
                    ProductUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    UnitName = table.Column<string>(type: "TEXT", nullable: true),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    ReceivedQuantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    UnitCost = table.Column<decimal>(type: "TEXT", nullable: false),
                    Total = table.Column<decimal>(type: "TEXT", nullable: false),
                    ConversionFactor = table.Column<decimal>(type: "TEXT", nullable: false),
                    BaseUnitName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PurchaseOrderItems", x => x.Id);
                    // No action: a unit on a purchase order line cannot be deleted while the line
                    // exists.
                    table.ForeignKey(
                        name: "FK_PurchaseOrderItems_ProductUnits_ProductUnitId",
                        column: x => x.ProductUnitId,
                        principalTable: "ProductUnits",
                        principalColumn: "Id");
                    // No action: the same rule for variants on purchase order lines.
                    table.ForeignKey(
                        name: "FK_PurchaseOrderItems_ProductVariants_ProductVariantId",
                        column: x => x.ProductVariantId,
                        principalTable: "ProductVariants",
                        principalColumn: "Id");
                    // Cascade: deleting a product deletes its purchase order lines, while the
                    // order's stored Total stays as it was.
                    table.ForeignKey(
                        name: "FK_PurchaseOrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Lines are deleted with their purchase order.
                    table.ForeignKey(
                        name: "FK_PurchaseOrderItems_PurchaseOrders_PurchaseOrderId",
                        column: x => x.PurchaseOrderId,
                        principalTable: "PurchaseOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // UserId is TEXT here, while the other tables use integer user ids, and it has no key
            // to Users. Each of the six reference columns is optional and checked by a no-action
            // key. A transaction therefore blocks deleting the session, invoice, return, purchase
            // order, supplier payment or debt payment it names.
            migrationBuilder.CreateTable(
                name: "CashDrawerTransactions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CashDrawerSessionId = table.Column<int>(type: "INTEGER", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<string>(type: "TEXT", nullable: true),
                    UserName = table.Column<string>(type: "TEXT", nullable: true),
                    InvoiceId = table.Column<int>(type: "INTEGER", nullable: true),
                    InvoiceReturnId = table.Column<int>(type: "INTEGER", nullable: true),
                    PurchaseOrderId = table.Column<int>(type: "INTEGER", nullable: true),
                    SupplierPaymentId = table.Column<int>(type: "INTEGER", nullable: true),
                    DebtPaymentId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CashDrawerTransactions", x => x.Id);
                    // CashDrawerSessionId is nullable, so a transaction can exist without a
                    // session. A non-null id keeps that session from being deleted.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_CashDrawerSessions_CashDrawerSessionId",
                        column: x => x.CashDrawerSessionId,
                        principalTable: "CashDrawerSessions",
                        principalColumn: "Id");
                    // No action: a debt payment named here cannot be deleted, including through
                    // the cascades from Customers or Users.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_DebtPayments_DebtPaymentId",
                        column: x => x.DebtPaymentId,
                        principalTable: "DebtPayments",
                        principalColumn: "Id");
                    // No action: a return named here cannot be deleted, and neither can its
                    // invoice through the invoice's cascade.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_InvoiceReturns_InvoiceReturnId",
                        column: x => x.InvoiceReturnId,
                        principalTable: "InvoiceReturns",
                        principalColumn: "Id");
                    // No action: an invoice named here blocks its own deletion and any user
                    // deletion that would cascade to it.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id");
                    // No action: a purchase order named here blocks its deletion and the supplier
                    // or user deletes that would cascade to it.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_PurchaseOrders_PurchaseOrderId",
                        column: x => x.PurchaseOrderId,
                        principalTable: "PurchaseOrders",
                        principalColumn: "Id");
                    // No action: a supplier payment named here cannot be deleted, whether directly
                    // or by cascade.
                    table.ForeignKey(
                        name: "FK_CashDrawerTransactions_SupplierPayments_SupplierPaymentId",
                        column: x => x.SupplierPaymentId,
                        principalTable: "SupplierPayments",
                        principalColumn: "Id");
                });

            // SQLite does not index foreign-key columns by itself. This non-unique index, like the
            // others on key columns, serves joins on the key and the child lookup SQLite runs
            // whenever a parent row is deleted or its key changes.
            migrationBuilder.CreateIndex(
                name: "IX_AdditionalExpenses_CategoryId",
                table: "AdditionalExpenses",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_AdditionalExpenses_UserId",
                table: "AdditionalExpenses",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AssetFields_AssetTypeId",
                table: "AssetFields",
                column: "AssetTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerSessions_UserId",
                table: "CashDrawerSessions",
                column: "UserId");

            // One index per nullable reference column. Without them, deleting a session, invoice,
            // return, purchase order or payment would make SQLite scan every cash drawer
            // transaction to check the no-action key.
            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_CashDrawerSessionId",
                table: "CashDrawerTransactions",
                column: "CashDrawerSessionId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_DebtPaymentId",
                table: "CashDrawerTransactions",
                column: "DebtPaymentId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_InvoiceId",
                table: "CashDrawerTransactions",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_InvoiceReturnId",
                table: "CashDrawerTransactions",
                column: "InvoiceReturnId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_PurchaseOrderId",
                table: "CashDrawerTransactions",
                column: "PurchaseOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_CashDrawerTransactions_SupplierPaymentId",
                table: "CashDrawerTransactions",
                column: "SupplierPaymentId");

            migrationBuilder.CreateIndex(
                name: "IX_DebtAdjustments_CustomerId",
                table: "DebtAdjustments",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_DebtPayments_CustomerId",
                table: "DebtPayments",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_DebtPayments_InvoiceId",
                table: "DebtPayments",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_DebtPayments_UserId",
                table: "DebtPayments",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_DiningTables_FloorId",
                table: "DiningTables",
                column: "FloorId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceCharges_InvoiceId",
                table: "InvoiceCharges",
                column: "InvoiceId");

            // InvoiceItems gets four indexes, one per key, so loading the lines of an invoice and
            // checking product, unit or variant deletes each use an index.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_InvoiceId",
                table: "InvoiceItems",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ProductId",
                table: "InvoiceItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ProductUnitId",
                table: "InvoiceItems",
                column: "ProductUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ProductVariantId",
                table: "InvoiceItems",
                column: "ProductVariantId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceReturns_InvoiceId",
                table: "InvoiceReturns",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_CustomerId",
                table: "Invoices",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_UserId",
                table: "Invoices",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ItemNoteSections_ItemNoteId",
                table: "ItemNoteSections",
                column: "ItemNoteId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyRedemptions_CustomerId",
                table: "LoyaltyRedemptions",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyRedemptions_InvoiceId",
                table: "LoyaltyRedemptions",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_OpenedProductItems_ProductId",
                table: "OpenedProductItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductBarcodes_ProductId",
                table: "ProductBarcodes",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductBarcodes_ProductUnitId",
                table: "ProductBarcodes",
                column: "ProductUnitId");

            // Indexes ProductId-style key columns only. Products.BrandId, with no foreign key,
            // gets no index here.
            migrationBuilder.CreateIndex(
                name: "IX_Products_CategoryId",
                table: "Products",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductSizes_SizeGroupId",
                table: "ProductSizes",
                column: "SizeGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductUnits_ProductId",
                table: "ProductUnits",
                column: "ProductId");

            // Unique on a NOT NULL column, so no two variants can share a barcode. An insert or
            // update that repeats one fails with a constraint error. ProductBarcodes.Barcode has
            // no such index.
            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_Barcode",
                table: "ProductVariants",
                column: "Barcode",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_ColorId",
                table: "ProductVariants",
                column: "ColorId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_ProductId",
                table: "ProductVariants",
                column: "ProductId");

            // Size2Id and Size3Id get their own indexes, so the Restrict checks on each of the
            // three size slots use an index when a size is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_Size2Id",
                table: "ProductVariants",
                column: "Size2Id");

            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_Size3Id",
                table: "ProductVariants",
                column: "Size3Id");

            migrationBuilder.CreateIndex(
                name: "IX_ProductVariants_SizeId",
                table: "ProductVariants",
                column: "SizeId");

            migrationBuilder.CreateIndex(
                name: "IX_Promotions_ProductId",
                table: "Promotions",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrderExpenses_PurchaseOrderId",
                table: "PurchaseOrderExpenses",
                column: "PurchaseOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrderItems_ProductId",
                table: "PurchaseOrderItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrderItems_ProductUnitId",
                table: "PurchaseOrderItems",
                column: "ProductUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrderItems_ProductVariantId",
                table: "PurchaseOrderItems",
                column: "ProductVariantId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrderItems_PurchaseOrderId",
                table: "PurchaseOrderItems",
                column: "PurchaseOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrders_SupplierId",
                table: "PurchaseOrders",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_PurchaseOrders_UserId",
                table: "PurchaseOrders",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_QuickButtons_CategoryId",
                table: "QuickButtons",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_QuickButtons_ProductId",
                table: "QuickButtons",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceItems_CategoryId",
                table: "ServiceItems",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOptionParts_ProductId",
                table: "ServiceOptionParts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOptionParts_ServiceOptionId",
                table: "ServiceOptionParts",
                column: "ServiceOptionId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOptions_ServiceItemId",
                table: "ServiceOptions",
                column: "ServiceItemId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderAssetValues_AssetFieldId",
                table: "ServiceOrderAssetValues",
                column: "AssetFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderAssetValues_ServiceOrderId",
                table: "ServiceOrderAssetValues",
                column: "ServiceOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderHistory_ServiceOrderId",
                table: "ServiceOrderHistory",
                column: "ServiceOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderHistory_StatusId",
                table: "ServiceOrderHistory",
                column: "StatusId");

            // This index is on a column with no foreign key. It serves queries on
            // CommissionWorkerId only, and deleting a worker does not touch the column.
            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderLines_CommissionWorkerId",
                table: "ServiceOrderLines",
                column: "CommissionWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderLines_ProductId",
                table: "ServiceOrderLines",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderLines_ServiceItemId",
                table: "ServiceOrderLines",
                column: "ServiceItemId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderLines_ServiceOrderId",
                table: "ServiceOrderLines",
                column: "ServiceOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderLines_WorkerId",
                table: "ServiceOrderLines",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderMaterials_ProductId",
                table: "ServiceOrderMaterials",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderMaterials_ServiceOrderLineId",
                table: "ServiceOrderMaterials",
                column: "ServiceOrderLineId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrderPayments_ServiceOrderId",
                table: "ServiceOrderPayments",
                column: "ServiceOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrders_CustomerId",
                table: "ServiceOrders",
                column: "CustomerId");

            // Also serves the cascade when a status is deleted, which has to find every order
            // using it.
            migrationBuilder.CreateIndex(
                name: "IX_ServiceOrders_StatusId",
                table: "ServiceOrders",
                column: "StatusId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceResources_ProductId",
                table: "ServiceResources",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ServiceResources_ServiceItemId",
                table: "ServiceResources",
                column: "ServiceItemId");

            migrationBuilder.CreateIndex(
                name: "IX_StationItems_StationId",
                table: "StationItems",
                column: "StationId");

            // Deleting a product cascades to its movements, and this index lets SQLite find them
            // without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_StockMovements_ProductId",
                table: "StockMovements",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_StockMovements_UserId",
                table: "StockMovements",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_SupplierDebtAdjustments_SupplierId",
                table: "SupplierDebtAdjustments",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_SupplierDebtAdjustments_UserId",
                table: "SupplierDebtAdjustments",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_SupplierPayments_SupplierId",
                table: "SupplierPayments",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_SupplierPayments_UserId",
                table: "SupplierPayments",
                column: "UserId");

            // The last index; the Down method needs no index drops because SQLite drops a table's
            // indexes together with the table.
            migrationBuilder.CreateIndex(
                name: "IX_SuspendedInvoices_UserId",
                table: "SuspendedInvoices",
                column: "UserId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The first group of drops, through WorkerPayments, covers in name order the tables
            // that no foreign key points at. The rest follow so that each table goes only after
            // every table referencing it. With foreign-key enforcement on, SQLite empties a table
            // before dropping it, so dropping a parent first could fail or cascade into rows still
            // being dropped.
            migrationBuilder.DropTable(
                name: "AdditionalExpenses");

            migrationBuilder.DropTable(
                name: "AuditLogs");

            migrationBuilder.DropTable(
                name: "Brands");

            // Goes early because it references six tables dropped later, and nothing references
            // it.
            migrationBuilder.DropTable(
                name: "CashDrawerTransactions");

            migrationBuilder.DropTable(
                name: "CategorySizeGroups");

            migrationBuilder.DropTable(
                name: "ChargeTypes");

            migrationBuilder.DropTable(
                name: "DebtAdjustments");

            migrationBuilder.DropTable(
                name: "DiningTables");

            migrationBuilder.DropTable(
                name: "InvoiceCharges");

            migrationBuilder.DropTable(
                name: "InvoiceItems");

            migrationBuilder.DropTable(
                name: "ItemNoteSections");

            migrationBuilder.DropTable(
                name: "LedgerBridgeEntries");

            migrationBuilder.DropTable(
                name: "LoyaltyRedemptions");

            migrationBuilder.DropTable(
                name: "LoyaltySettings");

            migrationBuilder.DropTable(
                name: "OpenedProductItems");

            migrationBuilder.DropTable(
                name: "OrderNumberReservations");

            migrationBuilder.DropTable(
                name: "PaymentAllocations");

            migrationBuilder.DropTable(
                name: "PosDiagnosticLogs");

            migrationBuilder.DropTable(
                name: "ProductBarcodes");

            migrationBuilder.DropTable(
                name: "Promotions");

            migrationBuilder.DropTable(
                name: "PurchaseOrderExpenses");

            migrationBuilder.DropTable(
                name: "PurchaseOrderItems");

            migrationBuilder.DropTable(
                name: "QuickButtons");

            migrationBuilder.DropTable(
                name: "ServiceOptionParts");

            migrationBuilder.DropTable(
                name: "ServiceOrderAssetValues");

            migrationBuilder.DropTable(
                name: "ServiceOrderHistory");

            migrationBuilder.DropTable(
                name: "ServiceOrderMaterials");

            migrationBuilder.DropTable(
                name: "ServiceOrderPayments");

            migrationBuilder.DropTable(
                name: "ServiceResources");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "StationItems");

            migrationBuilder.DropTable(
                name: "StockMovements");

            migrationBuilder.DropTable(
                name: "SupplierDebtAdjustments");

            migrationBuilder.DropTable(
                name: "SupplierPaymentAllocations");

            migrationBuilder.DropTable(
                name: "SuspendedInvoices");

            migrationBuilder.DropTable(
                name: "WorkerPayments");

            // From here on, every table dropped is referenced only by tables already dropped
            // above. For example, ExpenseCategories is dropped once AdditionalExpenses is gone.
            migrationBuilder.DropTable(
                name: "ExpenseCategories");

            migrationBuilder.DropTable(
                name: "CashDrawerSessions");

            // Dropped after CashDrawerTransactions, whose key pointed here, and before Invoices,
            // Customers and Users, which it points at.
            migrationBuilder.DropTable(
                name: "DebtPayments");

            migrationBuilder.DropTable(
                name: "InvoiceReturns");

            migrationBuilder.DropTable(
                name: "SupplierPayments");

            migrationBuilder.DropTable(
                name: "Floors");

            migrationBuilder.DropTable(
                name: "ItemNotes");

            migrationBuilder.DropTable(
                name: "ProductUnits");

            // Goes before ProductColors, ProductSizes and Products, which its keys point at, and
            // after InvoiceItems and PurchaseOrderItems, which point at it.
            migrationBuilder.DropTable(
                name: "ProductVariants");

            migrationBuilder.DropTable(
                name: "PurchaseOrders");

            migrationBuilder.DropTable(
                name: "ServiceOptions");

            migrationBuilder.DropTable(
                name: "AssetFields");

            // Dropped after ServiceOrderMaterials and before ServiceItems, ServiceOrders, Workers
            // and Products, the four tables its keys reference.
            migrationBuilder.DropTable(
                name: "ServiceOrderLines");

            migrationBuilder.DropTable(
                name: "Stations");

            // Dropped only after DebtPayments, InvoiceCharges, InvoiceItems, InvoiceReturns,
            // LoyaltyRedemptions and CashDrawerTransactions are gone.
            migrationBuilder.DropTable(
                name: "Invoices");

            migrationBuilder.DropTable(
                name: "ProductColors");

            migrationBuilder.DropTable(
                name: "ProductSizes");

            migrationBuilder.DropTable(
                name: "Suppliers");

            migrationBuilder.DropTable(
                name: "AssetTypes");

            // Products goes after each of its dependent tables and before Categories, which its
            // CategoryId key points at.
            migrationBuilder.DropTable(
                name: "Products");

            migrationBuilder.DropTable(
                name: "ServiceItems");

            migrationBuilder.DropTable(
                name: "ServiceOrders");

            migrationBuilder.DropTable(
                name: "Workers");

            // Users is dropped after each of the nine tables with a key to it.
            migrationBuilder.DropTable(
                name: "Users");

            migrationBuilder.DropTable(
                name: "SizeGroups");

            migrationBuilder.DropTable(
                name: "Categories");

            migrationBuilder.DropTable(
                name: "Customers");

            // The last drop, since ServiceOrders and ServiceOrderHistory, both referencing it, are
            // already gone.
            migrationBuilder.DropTable(
                name: "ServiceOrderStatuses");
        }
    }
}
