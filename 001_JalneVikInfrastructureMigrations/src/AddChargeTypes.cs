/*
 * Applies an Entity Framework Core schema change and records the model it produces. Up adds a
 * non-null decimal column and a nullable int column to one existing table, then creates a new
 * nine-column table; Down removes all three in reverse order. Every table, column, store-type, key
 * and annotation name is passed in from a call on lc.ol rather than written inline, so the emitted
 * SQL depends on what those calls return when the migration runs. BuildTargetModel describes the
 * whole model as it stands after this migration: first each entity's properties, keys, indexes and
 * table, then the relationships, then the collection navigations on the principal side. Its
 * entries for the altered table and the created table must agree with what Up does. The DbContext
 * and Migration attributes bind the class to JalneVikDbContext and give the id under which EF Core
 * orders and records the migration.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261006151319_AddChargeTypes")]
    public class AddChargeTypes : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Adds a required decimal column, whose name comes from lc.ol.FK(), to the table named
            // by lc.ol.cP(). Because nullable is false, rows already in that table need a value
            // the moment the column appears, and defaultValue 0m supplies it. For example, a table
            // holding 3 rows before the migration still holds 3 rows afterwards, each with 0 in
            // the new column. The snapshot further down records no default for this property, so
            // the 0m only affects rows that exist when the migration runs.
            migrationBuilder.AddColumn<decimal>(
                name: lc.ol.FK(),
                table: lc.ol.cP(),
                type: lc.ol.dP(),
                nullable: false,
                defaultValue: 0m);

            // Adds a nullable int column, whose name comes from lc.ol.Fk(), to the same table. No
            // default is given, so every existing row gets null. No index or foreign key is
            // created for it here, and the model further down has none either. Its store type
            // comes from lc.ol.dK(), the same call used for the other int columns in this
            // document.
            migrationBuilder.AddColumn<int>(
                name: lc.ol.Fk(),
                table: lc.ol.cP(),
                type: lc.ol.dK(),
                nullable: true);

            // Creates the table whose name comes from lc.ol.FL(); BuildTargetModel later maps an
            // entity to that same name with ToTable. All nine columns are declared nullable:
            // false, so the database rejects any insert that leaves one of them without a value.
            // Store types come from two calls only: lc.ol.dK() for the int and bool columns, and
            // lc.ol.dP() for the string, decimal and DateTime ones. Name is the only column with a
            // length limit (100). The call creates no index and no foreign key, FkCompanyId and
            // CreateUserId included.
            migrationBuilder.CreateTable(
                name: lc.ol.FL(),
                columns: table => new
                {
                    Id = table.Column<int>(type: lc.ol.dK(), nullable: false)
                        .Annotation(lc.ol.Hx(), true),
                    Name = table.Column<string>(type: lc.ol.dP(), maxLength: 100, nullable: false),
                    Cd = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    Amount = table.Column<decimal>(type: lc.ol.dP(), nullable: false),
                    FkCompanyId = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    IsActive = table.Column<bool>(type: lc.ol.dK(), nullable: false),
                    CreateUserId = table.Column<int>(type: lc.ol.dK(), nullable: false),
                    IsDeleted = table.Column<bool>(type: lc.ol.dK(), nullable: false),
                    CreateTime = table.Column<DateTime>(type: lc.ol.dP(), nullable: false)
                },
                constraints: table =>
                {
                    // Makes Id alone the primary key, under the constraint name from lc.ol.iW().
                    // Because the lambda selects a single column, two rows with the same Id are
                    // rejected. The model entry for this table likewise declares a single-property
                    // key.
                    table.PrimaryKey(lc.ol.iW(), x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up in the opposite order, so it drops the new table first. Dropping it
            // deletes every row stored in it. Running Up again recreates the table empty.
            migrationBuilder.DropTable(
                name: lc.ol.FL());

            // Drops the decimal column that Up added, together with its stored values. If Up is
            // applied again later, it refills every existing row with 0, not with the values that
            // were there before.
            migrationBuilder.DropColumn(
                name: lc.ol.FK(),
                table: lc.ol.cP());

            // Drops the nullable int column; after a later Up, every row holds null in it again.
            // The three Down steps do not depend on each other, because Up created no key or index
            // that links the new table to either added column.
            migrationBuilder.DropColumn(
                name: lc.ol.Fk(),
                table: lc.ol.cP());
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation(lc.ol.dA(), lc.ol.da());

            // Each Entity block in this first part follows one pattern. It starts with an int key
            // from lc.ol.dM(), marked ValueGeneratedOnAdd, so the key is generated when a row is
            // added. Then come the scalar properties with their store types, then HasKey, any
            // indexes, and ToTable. A string marked IsRequired maps to a non-null column, and a
            // value type is non-null unless it is declared with '?'. In this block, the int?
            // properties from lc.ol.eP() and lc.ol.cu() are the keys that the relationship section
            // binds with SetNull, and SetNull needs them to be nullable.
            modelBuilder.Entity(lc.ol.eS(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int?>(lc.ol.eP())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.eQ())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    // Declares lc.ol.dM() as the single key property. Every entity in this method
                    // uses that same call in HasKey.
                    b.HasKey(lc.ol.dM());

                    // Five single-column indexes, including both nullable foreign-key properties.
                    // None is marked unique, so rows may repeat values in any of them.
                    b.HasIndex(lc.ol.eP());

                    b.HasIndex(lc.ol.eQ());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.eF());

                    b.HasIndex(lc.ol.cu());

                    // The table name comes from a different call than the entity name. Up and Down
                    // address tables by the table name, as they do with lc.ol.cP() and lc.ol.FL(),
                    // never by the entity name.
                    b.ToTable(lc.ol.eO());
                });

            // The entity from lc.ol.EJ() records string length limits of 50 and 100 in its column
            // definitions. Two of its strings, from lc.ol.EH() and lc.ol.Ec(), are both required
            // and limited to 100 characters. It takes part in no relationship below, so its int
            // and int? properties are plain columns as far as this model is concerned.
            modelBuilder.Entity(lc.ol.EJ(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.EF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.ie())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EG())
                        .HasMaxLength(50)
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.iF())
                        .HasMaxLength(50)
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.@if())
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.iG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.ig())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.EI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.Ec())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());

                    // Single-property key, plus five non-unique indexes that cover the int, the
                    // int?, two of the limited strings and the DateTime.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.EF());

                    b.HasIndex(lc.ol.EG());

                    b.HasIndex(lc.ol.EH());

                    b.HasIndex(lc.ol.EI());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.EE());
                });

            // The entity from lc.ol.dB() mixes nullable and non-nullable decimals and dates; only
            // the ones declared with '?' may hold null. Its int from lc.ol.cu() is the required
            // foreign key that the relationship section binds with Restrict. The name of its
            // table, lc.ol.co(), is also the name of the collection on the principal side of that
            // relationship.
            modelBuilder.Entity(lc.ol.dB(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal?>(lc.ol.ht())
                        .HasColumnType(lc.ol.dS());

                    b.Property<DateTime?>(lc.ol.hU())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.hu())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.ct())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.hV())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal?>(lc.ol.hv())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    // Indexes on the DateTime from lc.ol.ct() and on the foreign key lc.ol.cu();
                    // neither is unique.
                    b.HasIndex(lc.ol.ct());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.co());
                });

            // The entity from lc.ol.@do() has six int? properties. Five of them (from lc.ol.dn(),
            // Ez(), cy(), Dp() and dz()) are foreign keys in the relationship section, and because
            // they are nullable a row can exist without any of those references. The @ prefix is
            // C# syntax for using a keyword as an identifier.
            modelBuilder.Entity(lc.ol.@do(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int?>(lc.ol.dn())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.Ez())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.cy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.eA())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.Dp())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IC())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.dz())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.DX())
                        .HasColumnType(lc.ol.dK());

                    // Here lc.ol.cu() is a string, while every other entity in this method types
                    // the property of that name as int or int?. Property names are scoped to their
                    // entity, and on this entity this property belongs to no relationship.
                    b.Property<string>(lc.ol.cu())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Ec())
                        .HasColumnType(lc.ol.dP());

                    // Six non-unique indexes, one on each foreign-key property and one on the
                    // DateTime from lc.ol.DG().
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.dn());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.Ez());

                    b.HasIndex(lc.ol.cy());

                    b.HasIndex(lc.ol.Dp());

                    b.HasIndex(lc.ol.dz());

                    b.ToTable(lc.ol.dm());
                });

            // The entity from lc.ol.ex() refers to itself: its int? from lc.ol.ew() is bound later
            // to another row of the same entity. Because that property is nullable, a row with no
            // such reference holds null there.
            modelBuilder.Entity(lc.ol.ex(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eY())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.ew())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime?>(lc.ol.hw())
                        .HasColumnType(lc.ol.dP());

                    // Indexes on the flag, the required string and the self-referencing key. None
                    // is unique, so many rows may share the same lc.ol.ew() value.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eF());

                    b.HasIndex(lc.ol.cv());

                    b.HasIndex(lc.ol.ew());

                    b.ToTable(lc.ol.eU());
                });

            // The entity from lc.ol.Fl() is the model side of the table Up creates, because
            // ToTable uses lc.ol.FL(), the same name as CreateTable. Both describe nine columns of
            // the same kinds: one DateTime, four int, two bool, one required string limited to 100
            // characters, and one decimal. Its decimal uses lc.ol.dP() as its store type, as the
            // Amount column in CreateTable does, rather than the lc.ol.dS() seen on many other
            // decimals here. A mismatch between the two would leave the recorded model describing
            // a different table from the one Up builds.
            modelBuilder.Entity(lc.ol.Fl(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.DU())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.iw())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.gt())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Il())
                        .HasColumnType(lc.ol.dP());

                    // As in CreateTable, there is a single-property key and no index. The entity
                    // also has no entry in the relationship section, which matches the absence of
                    // foreign keys on the created table.
                    b.HasKey(lc.ol.dM());

                    b.ToTable(lc.ol.FL());
                });

            // Only lc.ol.cv() is required on the entity from lc.ol.db(); its other strings are
            // optional. Four entities hold foreign keys to it. Three of them get a collection on
            // this side, declared at the end of the method (lc.ol.ez(), cR(), cP()); the fourth,
            // from lc.ol.dx(), does not.
            modelBuilder.Entity(lc.ol.db(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.eg())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.hW())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eH())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EO())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Eo())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eh())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.cw())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.En())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.ei())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.dr())
                        .HasColumnType(lc.ol.dS());

                    b.Property<DateTime?>(lc.ol.hw())
                        .HasColumnType(lc.ol.dP());

                    // Indexes on two of the strings, neither unique. The decimal from lc.ol.dr()
                    // is non-null, so each row stores a number.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cv());

                    b.HasIndex(lc.ol.cw());

                    b.ToTable(lc.ol.cK());
                });

            // The entity from lc.ol.Fd() has two foreign keys, from lc.ol.cx() and lc.ol.cu().
            // Both are non-nullable ints, so each row must point at an existing row in each
            // principal. Its table name, lc.ol.ez(), also serves as the name of the collection on
            // the db side.
            modelBuilder.Entity(lc.ol.Fd(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cx())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IC())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    // The non-unique indexes cover both foreign keys and the DateTime.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cx());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.ez());
                });

            // The entity from lc.ol.dC() pairs two required int foreign keys (lc.ol.cx() and
            // lc.ol.cu()) with one optional int? key (lc.ol.cy()). The relationship section
            // records no delete rule for the optional one, so EF Core's convention for optional
            // relationships governs it.
            modelBuilder.Entity(lc.ol.dC(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cx())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.cy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.cz())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.EK())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cx());

                    b.HasIndex(lc.ol.cy());

                    b.HasIndex(lc.ol.cz());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cR());
                });

            // The entity from lc.ol.es() holds a key, a date, a flag and a required string; the
            // flag and the string are indexed. It is only a principal. The entity from lc.ol.eS()
            // references it through a nullable key, which is set to null when the referenced row
            // is deleted.
            modelBuilder.Entity(lc.ol.es(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eF());

                    b.HasIndex(lc.ol.cv());

                    b.ToTable(lc.ol.en());
                });

            // The entity from lc.ol.dc() maps to lc.ol.cP(), the table that Up alters, so its
            // property list includes the two added columns. Five entities hold foreign keys to it:
            // the ones from lc.ol.@do(), dC(), dD(), dd() and dx(). It in turn references the
            // entities from lc.ol.db() and lc.ol.dj().
            modelBuilder.Entity(lc.ol.dc(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    // lc.ol.cx() is nullable here. The SetNull rule in the relationship section
                    // depends on that: deleting the referenced db row clears this value rather
                    // than deleting this row or blocking the delete.
                    b.Property<int?>(lc.ol.cx())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime?>(lc.ol.ej())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eK())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.hx())
                        .HasColumnType(lc.ol.dS());

                    b.Property<decimal>(lc.ol.hY())
                        .HasColumnType(lc.ol.hg());

                    b.Property<int>(lc.ol.dp())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.FH())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Fh())
                        .HasColumnType(lc.ol.dP());

                    // This is the model entry for the decimal column that Up adds. It is non-null
                    // with store type lc.ol.dP(), as in the AddColumn call. The 0m default used
                    // there is not recorded in the model, so it only affects rows that exist when
                    // the migration runs.
                    b.Property<decimal>(lc.ol.FK())
                        .HasColumnType(lc.ol.dP());

                    // This is the model entry for the nullable int column that Up adds. Like the
                    // bare AddColumn call, it has no index and no relationship.
                    b.Property<int?>(lc.ol.Fk())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.DH())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.hy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.dy())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.Dr())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.EK())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.hZ())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.DI())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hz())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.Fi())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.IA())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    // Single-property key, followed by five indexes, of which only the one on
                    // lc.ol.DH() is unique.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cx());

                    b.HasIndex(lc.ol.DG());

                    // The unique index on the required string lc.ol.DH() makes the database reject
                    // a second row with the same value. Code that creates these rows must produce
                    // distinct values or handle the failed insert.
                    b.HasIndex(lc.ol.DH())
                        .IsUnique();

                    b.HasIndex(lc.ol.DI());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cP());
                });

            // The entity from lc.ol.dD() has three foreign keys. Its required key to dc cascades,
            // its required key to dE uses Restrict, and its int? key to dF is optional. So
            // deleting a dc row removes its dD rows, while deleting a dE row fails as long as dD
            // rows still reference it.
            modelBuilder.Entity(lc.ol.dD(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    // A required string with a database default from lc.ol.eJ(), marked
                    // ValueGeneratedOnAdd. On insert, if the property still holds its CLR default
                    // (null), EF Core leaves it out of the INSERT, lets the database default fill
                    // it, and reads the stored value back. An explicit value is written as given.
                    // The same setup appears on the entities from lc.ol.dE() and lc.ol.dg().
                    b.Property<string>(lc.ol.ee())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dP())
                        .HasDefaultValue(lc.ol.eJ());

                    b.Property<decimal>(lc.ol.ES())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.dZ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.dQ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.cy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.dR())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Ia())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IB())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.Dc())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<decimal>(lc.ol.IA())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.Es())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.gO())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.dk())
                        .HasColumnType(lc.ol.dK());

                    // The key plus three non-unique indexes, one on each foreign key, so lookups
                    // of a principal's dependents can use an index.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cy());

                    b.HasIndex(lc.ol.Db());

                    b.HasIndex(lc.ol.Dc());

                    b.ToTable(lc.ol.cr());
                });

            // The entity from lc.ol.dd() has three required foreign keys, all set to Cascade: to
            // dc through lc.ol.cy(), to dD through lc.ol.DE(), and to dj through lc.ol.cu(). dD
            // rows also cascade from dc, so deleting one dc row removes its dd rows both directly
            // and through the dD rows it deletes.
            modelBuilder.Entity(lc.ol.dd(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.DE())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<string>(lc.ol.IC())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Ic())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cy());

                    b.HasIndex(lc.ol.DE());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cs());
                });

            // The entity from lc.ol.dx() is tied to both db and dc by required cascading
            // relationships, so removing either principal removes its dx rows. Neither principal
            // declares a collection for it.
            modelBuilder.Entity(lc.ol.dx(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.cx())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.iA())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.ia())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.cy())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.iB())
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cx());

                    b.HasIndex(lc.ol.cy());

                    b.ToTable(lc.ol.dv());
                });

            // The entity from lc.ol.dY() has no indexes and no relationships. Its DateTime from
            // lc.ol.hw() is non-null here, whereas the property of that name is DateTime? in the
            // entities from lc.ol.ex(), db() and dE().
            modelBuilder.Entity(lc.ol.dY(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hx())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.hY())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.ib())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.iC())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.ic())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.iD())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.hw())
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.ToTable(lc.ol.dW());
                });

            // The entity from lc.ol.Ex() depends on dE through the required key lc.ol.Db(), with
            // Cascade. dE reaches it through the collection lc.ol.il().
            modelBuilder.Entity(lc.ol.Ex(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.ik())
                        .HasColumnType(lc.ol.dS());

                    b.Property<DateTime>(lc.ol.ct())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.iL())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.ct());

                    b.HasIndex(lc.ol.Db());

                    b.ToTable(lc.ol.EW());
                });

            // The entity from lc.ol.eL() stands alone. It has four required strings, five decimals
            // that all use the store type lc.ol.dP(), no index other than the key, and no
            // relationships.
            modelBuilder.Entity(lc.ol.eL(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.iN())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.ie())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.@in())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.iO())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.IB())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.io())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.hz())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.EI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.gO())
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.ToTable(lc.ol.ek());
                });

            // The entity from lc.ol.dE() is referenced by eight dependent entities. Six of those
            // relationships cascade, so deleting one dE row can remove rows from several tables.
            // The ones from dD and dH use Restrict, and they block the delete while they still
            // reference the row. dE itself references ex through its int? key lc.ol.eP().
            modelBuilder.Entity(lc.ol.dE(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.ee())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dP())
                        .HasDefaultValue(lc.ol.eJ());

                    b.Property<int?>(lc.ol.eP())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eY())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ev())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.ed())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.ID())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.FG())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.eE())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Id())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    // This entity's decimals use four different store types (lc.ol.HZ(), Hz(),
                    // dS() and dP()). The model records each one per property, and the database
                    // column carries that type.
                    b.Property<decimal?>(lc.ol.IE())
                        .HasColumnType(lc.ol.Hz());

                    b.Property<decimal>(lc.ol.ET())
                        .HasColumnType(lc.ol.dS());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<string>(lc.ol.em())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.EZ())
                        .HasColumnType(lc.ol.dS());

                    b.Property<bool>(lc.ol.Fg())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime?>(lc.ol.Fj())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime?>(lc.ol.hw())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal?>(lc.ol.Ie())
                        .HasColumnType(lc.ol.dS());

                    b.Property<decimal?>(lc.ol.Ey())
                        .HasColumnType(lc.ol.dS());

                    b.Property<decimal?>(lc.ol.EY())
                        .HasColumnType(lc.ol.dP());

                    // Five non-unique indexes, covering the foreign key lc.ol.eP(), two flags and
                    // two strings.
                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eP());

                    b.HasIndex(lc.ol.DL());

                    b.HasIndex(lc.ol.eF());

                    b.HasIndex(lc.ol.cv());

                    b.HasIndex(lc.ol.em());

                    b.ToTable(lc.ol.ck());
                });

            // The entity from lc.ol.de() has a unique index on the required string lc.ol.Dj(), so
            // no two rows may share that value. Its key to dE is required and cascades. Its key to
            // dF is an optional int? with no delete rule recorded.
            modelBuilder.Entity(lc.ol.de(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.Dj())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.IF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.If())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.Dc())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.Dj())
                        .IsUnique();

                    b.HasIndex(lc.ol.Db());

                    b.HasIndex(lc.ol.Dc());

                    b.ToTable(lc.ol.cN());
                });

            // The entity from lc.ol.dF() also has a string from lc.ol.Dj(), but here it is
            // optional and not indexed, so the uniqueness rule on de does not constrain it. dF
            // depends on dE by cascade, and dD, de and dg reference it optionally.
            modelBuilder.Entity(lc.ol.dF(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.Dj())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.ES())
                        .HasColumnType(lc.ol.Hz());

                    b.Property<decimal>(lc.ol.ec())
                        .HasColumnType(lc.ol.dS());

                    b.Property<bool>(lc.ol.IG())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.ed())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.eE())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.ET())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal?>(lc.ol.EZ())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.Es())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Ig())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.IH())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal?>(lc.ol.Ey())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eF());

                    b.HasIndex(lc.ol.Db());

                    b.ToTable(lc.ol.cn());
                });

            // The entity from lc.ol.df() depends on dE through a required, cascading key. dE
            // exposes it through lc.ol.cO(), which is also its table name.
            modelBuilder.Entity(lc.ol.df(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.dq())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.dp())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.dQ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.Ih())
                        .HasColumnType(lc.ol.dS());

                    b.Property<DateTime?>(lc.ol.DO())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ff())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Dn())
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.Db());

                    // A composite index over lc.ol.Dn() and lc.ol.DO(), in that order. It serves
                    // filters on the first property alone or on both, but not on the second alone.
                    // It is not unique, so rows may repeat a pair; the second part is a DateTime?
                    // and may be null.
                    b.HasIndex(lc.ol.Dn(), lc.ol.DO());

                    b.ToTable(lc.ol.cO());
                });

            // The entity from lc.ol.dG() has a unique index on the required string lc.ol.Dr(). In
            // the entity from lc.ol.dc(), the property of the same name is an unindexed int?. Its
            // reference to di uses Restrict, and its reference to dj cascades.
            modelBuilder.Entity(lc.ol.dG(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Dq())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Dr())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.ds())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.EK())
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime?>(lc.ol.II())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.DI())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Ds())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.IA())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.Dq());

                    // The database enforces uniqueness here: inserting or updating a row to a
                    // lc.ol.Dr() value already held by another row fails.
                    b.HasIndex(lc.ol.Dr())
                        .IsUnique();

                    b.HasIndex(lc.ol.Ds());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cp());
                });

            // The entity from lc.ol.EQ() depends on dG through the required key lc.ol.Dp(), with
            // Cascade. dG lists it under lc.ol.iJ().
            modelBuilder.Entity(lc.ol.EQ(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.iI())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.ii())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Dp())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.Dp());

                    b.ToTable(lc.ol.EP());
                });

            // The entity from lc.ol.dg() cascades from both dE and dG and references dF
            // optionally. Its collection on dG, lc.ol.IQ(), has the same name as dD's collection
            // on dc. That is allowed because each name belongs to a different principal entity.
            modelBuilder.Entity(lc.ol.dg(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.ee())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dP())
                        .HasDefaultValue(lc.ol.eJ());

                    b.Property<decimal>(lc.ol.ES())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.Dc())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Dp())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<decimal>(lc.ol.Ii())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<decimal>(lc.ol.IA())
                        .HasColumnType(lc.ol.dS());

                    b.Property<decimal>(lc.ol.gF())
                        .HasColumnType(lc.ol.dS());

                    b.Property<string>(lc.ol.Es())
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.Db());

                    b.HasIndex(lc.ol.Dc());

                    b.HasIndex(lc.ol.Dp());

                    b.ToTable(lc.ol.cS());
                });

            // Both foreign keys on the entity from lc.ol.dH(), lc.ol.eP() and lc.ol.Db(), are int?
            // and use Restrict without IsRequired. A row may leave either reference empty, but a
            // referenced ex or dE row cannot be deleted while this row points to it.
            modelBuilder.Entity(lc.ol.dH(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.eP())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.DU())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.eY())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.Ij())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.IK())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Ik())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.EZ())
                        .HasColumnType(lc.ol.dS());

                    b.Property<int?>(lc.ol.Fe())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Ey())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eP());

                    b.HasIndex(lc.ol.DU());

                    b.HasIndex(lc.ol.Db());

                    b.ToTable(lc.ol.cL());
                });

            // The entity from lc.ol.dh() holds three required strings and no relationships. The
            // unique index on lc.ol.DV() stops two rows from sharing that value.
            modelBuilder.Entity(lc.ol.dh(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IL())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.DV())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Il())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DV())
                        .IsUnique();

                    b.ToTable(lc.ol.cl());
                });

            // The entity from lc.ol.dI() has a required, cascading key to dE and an optional int?
            // key lc.ol.cu() to dj with no delete rule. Both principals list it under lc.ol.cQ(),
            // which is also its table name.
            modelBuilder.Entity(lc.ol.dI(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.IM())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<decimal>(lc.ol.Im())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int?>(lc.ol.eD())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.Dc())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());

                    b.Property<string>(lc.ol.IC())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.em())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.DX())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int?>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.Db());

                    b.HasIndex(lc.ol.DX());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cQ());
                });

            // The entity from lc.ol.di() is mostly optional strings; only lc.ol.cv() is required,
            // and it is indexed. It is principal to dG with Restrict and to FE and dV with
            // Cascade. Deleting a di row removes its FE and dV rows, but the delete fails while
            // any dG row still references it.
            modelBuilder.Entity(lc.ol.di(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.eg())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.hW())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eH())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Ek())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EL())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.El())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EM())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.Em())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EN())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.EO())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Eo())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eh())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eI())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.cw())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.En())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.ei())
                        .HasColumnType(lc.ol.dP());

                    b.Property<decimal>(lc.ol.dr())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cv());

                    b.ToTable(lc.ol.cM());
                });

            // The entity from lc.ol.FE() has the same property shape as the one from lc.ol.Fd(),
            // except that its owning key is lc.ol.Ds() to di instead of lc.ol.cx() to db. Its
            // string from lc.ol.IC() is required.
            modelBuilder.Entity(lc.ol.FE(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IC())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.Ds())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.Ds());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.FA());
                });

            // The entity from lc.ol.dV() has required keys to di (cascade) and dj (restrict). The
            // entity from lc.ol.@do() references it optionally through lc.ol.dz(), with Restrict.
            modelBuilder.Entity(lc.ol.dV(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());

                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());

                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.cz())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.EK())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.Ds())
                        .HasColumnType(lc.ol.dK());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cz());

                    b.HasIndex(lc.ol.Ds());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.dT());
                });

            // The entity from lc.ol.dJ() holds one required string and a required key to dj with
            // Restrict. dj declares no collection for it.
            modelBuilder.Entity(lc.ol.dJ(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.IN())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime>(lc.ol.In())
                        .HasColumnType(lc.ol.dP());

                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cq());
                });

            // The entity from lc.ol.dj() is referenced through a property from lc.ol.cu() by
            // eleven entities. It exposes collections for only three of them: lc.ol.co(), cP() and
            // cQ(). Its unique index on the required string lc.ol.eM() forbids two rows with the
            // same value.
            modelBuilder.Entity(lc.ol.dj(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());

                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.eM())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());

                    b.Property<bool>(lc.ol.Hk())
                        .HasColumnType(lc.ol.dK());

                    b.Property<string>(lc.ol.Hm())
                        .HasColumnType(lc.ol.dP());

                    b.Property<DateTime?>(lc.ol.IO())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.HM())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.HL())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.cw())
                        .HasColumnType(lc.ol.dP());

                    b.Property<string>(lc.ol.FF())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eM())
                        .IsUnique();

                    b.ToTable(lc.ol.cm());
                });

            // The relationship section starts here. Each block reopens an entity configured above
            // and adds its references with HasOne (the principal and the navigation), WithMany,
            // HasForeignKey and, where recorded, OnDelete. Both references in this block use
            // SetNull, which works because lc.ol.eP() and lc.ol.cu() are int? on this entity.
            // Deleting the referenced es or dj row clears the key and keeps this row.
            modelBuilder.Entity(lc.ol.eS(), b =>
                {
                    b.HasOne(lc.ol.es(), lc.ol.IL())
                        .WithMany()
                        .HasForeignKey(lc.ol.eP())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation(lc.ol.IL());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dB(), b =>
                {
                    // Restrict combined with IsRequired. A dB row must reference an existing dj
                    // row, and deleting that dj row fails while dB rows still point to it. Callers
                    // must first delete the dB rows or point them at another dj row.
                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany(lc.ol.co())
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.@do(), b =>
                {
                    // Cascade: deleting a dB row deletes every @do row whose lc.ol.dn() matches
                    // it, even though the key itself is nullable.
                    b.HasOne(lc.ol.dB(), lc.ol.Iv())
                        .WithMany(lc.ol.IW())
                        .HasForeignKey(lc.ol.dn())
                        .OnDelete(DeleteBehavior.Cascade);

                    // No OnDelete is recorded for this reference or for the next one, so EF Core's
                    // convention for optional relationships decides what happens to these rows
                    // when the principal is removed.
                    b.HasOne(lc.ol.dC(), lc.ol.iM())
                        .WithMany()
                        .HasForeignKey(lc.ol.Ez());

                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany()
                        .HasForeignKey(lc.ol.cy());

                    // Both remaining references use Restrict, so a dG or dV row cannot be deleted
                    // while an @do row points to it.
                    b.HasOne(lc.ol.dG(), lc.ol.IU())
                        .WithMany()
                        .HasForeignKey(lc.ol.Dp())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(lc.ol.dV(), lc.ol.id())
                        .WithMany()
                        .HasForeignKey(lc.ol.dz())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(lc.ol.Iv());

                    b.Navigation(lc.ol.iM());

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.IU());

                    b.Navigation(lc.ol.id());
                });

            modelBuilder.Entity(lc.ol.ex(), b =>
                {
                    // A self-reference: a row's lc.ol.ew() points to another row of the same
                    // entity, and that row lists it under lc.ol.@is(). Restrict means a row that
                    // still has rows referencing it cannot be deleted. Removing a chain therefore
                    // means deleting from the last referencing row backwards, or clearing the keys
                    // first.
                    b.HasOne(lc.ol.ex(), lc.ol.iS())
                        .WithMany(lc.ol.@is())
                        .HasForeignKey(lc.ol.ew())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(lc.ol.iS());
                });

            modelBuilder.Entity(lc.ol.Fd(), b =>
                {
                    // Deleting a db row removes its Fd rows. Deleting the dj row they reference is
                    // blocked instead, by Restrict.
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.ez())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dC(), b =>
                {
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.cR())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // An optional reference to dc with no recorded delete rule. It sits beside a
                    // cascading reference to db and a restricting one to dj.
                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany()
                        .HasForeignKey(lc.ol.cy());

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dc(), b =>
                {
                    // SetNull works here because lc.ol.cx() is int? on this entity: deleting a db
                    // row keeps its dc rows and clears their key. The collections on db and on dj
                    // both use the name from lc.ol.cP(), which is also this entity's table name.
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.cP())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany(lc.ol.cP())
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dD(), b =>
                {
                    // Required cascade from dc through lc.ol.cy(). The collection on dc is
                    // lc.ol.IQ().
                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany(lc.ol.IQ())
                        .HasForeignKey(lc.ol.cy())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict on the required key to dE: a dE row that still has dD rows cannot
                    // be deleted, even though most other dependents of dE cascade.
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.cr())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne(lc.ol.dF(), lc.ol.IR())
                        .WithMany()
                        .HasForeignKey(lc.ol.Dc());

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.Iq());

                    b.Navigation(lc.ol.IR());
                });

            modelBuilder.Entity(lc.ol.dd(), b =>
                {
                    // Three cascading references: removing a dc, dD or dj row removes the dd rows
                    // that point to it.
                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany(lc.ol.Ir())
                        .HasForeignKey(lc.ol.cy())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dD(), lc.ol.IS())
                        .WithMany()
                        .HasForeignKey(lc.ol.DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.IS());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dx(), b =>
                {
                    // Both references are required and cascade, and neither names a collection on
                    // its principal.
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany()
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany()
                        .HasForeignKey(lc.ol.cy())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Ip());
                });

            modelBuilder.Entity(lc.ol.Ex(), b =>
                {
                    // Deleting a dE row removes its Ex rows through this required cascade.
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.il())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.Iq());
                });

            modelBuilder.Entity(lc.ol.dE(), b =>
                {
                    // dE's own reference to ex uses its int? key lc.ol.eP() with Restrict. A dE
                    // row may exist without an ex row, but an ex row cannot be deleted while a dE
                    // row points to it. ex lists these rows under lc.ol.ck(), which is also dE's
                    // table name.
                    b.HasOne(lc.ol.ex(), lc.ol.IL())
                        .WithMany(lc.ol.ck())
                        .HasForeignKey(lc.ol.eP())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(lc.ol.IL());
                });

            modelBuilder.Entity(lc.ol.de(), b =>
                {
                    // Required cascade from dE, and an optional reference to dF without a recorded
                    // delete rule, as on dD and dg.
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.Is())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dF(), lc.ol.IR())
                        .WithMany()
                        .HasForeignKey(lc.ol.Dc());

                    b.Navigation(lc.ol.Iq());

                    b.Navigation(lc.ol.IR());
                });

            modelBuilder.Entity(lc.ol.dF(), b =>
                {
                    // dF rows are removed with their dE row, and dE lists them under lc.ol.IT().
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.IT())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.Iq());
                });

            modelBuilder.Entity(lc.ol.df(), b =>
                {
                    // df rows are removed with their dE row, and dE lists them under lc.ol.cO().
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.cO())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.Iq());
                });

            modelBuilder.Entity(lc.ol.dG(), b =>
                {
                    // dG's reference to di restricts deletion, but its reference to dj cascades.
                    // Deleting a dj row therefore removes its dG rows, and with them the EQ and dg
                    // rows that cascade from dG. The exception is when an @do row still references
                    // one of those dG rows, because that reference uses Restrict and blocks the
                    // delete.
                    b.HasOne(lc.ol.di(), lc.ol.It())
                        .WithMany(lc.ol.cp())
                        .HasForeignKey(lc.ol.Ds())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.It());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.EQ(), b =>
                {
                    // EQ rows are removed with their dG row.
                    b.HasOne(lc.ol.dG(), lc.ol.IU())
                        .WithMany(lc.ol.iJ())
                        .HasForeignKey(lc.ol.Dp())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.IU());
                });

            modelBuilder.Entity(lc.ol.dg(), b =>
                {
                    // The entity from lc.ol.dg() cascades from both dE and dG, so deleting either
                    // principal removes the row. Its reference to dF is optional.
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany()
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dF(), lc.ol.IR())
                        .WithMany()
                        .HasForeignKey(lc.ol.Dc());

                    b.HasOne(lc.ol.dG(), lc.ol.IU())
                        .WithMany(lc.ol.IQ())
                        .HasForeignKey(lc.ol.Dp())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(lc.ol.Iq());

                    b.Navigation(lc.ol.IR());

                    b.Navigation(lc.ol.IU());
                });

            modelBuilder.Entity(lc.ol.dH(), b =>
                {
                    // Both references on dH are optional and use Restrict. A null key is allowed,
                    // but a non-null one pins its principal row in place.
                    b.HasOne(lc.ol.ex(), lc.ol.IL())
                        .WithMany()
                        .HasForeignKey(lc.ol.eP())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany()
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(lc.ol.IL());

                    b.Navigation(lc.ol.Iq());
                });

            modelBuilder.Entity(lc.ol.dI(), b =>
                {
                    // Required cascade from dE. The optional reference to dj that follows records
                    // no delete rule, and both principals name their collection lc.ol.cQ().
                    b.HasOne(lc.ol.dE(), lc.ol.Iq())
                        .WithMany(lc.ol.cQ())
                        .HasForeignKey(lc.ol.Db())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany(lc.ol.cQ())
                        .HasForeignKey(lc.ol.cu());

                    b.Navigation(lc.ol.Iq());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.FE(), b =>
                {
                    // FE rows are removed with their di row, while the dj row they reference is
                    // protected by Restrict.
                    b.HasOne(lc.ol.di(), lc.ol.It())
                        .WithMany(lc.ol.FA())
                        .HasForeignKey(lc.ol.Ds())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.It());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dV(), b =>
                {
                    // dV rows follow the same pattern as FE: cascade from di, restrict toward dj.
                    b.HasOne(lc.ol.di(), lc.ol.It())
                        .WithMany(lc.ol.dT())
                        .HasForeignKey(lc.ol.Ds())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.It());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(lc.ol.dJ(), b =>
                {
                    // A required reference to dj with Restrict and no collection on dj.
                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.Io());
                });

            // The closing blocks declare the collection navigations on principal entities. Each
            // name matches a WithMany argument above; here lc.ol.IW() pairs with the @do-to-dB
            // relationship. Relationships that used WithMany() with no argument get no collection
            // on their principal.
            modelBuilder.Entity(lc.ol.dB(), b =>
                {
                    b.Navigation(lc.ol.IW());
                });

            // ex lists the rows that reference it as their parent under lc.ol.@is(), and its dE
            // dependents under lc.ol.ck().
            modelBuilder.Entity(lc.ol.ex(), b =>
                {
                    b.Navigation(lc.ol.@is());

                    b.Navigation(lc.ol.ck());
                });

            // db exposes collections for its Fd, dC and dc dependents; its dx dependents have
            // none.
            modelBuilder.Entity(lc.ol.db(), b =>
                {
                    b.Navigation(lc.ol.ez());

                    b.Navigation(lc.ol.cR());

                    b.Navigation(lc.ol.cP());
                });

            // dc exposes collections for dD (lc.ol.IQ()) and dd (lc.ol.Ir()). @do, dC and dx reach
            // dc only from their own side.
            modelBuilder.Entity(lc.ol.dc(), b =>
                {
                    b.Navigation(lc.ol.IQ());

                    b.Navigation(lc.ol.Ir());
                });

            // dE exposes six of its eight dependents: de, dD, Ex, df, dI and dF. The entities from
            // lc.ol.dg() and lc.ol.dH() used WithMany() without a name.
            modelBuilder.Entity(lc.ol.dE(), b =>
                {
                    b.Navigation(lc.ol.Is());

                    b.Navigation(lc.ol.cr());

                    b.Navigation(lc.ol.il());

                    b.Navigation(lc.ol.cO());

                    b.Navigation(lc.ol.cQ());

                    b.Navigation(lc.ol.IT());
                });

            // dG exposes its EQ and dg dependents; @do references it without a collection.
            modelBuilder.Entity(lc.ol.dG(), b =>
                {
                    b.Navigation(lc.ol.iJ());

                    b.Navigation(lc.ol.IQ());
                });

            // di exposes collections for all three of its dependents: dG, FE and dV.
            modelBuilder.Entity(lc.ol.di(), b =>
                {
                    b.Navigation(lc.ol.cp());

                    b.Navigation(lc.ol.FA());

                    b.Navigation(lc.ol.dT());
                });

            // dj exposes collections only for dB, dc and dI, although eleven entities reference
            // it.
            modelBuilder.Entity(lc.ol.dj(), b =>
                {
                    b.Navigation(lc.ol.co());

                    b.Navigation(lc.ol.cP());

                    b.Navigation(lc.ol.cQ());
                });
#pragma warning restore 612, 618
        }
    }
}
