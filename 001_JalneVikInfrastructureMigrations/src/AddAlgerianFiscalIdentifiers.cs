/*
 * Adds five nullable text columns (IfuNumber, Property026, Property032, CommerceRegisterNumber,
 * NisNumber) to both Suppliers and Customers, and makes OrderReference a NOT NULL text column with
 * an empty-string default in PurchaseOrders, BestPriceQuotes and Table07. EF Core runs Up to move
 * the database forward past this migration and Down to step back to the one before, so Down drops
 * the same ten columns and takes the OrderReference defaults away again. BuildTargetModel changes
 * no table: it describes, by entity name strings, the whole model as it stands after Up, including
 * keys, indexes, column types and the declared relationships with their delete rules. The three
 * methods share no state beyond the builder EF Core passes in, and the column names used in Up
 * must equal the property names declared in BuildTargetModel for model and database to agree.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// Ties this migration to JalneVikDbContext. EF Core orders migrations by the id in the
    /// Migration attribute and writes that id to its history table once Up has run, so renaming the
    /// id makes an applied migration look pending.
    /// </summary>
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260528100619_AddAlgerianFiscalIdentifiers")]
    public class AddAlgerianFiscalIdentifiers : Migration
    {
        /// <summary>
        /// The ten AddColumn calls create only nullable columns, so existing rows in Suppliers and
        /// Customers simply hold NULL in each new column and no default or backfill is needed. The
        /// three AlterColumn calls each touch OrderReference in a different table, and no operation
        /// here reads a column another one adds, so their position among the additions does not
        /// matter.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable TEXT, matching the Supplier block below where IfuNumber is a string without
            // IsRequired; making that property required later would need another migration and a
            // value for rows that already hold NULL.
            migrationBuilder.AddColumn<string>(
                name: "IfuNumber",
                table: "Suppliers",
                type: "TEXT",
                nullable: true);

            // The column name has to stay identical to the Supplier property name, since EF Core
            // maps that property to the column by this name.
            migrationBuilder.AddColumn<string>(
                name: "Property026",
                table: "Suppliers",
                type: "TEXT",
                nullable: true);

            // None of the five new Suppliers columns is indexed; in this model the Supplier entity
            // has an index only on Property031.
            migrationBuilder.AddColumn<string>(
                name: "Property032",
                table: "Suppliers",
                type: "TEXT",
                nullable: true);

            // No length is given and the Supplier block sets no HasMaxLength for it, so the model
            // places no cap on the stored string.
            migrationBuilder.AddColumn<string>(
                name: "CommerceRegisterNumber",
                table: "Suppliers",
                type: "TEXT",
                nullable: true);

            // Down drops exactly these five Suppliers columns again, so any values written into
            // them after Up are lost on rollback.
            migrationBuilder.AddColumn<string>(
                name: "NisNumber",
                table: "Suppliers",
                type: "TEXT",
                nullable: true);

            // PurchaseOrders is the one table where OrderReference was nullable (oldNullable:
            // true); after this call it is NOT NULL with a database default of the empty string.
            // Example: an insert that omits the column now gets '' instead of NULL, while a row
            // that omits it before Up stayed NULL. Down turns only this table back to nullable.
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "PurchaseOrders",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // No oldNullable is passed, so it takes its default of false: the column was already
            // NOT NULL and the only change is the added '' default. That is why Down keeps
            // nullable: false for this table and removes just the default.
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "BestPriceQuotes",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Same shape as BestPriceQuotes: already NOT NULL, gaining only the '' default, which
            // lines up with the Entity07 block declaring OrderReference as required with
            // HasDefaultValue("").
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "Table07",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT");

            // The same five nullable TEXT columns now go onto Customers with the same names and
            // types as on Suppliers, and the Customer block below lists matching string
            // properties.
            migrationBuilder.AddColumn<string>(
                name: "IfuNumber",
                table: "Customers",
                type: "TEXT",
                nullable: true);

            // Existing Customers rows read back null for this column until code writes a value.
            migrationBuilder.AddColumn<string>(
                name: "Property026",
                table: "Customers",
                type: "TEXT",
                nullable: true);

            // Not indexed; the Customer entity indexes only Property031 and Property033.
            migrationBuilder.AddColumn<string>(
                name: "Property032",
                table: "Customers",
                type: "TEXT",
                nullable: true);

            // Nullable TEXT with no length limit, mirroring the Suppliers column of the same name.
            migrationBuilder.AddColumn<string>(
                name: "CommerceRegisterNumber",
                table: "Customers",
                type: "TEXT",
                nullable: true);

            // Last of the Customers set; Down removes these five after the Suppliers five.
            migrationBuilder.AddColumn<string>(
                name: "NisNumber",
                table: "Customers",
                type: "TEXT",
                nullable: true);
        }

        /// <summary>
        /// Undoes Up during a rollback: it drops the ten added columns, then reverts the three
        /// OrderReference changes. Dropping a column discards its data, so rolling back and
        /// re-applying leaves all ten columns NULL in every row. The drop order differs from Up's
        /// add order, which has no effect because none of these columns is indexed or referenced by
        /// another operation here.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // A drop needs only table and column name; no type information is passed.
            migrationBuilder.DropColumn(
                name: "IfuNumber",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "Property026",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "Property032",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "CommerceRegisterNumber",
                table: "Suppliers");

            migrationBuilder.DropColumn(
                name: "NisNumber",
                table: "Suppliers");

            // Customers columns are dropped in the same order as the Suppliers ones; the two
            // tables are independent, so the order between them changes nothing.
            migrationBuilder.DropColumn(
                name: "IfuNumber",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "Property026",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "Property032",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "CommerceRegisterNumber",
                table: "Customers");

            migrationBuilder.DropColumn(
                name: "NisNumber",
                table: "Customers");

            // Returns PurchaseOrders.OrderReference to nullable and removes the '' default, with
            // oldDefaultValue recording what is being taken away. Rows that received '' while the
            // column was NOT NULL keep '' after rollback; they do not turn back into NULL.
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "PurchaseOrders",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldDefaultValue: "");

            // Stays NOT NULL because this column was already non-nullable before Up; only the
            // default is removed. After rollback an insert that leaves OrderReference out has no
            // default to fall back on, so the database rejects it.
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "BestPriceQuotes",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldDefaultValue: "");

            // Mirrors BestPriceQuotes: NOT NULL stays and only the '' default goes.
            migrationBuilder.AlterColumn<string>(
                name: "OrderReference",
                table: "Table07",
                type: "TEXT",
                nullable: false,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldDefaultValue: "");
        }

        /// <summary>
        /// Builds the model EF Core associates with this migration, in three passes: first each
        /// entity's properties, key, indexes and table; then each dependent's relationships with
        /// foreign key, delete rule and reference navigation; last the collection navigations on
        /// principal entities. Entities are named by string rather than by type, so edits to the
        /// entity classes leave this description unchanged. Nothing here runs SQL against the
        /// database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // A model annotation only; it adds no table, column or index.
            modelBuilder
                .HasAnnotation("ProductVersion", "9.0.0");

            // Maps to Accounts and appears in no relationship in this method, so ParentAccountID
            // and Property007 are plain indexed columns whose values the database does not check
            // against another table.
            modelBuilder.Entity("JalneVik.Core.Entities.Account", b =>
            {
                // Database-generated integer key; EF Core treats 0 on a new entity as unset and
                // reads the generated value back after the insert.
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Non-nullable int, so every Account row must hold some number here; with no
                // foreign key declared, 0 or any other value is stored as given.
                b.Property<int>("ParentAccountID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property001")
                    .HasColumnType("TEXT");

                // HasMaxLength(50) sets the limit in the model while the column type stays TEXT,
                // so the cap comes from the model rather than from the type name; this column is
                // also indexed below.
                b.Property<string>("Property002")
                    .HasMaxLength(50)
                    .HasColumnType("TEXT");

                // IsRequired makes the column NOT NULL, so saving an Account whose Property003 is
                // null fails at the database; the model also caps it at 100.
                b.Property<string>("Property003")
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType("TEXT");

                // Optional with a 50-character model limit, the same cap as Property002, while
                // SubType below allows 100.
                b.Property<string>("Sector")
                    .HasMaxLength(50)
                    .HasColumnType("TEXT");

                b.Property<string>("SubType")
                    .HasMaxLength(100)
                    .HasColumnType("TEXT");

                b.Property<string>("Property004")
                    .HasColumnType("TEXT");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<string>("Property006")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("LastUpdated")
                    .HasColumnType("TEXT");

                // Nullable int, indexed below, that carries no relationship in Account, unlike the
                // Property007 foreign keys to Entity25 declared for several entities in the
                // relationship pass.
                b.Property<int?>("Property007")
                    .HasColumnType("INTEGER");

                // Required and capped at 100, the same rules as Property003.
                b.Property<string>("Property008")
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType("TEXT");

                // Id is the primary key, declared the same way, generated on add, in each entity
                // block of this method.
                b.HasKey("Id");

                // None of these five indexes is unique, so for example two Accounts may share the
                // same ParentAccountID or LastUpdated value.
                b.HasIndex("ParentAccountID");

                b.HasIndex("Property002");

                b.HasIndex("Property003");

                b.HasIndex("LastUpdated");

                b.HasIndex("Property007");

                b.ToTable("Accounts");
            });

            // Maps to Table02; each row must belong to an Entity25 through Property007 under a
            // Restrict rule, and Entity03 rows point at it through Property016.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity02", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Nullable decimal, so null and 0 are different stored states here, whereas
                // non-nullable Property011 and Property013 read 0 when never set.
                b.Property<decimal?>("Property009")
                    .HasColumnType("ColumnType1");

                b.Property<DateTime?>("Property010")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property011")
                    .HasColumnType("ColumnType1");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property012")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property013")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.Property<decimal?>("Property014")
                    .HasColumnType("ColumnType1");

                b.HasKey("Id");

                // One index on the Property012 date and one on the Property007 foreign key column.
                b.HasIndex("Property012");

                b.HasIndex("Property007");

                b.ToTable("Table02");
            });

            // Maps to Table03 and has five outgoing relationships: a required cascade link to
            // Entity02 through Property016 and optional links through Property018 (Entity05),
            // Property019 (Entity06), Property021 (Entity16) and Property023 (Entity23).
            modelBuilder.Entity("JalneVik.Core.Entities.Entity03", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property015")
                    .HasColumnType("ColumnType1");

                // Non-nullable foreign key to Entity02; deleting that Entity02 deletes this row as
                // well (Cascade in the relationship pass).
                b.Property<int>("Property016")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property017")
                    .HasColumnType("TEXT");

                // Property018 through Property021 are int?, so each link is optional; Property018,
                // Property019 and Property021 are foreign keys, while Property020 has neither
                // relationship nor index in this model.
                b.Property<int?>("Property018")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property019")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property020")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property021")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property022")
                    .HasColumnType("TEXT");

                b.Property<int?>("Property023")
                    .HasColumnType("INTEGER");

                // Required int with no index or relationship here, whereas Entity21 indexes its
                // own Property024.
                b.Property<int>("Property024")
                    .HasColumnType("INTEGER");

                // Property007 is a string in this entity, not the int foreign key it is elsewhere,
                // so it has no link to Entity25.
                b.Property<string>("Property007")
                    .HasColumnType("TEXT");

                b.Property<string>("Property008")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // Six indexes: the five foreign key columns Property016, Property018, Property019,
                // Property021 and Property023, plus the Property017 date.
                b.HasIndex("Property016");

                b.HasIndex("Property017");

                b.HasIndex("Property018");

                b.HasIndex("Property019");

                b.HasIndex("Property021");

                b.HasIndex("Property023");

                b.ToTable("Table03");
            });

            // Maps to Customers and now includes the five columns Up adds; it is the principal for
            // Entity05 (cascade), Entity06 (set null) and Entity09 (cascade), each through their
            // Property038.
            modelBuilder.Entity("JalneVik.Core.Entities.Customer", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // No IsRequired, matching nullable: true in Up; the other four new columns below
                // follow the same pattern.
                b.Property<string>("IfuNumber")
                    .HasColumnType("TEXT");

                b.Property<string>("Property025")
                    .HasColumnType("TEXT");

                b.Property<string>("Property026")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<string>("Property028")
                    .HasColumnType("TEXT");

                // Both the int Property029 and the bool Property030 use INTEGER columns.
                b.Property<int>("Property029")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                // Required and indexed below, but the index is not unique, so two Customers may
                // share a Property031 value.
                b.Property<string>("Property031")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property032")
                    .HasColumnType("TEXT");

                b.Property<string>("CommerceRegisterNumber")
                    .HasColumnType("TEXT");

                b.Property<string>("Property033")
                    .HasColumnType("TEXT");

                b.Property<string>("Property034")
                    .HasColumnType("TEXT");

                b.Property<string>("NisNumber")
                    .HasColumnType("TEXT");

                // Decimal stored with ColumnType1; changing the type string on the entity would
                // need a migration that alters this column.
                b.Property<decimal>("Property035")
                    .HasColumnType("ColumnType1");

                b.Property<DateTime?>("Property036")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("Property031");

                b.HasIndex("Property033");

                b.ToTable("Customers");
            });

            // Maps to Table05; each row must belong to a Customer (Property038, cascade) and an
            // Entity25 (Property007, restrict) and may point at an Entity06 through Property019.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity05", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property037")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property015")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property038")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property019")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property039")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property040")
                    .HasColumnType("TEXT");

                // Required int with no index or relationship, as in Entity06, Entity16 and
                // Entity23, where Property041 is also a plain int.
                b.Property<int>("Property041")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // Indexes cover the three foreign key columns Property038, Property019 and
                // Property007 plus the Property040 date.
                b.HasIndex("Property038");

                b.HasIndex("Property019");

                b.HasIndex("Property040");

                b.HasIndex("Property007");

                b.ToTable("Table05");
            });

            // Maps to Table06 and starts several cascades: deleting one removes its Entity07,
            // Entity08 and Entity09 rows, while its own Customer link is optional and cleared when
            // that Customer is deleted.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity06", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property037")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                // int? keeps the Customer link optional, which is what allows the SetNull delete
                // rule in the relationship pass to clear it.
                b.Property<int?>("Property038")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property017")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property042")
                    .HasColumnType("ColumnType1");

                // ColumnType2 appears only on this property in the whole model; Property042 beside
                // it uses ColumnType1.
                b.Property<decimal>("Property043")
                    .HasColumnType("ColumnType2");

                b.Property<int>("Property044")
                    .HasColumnType("INTEGER");

                // Required and backed by a unique index below, so inserting a second Entity06 with
                // an existing Property045 value fails.
                b.Property<string>("Property045")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("Property046")
                    .HasColumnType("INTEGER");

                // Stored as TEXT while Property050 and Property051 use ColumnType1; decimal column
                // types vary from property to property across this model, so each must be kept as
                // declared.
                b.Property<decimal>("Property047")
                    .HasColumnType("TEXT");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<int>("Property041")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property048")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property049")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property050")
                    .HasColumnType("ColumnType1");

                b.Property<decimal>("Property051")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property038");

                b.HasIndex("Property017");

                // IsUnique turns this index into a database uniqueness rule, not just a lookup
                // aid.
                b.HasIndex("Property045")
                    .IsUnique();

                b.HasIndex("Property049");

                b.HasIndex("Property007");

                b.ToTable("Table06");
            });

            // Maps to Table07, whose OrderReference Up alters; each row needs an Entity06
            // (Property019, cascade) and a BestPriceQuote (Property057, restrict) and may name an
            // Entity14 through Property059.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity07", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Required, with ValueGeneratedOnAdd because of the database default: when the
                // property holds null, the string's default value, EF Core leaves the column out
                // of the INSERT and the database writes ''; any other value, "" included, is sent
                // as it is.
                b.Property<string>("OrderReference")
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasDefaultValue("");

                // Property052 to Property055 are decimals stored as TEXT, whereas Property060 uses
                // ColumnType3 and Property051 and Property062 use ColumnType1.
                b.Property<decimal>("Property052")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property053")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property054")
                    .HasColumnType("TEXT");

                b.Property<int>("Property019")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property055")
                    .HasColumnType("TEXT");

                b.Property<int>("Property056")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                // Required string with no index.
                b.Property<string>("Property058")
                    .IsRequired()
                    .HasColumnType("TEXT");

                // Optional foreign key to Entity14; no delete rule is given for that relationship,
                // so the default for optional relationships applies.
                b.Property<int?>("Property059")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property060")
                    .HasColumnType("ColumnType3");

                b.Property<decimal>("Property051")
                    .HasColumnType("ColumnType1");

                b.Property<string>("Property061")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property062")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property063")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property019");

                b.HasIndex("Property057");

                b.HasIndex("Property059");

                b.ToTable("Table07");
            });

            // Maps to Table08 and is deleted by cascade from three sides: removing its Entity06,
            // its Entity07 or its Entity25 each removes the row.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity08", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property015")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property019")
                    .HasColumnType("INTEGER");

                // Required foreign key to Entity07, indexed below.
                b.Property<int>("Property064")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property060")
                    .HasColumnType("ColumnType3");

                b.Property<string>("Property022")
                    .HasColumnType("TEXT");

                // Date with no index, unlike most dates here that are indexed.
                b.Property<DateTime>("Property065")
                    .HasColumnType("TEXT");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property019");

                b.HasIndex("Property064");

                b.HasIndex("Property007");

                b.ToTable("Table08");
            });

            // Maps to Table09 with required links to both a Customer (Property038) and an Entity06
            // (Property019), each cascading, so deleting either parent deletes the row.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity09", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Property038")
                    .HasColumnType("INTEGER");

                // Decimal stored as TEXT, the only decimal in this entity.
                b.Property<decimal>("Property066")
                    .HasColumnType("TEXT");

                b.Property<int>("Property067")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property019")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property068")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("Property038");

                b.HasIndex("Property019");

                b.ToTable("Table09");
            });

            // Maps to Table10 and stands alone in this model: no relationship and no index besides
            // its key.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity10", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Shares names with Entity06 columns, but both Property042 and Property043 are
                // stored as TEXT here; each entity's column types are declared separately.
                b.Property<decimal>("Property042")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property043")
                    .HasColumnType("TEXT");

                b.Property<bool>("Property069")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property070")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property071")
                    .HasColumnType("TEXT");

                b.Property<int>("Property072")
                    .HasColumnType("INTEGER");

                // Non-nullable DateTime here, whereas Customer and BestPriceQuote declare
                // Property036 as DateTime?.
                b.Property<DateTime>("Property036")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("Table10");
            });

            // Maps to Table11 and depends on BestPriceQuote through Property057 with cascade
            // delete; its two ColumnType1 decimals and its date are all non-nullable.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity11", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property073")
                    .HasColumnType("ColumnType1");

                b.Property<DateTime>("Property012")
                    .HasColumnType("TEXT");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property074")
                    .HasColumnType("ColumnType1");

                b.HasKey("Id");

                b.HasIndex("Property012");

                b.HasIndex("Property057");

                b.ToTable("Table11");
            });

            // Maps to BestPriceQuotes and is the principal for eight dependents through
            // Property057: Entity07, Entity11, Entity13, Entity14, Entity15, PurchaseOrder,
            // Entity19 and Entity21. Deleting it cascades to all except Entity07 and Entity19,
            // whose Restrict rule makes the delete fail while any of their rows still refer to it.
            modelBuilder.Entity("JalneVik.Core.Entities.BestPriceQuote", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Same required, database-defaulted shape as OrderReference in Entity07 and
                // PurchaseOrder.
                b.Property<string>("OrderReference")
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasDefaultValue("");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<string>("Property075")
                    .HasColumnType("TEXT");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property076")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property077")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property078")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property079")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property080")
                    .HasColumnType("INTEGER");

                // Property081 and Property060 use ColumnType3 and Property082 uses ColumnType4;
                // Property085, Property086 and Property087 are nullable decimals, the last one
                // stored as TEXT.
                b.Property<decimal>("Property081")
                    .HasColumnType("ColumnType3");

                b.Property<string>("Property031")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<decimal?>("Property082")
                    .HasColumnType("ColumnType4");

                b.Property<decimal>("Property083")
                    .HasColumnType("ColumnType1");

                b.Property<decimal>("Property060")
                    .HasColumnType("ColumnType3");

                b.Property<decimal>("Property084")
                    .HasColumnType("ColumnType1");

                b.Property<DateTime?>("Property036")
                    .HasColumnType("TEXT");

                b.Property<decimal?>("Property085")
                    .HasColumnType("ColumnType1");

                b.Property<decimal?>("Property086")
                    .HasColumnType("ColumnType1");

                b.Property<decimal?>("Property087")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // Two of the three indexes are on bool columns (Property030, Property077); the
                // third is on the required Property031 string.
                b.HasIndex("Property030");

                b.HasIndex("Property077");

                b.HasIndex("Property031");

                b.ToTable("BestPriceQuotes");
            });

            // Maps to Table13: a required, unique Property088 string, a required cascade link to
            // BestPriceQuote and an optional link to Entity14.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity13", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Property088")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<bool>("Property089")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property090")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property059")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // Uniqueness spans all of Table13, not each BestPriceQuote: two rows with
                // different Property057 values still cannot share a Property088 value.
                b.HasIndex("Property088")
                    .IsUnique();

                b.HasIndex("Property057");

                b.HasIndex("Property059");

                b.ToTable("Table13");
            });

            // Maps to Table14; it depends on BestPriceQuote with cascade and is itself the
            // optional target of Property059 in Entity07, Entity13 and PurchaseOrder.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity14", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Nullable and not indexed here, unlike the required, unique Property088 of
                // Entity13.
                b.Property<string>("Property088")
                    .HasColumnType("TEXT");

                // ColumnType4 here, while Entity07 and PurchaseOrder store their Property052 as
                // TEXT.
                b.Property<decimal>("Property052")
                    .HasColumnType("ColumnType4");

                b.Property<decimal>("Property091")
                    .HasColumnType("ColumnType1");

                b.Property<bool>("Property092")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property077")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property078")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property080")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property083")
                    .HasColumnType("TEXT");

                b.Property<decimal?>("Property084")
                    .HasColumnType("ColumnType1");

                b.Property<string>("Property061")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property093")
                    .HasColumnType("TEXT");

                b.Property<string>("Property094")
                    .HasColumnType("TEXT");

                b.Property<decimal?>("Property086")
                    .HasColumnType("ColumnType1");

                b.HasKey("Id");

                b.HasIndex("Property077");

                b.HasIndex("Property057");

                b.ToTable("Table14");
            });

            // Maps to Table15 with a required cascade link to BestPriceQuote and a two-column
            // index over Property098 then Property097.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity15", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Property095")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<int>("Property044")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property054")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property096")
                    .HasColumnType("ColumnType1");

                b.Property<DateTime?>("Property097")
                    .HasColumnType("TEXT");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property031")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property098")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("Property057");

                // The column order matters: the index serves lookups on Property098 alone or on
                // both columns, but a filter on Property097 alone cannot use it as a leading key.
                b.HasIndex("Property098", "Property097");

                b.ToTable("Table15");
            });

            // Maps to Table16; each row belongs to a Supplier (Property103, restrict) and an
            // Entity25 (Property007, cascade). Its own deletion cascades to Entity17 and
            // PurchaseOrder rows, while Entity03 rows that reference it block the delete.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity16", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property037")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property099")
                    .HasColumnType("TEXT");

                // Required, and unique through the index below, so each Entity16 has a distinct
                // Property100.
                b.Property<string>("Property100")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property101")
                    .HasColumnType("TEXT");

                b.Property<int>("Property041")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("Property102")
                    .HasColumnType("TEXT");

                // Not indexed here, while Entity06 indexes its Property049.
                b.Property<int>("Property049")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property103")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property051")
                    .HasColumnType("ColumnType1");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property099");

                b.HasIndex("Property100")
                    .IsUnique();

                b.HasIndex("Property103");

                b.HasIndex("Property007");

                b.ToTable("Table16");
            });

            // Maps to Table17, a child of Entity16 through the required Property021 with cascade
            // delete.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity17", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property037")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property015")
                    .HasColumnType("ColumnType1");

                // Required string; Property105 beside it is a bool stored as INTEGER.
                b.Property<string>("Property104")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("Property105")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property021")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property021");

                b.ToTable("Table17");
            });

            // Maps to PurchaseOrders, whose OrderReference Up makes NOT NULL with an empty
            // default; each row requires a BestPriceQuote (Property057) and an Entity16
            // (Property021), both cascading, and may point at an Entity14 through Property059.
            modelBuilder.Entity("JalneVik.Core.Entities.PurchaseOrder", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Matches the altered column: required with the database default '', so a null
                // left in code is filled with '' on insert as described for Entity07.
                b.Property<string>("OrderReference")
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT")
                    .HasDefaultValue("");

                b.Property<decimal>("Property052")
                    .HasColumnType("TEXT");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property059")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property021")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property060")
                    .HasColumnType("ColumnType3");

                b.Property<decimal>("Property106")
                    .HasColumnType("ColumnType3");

                b.Property<decimal>("Property051")
                    .HasColumnType("ColumnType1");

                b.Property<decimal>("Property107")
                    .HasColumnType("ColumnType1");

                // Optional here, while Entity07 and Entity14 mark their Property061 as required.
                b.Property<string>("Property061")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("Property057");

                b.HasIndex("Property059");

                b.HasIndex("Property021");

                b.ToTable("PurchaseOrders");
            });

            // Maps to Table19; its required link to BestPriceQuote uses Restrict, so a
            // BestPriceQuote cannot be deleted while Entity19 rows refer to it.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity19", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Property108")
                    .HasColumnType("TEXT");

                // Indexed int with no relationship in this model.
                b.Property<int>("Property109")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property075")
                    .HasColumnType("TEXT");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property110")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property031")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property111")
                    .HasColumnType("TEXT");

                b.Property<string>("Property112")
                    .HasColumnType("TEXT");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property084")
                    .HasColumnType("ColumnType1");

                b.Property<decimal>("Property086")
                    .HasColumnType("ColumnType1");

                b.HasKey("Id");

                b.HasIndex("Property109");

                b.HasIndex("Property057");

                b.ToTable("Table19");
            });

            // Maps to Table20, with three required strings and no relationships; Property114 is
            // unique.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity20", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Property113")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property114")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property115")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // A second row with the same Property114 is rejected even when its Property113 and
                // Property115 differ.
                b.HasIndex("Property114")
                    .IsUnique();

                b.ToTable("Table20");
            });

            // Maps to Table21; it requires a BestPriceQuote (cascade) and has the only optional
            // Entity25 link in this model, through the int? Property007.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity21", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property116")
                    .HasColumnType("ColumnType3");

                b.Property<decimal>("Property117")
                    .HasColumnType("ColumnType3");

                b.Property<DateTime>("Property017")
                    .HasColumnType("TEXT");

                // Nullable int with no index or relationship.
                b.Property<int?>("Property118")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property057")
                    .HasColumnType("INTEGER");

                // A plain nullable int here: unlike in Entity07, Entity13 and PurchaseOrder, no
                // relationship to Entity14 is declared on it.
                b.Property<int?>("Property059")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property060")
                    .HasColumnType("ColumnType3");

                b.Property<string>("Property022")
                    .HasColumnType("TEXT");

                b.Property<string>("Property119")
                    .HasColumnType("TEXT");

                b.Property<int>("Property024")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property017");

                b.HasIndex("Property057");

                b.HasIndex("Property024");

                b.HasIndex("Property007");

                b.ToTable("Table21");
            });

            // Maps to Suppliers and now carries the five columns from Up; Entity16 (restrict) and
            // Entity23 (cascade) depend on it through Property103.
            modelBuilder.Entity("JalneVik.Core.Entities.Supplier", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("IfuNumber")
                    .HasColumnType("TEXT");

                b.Property<string>("Property025")
                    .HasColumnType("TEXT");

                b.Property<string>("Property026")
                    .HasColumnType("TEXT");

                // Property120 to Property125 are optional strings with no length limit and no
                // index.
                b.Property<string>("Property120")
                    .HasColumnType("TEXT");

                b.Property<string>("Property121")
                    .HasColumnType("TEXT");

                b.Property<string>("Property122")
                    .HasColumnType("TEXT");

                b.Property<string>("Property123")
                    .HasColumnType("TEXT");

                b.Property<string>("Property124")
                    .HasColumnType("TEXT");

                b.Property<string>("Property125")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<string>("Property028")
                    .HasColumnType("TEXT");

                b.Property<int>("Property029")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property031")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property032")
                    .HasColumnType("TEXT");

                b.Property<string>("CommerceRegisterNumber")
                    .HasColumnType("TEXT");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<string>("Property033")
                    .HasColumnType("TEXT");

                b.Property<string>("Property034")
                    .HasColumnType("TEXT");

                b.Property<string>("NisNumber")
                    .HasColumnType("TEXT");

                b.Property<decimal>("Property035")
                    .HasColumnType("ColumnType1");

                b.HasKey("Id");

                b.HasIndex("Property031");

                b.ToTable("Suppliers");
            });

            // Maps to Table23; deleting its Supplier deletes it, its Entity25 link is restricted,
            // and Entity03 rows pointing at it through Property023 block its deletion.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity23", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property037")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("Property015")
                    .HasColumnType("ColumnType1");

                b.Property<bool>("Property039")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property040")
                    .HasColumnType("TEXT");

                b.Property<int>("Property041")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property103")
                    .HasColumnType("INTEGER");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property040");

                b.HasIndex("Property103");

                b.HasIndex("Property007");

                b.ToTable("Table23");
            });

            // Maps to Table24: one required string, one optional string, a date and a required,
            // restricted link to Entity25.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity24", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Property126")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property005")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("Property127")
                    .HasColumnType("TEXT");

                b.Property<int>("Property007")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("Property007");

                b.ToTable("Table24");
            });

            // Maps to Table25 and is the principal for Property007 in eight entities, of which
            // only Table02, Table06 and Table21 appear as collections on it.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity25", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Property027")
                    .HasColumnType("TEXT");

                b.Property<string>("Property128")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("Property030")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Property129")
                    .HasColumnType("INTEGER");

                b.Property<string>("Property130")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("Property131")
                    .HasColumnType("TEXT");

                b.Property<string>("Property132")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property133")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("Property033")
                    .HasColumnType("TEXT");

                b.Property<string>("Property134")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // The required Property134 must be distinct in every Table25 row.
                b.HasIndex("Property134")
                    .IsUnique();

                b.ToTable("Table25");
            });

            // Second pass: relationships, declared from the dependent side. HasOne names the
            // principal and the reference navigation, WithMany names the principal's collection or
            // none, and HasForeignKey names a column already declared in the first pass.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity02", b =>
            {
                // Required and Restrict: an Entity25 that still has Entity02 rows cannot be
                // deleted until those rows are removed or pointed elsewhere.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany("Table02")
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity03", b =>
            {
                // Deleting an Entity02 deletes its Entity03 rows, which appear on Entity02 as the
                // Navigation03 collection.
                b.HasOne("JalneVik.Core.Entities.Entity02", "Navigation02")
                    .WithMany("Navigation03")
                    .HasForeignKey("Property016")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Optional links with no OnDelete keep EF Core's default for optional
                // relationships (ClientSetNull): the database itself does not clear the column,
                // and EF Core nulls the foreign key only on dependents it is tracking when the
                // principal is deleted.
                b.HasOne("JalneVik.Core.Entities.Entity05", "Navigation04")
                    .WithMany()
                    .HasForeignKey("Property018");

                b.HasOne("JalneVik.Core.Entities.Entity06", "Navigation05")
                    .WithMany()
                    .HasForeignKey("Property019");

                // Optional yet Restrict: while any Entity03 points at an Entity16 through
                // Property021, that Entity16 cannot be deleted, even though the link could be set
                // to null first.
                b.HasOne("JalneVik.Core.Entities.Entity16", "Navigation06")
                    .WithMany()
                    .HasForeignKey("Property021")
                    .OnDelete(DeleteBehavior.Restrict);

                // Same Restrict rule toward Entity23 through Property023.
                b.HasOne("JalneVik.Core.Entities.Entity23", "Navigation07")
                    .WithMany()
                    .HasForeignKey("Property023")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Navigation02");

                b.Navigation("Navigation04");

                b.Navigation("Navigation05");

                b.Navigation("Navigation06");

                b.Navigation("Navigation07");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity05", b =>
            {
                // Deleting a Customer deletes its Entity05 rows, which it exposes as Table05.
                b.HasOne("JalneVik.Core.Entities.Customer", "Navigation08")
                    .WithMany("Table05")
                    .HasForeignKey("Property038")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Optional Entity06 link with the default delete rule, as in Entity03.
                b.HasOne("JalneVik.Core.Entities.Entity06", "Navigation05")
                    .WithMany()
                    .HasForeignKey("Property019");

                // Restrict with no collection on Entity25, so this link is visible only from the
                // Entity05 side.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany()
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation08");

                b.Navigation("Navigation05");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity06", b =>
            {
                // SetNull: deleting a Customer keeps its Entity06 rows and clears their
                // Property038. Example: an Entity06 with Property038 = 7 stays in Table06 after
                // Customer 7 is deleted, with Property038 now NULL.
                b.HasOne("JalneVik.Core.Entities.Customer", "Navigation08")
                    .WithMany("Table06")
                    .HasForeignKey("Property038")
                    .OnDelete(DeleteBehavior.SetNull);

                // Restrict, with the rows listed on Entity25 as Table06.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany("Table06")
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation08");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity07", b =>
            {
                // Deleting an Entity06 deletes its Entity07 rows, and their Entity08 rows follow
                // through the Property064 cascade below.
                b.HasOne("JalneVik.Core.Entities.Entity06", "Navigation05")
                    .WithMany("Navigation09")
                    .HasForeignKey("Property019")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Restrict toward BestPriceQuote, listed there as Table07: a BestPriceQuote with
                // any Entity07 row cannot be deleted, which also stops the cascades that delete
                // would start toward Entity11, Entity13 and the others.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Table07")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // Optional Entity14 link with the default delete rule.
                b.HasOne("JalneVik.Core.Entities.Entity14", "Navigation11")
                    .WithMany()
                    .HasForeignKey("Property059");

                b.Navigation("Navigation05");

                b.Navigation("Navigation10");

                b.Navigation("Navigation11");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity08", b =>
            {
                // An Entity08 can be reached for cascade both directly from its Entity06 and
                // through its Entity07; deleting the Entity06 removes it by either path.
                b.HasOne("JalneVik.Core.Entities.Entity06", "Navigation05")
                    .WithMany("Navigation12")
                    .HasForeignKey("Property019")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Deleting an Entity07 deletes the Entity08 rows referring to it; Entity07 exposes
                // no collection for them.
                b.HasOne("JalneVik.Core.Entities.Entity07", "Navigation13")
                    .WithMany()
                    .HasForeignKey("Property064")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // One of only two cascading Entity25 links (the other is Entity16). Example: an
                // Entity25 with Entity08 rows and no Entity02, Entity05, Entity06, Entity23 or
                // Entity24 rows can be deleted and takes its Entity08 rows with it; a single
                // remaining Entity06 row makes the delete fail.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany()
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation05");

                b.Navigation("Navigation13");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity09", b =>
            {
                // Cascade from Customer, with WithMany() giving Customer no collection for these
                // rows.
                b.HasOne("JalneVik.Core.Entities.Customer", "Navigation08")
                    .WithMany()
                    .HasForeignKey("Property038")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Also cascades from Entity06, so an Entity09 goes when either of its parents is
                // deleted.
                b.HasOne("JalneVik.Core.Entities.Entity06", "Navigation05")
                    .WithMany()
                    .HasForeignKey("Property019")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation08");

                b.Navigation("Navigation05");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity11", b =>
            {
                // Cascade from BestPriceQuote, which lists these rows as Navigation14.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Navigation14")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation10");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity13", b =>
            {
                // Cascade from BestPriceQuote, listed there as Navigation15.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Navigation15")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Optional Entity14 link with the default delete rule; the referenced Entity14 may
                // itself be deleted by a BestPriceQuote cascade.
                b.HasOne("JalneVik.Core.Entities.Entity14", "Navigation11")
                    .WithMany()
                    .HasForeignKey("Property059");

                b.Navigation("Navigation10");

                b.Navigation("Navigation11");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity14", b =>
            {
                // Cascade from BestPriceQuote, listed there as Navigation16.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Navigation16")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation10");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity15", b =>
            {
                // Cascade from BestPriceQuote, listed there as Table15.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Table15")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation10");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity16", b =>
            {
                // A Supplier cannot be deleted while it has Entity16 rows, even though its
                // Entity23 rows would be removed by cascade.
                b.HasOne("JalneVik.Core.Entities.Supplier", "Navigation17")
                    .WithMany("Table16")
                    .HasForeignKey("Property103")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // Cascade from Entity25, which exposes no collection for these rows.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany()
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation17");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity17", b =>
            {
                // Cascade from Entity16, which lists these rows as Navigation18.
                b.HasOne("JalneVik.Core.Entities.Entity16", "Navigation06")
                    .WithMany("Navigation18")
                    .HasForeignKey("Property021")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation06");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.PurchaseOrder", b =>
            {
                // Cascade from BestPriceQuote with no collection on it for PurchaseOrder rows.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany()
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Optional Entity14 link with the default delete rule.
                b.HasOne("JalneVik.Core.Entities.Entity14", "Navigation11")
                    .WithMany()
                    .HasForeignKey("Property059");

                // Cascade from Entity16 under the collection name Navigation09, the same name
                // Entity06 uses for Entity07; collection names belong to each principal entity, so
                // the two do not clash.
                b.HasOne("JalneVik.Core.Entities.Entity16", "Navigation06")
                    .WithMany("Navigation09")
                    .HasForeignKey("Property021")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Navigation10");

                b.Navigation("Navigation11");

                b.Navigation("Navigation06");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity19", b =>
            {
                // Restrict from BestPriceQuote, with no collection on it for these rows.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany()
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation10");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity21", b =>
            {
                // Cascade from BestPriceQuote, listed there as Table21.
                b.HasOne("JalneVik.Core.Entities.BestPriceQuote", "Navigation10")
                    .WithMany("Table21")
                    .HasForeignKey("Property057")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // No IsRequired and no OnDelete: an optional link with the default delete rule, so
                // an Entity21 row may exist with no Entity25 at all.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany("Table21")
                    .HasForeignKey("Property007");

                b.Navigation("Navigation10");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity23", b =>
            {
                // Deleting a Supplier deletes its Entity23 rows, listed on Supplier as Table23.
                b.HasOne("JalneVik.Core.Entities.Supplier", "Navigation17")
                    .WithMany("Table23")
                    .HasForeignKey("Property103")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Restrict toward Entity25, with no collection on it.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany()
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation17");

                b.Navigation("Navigation01");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Entity24", b =>
            {
                // Restrict toward Entity25, with no collection on it.
                b.HasOne("JalneVik.Core.Entities.Entity25", "Navigation01")
                    .WithMany()
                    .HasForeignKey("Property007")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Navigation01");
            });

            // Third pass: collection navigations on principal entities; each name here matches a
            // collection given to a WithMany call above.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity02", b =>
            {
                b.Navigation("Navigation03");
            });

            // Customer lists Table05 and Table06 but not its Entity09 rows, whose relationship
            // used WithMany() with no collection.
            modelBuilder.Entity("JalneVik.Core.Entities.Customer", b =>
            {
                b.Navigation("Table05");

                b.Navigation("Table06");
            });

            // Navigation09 holds the Entity07 rows and Navigation12 the Entity08 rows; the
            // Entity03, Entity05 and Entity09 links have no collection here.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity06", b =>
            {
                b.Navigation("Navigation09");

                b.Navigation("Navigation12");
            });

            // Six collections; the PurchaseOrder and Entity19 links to BestPriceQuote have none.
            modelBuilder.Entity("JalneVik.Core.Entities.BestPriceQuote", b =>
            {
                b.Navigation("Navigation15");

                b.Navigation("Table07");

                b.Navigation("Navigation14");

                b.Navigation("Table15");

                b.Navigation("Table21");

                b.Navigation("Navigation16");
            });

            // Navigation18 holds Entity17 rows and Navigation09 holds PurchaseOrder rows;
            // Entity03's link to Entity16 has no collection.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity16", b =>
            {
                b.Navigation("Navigation18");

                b.Navigation("Navigation09");
            });

            // Table16 holds Entity16 rows and Table23 holds Entity23 rows.
            modelBuilder.Entity("JalneVik.Core.Entities.Supplier", b =>
            {
                b.Navigation("Table16");

                b.Navigation("Table23");
            });

            // Only three of Entity25's eight dependent links have a collection here: Entity02,
            // Entity06 and Entity21.
            modelBuilder.Entity("JalneVik.Core.Entities.Entity25", b =>
            {
                b.Navigation("Table02");

                b.Navigation("Table06");

                b.Navigation("Table21");
            });
#pragma warning restore 612, 618
        }
    }
}
