/*
 * Moves the database one schema step forward or back and records the entity model that results. Up
 * first runs one raw SQL statement, then renames a column and an index on the table ez(); Down
 * renames both back. BuildTargetModel rebuilds the whole model through ModelBuilder in three
 * passes: columns, keys, indexes and table names for each entity, then the relationships between
 * entities, then the collection navigations on the principal side. Every entity, column, table,
 * index and navigation name comes from a parameterless method imported by the static using of
 * ha.jf. The renames in Up and Down and the model below must therefore call the same methods for
 * the names to line up.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;
using static ha.jf;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to JalneVikDbContext, so the migrations tooling
    /// applies it only for that context. EF Core orders migrations by the id string in the
    /// Migration attribute, and that order sets when this step runs relative to the others.
    /// </summary>
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261007110258_StationsBySection")]
    /// <inheritdoc />
    public class StationsBySection : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The statement runs before both renames, so it sees the table with the column still
            // under its old name cN(). With suppressTransaction false, it joins the migration's
            // transaction wherever the provider opens one, so a failing rename also rolls back its
            // effects.
            migrationBuilder.Sql(FC(), suppressTransaction: false);
            // RenameColumn takes its arguments as (name, table, newName): cN() is the current
            // column name, ez() is the table and ea() is the new name. The model below already
            // lists a column ea() on the entity mapped to table ez().
            migrationBuilder.RenameColumn(cN(), ez(), ea());
            // Only the index name changes, from FA() to Fc(); its columns and any uniqueness stay
            // as they are. The table argument ez() must match the table used for the column
            // rename.
            migrationBuilder.RenameIndex(FA(), newName: Fc(), table: ez());
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This is the exact inverse of the column rename in Up, with ea() as the current name
            // and cN() restored. Down has no step that matches the Sql call, so whatever that
            // statement changed stays in place after a rollback.
            migrationBuilder.RenameColumn(ea(), ez(), cN());
            // The arguments are swapped relative to Up: Fc() is now the current name and FA() the
            // restored one. The table is still ez().
            migrationBuilder.RenameIndex(Fc(), newName: FA(), table: ez());
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation(Dl(), DM());

            // Each entity block here lists properties by CLR type. Nullable value types such as
            // int? and DateTime? give nullable columns, and IsRequired makes a string column
            // non-null. Under the nullable-disabled context at the top of the file, any string
            // without IsRequired stays nullable.
            modelBuilder.Entity(ed(), b =>
                {
                    // Each entity in the model keys on an int Dx() with ValueGeneratedOnAdd, so
                    // the database assigns the value when the row is inserted. A new entity with
                    // Dx() left at 0 gets its id from the database.
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    // This column is nullable because the relationship for ed() further down uses
                    // SetNull on it. Deleting the referenced row writes null here instead of
                    // deleting this row.
                    b.Property<int?>(ea())
                        .HasColumnType(Dv());

                    // IsRequired makes eb() a non-null column; saving an ed() row with eb() null
                    // fails.
                    b.Property<string>(eb())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    // bool columns get the same column type argument Dv() as the int columns. The
                    // type string passed to HasColumnType, not the CLR type, decides the stored
                    // column type.
                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    // cG() is also nullable here, and it serves as the foreign key of the second
                    // SetNull relationship for ed() below.
                    b.Property<int?>(cG())
                        .HasColumnType(Dv());

                    // HasKey names the primary key. Any index declared after it is non-unique
                    // unless IsUnique is chained onto it.
                    b.HasKey(Dx());

                    // An index on a foreign-key column such as ea() or cG() lets lookups and
                    // deletes on the principal side find matching rows without a full scan.
                    b.HasIndex(ea());

                    b.HasIndex(eb());

                    b.HasIndex(cr());

                    b.HasIndex(Eq());

                    b.HasIndex(cG());

                    // ToTable sets the table name that migrations and queries use for ed(). Each
                    // block ends the same way.
                    b.ToTable(Ez());
                });

            // du() appears in no relationship in this model. Its indexed int column dq() is
            // therefore plain data and carries no foreign-key constraint here.
            modelBuilder.Entity(du(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<int>(dq())
                        .HasColumnType(Dv());

                    b.Property<string>(gd())
                        .HasColumnType(da());

                    // HasMaxLength records a length of 50 for dr() in the model. Whether the
                    // database enforces that length depends on the provider and the column type.
                    b.Property<string>(dr())
                        .HasMaxLength(50)
                        .HasColumnType(da());

                    // ds() is both required and limited to 100 characters, and it is indexed a few
                    // properties further on.
                    b.Property<string>(ds())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<string>(gE())
                        .HasMaxLength(50)
                        .HasColumnType(da());

                    b.Property<string>(ge())
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<string>(gF())
                        .HasColumnType(da());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<string>(gf())
                        .HasColumnType(da());

                    b.Property<DateTime>(dt())
                        .HasColumnType(da());

                    b.Property<int?>(cG())
                        .HasColumnType(Dv());

                    b.Property<string>(dO())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(dq());

                    b.HasIndex(dr());

                    b.HasIndex(ds());

                    b.HasIndex(dt());

                    b.HasIndex(cG());

                    b.ToTable(dp());
                });

            // Dm() has a required link to DV() with Restrict and sits on the principal side of a
            // cascade from dA(). Deleting a Dm() row therefore removes its dA() rows, but the DV()
            // row it points to cannot be deleted while the Dm() row exists.
            modelBuilder.Entity(Dm(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    // decimal? makes fP() a nullable column. The non-null decimal properties of
                    // this entity, fQ() and fq(), get non-null columns.
                    b.Property<decimal?>(fP())
                        .HasColumnType(dd());

                    b.Property<DateTime?>(fp())
                        .HasColumnType(da());

                    b.Property<decimal>(fQ())
                        .HasColumnType(dd());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<DateTime>(cF())
                        .HasColumnType(da());

                    b.Property<decimal>(fq())
                        .HasColumnType(dd());

                    // Unlike in ed(), cG() is a non-nullable int here, and that is what makes the
                    // relationship from Dm() to DV() required.
                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.Property<decimal?>(fR())
                        .HasColumnType(dd());

                    b.HasKey(Dx());

                    b.HasIndex(cF());

                    b.HasIndex(cG());

                    b.ToTable(cA());
                });

            // dA() holds five nullable int foreign keys: DZ(), EL(), cK(), DB() and dL(). Each
            // points at a different principal in the relationship block for dA() below, so each
            // link can be absent on its own.
            modelBuilder.Entity(dA(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    // DZ() is nullable, yet its relationship cascades. A dA() row with DZ() null
                    // is untouched when a Dm() row is deleted, while one that points at the
                    // deleted row goes with it.
                    b.Property<int?>(DZ())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    b.Property<int?>(EL())
                        .HasColumnType(Dv());

                    b.Property<int?>(cK())
                        .HasColumnType(Dv());

                    // El() is the only nullable int in this entity with neither an index nor a
                    // relationship. It is a plain column with no foreign-key constraint.
                    b.Property<int?>(El())
                        .HasColumnType(Dv());

                    b.Property<int?>(DB())
                        .HasColumnType(Dv());

                    b.Property<string>(fy())
                        .HasColumnType(da());

                    b.Property<int?>(dL())
                        .HasColumnType(Dv());

                    // Di() is a non-null int that is neither indexed nor part of a relationship on
                    // this entity.
                    b.Property<int>(Di())
                        .HasColumnType(Dv());

                    b.Property<string>(cG())
                        .HasColumnType(da());

                    b.Property<string>(dO())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(DZ());

                    b.HasIndex(cr());

                    b.HasIndex(EL());

                    b.HasIndex(cK());

                    b.HasIndex(DB());

                    b.HasIndex(dL());

                    b.ToTable(DY());
                });

            // eJ() refers to itself: eI() holds the id of another eJ() row, and the collection
            // gr() lists the rows that point at a given row.
            modelBuilder.Entity(eJ(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<string>(ej())
                        .HasColumnType(da());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    // A null eI() means the row points at no other eJ() row. Rows that do point at
                    // one are blocked from losing it, because the self-relationship uses Restrict.
                    b.Property<int?>(eI())
                        .HasColumnType(Dv());

                    b.Property<DateTime?>(fs())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(Eq());

                    b.HasIndex(cH());

                    b.HasIndex(eI());

                    b.ToTable(ef());
                });

            // eX() has only its primary key as an index and takes part in no relationship, so rows
            // here are never removed by a cascade.
            modelBuilder.Entity(eX(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<int>(Df())
                        .HasColumnType(Dv());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<int>(gv())
                        .HasColumnType(Dv());

                    // cH() is required and limited to 100 characters here. The same property name
                    // in other entities has no length limit, because each entity sets its own
                    // limits.
                    b.Property<string>(cH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<int>(gW())
                        .HasColumnType(Dv());

                    b.Property<decimal>(Gi())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.ToTable(ew());
                });

            // DN() is the principal for eP(), Dn(), DO() and dJ(). Deleting a DN() row cascades to
            // eP(), Dn() and dJ() rows and sets cJ() to null on DO() rows.
            modelBuilder.Entity(DN(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(ES())
                        .HasColumnType(da());

                    b.Property<string>(fr())
                        .HasColumnType(da());

                    b.Property<string>(Es())
                        .HasColumnType(da());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<string>(dz())
                        .HasColumnType(da());

                    b.Property<int>(EA())
                        .HasColumnType(Dv());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(ET())
                        .HasColumnType(da());

                    b.Property<string>(Et())
                        .HasColumnType(da());

                    b.Property<string>(cI())
                        .HasColumnType(da());

                    b.Property<string>(dZ())
                        .HasColumnType(da());

                    b.Property<string>(EU())
                        .HasColumnType(da());

                    b.Property<decimal>(dD())
                        .HasColumnType(dd());

                    b.Property<DateTime?>(fs())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    // Of the many string columns of DN(), only cH() and cI() are indexed. A query
                    // filtering on any other column has no index to use.
                    b.HasIndex(cH());

                    b.HasIndex(cI());

                    b.ToTable(Cv());
                });

            // eP() depends on two principals with different delete rules. Deleting its DN() row
            // removes it, while its DV() row cannot be deleted as long as it exists.
            modelBuilder.Entity(eP(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    // cJ() is a non-null int, so each eP() row must point at an existing DN() row
                    // when saved.
                    b.Property<int>(cJ())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    b.Property<bool>(dn())
                        .HasColumnType(Dv());

                    b.Property<string>(fy())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cJ());

                    b.HasIndex(cr());

                    b.HasIndex(cG());

                    b.ToTable(eL());
                });

            // Dn() shares the DN() cascade and DV() restrict pattern of eP(). It also adds an
            // optional cK() link to DO() that sets no delete rule of its own.
            modelBuilder.Entity(Dn(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<bool>(dV())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    b.Property<int>(cJ())
                        .HasColumnType(Dv());

                    // cK() is nullable, and its relationship below has no OnDelete call, so EF
                    // Core's default for an optional relationship applies to it.
                    b.Property<int?>(cK())
                        .HasColumnType(Dv());

                    b.Property<bool>(dn())
                        .HasColumnType(Dv());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<DateTime>(cL())
                        .HasColumnType(da());

                    b.Property<int>(dv())
                        .HasColumnType(Dv());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cJ());

                    b.HasIndex(cK());

                    b.HasIndex(cL());

                    b.HasIndex(cG());

                    b.ToTable(cc());
                });

            // eE() is the principal of the SetNull link from ed() through ea(). Deleting an eE()
            // row leaves its ed() rows in place with ea() cleared.
            modelBuilder.Entity(eE(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(Eq());

                    b.HasIndex(cH());

                    b.ToTable(EZ());
                });

            // DO() is the principal of ey(), Do(), DP(), dJ(), Dn() and dA(), and a dependent of
            // DN() and DV(). Deleting a DO() row cascades to ey(), Do(), DP() and dJ() rows.
            modelBuilder.Entity(DO(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<bool>(dV())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    // cJ() is nullable because the link from DO() to DN() uses SetNull. If it were
                    // non-nullable, the database could not clear it when a DN() row is deleted.
                    b.Property<int?>(cJ())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    b.Property<DateTime?>(EV())
                        .HasColumnType(da());

                    b.Property<string>(Ev())
                        .HasColumnType(da());

                    b.Property<decimal>(ft())
                        .HasColumnType(dd());

                    // fU() is stored with column type fC() here but with da() in dj(). The column
                    // type follows each entity's own setting, not the property name.
                    b.Property<decimal>(fU())
                        .HasColumnType(fC());

                    b.Property<int>(dB())
                        .HasColumnType(Dv());

                    b.Property<decimal>(es())
                        .HasColumnType(da());

                    b.Property<string>(eT())
                        .HasColumnType(da());

                    b.Property<decimal>(ev())
                        .HasColumnType(da());

                    b.Property<int?>(eW())
                        .HasColumnType(Dv());

                    // cs() is required and has a unique index below. Two DO() rows with the same
                    // cs() cannot both be saved, and the second insert fails at the database.
                    b.Property<string>(cs())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<bool>(fu())
                        .HasColumnType(Dv());

                    b.Property<decimal>(dK())
                        .HasColumnType(da());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<int?>(DD())
                        .HasColumnType(Dv());

                    b.Property<string>(et())
                        .HasColumnType(da());

                    b.Property<int>(dv())
                        .HasColumnType(Dv());

                    b.Property<int>(fV())
                        .HasColumnType(Dv());

                    b.Property<int>(ct())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fv())
                        .HasColumnType(dd());

                    b.Property<string>(eU())
                        .HasColumnType(da());

                    b.Property<decimal>(fW())
                        .HasColumnType(dd());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cJ());

                    b.HasIndex(cr());

                    // IsUnique turns this index into a constraint. The other indexes of DO() only
                    // speed up lookups.
                    b.HasIndex(cs())
                        .IsUnique();

                    b.HasIndex(ct());

                    b.HasIndex(cG());

                    b.ToTable(ca());
                });

            // ey() reaches DO() only through cK() and has no navigation of its own. Its rows are
            // reached from DO() through the collection gY().
            modelBuilder.Entity(ey(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(da());

                    b.Property<int?>(gx())
                        .HasColumnType(Dv());

                    b.Property<int>(cK())
                        .HasColumnType(Dv());

                    b.Property<string>(Gg())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<decimal>(gW())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(cK());

                    b.ToTable(ex());
                });

            // Do() depends on DO() by cascade, on Dp() by restrict, and optionally on Dq() through
            // cO(). The three links use the foreign keys cK(), cN() and cO().
            modelBuilder.Entity(Do(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    // With HasDefaultValue and ValueGeneratedOnAdd, EF Core leaves EQ() out of the
                    // INSERT while it holds the CLR default, which is null for a string. For
                    // example, a new Do() with EQ() null is stored with the database default Eu(),
                    // so IsRequired does not reject it.
                    b.Property<string>(EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(da())
                        .HasDefaultValue(Eu());

                    b.Property<decimal>(Ed())
                        .HasColumnType(da());

                    b.Property<decimal>(dk())
                        .HasColumnType(da());

                    b.Property<decimal>(db())
                        .HasColumnType(da());

                    b.Property<int>(cK())
                        .HasColumnType(Dv());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<string>(et())
                        .HasColumnType(da());

                    b.Property<decimal>(dc())
                        .HasColumnType(da());

                    b.Property<int>(fw())
                        .HasColumnType(Dv());

                    // cN() ties each Do() row to a Dp() row under Restrict, so a Dp() row cannot
                    // be deleted while any Do() row still points at it.
                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<string>(fX())
                        .IsRequired()
                        .HasColumnType(da());

                    // cO() is nullable and its relationship has no OnDelete, so Do() rows may have
                    // no Dq() at all.
                    b.Property<int?>(cO())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fx())
                        .HasColumnType(Fu());

                    b.Property<decimal>(fW())
                        .HasColumnType(dd());

                    b.Property<string>(EE())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal>(fY())
                        .HasColumnType(dd());

                    b.Property<int>(DW())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cK());

                    b.HasIndex(cN());

                    b.HasIndex(cO());

                    b.ToTable(cD());
                });

            // DP() cascades from DO() directly and also from Do(), which itself cascades from
            // DO(). Deleting one DO() row therefore reaches its DP() rows by two routes.
            modelBuilder.Entity(DP(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    b.Property<int>(cK())
                        .HasColumnType(Dv());

                    b.Property<int>(cp())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fx())
                        .HasColumnType(Fu());

                    b.Property<string>(fy())
                        .HasColumnType(da());

                    b.Property<DateTime>(fZ())
                        .HasColumnType(da());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cK());

                    b.HasIndex(cp());

                    b.HasIndex(cG());

                    b.ToTable(cE());
                });

            // dJ() needs both a DN() row and a DO() row, and deleting either one removes the dJ()
            // row.
            modelBuilder.Entity(dJ(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<int>(cJ())
                        .HasColumnType(Dv());

                    b.Property<decimal>(GZ())
                        .HasColumnType(da());

                    b.Property<int>(Gz())
                        .HasColumnType(Dv());

                    b.Property<int>(cK())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(gA())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(cJ());

                    b.HasIndex(cK());

                    b.ToTable(dH());
                });

            // dj() has no index beyond its key and is in no relationship. Every property except
            // the key is non-nullable, including the DateTime fs().
            modelBuilder.Entity(dj(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(ft())
                        .HasColumnType(da());

                    b.Property<decimal>(fU())
                        .HasColumnType(da());

                    b.Property<bool>(ga())
                        .HasColumnType(Dv());

                    b.Property<bool>(gB())
                        .HasColumnType(Dv());

                    b.Property<decimal>(gb())
                        .HasColumnType(da());

                    b.Property<int>(gC())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fs())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.ToTable(dh());
                });

            // EJ() rows hang off Dp() through cN() and are reached from Dp() through the
            // collection gk(). Deleting the Dp() row removes them.
            modelBuilder.Entity(EJ(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(gj())
                        .HasColumnType(dd());

                    b.Property<DateTime>(cF())
                        .HasColumnType(da());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<decimal>(gK())
                        .HasColumnType(dd());

                    b.HasKey(Dx());

                    b.HasIndex(cF());

                    b.HasIndex(cN());

                    b.ToTable(Eh());
                });

            // Ew() has no indexes beyond its key and is in no relationship. Its four required
            // strings must be set on every insert.
            modelBuilder.Entity(Ew(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(gM())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(gd())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal>(gm())
                        .HasColumnType(da());

                    b.Property<decimal>(gN())
                        .HasColumnType(da());

                    b.Property<string>(fX())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal>(fx())
                        .HasColumnType(da());

                    b.Property<string>(gn())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal>(fv())
                        .HasColumnType(da());

                    b.Property<DateTime>(dt())
                        .HasColumnType(da());

                    b.Property<decimal>(fY())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.ToTable(EW());
                });

            // Dp() is the principal of Do(), EJ(), DQ(), Dq(), DR(), DS(), Ds() and Dt(). Do() and
            // Ds() use Restrict and the others Cascade, so deleting a Dp() row fails while Do() or
            // Ds() rows reference it.
            modelBuilder.Entity(Dp(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    // This uses the same default-value setup as EQ() in Do(): a null EQ() on
                    // insert is filled with Eu() by the database.
                    b.Property<string>(EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(da())
                        .HasDefaultValue(Eu());

                    // ea() is a nullable link to eJ() with Restrict. Clearing it is allowed, but
                    // deleting the referenced eJ() row is blocked while this row points at it.
                    b.Property<int?>(ea())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<string>(ej())
                        .HasColumnType(da());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<bool>(EH())
                        .HasColumnType(Dv());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<bool>(EP())
                        .HasColumnType(Dv());

                    b.Property<bool>(fz())
                        .HasColumnType(Dv());

                    b.Property<bool>(er())
                        .HasColumnType(Dv());

                    b.Property<bool>(Ep())
                        .HasColumnType(Dv());

                    b.Property<decimal>(GA())
                        .HasColumnType(Fu());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal?>(Ga())
                        .HasColumnType(FV());

                    b.Property<decimal>(Ee())
                        .HasColumnType(dd());

                    b.Property<decimal>(fx())
                        .HasColumnType(Fu());

                    b.Property<string>(EY())
                        .HasColumnType(da());

                    b.Property<decimal>(Ek())
                        .HasColumnType(dd());

                    b.Property<bool>(eS())
                        .HasColumnType(Dv());

                    b.Property<DateTime?>(eV())
                        .HasColumnType(da());

                    b.Property<DateTime?>(fs())
                        .HasColumnType(da());

                    b.Property<decimal?>(GB())
                        .HasColumnType(dd());

                    b.Property<decimal?>(EK())
                        .HasColumnType(dd());

                    b.Property<decimal?>(Ej())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(ea());

                    b.HasIndex(cw());

                    b.HasIndex(Eq());

                    // cH() and EY() are the only string columns of Dp() with an index, and neither
                    // index is unique.
                    b.HasIndex(cH());

                    b.HasIndex(EY());

                    b.ToTable(CW());
                });

            // DQ() enforces a unique cV() and cascades from Dp(). Removing a Dp() row deletes its
            // DQ() rows, which frees their cV() values for reuse.
            modelBuilder.Entity(DQ(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(cV())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<bool>(Gb())
                        .HasColumnType(Dv());

                    b.Property<bool>(GC())
                        .HasColumnType(Dv());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<int?>(cO())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    // The unique index on cV() rejects a second DQ() row with a cV() value already
                    // stored, across all Dp() rows.
                    b.HasIndex(cV())
                        .IsUnique();

                    b.HasIndex(cN());

                    b.HasIndex(cO());

                    b.ToTable(Cy());
                });

            // Dq() cascades from Dp() through cN(). Do(), DQ() and DS() point at it optionally
            // through cO(), with no delete rule set on those links.
            modelBuilder.Entity(Dq(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(cV())
                        .HasColumnType(da());

                    b.Property<decimal>(Ed())
                        .HasColumnType(FV());

                    b.Property<decimal>(EO())
                        .HasColumnType(dd());

                    b.Property<bool>(Gc())
                        .HasColumnType(Dv());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<bool>(EP())
                        .HasColumnType(Dv());

                    b.Property<bool>(Ep())
                        .HasColumnType(Dv());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<decimal>(Ee())
                        .HasColumnType(da());

                    b.Property<decimal?>(Ek())
                        .HasColumnType(dd());

                    b.Property<string>(EE())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(GD())
                        .HasColumnType(da());

                    b.Property<string>(Gd())
                        .HasColumnType(da());

                    b.Property<decimal?>(EK())
                        .HasColumnType(dd());

                    b.HasKey(Dx());

                    b.HasIndex(Eq());

                    b.HasIndex(cN());

                    b.ToTable(CZ());
                });

            // DR() cascades from Dp() and carries one index that spans two columns.
            modelBuilder.Entity(DR(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<int>(dC())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<int>(dB())
                        .HasColumnType(Dv());

                    b.Property<decimal>(db())
                        .HasColumnType(da());

                    b.Property<decimal>(GE())
                        .HasColumnType(dd());

                    b.Property<DateTime?>(cz())
                        .HasColumnType(da());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<bool>(eR())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<DateTime>(cZ())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(cN());

                    // This composite index lists cZ() first and cz() second. A lookup on cZ()
                    // alone, or on cZ() and cz() together, can use it; a lookup on cz() alone
                    // cannot use it as a leading column.
                    b.HasIndex(cZ(), cz());

                    b.ToTable(Cz());
                });

            // Dr() is restricted from DU() and cascades from DV(). Eb() and DS() cascade from it,
            // and dA() points at it under Restrict.
            modelBuilder.Entity(Dr(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<bool>(dV())
                        .HasColumnType(Dv());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<DateTime>(DC())
                        .HasColumnType(da());

                    b.Property<string>(DD())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<decimal>(dE())
                        .HasColumnType(da());

                    b.Property<int>(dv())
                        .HasColumnType(Dv());

                    b.Property<DateTime?>(Ge())
                        .HasColumnType(da());

                    b.Property<int>(ct())
                        .HasColumnType(Dv());

                    b.Property<int>(DE())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fW())
                        .HasColumnType(dd());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(DC());

                    // DD() is a required, unique string here, while an int? property of the same
                    // name on DO() has no unique index. Each index belongs to its own entity.
                    b.HasIndex(DD())
                        .IsUnique();

                    b.HasIndex(DE());

                    b.HasIndex(cG());

                    b.ToTable(cB());
                });

            // Eb() cascades from Dr() through DB() and is reached from Dr() through the collection
            // gI().
            modelBuilder.Entity(Eb(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<bool>(dV())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    b.Property<string>(gH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<bool>(gh())
                        .HasColumnType(Dv());

                    b.Property<int>(DB())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(DB());

                    b.ToTable(Ea());
                });

            modelBuilder.Entity(DS(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(da())
                        .HasDefaultValue(Eu());

                    b.Property<decimal>(Ed())
                        .HasColumnType(da());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<int?>(cO())
                        .HasColumnType(Dv());

                    b.Property<int>(DB())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fx())
                        .HasColumnType(Fu());

                    b.Property<decimal>(GF())
                        .HasColumnType(Fu());

                    b.Property<decimal>(fW())
                        .HasColumnType(dd());

                    b.Property<decimal>(Gf())
                        .HasColumnType(dd());

                    b.Property<string>(EE())
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(cN());

                    b.HasIndex(cO());

                    b.HasIndex(DB());

                    b.ToTable(cd());
                });

            // Ds() points at eJ() and Dp() through nullable foreign keys under Restrict, with no
            // inverse collections. Neither principal can be deleted while a Ds() row references
            // it, unless that reference is cleared first.
            modelBuilder.Entity(Ds(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<int?>(ea())
                        .HasColumnType(Dv());

                    b.Property<string>(GG())
                        .HasColumnType(da());

                    // Df() is indexed below but has no relationship here, so it is an indexed
                    // plain column without a foreign-key constraint.
                    b.Property<int>(Df())
                        .HasColumnType(Dv());

                    b.Property<string>(ej())
                        .HasColumnType(da());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<string>(Gg())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(GH())
                        .HasColumnType(da());

                    b.Property<string>(Gh())
                        .HasColumnType(da());

                    b.Property<int?>(cN())
                        .HasColumnType(Dv());

                    b.Property<decimal>(Ek())
                        .HasColumnType(dd());

                    b.Property<int?>(eQ())
                        .HasColumnType(Dv());

                    b.Property<decimal>(EK())
                        .HasColumnType(dd());

                    b.HasKey(Dx());

                    b.HasIndex(ea());

                    b.HasIndex(Df());

                    b.HasIndex(cN());

                    b.ToTable(Cw());
                });

            // DT() has three required strings, a unique index on Dg() and no relationships.
            modelBuilder.Entity(DT(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(GI())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(Dg())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(Gi())
                        .IsRequired()
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(Dg())
                        .IsUnique();

                    b.ToTable(CX());
                });

            // FB() is the principal of Fb(), whose rows live in table ez(), the table that Up
            // changes. Deleting an FB() row removes its Fb() rows.
            modelBuilder.Entity(FB(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<int>(Df())
                        .HasColumnType(Dv());

                    b.Property<bool>(HA())
                        .HasColumnType(Dv());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<bool>(Eq())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<int>(Ha())
                        .HasColumnType(Dv());

                    b.Property<string>(HB())
                        .HasMaxLength(100)
                        .HasColumnType(da());

                    b.Property<int>(Hb())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.ToTable(eZ());
                });

            // Fb() maps to ez(), so its ea() column is the one Up renamed from cN(). ea() is a
            // non-null int here, while on other entities ea() is nullable.
            modelBuilder.Entity(Fb(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<int>(ea())
                        .HasColumnType(Dv());

                    b.Property<bool>(HC())
                        .HasColumnType(Dv());

                    b.Property<int>(Fa())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    // The pair (Fa(), ea()) is unique: for example, rows (1, 7) and (1, 8) may
                    // coexist, but a second (1, 7) is rejected. Because Fa() leads, this index
                    // also serves lookups on Fa() alone, and no separate Fa() index is declared.
                    b.HasIndex(Fa(), ea())
                        .IsUnique();

                    // Using ez() here is what ties this entity to the RenameColumn and RenameIndex
                    // calls in Up and Down.
                    b.ToTable(ez());
                });

            // Dt() cascades from Dp() and optionally references DV() through the nullable cG(). It
            // is reached from both principals through collections named cb().
            modelBuilder.Entity(Dt(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(GJ())
                        .HasColumnType(Fu());

                    b.Property<decimal>(Gj())
                        .HasColumnType(Fu());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    b.Property<int?>(Eo())
                        .HasColumnType(Dv());

                    b.Property<int>(cN())
                        .HasColumnType(Dv());

                    b.Property<int?>(cO())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fx())
                        .HasColumnType(Fu());

                    b.Property<string>(fy())
                        .HasColumnType(da());

                    b.Property<string>(EY())
                        .HasColumnType(da());

                    b.Property<int>(Di())
                        .HasColumnType(Dv());

                    b.Property<int?>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cr());

                    b.HasIndex(cN());

                    b.HasIndex(Di());

                    b.HasIndex(cG());

                    b.ToTable(cb());
                });

            // DU() has no foreign keys of its own. It is the principal of Dr() under Restrict and
            // of ep() and dg() under Cascade.
            modelBuilder.Entity(DU(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(ES())
                        .HasColumnType(da());

                    b.Property<string>(fr())
                        .HasColumnType(da());

                    b.Property<string>(Es())
                        .HasColumnType(da());

                    b.Property<string>(dW())
                        .HasColumnType(da());

                    b.Property<string>(dw())
                        .HasColumnType(da());

                    b.Property<string>(dX())
                        .HasColumnType(da());

                    b.Property<string>(dx())
                        .HasColumnType(da());

                    b.Property<string>(dY())
                        .HasColumnType(da());

                    b.Property<string>(dy())
                        .HasColumnType(da());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<string>(dz())
                        .HasColumnType(da());

                    b.Property<int>(EA())
                        .HasColumnType(Dv());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<string>(cH())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(ET())
                        .HasColumnType(da());

                    b.Property<string>(Et())
                        .HasColumnType(da());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<string>(cI())
                        .HasColumnType(da());

                    b.Property<string>(dZ())
                        .HasColumnType(da());

                    b.Property<string>(EU())
                        .HasColumnType(da());

                    b.Property<decimal>(dD())
                        .HasColumnType(dd());

                    b.HasKey(Dx());

                    b.HasIndex(cH());

                    b.ToTable(Cx());
                });

            // ep() cascades from DU() through DE() and is restricted from DV() through cG(). Both
            // links are required.
            modelBuilder.Entity(ep(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    b.Property<DateTime>(cr())
                        .HasColumnType(da());

                    b.Property<bool>(dn())
                        .HasColumnType(Dv());

                    b.Property<string>(fy())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<int>(DE())
                        .HasColumnType(Dv());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cr());

                    b.HasIndex(DE());

                    b.HasIndex(cG());

                    b.ToTable(el());
                });

            // dg() uses the same two links as ep(). dA() also points at it under Restrict through
            // dL().
            modelBuilder.Entity(dg(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<bool>(dV())
                        .HasColumnType(Dv());

                    b.Property<decimal>(fT())
                        .HasColumnType(dd());

                    b.Property<bool>(dn())
                        .HasColumnType(Dv());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<DateTime>(cL())
                        .HasColumnType(da());

                    b.Property<int>(dv())
                        .HasColumnType(Dv());

                    b.Property<int>(DE())
                        .HasColumnType(Dv());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cL());

                    b.HasIndex(DE());

                    b.HasIndex(cG());

                    b.ToTable(de());
                });

            // Du() has one required link to DV() under Restrict, and the only other index besides
            // its key is on that link.
            modelBuilder.Entity(Du(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<string>(GK())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(eu())
                        .HasColumnType(da());

                    b.Property<DateTime>(Gk())
                        .HasColumnType(da());

                    b.Property<int>(cG())
                        .HasColumnType(Dv());

                    b.HasKey(Dx());

                    b.HasIndex(cG());

                    b.ToTable(cC());
                });

            // DV() is the principal of eleven relationships in this model. Its unique Ex() blocks
            // a second DV() row with an Ex() value already stored.
            modelBuilder.Entity(DV(), b =>
                {
                    b.Property<int>(Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(Dv());

                    b.Property<DateTime>(fS())
                        .HasColumnType(da());

                    b.Property<string>(Ex())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<bool>(cw())
                        .HasColumnType(Dv());

                    b.Property<bool>(GL())
                        .HasColumnType(Dv());

                    b.Property<string>(Gl())
                        .HasColumnType(da());

                    b.Property<DateTime?>(GM())
                        .HasColumnType(da());

                    b.Property<string>(Gm())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(GN())
                        .IsRequired()
                        .HasColumnType(da());

                    b.Property<string>(cI())
                        .HasColumnType(da());

                    b.Property<string>(eq())
                        .IsRequired()
                        .HasColumnType(da());

                    b.HasKey(Dx());

                    b.HasIndex(Ex())
                        .IsUnique();

                    b.ToTable(CY());
                });

            // From here on, each Entity call reopens an entity already defined above and adds
            // relationships to it. The string must match the earlier one exactly, or a separate,
            // empty entity would be created.
            modelBuilder.Entity(ed(), b =>
                {
                    // HasOne takes the principal entity name and the navigation name on this side.
                    // WithMany() with no argument leaves the principal without a collection for
                    // these rows, and SetNull clears ea() when the eE() row is deleted.
                    b.HasOne(eE(), GI())
                        .WithMany()
                        .HasForeignKey(ea())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.SetNull);

                    // Navigation calls confirm the reference navigations that the HasOne calls
                    // above named for this entity.
                    b.Navigation(GI());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(Dm(), b =>
                {
                    // Because this link is required and uses Restrict, deleting a DV() row that
                    // any Dm() row references fails. Those Dm() rows must be removed or repointed
                    // first.
                    b.HasOne(DV(), Gn())
                        .WithMany(cA())
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(dA(), b =>
                {
                    // Cascade on an optional key deletes only the dA() rows whose DZ() matches the
                    // deleted Dm() row; rows with DZ() null stay.
                    b.HasOne(Dm(), Gu())
                        .WithMany(GV())
                        .HasForeignKey(DZ())
                        .OnDelete(DeleteBehavior.Cascade);

                    // No OnDelete is set here, so EF Core's default for an optional relationship
                    // applies to EL().
                    b.HasOne(Dn(), gL())
                        .WithMany()
                        .HasForeignKey(EL());

                    b.HasOne(DO(), Go())
                        .WithMany()
                        .HasForeignKey(cK());

                    // Restrict keeps a Dr() row from being deleted while dA() rows reference it
                    // through DB().
                    b.HasOne(Dr(), GT())
                        .WithMany()
                        .HasForeignKey(DB())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(dg(), gc())
                        .WithMany()
                        .HasForeignKey(dL())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(Gu());

                    b.Navigation(gL());

                    b.Navigation(Go());

                    b.Navigation(GT());

                    b.Navigation(gc());
                });

            modelBuilder.Entity(eJ(), b =>
                {
                    // Self-reference under Restrict: an eJ() row cannot be deleted while other
                    // eJ() rows name it in eI(). For example, in a chain A←B←C, C goes first, then
                    // B, then A.
                    b.HasOne(eJ(), gR())
                        .WithMany(gr())
                        .HasForeignKey(eI())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(gR());
                });

            modelBuilder.Entity(eP(), b =>
                {
                    // Deleting a DN() row removes its eP() rows by cascade. The eP() collection on
                    // DN() is named eL(), which also names eP()'s table.
                    b.HasOne(DN(), GO())
                        .WithMany(eL())
                        .HasForeignKey(cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(GO());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(Dn(), b =>
                {
                    b.HasOne(DN(), GO())
                        .WithMany(cc())
                        .HasForeignKey(cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(DO(), Go())
                        .WithMany()
                        .HasForeignKey(cK());

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(GO());

                    b.Navigation(Go());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(DO(), b =>
                {
                    // SetNull works here only because DO()'s cJ() is nullable. Deleting a DN() row
                    // keeps its DO() rows and clears their cJ().
                    b.HasOne(DN(), GO())
                        .WithMany(ca())
                        .HasForeignKey(cJ())
                        .OnDelete(DeleteBehavior.SetNull);

                    // Both DN() and DV() expose a collection named ca() holding DO() rows. Each
                    // collection belongs to its own principal and is fed by a different foreign
                    // key.
                    b.HasOne(DV(), Gn())
                        .WithMany(ca())
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(GO());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(ey(), b =>
                {
                    // Passing null as the navigation means ey() has no reference back to DO(). The
                    // link exists only as the foreign key cK() and the collection gY() on DO().
                    b.HasOne(DO(), null)
                        .WithMany(gY())
                        .HasForeignKey(cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(Do(), b =>
                {
                    // Do() rows go with their DO() row but block deletion of their Dp() row, so
                    // one Do() row limits deletes differently on each side.
                    b.HasOne(DO(), Go())
                        .WithMany(GP())
                        .HasForeignKey(cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(Dp(), Gp())
                        .WithMany(cD())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // The optional link to Dq() sets no OnDelete, so EF Core's default for an
                    // optional relationship decides what happens to cO() when a Dq() row is
                    // deleted.
                    b.HasOne(Dq(), GQ())
                        .WithMany()
                        .HasForeignKey(cO());

                    b.Navigation(Go());

                    b.Navigation(Gp());

                    b.Navigation(GQ());
                });

            modelBuilder.Entity(DP(), b =>
                {
                    b.HasOne(DO(), Go())
                        .WithMany(Gq())
                        .HasForeignKey(cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting a Do() row cascades to the DP() rows that point at it through cp(),
                    // and DP() also cascades directly from DO() through cK().
                    b.HasOne(Do(), GR())
                        .WithMany()
                        .HasForeignKey(cp())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // DP() is one of the dependents that cascade from DV(); most others use
                    // Restrict. Deleting a DV() row therefore removes its DP() rows.
                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Go());

                    b.Navigation(GR());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(dJ(), b =>
                {
                    // Both links of dJ() cascade, so a dJ() row disappears when either its DN()
                    // row or its DO() row is deleted.
                    b.HasOne(DN(), GO())
                        .WithMany()
                        .HasForeignKey(cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(DO(), Go())
                        .WithMany()
                        .HasForeignKey(cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(GO());

                    b.Navigation(Go());
                });

            modelBuilder.Entity(EJ(), b =>
                {
                    // Required and Cascade: every EJ() row needs a Dp() row, and deleting that
                    // Dp() row removes it.
                    b.HasOne(Dp(), Gp())
                        .WithMany(gk())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Gp());
                });

            modelBuilder.Entity(Dp(), b =>
                {
                    // The collection on eJ() for Dp() rows is CW(), the same method that supplies
                    // Dp()'s table name.
                    b.HasOne(eJ(), GI())
                        .WithMany(CW())
                        .HasForeignKey(ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(GI());
                });

            modelBuilder.Entity(DQ(), b =>
                {
                    b.HasOne(Dp(), Gp())
                        .WithMany(Gr())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // DQ() points at Dq() optionally with no delete rule set, while its link to
                    // Dp() cascades.
                    b.HasOne(Dq(), GQ())
                        .WithMany()
                        .HasForeignKey(cO());

                    b.Navigation(Gp());

                    b.Navigation(GQ());
                });

            modelBuilder.Entity(Dq(), b =>
                {
                    b.HasOne(Dp(), Gp())
                        .WithMany(GS())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Gp());
                });

            modelBuilder.Entity(DR(), b =>
                {
                    b.HasOne(Dp(), Gp())
                        .WithMany(Cz())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Gp());
                });

            modelBuilder.Entity(Dr(), b =>
                {
                    // Dr() rows block deletion of their DU() row but are removed with their DV()
                    // row.
                    b.HasOne(DU(), Gs())
                        .WithMany(cB())
                        .HasForeignKey(DE())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Gs());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(Eb(), b =>
                {
                    // Eb() rows cascade from Dr(), so deleting a DV() row cascades through Dr()
                    // down to Eb().
                    b.HasOne(Dr(), GT())
                        .WithMany(gI())
                        .HasForeignKey(DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(GT());
                });

            modelBuilder.Entity(DS(), b =>
                {
                    // DS() cascades from Dp() and Dr() and points optionally at Dq(). It appears
                    // in Dr()'s collection GP(), and Dp() has no collection for it.
                    b.HasOne(Dp(), Gp())
                        .WithMany()
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(Dq(), GQ())
                        .WithMany()
                        .HasForeignKey(cO());

                    b.HasOne(Dr(), GT())
                        .WithMany(GP())
                        .HasForeignKey(DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(Gp());

                    b.Navigation(GQ());

                    b.Navigation(GT());
                });

            modelBuilder.Entity(Ds(), b =>
                {
                    // Both links of Ds() use Restrict on nullable keys, and neither principal
                    // lists Ds() rows in a collection.
                    b.HasOne(eJ(), GI())
                        .WithMany()
                        .HasForeignKey(ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(Dp(), Gp())
                        .WithMany()
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(GI());

                    b.Navigation(Gp());
                });

            modelBuilder.Entity(Fb(), b =>
                {
                    // As with ey(), the null navigation leaves Fb() with no reference to FB(). The
                    // required cascade through Fa() removes Fb() rows in ez() when their FB() row
                    // is deleted.
                    b.HasOne(FB(), null)
                        .WithMany(GP())
                        .HasForeignKey(Fa())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(Dt(), b =>
                {
                    // Dp() and DV() both hold collections named cb() for Dt() rows. Only the Dp()
                    // link is required and cascading.
                    b.HasOne(Dp(), Gp())
                        .WithMany(cb())
                        .HasForeignKey(cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // The DV() link of Dt() is optional, with no OnDelete, matching its nullable
                    // cG().
                    b.HasOne(DV(), Gn())
                        .WithMany(cb())
                        .HasForeignKey(cG());

                    b.Navigation(Gp());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(ep(), b =>
                {
                    // ep() cascades from DU() but blocks deletion of its DV() row, just like dg()
                    // below.
                    b.HasOne(DU(), Gs())
                        .WithMany(el())
                        .HasForeignKey(DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(Gs());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(dg(), b =>
                {
                    b.HasOne(DU(), Gs())
                        .WithMany(de())
                        .HasForeignKey(DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(Gs());

                    b.Navigation(Gn());
                });

            modelBuilder.Entity(Du(), b =>
                {
                    // Du() links only to DV(), and under Restrict any Du() row keeps its DV() row
                    // from being deleted.
                    b.HasOne(DV(), Gn())
                        .WithMany()
                        .HasForeignKey(cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(Gn());
                });

            // This last pass declares the collection navigations on the principal side. Each name
            // here matches a WithMany(name) in the relationships above, and a name that matched
            // none would leave a navigation with no relationship.
            modelBuilder.Entity(Dm(), b =>
                {
                    b.Navigation(GV());
                });

            modelBuilder.Entity(eJ(), b =>
                {
                    b.Navigation(gr());

                    // eJ() holds two collections: gr() for its own child rows and CW() for Dp()
                    // rows.
                    b.Navigation(CW());
                });

            modelBuilder.Entity(DN(), b =>
                {
                    b.Navigation(eL());

                    b.Navigation(cc());

                    b.Navigation(ca());
                });

            modelBuilder.Entity(DO(), b =>
                {
                    b.Navigation(gY());

                    b.Navigation(GP());

                    b.Navigation(Gq());
                });

            // Dp() exposes six collections: Gr(), cD(), gk(), Cz(), cb() and GS(). Its DS() and
            // Ds() dependents are not among them, because those links use WithMany() with no name.
            modelBuilder.Entity(Dp(), b =>
                {
                    b.Navigation(Gr());

                    b.Navigation(cD());

                    b.Navigation(gk());

                    b.Navigation(Cz());

                    b.Navigation(cb());

                    b.Navigation(GS());
                });

            modelBuilder.Entity(Dr(), b =>
                {
                    b.Navigation(gI());

                    b.Navigation(GP());
                });

            modelBuilder.Entity(FB(), b =>
                {
                    // GP() is the collection name on DO(), Dr() and FB() alike, each time holding
                    // rows of a different dependent.
                    b.Navigation(GP());
                });

            modelBuilder.Entity(DU(), b =>
                {
                    b.Navigation(cB());

                    b.Navigation(el());

                    b.Navigation(de());
                });

            // DV() exposes only cA(), ca() and cb(). Its other eight dependents were linked with
            // WithMany() and are reachable only through their own foreign keys.
            modelBuilder.Entity(DV(), b =>
                {
                    b.Navigation(cA());

                    b.Navigation(ca());

                    b.Navigation(cb());
                });
#pragma warning restore 612, 618
        }
    }
}
