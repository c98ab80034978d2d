/*
 * Adds one nullable string column and a non-unique index on it to an existing table, and removes
 * both when the migration is reverted. Up creates the column first and then the index. Down
 * mirrors this in reverse order, so the index is gone before its column is dropped.
 * BuildTargetModel takes no part in either direction. It rebuilds the full model as it stands
 * after this change, and EF Core tools compare against that when the next migration is scaffolded.
 * The column, table and index names come from the same lc.ol calls in all three methods, and they
 * match the dE entity in the model (table ck, property em, index on em).
 */
#nullable disable
namespace JalneVik.Infrastructure.Migrations;
using System;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;


/// <inheritdoc />
[DbContext(typeof(JalneVikDbContext))]
[Migration("20260618132733_AddProductReference")]
public partial class AddProductReference : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // With nullable: true, rows already in the table take NULL for the new column, so no
        // defaultValue is needed. Making it non-nullable would require a default for those
        // existing rows, and the dE property em in the model below would have to gain IsRequired
        // to stay in step.
        migrationBuilder.AddColumn<string>(
            name: lc.ol.em(),
            table: lc.ol.ck(),
            type: lc.ol.dP(),
            nullable: true);

        // This runs after AddColumn because the index refers to the new column and would fail on a
        // table that lacks it. No unique flag is set, so many rows may share a value, and rows
        // that still hold NULL are indexed like any other. It corresponds to HasIndex on em in the
        // dE entity of the model below.
        migrationBuilder.CreateIndex(
            name: lc.ol.eN(),
            table: lc.ol.ck(),
            column: lc.ol.em());
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The index name and table must be the ones used by CreateIndex in Up, or the drop targets
        // an index that does not exist and the rollback stops. The index is dropped before the
        // column because it depends on that column.
        migrationBuilder.DropIndex(
            name: lc.ol.eN(),
            table: lc.ol.ck());

        // Any values stored in the column are discarded here. Reverting and then applying Up again
        // gives every row NULL in this column, not its earlier value.
        migrationBuilder.DropColumn(
            name: lc.ol.em(),
            table: lc.ol.ck());
    }

    /// <inheritdoc />
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // The model-level annotation is stored with the rebuilt model. Its key comes from dA and
        // its value from da, and the next diff reads it back unchanged.
        modelBuilder
            .HasAnnotation(lc.ol.dA(), lc.ol.da());

        // Entities are registered by a string name rather than a CLR type, so this model does not
        // depend on the current entity classes compiling or keeping their shape. Each block
        // declares the properties, the key, the indexes and the table mapping. Relationships are
        // added further down, after every entity exists.
        modelBuilder.Entity(lc.ol.EJ(), z =>
            {
                // Every entity in this model uses this same int key set up as ValueGeneratedOnAdd.
                // A new entity whose key is still 0, the CLR default, is inserted without that
                // value, and EF reads back the key the store generates.
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.EF())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.ie())
                    .HasColumnType(lc.ol.dP());

                // The limit of 50 is part of the model that later diffs compare against. Raising
                // it on the entity class to 60, for example, makes the next scaffolded migration
                // alter this column. A 51-character value is longer than the declared length.
                z.Property<string>(lc.ol.EG())
                    .HasMaxLength(50)
                    .HasColumnType(lc.ol.dP());

                // Because the file starts with #nullable disable, string properties count as
                // optional by convention. IsRequired is what makes this column non-nullable, and
                // the same holds for every string here that calls it.
                z.Property<string>(lc.ol.EH())
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.iF())
                    .HasMaxLength(50)
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.@if())
                    .HasMaxLength(100)
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.iG())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.ig())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.EI())
                    .HasColumnType(lc.ol.dP());

                // An int? property maps to a nullable column. Although it is indexed below, no
                // HasOne is configured for this entity, so in this model it is a plain column with
                // no foreign key behind it.
                z.Property<int?>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.Ec())
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType(lc.ol.dP());

                // The primary key is the generated dM column. Every entity in this model is keyed
                // the same way.
                z.HasKey(lc.ol.dM());

                // Each HasIndex call makes its own single-column, non-unique index. A query
                // filtering on two of these columns together is not served by a combined index.
                z.HasIndex(lc.ol.EF());

                z.HasIndex(lc.ol.EG());

                z.HasIndex(lc.ol.EH());

                z.HasIndex(lc.ol.EI());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.EE());
            });

        // The dB block declares only columns and indexes. Its relationship to dj and its
        // collection of @do rows are configured in later blocks that call Entity with the same
        // name, and those calls extend this same entity instead of creating a second one.
        modelBuilder.Entity(lc.ol.dB(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // A decimal? property maps to a nullable column, while a plain decimal such as hu
                // below is always stored. An entity that never sets hu is saved with 0, but ht is
                // saved as NULL.
                z.Property<decimal?>(lc.ol.ht())
                    .HasColumnType(lc.ol.dS());

                z.Property<DateTime?>(lc.ol.hU())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.hu())
                    .HasColumnType(lc.ol.dS());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.ct())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.hV())
                    .HasColumnType(lc.ol.dS());

                // The cu column is a required foreign key to dj, configured further down with
                // Restrict. The index below backs lookups of dB rows by their dj row.
                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal?>(lc.ol.hv())
                    .HasColumnType(lc.ol.dS());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.ct());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.co());
            });

        // The @do block has one required parent, dB through dn, which is Cascade. Its nullable int
        // columns Ez, cy, Dp and dz are optional links to dC, dc, dG and dV. The eA column has no
        // relationship configured and is a plain nullable number.
        modelBuilder.Entity(lc.ol.@do(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                // The column is non-nullable, matching the required Cascade relationship to dB
                // further down. Deleting a dB row therefore deletes its @do rows.
                z.Property<int>(lc.ol.dn())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                z.Property<int?>(lc.ol.Ez())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.eA())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                z.Property<int?>(lc.ol.dz())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.DX())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.cu())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Ec())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.dn());

                z.HasIndex(lc.ol.DG());

                z.HasIndex(lc.ol.Ez());

                z.HasIndex(lc.ol.cy());

                z.HasIndex(lc.ol.Dp());

                z.HasIndex(lc.ol.dz());

                z.ToTable(lc.ol.dm());
            });

        // The db entity has no foreign keys of its own. It is the principal for dC and dx
        // (Cascade) and for dc (SetNull), all through their cx columns.
        modelBuilder.Entity(lc.ol.db(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.eg())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.hW())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eH())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.EO())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Eo())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                // The column is required and has a non-unique index. Two db rows may therefore
                // hold the same cv value, but neither may hold NULL.
                z.Property<string>(lc.ol.cv())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eh())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eI())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.En())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.ei())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.dr())
                    .HasColumnType(lc.ol.dS());

                // A DateTime? property gives a nullable column, so rows may leave hw unset. The
                // non-nullable DateTime Hl above always holds a value, which is DateTime.MinValue
                // if never assigned in code.
                z.Property<DateTime?>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cv());

                z.HasIndex(lc.ol.cw());

                z.ToTable(lc.ol.cK());
            });

        // The dC entity requires a db parent through cx (Cascade) and a dj parent through cu
        // (Restrict), and it optionally points at dc through cy.
        modelBuilder.Entity(lc.ol.dC(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                // The cx column is non-nullable because the relationship to db is required.
                // Deleting the db row removes this dC row along with it.
                z.Property<int>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.cz())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cx());

                z.HasIndex(lc.ol.cy());

                z.HasIndex(lc.ol.cz());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cR());
            });

        // The dc entity is the principal for dD, dd and dx through their cy columns, all Cascade.
        // It is also an optional target for @do and dC.
        modelBuilder.Entity(lc.ol.dc(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                // The cx column is nullable here, unlike in dC and dx. That lets the SetNull
                // relationship to db further down clear it when the db row is deleted, leaving the
                // dc row in place.
                z.Property<int?>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime?>(lc.ol.ej())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eK())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.hx())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal>(lc.ol.hY())
                    .HasColumnType(lc.ol.hg());

                z.Property<int>(lc.ol.dp())
                    .HasColumnType(lc.ol.dK());

                // The column is required and has a unique index (configured below). Inserting a
                // second dc row with an existing DH value is rejected by the database, and NULL is
                // not accepted at all.
                z.Property<string>(lc.ol.DH())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.hy())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.dy())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.hZ())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.DI())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hz())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cx());

                z.HasIndex(lc.ol.DG());

                // IsUnique turns this into a uniqueness constraint rather than a lookup aid only.
                // Removing it in the entity configuration would show up in the next diff as an
                // index change.
                z.HasIndex(lc.ol.DH())
                    .IsUnique();

                z.HasIndex(lc.ol.DI());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cP());
            });

        // The dD entity sits under dc (Cascade through cy) and under dE (Restrict through Db), and
        // it optionally references dF through Dc. It is itself the Cascade principal for dd
        // through DE.
        modelBuilder.Entity(lc.ol.dD(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                // The column is required but has a store default from eJ and is marked
                // ValueGeneratedOnAdd. A new dD row saved with ee left null omits the column from
                // the INSERT, and the database fills in the default instead of rejecting the row.
                // The same setup appears on dE and dg.
                z.Property<string>(lc.ol.ee())
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                z.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.dZ())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.dQ())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.dR())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Ia())
                    .HasColumnType(lc.ol.dK());

                // The Db column is a required link to dE with Restrict. A dE row that still has dD
                // rows cannot be deleted until those rows are removed or moved.
                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.IB())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                z.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                z.Property<string>(lc.ol.Es())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.gO())
                    .HasColumnType(lc.ol.dS());

                z.Property<int>(lc.ol.dk())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cy());

                z.HasIndex(lc.ol.Db());

                z.HasIndex(lc.ol.Dc());

                z.ToTable(lc.ol.cr());
            });

        // The dd entity has three required parents, each with Cascade: dc through cy, dD through
        // DE, and dj through cu.
        modelBuilder.Entity(lc.ol.dd(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                z.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                // DE points at a dD row. Because dD itself cascades from dc, deleting a dc row
                // removes its dd rows directly through cy and also through their dD rows.
                z.Property<int>(lc.ol.DE())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                z.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.Ic())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cy());

                z.HasIndex(lc.ol.DE());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cs());
            });

        // The dx entity requires both a db row through cx and a dc row through cy, both Cascade,
        // so deleting either parent removes the dx row.
        modelBuilder.Entity(lc.ol.dx(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.cx())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.iA())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.ia())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.cy())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.iB())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cx());

                z.HasIndex(lc.ol.cy());

                z.ToTable(lc.ol.dv());
            });

        // The dY entity has no foreign keys and no index beyond its key. No HasOne below refers to
        // it.
        modelBuilder.Entity(lc.ol.dY(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hx())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.hY())
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.ib())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.iC())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.ic())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.iD())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.ToTable(lc.ol.dW());
            });

        // The Ex entity belongs to dE through Db with Cascade, and that parent sees its rows
        // through the il collection.
        modelBuilder.Entity(lc.ol.Ex(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.ik())
                    .HasColumnType(lc.ol.dS());

                z.Property<DateTime>(lc.ol.ct())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.iL())
                    .HasColumnType(lc.ol.dS());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.ct());

                z.HasIndex(lc.ol.Db());

                z.ToTable(lc.ol.EW());
            });

        // The eL entity has no index apart from the key and takes part in no relationship, so
        // filters on its other columns have no index to use. Its required strings iN, ie, IB and
        // io cannot be NULL.
        modelBuilder.Entity(lc.ol.eL(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.iN())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.ie())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.@in())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.iO())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.IB())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.io())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.hz())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.EI())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.gO())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.ToTable(lc.ol.ek());
            });

        // Up changes this entity's table. The table is ck, the em property below is the column Up
        // adds, and HasIndex on em is the index Up creates. Keep these in step with the migration.
        modelBuilder.Entity(lc.ol.dE(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.ee())
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eY())
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ev())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.ed())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.ID())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.eE())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.Id())
                    .HasColumnType(lc.ol.HZ());

                z.Property<string>(lc.ol.cv())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal?>(lc.ol.IE())
                    .HasColumnType(lc.ol.Hz());

                z.Property<decimal>(lc.ol.ET())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                // The property has no IsRequired call, so it is optional, which matches nullable:
                // true in the AddColumn call in Up.
                z.Property<string>(lc.ol.em())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                z.Property<DateTime?>(lc.ol.hw())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal?>(lc.ol.Ie())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal?>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal?>(lc.ol.EY())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.DL());

                z.HasIndex(lc.ol.eF());

                z.HasIndex(lc.ol.cv());

                // This index corresponds to the one CreateIndex builds in Up. Like the other three
                // indexes on dE, it is non-unique.
                z.HasIndex(lc.ol.em());

                z.ToTable(lc.ol.ck());
            });

        // The de entity belongs to dE through Db with Cascade, and it optionally references dF
        // through Dc with no delete behavior set.
        modelBuilder.Entity(lc.ol.de(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.Dj())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.IF())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.If())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                // Dj is both required and unique. Each de row needs a distinct non-null Dj value,
                // and a duplicate is rejected by the database.
                z.HasIndex(lc.ol.Dj())
                    .IsUnique();

                z.HasIndex(lc.ol.Db());

                z.HasIndex(lc.ol.Dc());

                z.ToTable(lc.ol.cN());
            });

        // The dF entity belongs to dE through Db with Cascade. It is the optional target of the Dc
        // columns on dD, de and dg.
        modelBuilder.Entity(lc.ol.dF(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.Dj())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.Hz());

                z.Property<decimal>(lc.ol.ec())
                    .HasColumnType(lc.ol.dS());

                z.Property<bool>(lc.ol.IG())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.eF())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.ed())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.eE())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.ET())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal?>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                z.Property<string>(lc.ol.Es())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Ig())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.IH())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal?>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.eF());

                z.HasIndex(lc.ol.Db());

                z.ToTable(lc.ol.cn());
            });

        // The df entity belongs to dE through Db with Cascade and appears on it as the cO
        // collection.
        modelBuilder.Entity(lc.ol.df(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.dq())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.dp())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.dQ())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.Ih())
                    .HasColumnType(lc.ol.dS());

                z.Property<DateTime?>(lc.ol.DO())
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.cv())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.Dn())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.Db());

                // This is one composite index over Dn then DO, not two separate ones. As an
                // ordered index, it serves filters on Dn alone or on Dn with DO, but not filters
                // on DO alone.
                z.HasIndex(lc.ol.Dn(), lc.ol.DO());

                z.ToTable(lc.ol.cO());
            });

        // The dG entity requires a di row through Ds (Restrict) and a dj row through cu (Cascade).
        // It is the Cascade principal for EQ and dg through their Dp columns.
        modelBuilder.Entity(lc.ol.dG(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.Dq())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Dr())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.ds())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime?>(lc.ol.II())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.DI())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Ds())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.Dq());

                // Dr is required and unique, so each dG row carries a distinct non-null Dr value.
                z.HasIndex(lc.ol.Dr())
                    .IsUnique();

                z.HasIndex(lc.ol.Ds());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cp());
            });

        // The EQ entity belongs to dG through Dp with Cascade, so deleting a dG row deletes its EQ
        // rows.
        modelBuilder.Entity(lc.ol.EQ(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                z.Property<string>(lc.ol.iI())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.ii())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.Dp());

                z.ToTable(lc.ol.EP());
            });

        // The dg entity belongs to dE (Db) and dG (Dp), both Cascade, and it optionally references
        // dF through Dc. The ee column gets the same store default as on dD and dE.
        modelBuilder.Entity(lc.ol.dg(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.ee())
                    .IsRequired()
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dP())
                    .HasDefaultValue(lc.ol.eJ());

                z.Property<decimal>(lc.ol.ES())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Dp())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                z.Property<decimal>(lc.ol.Ii())
                    .HasColumnType(lc.ol.HZ());

                z.Property<decimal>(lc.ol.IA())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal>(lc.ol.gF())
                    .HasColumnType(lc.ol.dS());

                z.Property<string>(lc.ol.Es())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.Db());

                z.HasIndex(lc.ol.Dc());

                z.HasIndex(lc.ol.Dp());

                z.ToTable(lc.ol.cS());
            });

        // The dH entity requires a dE row through Db with Restrict, so a dE row with dH rows
        // cannot be deleted. No collection of dH is declared on dE.
        modelBuilder.Entity(lc.ol.dH(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.IJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.DU())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.eY())
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.Ij())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.cv())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.IK())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Ik())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.EZ())
                    .HasColumnType(lc.ol.dS());

                z.Property<decimal>(lc.ol.Ey())
                    .HasColumnType(lc.ol.dS());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.DU());

                z.HasIndex(lc.ol.Db());

                z.ToTable(lc.ol.cL());
            });

        // The dh entity holds three required strings, and DV is unique. No HasOne below refers to
        // dh.
        modelBuilder.Entity(lc.ol.dh(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.IL())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.DV())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Il())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.DV())
                    .IsUnique();

                z.ToTable(lc.ol.cl());
            });

        // The dI entity belongs to dE through Db with Cascade and optionally to dj through the
        // nullable cu column.
        modelBuilder.Entity(lc.ol.dI(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.IM())
                    .HasColumnType(lc.ol.HZ());

                z.Property<decimal>(lc.ol.Im())
                    .HasColumnType(lc.ol.HZ());

                z.Property<DateTime>(lc.ol.DG())
                    .HasColumnType(lc.ol.dP());

                z.Property<int?>(lc.ol.eD())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Db())
                    .HasColumnType(lc.ol.dK());

                z.Property<int?>(lc.ol.Dc())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.Ib())
                    .HasColumnType(lc.ol.HZ());

                z.Property<string>(lc.ol.IC())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.em())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.DX())
                    .HasColumnType(lc.ol.dK());

                // The int? type makes the dj link optional. The relationship further down sets no
                // OnDelete, so EF Core's default for optional relationships, ClientSetNull,
                // applies.
                z.Property<int?>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.DG());

                z.HasIndex(lc.ol.Db());

                z.HasIndex(lc.ol.DX());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cQ());
            });

        // The di entity has no foreign keys. It is the principal for dG through Ds, which is
        // Restrict, and for dV through Ds, which is Cascade.
        modelBuilder.Entity(lc.ol.di(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.eg())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.hW())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eH())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Ek())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.EL())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.El())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.EM())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.Em())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.EN())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.EO())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.Eo())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.cv())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eh())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eI())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.En())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.ei())
                    .HasColumnType(lc.ol.dP());

                z.Property<decimal>(lc.ol.dr())
                    .HasColumnType(lc.ol.dS());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cv());

                z.ToTable(lc.ol.cM());
            });

        // The dV entity requires a di row through Ds (Cascade) and a dj row through cu (Restrict).
        // The nullable dz column on @do points at it with Restrict.
        modelBuilder.Entity(lc.ol.dV(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Ej())
                    .HasColumnType(lc.ol.dK());

                z.Property<decimal>(lc.ol.hX())
                    .HasColumnType(lc.ol.dS());

                z.Property<bool>(lc.ol.EC())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.cz())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.EK())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.Ds())
                    .HasColumnType(lc.ol.dK());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cz());

                z.HasIndex(lc.ol.Ds());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.dT());
            });

        // The dJ entity requires a dj row through cu with Restrict and has no navigation back from
        // dj.
        modelBuilder.Entity(lc.ol.dJ(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.IN())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.FJ())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime>(lc.ol.In())
                    .HasColumnType(lc.ol.dP());

                z.Property<int>(lc.ol.cu())
                    .HasColumnType(lc.ol.dK());

                z.HasKey(lc.ol.dM());

                z.HasIndex(lc.ol.cu());

                z.ToTable(lc.ol.cq());
            });

        // The dj entity is referenced through cu by dB, dC, dc, dV and dJ with Restrict, and by dd
        // and dG with Cascade. For example, deleting a dj row that only has dd and dG rows removes
        // them, and the dG deletion cascades to EQ and dg. However, any @do row pointing at such a
        // dG through Dp (Restrict) blocks the delete.
        modelBuilder.Entity(lc.ol.dj(), z =>
            {
                z.Property<int>(lc.ol.dM())
                    .ValueGeneratedOnAdd()
                    .HasColumnType(lc.ol.dK());

                z.Property<DateTime>(lc.ol.Hl())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.eM())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<bool>(lc.ol.DL())
                    .HasColumnType(lc.ol.dK());

                z.Property<bool>(lc.ol.Hk())
                    .HasColumnType(lc.ol.dK());

                z.Property<string>(lc.ol.Hm())
                    .HasColumnType(lc.ol.dP());

                z.Property<DateTime?>(lc.ol.IO())
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.HM())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.HL())
                    .IsRequired()
                    .HasColumnType(lc.ol.dP());

                z.Property<string>(lc.ol.cw())
                    .HasColumnType(lc.ol.dP());

                z.HasKey(lc.ol.dM());

                // eM is required and unique, so the database rejects a second dj row with the same
                // eM value.
                z.HasIndex(lc.ol.eM())
                    .IsUnique();

                z.ToTable(lc.ol.cm());
            });

        // Relationships are configured here, after all entities are declared, because HasOne names
        // entity types that must already exist in the model. Calling Entity again with the same
        // name adds to the dB entity declared above.
        modelBuilder.Entity(lc.ol.dB(), z =>
            {
                // The relationship is required with Restrict. Deleting a dj row that still has dB
                // rows is refused, and the dB rows appear on dj as its co collection.
                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.co())
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.Io());
            });

        modelBuilder.Entity(lc.ol.@do(), z =>
            {
                // This is the only required parent of @do, and it uses Cascade, so removing a dB
                // row removes every @do row whose dn points at it.
                z.HasOne(lc.ol.dB(), lc.ol.Iv())
                    .WithMany(lc.ol.IW())
                    .HasForeignKey(lc.ol.dn())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // The foreign key is nullable and no OnDelete is given, so EF Core's ClientSetNull
                // default applies. EF nulls the key on tracked dependents when the principal is
                // deleted, and no cascade action is added in the database. WithMany() with no
                // argument means dC has no collection pointing back.
                z.HasOne(lc.ol.dC(), lc.ol.iM())
                    .WithMany()
                    .HasForeignKey(lc.ol.Ez());

                z.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy());

                // Although Dp is optional, Restrict still blocks deleting a dG row while any @do
                // row references it. An @do row with Dp set to NULL imposes no such restriction.
                z.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Restrict);

                z.HasOne(lc.ol.dV(), lc.ol.id())
                    .WithMany()
                    .HasForeignKey(lc.ol.dz())
                    .OnDelete(DeleteBehavior.Restrict);

                z.Navigation(lc.ol.Iv());

                z.Navigation(lc.ol.iM());

                z.Navigation(lc.ol.Ip());

                z.Navigation(lc.ol.IU());

                z.Navigation(lc.ol.id());
            });

        // Two of the three links from dC are required. The db link cascades, and the dj link
        // restricts.
        modelBuilder.Entity(lc.ol.dC(), z =>
            {
                z.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany(lc.ol.cR())
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy());

                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.IP());

                z.Navigation(lc.ol.Ip());

                z.Navigation(lc.ol.Io());
            });

        // SetNull needs the nullable cx column declared on dc. Deleting a db row sets cx to NULL
        // on its dc rows instead of deleting them. The dj link uses Restrict and is required.
        modelBuilder.Entity(lc.ol.dc(), z =>
            {
                z.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany(lc.ol.cP())
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.SetNull);

                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.cP())
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.IP());

                z.Navigation(lc.ol.Io());
            });

        // The dc parent uses Cascade but the dE parent uses Restrict. A dD row disappears with its
        // dc row, but it stops its dE row from being deleted.
        modelBuilder.Entity(lc.ol.dD(), z =>
            {
                z.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany(lc.ol.IQ())
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cr())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                z.Navigation(lc.ol.Ip());

                z.Navigation(lc.ol.Iq());

                z.Navigation(lc.ol.IR());
            });

        // All three parents use Cascade. For example, deleting one dc row that has two dD rows,
        // each with one dd row, removes both dD rows and both dd rows, because the dd rows are
        // reached through cy and again through DE.
        modelBuilder.Entity(lc.ol.dd(), z =>
            {
                z.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany(lc.ol.Ir())
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dD(), lc.ol.IS())
                    .WithMany()
                    .HasForeignKey(lc.ol.DE())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.Ip());

                z.Navigation(lc.ol.IS());

                z.Navigation(lc.ol.Io());
            });

        // Both links from dx are required Cascade with no navigation back, so dx rows are
        // reachable only from the dx side.
        modelBuilder.Entity(lc.ol.dx(), z =>
            {
                z.HasOne(lc.ol.db(), lc.ol.IP())
                    .WithMany()
                    .HasForeignKey(lc.ol.cx())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dc(), lc.ol.Ip())
                    .WithMany()
                    .HasForeignKey(lc.ol.cy())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.IP());

                z.Navigation(lc.ol.Ip());
            });

        // Deleting a dE row deletes its Ex rows, which are exposed on dE as the il collection.
        modelBuilder.Entity(lc.ol.Ex(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.il())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.Iq());
            });

        modelBuilder.Entity(lc.ol.de(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.Is())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                z.Navigation(lc.ol.Iq());

                z.Navigation(lc.ol.IR());
            });

        // dF cascades from dE, while its own dependents (de, dD, dg) point at it through optional
        // Dc keys with the ClientSetNull default.
        modelBuilder.Entity(lc.ol.dF(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.IT())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.Iq());
            });

        modelBuilder.Entity(lc.ol.df(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cO())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.Iq());
            });

        // The di link uses Restrict, whereas dV's link to the same di through Ds uses Cascade. A
        // di row with dG rows cannot be deleted even though its dV rows would be removed.
        modelBuilder.Entity(lc.ol.dG(), z =>
            {
                z.HasOne(lc.ol.di(), lc.ol.It())
                    .WithMany(lc.ol.cp())
                    .HasForeignKey(lc.ol.Ds())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.It());

                z.Navigation(lc.ol.Io());
            });

        // This relationship fills the iJ collection on dG. Removing a dG row removes its EQ rows.
        modelBuilder.Entity(lc.ol.EQ(), z =>
            {
                z.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany(lc.ol.iJ())
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.IU());
            });

        modelBuilder.Entity(lc.ol.dg(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany()
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dF(), lc.ol.IR())
                    .WithMany()
                    .HasForeignKey(lc.ol.Dc());

                z.HasOne(lc.ol.dG(), lc.ol.IU())
                    .WithMany(lc.ol.IQ())
                    .HasForeignKey(lc.ol.Dp())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation(lc.ol.Iq());

                z.Navigation(lc.ol.IR());

                z.Navigation(lc.ol.IU());
            });

        // Unlike most dE dependents this is Restrict, and there is no dE collection for it, so dH
        // rows must be removed separately before their dE row can go.
        modelBuilder.Entity(lc.ol.dH(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany()
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.Iq());
            });

        modelBuilder.Entity(lc.ol.dI(), z =>
            {
                z.HasOne(lc.ol.dE(), lc.ol.Iq())
                    .WithMany(lc.ol.cQ())
                    .HasForeignKey(lc.ol.Db())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // The relationship has no OnDelete and the foreign key is the nullable cu, so
                // deleting a dj row leaves the database to keep dI rows unless EF nulls cu on
                // tracked ones. It shares the cQ collection name with the dE link above.
                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany(lc.ol.cQ())
                    .HasForeignKey(lc.ol.cu());

                z.Navigation(lc.ol.Iq());

                z.Navigation(lc.ol.Io());
            });

        modelBuilder.Entity(lc.ol.dV(), z =>
            {
                z.HasOne(lc.ol.di(), lc.ol.It())
                    .WithMany(lc.ol.dT())
                    .HasForeignKey(lc.ol.Ds())
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.It());

                z.Navigation(lc.ol.Io());
            });

        modelBuilder.Entity(lc.ol.dJ(), z =>
            {
                z.HasOne(lc.ol.dj(), lc.ol.Io())
                    .WithMany()
                    .HasForeignKey(lc.ol.cu())
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation(lc.ol.Io());
            });

        // These trailing blocks declare, on the principal side, the collection navigations named
        // in the WithMany calls above. For example, IW is the collection that the @do relationship
        // to dB introduced.
        modelBuilder.Entity(lc.ol.dB(), z =>
            {
                z.Navigation(lc.ol.IW());
            });

        modelBuilder.Entity(lc.ol.db(), z =>
            {
                z.Navigation(lc.ol.cR());

                z.Navigation(lc.ol.cP());
            });

        modelBuilder.Entity(lc.ol.dc(), z =>
            {
                z.Navigation(lc.ol.IQ());

                z.Navigation(lc.ol.Ir());
            });

        // dE exposes six collections. Deleting a dE row cascades to Ex, de, dF, df, dg and dI
        // rows, but it is refused while dD rows (Restrict) or dH rows (Restrict, no collection)
        // still reference it.
        modelBuilder.Entity(lc.ol.dE(), z =>
            {
                z.Navigation(lc.ol.Is());

                z.Navigation(lc.ol.cr());

                z.Navigation(lc.ol.il());

                z.Navigation(lc.ol.cO());

                z.Navigation(lc.ol.cQ());

                z.Navigation(lc.ol.IT());
            });

        modelBuilder.Entity(lc.ol.dG(), z =>
            {
                z.Navigation(lc.ol.iJ());

                z.Navigation(lc.ol.IQ());
            });

        modelBuilder.Entity(lc.ol.di(), z =>
            {
                z.Navigation(lc.ol.cp());

                z.Navigation(lc.ol.dT());
            });

        // Each name here matches a WithMany argument above: co from dB, cP from dc, and cQ from
        // dI. Links such as those from dC, dd, dG, dV and dJ used WithMany() and have no
        // collection on dj.
        modelBuilder.Entity(lc.ol.dj(), z =>
            {
                z.Navigation(lc.ol.co());

                z.Navigation(lc.ol.cP());

                z.Navigation(lc.ol.cQ());
            });
#pragma warning restore 612, 618
    }
}
