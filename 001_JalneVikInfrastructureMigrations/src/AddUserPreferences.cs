/*
 * Adds one required string column to an existing table and removes it again, as an EF Core
 * migration tied to JalneVikDbContext. Up and Down pass the same column and table names, both
 * taken from ha.jf calls, so Down undoes exactly what Up did; the comments below refer to each
 * name by the ha.jf member that supplies it, for example Dx for ha.jf.Dx(). BuildTargetModel does
 * not touch the database: it rebuilds, by string names only, the model as it stands once Up has
 * run, with each entity's columns, store types, key, indexes, table, relationships and delete
 * rules. The column added by Up appears there as the required property eq on the entity mapped to
 * table CY, which is what ties the snapshot to Up.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to JalneVikDbContext, and the Migration
    /// attribute gives the id that EF Core sorts migrations by and writes to the history table.
    /// Changing the id makes an already applied database treat this migration as new and run it
    /// again.
    /// </summary>
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260908115242_AddUserPreferences")]
    /// <inheritdoc />
    public class AddUserPreferences : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A NOT NULL column added to a table that may already hold rows needs a value for
            // those rows, and defaultValue supplies it as part of the same schema change; without
            // it, existing rows would have nothing to put in a column that forbids null. The store
            // type is da, the same one the snapshot uses for its string and DateTime properties,
            // so the new column matches the eq property recorded on the entity for table CY.
            migrationBuilder.AddColumn<string>(
                name: ha.jf.eq(),
                table: ha.jf.CY(),
                type: ha.jf.da(),
                nullable: false,
                defaultValue: ha.jf.ai());
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column throws away every value it held, so rolling back and then
            // reapplying leaves each existing row with the Up default rather than its earlier
            // value. Name and table must stay identical to those in Up, or the rollback would drop
            // a different column or fail on one that does not exist.
            migrationBuilder.DropColumn(
                name: ha.jf.eq(),
                table: ha.jf.CY());
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation(ha.jf.Dl(), ha.jf.DM());

            // Entity types are configured by string name rather than by CLR type, so this snapshot
            // never needs the entity classes to exist. Each entity first gets its properties, key,
            // indexes and table; the relationships between entities follow in a later pass, and
            // the collection navigations on the principal side in a pass after that.
            modelBuilder.Entity(ha.jf.ed(), entity =>
                {
                    // Dx is the int primary key of every entity in this model. ValueGeneratedOnAdd
                    // means the store produces the value on insert, so new rows are saved without
                    // a key and EF reads the generated value back into the entity.
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // Decimal properties in this model use several store types: dd here and on
                    // most decimals, but also Fu, FV, fC and da on others. Copy the type from the
                    // property being edited rather than assuming one decimal type, because any
                    // change to it shows up as an alter-column step in the next migration.
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    // int? makes ea a nullable column. It is the foreign key of the optional link
                    // to eE set up later with SetNull, a rule that only works because the column
                    // can hold null.
                    entity.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());
                    // With nullable reference types disabled, a string property maps to a nullable
                    // column by default; IsRequired turns eb into NOT NULL, and EF refuses to save
                    // an entity whose eb is null.
                    entity.Property<string>(ha.jf.eb())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    // bool and int properties both use the store type returned by Dv throughout
                    // this model, so a bool column is declared with the same type as the int keys.
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    // cG is the nullable foreign key to DV; the SetNull rule configured later
                    // writes null here when the referenced DV row is deleted, instead of removing
                    // the ed row.
                    entity.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    // Single-column primary key on Dx, the same key shape every entity below uses,
                    // so each foreign key in this model holds the Dx value of its principal row.
                    entity.HasKey(new[] { ha.jf.Dx() });

                    // A HasIndex with one name builds a non-unique single-column index. ed indexes
                    // both of its foreign keys, ea and cG, so finding the ed rows to update when
                    // an eE or DV row is deleted does not need a full table scan.
                    entity.HasIndex(new[] { ha.jf.ea() });

                    entity.HasIndex(new[] { ha.jf.eb() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    entity.HasIndex(new[] { ha.jf.Eq() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    // ToTable sets the table name apart from the entity name ed; relationships
                    // further down refer to the entity name, while the database sees only the
                    // table name.
                    entity.ToTable(ha.jf.Ez());
                });

            // du has indexes but takes part in no relationship in this model, so deleting its rows
            // fires no delete rule and no other table holds a foreign key to it.
            modelBuilder.Entity(ha.jf.du(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.dq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.gd())
                        .HasColumnType(ha.jf.da());
                    // HasMaxLength records a limit of 50 for dr in the model and passes it to the
                    // provider when the column is built; EF does not shorten longer values itself,
                    // so what happens to them is up to the store.
                    entity.Property<string>(ha.jf.dr())
                        .HasMaxLength(50)
                        .HasColumnType(ha.jf.da());
                    // ds is both required and capped at 100, so an insert needs a non-null value,
                    // and the column carries the 100 limit wherever the provider applies lengths.
                    entity.Property<string>(ha.jf.ds())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.gE())
                        .HasMaxLength(50)
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.ge())
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.gF())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.gf())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.dt())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());
                    // dO is required with a limit of 100, like ds; both are the only NOT NULL
                    // string columns in du besides the key-backed ones.
                    entity.Property<string>(ha.jf.dO())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.dq() });

                    entity.HasIndex(new[] { ha.jf.dr() });

                    entity.HasIndex(new[] { ha.jf.ds() });

                    entity.HasIndex(new[] { ha.jf.dt() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.dp());
                });

            // Dm rows belong to a DV row through a required cG with Restrict, and each Dm row is
            // in turn the parent of dA rows through DZ with Cascade.
            modelBuilder.Entity(ha.jf.Dm(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // decimal? makes fP nullable, unlike fQ and fq below, which are plain decimals
                    // and so NOT NULL.
                    entity.Property<decimal?>(ha.jf.fP())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<DateTime?>(ha.jf.fp())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fQ())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.cF())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fq())
                        .HasColumnType(ha.jf.dd());
                    // Here cG is a non-nullable int, so unlike in ed every Dm row must name a DV
                    // row; this matches IsRequired on the Dm to DV relationship later.
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal?>(ha.jf.fR())
                        .HasColumnType(ha.jf.dd());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    // cF gets its own index; it is not a foreign key, so this index serves queries
                    // on that column only.
                    entity.HasIndex(new[] { ha.jf.cF() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cA());
                });

            // dA carries five optional foreign keys, DZ, EL, cK, DB and dL, each an int? with its
            // own index, pointing at Dm, Dn, DO, Dr and dg in that order; a dA row may fill any
            // number of them or none.
            modelBuilder.Entity(ha.jf.dA(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int?>(ha.jf.DZ())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.EL())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.El())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.dL())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.Di())
                        .HasColumnType(ha.jf.Dv());
                    // In dA, cG is a string column rather than the int foreign key it is on other
                    // entities, and no relationship in this model uses it, so it is plain data
                    // here.
                    entity.Property<string>(ha.jf.cG())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dO())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.DZ() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    entity.HasIndex(new[] { ha.jf.EL() });

                    entity.HasIndex(new[] { ha.jf.cK() });

                    entity.HasIndex(new[] { ha.jf.DB() });

                    entity.HasIndex(new[] { ha.jf.dL() });

                    entity.ToTable(ha.jf.DY());
                });

            // eJ points at itself: eI, a nullable int, becomes the foreign key to a parent eJ row,
            // so the rows form a tree whose top rows have eI null.
            modelBuilder.Entity(ha.jf.eJ(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    // cH is required and indexed below, the pattern cH follows in eJ, DN, eE, Dp,
                    // DR, Ds and DU.
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    // eI is nullable so that a row can exist without a parent; it is indexed so
                    // that finding the children of a row stays cheap.
                    entity.Property<int?>(ha.jf.eI())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.Eq() });

                    entity.HasIndex(new[] { ha.jf.cH() });

                    entity.HasIndex(new[] { ha.jf.eI() });

                    entity.ToTable(ha.jf.ef());
                });

            // DN has no foreign keys of its own; it is only a principal, the parent of eP, Dn, DO
            // and dJ rows through their cJ.
            modelBuilder.Entity(ha.jf.DN(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.ES())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.fr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Es())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dz())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.EA())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.ET())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Et())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dZ())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.EU())
                        .HasColumnType(ha.jf.da());
                    // dD is the only decimal in DN and uses dd; DU declares the same set of
                    // properties and the same dD mapping.
                    entity.Property<decimal>(ha.jf.dD())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cH() });

                    entity.HasIndex(new[] { ha.jf.cI() });

                    entity.ToTable(ha.jf.Cv());
                });

            // eP belongs to a DN row through required cJ with Cascade and to a DV row through
            // required cG with Restrict, so deleting the DN deletes its eP rows, while a DV row
            // with eP rows cannot be deleted.
            modelBuilder.Entity(ha.jf.eP(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    // cJ is a non-nullable int here, which the required Cascade relationship to DN
                    // needs; each eP row must name an existing DN row.
                    entity.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.fy())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cJ() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.eL());
                });

            // Dn hangs off DN (required, Cascade) and DV (required, Restrict) and may also point
            // at a DO row through the nullable cK.
            modelBuilder.Entity(ha.jf.Dn(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());
                    // cK is int?, so the link from Dn to DO is optional; it has no delete rule of
                    // its own and falls back to the EF default for optional links.
                    entity.Property<int?>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.cL())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cJ() });

                    entity.HasIndex(new[] { ha.jf.cK() });

                    entity.HasIndex(new[] { ha.jf.cL() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cc());
                });

            // eE is referenced only by ed.ea, where deleting an eE row sets ea to null rather than
            // removing the ed rows.
            modelBuilder.Entity(ha.jf.eE(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.Eq() });

                    entity.HasIndex(new[] { ha.jf.cH() });

                    entity.ToTable(ha.jf.EZ());
                });

            // DO is the parent of Do, DP, dJ and of optional links from dA and Dn, and itself
            // belongs to DN and DV.
            modelBuilder.Entity(ha.jf.DO(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    // cJ is int? here, unlike in eP and Dn, because the DO to DN link uses
                    // SetNull: deleting a DN row keeps its DO rows and only clears cJ.
                    entity.Property<int?>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime?>(ha.jf.EV())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Ev())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.ft())
                        .HasColumnType(ha.jf.dd());
                    // fU uses store type fC, which no other property in this model uses, while the
                    // fU on dj uses da.
                    entity.Property<decimal>(ha.jf.fU())
                        .HasColumnType(ha.jf.fC());
                    entity.Property<int>(ha.jf.dB())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cs())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.fu())
                        .HasColumnType(ha.jf.Dv());
                    // dK maps a decimal to the da store type that string and DateTime columns use,
                    // not dd; keep that mapping when editing it, or the next migration will change
                    // the column type.
                    entity.Property<decimal>(ha.jf.dK())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.fV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.ct())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fv())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cJ() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    // Unique index on cs: no two DO rows may share a value, and inserting or
                    // updating to a duplicate fails in the database. Since cs is also required,
                    // every DO row must supply one distinct value.
                    entity.HasIndex(new[] { ha.jf.cs() })
                        .IsUnique();

                    entity.HasIndex(new[] { ha.jf.ct() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.ca());
                });

            // Do rows sit under DO (required, Cascade) and Dp (required, Restrict), with an
            // optional link to Dq through cO.
            modelBuilder.Entity(ha.jf.Do(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // EQ combines IsRequired with a store default Eu and ValueGeneratedOnAdd. When
                    // an entity leaves EQ null on insert, EF leaves the column out of the INSERT
                    // and the store fills in the default, so the NOT NULL rule still holds; a
                    // value set explicitly is sent as is.
                    entity.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());
                    // Ed, dk, db and dc are decimals declared with the da type here, while Dq.Ed
                    // uses FV; the same property name maps differently on each entity.
                    entity.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.dk())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.db())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.dc())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.fw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.fX())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());
                    // fx uses the Fu store type here and on DP, Dp, DS and Dt, but da on Ew.
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<string>(ha.jf.EE())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fY())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int>(ha.jf.DW())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cK() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.HasIndex(new[] { ha.jf.cO() });

                    entity.ToTable(ha.jf.cD());
                });

            // DP has three required parents, all with Cascade: DO through cK, Do through cp and DV
            // through cG. Deleting a DO row therefore reaches DP rows both directly and through
            // the Do rows it deletes.
            modelBuilder.Entity(ha.jf.DP(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());
                    // cp is the foreign key to Do; it is an int and required, so every DP row
                    // belongs to exactly one Do row.
                    entity.Property<int>(ha.jf.cp())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.fZ())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cK() });

                    entity.HasIndex(new[] { ha.jf.cp() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cE());
                });

            // dJ joins a DN row through cJ and a DO row through cK, both required and both
            // Cascade, and neither parent lists dJ in a collection.
            modelBuilder.Entity(ha.jf.dJ(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());
                    // GZ is a decimal stored with da, like several decimals in this model.
                    entity.Property<decimal>(ha.jf.GZ())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.Gz())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.gA())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cJ() });

                    entity.HasIndex(new[] { ha.jf.cK() });

                    entity.ToTable(ha.jf.dH());
                });

            // dj stands alone: besides its key it has no index and no relationship, so nothing
            // refers to its rows and it refers to none.
            modelBuilder.Entity(ha.jf.dj(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.ft())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fU())
                        .HasColumnType(ha.jf.da());
                    // ga and gB are bools and so use Dv, the same store type as the int columns
                    // beside them.
                    entity.Property<bool>(ha.jf.ga())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.gB())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.gb())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.gC())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.ToTable(ha.jf.dh());
                });

            // EJ rows belong to a Dp row through a required cN with Cascade, and Dp lists them in
            // its gk collection.
            modelBuilder.Entity(ha.jf.EJ(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.gj())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<DateTime>(ha.jf.cF())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.gK())
                        .HasColumnType(ha.jf.dd());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cF() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.ToTable(ha.jf.Eh());
                });

            // Ew has no index beyond its key and no relationship; gM, gd, fX and gn are its
            // required strings.
            modelBuilder.Entity(ha.jf.Ew(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.gM())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.gd())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    // All decimals in Ew use da, not dd or Fu, so their column types differ from
                    // those of properties with the same names on other entities.
                    entity.Property<decimal>(ha.jf.gm())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.gN())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.fX())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.gn())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fv())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.dt())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.fY())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.ToTable(ha.jf.EW());
                });

            // Dp is the parent of DQ, Dq, DR, EJ, Do, DS, Ds and Dt, all through cN, and may
            // itself point at an eJ row through ea with Restrict.
            modelBuilder.Entity(ha.jf.Dp(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // Same pattern as EQ on Do: required, with store default Eu applied when the
                    // entity leaves EQ null on insert.
                    entity.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());
                    entity.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.EH())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.EP())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.fz())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.Ep())
                        .HasColumnType(ha.jf.Dv());
                    // GA and fx use Fu, Ga uses FV, and Ee, Ek, GB and EK use dd, while Ej uses
                    // da; the decimals on this one entity span four store types.
                    entity.Property<decimal>(ha.jf.GA())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    // Ga is a nullable decimal with the FV store type, which only this property
                    // and Dq.Ed use.
                    entity.Property<decimal?>(ha.jf.Ga())
                        .HasColumnType(ha.jf.FV());
                    entity.Property<decimal>(ha.jf.Ee())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<string>(ha.jf.EY())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal?>(ha.jf.GB())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<decimal?>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<decimal?>(ha.jf.Ej())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.ea() });

                    entity.HasIndex(new[] { ha.jf.cw() });

                    entity.HasIndex(new[] { ha.jf.Eq() });

                    entity.HasIndex(new[] { ha.jf.cH() });

                    entity.HasIndex(new[] { ha.jf.EY() });

                    entity.ToTable(ha.jf.CW());
                });

            // cV is required and has a unique index below, so each DQ row holds a distinct cV; DQ
            // belongs to a Dp row with Cascade and may refer to a Dq row through cO.
            modelBuilder.Entity(ha.jf.DQ(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cV())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.Gb())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.GC())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    // Unique index on cV: a second DQ row with the same cV is rejected by the
                    // database, and because cV is required, every row takes part in the check.
                    entity.HasIndex(new[] { ha.jf.cV() })
                        .IsUnique();

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.HasIndex(new[] { ha.jf.cO() });

                    entity.ToTable(ha.jf.Cy());
                });

            // In Dq, cV is an optional string with no index, unlike the required and unique cV on
            // DQ.
            modelBuilder.Entity(ha.jf.Dq(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cV())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.FV());
                    entity.Property<decimal>(ha.jf.EO())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<bool>(ha.jf.Gc())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.EP())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.Ep())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.Ee())
                        .HasColumnType(ha.jf.da());
                    // Ek is decimal? here but a plain decimal on Dp and Ds, so it is nullable only
                    // on this entity.
                    entity.Property<decimal?>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<string>(ha.jf.EE())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.GD())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Gd())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal?>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.Eq() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.ToTable(ha.jf.CZ());
                });

            // DR belongs to a Dp row through a required cN with Cascade.
            modelBuilder.Entity(ha.jf.DR(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.dC())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.dB())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.db())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.GE())
                        .HasColumnType(ha.jf.dd());
                    // cz is a nullable DateTime and forms the second part of the composite index
                    // below.
                    entity.Property<DateTime?>(ha.jf.cz())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.cZ())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    // Composite index on cZ then cz: the order matters, because it serves lookups
                    // on cZ alone or on cZ and cz together but not on cz alone.
                    entity.HasIndex(new[] { ha.jf.cZ(), ha.jf.cz() });

                    entity.ToTable(ha.jf.Cz());
                });

            // Dr sits under DU (Restrict) and DV (Cascade) and is the parent of Eb and DS rows
            // (both Cascade) and of optional dA links (Restrict).
            modelBuilder.Entity(ha.jf.Dr(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.DC())
                        .HasColumnType(ha.jf.da());
                    // DD is required and has a unique index below, so each Dr row carries a
                    // distinct DD value.
                    entity.Property<string>(ha.jf.DD())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.dE())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime?>(ha.jf.Ge())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.ct())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.DC() });

                    // Unique index on DD: duplicates are rejected by the database on insert or
                    // update.
                    entity.HasIndex(new[] { ha.jf.DD() })
                        .IsUnique();

                    entity.HasIndex(new[] { ha.jf.DE() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cB());
                });

            // Eb rows belong to a Dr row through a required DB with Cascade and are listed in Dr's
            // gI collection.
            modelBuilder.Entity(ha.jf.Eb(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<string>(ha.jf.gH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.gh())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.DB() });

                    entity.ToTable(ha.jf.Ea());
                });

            // DS belongs to Dp and Dr, both required with Cascade, and may point at a Dq row
            // through cO.
            modelBuilder.Entity(ha.jf.DS(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // EQ again combines IsRequired with the store default Eu, so leaving it null
                    // on insert lets the database fill it.
                    entity.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());
                    entity.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());
                    // GF uses Fu like fx, while fW and Gf use dd.
                    entity.Property<decimal>(ha.jf.GF())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<decimal>(ha.jf.Gf())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<string>(ha.jf.EE())
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.HasIndex(new[] { ha.jf.cO() });

                    entity.HasIndex(new[] { ha.jf.DB() });

                    entity.ToTable(ha.jf.cd());
                });

            // Both foreign keys on Ds, ea and cN, are int?, and both links use Restrict, so an eJ
            // or Dp row cannot be deleted while a Ds row still names it.
            modelBuilder.Entity(ha.jf.Ds(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.GG())
                        .HasColumnType(ha.jf.da());
                    // Df is an int with an index but no relationship in this model; it is plain
                    // data that queries can filter on cheaply.
                    entity.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.Gg())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.GH())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Gh())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<int?>(ha.jf.eQ())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.ea() });

                    entity.HasIndex(new[] { ha.jf.Df() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.ToTable(ha.jf.Cw());
                });

            // DT has three required strings, a unique index on Dg and no relationships.
            modelBuilder.Entity(ha.jf.DT(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.GI())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Dg())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Gi())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    // Unique index on Dg, so each DT row is identified by a distinct Dg value as
                    // well as by Dx.
                    entity.HasIndex(new[] { ha.jf.Dg() })
                        .IsUnique();

                    entity.ToTable(ha.jf.CX());
                });

            // Dt belongs to a Dp row with Cascade and may point at a DV row through the nullable
            // cG.
            modelBuilder.Entity(ha.jf.Dt(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    // GJ, Gj and fx all use Fu.
                    entity.Property<decimal>(ha.jf.GJ())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<decimal>(ha.jf.Gj())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int?>(ha.jf.Eo())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());
                    entity.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.EY())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.Di())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    entity.HasIndex(new[] { ha.jf.cN() });

                    entity.HasIndex(new[] { ha.jf.Di() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cb());
                });

            // DU declares the same properties as DN plus dW, dw, dX, dx, dY and dy, has no foreign
            // keys, and is a principal only: Dr (Restrict), ep and dg (both Cascade) point at it
            // through DE.
            modelBuilder.Entity(ha.jf.DU(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.ES())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.fr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Es())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dW())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dw())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dX())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dx())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dY())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dy())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dz())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.EA())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.ET())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Et())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.dZ())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.EU())
                        .HasColumnType(ha.jf.da());
                    entity.Property<decimal>(ha.jf.dD())
                        .HasColumnType(ha.jf.dd());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cH() });

                    entity.ToTable(ha.jf.Cx());
                });

            // ep belongs to DU through DE with Cascade and to DV through cG with Restrict.
            modelBuilder.Entity(ha.jf.ep(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.fy())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cr() });

                    entity.HasIndex(new[] { ha.jf.DE() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.el());
                });

            // dg follows the same pattern as ep: Cascade from DU through DE, Restrict from DV
            // through cG.
            modelBuilder.Entity(ha.jf.dg(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());
                    entity.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.cL())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cL() });

                    entity.HasIndex(new[] { ha.jf.DE() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.de());
                });

            // Du has a single parent, DV, through a required cG with Restrict.
            modelBuilder.Entity(ha.jf.Du(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.GK())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime>(ha.jf.Gk())
                        .HasColumnType(ha.jf.da());
                    entity.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    entity.HasIndex(new[] { ha.jf.cG() });

                    entity.ToTable(ha.jf.cC());
                });

            // DV is the entity mapped to table CY, the table that Up alters, and it is the
            // principal that the largest set of dependents here points at through cG.
            modelBuilder.Entity(ha.jf.DV(), entity =>
                {
                    entity.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Ex())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<bool>(ha.jf.GL())
                        .HasColumnType(ha.jf.Dv());
                    entity.Property<string>(ha.jf.Gl())
                        .HasColumnType(ha.jf.da());
                    entity.Property<DateTime?>(ha.jf.GM())
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.Gm())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.GN())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());
                    entity.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());
                    // eq is the column Up adds, required here to match nullable: false. The
                    // snapshot holds no default for it, so rows inserted through EF send the
                    // entity's own eq value; the Up default only covered rows that existed when
                    // the column was added.
                    entity.Property<string>(ha.jf.eq())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    entity.HasKey(new[] { ha.jf.Dx() });

                    // Unique index on Ex: each DV row must have a distinct Ex, and since Ex is
                    // required, every row takes part in the check.
                    entity.HasIndex(new[] { ha.jf.Ex() })
                        .IsUnique();

                    entity.ToTable(ha.jf.CY());
                });

            // Second pass, the relationships. Each HasOne names the principal entity and the
            // reference navigation on this side, WithMany names the collection on the principal,
            // or none when it is empty, and HasForeignKey names the column on this side that holds
            // the principal's Dx.
            modelBuilder.Entity(ha.jf.ed(), entity =>
                {
                    // ed.ea is nullable and uses SetNull: deleting the eE row keeps the ed rows
                    // and stores null in ea.
                    entity.HasOne(ha.jf.eE(), ha.jf.GI())
                        .WithMany()
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.SetNull);

                    // SetNull on cG: deleting a DV row clears cG on its ed rows instead of
                    // deleting them or blocking the delete.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.SetNull);

                    // Navigation records the reference navigations named in the HasOne calls above
                    // as part of the entity, alongside their foreign keys.
                    entity.Navigation(ha.jf.GI());
                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Dm(), entity =>
                {
                    // Restrict together with IsRequired: every Dm row must name a DV row, and that
                    // DV row cannot be deleted while any Dm row points at it; the Dm rows must be
                    // removed or moved first.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.cA())
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.dA(), entity =>
                {
                    // Cascade on a nullable key: deleting a Dm row deletes the dA rows whose DZ
                    // names it, while dA rows with DZ null are untouched. Dm lists these rows as
                    // GV.
                    entity.HasOne(ha.jf.Dm(), ha.jf.Gu())
                        .WithMany(ha.jf.GV())
                        .HasForeignKey(ha.jf.DZ())
                        .OnDelete(DeleteBehavior.Cascade);

                    // No OnDelete on an optional key: EF uses ClientSetNull, so the database takes
                    // no action and EF clears EL only on dA rows it is tracking. The cK link to DO
                    // below works the same way.
                    entity.HasOne(ha.jf.Dn(), ha.jf.gL())
                        .WithMany()
                        .HasForeignKey(ha.jf.EL());

                    entity.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK());

                    // Restrict on the optional DB and dL keys: a Dr or dg row cannot be deleted
                    // while any dA row points at it, even though dA could hold null there.
                    entity.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany()
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.HasOne(ha.jf.dg(), ha.jf.gc())
                        .WithMany()
                        .HasForeignKey(ha.jf.dL())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.Navigation(ha.jf.Gu());

                    entity.Navigation(ha.jf.gL());

                    entity.Navigation(ha.jf.Go());

                    entity.Navigation(ha.jf.GT());

                    entity.Navigation(ha.jf.gc());
                });

            modelBuilder.Entity(ha.jf.eJ(), entity =>
                {
                    // Self-reference: eI names the parent eJ row and gr is the parent's collection
                    // of children. Restrict means a row with children cannot be deleted until they
                    // are removed or moved to another parent.
                    entity.HasOne(ha.jf.eJ(), ha.jf.gR())
                        .WithMany(ha.jf.gr())
                        .HasForeignKey(ha.jf.eI())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.Navigation(ha.jf.gR());
                });

            modelBuilder.Entity(ha.jf.eP(), entity =>
                {
                    // Deleting a DN row deletes its eP rows (collection eL); the DV link below
                    // uses Restrict instead, so the same eP rows block deleting their DV row.
                    entity.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.eL())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.GO());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Dn(), entity =>
                {
                    // Dn follows the eP pattern: Cascade from DN (collection cc), optional
                    // ClientSetNull link to DO through cK, Restrict from DV.
                    entity.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.cc())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK());

                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.GO());

                    entity.Navigation(ha.jf.Go());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.DO(), entity =>
                {
                    // SetNull: deleting a DN row keeps its DO rows and clears cJ. Both DO
                    // relationships name ca as the collection on their principal, one on DN and
                    // one on DV.
                    entity.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.ca())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.SetNull);

                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.ca())
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.GO());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Do(), entity =>
                {
                    // Cascade from DO: deleting a DO row deletes its Do rows (collection GP), and
                    // through the DP to Do relationship also the DP rows under those Do rows.
                    entity.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany(ha.jf.GP())
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Restrict from Dp: a Dp row with Do rows under it cannot be deleted until
                    // those Do rows are gone.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.cD())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // Optional link to Dq through the nullable cO with no OnDelete, so EF uses
                    // ClientSetNull; the same holds for the cO links on DQ and DS.
                    entity.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    entity.Navigation(ha.jf.Go());

                    entity.Navigation(ha.jf.Gp());

                    entity.Navigation(ha.jf.GQ());
                });

            modelBuilder.Entity(ha.jf.DP(), entity =>
                {
                    entity.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany(ha.jf.Gq())
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Cascade from Do through cp: deleting a Do row deletes its DP rows, so a DP
                    // row can be removed by way of its DO, its Do or its DV.
                    entity.HasOne(ha.jf.Do(), ha.jf.GR())
                        .WithMany()
                        .HasForeignKey(ha.jf.cp())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Cascade from DV as well: deleting a DV row deletes its DP rows, unlike most
                    // DV links, which use Restrict.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Go());

                    entity.Navigation(ha.jf.GR());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.dJ(), entity =>
                {
                    // Both dJ links cascade, so a dJ row goes away when either its DN row or its
                    // DO row is deleted.
                    entity.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany()
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.GO());

                    entity.Navigation(ha.jf.Go());
                });

            modelBuilder.Entity(ha.jf.EJ(), entity =>
                {
                    // Deleting a Dp row deletes its EJ rows, listed on Dp as gk.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.gk())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Dp(), entity =>
                {
                    // Restrict on the optional ea: an eJ row cannot be deleted while Dp rows point
                    // at it; those Dp rows are eJ's CW collection.
                    entity.HasOne(ha.jf.eJ(), ha.jf.GI())
                        .WithMany(ha.jf.CW())
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.Navigation(ha.jf.GI());
                });

            modelBuilder.Entity(ha.jf.DQ(), entity =>
                {
                    // DQ rows are deleted with their Dp row (collection Gr) and may point at a Dq
                    // row through cO.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.Gr())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    entity.Navigation(ha.jf.Gp());

                    entity.Navigation(ha.jf.GQ());
                });

            modelBuilder.Entity(ha.jf.Dq(), entity =>
                {
                    // Dq rows are deleted with their Dp row; Dp lists them as GS.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.GS())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.DR(), entity =>
                {
                    // DR rows are deleted with their Dp row; Dp lists them as Cz.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.Cz())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Dr(), entity =>
                {
                    // Restrict from DU: a DU row cannot be deleted while Dr rows (collection cB)
                    // point at it.
                    entity.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.cB())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // Cascade from DV: deleting a DV row deletes its Dr rows, and those deletions
                    // carry on to the Eb and DS rows under each Dr.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gs());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Eb(), entity =>
                {
                    // Deleting a Dr row deletes its Eb rows, listed on Dr as gI.
                    entity.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany(ha.jf.gI())
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.GT());
                });

            modelBuilder.Entity(ha.jf.DS(), entity =>
                {
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany()
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    // Deleting a Dr row also deletes its DS rows; Dr names this collection GP, the
                    // same name DO uses for its Do rows.
                    entity.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany(ha.jf.GP())
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gp());

                    entity.Navigation(ha.jf.GQ());

                    entity.Navigation(ha.jf.GT());
                });

            modelBuilder.Entity(ha.jf.Ds(), entity =>
                {
                    // Both Ds links are optional and use Restrict, so eJ and Dp rows named by a Ds
                    // row cannot be deleted, while a Ds row with null keys blocks nothing.
                    entity.HasOne(ha.jf.eJ(), ha.jf.GI())
                        .WithMany()
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany()
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Restrict);

                    entity.Navigation(ha.jf.GI());

                    entity.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Dt(), entity =>
                {
                    // Deleting a Dp row deletes its Dt rows, which Dp lists as cb.
                    entity.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.cb())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Optional link to DV through the nullable cG with no OnDelete, so EF uses
                    // ClientSetNull: the database takes no action, and EF clears cG only on Dt
                    // rows it is tracking when the DV row is deleted. DV also names this
                    // collection cb.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.cb())
                        .HasForeignKey(ha.jf.cG());

                    entity.Navigation(ha.jf.Gp());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.ep(), entity =>
                {
                    // Deleting a DU row deletes its ep rows (collection el), while the Restrict
                    // link from DV below keeps a DV row from being deleted while ep rows name it.
                    entity.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.el())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gs());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.dg(), entity =>
                {
                    // Same pattern as ep: Cascade from DU (collection de) and Restrict from DV.
                    entity.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.de())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gs());

                    entity.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Du(), entity =>
                {
                    // Restrict: a DV row cannot be deleted while any Du row names it.
                    entity.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    entity.Navigation(ha.jf.Gn());
                });

            // Third pass, the collection navigations on the principals, each matching a WithMany
            // name above; here GV is the collection of dA rows from the dA to Dm relationship.
            modelBuilder.Entity(ha.jf.Dm(), entity =>
                {
                    entity.Navigation(ha.jf.GV());
                });

            modelBuilder.Entity(ha.jf.eJ(), entity =>
                {
                    // gr holds the child eJ rows of the self-reference, and CW the Dp rows that
                    // point at this eJ row.
                    entity.Navigation(ha.jf.gr());

                    entity.Navigation(ha.jf.CW());
                });

            modelBuilder.Entity(ha.jf.DN(), entity =>
                {
                    // The collections of eP, Dn and DO rows that point at a DN row through cJ.
                    entity.Navigation(ha.jf.eL());

                    entity.Navigation(ha.jf.cc());

                    entity.Navigation(ha.jf.ca());
                });

            modelBuilder.Entity(ha.jf.DO(), entity =>
                {
                    // GP holds Do rows and Gq holds DP rows; dJ and dA also point at DO but have
                    // no collection here, because their WithMany is empty.
                    entity.Navigation(ha.jf.GP());

                    entity.Navigation(ha.jf.Gq());
                });

            modelBuilder.Entity(ha.jf.Dp(), entity =>
                {
                    // Dp's collections of DQ, Do, EJ, DR, Dt and Dq rows; Ds and DS also point at
                    // Dp but have no collection here.
                    entity.Navigation(ha.jf.Gr());

                    entity.Navigation(ha.jf.cD());

                    entity.Navigation(ha.jf.gk());

                    entity.Navigation(ha.jf.Cz());

                    entity.Navigation(ha.jf.cb());

                    entity.Navigation(ha.jf.GS());
                });

            modelBuilder.Entity(ha.jf.Dr(), entity =>
                {
                    // gI holds Eb rows and GP holds DS rows, both deleted with their Dr row.
                    entity.Navigation(ha.jf.gI());

                    entity.Navigation(ha.jf.GP());
                });

            modelBuilder.Entity(ha.jf.DU(), entity =>
                {
                    // cB holds Dr rows, el ep rows and de dg rows, all linked to DU through DE.
                    entity.Navigation(ha.jf.cB());

                    entity.Navigation(ha.jf.el());

                    entity.Navigation(ha.jf.de());
                });

            modelBuilder.Entity(ha.jf.DV(), entity =>
                {
                    // cA holds Dm rows, ca DO rows and cb Dt rows; DV's other dependents are
                    // linked with an empty WithMany, so no collection for them appears here.
                    entity.Navigation(ha.jf.cA());

                    entity.Navigation(ha.jf.ca());

                    entity.Navigation(ha.jf.cb());
                });
            #pragma warning restore 612, 618
        }
    }
}
